using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Clouder;
using CloudManagerment;
using CloudManagerment.Model;
using CloudManagerment.Utility;
using CloudObject.EventHandler;
using CloudObject.Model;
using StandIns;
using ToolHelper.DataBase;
using Xunit;
using static AnyTransforCloud.Tests.AccountServerTests;

namespace AnyTransforCloud.Tests
{
    /// <summary>
    /// The drive, history, favorite and share jobs through CloudManager as the program's screens call it
    /// </summary>
    [Collection(AccountFixture.Name)]
    public class AccountDrivesTests
    {
        /// <summary>
        /// Static so that Bound, which the listener raises inside the program's app domain, and the
        /// wait in program.Run share the same signal and result there.
        /// </summary>
        private static readonly ManualResetEventSlim bound = new ManualResetEventSlim();
        private static string boundResult;
        private readonly AccountFixture program;

        public AccountDrivesTests(AccountFixture program)
        {
            this.program = program;
        }

        private AccountServerStandIn Server => program.Server;

        [Fact]
        public void DriveList_MakesAManagerPerDriveWithItsToken()
        {
            // Each service named here becomes one drive, in this order, so drives[0] is Box and
            // drives[1] is Dropbox.
            string email = program.SignUp("box", "dropbox");
            var drives = Server[email].Drives;
            // The managers must come out in the server's drive order, one class per service, each
            // carrying the id, account email and token the server holds.
            Assert.Equal(new[] { Line("BoxManager", drives[0].Id, email, drives[0].Token), Line("DropBoxManager", drives[1].Id, email, drives[1].Token) },
                program.Run(() => CloudManager.Clouds.Select(c => Line(c.GetType().Name, c.CloudId, c.Cloud.CloudEmail, c.Cloud.CloudToken)).ToArray()));
        }

        [Fact]
        public void BindCloud_AddsTheDriveTheAuthorizationPostsBack_OnceOnly()
        {
            string email = program.SignUp("box");
            string first = Bind(email, "ann@box.example");
            Drive added = Server[email].Drives.Last();
            // Two drives: the one from sign-up plus the one just bound.
            Assert.Equal(Line(true, added.Id, "ann@box.example", 2), first);

            // Binding the same cloud login again still succeeds but hands back no cloud, and the
            // count stays at 2, so the drive is not added twice.
            Assert.Equal(Line(true, "", "", 2), Bind(email, "ann@box.example"));
            Assert.Equal(2, Server[email].Drives.Count);
        }

        /// <summary>
        /// BindCloud as AddControlViewModel calls it; in the browser's place the test opens the authorization page (signed
        /// in to the cloud as login) and posts the drive it shows to the program's listener
        /// </summary>
        private string Bind(string email, string login)
        {
            program.Run(() =>
            {
                // Reset first, or a signal left set by an earlier bind would let the wait return
                // at once with the old result.
                bound.Reset();
                // Subscribed before BindCloud starts the listener, so a post that arrives quickly
                // is not missed.
                LocalServerListener.Instence().callBackTaskEvent += Bound;
                CloudManager.BindCloud("box");
                // Run needs a value to carry back; the result itself is unused.
                return true;
            });
            using (var browser = new WebClient())
            {
                // The page answers with the drive as the browser would post it; the login query
                // picks which cloud account is bound.
                PostToListener(browser.DownloadString(Server[email].BindPage + "&login=" + Uri.EscapeDataString(login)));
            }
            // Bounded at 10 s so a listener that never calls back fails the assert with "no
            // answer" instead of hanging the run.
            return program.Run(() => bound.Wait(10000) ? boundResult : "no answer");
        }

