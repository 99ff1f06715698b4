using CloudObject;
using CloudObject.EventHandler;
using CloudObject.Model;
using Clouder;
using GooglePhotodll.GooglePhotoModel;
using HttpLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ToolHelper.FileNameTools;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace GooglePhotodll
{
    /// <summary>
    /// GooglePhoto 実装クラス：アルバムと写真の一覧、サムネイル、ダウンロード
    /// </summary>
    public class GooglePhotoManager : Cloudbase
    {
        /// <summary>
        /// All album and photo feeds are built on this user feed, and every request asks for JSON
        /// with alt=json.
        /// </summary>
        private const string FEEDURL = "https://picasaweb.google.com/data/feed/api/user/default";

        /// <summary>
        /// Running downloads, keyed by task id, each holding its cancel source.
        /// </summary>
        public Dictionary<string, CancellationTokenSource> DownloadTask = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Downloads that are queued but not yet started, keyed by task id.
        /// </summary>
        public Dictionary<string, TaskModel> WaitDownloadTask = new Dictionary<string, TaskModel>();
        /// <summary>
        /// At most this many downloads run at once.
        /// </summary>
        private int MAXTASK = 10;

        /// <summary>
        /// 一覧で得たサムネイル（ID ごと）
        /// </summary>
        private Dictionary<string, List<MediathumbnailItem>> Thumbnails = new Dictionary<string, List<MediathumbnailItem>>();

        public override event Action<ExceptionEventHandler> Exception;
        public override event Action<ProgressEventhandler> Progress;
        public override event Action<FinishEventhandler> FinishEvent;
        public override event Action<SearchEventHandler> SearchCallback;
        public override event Action<FileInformation> DeletelistCallback;

        public override string CloudId { get; set; }
        public override CloudInfo Cloud { get; set; }
        public override DriverInformation DriverInfo { get; set; }

        private void OnProgress(ProgressEventhandler obj)
        {
            Progress?.Invoke(obj);
        }

        private void OnException(ExceptionEventHandler obj)
        {
            Exception?.Invoke(obj);
        }

        private void OnFinish(FinishEventhandler obj)
        {
            FinishEvent?.Invoke(obj);
        }

        private void OnSearchCallBack(SearchEventHandler obj)
        {
            SearchCallback?.Invoke(obj);
        }

        /// <summary>
        /// ユーザー情報
        /// </summary>
        public override void GetUserInfo()
        {
            // max-results=0 asks for no entries; only the feed header with the nickname and user
            // id is used.
            Feed feed = SearchFeed(FEEDURL + "?alt=json&kind=album&max-results=0");
            if (feed != null)
            {
                // DriverInfo is left unchanged when the feed cannot be read.
                DriverInfo = new DriverInformation { userDisplayName = feed.gphoto_nickname?.nickname, id = feed.gphoto_user?.user };
            }
        }

        /// <summary>
        /// ページごとの一覧（root はアルバム、その他はアルバムIDの写真）
        /// </summary>
        /// <param name="searchModel"></param>
        public override void Search(SearchCloudDrive searchModel)
        {
            Search(searchModel, false);
        }

        /// <summary>
        /// キーワード検索（全アルバムの写真）
        /// </summary>
        /// <param name="searchModel"></param>
        public override void SearchText(SearchCloudDrive searchModel)
        {
            Search(searchModel, true);
        }

        /// <summary>
        /// searchModel holds the paging state. SearchText is the album id (or "root") when listing
        /// and the keyword when text is true. NextLink is the next 1-based start-index.
        /// </summary>
        private void Search(SearchCloudDrive searchModel, bool text)
        {
            // An empty SearchText is reported as an error and stops paging.
            if (string.IsNullOrEmpty(searchModel.SearchText))
            {
                searchModel.IsNextPage = false;
                OnSearchCallBack(new SearchEventHandler(CloudId, false, null, searchModel.SearchFolder, text) { IsError = true });
                return;
            }
            // Once paging is over, an empty result with no next page is reported.
            if (!searchModel.IsNextPage)
            {
                OnSearchCallBack(new SearchEventHandler(CloudId, false, null, searchModel.SearchFolder, text));
                return;
            }
            // The first page starts at index 1.
            string start = string.IsNullOrEmpty(searchModel.NextLink) ? "1" : searchModel.NextLink;
            Feed feed = SearchFeed(string.Format("{0}&start-index={1}&max-results={2}", text ? FEEDURL + "?alt=json&kind=photo&imgmax=d&q=" + Uri.EscapeDataString(searchModel.SearchText) : ListUrl(searchModel.SearchText), start, searchModel.Limit));
            if (feed == null)
            {
                OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder, text) { IsError = true });
                return;
            }
            int startIndex, itemsPerPage, totalResults;
            int.TryParse(feed.openSearch_startIndex?.startIndex, out startIndex);
            int.TryParse(feed.openSearch_itemsPerPage?.itemsPerPage, out itemsPerPage);
            int.TryParse(feed.openSearch_totalResults?.totalResults, out totalResults);
            // Example: startIndex 1, itemsPerPage 50 and totalResults 120 give NextLink 51 and
            // more pages. At start 101, 151 exceeds 120, so paging ends. Missing or unparseable
            // numbers become 0, which also ends paging.
            searchModel.NextLink = (startIndex + itemsPerPage).ToString();
            searchModel.IsNextPage = itemsPerPage > 0 && startIndex + itemsPerPage <= totalResults;
            // Keyword results pass a null folder id, so entries are read as photos whose parent
            // comes from their album id.
            OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, ToFileList(feed, text ? null : searchModel.SearchText), searchModel.SearchFolder, text));
        }

        /// <summary>
        /// フォルダ（アルバム）の中身
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public override List<FileInformation> SearchforTraverse(string folderId)
        {
            // Returns null on failure, so callers can tell it apart from an empty album.
            Feed feed = SearchFeed(ListUrl(folderId));
            return feed == null ? null : ToFileList(feed, folderId);
        }

        /// <summary>
        /// 写真の情報（アルバムIDが必要）
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="albumId"></param>
        /// <returns></returns>
        public override FileInformation SearchInfo(string fileId, string albumId)
        {
            // Photos are addressed under their album, so albumId is required.
            Feed feed = SearchFeed(string.Format("{0}/albumid/{1}/photoid/{2}?alt=json&imgmax=d", FEEDURL, albumId, fileId));
            if (feed == null)
            {
                return null;
            }
            FileInformation file = new FileInformation { FileId = fileId, FileName = feed.title?.name, ParentId = albumId, data_album_id = albumId };
            // SetMedia also stores this photo's thumbnails for GetThumbnails.
            SetMedia(file, feed.gphoto_size, feed.media_group);
            return file;
        }

        /// <summary>
        /// サムネイル（一覧の media_thumbnail から）
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="suffix"></param>
        /// <param name="thumbnailSize"></param>
        /// <returns></returns>
        public override byte[] GetThumbnails(string fileId, string suffix, ThumbnailSize thumbnailSize)
        {
            List<MediathumbnailItem> thumbs;
            lock (Thumbnails)
            {
                // Only ids seen in a listing or info call have thumbnails; other ids return null
                // and send no request.
                if (!Thumbnails.TryGetValue(fileId, out thumbs) || thumbs == null || thumbs.Count == 0)
                {
                    return null;
                }
            }
            // Small, Medium and other sizes pick entries 0, 1 and 2, clamped to the last entry.
            // Example: with two thumbnails, Large uses entry 1.
            int index = thumbnailSize == ThumbnailSize.Small ? 0 : thumbnailSize == ThumbnailSize.Medium ? 1 : 2;
            // No Authorization header is sent for thumbnail URLs.
            HttpReqNetClient http = new HttpReqNetClient(thumbs[Math.Min(index, thumbs.Count - 1)].url, "GET");
            http.TimeOutSet(10000);
            HttpResponse response = http.GetThumbnailResponse("");
            if (response == null)
            {
                return null;
            }
            if (response.ResponseCode == "OK")
            {
                return response.ResponseByte;
            }
            // A non-OK response raises Exception and returns null.
            OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            return null;
        }

        private string ListUrl(string folderId)
        {
            // "root" lists albums; any other id lists that album's photos.
            if (folderId == "root")
            {
                return FEEDURL + "?alt=json&kind=album";
            }
            return string.Format("{0}/albumid/{1}?alt=json&kind=photo&imgmax=d", FEEDURL, folderId);
        }

        /// <summary>
        /// Feed を取得する
        /// </summary>
        private Feed SearchFeed(string url)
        {
            // Every feed request needs Cloud.CloudToken; without it nothing is sent and null is
            // returned.
            if (string.IsNullOrEmpty(Cloud.CloudToken))
            {
                LogMessager.WriteInfo("GooglePhoto token is null.");
                return null;
            }
            HttpReqNetClient http = new HttpReqNetClient(url, "GET");
            http.TimeOutSet(10000);
            http.AddHead("Authorization", string.Format("Bearer {0}", Cloud.CloudToken));
            http.AddHead("GData-Version", "2");
            HttpResponse response = http.GetHttpResponse("");
            if (response == null)
            {
                return null;
            }
            if (response.ResponseCode == "OK")
            {
                return SerializerHelper.DeserializeObject<SearchRoot>(response.ResponseBody)?.feed;
            }
            // A non-OK response raises Exception; callers see only null.
            OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            return null;
        }

        private List<FileInformation> ToFileList(Feed feed, string folderId)
        {
            List<FileInformation> list = new List<FileInformation>();
            foreach (EntryItem entry in feed.entry ?? new List<EntryItem>())
            {
                // Entries under "root" are albums, shown as folders whose parent is root. Other
                // entries are photos whose album comes from the entry, or else from folderId.
                bool isAlbum = folderId == "root";
                FileInformation file = new FileInformation
                {
                    FileId = entry.gphoto_id?.id,
                    FileName = entry.title?.name,
                    IsFolder = isAlbum,
                    ParentId = isAlbum ? "root" : entry.gphoto_albumid?.parentid ?? folderId,
                    data_album_id = isAlbum ? null : entry.gphoto_albumid?.parentid ?? folderId,
                    CreatedDateTime = entry.published?.createTime,
                    LastModifiedDateTime = entry.updated?.updateTime
                };
                SetMedia(file, entry.gphoto_size, entry.media_group);
                list.Add(file);
            }
            return list;
        }

        /// <summary>
        /// サイズ、サムネイル、コンテンツURLを設定する
        /// </summary>
        private void SetMedia(FileInformation file, Gphotosize size, Mediagroup media)
        {
            long fileSize;
            // A missing or unparseable size becomes 0.
            long.TryParse(size?.size, out fileSize);
            file.FileSize = fileSize;
            if (media == null)
            {
                return;
            }
            List<MediathumbnailItem> thumbs = media.media_thumbnail ?? new List<MediathumbnailItem>();
            // The small and normal links take the first thumbnail; the large link takes the last.
            file.thumbnailLinkSmall = thumbs.FirstOrDefault()?.url;
            file.thumbnailLink = thumbs.FirstOrDefault()?.url;
            file.thumbnailLinklarge = thumbs.LastOrDefault()?.url;
            // The cache is keyed by file id and replaced on each listing. Entries without an id
            // are not cached.
            if (file.FileId != null)
            {
                lock (Thumbnails)
                {
                    Thumbnails[file.FileId] = thumbs;
                }
            }
            // A video item is preferred; otherwise the first content item is used. Without any
            // content, file_url stays unset and DownloadFile looks it up.
            MediacontentItem content = media.media_content?.FirstOrDefault(c => c.medium == "video") ?? media.media_content?.FirstOrDefault();
            if (content != null)
            {
                file.file_url = content.url;
                file.MimeType = content.type;
            }
        }

        /// <summary>
        /// タスク開始（ダウンロードのみ）
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="operaType"></param>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public override bool Start(FileInformation source, string target, OperaType operaType, string taskId)
        {
            // Only downloads are supported; any other operation type returns false.
            if (source == null || operaType != OperaType.Download)
            {
                LogMessager.WriteInfo(string.Format("GooglePhoto {0} not started", operaType.ToString()));
                return false;
            }
            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationToken ct = cts.Token;
            // The task is created unstarted so it can wait in the queue until StartTask starts it.
            Task<Task<bool>> downloadTask = new Task<Task<bool>>(async () => await DownloadFile(source, target, taskId, ct), ct);
            lock (this)
            {
                // A taskId that is already waiting is rejected with false.
                if (!WaitDownloadTask.ContainsKey(taskId))
                {
                    WaitDownloadTask.Add(taskId, new TaskModel { cancellationTokenSource = cts, task = downloadTask });
                }
                else
                {
                    return false;
                }
            }
            StartTask();
            // The outer task yields the async download task, and the result is read synchronously
            // from both.
            return downloadTask.Result.Result;
        }

        /// <summary>
        /// media_content をターゲットフォルダへダウンロードする
        /// </summary>
        private async Task<bool> DownloadFile(FileInformation source, string targetPath, string taskId, CancellationToken ct)
        {
            string errorCode = "";
            string errorMsg = "";
            bool result = false;
            try
            {
                // Without a stored content URL, the photo info is fetched. That needs the album
                // id: data_album_id first, with ParentId as the fallback.
                string url = string.IsNullOrEmpty(source.file_url) ? SearchInfo(source.FileId, source.data_album_id ?? source.ParentId)?.file_url : source.file_url;
                Directory.CreateDirectory(targetPath);
                // Chunks are 3,276,800 bytes, which is 3.125 MiB.
                LoadEntity loadEntity = new LoadEntity
                {
                    Url = url,
                    FileSize = source.FileSize,
                    ChunkSize = 3276800,
                    TaskId = taskId,
                    CancelToken = ct
                };
                // No auth headers are sent for the content URL. On an error response, its code and
                // body are kept and Proceed is set to false.
                result = await new DownloadUtil().DownloadFile(loadEntity, targetPath, source.FileName, null, GooglePhotoload_ProgressEvent, (x, y) =>
                {
                    errorCode = x.ResponseCode;
                    errorMsg = x.ResponseBody;
                    y.Proceed = false;
                });
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("GooglePhoto download file error :" + ex.Message);
                errorCode = "exception";
                errorMsg = ex.Message;
            }
            // The result is reported in every case, including exceptions; FilePath is set only on
            // success.
            source.LoadStatus = result;
            if (result)
            {
                source.FilePath = Path.Combine(targetPath, FileNameTool.GetValidFileName(source.FileName));
            }
            else
            {
                source.ErrorCode = errorCode;
                source.ErrorBody = errorMsg;
            }
            // Finishing frees the running slot and starts the next queued task.
            GooglePhotoload_FinishedEvent(taskId, source);
            return result;
        }

        /// <summary>
        /// ダウンロードタスク管理
        /// </summary>
        private void StartTask()
        {
            lock (this)
            {
                // Each call starts at most one queued task; it is called after each queue, finish
                // and cancel.
                if (DownloadTask.Count < MAXTASK && WaitDownloadTask.Count > 0)
                {
                    try
                    {
                        KeyValuePair<string, TaskModel> task = WaitDownloadTask.First();
                        // The entry leaves the queue before it starts, so a failed Start drops it
                        // and the exception is only logged.
                        WaitDownloadTask.Remove(task.Key);
                        task.Value.task.Start();
                        if (!DownloadTask.ContainsKey(task.Key))
                        {
                            DownloadTask.Add(task.Key, task.Value.cancellationTokenSource);
                        }
                    }
                    catch (Exception e)
                    {
                        LogMessager.WriteInfo("GooglePhoto download start task exception : " + e.StackTrace);
                    }
                }
            }
        }

        private void GooglePhotoload_FinishedEvent(string taskid, FileInformation fileItem)
        {
            lock (this)
            {
                // The slot is freed before StartTask so the next task can take it.
                DownloadTask.Remove(taskid);
            }
            StartTask();
            OnFinish(new FinishEventhandler(CloudId, taskid, fileItem, null, false));
        }

        private void GooglePhotoload_ProgressEvent(double progress, long total, double speed, string taskId)
        {
            OnProgress(new ProgressEventhandler(CloudId, taskId, progress, total, speed));
        }

        /// <summary>
        /// タスク取消
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="operaType"></param>
        /// <returns></returns>
        public override bool Cancel(string taskid, OperaType operaType)
        {
            lock (this)
            {
                // Cancel works on queued and running tasks alike: it cancels the token and removes
                // the entry. Unknown ids also return true and raise FinishEvent with a null file.
                if (WaitDownloadTask.ContainsKey(taskid))
                {
                    WaitDownloadTask[taskid].cancellationTokenSource?.Cancel();
                }
                WaitDownloadTask.Remove(taskid);
                if (DownloadTask.ContainsKey(taskid))
                {
                    DownloadTask[taskid]?.Cancel();
                    DownloadTask.Remove(taskid);
                }
            }
            OnFinish(new FinishEventhandler(CloudId, taskid, null, null, false));
            StartTask();
            return true;
        }

        /// <summary>
        /// 一時停止
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="operaType"></param>
        /// <returns></returns>
        public override bool Pause(string taskid, OperaType operaType)
        {
            // Pause is a cancel; no state is kept for resuming.
            return Cancel(taskid, operaType);
        }
    }
}
