using CloudObject;
using CloudObject.EventHandler;
using CloudObject.Model;
using Clouder;
using Facebookdll.FacebookModel;
using Facebookdll.FacebookOperation;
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

namespace Facebookdll
{
    /// <summary>
    /// Facebook 网盘实现类：相簿、照片、视频的浏览与下载
    /// </summary>
    public class FacebookManager : Cloudbase
    {
        /// <summary>
        /// Ids of downloads that hold one of the MAXTASK slots, mapped to the token source that
        /// cancels them.
        /// </summary>
        public Dictionary<string, CancellationTokenSource> DownloadTask = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Downloads created but not yet started, waiting for a free slot; StartTask moves entries
        /// from here into DownloadTask.
        /// </summary>
        public Dictionary<string, TaskModel> WaitDownloadTask = new Dictionary<string, TaskModel>();
        /// <summary>
        /// At most 10 downloads run at once; further Start calls stay queued until a finish or
        /// cancel frees a slot.
        /// </summary>
        private int MAXTASK = 10;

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
        /// 得到用户信息
        /// </summary>
        public override void GetUserInfo()
        {
            HttpResponse response = new FacebookUserInfo().GetUserInfo<string>(Cloud.CloudToken);
            if (response == null)
            {
                return;
            }
            if (response.ResponseCode == "OK")
            {
                FacebookAccountInfo account = SerializerHelper.DeserializeObject<FacebookAccountInfo>(response.ResponseBody);
                DriverInfo = new DriverInformation { userDisplayName = account.name, id = account.id };
                return;
            }
            OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
        }

