// Stand-in for the product's account server (the address is the program's appSettings "AccountServer"; the paths are
// in CloudManagerment/src/Utility/URLManager.cs): sign-up, sign-in with the two-factor step, account state,
// promotions, invites, feedback uploads, the drives (their tokens, order and the services to add), history, favorites and
// shares, kept in memory.
// Every account is unpaid (vip_days 0) unless a test sets its VipDays. It does not reach the clouds: a file is named
// by the last part of its path id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace StandIns
{
    public sealed class AccountServerStandIn : StandInServer
    {
        /// <summary>
        /// Free traffic of a new account, in bytes
        /// </summary>
        public const long FreeTraffic = 1L << 30;

        /// <summary>
        /// Days the add-cloud promotion gives once the account has a drive
        /// </summary>
        public const int AddCloudDays = 3;

        /// <summary>
        /// The services it binds, by the add-drive page's categories (those of CategoryCloudData), with their names (a drive's name)
        /// </summary>
        private static readonly (string category, string service, string name)[] Services =
        {
            ("personal", "google", "Google Drive"), ("personal", "dropbox", "Dropbox"), ("personal", "onedrive", "OneDrive"), ("personal", "box", "Box"),
            ("personal", "pcloud", "pCloud"), ("personal", "icloud", "iCloud"), ("application", "facebook", "Facebook"), ("application", "instagram", "Instagram"),
            ("application", "googlephoto", "Google Photo"),
        };

        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        private readonly Dictionary<string, (Account account, string service)> binds = new Dictionary<string, (Account, string)>();
        private int lastId;

        public Account this[string email] => accounts[email];

        /// <summary>
        /// A drive bound to the account, as the authorization in the browser binds it
        /// </summary>
        public Drive AddDrive(string email, string service, string cloudEmail = null, int expiresIn = 3600)
        {
            lock (Gate)
            {
                var drive = new Drive { Id = NextId(), Service = service, Email = cloudEmail ?? email, Name = Services.Where(s => s.service == service).Select(s => s.name).FirstOrDefault() ?? char.ToUpper(service[0]) + service.Substring(1), CreatedAt = Now() };
                drive.NewToken(expiresIn);
                accounts[email].Drives.Add(drive);
                return drive;
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            string id = Regex.Match(r.Path, @"/(\d+)(?=/|$)").Groups[1].Value;
            string route = r.Method + " " + Regex.Replace(r.Path, @"/\d+(?=/|$)", "/{id}");
            switch (route)
            {
                case "POST /api/register": return Register(json);
                case "POST /api/login": return Login(json);
                case "GET /api/shares/twitter": return Twitter(r.Query["url"]);
                case "GET /oauth/bind": return BindPage(r.Query["state"], r.Query["login"]);
            }
            string bearer = (r.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            if (!tokens.TryGetValue(bearer, out Account a))
            {
                return (401, Obj("message", "Unauthenticated."));
            }
            Drive drive = a.Drives.Find(d => d.Id == id);
            switch (route)
            {
                case "GET /api/user": return (200, Detail(a));
                case "GET /api/user/traffic": return (200, Obj("total", a.TrafficTotal, "used", a.TrafficUsed));
                case "GET /api/user/vip": return (200, Obj("days", a.VipDays, "expires_at", VipExpiry(a)));
                case "GET /api/user/status": return (200, Obj("active", a.Active ? "true" : "false"));
                case "POST /api/user/verify": a.VerifyMails++; return (200, Obj());
                case "GET /api/invite/users": return (200, Page(accounts.Values.Where(i => i.InvitedBy == a && (r.Query["status"] != "active" || i.Active)).Select(Invitee), r));
                case "POST /api/invite/email": return Invite(a, json);
                case "GET /api/promotion/activate-email": return (200, Obj("is_active", a.Active ? "true" : "false"));
                case "POST /api/promotion/add-cloud": return (200, Obj("days", a.Drives.Count > 0 ? AddCloudDays : 0));
                case "POST /api/feedback/upload": return Upload(a, r);
                case "POST /api/feedback": return Feedback(a, json);
                case "GET /api/drives": return (200, a.Drives.Select(d => d.Json()).ToList());
                case "GET /api/drives/categories": return (200, new[] { "popular", "personal", "application", "business", "other" }.ToDictionary(c => c, c => Services.Where(s => s.category == c)
                    .Select(s => Obj("name", s.name, "service", s.service, "users", accounts.Values.Count(u => u.Drives.Any(d => d.Service == s.service)))).ToList()));
                case "POST /api/drives/auto-login": return (200, Obj("url", Str(json, "url")));
                case "DELETE /api/drives/{id}": return Remove(a.Drives, drive);
                case "POST /api/drives/{id}/token": return drive == null ? NotFound() : (200, drive.NewToken(3600));
                case "PATCH /api/drives/{id}/top": return drive == null ? NotFound() : (200, drive.Top(Now()));
                case "POST /api/drives/{id}/sync": return drive == null ? NotFound() : Sync(a, drive, Str(json, "path_id"));
                case "GET /api/histories": return (200, Page(a.Histories, r));
                case "DELETE /api/histories/{id}": return Remove(a.Histories, Find(a.Histories, id));
                case "GET /api/favorites": return (200, Page(a.Favorites, r));
                case "DELETE /api/favorites/{id}": return Remove(a.Favorites, Find(a.Favorites, id));
                case "GET /api/shares": return (200, Page(a.Shares, r));
                case "PATCH /api/shares/{id}": return Modify(Find(a.Shares, id), json);
                case "DELETE /api/shares/{id}": return Remove(a.Shares, Find(a.Shares, id));
                case "POST /api/shares/{id}/email": return ShareEmail(Find(a.Shares, id), json);
                case "POST /api/favorite-shares/{id}": return StarShare(a, accounts.Values.SelectMany(o => o.Shares).FirstOrDefault(s => (string)s["id"] == id));
                case "GET /api/favorite-shares": return (200, Page(a.FavoriteShares, r));
                case "DELETE /api/favorite-shares/{id}": return Remove(a.FavoriteShares, Find(a.FavoriteShares, id));
                case "POST /api/drives/{id}/histories": return drive == null ? NotFound() : History(a, drive, json);
                case "POST /api/drives/{id}/favorites": return drive == null ? NotFound() : Favorite(a, drive, json);
                case "POST /api/drives/{id}/shares": return drive == null ? NotFound() : Share(a, drive, json);
            }
            if (route.StartsWith("GET /api/drives/bind/"))
            {
                string state = Guid.NewGuid().ToString("N");
                binds[state] = (a, r.Path.Substring("/api/drives/bind/".Length));
                a.BindPage = Url + "oauth/bind?state=" + state;
                return (200, Obj("url", a.BindPage));
            }
            return NotFound();
        }

        /// <summary>
        /// A file gone from the drive (deleted, or not found to rename): its histories, favorites and shares go too
        /// </summary>
        private static (int, object) Sync(Account a, Drive drive, string path)
        {
            foreach (var list in new[] { a.Histories, a.Favorites, a.Shares })
            {
                list.RemoveAll(e => (string)e["drive_id"] == drive.Id && (string)e["path_id"] == path);
            }
            return (200, Obj());
        }

        private (int, object) Register(Dictionary<string, object> json)
        {
            string email = Str(json, "email");
            if (accounts.ContainsKey(email))
            {
                return Invalid("email", "The email has already been taken.");
            }
            var account = new Account { Id = NextId(), Email = email, Password = Str(json, "password"), CreatedAt = Now() };
            account.InvitedBy = accounts.Values.FirstOrDefault(i => i.Invited.Contains(email, StringComparer.OrdinalIgnoreCase));
            accounts[email] = account;
            return (200, SignIn(account));
        }

        private (int, object) Login(Dictionary<string, object> json)
        {
            if (!accounts.TryGetValue(Str(json, "email"), out Account a) || a.Password != Str(json, "password"))
            {
                return Invalid("email", "These credentials do not match our records.");
            }
            if (a.TwoFactorCode != null && a.TwoFactorCode != Str(json, "code"))
            {
                return (402, Obj("message", "Two-factor authentication.", "errors", Obj("auth", new[] { json.ContainsKey("code") ? "The code is invalid." : "Enter the code of your authenticator app." })));
            }
            return (200, SignIn(a));
        }

        private Dictionary<string, object> SignIn(Account a)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = a;
            return Obj("email", a.Email, "nickname", a.Nickname, "active", a.Active ? 1 : 0, "is_first", a.Logins++ == 0 ? 1 : 0, "token", token);
        }

        private Dictionary<string, object> Detail(Account a)
        {
            return Obj("uid", a.Id, "email", a.Email, "nickname", a.Nickname, "active", a.Active, "is_google2fa", a.TwoFactorCode != null,
                "is_first", a.Logins == 1, "traffic_total", a.TrafficTotal, "traffic_used", a.TrafficUsed, "vip_days", a.VipDays,
                "vip_expires_at", VipExpiry(a), "invite_url", Url + "invite/" + a.Id);
        }

        private static string VipExpiry(Account a)
        {
            return a.VipDays > 0 ? DateTime.UtcNow.Date.AddDays(a.VipDays).ToString("yyyy-MM-dd HH:mm:ss") : null;
        }

        private static Dictionary<string, object> Invitee(Account a)
        {
            return Obj("id", a.Id, "nickname", a.Nickname, "email", a.Email, "active", a.Active ? 1 : 0, "avatar", "", "created_at", a.CreatedAt);
        }

        private (int, object) Invite(Account a, Dictionary<string, object> json)
        {
            var emails = ((json.TryGetValue("email", out object list) ? list as object[] : null) ?? new object[0]).Select(e => Convert.ToString(e)).ToList();
            if (emails.Count == 0 || emails.Any(e => !e.Contains("@")))
            {
                return Invalid("email", "The email must be a valid email address.");
            }
            string registered = emails.FirstOrDefault(accounts.ContainsKey);
            if (registered != null)
            {
                return Invalid("email", registered + " has already registered.");
            }
            a.Invited.AddRange(emails.Except(a.Invited));
            return (200, Obj());
        }

        private (int, object) Upload(Account a, StandInRequest r)
        {
            var (_, fileName, bytes) = FormParts(r).FirstOrDefault(p => p.name == "file" && p.fileName != null);
            if (fileName == null)
            {
                return Invalid("file", "The file field is required.");
            }
            string url = Url + "feedback/" + NextId() + "/" + Uri.EscapeDataString(fileName);
            a.Uploads[url] = bytes;
            return (200, Obj("name", fileName, "url", url));
        }

        private (int, object) Feedback(Account a, Dictionary<string, object> json)
        {
            var files = ((json.TryGetValue("file", out object list) ? list as object[] : null) ?? new object[0]).Select(f => Convert.ToString(f)).ToList();
            if (files.Any(f => !a.Uploads.ContainsKey(f)))
            {
                return Invalid("file", "The file was not uploaded.");
            }
            var feedback = Obj("id", NextId(), "title", Str(json, "title"), "description", Str(json, "description"), "file", files);
            a.Feedback.Add(feedback);
            return (200, feedback);
        }

        private (int, object) History(Account a, Drive drive, Dictionary<string, object> json)
        {
            var history = Obj("id", NextId(), "drive_id", drive.Id, "path_id", Str(json, "path_id"), "name", Str(json, "name"), "is_folder", Str(json, "is_folder") == "1" ? 1 : 0,
                "path", Str(json, "path"), "size", Str(json, "size"), "album_id", Str(json, "album_id"), "created_at", Now(), "updated_at", Now(), "drive", drive.Brief());
            a.Histories.Add(history);
            return (200, history);
        }

        private (int, object) Favorite(Account a, Drive drive, Dictionary<string, object> json)
        {
            string path = Str(json, "path_id");
            if (a.Favorites.Any(f => (string)f["drive_id"] == drive.Id && (string)f["path_id"] == path))
            {
                return Invalid("path_id", "The file is already in favorites.");
            }
            var favorite = Entry(a, drive, path, Str(json, "is_folder") == "1", Str(json, "album_id"));
            favorite["type"] = (int)favorite["is_folder"] == 1 ? "folder" : "file";
            a.Favorites.Add(favorite);
            return (200, favorite);
        }

        private (int, object) Share(Account a, Drive drive, Dictionary<string, object> json)
        {
            var share = Entry(a, drive, Str(json, "path_id"), Str(json, "is_folder") == "1", Str(json, "album_id"));
            share["url"] = Url + "s/" + share["id"];
            share["visit"] = 0;
            share["download_number"] = 0;
            share["sent_to"] = new List<string>();
            a.Shares.Add(share);
            return Settings(share, json);
        }

        private static (int, object) Modify(Dictionary<string, object> share, Dictionary<string, object> json)
        {
            if (share == null)
            {
                return NotFound();
            }
            return Settings(share, json);
        }

        private static (int, object) Settings(Dictionary<string, object> share, Dictionary<string, object> json)
        {
            bool open = Str(json, "public") != "0";
            share["max_download"] = Str(json, "max_download");
            share["expire_at"] = Str(json, "expire_at");
            share["public"] = open ? 1 : 0;
            share["password"] = open ? null : Guid.NewGuid().ToString("N").Substring(0, 4);
            share["updated_at"] = Now();
            return (200, share);
        }

        private static (int, object) ShareEmail(Dictionary<string, object> share, Dictionary<string, object> json)
        {
            if (share == null)
            {
                return NotFound();
            }
            string[] emails = (Str(json, "email") ?? "").Split(',');
            if (emails.Any(e => !e.Contains("@")))
            {
                return Invalid("email", "The email must be a valid email address.");
            }
            ((List<string>)share["sent_to"]).AddRange(emails);
            return (200, Obj());
        }

        private (int, object) Twitter(string url)
        {
            var share = accounts.Values.SelectMany(a => a.Shares).FirstOrDefault(s => (string)s["url"] == url);
            return share == null ? NotFound() : (200, Obj("text", "\"" + share["name"] + "\" is shared with AnyTrans for Cloud"));
        }

        private (int, object) StarShare(Account a, Dictionary<string, object> share)
        {
            if (share == null)
            {
                return NotFound();
            }
            var drive = (Dictionary<string, object>)share["drive"];
            var file = Obj("id", share["id"], "name", share["name"], "type", (int)share["is_folder"] == 1 ? "folder" : "file", "file_extension", share["file_extension"],
                "service", drive["service"], "url", share["url"], "visit", share["visit"], "max_download", share["max_download"], "expire_at", share["expire_at"]);
            var star = Obj("id", NextId(), "user_id", a.Id, "created_at", Now(), "updated_at", Now(), "share_file", file);
            a.FavoriteShares.Add(star);
            return (200, star);
        }

        private (int, object) BindPage(string state, string login)
        {
            if (state == null || !binds.TryGetValue(state, out var bind))
            {
                return NotFound();
            }
            Drive drive = bind.account.Drives.Find(d => d.Service == bind.service && d.Email == login) ?? AddDrive(bind.account.Email, bind.service, login);
            return (200, drive.Json());
        }

        private Dictionary<string, object> Entry(Account a, Drive drive, string path, bool folder, string album)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            return Obj("id", NextId(), "user_id", a.Id, "drive_id", drive.Id, "path_id", path, "is_folder", folder ? 1 : 0, "album_id", album, "name", name,
                "file_extension", folder || !name.Contains(".") ? "" : name.Substring(name.LastIndexOf('.') + 1), "created_at", Now(), "updated_at", Now(), "drive", drive.Brief());
        }

        private Dictionary<string, object> Page(IEnumerable<Dictionary<string, object>> items, StandInRequest r)
        {
            var all = items.ToList();
            int limit = int.TryParse(r.Query["limit"], out int l) && l > 0 ? l : 15;
            int page = int.TryParse(r.Query["page"], out int p) && p > 0 ? p : 1;
            string next = Url + r.Path.TrimStart('/') + "?" + string.Join("&", r.Query.AllKeys.Where(k => k != "page").Select(k => k + "=" + Uri.EscapeDataString(r.Query[k])).Concat(new[] { "page=" + (page + 1) }));
            return Obj("current_page", page, "total", all.Count, "data", all.Skip((page - 1) * limit).Take(limit).ToList(),
                "next_page_url", page * limit < all.Count ? next : null);
        }

        private static Dictionary<string, object> Find(List<Dictionary<string, object>> list, string id)
        {
            return list.Find(i => (string)i["id"] == id);
        }

        private static (int, object) Remove<T>(List<T> list, T item) where T : class
        {
            return item != null && list.Remove(item) ? (200, Obj()) : NotFound();
        }

        private static (int, object) NotFound()
        {
            return (404, Obj("message", "Not found."));
        }

        private static (int, object) Invalid(string field, string message)
        {
            return (422, Obj("message", "The given data was invalid.", "errors", Obj(field, new[] { message })));
        }

        private string NextId()
        {
            return (++lastId).ToString();
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    public sealed class Account
    {
        public string Id, Email, CreatedAt;

        /// <summary>
        /// SHA-1 of the password, as the program sends it
        /// </summary>
        public string Password;
        public bool Active;
        public int VipDays;
        public long TrafficTotal = AccountServerStandIn.FreeTraffic, TrafficUsed;

        /// <summary>
        /// The authenticator's code when two-factor sign-in is on
        /// </summary>
        public string TwoFactorCode;
        public Account InvitedBy;
        public int Logins;

        /// <summary>
        /// Activation mails sent
        /// </summary>
        public int VerifyMails;

        /// <summary>
        /// The authorization page last handed out for binding a drive
        /// </summary>
        public string BindPage;
        public readonly List<string> Invited = new List<string>();
        public readonly List<Drive> Drives = new List<Drive>();
        public readonly List<Dictionary<string, object>> Histories = new List<Dictionary<string, object>>(), Favorites = new List<Dictionary<string, object>>(),
            Shares = new List<Dictionary<string, object>>(), FavoriteShares = new List<Dictionary<string, object>>(), Feedback = new List<Dictionary<string, object>>();
        public readonly Dictionary<string, byte[]> Uploads = new Dictionary<string, byte[]>();

        public string Nickname => Email.Split('@')[0];
    }

    public sealed class Drive
    {
        public string Id, Service, Email, Name, Token, CreatedAt, SortedAt;
        public long ExpiresTimestamp;

        private long ExpiresIn => ExpiresTimestamp - DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        internal Dictionary<string, object> NewToken(int expiresIn)
        {
            Token = Guid.NewGuid().ToString("N");
            ExpiresTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + expiresIn;
            return StandInServer.Obj("token", Token, "expires_timestamp", ExpiresTimestamp, "expires_in", ExpiresIn,
                "expires_at", DateTimeOffset.FromUnixTimeSeconds(ExpiresTimestamp).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        internal Dictionary<string, object> Json()
        {
            return StandInServer.Obj("id", Id, "email", Email, "name", Name, "service", Service, "token", Token, "expires_in", ExpiresIn,
                "expires_timestamp", ExpiresTimestamp, "created_at", CreatedAt, "sorted_at", SortedAt);
        }

        /// <summary>
        /// Opened now: the drive goes on top of the list
        /// </summary>
        internal Dictionary<string, object> Top(string now)
        {
            SortedAt = now;
            return Json();
        }

        internal Dictionary<string, object> Brief()
        {
            return StandInServer.Obj("id", Id, "service", Service, "name", Name, "expires_in", ExpiresIn, "expires_timestamp", ExpiresTimestamp);
        }
    }
}
