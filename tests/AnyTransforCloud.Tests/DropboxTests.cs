using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Clouder;
using CloudManagerment;
using CloudObject;
using CloudObject.EventHandler;
using CloudObject.Model;
using StandIns;
using Xunit;
using static AnyTransforCloud.Tests.AccountServerTests;
using static AnyTransforCloud.Tests.CloudJobs;

namespace AnyTransforCloud.Tests
{
    /// <summary>
    /// The Dropbox jobs through CloudManager as the program's screens and transfer managers call it, against the Dropbox stand-in
    /// </summary>
    [Collection(AccountFixture.Name)]
    public class DropboxTests
    {
        private static readonly Lazy<DropboxStandIn> dropbox = Started<DropboxStandIn>();
        private readonly AccountFixture program;
        private readonly string drive, token;

        public DropboxTests(AccountFixture program)
        {
            this.program = program;
            // Each test instance signs up a fresh account, so every test gets its own drive id and
            // token.
            Drive bound = program.Server[program.SignUp("dropbox")].Drives[0];
            (drive, token) = (bound.Id, bound.Token);
            Dropbox.Open(token);
            program.Redirect("api.dropboxapi.com", Dropbox.Url);
            program.Redirect("content.dropboxapi.com", Dropbox.Url);
        }

        private static DropboxStandIn Dropbox => dropbox.Value;

        /// <summary>
        /// The request log is shared, so tests take this count first and then look only at the
        /// requests made after it.
        /// </summary>
        private int Seen => Dropbox.Requests.Count;

        private IEnumerable<string> PathsSince(int seen) => Dropbox.Requests.Skip(seen).Select(r => r.Path);

        [Fact]
        public void Browse_PagesThroughAFolder_AndReadsAFilesInfo()
        {
            foreach (string name in new[] { "a.txt", "b.txt", "c.txt" })
            {
                Dropbox.Put(token, "/Docs/" + name, Data(3));
            }
            Dropbox.Put(token, "/Docs/Old");
            int seen = Seen;
            // With Limit 3, the four entries arrive as two pages.
            Assert.Equal("a.txt|False|/Docs;b.txt|False|/Docs;c.txt|False|/Docs;Old|True|/Docs", program.Run(drive, Browse));
            // Only the first page uses list_folder. Any later page comes from
            // list_folder/continue.
            Assert.Equal(new[] { "/2/files/list_folder", "/2/files/list_folder/continue" }, PathsSince(seen));

            // A Dropbox file's FileId is its full path, and its ParentId is the folder path.
            Assert.Equal(Line("b.txt", false, 3, "/Docs/b.txt", "/Docs"), program.Run(drive, d =>
            {
                FileInformation file = CloudManager.SearchInfo(d, "/Docs/b.txt");
                return Line(file.FileName, file.IsFolder, file.FileSize, file.FileId, file.ParentId);
            }));
        }

        /// <summary>
        /// A folder's list as the detail view loads it, three a page: each callback asks for the next page while there is one
        /// </summary>
        private static string Browse(string drive)
        {
            var search = new SearchCloudDrive { CloudId = drive, SearchText = "/Docs", Limit = 3 };
            var found = new List<string>();
            Action<SearchEventHandler> callback = e =>
            {
                found.AddRange(e.FileList.Select(f => Line(f.FileName, f.IsFolder, f.ParentId)));
                // The next page is asked for only when one exists and the last call did not fail,
                // so an error ends the paging.
                if (e.IsNextPage && !e.IsError)
                {
                    // This passes the same search object again, which is how the next call carries
                    // on from the page just read.
                    CloudManager.Search(search);
                }
            };
            CloudManager.SearchCallback += callback;
            // Search raises the callback before it returns. That is why every page is already in
            // the list when the handler is removed.
            CloudManager.Search(search);
            CloudManager.SearchCallback -= callback;
            return string.Join(";", found);
        }

        [Fact]
        public void KeywordSearch_FindsTheNamesInEveryFolder_PageByPage()
        {
            Dropbox.Put(token, "/Docs/Plan 2024.txt", Data(1));
            Dropbox.Put(token, "/Work/plan.md", Data(1));
            Dropbox.Put(token, "/Work/notes.txt", Data(1));
            Assert.Equal("True|/Docs/Plan 2024.txt;True|/Work/plan.md", program.Run(drive, d =>
            {
                // Limit 1 with two matches gives two pages. "plan" also matches "Plan 2024.txt",
                // so matching ignores case.
                var search = new SearchCloudDrive { CloudId = d, SearchText = "plan", Limit = 1 };
                var found = new List<string>();
                var done = new ManualResetEventSlim();
                Action<SearchEventHandler> callback = e =>
                {
                    found.AddRange(e.FileList.Select(f => Line(e.FromSearchText, f.FileId)));
                    if (e.IsNextPage && !e.IsError)
                    {
                        // SearchCloudText answers on another thread. The test therefore waits for
                        // the last page rather than returning straight away.
                        CloudManager.SearchCloudText(search);
                    }
                    else
                    {
                        done.Set();
                    }
                };
                CloudManager.SearchCallback += callback;
                CloudManager.SearchCloudText(search);
                // If the event is never set, the wait gives up after ten seconds and the assertion
                // then fails.
                done.Wait(10000);
                CloudManager.SearchCallback -= callback;
                return string.Join(";", found);
            }));
        }