        /// <summary>
        /// Posts as the authorization page does, closing its side first so that the port is free again at once (Mono
        /// counts a port whose connection is closing as listening, and BindCloud starts the listener on a free port only)
        /// </summary>
        private static void PostToListener(string drive)
        {
            using (var page = new TcpClient("127.0.0.1", 58335))
            {
                // Content-Length counts UTF-8 bytes, not characters, so a non-ASCII drive text is
                // not cut short.
                byte[] request = Encoding.UTF8.GetBytes("POST / HTTP/1.1\r\nHost: 127.0.0.1:58335\r\nContent-Length: " + Encoding.UTF8.GetByteCount(drive) + "\r\n\r\n" + drive);
                page.GetStream().Write(request, 0, request.Length);
                page.Client.Shutdown(SocketShutdown.Send);
                // Reading the reply to the end keeps the connection open until the listener has
                // handled the post.
                new StreamReader(page.GetStream()).ReadToEnd();
            }
        }

        private static void Bound(string drive)
        {
            // Unsubscribed first so each bind is answered once, and a later bind's subscription
            // does not stack on this one.
            LocalServerListener.Instence().callBackTaskEvent -= Bound;
            bool result = CloudManager.CloudListenCallBack(drive, out Cloudbase cloud);
            // cloud is null when nothing was added; the ?. keeps that from throwing and Line
            // prints the nulls as empty.
            boundResult = Line(result, cloud?.CloudId, cloud?.Cloud.CloudEmail, CloudManager.Clouds.Count);
            bound.Set();
        }

        [Fact]
        public void RemovedDrives_LeaveTheList_TheLastOneRemovedElsewhereToo()
        {
            string email = program.SignUp("box", "pcloud");
            // After deleting the first drive only the pCloud manager is left, and the server has
            // dropped the drive too.
            Assert.Equal("pcloud", program.Run(Server[email].Drives[0].Id, id => CloudManager.DeleteCloud(id) ? string.Join(",", CloudManager.Clouds.Select(c => c.Cloud.CloudService)) : null));
            Assert.Equal(new[] { "pcloud" }, Server[email].Drives.Select(d => d.Service));
            // Emptying the server's list outside the program checks that a reload drops managers
            // whose drive is gone; -1 marks a failed reload.
            Server[email].Drives.Clear();
            Assert.Equal(0, program.Run(() => CloudManager.GetCouldListPHP() ? CloudManager.Clouds.Count : -1));
        }

        [Fact]
        public void Categories_ListTheServicesToAddInTheirCategories()
        {
            program.SignUp();
            // Only the personal and application lists are filled; popular, business and other add
            // nothing.
            Assert.Equal(new[] { "personal google", "personal dropbox", "personal onedrive", "personal box", "personal pcloud", "personal icloud",
                "application facebook", "application instagram", "application googlephoto" }, program.Run(Categories));
        }

        /// <summary>
        /// The add-drive page's services as the left menu reads them: "category service"
        /// </summary>
        private static string[] Categories()
        {
            CategoryCloudData categories = CloudManager.GetCategoryCloudList();
            // The names must stay in the same order as the lists Zip pairs them with.
            return new[] { "popular", "personal", "application", "business", "other" }
                .Zip(new[] { categories.popular, categories.personal, categories.application, categories.business, categories.other }, (name, list) => list.Select(d => name + " " + d.service))
                .SelectMany(c => c).ToArray();
        }

        [Fact]
        public void AnOperation_RefreshesADriveTokenAboutToExpireFirst()
        {
            string email = program.SignUp();
            // A token 30 seconds from expiry counts as about to expire.
            Drive drive = Server.AddDrive(email, "box", expiresIn: 30);
            string expiring = drive.Token;
            Assert.True(program.Run(() => CloudManager.GetCouldListPHP()));
            program.Redirect("api.box.com", Server.Url);
            // Only requests made from here on are compared.
            int seen = Server.Requests.Count;

            string token = program.Run(drive.Id, id =>
            {
                CloudManager.GetUserInfo(id);
                return CloudManager.GetCloud(id).Cloud.CloudToken;
            });
            Assert.NotEqual(expiring, token);
            // Box's own call went to the account stand-in too, which has no such path: only its token counts here.
            Assert.Equal(new[] { "POST /api/drives/" + drive.Id + "/token Bearer", "GET /2.0/users/me Bearer " + drive.Token },
                Server.Requests.Skip(seen).Select(r => r.Method + " " + r.Path + " " + (r.Path.StartsWith("/api/") ? "Bearer" : r.Headers["Authorization"])));
        }

