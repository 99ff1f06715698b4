// Stand-in for the Apple iCloud web services the program's iCloud client (001 src/iCloud) calls: the Apple ID sign-in
// (idmsa.apple.com, with the two-factor code step), setup.icloud.com (accountLogin, validate, storageUsageInfo), the iCloud
// Drive hosts (drivews: listing, createFolders, moveItems, moveItemsToTrash; docws: download by id, upload prepare,
// update/documents) and the content links it hands out at its own address (upload, download), over an in-memory drive tree
// with file bytes per Apple ID. The Apple hosts reach it through a proxy redirect that keeps their names (it listens for
// any host), so the session cookie it sets for .icloud.com (not Secure: the redirect speaks http) is kept as Apple's is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace StandIns
{
    public sealed class ICloudStandIn : StandInServer
    {
        /// <summary>
        /// The hosts to redirect here: the sign-in hosts, and the drive hosts the login answer names (the client also names p28-drivews itself)
        /// </summary>
        public static readonly string[] Hosts = { "idmsa.apple.com", "setup.icloud.com", "p28-drivews.icloud.com", "p28-docws.icloud.com" };
        private const string Zone = "com.apple.CloudDocs";
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> authTokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, Account> cookies = new Dictionary<string, Account>();
        private readonly Dictionary<string, Item> links = new Dictionary<string, Item>();
        private readonly Dictionary<string, Account> uploads = new Dictionary<string, Account>();
        private readonly Dictionary<string, byte[]> receipts = new Dictionary<string, byte[]>();
        private long version;

        public sealed class Account
        {
            public string AppleId, Password, Dsid, Session, Code;
            public bool TwoFactor, Locked, Verified;
            public Item Root;
            public HashSet<string> Documents = new HashSet<string>();
        }

        public sealed class Item
        {
            public string Docwsid, Name, Etag, Modified;
            public byte[] Bytes;
            public Item Parent;
            public List<Item> Children = new List<Item>();
            public bool IsFolder => Bytes == null;
            public string Drivewsid => (IsFolder ? "FOLDER::" : "FILE::") + Zone + "::" + Docwsid;
        }

        protected override string Prefix => Url.Replace("127.0.0.1", "*");

        /// <summary>
        /// An Apple ID with an empty iCloud Drive; with twoFactor the sign-in asks for the code sent to its trusted device
        /// </summary>
        public Account AddAccount(string appleId, string password, bool twoFactor = false, bool locked = false)
        {
            lock (Gate)
            {
                return accounts[appleId] = new Account
                {
                    AppleId = appleId, Password = password, TwoFactor = twoFactor, Locked = locked, Dsid = (accounts.Count + 1000001).ToString(),
                    Root = new Item { Docwsid = "root", Name = "", Etag = Etag(), Modified = Now() }
                };
            }
        }

        /// <summary>
        /// A folder (bytes null) or file added to the folder parent
        /// </summary>
        public Item Add(Item parent, string name, byte[] bytes = null)
        {
            lock (Gate)
            {
                var item = new Item { Docwsid = Guid.NewGuid().ToString().ToUpper(), Name = name, Bytes = bytes, Parent = parent, Etag = Etag(), Modified = Now() };
                parent.Children.Add(item);
                return item;
            }
        }

        /// <summary>
        /// The item at a "/"-separated path under root, or null
        /// </summary>
        public Item Find(Item root, string path)
        {
            lock (Gate)
            {
                return path.Split('/').Aggregate(root, (folder, name) => folder?.Children.FirstOrDefault(c => c.Name == name));
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            if (r.Path.StartsWith("/appleauth/auth/"))
            {
                return Auth(r, json);
            }
            if (r.Path.StartsWith("/download/"))
            {
                return links.TryGetValue(r.Path.Substring(10), out Item link) ? (200, (object)link.Bytes) : (404, Obj("error", "NOT_FOUND"));
            }
            if (r.Path.StartsWith("/upload/"))
            {
                return Upload(r);
            }
            object body = r.Body.Length > 0 ? Serializer.DeserializeObject(r.Text) : null;
            if (r.Path == "/setup/ws/1/accountLogin")
            {
                return authTokens.TryGetValue(Str((Dictionary<string, object>)body, "dsWebAuthToken") ?? "", out Account signedIn) ? Login(r, signedIn) : (421, Obj("error", "Invalid token"));
            }
            Match cookie = Regex.Match(r.Headers["Cookie"] ?? "", "X-APPLE-WEBAUTH-TOKEN=([^;,\\s]+)");
            if (!cookies.TryGetValue(cookie.Groups[1].Value, out Account a) || (r.Query["dsid"] != null && r.Query["dsid"] != a.Dsid))
            {
                return (421, Obj("error", "Missing X-APPLE-WEBAUTH-TOKEN cookie"));
            }
            switch (r.Path)
            {
                case "/setup/ws/1/validate":
                    return Login(r, a);
                case "/setup/ws/1/storageUsageInfo":
                    return (200, Obj("storageUsageInfo", Obj("totalStorageInBytes", 5L << 30, "usedStorageInBytes", Used(a.Root))));
                case "/retrieveItemDetails":
                    return (200, Obj("items", Entries(a, ((Dictionary<string, object>)body)["items"], false)));
                case "/retrieveItemDetailsInFolders":
                    return (200, Entries(a, body, true));
                case "/createFolders":
                    return CreateFolders(a, (Dictionary<string, object>)body);
                case "/moveItems":
                case "/moveItemsToTrash":
                    return Move(a, (Dictionary<string, object>)body);
                case "/ws/com.apple.CloudDocs/upload/web":
                    string id = Guid.NewGuid().ToString("N"), document = Guid.NewGuid().ToString().ToUpper();
                    uploads[id] = a;
                    a.Documents.Add(document);
                    return (200, new[] { Obj("document_id", document, "url", Url + "upload/" + id, "owner", a.Dsid) });
                case "/ws/com.apple.CloudDocs/update/documents":
                    return AddFile(a, (Dictionary<string, object>)body);
            }
            if (Regex.IsMatch(r.Path, "^/ws/[^/]+/download/by_id$"))
            {
                Item file = Find(a, "FILE::" + Zone + "::" + r.Query["document_id"]);
                if (file == null)
                {
                    return (404, Obj("error", "NOT_FOUND"));
                }
                string token = Guid.NewGuid().ToString("N");
                links[token] = file;
                return (200, Obj("document_id", file.Docwsid, "data_token", Obj("url", Url + "download/" + token, "token", token, "size", file.Bytes.LongLength)));
            }
            return (404, Obj("error", "NOT_FOUND"));
        }

        /// <summary>
        /// signin, the two-factor code and trust; the session is named by X-Apple-ID-Session-Id and scnt
        /// </summary>
        private (int, object) Auth(StandInRequest r, Dictionary<string, object> json)
        {
            if (r.Path == "/appleauth/auth/signin")
            {
                if (!accounts.TryGetValue(Str(json, "accountName") ?? "", out Account a) || a.Password != Str(json, "password"))
                {
                    return (401, Obj("serviceErrors", new[] { Obj("code", "-20101", "message", "Your Apple ID or password was incorrect.") }));
                }
                if (a.Locked)
                {
                    return (403, Obj("serviceErrors", new[] { Obj("code", "-20209", "message", "This Apple ID has been locked for security reasons.") }));
                }
                sessions.Remove(a.Session ?? "");
                a.Session = Guid.NewGuid().ToString("N");
                sessions[a.Session] = a;
                a.Verified = !a.TwoFactor;
                a.Code = a.TwoFactor ? new Random().Next(1000000).ToString("D6") : null;
                r.AnswerHeaders["X-Apple-ID-Session-Id"] = a.Session;
                r.AnswerHeaders["scnt"] = "scnt-" + a.Session;
                r.AnswerHeaders["X-Apple-ID-Account-Country"] = "USA";
                if (a.TwoFactor)
                {
                    return (409, Obj("authType", "hsa2"));
                }
                r.AnswerHeaders["X-Apple-Session-Token"] = AuthToken(a);
                return (200, Obj("authType", "non-sa"));
            }
            string session = r.Headers["X-Apple-ID-Session-Id"] ?? "";
            if (!sessions.TryGetValue(session, out Account s) || r.Headers["scnt"] != "scnt-" + session)
            {
                return (401, Obj("error", "Session expired"));
            }
            if (r.Path == "/appleauth/auth/verify/trusteddevice/securitycode")
            {
                json.TryGetValue("securityCode", out object code);
                if (s.Code == null || Str((Dictionary<string, object>)code, "code") != s.Code)
                {
                    return (400, Obj("serviceErrors", new[] { Obj("code", "-21669", "message", "Incorrect verification code.") }));
                }
                s.Verified = true;
                return (204, new byte[0]);
            }
            if (r.Path == "/appleauth/auth/2sv/trust" && s.Verified)
            {
                r.AnswerHeaders["X-Apple-Session-Token"] = AuthToken(s);
                r.AnswerHeaders["X-Apple-TwoSV-Trust-Token"] = Guid.NewGuid().ToString("N");
                return (204, new byte[0]);
            }
            return (401, Obj("error", "Not verified"));
        }

        private string AuthToken(Account a)
        {
            string token = Guid.NewGuid().ToString("N");
            authTokens[token] = a;
            return token;
        }

        /// <summary>
        /// The login answer (accountLogin, validate); a sign-in sets the web session cookie
        /// </summary>
        private (int, object) Login(StandInRequest r, Account a)
        {
            if (r.Path.EndsWith("/accountLogin"))
            {
                string cookie = Guid.NewGuid().ToString("N");
                cookies[cookie] = a;
                r.AnswerHeaders["Set-Cookie"] = "X-APPLE-WEBAUTH-TOKEN=" + cookie + "; Domain=.icloud.com; Path=/; HttpOnly";
            }
            return (200, Obj("dsInfo", Obj("dsid", a.Dsid, "appleId", a.AppleId, "aDsID", "D" + a.Dsid),
                "webservices", Obj("drivews", Obj("url", "https://" + Hosts[2] + ":443", "status", "active"), "docws", Obj("url", "https://" + Hosts[3] + ":443", "status", "active"))));
        }

        private List<object> Entries(Account a, object items, bool children)
        {
            return ((object[])items).Select(i => Find(a, Str((Dictionary<string, object>)i, "drivewsid")))
                .Select(item => item == null ? Obj("status", "NOT_FOUND") : (object)Entry(item, children)).ToList();
        }

        private (int, object) CreateFolders(Account a, Dictionary<string, object> body)
        {
            Item parent = Find(a, Str(body, "destinationDrivewsId"));
            if (parent == null || !parent.IsFolder)
            {
                return (404, Obj("error", "NOT_FOUND"));
            }
            var folders = ((object[])body["folders"]).Cast<Dictionary<string, object>>()
                .Select(f => Entry(Add(parent, Str(f, "name")), false, "clientId", Str(f, "clientId"))).ToList();
            parent.Etag = Etag();
            return (200, Obj("destinationDrivewsId", parent.Drivewsid, "folders", folders));
        }

        /// <summary>
        /// moveItems (to destinationDrivewsId) and moveItemsToTrash: each item whose etag still matches
        /// </summary>
        private (int, object) Move(Account a, Dictionary<string, object> body)
        {
            Item target = body.ContainsKey("destinationDrivewsId") ? Find(a, Str(body, "destinationDrivewsId")) : null;
            if (body.ContainsKey("destinationDrivewsId") && (target == null || !target.IsFolder))
            {
                return (404, Obj("error", "NOT_FOUND"));
            }
            var results = new List<object>();
            foreach (Dictionary<string, object> i in (object[])body["items"])
            {
                Item item = Find(a, Str(i, "drivewsid"));
                string status = item == null || item == a.Root ? "NOT_FOUND" : item.Etag != Str(i, "etag") ? "ETAG_CONFLICT" : "OK";
                if (status == "OK")
                {
                    item.Parent.Children.Remove(item);
                    item.Parent.Etag = Etag();
                    item.Parent = target;
                    target?.Children.Add(item);
                    item.Etag = Etag();
                }
                results.Add(Obj("drivewsid", Str(i, "drivewsid"), "clientId", Str(i, "clientId"), "status", status));
            }
            if (target != null)
            {
                target.Etag = Etag();
            }
            return (200, Obj("items", results));
        }

        /// <summary>
        /// The upload link: the multipart body's one file; answers the receipt update/documents names
        /// </summary>
        private (int, object) Upload(StandInRequest r)
        {
            var parts = FormParts(r);
            if (!uploads.ContainsKey(r.Path.Substring(8)) || parts.Count == 0)
            {
                return (400, Obj("error", "Bad upload"));
            }
            byte[] bytes = parts[0].bytes;
            string receipt = Guid.NewGuid().ToString("N");
            receipts[receipt] = bytes;
            string checksum = Convert.ToBase64String(System.Security.Cryptography.SHA1.Create().ComputeHash(bytes));
            return (200, Obj("singleFile", Obj("referenceChecksum", checksum, "fileChecksum", checksum, "wrappingKey", receipt, "receipt", receipt, "size", bytes.LongLength)));
        }

        /// <summary>
        /// add_file: the uploaded bytes (by receipt) become the prepared document, named path.path in the folder starting_document_id
        /// </summary>
        private (int, object) AddFile(Account a, Dictionary<string, object> body)
        {
            var data = (Dictionary<string, object>)body["data"];
            var path = (Dictionary<string, object>)body["path"];
            Item parent = Find(a, "FOLDER::" + Zone + "::" + Str(path, "starting_document_id"));
            string document = Str(body, "document_id");
            if (Str(body, "command") != "add_file" || parent == null || !a.Documents.Remove(document ?? "") || !receipts.TryGetValue(Str(data, "receipt") ?? "", out byte[] bytes))
            {
                return (400, Obj("error", "Bad update"));
            }
            receipts.Remove(Str(data, "receipt"));
            Item file = Add(parent, Str(path, "path"), bytes);
            file.Docwsid = document;
            parent.Etag = Etag();
            return (200, Obj("results", new[] { Obj("status", "OK", "document", Obj("document_id", document, "etag", file.Etag, "size", bytes.LongLength, "name", file.Name)) }));
        }

        private Item Find(Account a, string drivewsid)
        {
            return All(a.Root).FirstOrDefault(i => i.Drivewsid == drivewsid);
        }

        private static IEnumerable<Item> All(Item item)
        {
            return new[] { item }.Concat(item.Children.SelectMany(All));
        }

        private static long Used(Item item) => All(item).Sum(i => i.Bytes?.LongLength ?? 0);

        /// <summary>
        /// An item as drivews gives it: a file's name without its extension; a folder with its children when asked
        /// </summary>
        private static Dictionary<string, object> Entry(Item item, bool children, params object[] more)
        {
            Dictionary<string, object> entry = Obj("drivewsid", item.Drivewsid, "docwsid", item.Docwsid, "zone", Zone, "etag", item.Etag,
                "parentId", item.Parent?.Drivewsid, "dateModified", item.Modified, "type", item.IsFolder ? "FOLDER" : "FILE");
            if (item.IsFolder)
            {
                entry["name"] = item.Name;
                entry["numberOfItems"] = item.Children.Count;
                if (children)
                {
                    entry["items"] = item.Children.Select(c => Entry(c, false)).ToList();
                }
            }
            else
            {
                entry["name"] = Path.GetFileNameWithoutExtension(item.Name);
                entry["extension"] = Path.GetExtension(item.Name).TrimStart('.');
                entry["size"] = item.Bytes.LongLength;
            }
            for (int i = 0; i < more.Length; i += 2)
            {
                entry[(string)more[i]] = more[i + 1];
            }
            return entry;
        }

        private string Etag() => (++version).ToString("x") + "::" + version.ToString("x");

        private static string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
    }
}
