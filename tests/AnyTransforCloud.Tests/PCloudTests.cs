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
using Item = StandIns.PCloudStandIn.Item;

namespace AnyTransforCloud.Tests
{
    /// <summary>
    /// The pCloud jobs through CloudManager as the program's screens and transfer managers call it, against the pCloud stand-in
    /// </summary>
    [Collection(AccountFixture.Name)]
    public class PCloudTests
    {
        /// <summary>
        /// One server is shared by all pCloud tests. Each test adds its own account under its own
        /// token.
        /// </summary>
        private static readonly Lazy<PCloudStandIn> pcloud = Started<PCloudStandIn>();
        private readonly AccountFixture program;
        private readonly string drive, email;
        private readonly Item root;

        public PCloudTests(AccountFixture program)
        {
            this.program = program;
            email = program.SignUp("pcloud");
            drive = program.Server[email].Drives[0].Id;
            root = PCloud.AddAccount(program.Server[email].Drives[0].Token, email).Root;
            program.Redirect("api.pcloud.com", PCloud.Url);
            // File links point at the download host, so it must be redirected as well as the API
            // host.
            program.Redirect(PCloudStandIn.DownloadHost, PCloud.Url);
        }

        private static PCloudStandIn PCloud => pcloud.Value;

        private int Seen => PCloud.Requests.Count;

        /// <summary>
        /// A folder's list as the detail view loads it, asking for the next page while there is one
        /// </summary>
        private static string Browse(string[] a)
        {
            var search = new SearchCloudDrive { CloudId = a[0], SearchText = a[1], Limit = 100 };
            var found = new List<string>();
            Action<SearchEventHandler> callback = e =>
            {
                found.AddRange(e.FileList.Select(f => Line(f.FileName, f.IsFolder, f.ParentId, f.FileSize)));
                // The next page is asked for from inside the callback, which stays attached until
                // the outer Search returns. The same SearchCloudDrive is reused. Stopping on error
                // keeps a failing page from repeating.
                if (e.IsNextPage && !e.IsError)
                {
                    CloudManager.Search(search);
                }
            };
            CloudManager.SearchCallback += callback;
            CloudManager.Search(search);
            CloudManager.SearchCallback -= callback;
            return string.Join(";", found);
        }

        [Fact]
        public void Browse_ListsAFolderInOnePage_AndReadsAFoldersParent()
        {
            Item docs = PCloud.Add(root, "Docs"), old = PCloud.Add(docs, "Old");
            PCloud.Add(docs, "a.txt", Data(3));
            // Items at the root report ParentId 0, and folders report size 0.
            Assert.Equal(Line("Docs", true, 0, 0), program.Run(new[] { drive, "root" }, Browse));
            Assert.Equal(Line("Old", true, docs.Id, 0) + ";" + Line("a.txt", false, docs.Id, 3), program.Run(new[] { drive, docs.Id.ToString() }, Browse));

            int seen = Seen;
            Assert.Equal(docs.Id.ToString(), program.Run(new[] { drive, old.Id.ToString() }, a => CloudManager.SearchInfo(a[0], a[1]).ParentId));
            // Reading a folder's parent takes a single listing request on that folder with
            // nofiles=1.
            Assert.Equal(Line(old.Id, 1), PCloud.Requests.Skip(seen).Select(r => Line(r.Query["folderid"], r.Query["nofiles"])).Single());
        }

        [Fact]
        public void KeywordSearch_RepeatedAsTheSearchPageDoes_EndsWithEachNameOnce()
        {
            PCloud.Add(PCloud.Add(root, "Docs"), "Plan 2024.txt", Data(1));
            Item work = PCloud.Add(root, "Work");
            PCloud.Add(work, "plan.md", Data(1));
            PCloud.Add(work, "notes.txt", Data(1));
            PCloud.Add(PCloud.Add(work, "Plans"), "old plan.txt", Data(1));
            // The match ignores case and includes the folder Plans and the nested old plan.txt.
            // Each name appears once even though the search runs again for each page.
            Assert.Equal("Plan 2024.txt,plan.md,Plans/,old plan.txt", program.Run(new[] { drive, "plan", "text" }, Pages));
        }

