// Stand-in for the Dropbox API v2 (api.dropboxapi.com and content.dropboxapi.com, the paths in
// DropBoxdll/src/DropboxUrl/DropboxUtilities.cs; a test sends both hosts here): list_folder paged by cursor, search,
// get_metadata, create_folder_v2, move_v2, copy_v2, delete_v2, get_space_usage, upload, upload sessions, ranged download
// and image thumbnails, over an in-memory folder tree with file bytes for each access token a test opens.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace StandIns
{
    public sealed class DropboxStandIn : StandInServer
    {
        /// <summary>
        /// Space of every account, in bytes
        /// </summary>
        public const long Allocated = 2L << 30;

        private static readonly string[] Images = { "jpg", "jpeg", "png", "gif", "bmp", "tif", "tiff" };
        private readonly Dictionary<string, Dictionary<string, Item>> accounts = new Dictionary<string, Dictionary<string, Item>>();
        private readonly HashSet<string> expired = new HashSet<string>();
        private readonly Dictionary<string, (Dictionary<string, Item> files, MemoryStream data)> sessions = new Dictionary<string, (Dictionary<string, Item>, MemoryStream)>();

        /// <summary>
        /// An account with an empty Dropbox, reached with the token
        /// </summary>
        public void Open(string token)
        {
            lock (Gate) accounts[token] = new Dictionary<string, Item>();
        }

        /// <summary>
        /// From now on the token is answered 401 expired_access_token
        /// </summary>
        public void Expire(string token)
        {
            lock (Gate) expired.Add(token);
        }

        /// <summary>
        /// Adds a file, or a folder when bytes is null, with the folders above it
        /// </summary>
        public void Put(string token, string path, byte[] bytes = null)
        {
            lock (Gate) Write(accounts[token], path, bytes);
        }

        /// <summary>
        /// Every path of the account, a folder's ending in "/", sorted
        /// </summary>
        public List<string> Paths(string token)
        {
            lock (Gate) return accounts[token].Values.Select(i => i.Path + (i.Folder ? "/" : "")).OrderBy(p => p, StringComparer.Ordinal).ToList();
        }

        public byte[] Read(string token, string path)
        {
            lock (Gate) return accounts[token][path.ToLowerInvariant()].Bytes;
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            string token = (r.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            if (expired.Contains(token) || !accounts.TryGetValue(token, out var files))
            {
                return Error(401, expired.Contains(token) ? "expired_access_token" : "invalid_access_token");
            }
            string header = r.Headers["Dropbox-API-Arg"];
            var arg = header == null ? json : (Dictionary<string, object>)Serializer.DeserializeObject(header);
            string path = Str(arg, "path") ?? "";
            files.TryGetValue(path.ToLowerInvariant(), out Item item);
            switch (r.Path)
            {
                // The recursive argument is ignored, so only direct children are listed, unlike
                // Dropbox, which lists the whole subtree when it is true.
                case "/2/files/list_folder": return List(files, path, 0, arg.ContainsKey("limit") ? Convert.ToInt32(arg["limit"]) : 2000);
                case "/2/files/list_folder/continue":
                    string[] cursor = Encoding.UTF8.GetString(Convert.FromBase64String(Str(arg, "cursor"))).Split('\n');
                    return List(files, cursor[0], int.Parse(cursor[1]), int.Parse(cursor[2]));
                // start and max_results must be sent here or the lookup throws, while Dropbox
                // defaults them to 0 and 100. The mode argument is ignored, so only names are
                // matched.
                case "/2/files/search": return Search(files, path.ToLowerInvariant(), Str(arg, "query"), Convert.ToInt32(arg["start"]), Convert.ToInt32(arg["max_results"]));
                case "/2/files/get_metadata": return item == null ? Error(409, "path", "not_found") : (200, Meta(item));
                case "/2/files/create_folder_v2": return item != null ? Error(409, "path", "conflict", "folder") : (200, Obj("metadata", Meta(Write(files, path, null))));
                case "/2/files/move_v2":
                case "/2/files/copy_v2": return Relocate(files, Str(arg, "from_path"), Str(arg, "to_path"), r.Path == "/2/files/move_v2");
                case "/2/files/delete_v2":
                    if (item == null)
                    {
                        return Error(409, "path_lookup", "not_found");
                    }
                    foreach (string key in Under(files, item.Key).ToList())
                    {
                        files.Remove(key);
                    }
                    return (200, Obj("metadata", Meta(item)));
                case "/2/users/get_space_usage": return (200, Obj("used", files.Values.Sum(i => i.Folder ? 0 : i.Bytes.LongLength), "allocation", Obj(".tag", "individual", "allocated", Allocated)));
                case "/2/files/upload": return Commit(files, path, r.Body, arg);
                case "/2/files/upload_session/start":
                    string id = Guid.NewGuid().ToString("N");
                    sessions[id] = (files, new MemoryStream());
                    sessions[id].data.Write(r.Body, 0, r.Body.Length);
                    return (200, Obj("session_id", id));
                case "/2/files/upload_session/append_v2":
                case "/2/files/upload_session/finish": return Append(files, r, (Dictionary<string, object>)arg["cursor"], arg.TryGetValue("commit", out object commit) ? (Dictionary<string, object>)commit : null);
                case "/2/files/download": return item == null ? Error(409, "path", "not_found") : item.Folder ? Error(409, "path", "not_file") : Ranged(r, item.Bytes, (206, new byte[0]));
                case "/2/files/get_thumbnail": return item == null ? Error(409, "path", "not_found") : Thumbnail(item, Str(arg, "format"), Str(arg, "size"));
            }
            return (404, Obj("error_summary", "Unknown API function: " + r.Path));
        }

        private static (int, object) List(Dictionary<string, Item> files, string path, int offset, int limit)
        {
            string key = path.ToLowerInvariant();
            if (key != "" && !files.ContainsKey(key))
            {
                return Error(409, "path", "not_found");
            }
            if (key != "" && !files[key].Folder)
            {
                return Error(409, "path", "not_folder");
            }
            var children = files.Values.Where(i => Parent(i.Key) == key).OrderBy(i => i.Key, StringComparer.Ordinal).ToList();
            var page = children.Skip(offset).Take(limit).ToList();
            string cursor = Convert.ToBase64String(Encoding.UTF8.GetBytes(key + "\n" + (offset + page.Count) + "\n" + limit));
            return (200, Obj("entries", page.Select(Meta).ToList(), "cursor", cursor, "has_more", offset + page.Count < children.Count));
        }

        private static (int, object) Search(Dictionary<string, Item> files, string under, string query, int start, int max)
        {
            string[] words = (query ?? "").ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var found = files.Values.Where(i => i.Key.StartsWith(under + "/") && words.All(w => i.Name.ToLowerInvariant().Contains(w)))
                .OrderBy(i => i.Key, StringComparer.Ordinal).ToList();
            var page = found.Skip(start).Take(max).ToList();
            return (200, Obj("matches", page.Select(i => Obj("match_type", Obj(".tag", "filename"), "metadata", Meta(i))).ToList(),
                "more", start + page.Count < found.Count, "start", start + page.Count));
        }

        private static (int, object) Relocate(Dictionary<string, Item> files, string from, string to, bool move)
        {
            if (!files.TryGetValue(from.ToLowerInvariant(), out Item source))
            {
                return Error(409, "from_lookup", "not_found");
            }
            if (files.TryGetValue(to.ToLowerInvariant(), out Item taken))
            {
                return Error(409, "to", "conflict", taken.Folder ? "folder" : "file");
            }
            foreach (Item item in Under(files, source.Key).Select(k => files[k]).OrderBy(i => i.Key.Length).ToList())
            {
                Item placed = Write(files, to + item.Path.Substring(from.Length), item.Bytes);
                if (move)
                {
                    files.Remove(item.Key);
                    placed.Id = item.Id;
                }
            }
            return (200, Obj("metadata", Meta(files[to.ToLowerInvariant()])));
        }

        private (int, object) Append(Dictionary<string, Item> files, StandInRequest r, Dictionary<string, object> cursor, Dictionary<string, object> commit)
        {
            string id = Str(cursor, "session_id");
            if (id == null || !sessions.TryGetValue(id, out var session) || session.files != files)
            {
                return Error(409, "lookup_failed", "not_found");
            }
            if (Convert.ToInt64(cursor["offset"]) != session.data.Length)
            {
                return (409, Obj("error_summary", "lookup_failed/incorrect_offset/..", "error", Obj(".tag", "lookup_failed", "lookup_failed",
                    Obj(".tag", "incorrect_offset", "correct_offset", session.data.Length))));
            }
            session.data.Write(r.Body, 0, r.Body.Length);
            if (commit == null)
            {
                return (200, null);
            }
            sessions.Remove(id);
            return Commit(files, Str(commit, "path"), session.data.ToArray(), commit);
        }

        /// <summary>
        /// Writes an uploaded file; a taken name gets " (1)"... when autorename is set, else a conflict
        /// </summary>
        private static (int, object) Commit(Dictionary<string, Item> files, string path, byte[] bytes, Dictionary<string, object> arg)
        {
            string target = path;
            int dot = path.LastIndexOf('.') > path.LastIndexOf('/') ? path.LastIndexOf('.') : path.Length;
            for (int n = 1; files.ContainsKey(target.ToLowerInvariant()); n++)
            {
                // The mode argument is ignored, so an existing file is never replaced here, while
                // Dropbox overwrites it when mode is overwrite.
                if (!(arg.TryGetValue("autorename", out object rename) && rename is bool b && b))
                {
                    return Error(409, "path", "conflict", "file");
                }
                target = path.Substring(0, dot) + " (" + n + ")" + path.Substring(dot);
            }
            return (200, Meta(Write(files, target, bytes)));
        }

        /// <summary>
        /// The image scaled down to fit the size ("w64h64"), as jpeg or png
        /// </summary>
        private static (int, object) Thumbnail(Item item, string format, string size)
        {
            if (item.Folder || !Images.Contains(item.Name.Substring(item.Name.LastIndexOf('.') + 1).ToLowerInvariant()))
            {
                return Error(409, "unsupported_extension");
            }
            Match m = Regex.Match(size ?? "w64h64", @"w(\d+)h(\d+)");
            try
            {
                using (var image = Image.FromStream(new MemoryStream(item.Bytes)))
                {
                    double scale = Math.Min(1, Math.Min(int.Parse(m.Groups[1].Value) / (double)image.Width, int.Parse(m.Groups[2].Value) / (double)image.Height));
                    using (var thumb = new Bitmap(image, Math.Max(1, (int)Math.Round(image.Width * scale)), Math.Max(1, (int)Math.Round(image.Height * scale))))
                    using (var memory = new MemoryStream())
                    {
                        thumb.Save(memory, format == "png" ? ImageFormat.Png : ImageFormat.Jpeg);
                        // Only the image bytes come back, while Dropbox also sends the file's
                        // metadata in the Dropbox-API-Result header.
                        return (200, memory.ToArray());
                    }
                }
            }
            catch (ArgumentException)
            {
                return Error(409, "unsupported_image");
            }
        }

        /// <summary>
        /// Puts the item at path (replacing one there), creating the folders above it
        /// </summary>
        private static Item Write(Dictionary<string, Item> files, string path, byte[] bytes)
        {
            string parent = Parent(path);
            if (parent != "" && !files.ContainsKey(parent.ToLowerInvariant()))
            {
                Write(files, parent, null);
            }
            var item = new Item { Id = "id:" + Guid.NewGuid().ToString("N").Substring(0, 22), Path = path, Bytes = bytes, Modified = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") };
            files[item.Key] = item;
            return item;
        }

        private static IEnumerable<string> Under(Dictionary<string, Item> files, string key)
        {
            return files.Keys.Where(k => k == key || k.StartsWith(key + "/"));
        }

        private static string Parent(string path)
        {
            return path.Substring(0, Math.Max(0, path.LastIndexOf('/')));
        }

        private static Dictionary<string, object> Meta(Item i)
        {
            var meta = Obj(".tag", i.Folder ? "folder" : "file", "name", i.Name, "id", i.Id, "path_lower", i.Key, "path_display", i.Path);
            if (!i.Folder)
            {
                meta["client_modified"] = meta["server_modified"] = i.Modified;
                meta["rev"] = i.Id.Substring(3, 9);
                meta["size"] = i.Bytes.LongLength;
            }
            return meta;
        }

        /// <summary>
        /// Dropbox's error shape: {"error_summary": "a/b/..", "error": {".tag": "a", "a": {".tag": "b"}}}
        /// </summary>
        private static (int, object) Error(int status, params string[] tags)
        {
            Dictionary<string, object> error = null;
            for (int i = tags.Length - 1; i >= 0; i--)
            {
                var level = Obj(".tag", tags[i]);
                if (error != null)
                {
                    level[tags[i]] = error;
                }
                error = level;
            }
            return (status, Obj("error_summary", string.Join("/", tags) + "/..", "error", error));
        }

        private sealed class Item
        {
            public string Id, Path, Modified;

            /// <summary>
            /// The file's bytes; null for a folder
            /// </summary>
            public byte[] Bytes;

            public bool Folder => Bytes == null;
            public string Key => Path.ToLowerInvariant();
            public string Name => Path.Substring(Path.LastIndexOf('/') + 1);
        }
    }
}