        [Fact]
        public void History_ListsTheServersAndTheLocalItems_DeletesOne()
        {
            string email = program.SignUp("box");
            // The two server items come first, then the one written only to the local database,
            // which never reaches the server.
            Assert.Equal("a.txt|b.txt|local.txt", program.Run(Server[email].Drives[0].Id, drive =>
            {
                var local = UserHistoryDB.getInstence();
                CloudManager.AddUserHistory(local.GetOperationHistoryItem(drive, "box", "/a.txt", "a.txt"));
                CloudManager.AddUserHistory(local.GetOperationHistoryItem(drive, "box", "/b.txt", "b.txt"));
                local.InsertUserHistory(local.GetOperationHistoryItem(drive, "box", "/local.txt", "local.txt"));
                return string.Join("|", CloudManager.GetUserHistoryList().data.Select(h => h.name).Concat(local.QueryUserHistoryList().Select(h => h.name)));
            }));

            // Deleting the first server item (a.txt) leaves only b.txt.
            Assert.True(program.Run((string)Server[email].Histories[0]["id"], id => CloudManager.DeleteUserHistory(id)));
            Assert.Equal(new[] { "b.txt" }, Server[email].Histories.Select(h => h["name"]));
        }

        [Fact]
        public void Favorites_AddPageThroughAndDelete_AddingOneTwiceShowsTheServersMessage()
        {
            string email = program.SignUp("box");
            string drive = Server[email].Drives[0].Id;
            // On success the message stays empty; the file reports its name, folder flag and drive
            // service.
            Assert.Equal(Line("plan.txt", false, "box", ""), program.Run(drive, d => Line(Favorite(d, "/Docs/plan.txt", false, out string message), message)));
            Assert.Equal(Line("Photos", true, "box", ""), program.Run(drive, d => Line(Favorite(d, "/Docs/Photos", true, out string message), message)));
            // A second add of the same path gives no file, so only the server's message is left.
            Assert.Equal(Line("", "The file is already in favorites."), program.Run(drive, d => Line(Favorite(d, "/Docs/plan.txt", false, out string message), message)));

            int seen = Server.Requests.Count;
            Assert.Equal("plan.txt;Photos", program.Run(FavoritePages));
            // With one favorite per page, two favorites take two requests; the first goes without
            // a page parameter and is counted as page 1.
            Assert.Equal(new[] { "1", "2" }, Server.Requests.Skip(seen).Where(r => r.Path == "/api/favorites").Select(r => r.Query["page"] ?? "1"));

            Assert.True(program.Run((string)Server[email].Favorites[0]["id"], id => CloudManager.DeleteFavorite(id)));
            Assert.Equal(new[] { "Photos" }, Server[email].Favorites.Select(f => f["name"]));
        }

        /// <summary>
        /// AddFavoriteFile as FavoriteManager calls it for a drive other than Google Drive
        /// </summary>
        private static string Favorite(string drive, string path, bool folder, out string message)
        {
            var file = CloudManager.AddFavoriteFile(drive, path, folder, out message, null);
            return file == null ? "" : Line(file.FileName, file.IsFolder, file.data_drive_service);
        }

        /// <summary>
        /// The favorites as FavoriteViewModel loads them, here one a page: each callback asks for the next page while there is one
        /// </summary>
        private static string FavoritePages()
        {
            // Limit 1 forces a page per favorite, so the paging is exercised.
            var search = new SearchCloudDrive { Limit = 1 };
            var names = new List<string>();
            Action<SearchEventHandler> callback = e =>
            {
                names.AddRange(e.FileList.Select(f => f.FileName));
                // Stopping on an error as well keeps a failing server from being asked again and
                // again.
                if (e.IsNextPage && !e.IsError)
                {
                    CloudManager.GetFavoriteFilelist(search);
                }
            };
            CloudManager.FavoriteCallback += callback;
            // The callbacks, and the next-page request inside them, run before this call returns;
            // names is read right after.
            CloudManager.GetFavoriteFilelist(search);
            CloudManager.FavoriteCallback -= callback;
            return string.Join(";", names);
        }