        /// <summary>
        /// Start as the transfer managers call it, a[] = drive, local file or Dropbox path, target, Upload or Download, task
        /// id, and Pause or Cancel to call at the first progress; returns the result, the progress and the task's finished files
        /// </summary>
        private static string Transfer(string[] a)
        {
            string drive = a[0], task = a[4];
            OperaType type = a[3] == "Upload" ? OperaType.Upload : OperaType.Download;
            FileInformation source = type == OperaType.Upload
                ? new FileInformation { FileName = Path.GetFileName(a[1]), FilePath = a[1], FileSize = new FileInfo(a[1]).Length }
                : CloudManager.SearchInfo(drive, a[1]);
            var progress = new List<double>();
            var finished = new List<string>();
            Action<ProgressEventhandler> onProgress = p =>
            {
                progress.Add(Math.Round(p.Progress));
                // An empty a[5] means the transfer runs to the end. Otherwise Pause or Cancel is
                // called from inside the progress callback.
                if (a[5] == "Pause")
                {
                    CloudManager.Pause(drive, task, type);
                }
                else if (a[5] == "Cancel")
                {
                    CloudManager.Cancel(drive, task, type);
                }
            };
            Action<FinishEventhandler> onFinish = f => finished.AddRange(f.FileItem == null ? new string[0] : new[] { Line(f.FileItem.LoadStatus, f.FileItem.FileId, f.FileItem.FilePath) });
            CloudManager.CloudProgress += onProgress;
            CloudManager.CloudFinish += onFinish;
            // Start returns only when the transfer has stopped, so all progress and finish events
            // are in by the next line.
            bool result = CloudManager.Start(drive, source, a[2], type, task);
            CloudManager.CloudProgress -= onProgress;
            CloudManager.CloudFinish -= onFinish;
            return Line(result, string.Join(",", progress), string.Join(";", finished));
        }

        [Fact]
        public void Upload_SmallInOneRequest_LargeThroughASession()
        {
            string small = LocalFile("dropbox", "note.txt", Data(10)), large = LocalFile("dropbox", "big.bin", Data(8000000));
            Assert.Equal(Line(true, 100, true, "/Docs/note.txt", small), program.Run(new[] { drive, small, "/Docs", "Upload", "u1", "" }, Transfer));
            int seen = Seen;
            // 8,000,000 bytes go up in 2 MiB pieces. The progress steps are 2,097,152 → 26,
            // 4,194,304 → 52, 6,291,456 → 79, and then 100.
            Assert.Equal(Line(true, "26,52,79,100", true, "/Docs/big.bin", ""), program.Run(new[] { drive, large, "/Docs", "Upload", "u2", "" }, Transfer));

            // The session takes four requests: start carries the first piece, two appends follow,
            // and finish carries the last 1,708,544 bytes.
            Assert.Equal(new[] { "start", "append_v2", "append_v2", "finish" }, PathsSince(seen).Select(p => p.Substring(p.LastIndexOf('/') + 1)));
            Assert.Equal(File.ReadAllBytes(small), Dropbox.Read(token, "/Docs/note.txt"));
            Assert.Equal(File.ReadAllBytes(large), Dropbox.Read(token, "/Docs/big.bin"));
        }

        [Fact]
        public void UploadFolder_CreatesItsFoldersAndSendsItsFiles()
        {
            string local = Path.Combine(LocalFolder("dropbox"), "Trip");
            Directory.CreateDirectory(Path.Combine(local, "Days"));
            File.WriteAllBytes(Path.Combine(local, "a.txt"), Data(5));
            File.WriteAllBytes(Path.Combine(local, "Days", "b.txt"), Data(6));
            // Passing "root" as the target puts Trip at the top of the drive.
            Assert.Equal("/Trip/Days/b.txt|True;/Trip/a.txt|True", program.Run(new[] { drive, local }, a =>
            {
                var finished = new List<string>();
                Action<FinishEventhandler> onFinish = f => finished.AddRange(f.FileItemlist?.Select(i => Line(i.FileId, i.LoadStatus)) ?? new string[0]);
                CloudManager.CloudFinish += onFinish;
                CloudManager.UploadFolder(a[0], a[1], "root", "f1");
                CloudManager.CloudFinish -= onFinish;
                // The names are sorted ordinally so the assertion does not depend on the order the
                // files finish in.
                return string.Join(";", finished.OrderBy(f => f, StringComparer.Ordinal));
            }));
            // Folders are listed with a trailing slash.
            Assert.Equal(new[] { "/Trip/", "/Trip/Days/", "/Trip/Days/b.txt", "/Trip/a.txt" }, Dropbox.Paths(token));
            Assert.Equal(Data(6), Dropbox.Read(token, "/Trip/Days/b.txt"));
        }

