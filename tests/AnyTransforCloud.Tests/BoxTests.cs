using System;
using System.Collections.Generic;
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
    /// The Box jobs through CloudManager as the program's screens and transfer managers call it, against the Box stand-in
    /// </summary>
    [Collection(AccountFixture.Name)]
    public class BoxTests : IClassFixture<BoxTests.BoxFixture>
    {
        public sealed class BoxFixture : IDisposable
        {
            public readonly BoxStandIn Box = new BoxStandIn();

            public BoxFixture() => Box.Start();

            public void Dispose() => Box.Dispose();
        }

        private readonly AccountFixture program;
        private readonly BoxStandIn box;
        private readonly Drive drive;
        private readonly BoxItem root;

        public BoxTests(AccountFixture program, BoxFixture fixture)
        {
            this.program = program;
            box = fixture.Box;
            drive = program.Server[program.SignUp("box")].Drives[0];
            root = box.Root(drive);
            program.Redirect("api.box.com", box.Url);
            program.Redirect("upload.box.com", box.Url);
        }

        private int Seen => box.Requests.Count;

        private IEnumerable<StandInRequest> Since(int seen) => box.Requests.Skip(seen);

        private static IEnumerable<string> Paths(BoxItem folder, string path) =>
            folder.Items.SelectMany(i => i.IsFolder ? Paths(i, path + i.Name + "/").Prepend(path + i.Name + "/") : new[] { path + i.Name });

        private string Tree() => string.Join(",", Paths(root, "").OrderBy(p => p, StringComparer.Ordinal));

        /// <summary>
        /// A transfer in the program's domain, with what its events told: result | highest progress | each finish (file:status)
        /// </summary>
        private static string Transfer(string task, Func<bool> job, Action<string> onFirstProgress = null)
        {
            bool result = false;
            string events = Transfer(task, () => { result = job(); }, onFirstProgress);
            return Line(result, events);
        }

        /// <summary>
        /// A transfer that returns nothing (a folder's): highest progress | each finish (file:status)
        /// </summary>
        private static string Transfer(string task, Action job, Action<string> onFirstProgress = null)
        {
            double progress = -1;
            var finished = new List<string>();
            Action<ProgressEventhandler> onProgress = e =>
            {
                if (e.TaskId != task) return;
                if (progress < 0) onFirstProgress?.Invoke(task);
                progress = Math.Max(progress, e.Progress);
            };
            Action<FinishEventhandler> onFinish = e =>
            {
                var files = e.FileItemlist ?? (e.FileItem == null ? new List<FileInformation>() : new List<FileInformation> { e.FileItem });
                if (e.TaskId == task) finished.Add(string.Join(",", files.Select(f => f.FileName + ":" + f.LoadStatus).OrderBy(f => f)));
            };
            CloudManager.CloudProgress += onProgress;
            CloudManager.CloudFinish += onFinish;
            job();
            CloudManager.CloudProgress -= onProgress;
            CloudManager.CloudFinish -= onFinish;
            return Line(Math.Round(progress), string.Join(";", finished));
        }

        [Fact]
        public void Browse_PagesThroughAFolder_AndReadsAFoldersInfo()
        {
            BoxItem docs = box.Add(root, "Docs");
            foreach (string name in new[] { "b.txt", "a.txt", "c.txt" })
            {
                box.Add(docs, name, Data(3));
            }
            BoxItem old = box.Add(docs, "Old");
            int seen = Seen;
            Assert.Equal("Old|True|0;a.txt|False|3/b.txt|False|3;c.txt|False|3", program.Run(new[] { drive.Id, docs.Id }, a =>
            {
                var search = new SearchCloudDrive { CloudId = a[0], SearchText = a[1], Limit = 2 };
                var pages = new List<string>();
                Action<SearchEventHandler> callback = e =>
                {
                    pages.Add(string.Join(";", e.FileList.Select(f => Line(f.FileName, f.IsFolder, f.FileSize))));
                    if (e.IsNextPage && !e.IsError) CloudManager.Search(search);
                };
                CloudManager.SearchCallback += callback;
                CloudManager.Search(search);
                CloudManager.SearchCallback -= callback;
                return string.Join("/", pages);
            }));
            Assert.Equal(new[] { "0", "2" }, Since(seen).Select(r => r.Query["offset"]));

            Assert.Equal(Line("Old", old.Id, docs.Id), program.Run(new[] { drive.Id, old.Id }, a =>
            {
                FileInformation folder = CloudManager.SearchInfo(a[0], a[1]);
                return Line(folder.FileName, folder.FileId, folder.ParentId);
            }));
        }

        [Fact]
        public void KeywordSearch_FindsTheNamesInEveryFolder()
        {
            BoxItem docs = box.Add(root, "Docs");
            box.Add(docs, "Plans");
            box.Add(docs, "notes.txt", Data(1));
            box.Add(root, "plan.txt", Data(1));
            Assert.Equal("True|False|Plans|True|" + docs.Id + ";plan.txt|False|0", program.Run(drive.Id, d =>
            {
                string found = null;
                var done = new ManualResetEventSlim();
                Action<SearchEventHandler> callback = e =>
                {
                    found = Line(e.FromSearchText, e.IsNextPage, string.Join(";", e.FileList.Select(f => Line(f.FileName, f.IsFolder, f.ParentId))));
                    done.Set();
                };
                CloudManager.SearchCallback += callback;
                CloudManager.SearchCloudText(new SearchCloudDrive { CloudId = d, SearchText = "plan", Limit = 10 });
                done.Wait(10000);
                CloudManager.SearchCallback -= callback;
                return found;
            }));
        }

        [Fact]
        public void Upload_ASmallFileInOneRequest_ALargeOneInAnUploadSession()
        {
            BoxItem docs = box.Add(root, "Docs");
            string local = LocalFolder("box");
            byte[] small = Data(1000), large = Data(20 * 1024 * 1024 + 5);
            File.WriteAllBytes(Path.Combine(local, "small.txt"), small);
            File.WriteAllBytes(Path.Combine(local, "large.bin"), large);
            int seen = Seen;
            Assert.Equal(new[] { "True|100|small.txt:True", "True|100|large.bin:True" }, program.Run(new[] { drive.Id, local, docs.Id }, a => new[]
            {
                Upload(a[0], Path.Combine(a[1], "small.txt"), "root"),
                Upload(a[0], Path.Combine(a[1], "large.bin"), a[2]),
            }));
            Assert.Equal(small, root["small.txt"].Content);
            Assert.True(large.SequenceEqual(docs["large.bin"].Content));
            Assert.Equal(new[] { "POST /api/2.0/files/content", "POST /api/2.0/files/upload_sessions", "PUT bytes 0-8388607/20971525",
                "PUT bytes 8388608-16777215/20971525", "PUT bytes 16777216-20971524/20971525", "POST commit" },
                Since(seen).Select(r => r.Method + " " + (r.Headers["Content-Range"] ?? (r.Path.EndsWith("/commit") ? "commit" : r.Path))));
        }

        /// <summary>
        /// A file upload as UploadCloudDataManager starts it
        /// </summary>
        private static string Upload(string drive, string path, string folder, Action<string> onFirstProgress = null)
        {
            var file = new FileInformation { FileName = Path.GetFileName(path), FileSize = new FileInfo(path).Length, FilePath = path };
            string task = Guid.NewGuid().ToString();
            return Transfer(task, () => CloudManager.Start(drive, file, folder, OperaType.Upload, task), onFirstProgress);
        }

        [Fact]
        public void UploadFolder_CreatesTheFoldersAndUploadsEachFile()
        {
            string local = LocalFolder("box");
            Directory.CreateDirectory(Path.Combine(local, "Album", "Sub"));
            File.WriteAllBytes(Path.Combine(local, "Album", "a.txt"), Data(5));
            File.WriteAllBytes(Path.Combine(local, "Album", "Sub", "b.txt"), Data(6));
            Assert.Equal("True|100|a.txt:True,b.txt:True", program.Run(new[] { drive.Id, Path.Combine(local, "Album") }, UploadFolder));
            Assert.Equal("Album/,Album/Sub/,Album/Sub/b.txt,Album/a.txt", Tree());
            Assert.Equal(Data(6), root["Album"]["Sub"]["b.txt"].Content);

            drive.ExpiresTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
            Assert.Equal("False|-1|", program.Run(new[] { drive.Id, Path.Combine(local, "Album") }, UploadFolder));
        }

        /// <summary>
        /// A folder upload as UploadCloudDataManager starts it, a[] = drive, local folder
        /// </summary>
        private static string UploadFolder(string[] a)
        {
            string task = Guid.NewGuid().ToString();
            return Transfer(task, () => CloudManager.UploadFolder(a[0], a[1], "root", task));
        }

        [Fact]
        public void Download_AFileInRanges_AsTheExportStartsIt()
        {
            byte[] video = Data(2 * 1024 * 1024 + 100);
            BoxItem file = box.Add(box.Add(root, "Docs"), "video.bin", video);
            string local = LocalFolder("box");
            int seen = Seen;
            Assert.Equal("True|100|video.bin:True", program.Run(new[] { drive.Id, file.Id, local }, a => Download(a[0], a[1], "video.bin", 2 * 1024 * 1024 + 100, a[2])));
            Assert.True(video.SequenceEqual(File.ReadAllBytes(Path.Combine(local, "video.bin"))));
            Assert.Equal(new[] { "bytes=0-1048575", "bytes=1048576-2097151", "bytes=2097152-2097251" }, Since(seen).Select(r => r.Headers["Range"]));
        }

        /// <summary>
        /// A file download as ExportCloudDataManager starts it
        /// </summary>
        private static string Download(string drive, string id, string name, long size, string target, Action<string> onFirstProgress = null)
        {
            var file = new FileInformation { FileId = id, FileName = name, FileSize = size };
            string task = Guid.NewGuid().ToString();
            return Transfer(task, () => CloudManager.Start(drive, file, target, OperaType.download, task), onFirstProgress);
        }

        [Fact]
        public void DownloadFolder_FetchesTheTreeAndFinishesWithItsFiles()
        {
            BoxItem trip = box.Add(root, "Trip");
            box.Add(trip, "a.jpg", Data(7));
            box.Add(box.Add(trip, "Day2"), "b.txt", Data(8));
            string local = LocalFolder("box");
            Assert.Equal("True|100|a.jpg:True,b.txt:True", program.Run(new[] { drive.Id, trip.Id, local, "Trip" }, DownloadFolder));
            Assert.Equal(Data(7), File.ReadAllBytes(Path.Combine(local, "Trip", "a.jpg")));
            Assert.Equal(Data(8), File.ReadAllBytes(Path.Combine(local, "Trip", "Day2", "b.txt")));

            Assert.Equal("True|-1|", program.Run(new[] { drive.Id, box.Add(root, "Empty").Id, local, "Empty" }, DownloadFolder));
            drive.ExpiresTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
            Assert.Equal("False|-1|", program.Run(new[] { drive.Id, trip.Id, LocalFolder("box"), "Trip" }, DownloadFolder));
        }

        /// <summary>
        /// A folder download as ExportCloudDataManager starts it, a[] = drive, folder id, local folder, folder name
        /// </summary>
        private static string DownloadFolder(string[] a)
        {
            var folder = new FileInformation { FileId = a[1], FileName = a[3], IsFolder = true };
            string task = Guid.NewGuid().ToString();
            return Transfer(task, () => CloudManager.DownloadFolder(a[0], folder, a[2], task));
        }

        /// <summary>
        /// Sync2Cloud: a missing file (4), a folder (0; its download and its upload each finish once), then a file whose
        /// name the download saved otherwise ("/" becomes "_", 5); an upload to the target and a download from the source
        /// still finish once each
        /// </summary>
        [Fact]
        public void PasteAFolderToOneDrive_ArrivesWhole_AndBothDrivesStillFinishTheirTransfersOnce()
        {
            string email = program.SignUp("box", "onedrive");
            Drive source = program.Server[email].Drives[0], target = program.Server[email].Drives[1];
            BoxItem trip = box.Add(box.Root(source), "Trip");
            BoxItem photo = box.Add(trip, "a.jpg", Data(7));
            box.Add(box.Add(trip, "Day2"), "b.txt", Data(8));
            program.Redirect("graph.microsoft.com", OneDriveTests.onedrive.Value.Url);
            program.Redirect("api.onedrive.com", OneDriveTests.onedrive.Value.Url);
            OneDriveStandIn.User user = OneDriveTests.onedrive.Value.AddUser(target.Token, "paste", 5L << 30);
            Assert.Equal(new[] { "4", "True|100|a.jpg:True,b.txt:True;a.jpg:True,b.txt:True", "5", "True|100|c.txt:True", "True|100|Day/a.jpg:True" }, program.Run(new[] { source.Id, target.Id, trip.Id, LocalFile("box", "c.txt", Data(9)), photo.Id, LocalFolder("box") }, a => new[]
            {
                CloudManager.Sync2Cloud(a[0], a[1], new FileInformation { FileId = "404", FileName = "gone.txt", FileSize = 1 }, "root", "p1").ToString(),
                Transfer("p2", () => CloudManager.Sync2Cloud(a[0], a[1], new FileInformation { FileId = a[2], FileName = "Trip", IsFolder = true }, "root", "p2") == 0),
                CloudManager.Sync2Cloud(a[0], a[1], new FileInformation { FileId = a[4], FileName = "Day/a.jpg", FileSize = 7 }, "root", "p3").ToString(),
                Upload(a[1], a[3], "root"),
                Download(a[0], a[4], "Day/a.jpg", 7, a[5]),
            }));
            Assert.Equal("Trip/|Trip/Day2/|Trip/Day2/b.txt:8|Trip/a.jpg:7|c.txt:9", user.Tree());
            Assert.Equal(Data(8), user.Find("Trip/Day2/b.txt").Bytes);
        }

        [Fact]
        public void PauseAndCancel_StopTheTransferAfterTheChunkInHand()
        {
            BoxItem file = box.Add(root, "video.bin", Data(3 * 1024 * 1024));
            string local = LocalFolder("box");
            File.WriteAllBytes(Path.Combine(local, "large.bin"), Data(20 * 1024 * 1024 + 5));
            int seen = Seen;
            Assert.Equal(new[] { "False|33|;video.bin:False;", "False|40|;large.bin:False;" }, program.Run(new[] { drive.Id, file.Id, local }, a => new[]
            {
                Download(a[0], a[1], "video.bin", 3 * 1024 * 1024, a[2], task => CloudManager.Pause(a[0], task, OperaType.download)),
                Upload(a[0], Path.Combine(a[2], "large.bin"), "root", task => CloudManager.Cancel(a[0], task, OperaType.Upload)),
            }));
            Assert.Equal(1024 * 1024, new FileInfo(Path.Combine(local, "video.bin")).Length);
            Assert.Equal(new[] { "GET", "POST", "PUT" }, Since(seen).Select(r => r.Method));
            Assert.Null(root["large.bin"]);
        }

        [Fact]
        public void Thumbnail_IsAskedInTheSizeTheViewShows()
        {
            BoxItem photo = box.Add(root, "photo.png", Data(300));
            int seen = Seen;
            Assert.Equal(Data(300), program.Run(new[] { drive.Id, photo.Id }, a => CloudManager.GetThumbnails(a[0], a[1], "png", ThumbnailSize.small)));
            StandInRequest asked = Since(seen).Single();
            Assert.Equal(Line("/2.0/files/" + photo.Id + "/thumbnail.png", "64", "64"), Line(asked.Path, asked.Query["min_height"], asked.Query["min_width"]));
        }

        [Fact]
        public void FolderJobs_CreateRenameMoveCopyAndDelete()
        {
            BoxItem plan = box.Add(root, "plan.txt", Data(4));
            BoxItem archive = box.Add(root, "Archive");
            string[] ids = program.Run(new[] { drive.Id, plan.Id, archive.Id }, a =>
            {
                string created = CloudManager.CreateFolder(a[0], "root", "Reports");
                return new[]
                {
                    created,
                    CloudManager.ReNameFile(a[0], created, "Reports 2024", true),
                    CloudManager.MoveFile(a[0], new FileInformation { FileId = a[1] }, created),
                    CloudManager.CopyFile(a[0], new FileInformation { FileId = created, FileName = "Reports 2024", IsFolder = true }, a[2]),
                };
            });
            BoxItem reports = root["Reports 2024"];
            Assert.Equal(new[] { reports.Id, reports.Id, plan.Id, archive["Reports 2024"].Id }, ids);
            Assert.Equal("Archive/,Archive/Reports 2024/,Archive/Reports 2024/plan.txt,Reports 2024/,Reports 2024/plan.txt", Tree());

            Assert.True(program.Run(new[] { drive.Id, reports.Id }, a => CloudManager.Delete(a[0], a[1], true)));
            Assert.Equal("Archive/,Archive/Reports 2024/,Archive/Reports 2024/plan.txt", Tree());
        }

        [Fact]
        public void Deletelist_DeletesEachAndReportsEach()
        {
            var list = new[] { box.Add(root, "a.txt", Data(1)), box.Add(root, "b.txt", Data(1)), box.Add(root, "Old") };
            box.Add(list[2], "c.txt", Data(1));
            Assert.Equal("Old:True,a.txt:True,b.txt:True", program.Run(list.Select(i => Line(i.Id, i.Name, i.IsFolder)).Prepend(drive.Id).ToArray(), a =>
            {
                var files = a.Skip(1).Select(f => f.Split('|')).Select(f => new FileInformation { FileId = f[0], FileName = f[1], IsFolder = f[2] == "True" }).ToList();
                return CloudJobs.DeleteList(a[0], files);
            }));
            Assert.Empty(root.Items);
        }

        [Fact]
        public void Quota_IsTheUsersSpaceAndWhatItsFilesTake()
        {
            box.Add(box.Add(root, "Docs"), "a.bin", Data(1500));
            Assert.Equal(Line(drive.Email.Split('@')[0], BoxStandIn.SpaceAmount, 1500), program.Run(drive.Id, CloudJobs.Quota));
        }

        [Fact]
        public void ExpiredToken_TheCloudsUnauthorizedReachesTheExceptionEvent()
        {
            drive.ExpiresTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
            Assert.Equal(Line(drive.Id, "Unauthorized", null), program.Run(drive.Id, d =>
            {
                string raised = null;
                Action<ExceptionEventHandler> handler = e => raised = Line(e.CloudId, e.ResponseCode);
                CloudManager.CloudException += handler;
                CloudManager.GetUserInfo(d);
                CloudManager.CloudException -= handler;
                return Line(raised, CloudManager.GetCloud(d).DriverInfo);
            }));
        }
    }
}