        [Fact]
        public void Share_CreatedForAnyone_ModifiedAndMailed()
        {
            string email = program.SignUp("box");
            string[] created = program.Run(Server[email].Drives[0].Id, d =>
            {
                // No password is given, so the share comes back with none.
                var file = CloudManager.ShareCreate(new ShareEntity { Drive_id = d, Path_id = "/Docs/plan.txt" });
                return new[] { file.share_id, file.data_link, file.FileName, file.data_password };
            });
            var share = Server[email].Shares.Single();
            Assert.Equal(new[] { (string)share["id"], (string)share["url"], "plan.txt", null }, created);

            string modified = program.Run(created[0], id =>
            {
                var file = CloudManager.ShareModify(id, "5", "", true, false);
                return Line(file.data_max_download, file.data_password);
            });
            // The password handed back must be the one the server now holds.
            Assert.Equal(Line("5", share["password"]), modified);

            // One comma-separated string, sent to each address in turn.
            Assert.True(program.Run(created[0], id => CloudManager.ShareEmail(id, "bob@example.com,eve@example.com", out string message)));
            Assert.Equal(new[] { "bob@example.com", "eve@example.com" }, share["sent_to"]);
        }

        [Fact]
        public void Shares_ListedStarredByAnotherAccountAndDeleted()
        {
            string owner = program.SignUp("box");
            string shareId = program.Run(Server[owner].Drives[0].Id, d => CloudManager.ShareCreate(new ShareEntity { Drive_id = d, Path_id = "/Docs/plan.txt" }).share_id);
            string url = (string)Server[owner].Shares[0]["url"];
            // Not starred yet, so the favorite id is empty.
            Assert.Equal(Line("", shareId, "plan.txt", "box", url), program.Run(false, Shares));

            // Signing up the second account leaves it signed in, so the star below belongs to it.
            string fan = program.SignUp();
            Assert.True(program.Run(shareId, id => CloudManager.FavoriteShareAdd(id)));
            string star = (string)Server[fan].FavoriteShares.Single()["id"];
            Assert.Equal(Line(star, shareId, "plan.txt", "box", url), program.Run(true, Shares));
            Assert.True(program.Run(star, id => CloudManager.FavoriteShareDelete(id)));
            Assert.Empty(Server[fan].FavoriteShares);

            // The owner signs in again because the share is deleted as the owner.
            Assert.True(program.Run(new[] { owner, shareId }, a => CloudManager.Login(a[0], AccountFixture.Password, false) && CloudManager.ShareDelete(a[1])));
            Assert.Empty(Server[owner].Shares);
        }

        /// <summary>
        /// The shares, or the starred shares, as ShareDataDetailViewModel loads them
        /// </summary>
        private static string Shares(bool starred)
        {
            // A limit of 100 brings every share in one page, so the callback runs once.
            var search = new SearchCloudDrive { Limit = 100, SearchText = "root" };
            var found = new List<string>();
            Action<SearchEventHandler> callback = e => found.AddRange(e.FileList.Select(f => Line(f.share_favorite_id, f.share_id, f.FileName, f.data_drive_service, f.data_link)));
            if (starred)
            {
                CloudManager.FavoriteShareCallback += callback;
                CloudManager.FavoriteShareList(search);
                CloudManager.FavoriteShareCallback -= callback;
            }
            else
            {
                CloudManager.ShareCallback += callback;
                CloudManager.ShareGetList(search);
                CloudManager.ShareCallback -= callback;
            }
            return string.Join(";", found);
        }
    }
}