        [Fact]
        public void Download_AFileInRanges_AndAFolderWithItsSubfolders()
        {
            Dropbox.Put(token, "/Docs/big.bin", Data(4000000));
            Dropbox.Put(token, "/Trip/a.txt", Data(5));
            Dropbox.Put(token, "/Trip/Days/b.txt", Data(6));
            string local = LocalFolder("dropbox"), saved = Path.Combine(local, "big.bin");
            int seen = Seen;
            // 4,000,000 bytes are read in ranges of 3,276,800 bytes. The first range gives
            // 3,276,800 / 4,000,000 = 81.92 → 82.
            Assert.Equal(Line(true, "82,100", true, "/Docs/big.bin", saved), program.Run(new[] { drive, "/Docs/big.bin", local, "Download", "d1", "" }, Transfer));
            Assert.Equal(new[] { "bytes=0-3276799", "bytes=3276800-3999999" }, Dropbox.Requests.Skip(seen).Where(r => r.Path == "/2/files/download").Select(r => r.Headers["Range"]));
            Assert.Equal(Data(4000000), File.ReadAllBytes(saved));

            Assert.Equal(Line(2, true), program.Run(new[] { drive, local }, a =>
            {
                var finished = new List<FileInformation>();
                Action<FinishEventhandler> onFinish = f => finished.AddRange(f.FileItemlist ?? new List<FileInformation>());
                CloudManager.CloudFinish += onFinish;
                // The folder is looked up by path first. DownloadFolder then recreates Trip and
                // its Days subfolder under the local folder.
                CloudManager.DownloadFolder(a[0], CloudManager.SearchInfo(a[0], "/Trip"), a[1], "d2");
                CloudManager.CloudFinish -= onFinish;
                return Line(finished.Count, finished.All(f => f.LoadStatus == true));
            }));
            Assert.Equal(Data(5), File.ReadAllBytes(Path.Combine(local, "Trip", "a.txt")));
            Assert.Equal(Data(6), File.ReadAllBytes(Path.Combine(local, "Trip", "Days", "b.txt")));
        }

        [Fact]
        public void PauseADownload_AndCancelAnUpload_StopAfterTheChunkUnderway()
        {
            Dropbox.Put(token, "/big.bin", Data(8000000));
            string local = LocalFolder("dropbox"), large = LocalFile("dropbox", "up.bin", Data(8000000));
            int seen = Seen;
            // Pausing at the first progress leaves only the first range on disk. That is 3,276,800
            // of the 8,000,000 bytes, which reports as 41.
            Assert.Equal(Line(false, 41, false, "/big.bin", ""), program.Run(new[] { drive, "/big.bin", local, "Download", "p1", "Pause" }, Transfer));
            Assert.Equal(3276800, new FileInfo(Path.Combine(local, "big.bin")).Length);

            // Cancelling at the first progress stops after the 2,097,152 bytes sent with start, so
            // 26 is the only progress reported.
            Assert.Equal(Line(false, 26, false, "", large), program.Run(new[] { drive, large, "/", "Upload", "c1", "Cancel" }, Transfer));
            // After each stop no further request is made: one download and one session start, with
            // no append or finish.
            Assert.Equal(new[] { "/2/files/get_metadata", "/2/files/download", "/2/files/upload_session/start" }, PathsSince(seen));
            // The cancelled upload leaves nothing behind on the drive.
            Assert.Equal(new[] { "/big.bin" }, Dropbox.Paths(token));
        }

        [Fact]
        public void Thumbnail_AsksForTheSmallSizeAsPng()
        {
            using (var image = new Bitmap(300, 200))
            using (var png = new MemoryStream())
            {
                image.Save(png, ImageFormat.Png);
                Dropbox.Put(token, "/Pics/sea.png", png.ToArray());
            }
            Assert.NotEmpty(program.Run(drive, d => CloudManager.GetThumbnails(d, "/Pics/sea.png", "png", ThumbnailSize.small)));
            // ThumbnailSize.small goes out as w64h64 in strict mode, inside the JSON of the
            // Dropbox-API-Arg header.
            Assert.Equal("{\"path\":\"/Pics/sea.png\",\"format\":\"png\",\"size\":\"w64h64\",\"mode\":\"strict\"}", Dropbox.Requests.Last().Headers["Dropbox-API-Arg"]);
        }

