using System;
using System.IO;
using System.Linq;
using System.Net;
using AnyTrans_for_Cloud.iCloud;
using AnyTrans_for_Cloud.iCloud.Model;
using AnyTrans_for_Cloud.iCloud.Operation;
using AnyTrans_for_Cloud.iCloud.Tools;
using CloudObject;
using StandIns;
using ToolHelper.Common;
using ToolHelper.Serializa;
using Xunit;
using static AnyTransforCloud.Tests.CloudJobs;
using Account = StandIns.ICloudStandIn.Account;

namespace AnyTransforCloud.Tests
{
    /// <summary>
    /// The iCloud jobs through the program's iCloud client as its sign-in screen and iCloud Drive view call it, against the
    /// iCloud stand-in. What takes a CloudDetailEntityModel (delete, move, copy, iCloudUploadFile's and iCloudDownloadFile's
    /// entity jobs) or CloudTransferManager (the sync upload) loads WPF and cannot run under Mono.
    /// </summary>
    public class ICloudTests
    {
        private static readonly Lazy<ICloudStandIn> apple = new Lazy<ICloudStandIn>(() =>
        {
            var server = new ICloudStandIn();
            server.Start();
            foreach (string host in ICloudStandIn.Hosts)
            {
                WebRequest.RegisterPrefix("https://" + host + "/", new KeepHost());
            }
            return server;
        });
        private readonly string appleId = "ann" + Guid.NewGuid().ToString("N") + "@icloud.example";
        private readonly Account account;

        public ICloudTests()
        {
            TempAppData.Ensure();
            account = Apple.AddAccount(appleId, "pass");
        }

        private static ICloudStandIn Apple => apple.Value;

