// Stand-in for the Google Drive v3 API as GoogleDrivedll calls it: www.googleapis.com/drive/v3 (about, files: list
// and search, metadata, media with ranges, create folder, rename, move, copy, delete), the resumable upload at
// /upload/drive/v3/files and the session URL it hands out, and the files' thumbnail links (docs.google.com/feeds/vt;
// an image's thumbnail is the image itself). Each user's drive is a folder tree with file bytes in memory, reached by
// the user's bearer token; answers keep only the fields a request asks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace StandIns
{
    public sealed class GoogleDriveStandIn : StandInServer
    {
        public const string FolderMime = "application/vnd.google-apps.folder";
        private const string SessionUrl = "https://www.googleapis.com/upload/drive/v3/files?uploadType=resumable&upload_id=";
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        /// <summary>
        /// A user's empty drive, reached with token
        /// </summary>
        public User AddUser(string token, string email, long limit)
        {
            lock (Gate)
            {
                return users[token] = new User(Gate, token, email, limit);
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            string bearer = (r.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            if (!users.TryGetValue(bearer, out User user) || user.Expired)
            {
                return Error(401, "authError", "Invalid Credentials");
            }
            string id = Regex.Match(r.Path, "^/drive/v3/files/([^/]+)").Groups[1].Value;
            id = id == "" ? r.Query["id"] : id;
            string route = r.Method + " " + Regex.Replace(r.Path, "^/drive/v3/files/[^/]+", "/drive/v3/files/{id}");
            switch (route)
            {
                case "GET /drive/v3/about":
                    return (200, Select(Obj("user", Obj("kind", "drive#user", "displayName", user.Email.Split('@')[0], "emailAddress", user.Email, "me", true),
                        "storageQuota", Obj("limit", user.Limit.ToString(), "usage", user.Usage.ToString(), "usageInDrive", user.Usage.ToString(), "usageInDriveTrash", "0")), r));
                case "GET /drive/v3/files": return List(user, r);
                case "POST /drive/v3/files": return Created(user, json, Str(json, "mimeType") == FolderMime ? null : new byte[0], r);
                case "POST /upload/drive/v3/files": return Open(user, json, r);
                case "PUT /upload/drive/v3/files": return Chunk(r);
            }
            File file = user.Get(id);
            if (file == null)
            {
                return Error(404, "notFound", "File not found: " + id + ".");
            }
            switch (route)
            {
                case "GET /drive/v3/files/{id}": return r.Query["alt"] == "media" ? Media(file, r) : (200, Select(file.Json(), r));
                case "GET /feeds/vt": return file.HasThumbnail ? (200, file.Bytes) : Error(404, "notFound", "No thumbnail.");
                case "PATCH /drive/v3/files/{id}": return Update(user, file, json, r);
                case "DELETE /drive/v3/files/{id}":
                    user.Files.RemoveAll(f => f == file || f.Path.StartsWith(file.Path + "/"));
                    return (204, new byte[0]);
                case "POST /drive/v3/files/{id}/copy":
                    if (file.IsFolder)
                    {
                        return Error(403, "fileNotCopyable", "Folders cannot be copied.");
                    }
                    json["name"] = Str(json, "name") ?? "Copy of " + file.Name;
                    return Created(user, json, file.Bytes, r);
            }
            return Error(404, "notFound", "Not Found");
        }

        /// <summary>
        /// files.list for the two queries the library sends: a folder's children, or names holding a word that starts with the text
        /// </summary>
        private static (int, object) List(User user, StandInRequest r)
        {
            Match q = Regex.Match(r.Query["q"] ?? "", @"^(?:'(?<in>(?:[^'\\]|\\.)*)' in parents|name contains '(?<name>(?:[^'\\]|\\.)*)') and trashed\s*=\s*false$");
            if (!q.Success)
            {
                return Error(400, "invalid", "Invalid Value");
            }
            File parent = q.Groups["in"].Success ? user.Get(Unescape(q.Groups["in"].Value)) : null;
            if (q.Groups["in"].Success && parent == null)
            {
                return Error(404, "notFound", "File not found: " + q.Groups["in"].Value + ".");
            }
            string word = @"(?<![\p{L}\p{N}])" + Regex.Escape(Unescape(q.Groups["name"].Value));
            List<File> found = user.Files.Where(f => f.Parent != null && (parent != null ? f.Parent == parent : Regex.IsMatch(f.Name, word, RegexOptions.IgnoreCase))).ToList();
            // A page token here is the plain index of the next file, whereas Drive hands out
            // opaque tokens.
            int from = int.Parse(r.Query["pageToken"] ?? "0"), size = Math.Min(int.Parse(r.Query["pageSize"] ?? "100"), 1000);
            var page = Obj("kind", "drive#fileList", "files", found.Skip(from).Take(size).Select(f => f.Json()).ToList());
            if (from + size < found.Count)
            {
                page["nextPageToken"] = (from + size).ToString();
            }
            return (200, Select(page, r));
        }

        /// <summary>
        /// A new folder, or a file of bytes, named and placed as the metadata says
        /// </summary>
        private static (int, object) Created(User user, Dictionary<string, object> json, byte[] bytes, StandInRequest r)
        {
            File parent = user.Get(json.TryGetValue("parents", out object parents) ? (string)((object[])parents)[0] : "root");
            if (parent == null)
            {
                return Error(404, "notFound", "File not found: " + ((object[])parents)[0] + ".");
            }
            if (bytes != null && user.Usage + bytes.LongLength > user.Limit)
            {
                return Error(403, "storageQuotaExceeded", "The user's Drive storage quota has been exceeded.");
            }
            return (200, Select(user.Add(parent, Str(json, "name") ?? "Untitled", bytes).Json(), r));
        }

        /// <summary>
        /// Rename (name in the body) and move (addParents, removing the present parent)
        /// </summary>
        private static (int, object) Update(User user, File file, Dictionary<string, object> json, StandInRequest r)
        {
            if (r.Query["addParents"] != null)
            {
                File parent = user.Get(r.Query["addParents"]);
                if (parent == null)
                {
                    return Error(404, "notFound", "File not found: " + r.Query["addParents"] + ".");
                }
                if (!(r.Query["removeParents"] ?? "").Split(',').Contains(file.Parent.Id))
                {
                    return Error(403, "cannotAddParent", "Increasing the number of parents is not allowed.");
                }
                file.Parent = parent;
            }
            file.Name = Str(json, "name") ?? file.Name;
            file.Modified = DateTime.UtcNow;
            return (200, Select(file.Json(), r));
        }

        /// <summary>
        /// The file's bytes, or the range the Range header asks for
        /// </summary>
        private static (int, object) Media(File file, StandInRequest r)
        {
            if (file.IsFolder)
            {
                return Error(403, "fileNotDownloadable", "Only files with binary content can be downloaded.");
            }
            return Ranged(r, file.Bytes, Error(416, "requestedRangeNotSatisfiable", "Request range not satisfiable"));
        }

        /// <summary>
        /// Opens a resumable upload session for the metadata and length given; its URL comes back in Location
        /// </summary>
        private (int, object) Open(User user, Dictionary<string, object> json, StandInRequest r)
        {
            File parent = user.Get(json.TryGetValue("parents", out object parents) ? (string)((object[])parents)[0] : "root");
            if (parent == null)
            {
                return Error(404, "notFound", "File not found: " + ((object[])parents)[0] + ".");
            }
            long length = long.Parse(r.Headers["X-Upload-Content-Length"] ?? "-1");
            if (user.Usage + length > user.Limit)
            {
                return Error(403, "storageQuotaExceeded", "The user's Drive storage quota has been exceeded.");
            }
            string id = Guid.NewGuid().ToString("N");
            sessions[id] = new Session { User = user, Parent = parent, Name = Str(json, "name") ?? "Untitled", Length = length, Fields = r.Query["fields"] };
            r.AnswerHeaders["Location"] = SessionUrl + id;
            return (200, new byte[0]);
        }

        /// <summary>
        /// A chunk of a session, at the offset received so far: 308 with the Range held while bytes are missing, then the file
        /// </summary>
        private (int, object) Chunk(StandInRequest r)
        {
            if (!sessions.TryGetValue(r.Query["upload_id"] ?? "", out Session session))
            {
                return Error(404, "notFound", "No such upload session.");
            }
            Match range = Regex.Match(r.Headers["Content-Range"] ?? "", @"^bytes (\d+)-(\d+)/(\d+)$");
            if (!range.Success || long.Parse(range.Groups[1].Value) != session.Bytes.Length || long.Parse(range.Groups[2].Value) - session.Bytes.Length + 1 != r.Body.Length
                || (session.Length >= 0 && long.Parse(range.Groups[3].Value) != session.Length))
            {
                return Error(400, "badContentRange", "Invalid Content-Range: " + r.Headers["Content-Range"]);
            }
            session.Bytes.Write(r.Body, 0, r.Body.Length);
            if (session.Bytes.Length < long.Parse(range.Groups[3].Value))
            {
                r.AnswerHeaders["Range"] = "bytes=0-" + (session.Bytes.Length - 1);
                return (308, new byte[0]);
            }
            sessions.Remove(r.Query["upload_id"]);
            return (200, Select(session.User.Add(session.Parent, session.Name, session.Bytes.ToArray()).Json(), session.Fields));
        }

        private static (int, object) Error(int code, string reason, string message)
        {
            return (code, Obj("error", Obj("code", code, "message", message, "errors", new[] { Obj("domain", "global", "reason", reason, "message", message) })));
        }

        private static string Unescape(string quoted)
        {
            return Regex.Replace(quoted, @"\\(.)", "$1");
        }

        private static object Select(Dictionary<string, object> value, StandInRequest r)
        {
            return Select(value, r.Query["fields"]);
        }

        /// <summary>
        /// Only the fields asked for, e.g. "nextPageToken,files(id,name)"; all when none are
        /// </summary>
        private static object Select(object value, string fields)
        {
            // With no fields asked for, every field held comes back. Drive v3 then answers only
            // its default set, such as kind, id, name and mimeType.
            if (fields == null)
            {
                return value;
            }
            if (value is List<Dictionary<string, object>> list)
            {
                return list.Select(v => Select(v, fields)).ToList();
            }
            var all = (Dictionary<string, object>)value;
            var selected = new Dictionary<string, object>();
            foreach (Match field in Regex.Matches(fields, @"(\w+)(?:\(([^)]*)\))?"))
            {
                if (all.TryGetValue(field.Groups[1].Value, out object inner))
                {
                    selected[field.Groups[1].Value] = field.Groups[2].Success ? Select(inner, field.Groups[2].Value) : inner;
                }
            }
            return selected;
        }

        private sealed class Session
        {
            public User User;
            public File Parent;
            public string Name, Fields;
            public long Length;
            public readonly MemoryStream Bytes = new MemoryStream();
        }

        /// <summary>
        /// A user's drive: the files, "root" the top folder
        /// </summary>
        public sealed class User
        {
            private readonly object gate;
            internal readonly List<File> Files = new List<File>();
            public readonly string Token, Email;
            public readonly long Limit;

            /// <summary>
            /// When set, the token is answered 401 as an expired one
            /// </summary>
            public bool Expired;

            internal User(object gate, string token, string email, long limit)
            {
                this.gate = gate;
                Token = token;
                Email = email;
                Limit = limit;
                Files.Add(new File { Id = "0A" + Guid.NewGuid().ToString("N").Substring(0, 17), Name = "My Drive", MimeType = FolderMime });
            }

            internal long Usage => Files.Sum(f => f.Bytes?.LongLength ?? 0);

            /// <summary>
            /// The file or folder at path ("Docs/a.txt"), made with its folders when missing; bytes null for a folder
            /// </summary>
            public File Add(string path, byte[] bytes = null)
            {
                lock (gate)
                {
                    File folder = Files[0];
                    string[] names = path.Split('/');
                    for (int i = 0; i < names.Length; i++)
                    {
                        folder = Files.Find(f => f.Parent == folder && f.Name == names[i]) ?? Add(folder, names[i], i == names.Length - 1 ? bytes : null);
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
                    return string.Join("|", Files.Skip(1).Select(f => f.Path + (f.IsFolder ? "/" : ":" + f.Bytes.Length)).OrderBy(p => p, StringComparer.Ordinal));
                }
            }

            public File Find(string path)
            {
                lock (gate)
                {
                    return Files.Find(f => f.Path == path);
                }
            }

            internal File Get(string id)
            {
                return id == "root" ? Files[0] : Files.Find(f => f.Id == id);
            }

            internal File Add(File parent, string name, byte[] bytes)
            {
                var file = new File { Id = "1" + Guid.NewGuid().ToString("N"), Name = name, Parent = parent, Bytes = bytes, MimeType = bytes == null ? FolderMime : MimeType(name) };
                Files.Add(file);
                return file;
            }

            private static string MimeType(string name)
            {
                // Only these extensions get their own type, and anything else becomes
                // application/octet-stream. Drive recognises many more, a PDF for one.
                switch (Path.GetExtension(name).ToLowerInvariant())
                {
                    case ".jpg": case ".jpeg": return "image/jpeg";
                    case ".png": return "image/png";
                    case ".txt": return "text/plain";
                    default: return "application/octet-stream";
                }
            }
        }

        public sealed class File
        {
            public string Id, Name, MimeType;
            public File Parent;
            public byte[] Bytes;
            public readonly DateTime Created = DateTime.UtcNow;
            public DateTime Modified = DateTime.UtcNow;

            public bool IsFolder => MimeType == FolderMime;

            internal bool HasThumbnail => MimeType.StartsWith("image/");

            /// <summary>
            /// Path from the top folder, "Docs/a.txt"
            /// </summary>
            public string Path => Parent == null ? "" : (Parent.Parent == null ? "" : Parent.Path + "/") + Name;

            internal Dictionary<string, object> Json()
            {
                var json = Obj("kind", "drive#file", "id", Id, "name", Name, "mimeType", MimeType, "createdTime", Created.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                    "modifiedTime", Modified.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), "hasThumbnail", HasThumbnail);
                if (Parent != null)
                {
                    json["parents"] = new[] { Parent.Id };
                }
                if (!IsFolder)
                {
                    json["size"] = Bytes.LongLength.ToString();
                    if (Name.Contains("."))
                    {
                        json["fileExtension"] = Name.Substring(Name.LastIndexOf('.') + 1);
                    }
                }
                if (HasThumbnail)
                {
                    json["thumbnailLink"] = "https://docs.google.com/feeds/vt?id=" + Id + "&sz=s220";
                }
                return json;
            }
        }
    }
}
