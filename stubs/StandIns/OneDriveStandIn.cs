// Stand-in for the Microsoft Graph OneDrive API as OneDrive calls it: graph.microsoft.com/v1.0/me/drive (quota,
// items, children pages, search, create folder, rename and move, copy, delete, content with ranges, thumbnails,
// createUploadSession) and api.onedrive.com (the upload session URLs, the copy monitors and the thumbnail links; an
// image's thumbnail is the image itself). Each user's drive is a folder tree with file bytes in memory, reached by the
// user's bearer token. Content is answered at once, not through Graph's redirect to a download URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace StandIns
{
    public sealed class OneDriveStandIn : StandInServer
    {
        private const string Graph = "https://graph.microsoft.com", Other = "https://api.onedrive.com/";
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, Item> copies = new Dictionary<string, Item>();

        /// <summary>
        /// A user's empty drive of total bytes, reached with token
        /// </summary>
        public User AddUser(string token, string name, long total)
        {
            lock (Gate)
            {
                return users[token] = new User(Gate, name, total);
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            string path = Uri.UnescapeDataString(r.Path);
            Match other = Regex.Match(path, "^/(rup|v1.0/monitor|thumbnails)/([^/]+)(?:/.*)?$");
            if (other.Success)
            {
                return Unsigned(r, other.Groups[1].Value, other.Groups[2].Value);
            }
            string bearer = Regex.Replace(r.Headers["Authorization"] ?? "", "^bearer ", "", RegexOptions.IgnoreCase);
            if (!users.TryGetValue(bearer, out User user) || user.Expired)
            {
                return Error(401, "InvalidAuthenticationToken", "Access token has expired or is not yet valid.");
            }
            Match m = Regex.Match(path, @"^/v1\.0/me/drive(?:/items/(?<id>[^/:]+)|/(?<id>root))?(?<rest>:/(?<name>[^/]+):/createUploadSession|/search\(q='(?<q>.*)'\)|.*)$");
            if (!m.Success)
            {
                return Error(400, "invalidRequest", "Invalid request");
            }
            string route = r.Method + " " + (m.Groups["id"].Success ? "item" : "") + (m.Groups["name"].Success ? ":/createUploadSession" : m.Groups["q"].Success ? "/search" : m.Groups["rest"].Value);
            if (route == "GET ")
            {
                return (200, Obj("id", user.Root.Id.Split('!')[0], "driveType", "personal", "owner", Obj("user", Obj("displayName", user.Name, "id", user.Root.Id.Split('!')[0])),
                    "quota", Obj("deleted", 0, "remaining", user.Total - user.Root.Size, "state", "normal", "total", user.Total, "used", user.Root.Size)));
            }
            Item item = user.Get(m.Groups["id"].Value);
            if (item == null)
            {
                return Error(404, "itemNotFound", "Item does not exist");
            }
            switch (route)
            {
                case "GET item": return (200, item.Json());
                case "GET item/children": return Page(item.Children, r);
                case "GET item/search":
                    string q = m.Groups["q"].Value.Replace("''", "'");
                    // Graph search also matches file content and metadata. This stub matches only
                    // a case-insensitive substring of names.
                    return Page(user.Root.All.Skip(1).Where(i => i.Name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0), r);
                case "GET item/content": return Ranged(r, item.Bytes, Error(416, "invalidRange", "The requested range is not satisfiable"));
                case "GET item/thumbnails":
                    Match size = Regex.Match(r.Query["select"] ?? "", @"^c(\d+)x(\d+)_Crop$");
                    return (200, Obj("value", item.IsImage && size.Success ? new[] { Obj("id", "0", size.Value, Obj("height", int.Parse(size.Groups[2].Value),
                        "width", int.Parse(size.Groups[1].Value), "url", Other + "thumbnails/" + item.Id + "/" + size.Value)) } : new object[0]));
                case "POST item/children":
                    if (item.Children.Any(c => c.Name == Str(json, "name")))
                    {
                        return Error(409, "nameAlreadyExists", "An item with the same name already exists under the parent");
                    }
                    return (201, item.Add(Str(json, "name"), null).Json());
                case "PATCH item": return Update(user, item, json);
                case "DELETE item":
                    // Graph moves a deleted item to the recycle bin. This stub drops it outright,
                    // so the quota's deleted count is always 0.
                    item.Parent.Children.Remove(item);
                    return (204, new byte[0]);
                case "POST item/copy":
                    Item target = user.Get(Str((Dictionary<string, object>)json["parentReference"], "id"));
                    if (target == null)
                    {
                        return Error(404, "itemNotFound", "Item does not exist");
                    }
                    string monitor = Guid.NewGuid().ToString("N");
                    // Graph copies in the background, and its monitor can report progress before
                    // completion. Here the copy is made before the 202, so the monitor only ever
                    // reports completed at 100.
                    copies[monitor] = item.CopyTo(target, Str(json, "name") ?? item.Name);
                    r.AnswerHeaders["Location"] = Other + "v1.0/monitor/" + monitor;
                    return (202, new byte[0]);
                case "POST item:/createUploadSession":
                    string id = Guid.NewGuid().ToString("N");
                    bool rename = json.TryGetValue("item", out object options) && Str((Dictionary<string, object>)options, "@microsoft.graph.conflictBehavior") == "rename";
                    sessions[id] = new Session { Parent = item, Name = m.Groups["name"].Value, Rename = rename };
                    return (200, Obj("uploadUrl", Other + "rup/" + id, "expirationDateTime", DateTime.UtcNow.AddDays(1).ToString("o"), "nextExpectedRanges", new[] { "0-" }));
            }
            return Error(400, "invalidRequest", "Invalid request");
        }

        /// <summary>
        /// The URLs handed out that carry no token: upload session chunks, copy monitors, thumbnail links
        /// </summary>
        private (int, object) Unsigned(StandInRequest r, string kind, string id)
        {
            if (kind == "v1.0/monitor" && copies.TryGetValue(id, out Item copy))
            {
                return (200, Obj("operation", "itemCopy", "percentageComplete", 100.0, "resourceId", copy.Id, "status", "completed"));
            }
            if (kind == "thumbnails")
            {
                Item image = users.Values.Select(u => u.Get(id)).FirstOrDefault(i => i != null && i.IsImage);
                return image == null ? Error(404, "itemNotFound", "Item does not exist") : (200, image.Bytes);
            }
            if (kind != "rup" || r.Method != "PUT" || !sessions.TryGetValue(id, out Session session))
            {
                return Error(404, "itemNotFound", "The upload session was not found");
            }
            Match range = Regex.Match(r.Headers["Content-Range"] ?? "", @"^bytes (\d+)-(\d+)/(\d+)$");
            // Graph wants each fragment but the last to be a multiple of 320 KiB. This stub only
            // checks that a fragment starts where the received bytes end and that its length
            // matches its range.
            if (!range.Success || long.Parse(range.Groups[1].Value) != session.Bytes.Length || long.Parse(range.Groups[2].Value) - session.Bytes.Length + 1 != r.Body.Length)
            {
                return Error(416, "invalidRange", "The uploaded fragment overlaps or does not follow the received bytes");
            }
            session.Bytes.Write(r.Body, 0, r.Body.Length);
            if (session.Bytes.Length < long.Parse(range.Groups[3].Value))
            {
                return (202, Obj("expirationDateTime", DateTime.UtcNow.AddDays(1).ToString("o"), "nextExpectedRanges", new[] { session.Bytes.Length + "-" }));
            }
            sessions.Remove(id);
            string name = session.Name;
            for (int n = 1; session.Rename && session.Parent.Children.Any(c => c.Name == name); n++)
            {
                name = Path.GetFileNameWithoutExtension(session.Name) + " " + n + Path.GetExtension(session.Name);
            }
            session.Parent.Children.RemoveAll(c => c.Name == name);
            return (201, session.Parent.Add(name, session.Bytes.ToArray()).Json());
        }

        /// <summary>
        /// Rename (name) and move (parentReference.id)
        /// </summary>
        private static (int, object) Update(User user, Item item, Dictionary<string, object> json)
        {
            if (json.TryGetValue("parentReference", out object reference) && reference != null)
            {
                Item parent = user.Get(Str((Dictionary<string, object>)reference, "id"));
                if (parent == null || parent.Bytes != null)
                {
                    return Error(404, "itemNotFound", "Item does not exist");
                }
                // Graph refuses a move onto a name already taken in the target folder. This stub
                // checks no names on a move or rename.
                item.Parent.Children.Remove(item);
                parent.Children.Add(item);
                item.Parent = parent;
            }
            item.Name = Str(json, "name") ?? item.Name;
            item.Modified = DateTime.UtcNow;
            return (200, item.Json());
        }

        /// <summary>
        /// A page of $top items from $skiptoken, with the link to the next one while there is one
        /// </summary>
        private static (int, object) Page(IEnumerable<Item> items, StandInRequest r)
        {
            int from = int.Parse(r.Query["$skiptoken"] ?? "0"), top = int.Parse(r.Query["$top"] ?? "200");
            List<Item> found = items.ToList();
            var page = Obj("@odata.context", Graph + "/v1.0/$metadata#Collection(driveItem)", "value", found.Skip(from).Take(top).Select(i => i.Json()).ToList());
            if (from + top < found.Count)
            {
                page["@odata.nextLink"] = Graph + r.Path + "?$top=" + top + "&$skiptoken=" + (from + top);
            }
            return (200, page);
        }

        private static (int, object) Error(int status, string code, string message)
        {
            return (status, Obj("error", Obj("code", code, "message", message)));
        }

        private sealed class Session
        {
            public Item Parent;
            public string Name;
            public bool Rename;
            public readonly MemoryStream Bytes = new MemoryStream();
        }

        /// <summary>
        /// A user's drive: the root folder's tree, the quota's total
        /// </summary>
        public sealed class User
        {
            private readonly object gate;
            internal readonly Item Root;
            public readonly string Name;
            public readonly long Total;

            /// <summary>
            /// When set, the token is answered 401 as an expired one
            /// </summary>
            public bool Expired;

            internal User(object gate, string name, long total)
            {
                this.gate = gate;
                Name = name;
                Total = total;
                Root = new Item(Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), "root", null, null);
            }

            /// <summary>
            /// The file or folder at path ("Docs/a.txt"), made with its folders when missing; bytes null for a folder
            /// </summary>
            public Item Add(string path, byte[] bytes = null)
            {
                lock (gate)
                {
                    Item folder = Root;
                    string[] names = path.Split('/');
                    for (int i = 0; i < names.Length; i++)
                    {
                        folder = folder.Children.Find(c => c.Name == names[i]) ?? folder.Add(names[i], i == names.Length - 1 ? bytes : null);
                    }
                    return folder;
                }
            }

            /// <summary>
            /// The paths, sorted, folders ending in "/", files with ":" and their size
            /// </summary>
            public string Tree()
            {
                lock (gate)
                {
                    return string.Join("|", Root.All.Skip(1).Select(i => i.Path + (i.Bytes == null ? "/" : ":" + i.Bytes.Length)).OrderBy(p => p, StringComparer.Ordinal));
                }
            }

            public Item Find(string path)
            {
                lock (gate)
                {
                    return Root.All.FirstOrDefault(i => i.Path == path);
                }
            }

            internal Item Get(string id)
            {
                return id == "root" ? Root : Root.All.FirstOrDefault(i => i.Id == id);
            }
        }

        public sealed class Item
        {
            private readonly string drive;
            private int next = 101;
            public readonly string Id;
            public string Name;
            public Item Parent;
            public readonly byte[] Bytes;
            public readonly List<Item> Children = new List<Item>();
            public readonly DateTime Created = DateTime.UtcNow;
            public DateTime Modified = DateTime.UtcNow;

            internal Item(string drive, string name, Item parent, byte[] bytes)
            {
                this.drive = drive;
                Parent = parent;
                Id = drive + "!" + (parent == null ? next : ++Top.next);
                Name = name;
                Bytes = bytes;
            }

            private Item Top => Parent == null ? this : Parent.Top;

            internal bool IsImage => Bytes != null && Regex.IsMatch(Name, @"\.(jpe?g|png)$", RegexOptions.IgnoreCase);

            /// <summary>
            /// This item and all below it
            /// </summary>
            internal IEnumerable<Item> All => new[] { this }.Concat(Children.SelectMany(c => c.All));

            internal long Size => Bytes?.LongLength ?? Children.Sum(c => c.Size);

            /// <summary>
            /// Path from the root, "Docs/a.txt"
            /// </summary>
            public string Path => Parent == null ? "" : (Parent.Parent == null ? "" : Parent.Path + "/") + Name;

            internal Item Add(string name, byte[] bytes)
            {
                var item = new Item(drive, name, this, bytes);
                Children.Add(item);
                return item;
            }

            internal Item CopyTo(Item folder, string name)
            {
                Item copy = folder.Add(name, Bytes);
                foreach (Item child in Children.ToList())
                {
                    child.CopyTo(copy, child.Name);
                }
                return copy;
            }

            internal Dictionary<string, object> Json()
            {
                var json = Obj("id", Id, "name", Name, "createdDateTime", Created.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                    "lastModifiedDateTime", Modified.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), "size", Size);
                if (Parent != null)
                {
                    json["parentReference"] = Obj("driveId", drive, "driveType", "personal", "id", Parent.Id, "path", "/drive/root:" + (Parent.Parent == null ? "" : "/" + Parent.Path));
                }
                json[Bytes == null ? "folder" : "file"] = Bytes == null ? Obj("childCount", Children.Count) : Obj("mimeType", !IsImage ? "application/octet-stream" : Name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg");
                return json;
            }
        }
    }
}