        [Fact]
        public void FileOperations_CreateRenameMoveCopyDeleteAndDeleteAList()
        {
            foreach (string path in new[] { "/Docs/a.txt", "/Docs/b.txt", "/Docs/c.txt", "/Old/x.txt" })
            {
                Dropbox.Put(token, path, Data(2));
            }
            Assert.Equal("/Docs/Archive|/Docs/alpha.txt|/Docs/Archive/b.txt|/c.txt|True|True;True", program.Run(drive, d =>
            {
                var deleted = new List<string>();
                // One signal is expected per item in the list. Deletelist reports each item
                // through DeleteListEvent, and the test waits for both.
                var done = new CountdownEvent(2);
                Action<FileInformation> onDeleted = f =>
                {
                    lock (deleted) deleted.Add(f.delStatus);
                    done.Signal();
                };
                CloudManager.DeleteListEvent += onDeleted;
                // Create, rename, move and copy each return the new path. Copying to "root" puts
                // the copy at "/c.txt".
                string result = Line(CloudManager.CreateFolder(d, "/Docs", "Archive"), CloudManager.ReNameFile(d, "/Docs/a.txt", "alpha.txt"),
                    CloudManager.MoveFile(d, CloudManager.SearchInfo(d, "/Docs/b.txt"), "/Docs/Archive"), CloudManager.CopyFile(d, CloudManager.SearchInfo(d, "/Docs/c.txt"), "root"),
                    CloudManager.Delete(d, "/Old", true));
                // The original and its copy are looked up again here, after the copy above has
                // been made.
                CloudManager.Deletelist(d, new List<FileInformation> { CloudManager.SearchInfo(d, "/Docs/c.txt"), CloudManager.SearchInfo(d, "/c.txt") });
                done.Wait(10000);
                CloudManager.DeleteListEvent -= onDeleted;
                return Line(result, string.Join(";", deleted));
            }));
            // Deleting /Old also removes the file inside it.
            Assert.Equal(new[] { "/Docs/", "/Docs/Archive/", "/Docs/Archive/b.txt", "/Docs/alpha.txt" }, Dropbox.Paths(token));
        }

        [Fact]
        public void NonAsciiName_TravelsEscapedInTheApiArgHeader_BothWays()
        {
            const string name = "Überblick 报告.txt";
            string file = LocalFile("dropbox", name, Data(7)), local = LocalFolder("dropbox");
            int seen = Seen;
            Assert.Equal(Line(true, 100, true, "/Docs/" + name, file), program.Run(new[] { drive, file, "/Docs", "Upload", "n1", "" }, Transfer));
            Assert.Equal(Line(true, 100, true, "/Docs/" + name, Path.Combine(local, name)), program.Run(new[] { drive, "/Docs/" + name, local, "Download", "n2", "" }, Transfer));

            Assert.Equal(new[] { "\\u00dcberblick \\u62a5\\u544a.txt" }, Dropbox.Requests.Skip(seen).Where(r => r.Path == "/2/files/upload")
                .Select(r => r.Headers["Dropbox-API-Arg"].Split('"')[3].Substring("/Docs/".Length)));
            Assert.Equal(Data(7), File.ReadAllBytes(Path.Combine(local, name)));
        }

        [Fact]
        public void Quota_IsTheSpaceUsage_AnExpiredTokenReaches401ToTheExceptionEvent()
        {
            Dropbox.Put(token, "/a.bin", Data(1000));
            Assert.Equal(Line(DropboxStandIn.Allocated, 1000), program.Run(drive, d =>
            {
                CloudManager.GetUserInfo(d);
                DriverInformation info = CloudManager.GetCloud(d).DriverInfo;
                return Line(info.quotaTotal, info.quotaUsed);
            }));

            Dropbox.Expire(token);
            // A 401 arrives as the status name "Unauthorized", with Dropbox's error body passed on
            // unchanged.
            Assert.Equal(Line("Unauthorized", "{\"error_summary\":\"expired_access_token/..\",\"error\":{\".tag\":\"expired_access_token\"}}"), program.Run(drive, d =>
            {
                string raised = null;
                Action<ExceptionEventHandler> handler = e => raised = Line(e.ResponseCode, e.ResponseBody);
                CloudManager.CloudException += handler;
                // GetUserInfo raises CloudException before it returns, so the handler has already
                // run when it is removed.
                CloudManager.GetUserInfo(d);
                CloudManager.CloudException -= handler;
                return raised;
            }));
        }
    }
}
