// Stand-in for the pCloud API (api.pcloud.com, the paths in PClouddll/src/PCloudUrl/PCloudUtilities.cs) and for the
// download host its getfilelink answers name: accounts by access token, each a folder tree with file bytes, in memory.
// Answers carry pCloud's "result" codes; an unknown token is answered 401. A thumbnail is the image scaled into the size, as PNG.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace StandIns
{
    public sealed class PCloudStandIn : StandInServer
    {
        /// <summary>
        /// The host getfilelink names, to be redirected to Url as api.pcloud.com is
        /// </summary>
        public const string DownloadHost = "c1.pcloud.com";

        private readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, Item> links = new Dictionary<string, Item>();
        private long lastId;

        /// <summary>
        /// An account whose access token is token, with an empty root folder (id 0)
        /// </summary>
        public Account AddAccount(string token, string email, long quota = 10L << 30)
        {
            lock (Gate)
            {
                return tokens[token] = new Account { Email = email, Quota = quota, Root = new Item { Id = 0, IsFolder = true, Name = "/", Created = Now() } };
            }
        }

        /// <summary>
        /// A folder (bytes null) or file added to the folder parent
        /// </summary>
        public Item Add(Item parent, string name, byte[] bytes = null)
        {
            lock (Gate)
            {
                var item = new Item { Id = ++lastId, IsFolder = bytes == null, Name = name, Bytes = bytes, Parent = parent, Created = Now() };
                parent.Children.Add(item);
                return item;
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            if (r.Path.StartsWith("/dl/"))
            {
                return links.TryGetValue(r.Path.Split('/')[2], out Item link) ? Ranged(r, link.Bytes, (206, new byte[0])) : (404, Obj("message", "Link expired."));
            }
            string bearer = Regex.Replace(r.Headers["Authorization"] ?? "", "^bearer ", "", RegexOptions.IgnoreCase);
            if (!tokens.TryGetValue(bearer, out Account a))
            {
                return (401, Error(2094, "Invalid 'access_token' provided."));
            }
            var q = r.Query;
            Item folder = a.Find(q["folderid"], true), file = a.Find(q["fileid"], false), to = a.Find(q["tofolderid"], true);
            switch (r.Path)
            {
                case "/userinfo":
                    return (200, Obj("result", 0, "email", a.Email, "emailverified", true, "registered", a.Root.Created, "premium", false,
                        "quota", a.Quota, "usedquota", a.Root.Size, "language", "en"));
                case "/listfolder":
                    // The recursive argument of pCloud's listfolder is ignored, so contents go
                    // only one level down.
                    return folder == null ? NoFolder() : (200, Obj("result", 0, "metadata", Meta(folder, q["nofiles"] == "1" ? 1 : 2)));
                case "/createfolder":
                    return folder == null ? NoFolder() : folder.Children.Any(c => c.Name == q["name"]) ? Exists() : (200, Obj("result", 0, "metadata", Meta(Add(folder, q["name"]), 0)));
                case "/renamefolder":
                case "/renamefile":
                    Item moved = r.Path == "/renamefile" ? file : folder;
                    if (moved == null || moved.Parent == null)
                    {
                        return r.Path == "/renamefile" ? NoFile() : NoFolder();
                    }
                    return q["tofolderid"] != null && to == null ? NoFolder() : Place(moved, to ?? moved.Parent, q["toname"] ?? moved.Name);
                case "/copyfile":
                case "/copyfolder":
                    Item source = r.Path == "/copyfile" ? file : folder;
                    if (source == null || source.Parent == null)
                    {
                        return r.Path == "/copyfile" ? NoFile() : NoFolder();
                    }
                    // pCloud's copyfile overwrites a file of the same name unless noover is set,
                    // and it honours toname. This stub always answers 2004 on a name clash and
                    // keeps the source name.
                    return to == null ? NoFolder() : to.Children.Any(c => c.Name == source.Name) ? Exists() : (200, Obj("result", 0, "metadata", Meta(Copy(source, to), 0)));
                case "/deletefile":
                case "/deletefolderrecursive":
                    Item gone = r.Path == "/deletefile" ? file : folder;
                    if (gone == null || gone.Parent == null)
                    {
                        return r.Path == "/deletefile" ? NoFile() : NoFolder();
                    }
                    gone.Parent.Children.Remove(gone);
                    return (200, gone.IsFolder ? Obj("result", 0, "deletedfiles", gone.All().Count(i => !i.IsFolder), "deletedfolders", gone.All().Count(i => i.IsFolder))
                        : Obj("result", 0, "metadata", Meta(gone, 0)));
                case "/getfilelink":
                    if (file == null)
                    {
                        return NoFile();
                    }
                    string code = Guid.NewGuid().ToString("N");
                    links[code] = file;
                    // The expires value is the current time, and links here never expire, unlike
                    // pCloud's.
                    return (200, Obj("result", 0, "path", "/dl/" + code + "/" + Uri.EscapeDataString(file.Name), "hosts", new[] { DownloadHost }, "expires", Now()));
                case "/getthumb":
                    return file == null ? NoFile() : (200, Thumbnail(file.Bytes, q["size"].Split('x')));
                case "/uploadfile":
                    return Upload(a, r);
            }
            return (200, Error(1000, "Invalid API method."));
        }

        private (int, object) Upload(Account a, StandInRequest r)
        {
            var parts = FormParts(r);
            byte[] folderId = parts.LastOrDefault(p => p.fileName == null && p.name == "folderid").bytes;
            Item folder = a.Find(r.Query["folderid"] ?? (folderId == null ? null : Encoding.UTF8.GetString(folderId)), true);
            if (folder == null)
            {
                return NoFolder();
            }
            var added = new List<Item>();
            foreach (var (_, name, bytes) in parts.Where(p => p.fileName != null))
            {
                string free = name;
                for (int n = 1; r.Query["renameifexists"] == "1" && folder.Children.Any(c => c.Name == free); n++)
                {
                    free = Path.GetFileNameWithoutExtension(name) + " (" + n + ")" + Path.GetExtension(name);
                }
                folder.Children.RemoveAll(c => c.Name == free);
                added.Add(Add(folder, free, bytes));
            }
            return (200, Obj("result", 0, "fileids", added.Select(i => i.Id).ToList(), "metadata", added.Select(i => Meta(i, 0)).ToList()));
        }

        /// <summary>
        /// Puts item into folder as name: the answer of rename and move
        /// </summary>
        private static (int, object) Place(Item item, Item folder, string name)
        {
            if (folder.Children.Any(c => c != item && c.Name == name))
            {
                return Exists();
            }
            item.Parent.Children.Remove(item);
            folder.Children.Add(item);
            item.Parent = folder;
            item.Name = name;
            item.Modified = Now();
            return (200, Obj("result", 0, "metadata", Meta(item, 0)));
        }

        private Item Copy(Item source, Item parent)
        {
            var copy = new Item { Id = ++lastId, IsFolder = source.IsFolder, Name = source.Name, Bytes = source.Bytes, Parent = parent, Created = Now() };
            parent.Children.Add(copy);
            foreach (Item child in source.Children.ToList())
            {
                Copy(child, copy);
            }
            return copy;
        }

        /// <summary>
        /// The metadata of an item, with its contents down to depth levels (files at the last level only when depth is 2)
        /// </summary>
        private static Dictionary<string, object> Meta(Item item, int depth)
        {
            var meta = Obj("id", (item.IsFolder ? "d" : "f") + item.Id, "name", item.Name, "created", item.Created, "modified", item.Modified ?? item.Created,
                "isfolder", item.IsFolder, item.IsFolder ? "folderid" : "fileid", item.Id);
            if (item.Parent != null)
            {
                meta["parentfolderid"] = item.Parent.Id;
            }
            if (!item.IsFolder)
            {
                meta["size"] = item.Bytes.LongLength;
            }
            else if (depth > 0)
            {
                meta["contents"] = item.Children.Where(c => depth == 2 || c.IsFolder).Select(c => Meta(c, 0)).ToList();
            }
            return meta;
        }

        private static byte[] Thumbnail(byte[] bytes, string[] size)
        {
            using (var image = Image.FromStream(new MemoryStream(bytes)))
            {
                double scale = Math.Min(1, Math.Min(int.Parse(size[0]) / (double)image.Width, int.Parse(size[1]) / (double)image.Height));
                using (var thumb = new Bitmap(image, Math.Max(1, (int)Math.Round(image.Width * scale)), Math.Max(1, (int)Math.Round(image.Height * scale))))
                using (var png = new MemoryStream())
                {
                    thumb.Save(png, ImageFormat.Png);
                    return png.ToArray();
                }
            }
        }

        private static (int, object) NoFolder() => (200, Error(2005, "Directory does not exist."));

        private static (int, object) NoFile() => (200, Error(2009, "File not found."));

        private static (int, object) Exists() => (200, Error(2004, "File or folder alredy exists."));

        private static Dictionary<string, object> Error(int result, string error) => Obj("result", result, "error", error);

        private static string Now() => DateTime.UtcNow.ToString("ddd, dd MMM yyyy HH:mm:ss '+0000'", CultureInfo.InvariantCulture);

        public sealed class Account
        {
            public string Email;
            public long Quota;
            public Item Root;

            internal Item Find(string id, bool folder)
            {
                return id == null ? null : Root.All().FirstOrDefault(i => i.IsFolder == folder && i.Id.ToString() == id);
            }
        }

        public sealed class Item
        {
            public long Id;
            public bool IsFolder;
            public string Name, Created, Modified;
            public byte[] Bytes;
            public Item Parent;
            public readonly List<Item> Children = new List<Item>();

            /// <summary>
            /// This item and everything under it
            /// </summary>
            public IEnumerable<Item> All() => new[] { this }.Concat(Children.SelectMany(c => c.All()));

            internal long Size => All().Sum(i => i.Bytes?.LongLength ?? 0);

            public Item this[string name] => Children.Single(c => c.Name == name);
        }
    }
}
