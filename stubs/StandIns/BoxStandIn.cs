// Stand-in for the Box API (https://api.box.com/2.0 and https://upload.box.com/api/2.0, the paths in
// Boxdll/src/BoxUrl/BoxUtilities.cs): per Box user a folder tree with file bytes, kept in memory. A user is a
// "box" drive of the account stand-in, known by its token until the drive's expiry. It answers folder listings and
// search by pages, folder creation, copy, move, rename, delete, multipart uploads, upload sessions (parts checked by
// range and SHA-1, the commit by the file's SHA-1), ranged downloads (answered here where Box redirects to its
// download host), thumbnails (an image file's own bytes) and the user's quota.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace StandIns
{
    public sealed class BoxStandIn : StandInServer
    {
        /// <summary>
        /// Space of every user, in bytes
        /// </summary>
        public const long SpaceAmount = 10L << 30;

        /// <summary>
        /// Part size of an upload session, and its smallest file
        /// </summary>
        public const int PartSize = 8 << 20, SessionMinimum = 20000000;

        private const string Sessions = "https://upload.box.com/api/2.0/files/upload_sessions/";
        private static readonly string[] Images = { ".png", ".jpg", ".jpeg", ".gif", ".bmp" };
        private readonly Dictionary<Drive, BoxItem> roots = new Dictionary<Drive, BoxItem>();
        private readonly Dictionary<string, BoxItem> items = new Dictionary<string, BoxItem>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private int lastId;

        /// <summary>
        /// The root folder ("All Files") of the Box user of the drive
        /// </summary>
        public BoxItem Root(Drive drive)
        {
            lock (Gate)
            {
                if (!roots.TryGetValue(drive, out BoxItem root))
                {
                    roots[drive] = root = new BoxItem { Id = "0", Name = "All Files", CreatedAt = Now(), ModifiedAt = Now() };
                }
                return root;
            }
        }

        /// <summary>
        /// A file (content given) or a folder put into folder
        /// </summary>
        public BoxItem Add(BoxItem folder, string name, byte[] content = null)
        {
            lock (Gate)
            {
                var item = new BoxItem { Id = NextId(), Name = name, Content = content, CreatedAt = Now(), ModifiedAt = Now() };
                items[item.Id] = item;
                item.MoveTo(folder);
                return item;
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            string bearer = (r.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            Drive drive = roots.Keys.FirstOrDefault(d => d.Token == bearer);
            if (drive == null || drive.ExpiresTimestamp < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                return (401, new byte[0]);
            }
            BoxItem root = roots[drive];
            if (json.Count == 0 && r.Text.StartsWith("{"))
            {
                json = (Dictionary<string, object>)Serializer.DeserializeObject(r.Text);
            }
            const string ids = @"/(\d+|[0-9a-f]{32})(?=/|$)";
            string id = Regex.Match(r.Path, ids).Groups[1].Value;
            string route = r.Method + " " + Regex.Replace(Regex.Replace(r.Path, ids, "/{id}"), @"/thumbnail\.\w+$", "/thumbnail");
            Session session = sessions.TryGetValue(id, out Session s) && s.Root == root ? s : null;
            switch (route)
            {
                case "GET /2.0/users/me": return Me(drive, root);
                case "GET /2.0/search": return Search(root, r);
                case "POST /2.0/folders": return Create(Find(root, Id(json, "parent"), true), Str(json, "name"));
                case "POST /api/2.0/files/content": return Upload(root, r);
                case "POST /api/2.0/files/upload_sessions": return NewSession(root, json);
                case "PUT /api/2.0/files/upload_sessions/{id}": return session == null ? NotFound() : Part(session, r);
                case "POST /api/2.0/files/upload_sessions/{id}/commit": return session == null ? NotFound() : Commit(session, r, json);
            }
            BoxItem item = Find(root, id, route.Contains(" /2.0/folders/"));
            switch (item == null ? "" : route)
            {
                case "GET /2.0/folders/{id}/items": return (200, Page(item.Items.OrderBy(i => !i.IsFolder).ThenBy(i => i.Name, StringComparer.OrdinalIgnoreCase), r, 100));
                case "GET /2.0/folders/{id}": return (200, item.Json());
                case "PUT /2.0/folders/{id}":
                case "PUT /2.0/files/{id}": return Update(root, item, json);
                case "POST /2.0/folders/{id}/copy":
                case "POST /2.0/files/{id}/copy": return Copy(item, Find(root, Id(json, "parent"), true), Str(json, "name"));
                case "DELETE /2.0/folders/{id}":
                case "DELETE /2.0/files/{id}": return Delete(item, r.Query["recursive"] == "true");
                case "GET /2.0/files/{id}/content": return Ranged(r, item.Content, Error(416, "requested_range_not_satisfiable", "The range is outside the file"));
                case "GET /2.0/files/{id}/thumbnail": return Images.Any(e => item.Name.EndsWith(e, StringComparison.OrdinalIgnoreCase)) ? (200, item.Content) : NotFound();
            }
            return NotFound();
        }

        private (int, object) Me(Drive drive, BoxItem root)
        {
            return (200, Obj("type", "user", "id", drive.Id, "name", drive.Email.Split('@')[0], "login", drive.Email, "space_amount", SpaceAmount, "space_used", root.Size, "status", "active"));
        }

        private (int, object) Search(BoxItem root, StandInRequest r)
        {
            string query = r.Query["query"];
            if (string.IsNullOrEmpty(query))
            {
                return Error(400, "bad_request", "The query is required");
            }
            // Only names are matched here. Box search also matches descriptions and file contents.
            return (200, Page(root.Descendants().Where(i => i.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0), r, 30));
        }

        private static Dictionary<string, object> Page(IEnumerable<BoxItem> found, StandInRequest r, int limit)
        {
            var all = found.ToList();
            int offset = int.TryParse(r.Query["offset"], out int o) ? o : 0;
            // Any positive limit is used as given here. Box caps it at 1000 for folder listings
            // and at 200 for search.
            limit = int.TryParse(r.Query["limit"], out int l) && l > 0 ? l : limit;
            return Obj("total_count", all.Count, "entries", all.Skip(offset).Take(limit).Select(i => i.Json()).ToList(), "offset", offset, "limit", limit);
        }

        private (int, object) Create(BoxItem parent, string name)
        {
            if (parent == null)
            {
                return NotFound();
            }
            return Conflict(parent, name, null) ?? (201, Add(parent, name).Json());
        }

        private (int, object) Update(BoxItem root, BoxItem item, Dictionary<string, object> json)
        {
            BoxItem parent = json.ContainsKey("parent") ? Find(root, Id(json, "parent"), true) : item.Parent;
            string name = Str(json, "name") ?? item.Name;
            if (item == root || parent == null || (item.IsFolder && parent.Ancestors().Contains(item)))
            {
                return Error(400, "bad_request", "The item cannot be moved or renamed there");
            }
            var conflict = Conflict(parent, name, item);
            if (conflict != null)
            {
                return conflict.Value;
            }
            item.Name = name;
            item.ModifiedAt = Now();
            item.MoveTo(parent);
            return (200, item.Json());
        }

        private (int, object) Copy(BoxItem item, BoxItem parent, string name)
        {
            name = name ?? item.Name;
            if (parent == null || (item.IsFolder && parent.Ancestors().Contains(item)))
            {
                return parent == null ? NotFound() : Error(400, "bad_request", "The item cannot be copied there");
            }
            return Conflict(parent, name, null) ?? (201, CopyTo(item, parent, name).Json());
        }

        private BoxItem CopyTo(BoxItem item, BoxItem parent, string name)
        {
            BoxItem copy = Add(parent, name, item.Content?.ToArray());
            foreach (BoxItem child in item.Items.ToList())
            {
                CopyTo(child, copy, child.Name);
            }
            return copy;
        }

        private (int, object) Delete(BoxItem item, bool recursive)
        {
            if (item.Parent == null || (item.IsFolder && item.Items.Count > 0 && !recursive))
            {
                return Error(400, item.Parent == null ? "bad_request" : "folder_not_empty", "The folder cannot be deleted");
            }
            // Items are removed outright here. Box moves a deleted file or folder to the trash,
            // where it can still be restored.
            foreach (BoxItem gone in item.Descendants().Concat(new[] { item }))
            {
                items.Remove(gone.Id);
            }
            item.MoveTo(null);
            return (204, new byte[0]);
        }

        /// <summary>
        /// A small upload: multipart/form-data with the "attributes" JSON (name, parent.id) and the "file"
        /// </summary>
        private (int, object) Upload(BoxItem root, StandInRequest r)
        {
            var parts = new Dictionary<string, byte[]>();
            foreach (var (name, _, bytes) in FormParts(r))
            {
                parts[name] = bytes;
            }
            if (!parts.ContainsKey("attributes") || !parts.ContainsKey("file"))
            {
                return Error(400, "bad_request", "The attributes and the file are required");
            }
            var attributes = (Dictionary<string, object>)Serializer.DeserializeObject(Encoding.UTF8.GetString(parts["attributes"]));
            BoxItem parent = Find(root, Id(attributes, "parent"), true);
            if (parent == null)
            {
                return NotFound();
            }
            string fileName = Str(attributes, "name");
            return Conflict(parent, fileName, null) ?? (201, Obj("total_count", 1, "entries", new[] { Add(parent, fileName, parts["file"]).Json() }));
        }

        private (int, object) NewSession(BoxItem root, Dictionary<string, object> json)
        {
            BoxItem parent = Find(root, Str(json, "folder_id"), true);
            long size = Convert.ToInt64(json.TryGetValue("file_size", out object s) ? s : 0);
            if (parent == null)
            {
                return NotFound();
            }
            if (size < SessionMinimum)
            {
                return Error(400, "file_size_too_small", "The file is too small for an upload session");
            }
            var conflict = Conflict(parent, Str(json, "file_name"), null);
            if (conflict != null)
            {
                return conflict.Value;
            }
            var made = new Session { Id = Guid.NewGuid().ToString("N"), Root = root, Parent = parent, Name = Str(json, "file_name"), Size = size };
            sessions[made.Id] = made;
            string url = Sessions + made.Id;
            // session_expires_at is reported but never checked in this stub. Box stops taking
            // parts or a commit for an expired session.
            return (201, Obj("type", "upload_session", "id", made.Id, "part_size", PartSize, "total_parts", (size + PartSize - 1) / PartSize,
                "session_expires_at", DateTimeOffset.UtcNow.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:sszzz"), "session_endpoints", Obj("upload_part", url, "commit", url + "/commit")));
        }

        private static (int, object) Part(Session session, StandInRequest r)
        {
            Match range = Regex.Match(r.Headers["Content-Range"] ?? "", @"^bytes (\d+)-(\d+)/(\d+)$");
            long offset = range.Success ? long.Parse(range.Groups[1].Value) : -1;
            if (!range.Success || long.Parse(range.Groups[3].Value) != session.Size || offset % PartSize != 0 || offset >= session.Size
                || long.Parse(range.Groups[2].Value) - offset + 1 != r.Body.Length || r.Body.Length != Math.Min(PartSize, session.Size - offset))
            {
                return Error(416, "requested_range_not_satisfiable", "The part's range does not fit the session");
            }
            if (r.Headers["Digest"] != "sha=" + Convert.ToBase64String(Sha1(r.Body)))
            {
                return Error(412, "precondition_failed", "The digest does not match the part");
            }
            var part = Obj("part_id", ((uint)(session.Id + offset).GetHashCode()).ToString("X8"), "offset", offset, "size", r.Body.LongLength,
                "sha1", BitConverter.ToString(Sha1(r.Body)).Replace("-", "").ToLowerInvariant());
            session.Parts[offset] = (part, r.Body);
            return (200, Obj("part", part));
        }

        private (int, object) Commit(Session session, StandInRequest r, Dictionary<string, object> json)
        {
            var listed = ((json.TryGetValue("parts", out object p) ? p as object[] : null) ?? new object[0]).Cast<Dictionary<string, object>>().Select(i => Str(i, "part_id"));
            if (!listed.SequenceEqual(session.Parts.Values.Select(i => (string)i.part["part_id"])) || session.Parts.Values.Sum(i => i.bytes.LongLength) != session.Size)
            {
                return Error(400, "bad_request", "The parts do not make up the file");
            }
            byte[] content = session.Parts.Values.Aggregate(new List<byte>(), (all, i) => { all.AddRange(i.bytes); return all; }).ToArray();
            if (r.Headers["Digest"] != "sha=" + Convert.ToBase64String(Sha1(content)))
            {
                return Error(412, "precondition_failed", "The digest does not match the file");
            }
            var conflict = Conflict(session.Parent, session.Name, null);
            if (conflict != null)
            {
                return conflict.Value;
            }
            sessions.Remove(session.Id);
            return (201, Obj("total_count", 1, "entries", new[] { Add(session.Parent, session.Name, content).Json() }));
        }

        private BoxItem Find(BoxItem root, string id, bool folder)
        {
            BoxItem item = id == "0" ? root : id != null && items.TryGetValue(id, out BoxItem found) && found.Ancestors().Last() == root ? found : null;
            return item != null && item.IsFolder == folder ? item : null;
        }

        private static (int, object)? Conflict(BoxItem parent, string name, BoxItem self)
        {
            if (string.IsNullOrEmpty(name))
            {
                return Error(400, "bad_request", "The name is required");
            }
            BoxItem other = parent.Items.Find(i => i != self && string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
            return other == null ? ((int, object)?)null : Error(409, "item_name_in_use", "Item with the same name already exists");
        }

        private static string Id(Dictionary<string, object> json, string key)
        {
            return json.TryGetValue(key, out object value) && value is Dictionary<string, object> inner ? Str(inner, "id") : null;
        }

        private static (int, object) NotFound()
        {
            return Error(404, "not_found", "Not found");
        }

        private static (int, object) Error(int status, string code, string message)
        {
            return (status, Obj("type", "error", "status", status, "code", code, "message", message));
        }

        private static byte[] Sha1(byte[] bytes)
        {
            using (var sha1 = SHA1.Create()) return sha1.ComputeHash(bytes);
        }

        private string NextId()
        {
            return (++lastId + 1000).ToString();
        }

        internal static string Now()
        {
            return DateTimeOffset.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
        }

        private sealed class Session
        {
            public string Id, Name;
            public BoxItem Root, Parent;
            public long Size;
            public readonly SortedDictionary<long, (Dictionary<string, object> part, byte[] bytes)> Parts = new SortedDictionary<long, (Dictionary<string, object>, byte[])>();
        }
    }

    /// <summary>
    /// A file (Content set) or a folder of the Box stand-in
    /// </summary>
    public sealed class BoxItem
    {
        public string Id, Name, CreatedAt, ModifiedAt;
        public byte[] Content;
        public BoxItem Parent { get; private set; }
        public readonly List<BoxItem> Items = new List<BoxItem>();

        public bool IsFolder => Content == null;

        public long Size => IsFolder ? Items.Sum(i => i.Size) : Content.LongLength;

        /// <summary>
        /// The item of that name in this folder, or null
        /// </summary>
        public BoxItem this[string name] => Items.Find(i => i.Name == name);

        internal void MoveTo(BoxItem folder)
        {
            Parent?.Items.Remove(this);
            Parent = folder;
            folder?.Items.Add(this);
        }

        internal IEnumerable<BoxItem> Ancestors()
        {
            for (BoxItem item = this; item != null; item = item.Parent)
            {
                yield return item;
            }
        }

        internal IEnumerable<BoxItem> Descendants()
        {
            return Items.SelectMany(i => new[] { i }.Concat(i.Descendants()));
        }

        internal Dictionary<string, object> Json()
        {
            // The etag is always "0" here. Box gives each item an etag that changes with each new
            // version of the item.
            return StandInServer.Obj("type", IsFolder ? "folder" : "file", "id", Id, "etag", "0", "name", Name, "size", Size,
                "parent", Parent == null ? null : StandInServer.Obj("type", "folder", "id", Parent.Id, "sequence_id", null, "etag", null, "name", Parent.Name),
                "created_at", CreatedAt, "modified_at", ModifiedAt);
        }
    }
}
