/*
 * Connects a OneDrive account to the Cloudbase contract. Each operation creates a request helper,
 * passes it Cloud.CloudToken and compares the returned status name. On success it deserializes the
 * body and returns a result; on failure it raises the Exception event and returns a default such
 * as "", null or false. Search results and batch-delete results go back through events, not return
 * values. Uploads and downloads are wrapped as unstarted tasks, queued in wait dictionaries keyed
 * by task id, and moved by StartTask into running dictionaries up to MAXTASK per direction. A
 * transfer's finished event frees its slot and starts the next; all four dictionaries are guarded
 * by lock(this).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CloudObject;
using CloudObject.EventHandler;
using HttpLib;
using OneDrive.OneDriveOperation;
using OneDrive.OnedriveModel;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using Clouder;
using CloudObject.Model;

namespace OneDrive
{
    public sealed class OneDriveManager : Cloudbase
    {
        #region 字段
        /// <summary>
        /// Caps how many transfers run at once in each direction; StartTask only dequeues while the
        /// running dictionary holds fewer entries than this, so with 10 uploads running an 11th
        /// stays in WaitUploadTask until one finishes.
        /// </summary>
        private readonly Int32 MAXTASK = 10;

        /// <summary>
        /// Running uploads, keyed by task id, holding only the token source so Cancel, Pause and
        /// the finished handler can stop a transfer and free its slot; filled by StartTask and
        /// emptied by those three paths.
        /// </summary>
        public Dictionary<String, System.Threading.CancellationTokenSource> UploadTask = new Dictionary<string, System.Threading.CancellationTokenSource>();

        /// <summary>
        /// Uploads created but not yet started, holding the unstarted task and its token source;
        /// Start and UploadFolder add to it, StartTask moves one entry at a time into UploadTask,
        /// and CancelWaitingTask drops entries that never ran.
        /// </summary>
        public Dictionary<String, TaskModel> WaitUploadTask = new Dictionary<String, TaskModel>();

        /// <summary>
        /// Running downloads, keyed by task id; the download counterpart of UploadTask with the
        /// same fill and release paths.
        /// </summary>
        public Dictionary<String, System.Threading.CancellationTokenSource> DownloadTask = new Dictionary<string, System.Threading.CancellationTokenSource>();

        /// <summary>
        /// Downloads waiting for a free slot; the download counterpart of WaitUploadTask, filled by
        /// Start and DownLoadFolder.
        /// </summary>
        public Dictionary<String, TaskModel> WaitDownloadTask = new Dictionary<String, TaskModel>();
        #endregion

        #region 属性
        /// <summary>
        /// CloudId
        /// </summary>
        public override string CloudId { get; set; }

        /// <summary>
        /// OneDriver信息
        /// </summary>
        public override CloudInfo Cloud { get; set; }
        /// <summary>
        /// 界面显示网盘用户信息
        /// </summary>
        public override DriverInformation DriverInfo { get; set; }
        #endregion

        #region 网盘事件
        /// <summary>
        /// 异常Callback
        /// </summary>
        public override event Action<ExceptionEventHandler> Exception;
        /// <summary>
        /// 搜索文件（目录）Callback
        /// </summary>
        public override event Action<SearchEventHandler> SearchCallback;
        /// <summary>
        /// 传输进度Callback
        /// </summary>
        public override event Action<ProgressEventhandler> Progress;
        /// <summary>
        /// Finish Callback
        /// </summary>
        public override event Action<FinishEventhandler> FinishEvent;
        /// <summary>
        /// 删除Callback
        /// </summary>
        public override event Action<FileInformation> DeletelistCallback;
        #endregion

        #region 网盘触发事件
        //传输进度事件
        private void OnProgress(ProgressEventhandler obj)
        {
            // Each raise helper checks for subscribers first, so raising an event that nobody has
            // subscribed to is a no-op instead of a NullReferenceException.
            Progress?.Invoke(obj);
        }

        //异常事件
        private void OnException(ExceptionEventHandler obj)
        {
            if (Exception != null)
                Exception(obj);
        }

        //完成事件
        private void OnFinish(FinishEventhandler obj)
        {
            if (FinishEvent != null)
            {
                FinishEvent(obj);
            }
        }

        //搜索事件
        private void OnSearchCallBack(SearchEventHandler obj)
        {
            SearchCallback?.Invoke(obj);
        }

        //批量删除事件
        private void OnDeletelistCallback(FileInformation obj)
        {
            if (DeletelistCallback != null)
            {
                DeletelistCallback(obj);
            }
        }
        #endregion

        #region 云盘搜索（搜索目录）
        /// <summary>
        /// 云盘搜索（搜索目录）
        /// </summary>
        /// <param name="searchCloud">目录请求参数</param>
        public override void SearchText(SearchCloudDrive searchCloud)
        {
            // An empty query sends no request; it clears paging and reports an error result at
            // once, so the caller's search UI is still given an answer.
            if (String.IsNullOrEmpty(searchCloud.SearchText))
            {
                searchCloud.IsNextPage = false;
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true) { IsError = true });
                return;
            }
            var onedriveSearch = new OneDriveFileSearch();
            // NextLink carries the continuation address from the previous page; passing it back
            // asks the service for the following page of Limit items.
            var response = onedriveSearch.SearchText(Cloud.CloudToken, searchCloud.SearchText, searchCloud.Limit, searchCloud.NextLink);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    List<FileInformation> fileInfoList = null;
                    try
                    {
                        var searchData = SerializerHelper.DeserializeObject<OneDriveSearchCatalogData>(response.ResponseBody);
                        // The response's next link replaces the stored one, so the same
                        // searchCloud object can be passed back to fetch the next page. When no
                        // link comes back, IsNextPage is cleared; it is never set to true here, so
                        // its earlier value is kept while pages remain.
                        searchCloud.NextLink = searchData.datanextlink;
                        if (String.IsNullOrEmpty(searchCloud.NextLink))
                        {
                            searchCloud.IsNextPage = false;
                        }

                        // Runs each item through SearchDeserializeObject to map it to a
                        // FileInformation.
                        fileInfoList = SearchDeserializeObject(searchData);
                    }
                    catch (Exception e)
                    {

                        LogMessager.WriteInfo("Onedrive Search text Exception : " + e.StackTrace);
                    }
                    finally
                    {
                        // The finally block makes sure a callback is sent even when
                        // deserialization throws; in that case the list stays null, and no IsError
                        // flag is set.
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, fileInfoList, searchCloud.SearchFolder, true));
                    }

                }
                else
                {
                    // A non-OK status is reported twice: once as an exception event carrying the
                    // raw code and body, and once as an error search result, so both listeners
                    // learn of it.
                    OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                    OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true) { IsError = true });
                }
            }
            else
            {
                // A null response raises no exception event; only the error search result is sent.
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true) { IsError = true });
            }

        }
        #endregion

        #region 云盘搜索（搜索文件）
        /// <summary>
        /// 云盘搜索（搜索文件）
        /// </summary>
        /// <param name="searchModel">搜索文件请求参数</param>
        public override void Search(SearchCloudDrive searchModel)
        {
            var searchCloud = searchModel;
            // Same empty-query short cut as SearchText; the file search differs by leaving out the
            // trailing flag on SearchEventHandler.
            if (String.IsNullOrEmpty(searchCloud.SearchText))
            {
                searchCloud.IsNextPage = false;
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder) { IsError = true });
                return;
            }
            // Starts as an empty list rather than null, so a failed parse still reports an empty,
            // non-error result through the finally block below.
            var fileInfoList = new List<FileInformation>();
            var onedriveSearch = new OneDriveFileSearch();
            var response = onedriveSearch.SearchFile(Cloud.CloudToken, searchCloud.SearchText, searchCloud.Limit, searchCloud.NextLink);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    try
                    {
                        var searchData = SerializerHelper.DeserializeObject<OneDriveSearchCatalogData>(response.ResponseBody);
                        searchCloud.NextLink = searchData.datanextlink;
                        if (String.IsNullOrEmpty(searchCloud.NextLink))
                        {
                            searchCloud.IsNextPage = false;
                        }
                        fileInfoList = SearchDeserializeObject(searchData);
                    }
                    catch (Exception e)
                    {

                        LogMessager.WriteInfo("Onedrive Search file Exception : " + e.Message);
                    }
                    finally
                    {
                        // Fires whether or not parsing succeeded; after an exception fileInfoList
                        // may still be the empty list from above.
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, fileInfoList, searchCloud.SearchFolder));
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                    OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder) { IsError = true });
                }
            }
            else
            {
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder) { IsError = true });
            }
        }
        #endregion

        #region 云遍历搜索文件夹下子文件及文件夹
        /// <summary>
        /// 云遍历搜索文件夹下子文件及文件夹
        /// </summary>
        /// <param name="folderId">文件夹ID</param>
        /// <returns>文件集合</returns>
        public override List<FileInformation> SearchforTraverse(string folderId)
        {
            var onedriveSearch = new OneDriveFileSearch();
            // Lists the direct children of one folder in a single request; the response is not
            // paged here and NextLink is not followed.
            var response = onedriveSearch.SearchList(Cloud.CloudToken, folderId);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    try
                    {
                        var searchData = SerializerHelper.DeserializeObject<OneDriveSearchCatalogData>(response.ResponseBody);
                        // Returns the mapped list straight to the caller, unlike the event-based
                        // searches.
                        return SearchDeserializeObject(searchData);
                    }
                    catch (Exception e)
                    {

                        LogMessager.WriteInfo("Onedrive SearchforTraverse Exception : " + e.Message);
                        // Parse failures are logged and then rethrown, so callers walking a tree
                        // see the exception instead of a partial result.
                        throw;
                    }

                }
                // Reached only on a non-OK status, because the OK path either returns or throws.
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            }
            // Null for both a missing response and an error status; callers cannot tell these
            // apart from the return value alone.
            return null;
        }
        #endregion

        #region 搜索文件详情
        /// <summary>
        /// 搜索文件详情
        /// </summary>
        /// <param name="fileId">文件Id</param>
        /// <returns>FileInformation</returns>
        public override FileInformation SearchInfo(string fileId)
        {
            var onedriveSearch = new OneDriveFileSearch();
            // Fetches one item's metadata by id and maps only its id, parent id, modified time and
            // name.
            var response = onedriveSearch.SearchInfo(Cloud.CloudToken, fileId);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    try
                    {
                        var value = SerializerHelper.DeserializeObject<ValueItem>(response.ResponseBody);
                        // The parent id is read without a null check, so an item with no
                        // parentReference throws inside the try and the method returns null.
                        return value == null ? null : new FileInformation() { FileId = value.id, ParentId = value.parentReference.id, LastModifiedDateTime = value.lastModifiedDateTime ,FileName = value.name};
                    }
                    catch (Exception e)
                    {
                        // Parse exceptions are logged and swallowed, so this method returns null
                        // instead of throwing.
                        LogMessager.WriteInfo("Onedrive SearchInfo Exception : " + e.StackTrace);
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                }
            }
            // Null covers a null response, an error status and a parse failure alike.
            return null;
        }
        #endregion

        #region 解析搜索内容
        /// <summary>
        /// 解析搜索内容
        /// </summary>
        /// <param name="catalogData">搜索返回内容</param>
        /// <returns>FileInformation列表</returns>
        private List<FileInformation> SearchDeserializeObject(OneDriveSearchCatalogData catalogData)
        {
            var fileInfoLsit = new List<FileInformation>();
            // A null catalog or a null value list yields an empty list, never null.
            if (catalogData != null && catalogData.value != null)
            {
                foreach (var drive in catalogData.value)
                {
                    var fileInfo = new FileInformation();

                    fileInfo.FileName = drive.name;
                    fileInfo.FileId = drive.id;
                    // Items without parentReference get empty strings, not null, for ParentId and
                    // FilePath.
                    fileInfo.ParentId = drive.parentReference != null ? drive.parentReference.id : "";
                    fileInfo.FilePath = drive.parentReference != null ? drive.parentReference.path : "";
                    fileInfo.LastModifiedDateTime = drive.lastModifiedDateTime;
                    fileInfo.CreatedDateTime = drive.createdDateTime;
                    fileInfo.FileSize = drive.size;

                    // Folder and file facets decide the kind: a folder facet sets IsFolder,
                    // MimeType and ChildCount.
                    if (drive.folder != null)
                    {
                        fileInfo.IsFolder = true;
                        fileInfo.MimeType = drive.folder.mimeType;
                        fileInfo.ChildCount = drive.folder.childCount;
                    }
                    else if (drive.file != null)
                    {
                        // A file facet gives only the MIME type. An item with neither facet keeps
                        // FileInformation's default IsFolder and no MIME type, but is still added
                        // to the list.
                        fileInfo.IsFolder = false;
                        fileInfo.MimeType = drive.file.mimeType;

                    }
                    fileInfoLsit.Add(fileInfo);

                }
            }
            return fileInfoLsit;
        }
        #endregion

        #region 获取缩略图
        /// <summary>
        /// 获取缩略图
        /// </summary>
        /// <param name="fileId">文件Id</param>
        /// <param name="Suffix">后缀</param>
        /// <param name="thumbnailSize">缩略图大小</param>
        /// <returns>bytes</returns>
        public override byte[] GetThumbnails(string fileId, string Suffix, ThumbnailSize thumbnailSize)
        {
            // Maps the requested size to a name, which picks the response model, and to a square
            // width and height taken from ThumbnaiSizeWH and passed to the request.
            string size = "";
            int width = 0;
            int height = 0;
            switch (thumbnailSize)
            {
                case ThumbnailSize.Small:
                    size = "small";
                    width = ThumbnaiSizeWH.Small;
                    height = ThumbnaiSizeWH.Small;
                    break;
                case ThumbnailSize.Medium:
                    size = "medium";
                    width = ThumbnaiSizeWH.Medium;
                    height = ThumbnaiSizeWH.Medium;
                    break;
                case ThumbnailSize.Large:
                    size = "large";
                    width = ThumbnaiSizeWH.Large;
                    height = ThumbnaiSizeWH.Large;
                    break;
                // An unknown size leaves width and height at 0 and size empty; the parse below
                // then falls into the large branch.
                default:
                    break;
            }

            var thumbnail = new OneDriveGetThumbnails();
            // The first call returns thumbnail metadata as JSON; a second call to
            // GetThumbnailByteurl downloads the image bytes from the URL found in it.
            var response = thumbnail.GetThumbnails(Cloud.CloudToken, fileId, width, height);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    try
                    {
                        // Worked example: Medium gives size "medium" and width = height =
                        // ThumbnaiSizeWH.Medium. The body is read as ThumbnailMedium,
                        // value[0].c128x128_Crop.url is fetched, and its bytes are returned if
                        // that call reports OK. Each branch uses only the first entry of value.
                        if (size == "small")
                        {
                            var thumbnailSamll = SerializerHelper.DeserializeObject<ThumbnailSamll>(response.ResponseBody);
                            if (thumbnailSamll != null && thumbnailSamll.value != null && thumbnailSamll.value.Count > 0 && thumbnailSamll.value[0].c64x64_Crop != null)
                            {
                                // The first-entry checks above guard this indexing; when any of
                                // them fails, no second request is made and the method falls
                                // through to return null.
                                var thumbnailbyte = thumbnail.GetThumbnailByteurl(thumbnailSamll.value[0].c64x64_Crop.url);
                                if (thumbnailbyte.ResponseCode == "OK")
                                {
                                    return thumbnailbyte.ResponseByte;
                                }
                                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                            }
                        }
                        else if (size == "medium")
                        {
                            var thumbnailSamll = SerializerHelper.DeserializeObject<ThumbnailMedium>(response.ResponseBody);
                            if (thumbnailSamll != null && thumbnailSamll.value != null && thumbnailSamll.value.Count > 0 && thumbnailSamll.value[0].c128x128_Crop != null)
                            {
                                var thumbnailbyte = thumbnail.GetThumbnailByteurl(thumbnailSamll.value[0].c128x128_Crop.url);
                                if (thumbnailbyte.ResponseCode == "OK")
                                {
                                    return thumbnailbyte.ResponseByte;
                                }
                                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                            }
                        }
                        else
                        {
                            // Handles both Large and any unmatched size, using the 256x256 crop.
                            var thumbnailSamll = SerializerHelper.DeserializeObject<ThumbnailLarge>(response.ResponseBody);
                            if (thumbnailSamll != null && thumbnailSamll.value != null && thumbnailSamll.value.Count > 0 && thumbnailSamll.value[0].c256x256_Crop != null)
                            {
                                var thumbnailbyte = thumbnail.GetThumbnailByteurl(thumbnailSamll.value[0].c256x256_Crop.url);
                                if (thumbnailbyte.ResponseCode == "OK")
                                {
                                    return thumbnailbyte.ResponseByte;
                                }
                                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from parsing or from the byte download are logged and
                        // swallowed, ending in a null result.
                        LogMessager.WriteInfo("Onedrive Get thumbnail Exception : " + e.StackTrace);
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                }
            }

            // Null is returned for every failure path, including a metadata response with no
            // usable crop.
            return null;
        }
        #endregion

        #region 创建文件夹
        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="fileInfo">上级目录</param>
        /// <param name="foldername">文件夹名称</param>
        /// <returns>TaskId</returns>
        public override string CreateFolder(string fileInfo, string foldername)
        {
            var createfolder = new OneDriveCreateFile();
            // The first argument is the parent folder id under which the new folder is created,
            // despite its name.
            var response = createfolder.CreateFolder(Cloud.CloudToken, fileInfo, foldername);
            if (response != null)
            {
                // Success is signalled by the "Created" status, not "OK".
                if (response.ResponseCode == "Created")
                {
                    try
                    {
                        var value = SerializerHelper.DeserializeObject<ValueItem>(response.ResponseBody);
                        if (value != null)
                        {
                            return value.id;
                        }
                    }
                    catch (Exception e)
                    {

                        LogMessager.WriteInfo("Onedrive Create folder Exception : " + e.Message);
                        // A parse failure is logged and rethrown, while a Created response whose
                        // body deserializes to null returns "" below.
                        throw;
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                }
            }

            // An empty string signals failure to callers; no new id is available.
            return "";
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="fileInfo">文件Id</param>
        /// <returns>Boolean</returns>
        public override bool Delete(string fileInfo)
        {
            var deleteFile = new OnedriveDeleteFile();
            // The argument is the id of the file or folder to remove.
            var response = deleteFile.DeleteFileOrFolder(Cloud.CloudToken, fileInfo);
            if (response != null)
            {
                // Only a "NoContent" status counts as deleted; any other status raises the
                // exception event and yields false.
                if (response.ResponseCode == "NoContent")
                {
                    return true;
                }
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            }
            // A null response also yields false, but without an exception event.
            return false;
        }
        #endregion

        #region 批量删除
        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="fileList">文件集合</param>
        /// <param name="RefreshcloudToken">取RefreshToken方法</param>
        public override void DeleteList(List<FileInformation> fileList, Action<string> RefreshcloudToken)
        {
            // A null or empty list sends a single callback with null, which is the only completion
            // signal in that case.
            if (fileList != null && fileList.Count > 0)
            {
                // Limits this batch to five deletes running at the same time. A new scheduler is
                // built per call, so separate DeleteList calls do not share the limit.
                var scheduler = new System.Threading.Tasks.Schedulers.LimitedConcurrencyLevelTaskScheduler(5);
                foreach (var file in fileList)
                {
                    // The token refresh runs synchronously on the calling thread before each file
                    // is queued. Deletes that are already running read Cloud.CloudToken at the
                    // moment they send their request.
                    RefreshcloudToken(CloudId);
                    DoTask(file, scheduler);
                }
            }
            else
            {
                // Null stands for "nothing to delete", so listeners must handle a null argument.
                OnDeletelistCallback(null);
            }
        }
        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="file">文件对象</param>
        /// <param name="scheduler"></param>
        public void DoTask(FileInformation file, TaskScheduler scheduler)
        {
            // Queues one delete on the limited scheduler. The task records "True" or "False" in
            // delStatus and raises the per-file callback, so listeners receive one callback per
            // file as each delete ends.
            Task.Factory
              .StartNew(obj =>
              {
                  var del = Delete(file.FileId);
                  file.delStatus = del.ToString();
                  OnDeletelistCallback(file);
              }, file, System.Threading.CancellationToken.None, TaskCreationOptions.None, scheduler)
              .ContinueWith((t, obj) =>
              {
                  // Delete returning false still counts as RanToCompletion, so only a task that
                  // threw or was cancelled, for example when a callback handler throws, is queued
                  // again through DoTask with the same file and scheduler.
                  if (t.Status != TaskStatus.RanToCompletion)
                  {
                      DoTask(file, scheduler);
                  }
              }, file);
        }
        #endregion

        #region 移动文件
        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="source">移动的文件对象</param>
        /// <param name="des">移动的目标文件夹</param>
        /// <returns>文件Id</returns>
        public override string MoveFile(FileInformation source, string des)
        {
            var move = new OneDriveFileMove();
            // The request helper receives the whole source object and the destination folder id;
            // the id returned on success comes from the response body.
            var response = move.MovingFile(Cloud.CloudToken, source, des);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    try
                    {
                        var item = SerializerHelper.DeserializeObject<ValueItem>(response.ResponseBody);
                        if (item != null)
                        {
                            return item.id;
                        }
                    }
                    catch (Exception e)
                    {

                        LogMessager.WriteInfo("Onedrive move folder Exception : " + e.Message);
                        throw;
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
                }
            }
            return "";
        }
        #endregion

        #region 拷贝文件
        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="src">拷贝的文件ID</param>
        /// <param name="des">拷贝的目标文件夹</param>
        /// <param name="name">文件名称</param>
        /// <returns>文件Id</returns>
        public override string CopyFile(string src, string des, string name)
        {
            var copyfile = new OneDriveCopyFile();
            var response = copyfile.CopyFile(Cloud.CloudToken, src, des, name);
            if (response != null)
            {
                // Copy is accepted for background processing, so success is the "Accepted" status
                // rather than "OK".
                if (response.ResponseCode == "Accepted")
                {
                    // The returned id is derived by the copy helper from the response body, not by
                    // deserializing a ValueItem as the other operations do.
                    return copyfile.ResourceId(response.ResponseBody);
                }
                OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
            }
            return "";
        }
        #endregion

        #region 重命名
        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="fileInfo">文件Id</param>
        /// <param name="newName">新名称</param>
        /// <returns>文件Id</returns>
        public override string ReNameFile(string fileInfo, string newName)
        {
            var fileRename = new OneDriveFileRename();
            // First argument is the item id; on success the id read from the response is returned.
            var response = fileRename.ReNameFile(Cloud.CloudToken, fileInfo, newName);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    try
                    {
                        var value = SerializerHelper.DeserializeObject<ValueItem>(response.ResponseBody);
                        if (value != null)
                        {
                            return value.id;
                        }
                    }
                    catch (Exception e)
                    {

                        // Parse failures here are logged and swallowed, unlike move and create
                        // folder, so the caller gets "" instead of an exception.
                        LogMessager.WriteInfo("OneDrive rename file Exception" + e.Message);
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
                }
            }

            return "";
        }
        #endregion

        #region OneDriver 获取网盘信息
        /// <summary>
        /// 获取网盘信息
        /// </summary>
        public override void GetUserInfo()
        {
            var onedriver = new OneDriveUserInfo();
            var response = onedriver.GetUserInfo(Cloud.CloudToken);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    // Deserialization sits outside the try, so a malformed body throws to the
                    // caller instead of being logged.
                    var onedriverUserInfo = SerializerHelper.DeserializeObject<OneDriverUserInfo>(response.ResponseBody);
                    if (response != null)
                    {
                        try
                        {
                            // Missing owner, user or quota objects throw inside this try; the
                            // exception is logged and DriverInfo keeps its previous value.
                            DriverInformation driverInfo = new DriverInformation
                            {
                                userDisplayName = onedriverUserInfo.owner.user.displayName,
                                quotaTotal = onedriverUserInfo.quota.total,
                                quotaUsed = onedriverUserInfo.quota.used
                            };

                            // The result is stored in DriverInfo rather than returned, so the
                            // display reads it after this call completes.
                            DriverInfo = driverInfo;
                        }
                        catch (Exception e)
                        {
                            LogMessager.WriteInfo("OneDrive GetUserInfo file Exception" + e.Message);
                        }
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
                }
            }
        }
        #endregion

        #region 开始
        /// <summary>
        /// 管理队列中操作
        /// </summary>
        /// <param name="source">操作对象</param>
        /// <param name="target">文件夹节点</param>
        /// <param name="operaType">操作类型</param>
        /// <param name="taskId">任务ID</param>
        public override bool Start(FileInformation source, string target, OperaType operaType, string taskId)
        {
            bool isStart = false;
            // A null source is rejected before any task or token is created, and nothing is
            // queued.
            if (source == null)
            {
                LogMessager.WriteInfo($"Onedrive {operaType.ToString()} source is null");
                return false;
            }

            // One token source per transfer; it is stored in the TaskModel so waiting and running
            // tasks can both be cancelled through it.
            System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
            System.Threading.CancellationToken ct = cts.Token;
            switch (operaType)
            {
                case OperaType.Upload:

                    var onedriveUpload = new OneDriveFileUpload();
                    // A new transfer helper is made per call and its progress and finish events
                    // are routed into this manager. The finish handler is what frees the running
                    // slot.
                    onedriveUpload.ProgressEvent += OnedriveOnProgressEvent;
                    onedriveUpload.FinishedEvent += OnedriveOnFinishedEvent;
                    // The task is created but not started. The async lambda makes it a
                    // Task<Task<bool>>: the outer task ends at the first await, and the inner task
                    // ends when the upload finishes.
                    var uploadtask = new Task<Task<bool>>(async () =>
                    {
                        return await onedriveUpload.UpLoadFile(Cloud.CloudToken, source, target, taskId, ct);

                    }, ct);

                    var uploadTask = new TaskModel() { cancellationTokenSource = cts, task = uploadtask };
                    // Registration and the duplicate check happen under the lock shared with
                    // StartTask. A taskId already waiting makes this call return false, and the
                    // new task is never started.
                    lock (this)
                    {
                        if (!WaitUploadTask.ContainsKey(taskId))
                        {
                            WaitUploadTask.Add(taskId, uploadTask);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    // Starts at most one waiting upload, and only if fewer than MAXTASK are
                    // running. That may be a different task than this one, in which case this call
                    // waits until a later finish starts it.
                    StartTask(operaType);
                    // Blocks the caller twice over: first until the outer task has started and
                    // run, then until the upload itself completes. If the token is cancelled while
                    // the task is still waiting, the task is cancelled without running and Result
                    // throws instead of returning.
                    isStart = uploadtask.Result.Result;
                    break;
                case OperaType.Download:

                    var onedriveDownload = new OneDriveFileLoad();
                    onedriveDownload.ProgressEvent += OnedriveOnProgressEvent;
                    onedriveDownload.FinishedEvent += OnedriveOnFinishedEvent;
                    // Mirrors the upload path with the download helper and the download queues.
                    var downloadtask = new Task<Task<bool>>(async () =>
                    {
                        return await onedriveDownload.DownloadFile(Cloud.CloudToken, source, target, taskId, ct);
                    }, ct);

                    var downloadTask = new TaskModel() { cancellationTokenSource = cts, task = downloadtask };

                    lock (this)
                    {
                        if (!WaitDownloadTask.ContainsKey(taskId))
                        {
                            WaitDownloadTask.Add(taskId, downloadTask);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    StartTask(operaType);
                    // Blocks like the upload case until the download completes, or throws if the
                    // task is cancelled before it starts.
                    isStart = downloadtask.Result.Result;

                    break;
                default:
                    break;

            }

            // An operation type other than Upload or Download leaves this false and queues
            // nothing.
            return isStart;
        }
        #endregion

        #region 上传文件夹
        /// <summary>
        /// 上传文件夹
        /// </summary>
        /// <param name="uploaditem">文件夹对象</param>
        /// <param name="uplist">文件列表</param>
        /// <param name="totalSize">上传文件大小</param>
        /// <param name="loadsize">上传文件已经上传大小</param>
        /// <param name="taskId">任务Id</param>
        /// <param name="cts">CancellationTokenSource</param>
        public override bool UploadFolder(FileInformation uploaditem, List<FileInformation> uplist, long totalSize, long loadsize, string taskId, System.Threading.CancellationTokenSource cts)
        {

            // Uses the caller's token source, so the caller can also cancel the whole folder
            // transfer directly.
            System.Threading.CancellationToken ct = cts.Token;
            var onedriveUpload = new OneDriveFileUpload();
            onedriveUpload.ProgressEvent += OnedriveOnProgressEvent;
            onedriveUpload.FinishedEvent += OnedriveOnFinishedEvent;
            // The folder upload takes the file list and the sizes already counted, presumably so
            // progress can cover the whole folder; it shares the upload queue and its MAXTASK
            // limit with single-file uploads.
            var uploadlisttask = new Task<Task<bool>>(async () =>
            {
                return await onedriveUpload.UpLoadFilelists(Cloud.CloudToken, uploaditem, uplist, totalSize, loadsize, taskId, ct);

            }, ct);

            var uploadTask = new TaskModel() { cancellationTokenSource = cts, task = uploadlisttask };
            // Same duplicate-taskId rejection as Start: a second folder upload with a waiting id
            // returns false at once.
            lock (this)
            {
                if (!WaitUploadTask.ContainsKey(taskId))
                {
                    WaitUploadTask.Add(taskId, uploadTask);
                }
                else
                {
                    return false;
                }
            }
            StartTask(OperaType.Upload);
            // Blocks until the whole list has been uploaded, or throws if cancelled while still
            // waiting.
            return uploadlisttask.Result.Result;
        }
        #endregion

        #region 下载文件夹
        /// <summary>
        /// 下载文件夹
        /// </summary>
        /// <param name="downloaditem">文件夹对象</param>
        /// <param name="downloadList">文件列表</param>
        /// <param name="totalSize">文件夹总大小</param>
        /// <param name="loadsize">文件夹已经下载大小</param>
        /// <param name="taskId">任务Id</param>
        /// <param name="cts">CancellationTokenSource</param>
        public override bool DownLoadFolder(FileInformation downloaditem, List<FileInformation> downloadList, long totalSize, long loadsize, string taskId, System.Threading.CancellationTokenSource cts)
        {
            // Download counterpart of UploadFolder, with the same caller-owned token source and
            // blocking result.
            System.Threading.CancellationToken ct = cts.Token;
            var onedriveDownload = new OneDriveFileLoad();
            onedriveDownload.ProgressEvent += OnedriveOnProgressEvent;
            onedriveDownload.FinishedEvent += OnedriveOnFinishedEvent;
            var downloadlisttask = new Task<Task<bool>>(async () =>
            {
                return await onedriveDownload.DownloadFolder(Cloud.CloudToken, downloaditem, downloadList, totalSize, loadsize, taskId, ct);

            }, ct);

            var downloadTask = new TaskModel() { cancellationTokenSource = cts, task = downloadlisttask };
            lock (this)
            {
                if (!WaitDownloadTask.ContainsKey(taskId))
                {
                    WaitDownloadTask.Add(taskId, downloadTask);
                }
                else
                {
                    return false;
                }
            }
            StartTask(OperaType.Download);
            // Blocks until the folder download ends.
            return downloadlisttask.Result.Result;
        }
        #endregion

        #region 队列处理方法
        /// <summary>
        /// 查询wait队列
        /// </summary>
        /// <param name="operaType">操作类型</param>
        private void StartTask(OperaType operaType)
        {
            switch (operaType)
            {
                case OperaType.Upload:

                    lock (this)
                    {
                        // Starts at most one task per call; each Start and each finish calls this
                        // once, which keeps the running count at or below MAXTASK.
                        if (UploadTask.Count < MAXTASK && WaitUploadTask.Count > 0)
                        {
                            try
                            {
                                // First() takes whichever entry the dictionary enumerates first;
                                // the entry is removed before starting, so a failed Start cannot
                                // be picked up again.
                                var item = WaitUploadTask.First();
                                WaitUploadTask.Remove(item.Key);
                                // Starting runs the queued lambda on the default scheduler; the
                                // caller that queued it is blocked on Result until it ends.
                                item.Value.task.Start();
                                // The running entry is added after Start, so a finish that arrives
                                // very fast may find nothing to remove.
                                if (!UploadTask.ContainsKey(item.Key))
                                {
                                    UploadTask.Add(item.Key, item.Value.cancellationTokenSource);
                                }
                            }
                            catch (Exception e)
                            {

                                LogMessager.WriteInfo("onedrive upload start task exception：" + e.StackTrace);
                            }
                        }
                    }
                    break;
                case OperaType.Download:
                    lock (this)
                    {
                        // Download counterpart of the upload branch, with the same one-at-a-time
                        // start and limit.
                        if (DownloadTask.Count < MAXTASK && WaitDownloadTask.Count > 0)
                        {
                            try
                            {
                                var item = WaitDownloadTask.First();
                                WaitDownloadTask.Remove(item.Key);
                                item.Value.task.Start();
                                if (!DownloadTask.ContainsKey(item.Key))
                                {
                                    DownloadTask.Add(item.Key, item.Value.cancellationTokenSource);
                                }
                            }
                            catch (Exception e)
                            {
                                LogMessager.WriteInfo("onedrive download start task exception : " + e.StackTrace);
                            }

                        }
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 任务结束处理方法
        /// </summary>
        /// <param name="taskid">任务ID</param>
        /// <param name="operaType">任务类型</param>
        /// <param name="fileItem">完成任务文件</param>
        /// <param name="uploadlist">完成上传文件夹中的所有文件</param>
        private void OnedriveOnFinishedEvent(string taskid, string operaType, FileInformation fileItem, List<FileInformation> uploadlist)
        {
            // The transfer helpers report the kind as a string; only "Download" and "Upload" free
            // a slot, but every finish still reaches OnFinish below.
            switch (operaType)
            {
                case "Download":
                    lock (this)
                    {
                        if (DownloadTask.Count > 0)
                        {
                            lock (this)
                            {
                                if (DownloadTask.ContainsKey(taskid))
                                {
                                    // The finished task's token is cancelled as well as removed,
                                    // which stops anything still watching that token. The slot is
                                    // then handed to the next waiting task.
                                    var tokensource = DownloadTask[taskid];
                                    if (tokensource != null)
                                    {
                                        DownloadTask.Remove(taskid);
                                        tokensource.Cancel();
                                    }
                                }
                            }
                        }
                    }
                    // Called after the lock is released; StartTask takes the same lock again.
                    StartTask(OperaType.Download);
                    break;
                case "Upload":
                    lock (this)
                    {
                        if (UploadTask.Count > 0)
                        {
                            lock (this)
                            {
                                if (UploadTask.ContainsKey(taskid))
                                {
                                    var tokensource = UploadTask[taskid];
                                    if (tokensource != null)
                                    {
                                        UploadTask.Remove(taskid);
                                        tokensource.Cancel();
                                    }
                                }
                            }
                        }
                    }
                    StartTask(OperaType.Upload);
                    break;
                default:
                    break;
            }
            // Passes along the finished item and, for folder transfers, the list of all files that
            // were handled.
            OnFinish(new FinishEventhandler(CloudId, taskid, fileItem, uploadlist));
        }

        /// <summary>
        /// 任务进度处理方法
        /// </summary>
        /// <param name="progerss">任务进度</param>
        /// <param name="total">文件总大小</param>
        /// <param name="speed">速度</param>
        /// <param name="taskId">任务Id</param>
        private void OnedriveOnProgressEvent(double progerss, long total, double speed, string taskId)
        {
            // Adds this manager's CloudId to the helper's progress figures before raising the
            // public Progress event.
            OnProgress(new ProgressEventhandler(CloudId, taskId, progerss, total, speed));
        }

        /// <summary>
        /// Takes a task that still waits for a free slot off the queue and cancels it, so its Start returns
        /// </summary>
        private void CancelWaitingTask(string taskid)
        {
            lock (this)
            {
                if (WaitUploadTask.ContainsKey(taskid))
                {
                    // Cancelling the stored source moves the unstarted task to Canceled, so a
                    // Start or folder call blocked on its Result stops waiting.
                    WaitUploadTask[taskid].cancellationTokenSource.Cancel();
                    WaitUploadTask.Remove(taskid);
                }
                if (WaitDownloadTask.ContainsKey(taskid))
                {
                    WaitDownloadTask[taskid].cancellationTokenSource.Cancel();
                    WaitDownloadTask.Remove(taskid);
                }
            }
        }

        /// <summary>
        /// 取消任务
        /// </summary>
        /// <param name="taskid">任务Id</param>
        /// <param name="operaType">任务类型</param>
        /// <returns>Boolean</returns>
        public override bool Cancel(string taskid, OperaType operaType)
        {
            // Waiting entries are cleared in both directions first, whatever operaType says, so a
            // task that has not started yet is stopped before it can take a slot.
            CancelWaitingTask(taskid);
            switch (operaType)
            {
                case OperaType.Upload:
                    // The count check outside the lock only skips the locked lookup when nothing
                    // is running.
                    if (UploadTask.Count > 0)
                    {
                        lock (this)
                        {
                            if (UploadTask.ContainsKey(taskid))
                            {
                                var tokensource = UploadTask[taskid];
                                if (tokensource != null)
                                {
                                    UploadTask.Remove(taskid);
                                    tokensource.Cancel();
                                }
                            }
                        }
                    }
                    // OnFinish is raised whether or not the id was found, so listeners get a
                    // finish for every Cancel call.
                    OnFinish(new FinishEventhandler(CloudId, taskid));
                    StartTask(OperaType.Upload);
                    break;
                case OperaType.Download:
                    if (DownloadTask.Count > 0)
                    {
                        lock (this)
                        {
                            // A second wait-queue removal, also covered by CancelWaitingTask
                            // above.
                            if (WaitDownloadTask.ContainsKey(taskid))
                            {
                                WaitDownloadTask.Remove(taskid);
                            }
                            if (DownloadTask.ContainsKey(taskid))
                            {
                                var tokensource = DownloadTask[taskid];
                                if (tokensource != null)
                                {
                                    DownloadTask.Remove(taskid);
                                    tokensource.Cancel();
                                }
                            }
                        }
                    }
                    OnFinish(new FinishEventhandler(CloudId, taskid));
                    StartTask(OperaType.Download);
                    break;
                default:
                    break;
            }
            // Always true, even when the id matched nothing.
            return true;
        }

        /// <summary>
        /// 暂停任务
        /// </summary>
        /// <param name="taskid">任务Id</param>
        /// <param name="operaType">任务类型</param>
        /// <returns>Boolean</returns>
        public override bool Pause(string taskid, OperaType operaType)
        {
            // Takes the same steps as Cancel on the queues and tokens, so pausing also removes the
            // task and fires a finish; callers tell the two apart only by which method they
            // called.
            CancelWaitingTask(taskid);
            switch (operaType)
            {
                case OperaType.Upload:
                    if (UploadTask.Count > 0)
                    {
                        lock (this)
                        {
                            if (UploadTask.ContainsKey(taskid))
                            {
                                var tokensource = UploadTask[taskid];
                                if (tokensource != null)
                                {
                                    UploadTask.Remove(taskid);
                                    tokensource.Cancel();
                                }
                            }
                        }
                    }
                    // Raises the same finish event as Cancel, with only the task id.
                    OnFinish(new FinishEventhandler(CloudId, taskid));
                    StartTask(OperaType.Upload);
                    break;
                case OperaType.Download:
                    if (DownloadTask.Count > 0)
                    {
                        lock (this)
                        {
                            if (DownloadTask.ContainsKey(taskid))
                            {
                                var tokensource = DownloadTask[taskid];
                                if (tokensource != null)
                                {
                                    DownloadTask.Remove(taskid);
                                    tokensource.Cancel();
                                }
                            }
                        }
                    }
                    OnFinish(new FinishEventhandler(CloudId, taskid));
                    StartTask(OperaType.Download);
                    break;
                default:
                    break;
            }
            // Always true, as with Cancel.
            return true;
        }
        #endregion

    }
}