        /// <summary>
        /// Start as the transfer managers call it, a[] = drive, local file or file id, target, Upload or Download, task id,
        /// Pause or Cancel to call at the first progress, and the file's name and size for a download; returns the result, the
        /// progress with its drive, and the finished file
        /// </summary>
        private static string Transfer(string[] a)
        {
            string drive = a[0], task = a[4];
            // Anything but "Upload" is treated as a download. Only downloads read a[6] and a[7].
            OperaType type = a[3] == "Upload" ? OperaType.Upload : OperaType.download;
            FileInformation source = type == OperaType.Upload
                ? new FileInformation { FileName = Path.GetFileName(a[1]), FilePath = a[1], FileSize = new FileInfo(a[1]).Length }
                : new FileInformation { FileId = a[1], FileName = a[6], FileSize = long.Parse(a[7]) };
            var progress = new List<string>();
            var finished = new List<string>();
            Action<ProgressEventhandler> onProgress = p =>
            {
                // Progress is rounded to a whole percent.
                progress.Add(p.CouldId + ":" + Math.Round(p.Progress));
                // Pause or Cancel is called from inside the progress event, so the first progress
                // is where the transfer stops.
                if (a[5] == "Pause")
                {
                    CloudManager.Pause(drive, task, type);
                }
                else if (a[5] == "Cancel")
                {
                    CloudManager.Cancel(drive, task, type);
                }
            };
            // A finish with no FileItem is recorded as an empty entry, so it shows as an empty
            // field between the semicolons.
            Action<FinishEventhandler> onFinish = f => finished.Add(f.FileItem == null ? "" : Line(f.FileItem.LoadStatus, f.FileItem.FileName, f.FileItem.FileId, f.FileItem.FilePath));
            CloudManager.CloudProgress += onProgress;
            CloudManager.CloudFinish += onFinish;
            bool result = CloudManager.Start(drive, source, a[2], type, task);
            CloudManager.CloudProgress -= onProgress;
            CloudManager.CloudFinish -= onFinish;
            return Line(result, string.Join(",", progress), string.Join(";", finished));
        }

        /// <summary>
        /// UploadFolder or DownloadFolder as the transfer managers call them; the files CloudFinish brought
        /// </summary>
        private static string FolderTransfer(string[] a)
        {
            var finished = new List<string>();
            Action<FinishEventhandler> onFinish = f => finished.AddRange(f.FileItemlist?.Select(i => Line(i.FileName, i.LoadStatus)) ?? new string[0]);
            CloudManager.CloudFinish += onFinish;
            if (a[1] == "Upload")
            {
                CloudManager.UploadFolder(a[0], a[2], a[3], "f1");
            }
            else
            {
                CloudManager.DownloadFolder(a[0], new FileInformation { FileId = a[2], FileName = a[4], IsFolder = true }, a[3], "f2");
            }
            CloudManager.CloudFinish -= onFinish;
            // Ordinal sorting makes the result independent of the order the files finish in.
            return string.Join(";", finished.OrderBy(f => f, StringComparer.Ordinal));
        }

        [Fact]
        public void Upload_AFileAsAForm_AndAFolderWithItsSubfolders()
        {
            Item docs = PCloud.Add(root, "Docs");
            string note = LocalFile("pcloud", "note.txt", Data(10));
            string result = program.Run(new[] { drive, note, docs.Id.ToString(), "Upload", "u1", "" }, Transfer);
            // A 10-byte upload reports a single progress of 100.
            Assert.Equal(Line(true, drive + ":100", true, "note.txt", docs["note.txt"].Id, note), result);
            Assert.Equal(Data(10), docs["note.txt"].Bytes);

            string local = Path.Combine(LocalFolder("pcloud"), "Trip");
            Directory.CreateDirectory(Path.Combine(local, "Days"));
            File.WriteAllBytes(Path.Combine(local, "a.txt"), Data(5));
            File.WriteAllBytes(Path.Combine(local, "Days", "b.txt"), Data(6));
            Assert.Equal("a.txt|True;b.txt|True", program.Run(new[] { drive, "Upload", local, "root" }, FolderTransfer));
            Assert.Equal(Data(5), root["Trip"]["a.txt"].Bytes);
            Assert.Equal(Data(6), root["Trip"]["Days"]["b.txt"].Bytes);
        }