        /// <summary>
        /// Sends an Apple host's request to the stand-in as a proxy, so the request keeps its host (and its cookies)
        /// </summary>
        private sealed class KeepHost : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                WebRequest request = WebRequest.CreateDefault(new Uri("http://" + uri.Host + uri.PathAndQuery));
                request.Proxy = new WebProxy(Apple.Url);
                return request;
            }
        }

        private iCloudClient SignIn()
        {
            var client = new iCloudClient(appleId, "pass");
            Assert.Equal(0, client.SecurityCheckLogin());
            return client;
        }

        [Fact]
        public void SignIn_WithThePassword_GivesTheAccountItsDrive_OrTellsWhyNot()
        {
            Apple.Add(account.Root, "a.bin", new byte[300]);
            Apple.AddAccount("locked" + appleId, "pass", locked: true);
            Assert.Equal(420, new iCloudClient(appleId, "wrong").SecurityCheckLogin());
            Assert.Equal(403, new iCloudClient("locked" + appleId, "pass").SecurityCheckLogin());

            iCloudClient client = SignIn();
            Assert.Equal(appleId, client.LoginTwoResponse.dsInfoModel.appleId);
            Assert.Equal(account.Dsid, client.currentdsid);
            Assert.Equal("https://p28-drivews.icloud.com:443", client.webservicesdrivewsurl);
            Assert.Equal(300, client.StorageResponse.StorageUsageInfo.UsedStorageInBytes);
            Assert.StartsWith("X-APPLE-WEBAUTH-TOKEN=", client.cookie);
        }

        [Fact]
        public void SignIn_WithTwoFactor_AsksForTheCode_AndSignsInWithIt()
        {
            Account twoFactor = Apple.AddAccount("2fa" + appleId, "pass", twoFactor: true);
            var client = new iCloudClient(twoFactor.AppleId, "pass");
            Assert.Equal(409, client.SecurityCheckLogin());
            Assert.Equal(-3, client.iCloudSecurityLogin(""));
            Assert.Equal(-4, client.iCloudSecurityLogin("wrong"));
            Assert.Equal(0, client.iCloudSecurityLogin(twoFactor.Code));
            Assert.Equal(twoFactor.AppleId, client.LoginTwoResponse.dsInfoModel.appleId);

            // a sign-in elsewhere ends the first session
            var first = new iCloudClient(twoFactor.AppleId, "pass");
            Assert.Equal(409, first.SecurityCheckLogin());
            Assert.Equal(409, new iCloudClient(twoFactor.AppleId, "pass").SecurityCheckLogin());
            Assert.Equal(-5, first.iCloudSecurityLogin(twoFactor.Code));
        }

        [Fact]
        public void SignIn_FromTheSavedCookie()
        {
            string cookie = SignIn().cookie;

            var client = new iCloudClient();
            Assert.Equal(0, client.CookieCloudLogin(cookie));
            Assert.Equal(appleId, client.LoginTwoResponse.dsInfoModel.appleId);
            Assert.Equal("https://p28-docws.icloud.com:443", client.webservicesdocwsurl);
            Assert.Equal(421, new iCloudClient().CookieCloudLogin(Base64Helper.Base64Decode("X-APPLE-WEBAUTH-TOKEN=expired")));
        }

        [Fact]
        public void ListAFolder_FromTheRootDetails()
        {
            ICloudStandIn.Item docs = Apple.Add(account.Root, "Docs");
            Apple.Add(docs, "Old");
            Apple.Add(docs, "report.txt", new byte[] { 1, 2, 3 });
            var client = new iCloudClient();
            Assert.Equal(0, client.CookieCloudLogin(SignIn().cookie)); // the drive view's client, signed in from the saved cookie
            int errorCode = 0;

            iCloudDriveContent root = SerializerHelper.DeserializeObject<iCloudDriveContent>(client.GetiCloudDriveContent("/retrieveItemDetails", "", true, ref errorCode));
            IMBiCloudDriveFolderEntity rootFolder = client.GetDriveChild(root.Items[0].Drivewsid, ref errorCode);
            IMBiCloudDriveFolderEntity folder = client.GetDriveChild(rootFolder.FileItemsList.Single().Drivewsid, ref errorCode);

            Assert.Equal("Docs|folder", string.Join(";", rootFolder.FileItemsList.Select(i => i.Name + "|" + i.Type)));
            Assert.Equal("Old|folder||0;report|file|txt|3", string.Join(";", folder.FileItemsList.Select(i => i.Name + "|" + i.Type + "|" + i.Extension + "|" + i.Size)));
            Assert.Equal(0, errorCode);
        }

        [Fact]
        public void CreateAFolder()
        {
            ICloudStandIn.Item docs = Apple.Add(account.Root, "Docs");

            var result = SignIn().iCloudDriverOperationManager(new iCloudOperationInfo { operateType = iCloudOperatType.CreateFolder, operatename = "New", drivewsid = docs.Drivewsid }) as iCloudCreatFolderGetData;

            Assert.Equal(Apple.Find(account.Root, "Docs/New").Drivewsid, result.folders.Single().drivewsid);
        }

        [Fact]
        public void UploadAFile()
        {
            ICloudStandIn.Item docs = Apple.Add(account.Root, "Docs");
            string local = Path.Combine(LocalFolder("icloud"), "up.txt");
            byte[] bytes = Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(local, bytes);
            iCloudClient client = SignIn();

            // iCloudUploadFile's steps; its upload step goes through the entity (WPF), here UploadFilesToDrive as its sync upload calls it
            var prepare = client.iCloudDriverOperationManager(new iCloudOperationInfo { operateType = iCloudOperatType.UploadPrepare, operatename = "up.txt", operatefilesize = bytes.Length }) as DriveUploadPrepareModel;
            DriveUploadCompleteModel upload = iCloudUploadManager.UploadFilesToDrive(prepare.Url, local, client.CookieContainerData, "", "");
            var update = client.iCloudDriverOperationManager(new iCloudOperationInfo { operateType = iCloudOperatType.UploadUpdate, uploadresult = upload, documentid = prepare.Docid, parentid = docs.Docwsid, operatename = "up.txt" }) as DriveUploadFileResults;

            Assert.Equal(bytes, Apple.Find(account.Root, "Docs/up.txt").Bytes);
            Assert.Equal(bytes.Length, update.ResultsInfo[0].document.Size);
        }

        [Fact]
        public void UploadAFolder_MakesItsSubFoldersForItsFiles()
        {
            ICloudStandIn.Item docs = Apple.Add(account.Root, "Docs");
            string local = Directory.CreateDirectory(Path.Combine(LocalFolder("icloud"), "Up", "Sub", "Deep")).FullName;
            File.WriteAllBytes(Path.Combine(local, "x.txt"), new byte[7]);
            iCloudClient client = SignIn();

            // UploadFolderToiCloudDrive: the folder, then the walk that makes its sub-folders
            var folder = client.iCloudDriverOperationManager(new iCloudOperationInfo { operateType = iCloudOperatType.CreateFolder, operatename = "Up", drivewsid = docs.Drivewsid }) as iCloudCreatFolderGetData;
            DirectoryTempModel up = DirectoryUploadModel.GetDirectory(client, Path.GetDirectoryName(Path.GetDirectoryName(local)), folder.folders[0].drivewsid, folder.folders[0].docwsid);

            Assert.Equal(Apple.Find(account.Root, "Docs/Up/Sub/Deep").Docwsid, up.childFile[0].childFile[0].childFile[0].parentDocwsId);
            Assert.Equal(7, DirectoryUploadModel.currentDirecSize);
        }

        [Fact]
        public void DownloadAFile()
        {
            byte[] bytes = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            ICloudStandIn.Item file = Apple.Add(Apple.Add(account.Root, "Docs"), "report.txt", bytes);
            iCloudClient client = SignIn();

            // as the sync walk names the file and its link, and CloudLocalSyncManager downloads it
            var info = new FileInformation { FileName = "report", data_file_extension = "txt", FilePath = LocalFolder("icloud"), path = client.DownloadiCloudDrive(file.Docwsid, "com.apple.CloudDocs") };
            Assert.True(new iCloudDownloadFile().DownloadSyncFileToPC(info, client.CookieContainerData));

            Assert.Equal(bytes, File.ReadAllBytes(info.FilePath));
        }
    }
}
