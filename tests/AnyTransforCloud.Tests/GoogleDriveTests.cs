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
    /// The Google Drive jobs through CloudManager as the program's screens and transfer managers call it, against one
    /// Google Drive stand-in for the run; each test signs up an account with a google drive of its own
    /// </summary>
    [Collection(AccountFixture.Name)]
    public class GoogleDriveTests
    {
        private static readonly Lazy<GoogleDriveStandIn> google = Started<GoogleDriveStandIn>();
        private readonly AccountFixture program;
        private readonly string cloud, local;
        private readonly GoogleDriveStandIn.User user;

        public GoogleDriveTests(AccountFixture program)
        {
            this.program = program;
            program.Redirect("www.googleapis.com", google.Value.Url);
            program.Redirect("docs.google.com", google.Value.Url);
            Drive drive = program.Server[program.SignUp("google")].Drives[0];
            cloud = drive.Id;
            // The drive's token and email are registered with a 15 GiB limit: 15 << 30 =
            // 16,106,127,360 bytes.
            user = google.Value.AddUser(drive.Token, drive.Email, 15L << 30);
            local = LocalFolder("google");
        }

        private IEnumerable<StandInRequest> Since(int seen) => google.Value.Requests.Skip(seen);

        [Fact]
        public void BrowseAndKeywordSearch_PageThroughTheCallback_SearchInfoReadsAFile()
        {
            var docs = user.Add("Docs");
            var a = user.Add("Docs/a.txt", Data(3));
            foreach (string name in new[] { "Docs/Photos", "Report 2020.txt", "Docs/unreported.txt", "Docs/annual-report.txt", "reporter.txt" })
            {
                user.Add(name, name.Contains(".") ? Data(1) : null);
            }
            // Pages are separated by "|" and folders end in "/". Docs holds four entries, which
            // come back as two pages of two.
            Assert.Equal("a.txt,Photos/|unreported.txt,annual-report.txt", program.Run(new[] { cloud, docs.Id }, Pages));
            // The keyword ignores case but matches only the start of a word. So "unreported.txt"
            // is left out, while "annual-report.txt" and "reporter.txt" are found.
            Assert.Equal("Report 2020.txt,annual-report.txt|reporter.txt", program.Run(new[] { cloud, "REPORT", "keyword" }, Pages));
            // fileExtension comes without the dot.
            Assert.Equal(Line("a.txt", 3, docs.Id, false, "txt"), program.Run(new[] { cloud, a.Id }, x =>
            {
                var file = CloudManager.SearchInfo(x[0], x[1]);
                return Line(file.FileName, file.FileSize, file.ParentId, file.IsFolder, file.fileExtension);
            }));
        }

        [Fact]
        public void Upload_AFileInChunksThroughAResumableSession_AndAFolder()
        {
            var docs = user.Add("Docs");
            string path = Path.Combine(local, "big.bin");
            // 5 MiB + 10 = 5,242,890 bytes, which makes one full 5 MiB chunk and a 10-byte tail.
            File.WriteAllBytes(path, Data(5 * 1024 * 1024 + 10));
            int seen = google.Value.Requests.Count;
            Assert.Equal(Line(true, 100, "big.bin:True"), program.Run(new[] { cloud, path, docs.Id }, x => Transfer(() =>
                CloudManager.Start(x[0], new FileInformation { FileName = "big.bin", FilePath = x[1], FileSize = new FileInfo(x[1]).Length }, x[2], OperaType.Upload, "up1"))));
            Assert.Equal(File.ReadAllBytes(path), user.Find("Docs/big.bin").Bytes);
            // The POST opens the session and has no Content-Range. 308 answers the first chunk
            // because the upload is not complete yet, and 200 answers the last.
            Assert.Equal(new[] { "POST 200 ", "PUT 308 bytes 0-5242879/5242890", "PUT 200 bytes 5242880-5242889/5242890" }, Since(seen).Select(r => r.Method + " " + r.Status + " " + r.Headers["Content-Range"]));

            Directory.CreateDirectory(Path.Combine(local, "Album", "Sub"));
            File.WriteAllText(Path.Combine(local, "Album", "a.txt"), "a");
            File.WriteAllText(Path.Combine(local, "Album", "Sub", "b.txt"), "bb");
            Assert.Equal(Line(100, "a.txt:True,b.txt:True"), program.Run(new[] { cloud, Path.Combine(local, "Album"), docs.Id }, x => Transfer(() =>
            {
                CloudManager.UploadFolder(x[0], x[1], x[2], "up2");
            })));
            // Tree lists folders with "/" and files with ":size", in sorted order.
            Assert.Equal("Docs/|Docs/Album/|Docs/Album/Sub/|Docs/Album/Sub/b.txt:2|Docs/Album/a.txt:1|Docs/big.bin:5242890", user.Tree());
        }

        [Fact]
        public void Download_AFileInRanges_AndAFolder()
        {
            var big = user.Add("Docs/big.bin", Data(2 * 1024 * 1024 + 5));
            user.Add("Docs/Sub/b.txt", Data(2));
            int seen = google.Value.Requests.Count;
            // The id and size are given directly, so no metadata request is made. Every recorded
            // request is therefore a range.
            Assert.Equal(Line(true, 100, "big.bin:True"), program.Run(new[] { cloud, big.Id, local }, x => Transfer(() =>
                CloudManager.Start(x[0], new FileInformation { FileId = x[1], FileName = "big.bin", FileSize = 2 * 1024 * 1024 + 5 }, x[2], OperaType.download, "down1"))));
            Assert.Equal(big.Bytes, File.ReadAllBytes(Path.Combine(local, "big.bin")));
            // 2,097,157 bytes are read in 1 MiB ranges, and the last range covers 5 bytes.
            Assert.Equal(new[] { "bytes=0-1048575", "bytes=1048576-2097151", "bytes=2097152-2097156" }, Since(seen).Select(r => r.Headers["Range"]));

            Assert.Equal(Line(100, "b.txt:True,big.bin:True"), program.Run(new[] { cloud, big.Parent.Id, Path.Combine(local, "out") }, x => Transfer(() =>
            {
                CloudManager.DownloadFolder(x[0], new FileInformation { FileId = x[1], FileName = "Docs", IsFolder = true }, x[2], "down2");
            })));
            // DownloadFolder creates a folder named after the source under the target.
            Assert.Equal(big.Bytes, File.ReadAllBytes(Path.Combine(local, "out", "Docs", "big.bin")));
            Assert.Equal(Data(2), File.ReadAllBytes(Path.Combine(local, "out", "Docs", "Sub", "b.txt")));
        }

        [Fact]
        public void PauseAnUploadAndCancelADownload_StopAfterTheChunkInFlight()
        {
            var big = user.Add("big.bin", Data(3 * 1024 * 1024));
            string path = Path.Combine(local, "up.bin");
            File.WriteAllBytes(path, Data(6 * 1024 * 1024));
            int seen = google.Value.Requests.Count;
            // Pausing at the first progress stops after the first 5 MiB chunk: 5,242,880 /
            // 6,291,456 = 83.3 → 83.
            Assert.Equal(Line(false, 83, "up.bin:False"), program.Run(new[] { cloud, path }, x => Transfer(() =>
                CloudManager.Start(x[0], new FileInformation { FileName = "up.bin", FilePath = x[1], FileSize = 6 * 1024 * 1024 }, "root", OperaType.Upload, "up3"),
                () => CloudManager.Pause(x[0], "up3", OperaType.Upload))));
            Assert.Equal(new[] { 200, 308 }, Since(seen).Select(r => r.Status));
            // The file exists only once its last chunk is accepted, so a paused upload creates
            // none.
            Assert.Null(user.Find("up.bin"));

            seen = google.Value.Requests.Count;
            // Cancelling at the first progress stops after the first 1 MiB of 3 MiB, which reports
            // as 33.
            Assert.Equal(Line(false, 33, "big.bin:False"), program.Run(new[] { cloud, big.Id, local }, x => Transfer(() =>
                CloudManager.Start(x[0], new FileInformation { FileId = x[1], FileName = "big.bin", FileSize = 3 * 1024 * 1024 }, x[2], OperaType.download, "down3"),
                () => CloudManager.Cancel(x[0], "down3", OperaType.Download))));
            Assert.Single(Since(seen));
        }

        [Fact]
        public void Thumbnails_AreFetchedFromTheImagesLink_NoneForOtherFiles()
        {
            var cat = user.Add("cat.jpg", Data(300));
            var notes = user.Add("notes.txt", Data(1));
            int seen = google.Value.Requests.Count;
            // Only the image gets a thumbnail. The text file gives null without making any
            // request.
            Assert.Equal(new[] { cat.Bytes, null }, program.Run(new[] { cloud, cat.Id, notes.Id }, x =>
                new[] { CloudManager.GetThumbnails(x[0], x[1], ".jpg", ThumbnailSize.Medium), CloudManager.GetThumbnails(x[0], x[2], ".txt", ThumbnailSize.Medium) }));
            Assert.Equal(new[] { cat.Id }, Since(seen).Where(r => r.Path == "/feeds/vt").Select(r => r.Query["id"]));
        }

        [Fact]
        public void FolderJobs_CreateRenameMove_AndCopyAFolderWithItsFiles()
        {
            var docs = user.Add("Docs");
            user.Add("Docs/a.txt", Data(1));
            string[] ids = program.Run(new[] { cloud, docs.Id, docs.Parent.Id }, x =>
            {
                string made = CloudManager.CreateFolder(x[0], "root", "Work");
                return new[]
                {
                    made, CloudManager.ReNameFile(x[0], made, "Projects", true),
                    CloudManager.MoveFile(x[0], new FileInformation { FileId = x[1], ParentId = x[2], IsFolder = true }, made, true),
                    CloudManager.CopyFile(x[0], new FileInformation { FileId = x[1], FileName = "Docs", IsFolder = true }, "root"),
                };
            });
            Assert.Equal("Docs/|Docs/a.txt:1|Projects/|Projects/Docs/|Projects/Docs/a.txt:1", user.Tree());
            Assert.Equal(new[] { user.Find("Projects").Id, user.Find("Projects").Id, docs.Id, user.Find("Docs").Id }, ids);
        }

        [Fact]
        public void Delete_OneFile_ThenAListReportingEachItem()
        {
            var a = user.Add("Docs/a.txt", Data(1));
            var b = user.Add("Docs/b.txt", Data(1));
            user.Add("Docs/c.txt", Data(1));
            var sub = user.Add("Docs/Sub/d.txt", Data(1)).Parent;
            Assert.Equal("True|Sub:True,b.txt:True", program.Run(new[] { cloud, a.Id, b.Id, sub.Id }, x =>
            {
                bool one = CloudManager.Delete(x[0], x[1]);
                // Deleting the Sub folder also removes the d.txt inside it.
                return Line(one, DeleteList(x[0], new List<FileInformation> { new FileInformation { FileId = x[2], FileName = "b.txt" }, new FileInformation { FileId = x[3], FileName = "Sub", IsFolder = true } }));
            }));
            Assert.Equal("Docs/|Docs/c.txt:1", user.Tree());
        }

        [Fact]
        public void Quota_GivesTheUsersNameTheLimitAndTheBytesHeld()
        {
            user.Add("Docs/a.bin", Data(1000));
            user.Add("b.txt", Data(1));
            // The name is the part of the email before "@". The bytes held count files in every
            // folder: 1,000 + 1.
            Assert.Equal(Line(user.Email.Split('@')[0], 15L << 30, 1001), program.Run(cloud, Quota));
        }

        [Fact]
        public void ExpiredToken_IsAnswered401_ReportedThroughCloudExceptionAndTheSearchError()
        {
            user.Expired = true;
            Assert.Equal(Line(true, cloud, "Unauthorized", true), program.Run(cloud, id =>
            {
                string raised = null;
                bool failed = false;
                // The 401 body is expected to carry Google's authError reason.
                Action<ExceptionEventHandler> onException = e => raised = Line(e.CloudId, e.ResponseCode, e.ResponseBody.Contains("\"reason\":\"authError\""));
                Action<SearchEventHandler> onSearch = e => failed = e.IsError;
                CloudManager.CloudException += onException;
                CloudManager.SearchCallback += onSearch;
                // The failed listing is reported twice: through CloudException and as IsError on
                // the search callback.
                CloudManager.Search(new SearchCloudDrive { CloudId = id, SearchText = "root", Limit = 10 });
                CloudManager.SearchCallback -= onSearch;
                CloudManager.CloudException -= onException;
                return Line(failed, raised);
            }));
        }
    }
}