        [Fact]
        public void Download_AFileInRangesThroughItsLink_AndAFolder()
        {
            // 6,000,000 bytes split into 5,242,880-byte ranges. The first range reports progress
            // 5242880 / 6000000 = 87.4%, which rounds to 87.
            Item big = PCloud.Add(root, "big.bin", Data(6000000)), trip = PCloud.Add(root, "Trip");
            PCloud.Add(trip, "a.txt", Data(5));
            PCloud.Add(PCloud.Add(trip, "Days"), "b.txt", Data(6));
            string local = LocalFolder("pcloud"), saved = Path.Combine(local, "big.bin");
            int seen = Seen;
            Assert.Equal(Line(true, drive + ":87," + drive + ":100", true, "big.bin", big.Id, saved),
                program.Run(new[] { drive, big.Id.ToString(), local, "Download", "d1", "", "big.bin", "6000000" }, Transfer));
            // getfilelink comes first, then ranged GETs on the /dl/ link it returned.
            Assert.Equal(new[] { "/getfilelink ", "/dl/ bytes=0-5242879", "/dl/ bytes=5242880-5999999" },
                PCloud.Requests.Skip(seen).Select(r => (r.Path.StartsWith("/dl/") ? "/dl/" : r.Path) + " " + r.Headers["Range"]));
            Assert.Equal(Data(6000000), File.ReadAllBytes(saved));

            Assert.Equal("a.txt|True;b.txt|True", program.Run(new[] { drive, "Download", trip.Id.ToString(), local, "Trip" }, FolderTransfer));
            Assert.Equal(Data(6), File.ReadAllBytes(Path.Combine(local, "Trip", "Days", "b.txt")));
            // Downloading an empty folder still reports success.
            Assert.True(program.Run(new[] { drive, PCloud.Add(root, "Empty").Id.ToString(), local }, a => CloudManager.DownloadFolder(a[0], new FileInformation { FileId = a[1], FileName = "Empty", IsFolder = true }, a[2], "f3")));
        }

        [Fact]
        public void PauseAnUpload_AndCancelADownload_StopAfterTheChunkUnderway()
        {
            Item big = PCloud.Add(root, "big.bin", Data(12000000));
            string local = LocalFolder("pcloud"), large = LocalFile("pcloud", "up.bin", Data(12000000));
            // 5242880 / 12000000 = 43.7%, which rounds to 44. The finish entries show one failed
            // item between two finishes that have no FileItem.
            Assert.Equal(Line(false, drive + ":44", ";" + Line(false, "up.bin", "", large) + ";"), program.Run(new[] { drive, large, "root", "Upload", "p1", "Pause" }, Transfer));
            Assert.Equal(new[] { "big.bin" }, root.Children.Select(c => c.Name));

            Assert.Equal(Line(false, drive + ":44", ";" + Line(false, "big.bin", big.Id, "") + ";"), program.Run(new[] { drive, big.Id.ToString(), local, "Download", "c1", "Cancel", "big.bin", "12000000" }, Transfer));
            // The cancelled download leaves its first 5,242,880-byte range on disk.
            Assert.Equal(5242880, new FileInfo(Path.Combine(local, "big.bin")).Length);

            Assert.Equal(Line(true, false), program.Run(new[] { drive, big.Id.ToString(), local }, a =>
            {
                var manager = (PClouddll.PCloudManager)CloudManager.GetCloud(a[0]);
                for (int i = 0; i < 10; i++)
                {
                    // With ten entries already in DownloadTask, the next Start is put in
                    // WaitDownloadTask, which the SpinUntil waits for.
                    manager.DownloadTask.Add("running" + i, new CancellationTokenSource());
                }
                bool result = true;
                // Start blocks while the task waits in the queue, so it runs on its own thread.
                var queued = new Thread(() => result = CloudManager.Start(a[0], new FileInformation { FileId = a[1], FileName = "big.bin", FileSize = 12000000 }, a[2], OperaType.download, "q1"));
                queued.Start();
                SpinWait.SpinUntil(() => manager.WaitDownloadTask.ContainsKey("q1"), 10000);
                CloudManager.Cancel(a[0], "q1", OperaType.download);
                // Join returning true shows that the cancel released the queued Start. result
                // shows it returned false.
                return Line(queued.Join(10000), result);
            }));
        }

