using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
    /// The Facebook, Google Photos and Instagram jobs through CloudManager as the program's screens and transfer managers
    /// call it, against one stand-in of each for the run; each test signs up an account with a drive of its own
    /// </summary>
    [Collection(AccountFixture.Name)]
    public class PhotoCloudsTests
    {
        private static readonly Lazy<FacebookStandIn> facebook = Started<FacebookStandIn>();
        private static readonly Lazy<GooglePhotoStandIn> photos = Started<GooglePhotoStandIn>();
        private static readonly Lazy<InstagramStandIn> instagram = Started<InstagramStandIn>();
        private readonly AccountFixture program;
        private readonly string local;

        public PhotoCloudsTests(AccountFixture program)
        {
            this.program = program;
            program.Redirect("graph.facebook.com", facebook.Value.Url);
            program.Redirect("picasaweb.google.com", photos.Value.Url);
            program.Redirect("api.instagram.com", instagram.Value.Url);
            local = LocalFolder("photos");
        }

        /// <summary>
        /// SignUp gives the account's key in Server. The test works with that account's first
        /// drive.
        /// </summary>
        private Drive Sign(string service) => program.Server[program.SignUp(service)].Drives[0];

        /// <summary>
        /// Start(download) of a file as ExportCloudDataManager makes it from a listed item; returns what Start returned, the
        /// last progress, the files CloudFinish reported ("name:status") and the errors CloudException reported
        /// </summary>
        private static string Download(string[] x)
        {
            // x holds the cloud id, file id, file name, parent id, size and local folder, plus an
            // optional download link at index 6.
            double progress = 0;
            var reported = new List<string>();
            Action<ProgressEventhandler> onProgress = p => progress = p.Progress;
            // A CloudFinish without a FileItem is recorded as "finished", so a missing item still
            // shows up in the result.
            Action<FinishEventhandler> onFinish = f => reported.Add(f.FileItem == null ? "finished" : f.FileItem.FileName + ":" + f.FileItem.LoadStatus);
            Action<ExceptionEventHandler> onException = e => reported.Add(e.ResponseCode);
            CloudManager.CloudProgress += onProgress;
            CloudManager.CloudFinish += onFinish;
            CloudManager.CloudException += onException;
            var file = new FileInformation { FileId = x[1], FileName = x[2], ParentId = x[3], FileSize = long.Parse(x[4]), file_url = x.Length > 6 ? x[6] : null };
            // The results are read as soon as Start returns, so this relies on Start raising all
            // its events before it returns.
            bool result = CloudManager.Start(x[0], file, x[5], OperaType.download, Guid.NewGuid().ToString());
            // CloudManager's events are static, so the handlers are removed here. Otherwise later
            // tests would add to this list.
            CloudManager.CloudProgress -= onProgress;
            CloudManager.CloudFinish -= onFinish;
            CloudManager.CloudException -= onException;
            return Line(result, Math.Round(progress), string.Join(",", reported));
        }

        /// <summary>
        /// GetUserInfo as the drive list loads it, then a folder's listing: the DriverInfo, and what CloudException and the
        /// search callback reported
        /// </summary>
        private static string Info(string cloud)
        {
            var reported = new List<string>();
            Action<ExceptionEventHandler> onException = e => reported.Add(e.CloudId + " " + e.ResponseCode);
            Action<SearchEventHandler> onSearch = e => reported.Add("error " + e.IsError);
            CloudManager.CloudException += onException;
            CloudManager.SearchCallback += onSearch;
            CloudManager.GetUserInfo(cloud);
            // "root" with a limit of 10 lists the top folder. Its callback shows whether the same
            // token still works for a listing.
            CloudManager.Search(new SearchCloudDrive { CloudId = cloud, SearchText = "root", Limit = 10 });
            CloudManager.SearchCallback -= onSearch;
            CloudManager.CloudException -= onException;
            var info = CloudManager.GetCloud(cloud).DriverInfo;
            return Line(info?.userDisplayName, info?.id, string.Join(",", reported));
        }

        [Fact]
        public void Facebook_AlbumsAndPhotosPagedThrough_KeywordSearchOverNamesAndCaptions_SearchInfo()
        {
            Drive drive = Sign("facebook");
            var user = facebook.Value.AddUser(drive.Token, "Ann Lee");
            var trip = facebook.Value.AddAlbum(user, "Trip");
            var p = new[] { "beach", "hotel", "Trip home" }.Select(c => facebook.Value.AddPhoto(trip, c, Data(10))).ToArray();
            facebook.Value.AddPhoto(facebook.Value.AddAlbum(user, "Family"), "dinner", Data(1));
            facebook.Value.AddAlbum(user, "Cover Photos");
            // In the expected strings, '|' separates pages. A Videos folder is listed first even
            // though the user has no videos.
            Assert.Equal("Videos/,Trip/,Family/|Cover Photos/", program.Run(new[] { drive.Id, "root" }, Pages));
            Assert.Equal(p[0].Id + ".jpg," + p[1].Id + ".jpg|" + p[2].Id + ".jpg", program.Run(new[] { drive.Id, trip.Id }, Pages));
            // The keyword "TRIP" matches the album name "Trip" and the caption "Trip home"
            // regardless of case, but not "beach" or "hotel".
            Assert.Equal("Trip/," + p[2].Id + ".jpg", program.Run(new[] { drive.Id, "TRIP", "keyword" }, Pages));
            Assert.Equal(Line(p[1].Id + ".jpg", facebook.Value.Url + "media/" + p[1].Id), program.Run(new[] { drive.Id, p[1].Id }, x =>
            {
                var file = CloudManager.SearchInfo(x[0], x[1]);
                return Line(file.FileName, file.file_url);
            }));
        }

        [Fact]
        public void Facebook_DownloadAPhotoAndAVideo_WithProgressAndCloudFinish()
        {
            Drive drive = Sign("facebook");
            var user = facebook.Value.AddUser(drive.Token, "Ann Lee");
            var trip = facebook.Value.AddAlbum(user, "Trip");
            var photo = facebook.Value.AddPhoto(trip, "beach", Data(3000));
            var video = facebook.Value.AddVideo(user, Data(5000));
            // The photo's parent is its album. The video below uses "facebook_videos" as its
            // parent, and both pass size 0.
            Assert.Equal(Line(true, 100, photo.Id + ".jpg:True"), program.Run(new[] { drive.Id, photo.Id, photo.Id + ".jpg", trip.Id, "0", local }, Download));
            Assert.Equal(Line(true, 100, video.Id + ".mp4:True"), program.Run(new[] { drive.Id, video.Id, video.Id + ".mp4", "facebook_videos", "0", local }, Download));
            Assert.Equal(photo.Bytes, File.ReadAllBytes(Path.Combine(local, photo.Id + ".jpg")));
            Assert.Equal(video.Bytes, File.ReadAllBytes(Path.Combine(local, video.Id + ".mp4")));
        }

        [Fact]
        public void Facebook_UserInfo_ThenAnExpiredToken_ReportedThroughCloudExceptionAndTheSearchError()
        {
            Drive drive = Sign("facebook");
            var user = facebook.Value.AddUser(drive.Token, "Ann Lee");
            Assert.Equal(Line("Ann Lee", user.Id, "error False"), program.Run(drive.Id, Info));
            user.Expired = true;
            // The expired token gives two Unauthorized reports and a failed search. DriverInfo
            // still holds what the first load read.
            Assert.Equal(Line("Ann Lee", user.Id, drive.Id + " Unauthorized," + drive.Id + " Unauthorized,error True"), program.Run(drive.Id, Info));
        }

        [Fact]
        public void GooglePhotos_AlbumsPagedThrough_KeywordSearch_SearchInfoInItsAlbum_Thumbnails()
        {
            Drive drive = Sign("googlephoto");
            var user = photos.Value.AddUser(drive.Token, "ann");
            var trip = photos.Value.AddAlbum(user, "Trip");
            foreach (string title in new[] { "beach.jpg", "Sunset at the beach.jpg", "hotel.jpg" })
            {
                photos.Value.AddPhoto(trip, title, Data(10));
            }
            var home = photos.Value.AddAlbum(user, "Home");
            var cat = photos.Value.AddPhoto(home, "beach cat.jpg", Data(300));
            photos.Value.AddAlbum(user, "Empty");
            Assert.Equal("Trip/,Home/|Empty/", program.Run(new[] { drive.Id, "root" }, Pages));
            Assert.Equal("beach.jpg,Sunset at the beach.jpg|hotel.jpg", program.Run(new[] { drive.Id, trip.Id }, Pages));
            // "Beach" matches three titles in two albums regardless of case. "hotel.jpg" and the
            // empty album are left out.
            Assert.Equal("beach.jpg,Sunset at the beach.jpg|beach cat.jpg", program.Run(new[] { drive.Id, "Beach", "keyword" }, Pages));
            Assert.Equal(Line("beach cat.jpg", 300, home.Id, "image/jpeg"), program.Run(new[] { drive.Id, cat.Id, home.Id }, x =>
            {
                var file = CloudManager.SearchInfo(x[0], x[1], x[2]);
                return Line(file.FileName, file.FileSize, file.data_album_id, file.MimeType);
            }));
            // Requests already made are skipped, so only the thumbnail fetch is checked. Medium
            // asks for the s144 size.
            int seen = photos.Value.Requests.Count;
            Assert.Equal(cat.Bytes, program.Run(new[] { drive.Id, cat.Id }, x => CloudManager.GetThumbnails(x[0], x[1], ".jpg", ThumbnailSize.Medium)));
            Assert.Equal(new[] { "/media/" + cat.Id + "/s144" }, photos.Value.Requests.Skip(seen).Select(r => r.Path));
        }

        [Fact]
        public void GooglePhotos_DownloadAVideoInRanges_WithProgressAndCloudFinish()
        {
            Drive drive = Sign("googlephoto");
            var album = photos.Value.AddAlbum(photos.Value.AddUser(drive.Token, "ann"), "Trip");
            // 4 * 1024 * 1024 + 3 = 4194307 bytes, so the last byte index is 4194306.
            var video = photos.Value.AddPhoto(album, "clip.mp4", Data(4 * 1024 * 1024 + 3), "video/mpeg4");
            int seen = photos.Value.Requests.Count;
            Assert.Equal(Line(true, 100, "clip.mp4:True"), program.Run(new[] { drive.Id, video.Id, "clip.mp4", album.Id, video.Bytes.Length.ToString(), local }, Download));
            Assert.Equal(video.Bytes, File.ReadAllBytes(Path.Combine(local, "clip.mp4")));
            // The first request carries no Range. After it come 3276800 bytes (0-3276799), then
            // the remaining 917507 bytes (3276800-4194306).
            Assert.Equal(new[] { null, "bytes=0-3276799", "bytes=3276800-4194306" }, photos.Value.Requests.Skip(seen).Select(r => r.Headers["Range"]));
        }

        [Fact]
        public void GooglePhotos_UserInfo_ThenAnExpiredToken_ReportedThroughCloudExceptionAndTheSearchError()
        {
            Drive drive = Sign("googlephoto");
            var user = photos.Value.AddUser(drive.Token, "ann");
            Assert.Equal(Line("ann", user.Id, "error False"), program.Run(drive.Id, Info));
            user.Expired = true;
            Assert.Equal(Line("ann", user.Id, drive.Id + " Unauthorized," + drive.Id + " Unauthorized,error True"), program.Run(drive.Id, Info));
        }

        [Fact]
        public void Instagram_UserInfo_MediaPagedThroughNewestFirst_KeywordSearchOverCaptions()
        {
            Drive drive = Sign("instagram");
            var user = instagram.Value.AddUser(drive.Token, "ann.lee");
            string[] m = new[] { instagram.Value.AddMedia(user, Data(10), "Beach day"), instagram.Value.AddMedia(user, Data(10), "hotel", true), instagram.Value.AddMedia(user, Data(10)) }
                .Select(link => link.Substring(link.LastIndexOf('/') + 1)).ToArray();
            // An Instagram account gives an empty id.
            Assert.Equal(Line("ann.lee", "", "error False"), program.Run(drive.Id, Info));
            // The newest media comes first: m[2] and m[1] on the first page, m[0] on the next.
            Assert.Equal(m[2] + ".jpg," + m[1] + ".mp4|" + m[0] + ".jpg", program.Run(new[] { drive.Id, "root" }, Pages));
            // The keyword search gives an empty first page. Only the "Beach day" caption matches.
            Assert.Equal("|" + m[0] + ".jpg", program.Run(new[] { drive.Id, "BEACH", "keyword" }, Pages));
        }

        [Fact]
        public void Instagram_DownloadByItsLink_WithoutALinkTheFailureIsReported()
        {
            Drive drive = Sign("instagram");
            var user = instagram.Value.AddUser(drive.Token, "ann.lee");
            string link = instagram.Value.AddMedia(user, Data(1500 * 1024));
            string id = link.Substring(link.LastIndexOf('/') + 1);
            // 1500 * 1024 = 1536000 bytes, which is the size passed. The finish event carries no
            // FileItem here.
            Assert.Equal(Line(true, 100, "finished"), program.Run(new[] { drive.Id, id, id + ".jpg", "", "1536000", local, link }, Download));
            Assert.Equal(Data(1500 * 1024), File.ReadAllBytes(Path.Combine(local, id + ".jpg")));
            // Without a link, Start returns false with no progress. "download" is reported before
            // the finish.
            Assert.Equal(Line(false, 0, "download,finished"), program.Run(new[] { drive.Id, id, "other.jpg", "", "1536000", local }, Download));
        }
    }
}