        /// <summary>
        /// 按页列出文件夹（root 为相簿，facebook_videos 为视频，其它为相簿 ID）
        /// </summary>
        /// <param name="searchModel"></param>
        public override void Search(SearchCloudDrive searchModel)
        {
            // SearchText carries the folder to list: "root" for the album list, "facebook_videos"
            // for uploaded videos, otherwise an album id. Empty means there is nothing to list, so
            // an error result ends paging.
            if (string.IsNullOrEmpty(searchModel.SearchText))
            {
                searchModel.IsNextPage = false;
                OnSearchCallBack(new SearchEventHandler(CloudId, false, null, searchModel.SearchFolder, false) { IsError = true });
                return;
            }
            // Once a previous page had no next link, further calls answer with an empty, non-error
            // result and make no request.
            if (!searchModel.IsNextPage)
            {
                OnSearchCallBack(new SearchEventHandler(CloudId, false, null, searchModel.SearchFolder, false));
                return;
            }
            // No saved next link means this is the first page; later pages pass the paging URL
            // returned by the previous response.
            bool firstPage = string.IsNullOrEmpty(searchModel.NextLink);
            HttpResponse response = new FacebookSearchFiles().SearchFile<string>(Cloud.CloudToken, searchModel.SearchText, searchModel.Limit, firstPage ? null : searchModel.NextLink);
            if (response != null && response.ResponseCode == "OK")
            {
                SearchRoot root = SerializerHelper.DeserializeObject<SearchRoot>(response.ResponseBody);
                searchModel.NextLink = root.paging?.next;
                // Paging continues only while the response carried a next link.
                searchModel.IsNextPage = !string.IsNullOrEmpty(searchModel.NextLink);
                List<FileInformation> list = ToFileList(root, searchModel.SearchText);
                // The Videos folder is added only on the first root page, so it appears once
                // across all pages.
                if (firstPage && searchModel.SearchText == "root")
                {
                    list.Insert(0, new FileInformation { FileId = "facebook_videos", FileName = "Videos", IsFolder = true, ParentId = "root" });
                }
                OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, list, searchModel.SearchFolder, false));
                return;
            }
            // A null response raises no exception event but still ends with an error result, so
            // the caller stops waiting.
            if (response != null)
            {
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            }
            OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder, false) { IsError = true });
        }

        /// <summary>
        /// 查找文件夹下的文件
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public override List<FileInformation> SearchforTraverse(string folderId)
        {
            HttpResponse response = new FacebookSearchFiles().SearchFileTraverse<string>(Cloud.CloudToken, folderId);
            if (response == null)
            {
                return null;
            }
            if (response.ResponseCode == "OK")
            {
                return ToFileList(SerializerHelper.DeserializeObject<SearchRoot>(response.ResponseBody), folderId);
            }
            OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            return null;
        }

        /// <summary>
        /// 关键字搜索：名字含关键字的相簿，及说明含关键字的照片
        /// </summary>
        /// <param name="searchModel"></param>
        public override void SearchText(SearchCloudDrive searchModel)
        {
            List<FileInformation> list = new List<FileInformation>();
            // One request for the album list and one per album; a null album list yields an empty
            // result rather than an error.
            foreach (FileInformation album in SearchforTraverse("root") ?? new List<FileInformation>())
            {
                if (album.FileName?.IndexOf(searchModel.SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    list.Add(album);
                }
                // Album contents are checked even when the album name already matched, so both the
                // album and its matching photos can appear. A failed album request is skipped
                // without an exception event.
                HttpResponse response = new FacebookSearchFiles().SearchFileTraverse<string>(Cloud.CloudToken, album.FileId);
                if (response?.ResponseCode == "OK")
                {
                    list.AddRange(SerializerHelper.DeserializeObject<SearchRoot>(response.ResponseBody).data?.Where(p => p.name?.IndexOf(searchModel.SearchText, StringComparison.OrdinalIgnoreCase) >= 0).Select(p => ToFile(p, album.FileId)) ?? new List<FileInformation>());
                }
            }
            // All results come back in a single callback, so paging is always marked finished.
            searchModel.IsNextPage = false;
            OnSearchCallBack(new SearchEventHandler(CloudId, false, list, searchModel.SearchFolder, true));
        }

        /// <summary>
        /// 根据照片 ID 获取文件信息
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public override FileInformation SearchInfo(string fileId)
        {
            HttpResponse response = new FacebookSearchFiles().SearchFileInfo<string>(Cloud.CloudToken, fileId);
            if (response == null)
            {
                return null;
            }
            if (response.ResponseCode == "OK")
            {
                // A single photo lookup does not give the parent, so ParentId stays null.
                return ToFile(SerializerHelper.DeserializeObject<DataItem>(response.ResponseBody), null);
            }
            OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            return null;
        }

        /// <summary>
        /// 相簿列表转为文件夹，照片和视频转为文件
        /// </summary>
        private List<FileInformation> ToFileList(SearchRoot root, string folderId)
        {
            List<FileInformation> list = new List<FileInformation>();
            foreach (DataItem item in root.data ?? new List<DataItem>())
            {
                // Under "root" every item is an album and becomes a folder; anywhere else items
                // are photos or videos.
                if (folderId == "root")
                {
                    list.Add(new FileInformation
                    {
                        FileId = item.id,
                        FileName = item.name,
                        IsFolder = true,
                        ParentId = "root",
                        count = item.count,
                        type = item.type,
                        cover_photo_id = item.cover_photo?.id,
                        CreatedDateTime = item.created_time,
                        LastModifiedDateTime = item.updated_time
                    });
                }
                else
                {
                    list.Add(ToFile(item, folderId));
                }
            }
            return list;
        }

        private FileInformation ToFile(DataItem item, string parentId)
        {
            // Only videos carry a direct source; items without one are treated as JPEG photos
            // whatever their real format.
            bool isVideo = !string.IsNullOrEmpty(item.source);
            // Images sorted by ascending width: the smallest becomes the thumbnail, the largest
            // the download URL and large thumbnail. Widths 130, 480 and 960 give a 130 thumbnail
            // and a 960 file.
            List<ImagesItem> images = (item.images ?? new List<ImagesItem>()).OrderBy(i => i.width).ToList();
            return new FileInformation
            {
                FileId = item.id,
                FileName = item.id + (isVideo ? ".mp4" : ".jpg"),
                IsFolder = false,
                ParentId = parentId,
                fileExtension = isVideo ? "mp4" : "jpg",
                MimeType = isVideo ? "video/mp4" : "image/jpeg",
                CreatedDateTime = item.created_time,
                LastModifiedDateTime = item.updated_time,
                file_url = isVideo ? item.source : images.LastOrDefault()?.source,
                thumbnailLink = images.FirstOrDefault()?.source,
                thumbnailLinkSmall = images.FirstOrDefault()?.source,
                thumbnailLinklarge = images.LastOrDefault()?.source
            };
        }

        /// <summary>
        /// 开始任务（只支持下载）
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="operaType"></param>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public override bool Start(FileInformation source, string target, OperaType operaType, string taskId)
        {
            // Only downloads are supported; uploads and other operations log and report false.
            if (source == null || operaType != OperaType.Download)
            {
                LogMessager.WriteInfo(string.Format("Facebook {0} not started", operaType.ToString()));
                return false;
            }
            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationToken ct = cts.Token;
            // Created cold: the outer task only produces the async download when StartTask starts
            // it, which is how the slot limit is enforced.
            Task<Task<bool>> downloadTask = new Task<Task<bool>>(async () => await DownloadFile(source, target, taskId, ct), ct);
            lock (this)
            {
                // A task id already waiting is rejected, so one id never holds two queue entries.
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
            // Blocks the calling thread until the download has been started from the queue and has
            // finished; a queued download waits for another to free a slot.
            return downloadTask.Result.Result;
        }

        /// <summary>
        /// 下载照片或视频到目标文件夹
        /// </summary>
        private async Task<bool> DownloadFile(FileInformation source, string targetPath, string taskId, CancellationToken ct)
        {
            string errorCode = "";
            string errorMsg = "";
            bool result = false;
            try
            {
                // URL order: the one already on the item, else re-list the uploaded videos and
                // match by id, else look the photo up by id.
                string url = !string.IsNullOrEmpty(source.file_url) ? source.file_url : source.ParentId == "facebook_videos" ? SearchforTraverse(source.ParentId)?.Find(f => f.FileId == source.FileId)?.file_url : SearchInfo(source.FileId)?.file_url;
                Directory.CreateDirectory(targetPath);
                LoadEntity loadEntity = new LoadEntity
                {
                    Url = url,
                    FileSize = source.FileSize,
                    ChunkSize = 3276800,
                    TaskId = taskId,
                    CancelToken = ct
                };
                result = await new DownloadUtil().DownloadFile(loadEntity, targetPath, source.FileName, null, Facebookload_ProgressEvent, (x, y) =>
                {
                    errorCode = x.ResponseCode;
                    errorMsg = x.ResponseBody;
                    // Any HTTP error stops the download; the last code and body are kept for the
                    // finish report.
                    y.Proceed = false;
                });
            }
            catch (Exception ex)
            {
                // Exceptions are caught so the finish event still fires and the slot is always
                // released.
                LogMessager.WriteInfo("facebook download file error :" + ex.Message);
                errorCode = "exception";
                errorMsg = ex.Message;
            }
            source.LoadStatus = result;
            if (result)
            {
                // FilePath uses the name after FileNameTool.GetValidFileName, not the raw
                // FileName.
                source.FilePath = Path.Combine(targetPath, FileNameTool.GetValidFileName(source.FileName));
            }
            else
            {
                source.ErrorCode = errorCode;
                source.ErrorBody = errorMsg;
            }
            Facebookload_FinishedEvent(taskId, source);
            return result;
        }

        /// <summary>
        /// 下载任务管理
        /// </summary>
        private void StartTask()
        {
            lock (this)
            {
                if (DownloadTask.Count < MAXTASK && WaitDownloadTask.Count > 0)
                {
                    try
                    {
                        // Starts at most one task per call; each finish or cancel calls this
                        // again, so the queue drains one entry per freed slot. Dictionary.First is
                        // not guaranteed to give the oldest entry.
                        KeyValuePair<string, TaskModel> task = WaitDownloadTask.First();
                        WaitDownloadTask.Remove(task.Key);
                        task.Value.task.Start();
                        if (!DownloadTask.ContainsKey(task.Key))
                        {
                            DownloadTask.Add(task.Key, task.Value.cancellationTokenSource);
                        }
                    }
                    catch (Exception e)
                    {
                        LogMessager.WriteInfo("facebook download start task exception : " + e.StackTrace);
                    }
                }
            }
        }

        private void Facebookload_FinishedEvent(string taskid, FileInformation fileItem)
        {
            lock (this)
            {
                // The slot is released before StartTask so the next queued download can take it.
                DownloadTask.Remove(taskid);
            }
            StartTask();
            OnFinish(new FinishEventhandler(CloudId, taskid, fileItem, null, false));
        }

        private void Facebookload_ProgressEvent(double progress, long total, double speed, string taskId)
        {
            OnProgress(new ProgressEventhandler(CloudId, taskId, progress, total, speed));
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="operaType"></param>
        /// <returns></returns>
        public override bool Cancel(string taskid, OperaType operaType)
        {
            lock (this)
            {
                if (WaitDownloadTask.ContainsKey(taskid))
                {
                    // Cancelling the token given to the Task constructor keeps a queued download
                    // from ever running.
                    WaitDownloadTask[taskid]?.cancellationTokenSource?.Cancel();
                }
                WaitDownloadTask.Remove(taskid);
                if (DownloadTask.ContainsKey(taskid))
                {
                    DownloadTask[taskid]?.Cancel();
                    DownloadTask.Remove(taskid);
                }
            }
            // Raised for every cancel, with no file, even for an unknown id. A download that was
            // already running still ends through Facebookload_FinishedEvent, so a second finish
            // for the same id can follow.
            OnFinish(new FinishEventhandler(CloudId, taskid, null, null, false));
            StartTask();
            return true;
        }

        /// <summary>
        /// 暂停
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="operaType"></param>
        /// <returns></returns>
        public override bool Pause(string taskid, OperaType operaType)
        {
            // No resume state is kept; pausing drops the task the same way as cancelling.
            return Cancel(taskid, operaType);
        }
    }
}