        [Fact]
        public void Thumbnail_AsksForTheSmallSize()
        {
            // A real PNG, so the server has an image to make a thumbnail from.
            using (var image = new Bitmap(300, 200))
            using (var png = new MemoryStream())
            {
                image.Save(png, ImageFormat.Png);
                string sea = PCloud.Add(root, "sea.png", png.ToArray()).Id.ToString();
                Assert.NotEmpty(program.Run(new[] { drive, sea }, a => CloudManager.GetThumbnails(a[0], a[1], "png", ThumbnailSize.small)));
                // small asks for 64x64 for this fileid.
                Assert.Equal(Line(sea, "64x64"), Line(PCloud.Requests.Last().Query["fileid"], PCloud.Requests.Last().Query["size"]));
            }
        }

        [Fact]
        public void FileOperations_CreateRenameMoveCopyDeleteAndDeleteAList()
        {
            Item docs = PCloud.Add(root, "Docs"), old = PCloud.Add(root, "Old");
            Item a = PCloud.Add(docs, "a.txt", Data(2)), b = PCloud.Add(docs, "b.txt", Data(2)), c = PCloud.Add(docs, "c.txt", Data(2));
            PCloud.Add(old, "x.txt", Data(2));
            // The ids travel as one comma-joined string and are split again inside.
            string ids = string.Join(",", drive, docs.Id, a.Id, b.Id, c.Id, old.Id);
            string result = program.Run(ids, all =>
            {
                string[] i = all.Split(',');
                string archive = CloudManager.CreateFolder(i[0], i[1], "Archive");
                // The expected line shows that rename, move and copy return the file id with an
                // "f" prefix, while folder ids are bare. Deleting Old with true also removes its
                // x.txt.
                string line = Line(archive, CloudManager.ReNameFile(i[0], i[2], "alpha.txt"), CloudManager.MoveFile(i[0], new FileInformation { FileId = i[3] }, archive),
                    CloudManager.CopyFile(i[0], new FileInformation { FileId = i[4], FileName = "c.txt" }, "root"), CloudManager.Delete(i[0], i[5], true));
                // This deletes Docs' c.txt and the renamed alpha.txt, leaving b.txt in Archive and
                // the copy of c.txt at the root.
                return Line(line, CloudJobs.DeleteList(i[0], new List<FileInformation> { new FileInformation { FileId = i[4], FileName = "c.txt" }, new FileInformation { FileId = i[2], FileName = "alpha.txt" } }, ";"));
            });
            Item archived = docs["Archive"];
            Assert.Equal(Line(archived.Id, "f" + a.Id, "f" + b.Id, "f" + root["c.txt"].Id, true, "alpha.txt:True;c.txt:True"), result);
            // Skip(1) leaves out the root itself.
            Assert.Equal(new[] { "Docs", "Archive", "b.txt", "c.txt" }, root.All().Skip(1).Select(i => i.Name));

            // Names with '&' must reach the server whole through the query string.
            string named = program.Run(new[] { drive, b.Id.ToString() }, i => Line(CloudManager.CreateFolder(i[0], "root", "Q & A"), CloudManager.ReNameFile(i[0], i[1], "b & c.txt")));
            Assert.Equal(Line(root["Q & A"].Id, "f" + b.Id), named);
            Assert.Equal("b & c.txt", b.Name);
        }

        [Fact]
        public void Quota_IsTheUserInfo_AnExpiredTokenReaches401ToTheExceptionEvent()
        {
            PCloud.Add(root, "a.bin", Data(1000));
            // 10L << 30 is a 10 GiB total, and 1000 bytes are used.
            Assert.Equal(Line(email, 10L << 30, 1000), program.Run(drive, CloudJobs.Quota));

            // pCloud's error body, result 2094, reaches the exception event as the server sent it.
            Assert.Equal(Line(drive, "Unauthorized", "{\"result\":2094,\"error\":\"Invalid \\u0027access_token\\u0027 provided.\"}"), program.Run(drive, d =>
            {
                string raised = null;
                Action<ExceptionEventHandler> handler = e => raised = Line(e.CloudId, e.ResponseCode, e.ResponseBody);
                CloudManager.CloudException += handler;
                // Only this drive's token is changed. The next call then fails with 401.
                CloudManager.GetCloud(d).Cloud.CloudToken = "expired";
                CloudManager.GetUserInfo(d);
                CloudManager.CloudException -= handler;
                return raised;
            }));
        }
    }
}
