/*
 * Wraps Dropbox file operations behind the Cloudbase interface: searches, metadata lookups,
 * thumbnails, folder creation, delete, move, copy, rename, quota, and queued uploads and
 * downloads. Each remote call goes through a helper operation object with Cloud.CloudToken and
 * gets back an HttpResponse. A ResponseCode of "OK" counts as success; other codes are reported
 * through the Exception event while the method returns null, "", false or an error-flagged
 * callback. Transfers are built as unstarted tasks and parked in a wait dictionary under
 * lock(this); StartTask moves them into a running dictionary while fewer than MAXTASK run in that
 * direction. A transfer's FinishedEvent, Cancel and Pause free the slot and call StartTask again,
 * which drains the queue, while search and batch-delete results arrive only through their
 * callbacks.
 */
using CloudObject;
using CloudObject.EventHandler;
using CloudObject.Model;
using ToolHelper.SysLog;
using HttpLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ToolHelper.Serializa;
using Clouder;
using System.Threading.Tasks.Schedulers;
using DropBoxdll.DropBoxOperation;
using DropBoxdll.DropBoxModel;
using ToolHelper;

namespace DropBoxdll
{
    /// <summary>
    /// Besides the file calls, keeps one transfer queue per direction; upload and download slots
    /// are counted separately, so up to MAXTASK of each can run at the same time.
    /// </summary>
    public class DropBoxManager : Cloudbase
    {
        /// <summary>
        /// Running uploads by task id, holding only their CancellationTokenSource. StartTask adds
        /// entries; the finished handler, Cancel and Pause remove them and cancel the token.
        /// </summary>
        public Dictionary<string, CancellationTokenSource> UploadTask = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Uploads accepted by Start or UploadFolder but not yet started. The TaskModel keeps the
        /// cold task so StartTask can start it later, and a task id already present here makes
        /// those methods return false.
        /// </summary>
        public Dictionary<string, TaskModel> WaitUploadTask = new Dictionary<string, TaskModel>();
        /// <summary>
        /// Download counterpart of UploadTask, with the same points of adding and removing.
        /// </summary>
        public Dictionary<string, CancellationTokenSource> DownloadTask = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Download counterpart of WaitUploadTask, filled by Start and DownLoadFolder.
        /// </summary>
        public Dictionary<string, TaskModel> WaitDownloadTask = new Dictionary<string, TaskModel>();
        /// <summary>
        /// Slot limit per direction checked by StartTask: with 10 uploads running, an eleventh
        /// stays in WaitUploadTask until one of them leaves UploadTask.
        /// </summary>
        private int MAXTASK = 10;

        /// <summary>
        /// 事件
        /// </summary>
        public override event Action<ExceptionEventHandler> Exception;

        /// <summary>
        /// Raised for each progress report of a running transfer, tagged with CloudId.
        /// </summary>
        public override event Action<ProgressEventhandler> Progress;

        /// <summary>
        /// Raised when a transfer finishes, and also by Cancel and Pause, then with null file data.
        /// </summary>
        public override event Action<FinishEventhandler> FinishEvent;

        /// <summary>
        /// Receives all search results and errors; SearchText and Search return nothing themselves.
        /// </summary>
        public override event Action<SearchEventHandler> SearchCallback;

        /// <summary>
        /// Raised once per file by a batch delete, and once with null when DeleteList gets a null
        /// or empty list.
        /// </summary>
        public override event Action<FileInformation> DeletelistCallback;

        /// <summary>
        /// Tags every event raised by this class.
        /// </summary>
        public override string CloudId { get; set; }
        /// <summary>
        /// Supplies the CloudToken sent with every request.
        /// </summary>
        public override CloudInfo Cloud { get; set; }
        /// <summary>
        /// Filled by GetUserInfo.
        /// </summary>
        public override DriverInformation DriverInfo { get; set; }

        /// <summary>
        /// 进度信息事件
        /// </summary>
        /// <param name="obj"></param>
        private void OnProgress(ProgressEventhandler obj)
        {
            // Null-conditional invoke: with no subscriber nothing happens, so callers of these
            // helpers need no check.
            Progress?.Invoke(obj);
        }

        /// <summary>
        /// 异常信息
        /// </summary>
        /// <param name="obj"></param>
        private void OnException(ExceptionEventHandler obj)
        {
            Exception?.Invoke(obj);
        }

        /// <summary>
        /// 上传和下载完成后发出的消息
        /// </summary>
        /// <param name="obj"></param>
        private void OnFinish(FinishEventhandler obj)
        {
            FinishEvent?.Invoke(obj);
        }

        /// <summary>
        /// 搜索完成后回调
        /// </summary>
        /// <param name="obj"></param>
        private void OnSearchCallBack(SearchEventHandler obj)
        {
            SearchCallback?.Invoke(obj);
        }

        private void OnDeletelistCallback(FileInformation obj)
        {
            DeletelistCallback?.Invoke(obj);
        }

        /// <summary>
        /// 根据输入关键字搜索
        /// </summary>
        /// <param name="searchCloud"></param>
        public override void SearchText(SearchCloudDrive searchCloud)
        {
            // Empty text ends paging at once: IsNextPage is cleared and an error-flagged result is
            // sent without any request.
            if (string.IsNullOrEmpty(searchCloud.SearchText))
            {
                searchCloud.IsNextPage = false;
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true) { IsError = true });
                return;
            }
            // IsNextPage is the go-ahead for another page; when it is false no request is made and
            // the last callback reports an empty result without the error flag.
            if (searchCloud.IsNextPage)
            {
                DropBoxFileSearch search = new DropBoxFileSearch();
                // NextLink holds the offset returned by the previous page, so the caller passes
                // the same SearchCloudDrive object back for each page.
                HttpResponse response = search.SearchFileText<string>(Cloud.CloudToken, searchCloud.SearchText, searchCloud.Limit, searchCloud.NextLink);
                if (response == null)
                {
                    // A null response gives an error callback whose last constructor argument is
                    // false, while the other callbacks in this method pass true.
                    OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, false) { IsError = true });
                    return;
                }
                if (response.ResponseCode == "OK")
                {
                    List<FileInformation> fileList = new List<FileInformation>();
                    var matchRoot = SerializerHelper.DeserializeObject<MatchRoot>(response.ResponseBody);
                    // The start value from the response becomes the link for the next page.
                    searchCloud.NextLink = matchRoot.start.ToString();
                    bool result = false;
                    // TryParse leaves result false when more is missing or not a boolean string,
                    // which stops further paging.
                    bool.TryParse(matchRoot.more, out result);
                    searchCloud.IsNextPage = result;
                    // Matches without metadata are skipped and produce no entry.
                    foreach (MatchesItem item in matchRoot.matches)
                    {
                        if (item.metadata != null)
                        {
                            FileInformation fileModel = new FileInformation();
                            fileModel.FileName = item.metadata.name;
                            // FileId holds the display path; the Dropbox id itself goes into
                            // DropboxId.
                            fileModel.FileId = item.metadata.path_display;
                            fileModel.DropboxId = item.metadata.id;
                            fileModel.FileSize = item.metadata.size;
                            fileModel.LastModifiedDateTime = item.metadata.server_modified;
                            // A tag other than folder or file leaves IsFolder at its default.
                            if (item.metadata.tag == "folder")
                            {
                                fileModel.IsFolder = true;
                            }
                            else if (item.metadata.tag == "file")
                            {
                                fileModel.IsFolder = false;
                            }

                            // ParentId is the path before the last occurrence of the name:
                            // "/Docs/a.txt" with name "a.txt" gives index 6, Remove(6) gives
                            // "/Docs/", and RemoveLastCharacters gives "/Docs"; a root item
                            // "/a.txt" leaves "/", which stays as it is.
                            int index = fileModel.FileId.LastIndexOf(fileModel.FileName);
                            fileModel.ParentId = RemoveLastCharacters(fileModel.FileId.Remove(index));
                            fileList.Add(fileModel);
                        }
                    }
                    if (fileList != null)
                    {
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, fileList, searchCloud.SearchFolder, true));
                        return;
                    }

                    OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true));
                    return;
                }
                // A non-OK code sends the error callback first and then the Exception event with
                // the response code and body.
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true) { IsError = true });
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                return;
            }
            OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true));
            return;
        }

        /// <summary>
        /// Same paging contract as SearchText but through SearchFile with a cursor; its callbacks
        /// pass false as the last SearchEventHandler argument where SearchText's pass true.
        /// </summary>
        public override void Search(SearchCloudDrive searchModel)
        {
            if (string.IsNullOrEmpty(searchModel.SearchText))
            {
                searchModel.IsNextPage = false;
                // Empty text clears paging and reports an error without sending a request.
                OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder, false) { IsError = true });
                return;
            }
            if (searchModel.IsNextPage)
            {
                DropBoxFileSearch search = new DropBoxFileSearch();
                // NextLink here is the cursor taken from the previous response.
                HttpResponse res = search.SearchFile<string>(Cloud.CloudToken, searchModel.SearchText, searchModel.Limit, searchModel.NextLink);
                if (res != null)
                {
                    if (res.ResponseCode == "OK")
                    {
                        var roots = SerializerHelper.DeserializeObject<EntriesRoot>(res.ResponseBody);
                        searchModel.NextLink = roots.cursor;
                        bool result = false;
                        // has_more that is missing or not parseable leaves IsNextPage false,
                        // ending the paging.
                        bool.TryParse(roots.has_more, out result);
                        searchModel.IsNextPage = result;
                        // Gets an empty list when entries is null or empty, so an OK response is
                        // reported with that list.
                        List<FileInformation> list = SearchDeserializeObject(roots.entries);
                        if (list != null)
                        {
                            OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, list, searchModel.SearchFolder, false));
                            return;
                        }

                        OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder, false));
                        return;
                    }
                    // Here the Exception event fires before the error callback, the reverse order
                    // of SearchText.
                    OnException(new ExceptionEventHandler(CloudId, "", res.ResponseCode, res.ResponseBody));
                    OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder, false) { IsError = true });
                    return;
                }
                OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder, false) { IsError = true });
                return;
            }
            OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder, false));
            return;
        }

        /// <summary>
        ///  转餐查找子目录
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public override List<FileInformation> SearchforTraverse(string folderId)
        {
            // Lists one folder and returns its mapped entries; only roots.entries is read, so the
            // cursor and has_more of the response are not followed.
            DropBoxFileSearch search = new DropBoxFileSearch();
            HttpResponse res = search.SearchList<string>(Cloud.CloudToken, folderId);
            if (res != null)
            {
                if (res.ResponseCode == "OK")
                {
                    var roots = SerializerHelper.DeserializeObject<EntriesRoot>(res.ResponseBody);
                    List<FileInformation> list = SearchDeserializeObject(roots.entries);
                    if (list != null)
                    {
                        return list;
                    }
                }
                else
                {
                    // Non-OK codes are reported through the Exception event; that case and a null
                    // response both return null, while an OK response returns a list that may be
                    // empty.
                    OnException(new ExceptionEventHandler(CloudId, "", res.ResponseCode, res.ResponseBody));
                }
            }

            return null;
        }

        /// <summary>
        /// 根据drop box id获取文件信息
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public override FileInformation SearchInfo(string fileId)
        {
            // Looks up the metadata of one item; the body is a single entry, mapped the same way
            // as in SearchDeserializeObject.
            DropBoxFileSearch search = new DropBoxFileSearch();
            HttpResponse response = search.SearchInfo<string>(Cloud.CloudToken, fileId);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    EntriesItem entry = SerializerHelper.DeserializeObject<EntriesItem>(response.ResponseBody);
                    FileInformation fileModel = new FileInformation();
                    fileModel.FileName = entry.name;
                    // The trailing slash is removed before the parent path is cut from FileId.
                    fileModel.FileId = RemoveLastCharacters(entry.path_display);
                    fileModel.DropboxId = entry.id;
                    fileModel.FileSize = entry.size;
                    fileModel.LastModifiedDateTime = entry.server_modified;
                    if (entry.tag == "folder")
                    {
                        fileModel.IsFolder = true;
                    }
                    else if (entry.tag == "file")
                    {
                        fileModel.IsFolder = false;
                    }

                    int index = fileModel.FileId.LastIndexOf(fileModel.FileName);
                    fileModel.ParentId = RemoveLastCharacters(fileModel.FileId.Remove(index));
                    return fileModel;
                 }

                // A non-OK code raises the Exception event and returns null; a null response
                // returns null with no event.
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            }
            return null;
        }

        /// <summary>
        /// 搜素返回文件对象
        /// </summary>
        /// <param name="entriesItems"></param>
        /// <returns></returns>
        private List<FileInformation> SearchDeserializeObject(List<EntriesItem> entriesItems)
        {
            // Returns a list for every input, empty for null or empty input. Each entry gets
            // FileId as its display path without a trailing slash and ParentId cut from that path,
            // as traced in SearchText.
            List<FileInformation> fileList = new List<FileInformation>();
            if (entriesItems != null && entriesItems.Count > 0)
            {
                foreach (EntriesItem item in entriesItems)
                {
                    FileInformation fileModel = new FileInformation();
                    fileModel.FileName = item.name;
                    fileModel.FileId = RemoveLastCharacters(item.path_display);
                    fileModel.DropboxId = item.id;
                    fileModel.FileSize = item.size;
                    fileModel.LastModifiedDateTime = item.server_modified;
                    if (item.tag == "folder")
                    {
                        fileModel.IsFolder = true;
                    }
                    else if (item.tag == "file")
                    {
                        fileModel.IsFolder = false;
                    }

                    int index = fileModel.FileId.LastIndexOf(fileModel.FileName);
                    fileModel.ParentId = RemoveLastCharacters(fileModel.FileId.Remove(index));
                    fileList.Add(fileModel);
                }
            }
            return fileList;
        }


        //drop box id带/
        private string RemoveLastCharacters(string path)
        {
            // Null or empty becomes ""; a single character such as the root "/" is returned
            // unchanged, so the root keeps a path.
            if (string.IsNullOrEmpty(path))
                return "";
            if (path.Length == 1)
                return path;
            // Removes one trailing slash only: "/a/" becomes "/a", and "/a//" becomes "/a/".
            if (path.EndsWith("/"))
                return path.Substring(0, path.Length - 1);
            return path;
        }

        /// <summary>
        /// 获取缩略图
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="suffix"></param>
        /// <param name="thumbnailSize"></param>
        /// <returns></returns>
        public override byte[] GetThumbnails(string fileId, string suffix, ThumbnailSize thumbnailSize)
        {
            int height = 0;
            int width = 0;
            // Thumbnails are square, so width and height get the same value; an enum value not
            // listed leaves both at 0, which is passed on as it is.
            switch (thumbnailSize)
            {

                case ThumbnailSize.small:
                    height = ThumbnaiSizeWH.Small;
                    width = ThumbnaiSizeWH.Small;
                    break;
                case ThumbnailSize.medium:
                    height = ThumbnaiSizeWH.Medium;
                    width = ThumbnaiSizeWH.Medium;
                    break;
                case ThumbnailSize.large:
                    height = ThumbnaiSizeWH.Large;
                    width = ThumbnaiSizeWH.Large;
                    break;
            
            }
            DropboxGetThumb getThumb = new DropboxGetThumb();
            HttpResponse response = getThumb.DropboxThumb<string>(Cloud.CloudToken, fileId, suffix, height, width);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    // On OK the raw bytes are returned, not the body text; other codes raise the
                    // Exception event and return null, and a null response returns null without an
                    // event.
                    return response.ResponseByte;
                }
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            }

            return null;
        }
        
        /// <summary>
        /// 新建文件夹
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="foldername"></param>
        /// <returns></returns>
        public override string CreateFolder(string fileInfo, string foldername)
        {
            // Returns the new folder's display path from the response metadata, which matches the
            // FileId form used elsewhere here; any failure returns "".
            DropBoxCreateFile createFile = new DropBoxCreateFile();
            HttpResponse response = createFile.CreateFolder<string>(Cloud.CloudToken, fileInfo, foldername);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    CreateModel create = ToolHelper.Serializa.SerializerHelper.DeserializeObject<CreateModel>(response.ResponseBody);
                    return create.metadata.path_display;
                }
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            }
            return "";
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public override bool Delete(string fileInfo)
        {
            // True only for an OK response; a non-OK code also raises the Exception event, and a
            // null response just gives false. DoTask calls this on worker threads.
            DropBoxDeleteFile delete = new DropBoxDeleteFile();
            HttpResponse response = delete.DeleteFileOrFolder<string>(Cloud.CloudToken, fileInfo);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    return true;
                }
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            }
            return false;
        }

        /// <summary>
        /// 批量删除文件
        /// </summary>
        /// <param name="fileList"></param>
        public override void DeleteList(List<FileInformation> fileList, Action<string> RefreshcloudToken)
        {
            // 限制进程数
            if (fileList != null && fileList.Count > 0)
            {
                // One scheduler per call lets at most 5 deletes of this batch run at once; another
                // DeleteList call makes its own scheduler, so the limit is not shared between
                // calls.
                LimitedConcurrencyLevelTaskScheduler limit = new LimitedConcurrencyLevelTaskScheduler(5);
                foreach (FileInformation item in fileList)
                {
                    // The token refresh runs on the caller's thread before each file's task is
                    // queued, so a batch of 20 files calls it 20 times.
                    RefreshcloudToken(CloudId);
                    // DoTask only queues the work; DeleteList returns without waiting, and results
                    // arrive through DeletelistCallback.
                    DoTask(item, limit);
                }
            }
            else
            {
                // A single callback with null signals that there was nothing to delete.
                OnDeletelistCallback(null);
              }
        }

        /// <summary>
        /// 批量删除任务
        /// </summary>
        /// <param name="file"></param>
        /// <param name="scheduler"></param>
        public void DoTask(FileInformation file, TaskScheduler scheduler)
        {
           // Runs Delete on the given scheduler, stores the outcome as the string "True" or
           // "False" in delStatus and reports the file.
           var tast = Task.Factory.StartNew((obj) => {
              bool result = Delete(file.FileId);
              file.delStatus = result.ToString();
              OnDeletelistCallback(file);
           }, file, CancellationToken.None, TaskCreationOptions.None, scheduler).ContinueWith((t, obj) => {
               // If the task faulted or was canceled, for example because Delete threw, delStatus
               // becomes "False" and the file is reported from this continuation instead.
               if (t.Status != TaskStatus.RanToCompletion)
               {
                    file.delStatus = false.ToString();
                    OnDeletelistCallback(file);
               }
           }, file);
        }

        /// <summary>
        /// 文件或文件夹移动
        /// </summary>
        /// <param name="source"></param>
        /// <param name="des"></param>
        /// <returns></returns>
        public override string MoveFile(FileInformation source,string des)
        {
            // Returns the moved item's new display path, or "" when the request fails or no
            // response comes back.
            DropBoxMoveFile move = new DropBoxMoveFile();
            HttpResponse response = move.MovingFile<string>(Cloud.CloudToken, source, des);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    CreateModel create = SerializerHelper.DeserializeObject<CreateModel>(response.ResponseBody);
                    return create.metadata.path_display;
                }
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            }
            return "";
        }

        /// <summary>
        /// 拷贝文件
        /// </summary>
        /// <param name="src"></param>
        /// <param name="des"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public override string CopyFile(string src,string des,string name)
        {
            // Returns the display path of the copy; src, des and name go to the copy operation
            // unchanged, and failure returns "".
            DropBoxCopyFile copy = new DropBoxCopyFile();
            HttpResponse response = copy.CopyFile<string>(Cloud.CloudToken, src, des, name);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    CreateModel create = SerializerHelper.DeserializeObject<CreateModel>(response.ResponseBody);
                    return create.metadata.path_display;
                }
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            }
            return "";
        }

        /// <summary>
        /// 文件重命名
        /// </summary>
        /// <param name="fileInfoId"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public override string ReNameFile(string fileInfoId,string newName)
        {
            // Returns the display path after renaming, or "" on failure, with non-OK codes also
            // raised as Exception events.
            DropBoxRenameFile name = new DropBoxRenameFile();
            HttpResponse response = name.RenameFile<string>(Cloud.CloudToken, fileInfoId, newName);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    CreateModel create = ToolHelper.Serializa.SerializerHelper.DeserializeObject<CreateModel>(response.ResponseBody);
                    return create.metadata.path_display;
                }
                OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
            }
            return "";
        }

        /// <summary>
        /// 获取个人信息
        /// </summary>
        public override void GetUserInfo()
        {
            // Fills DriverInfo from the space-usage response, taking the total from
            // allocation.allocated and the used amount from used. Nothing is returned; on failure
            // DriverInfo keeps its previous value.
            DropBoxUserInfo userinfo = new DropBoxUserInfo();
            HttpResponse response = userinfo.GetUserInfo<string>(Cloud.CloudToken);
            // A response whose code is null is handled like no response: no event and no change.
            if (response != null && response.ResponseCode != null)
            {
                if (response.ResponseCode == "OK")
                {
                    Spaceinfo userobj = SerializerHelper.DeserializeObject<Spaceinfo>(response.ResponseBody);
                  
                    DriverInformation model = new DriverInformation()
                    {
                        quotaTotal = userobj.allocation.allocated,
                        quotaUsed =userobj.used
                    };
                    DriverInfo = model;
                    return;
                }
                OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
            }
            return;
        }

        /// <summary>
        /// 文件上传下载
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="operaType"></param>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public override bool Start(FileInformation source, string target, OperaType operaType, string taskId)
        {
            bool result = false;
            // A null source is logged and refused before any task or token is made.
            if (source == null)
            {
                LogMessager.WriteInfo(string.Format("Dropbox {0} source is null", operaType.ToString()));
                return false;
            }
            // The token goes both into the cold task and into the transfer call, so canceling it
            // keeps a queued task from starting and signals a running transfer.
            CancellationTokenSource cts = new CancellationTokenSource();
            CancellationToken ct = cts.Token;
            switch (operaType)
            {
                case OperaType.Upload:
                    DropBoxUpLoadfile dropBoxUpload = new DropBoxUpLoadfile();
                    // Handlers are attached to this transfer object only; its FinishedEvent frees
                    // the slot and starts the next queued task.
                    dropBoxUpload.ProgressEvent += DropBoxload_ProgressEvent;
                    dropBoxUpload.FinishedEvent += DropBoxload_FinishedEvent;
                    // Built but not started: the outer task hands back the inner Task of the async
                    // lambda, and StartTask starts it once a slot is free.
                    Task<Task<bool>> uploadTask = new Task<Task<bool>>(async () => {
                        return await dropBoxUpload.UpLoadFile<string>(Cloud.CloudToken, source, target, taskId,ct);
                    }, ct);

                    TaskModel uploadmodel = new TaskModel
                    {
                        cancellationTokenSource = cts,
                        task = uploadTask
                    };
                    // Check and add happen under the monitor StartTask uses; a task id already
                    // waiting makes Start return false and the new task is dropped.
                    lock (this)
                    {
                        if (!WaitUploadTask.ContainsKey(taskId))//上传
                        {
                            WaitUploadTask.Add(taskId, uploadmodel);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    // StartTask may start a different queued entry, since it takes whichever entry
                    // the dictionary enumerates first.
                    StartTask(OperaType.Upload);
                    // Blocks the caller: the outer Result waits until the task is started and has
                    // returned the inner task, and the inner Result waits for the transfer's bool.
                    // While no slot is free the caller waits until a finish, cancel or pause
                    // starts this task.
                    result = uploadTask.Result.Result;
                    break;
                case OperaType.Download:
                    DropBoxDownLoadFile dropBoxDownload = new DropBoxDownLoadFile();
                    dropBoxDownload.ProgressEvent += DropBoxload_ProgressEvent;
                    dropBoxDownload.FinishedEvent += DropBoxload_FinishedEvent;
                    // Same queueing and blocking as the upload case, with DownloadFile doing the
                    // transfer.
                    Task<Task<bool>> downloadTask = new Task<Task<bool>>(async () =>
                    {
                        return await dropBoxDownload.DownloadFile<string>(Cloud.CloudToken, source, target, taskId,ct);
                    }, ct);
                    TaskModel downloadmodel = new TaskModel
                    {
                        cancellationTokenSource = cts,
                        task = downloadTask
                    };
                    lock (this)
                    {
                        // A task id already waiting for download makes Start return false.
                        if (!WaitDownloadTask.ContainsKey(taskId))//下载
                        {
                            WaitDownloadTask.Add(taskId, downloadmodel);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    StartTask(OperaType.Download);
                    // Blocks until the download task is started and its bool result is ready.
                    result = downloadTask.Result.Result;
                    break;
            }
           return result;
        }

        /// <summary>
        /// 批量上传
        /// </summary>
        /// <param name="uploaditem"></param>
        /// <param name="uploadList"></param>
        /// <param name="totalSize"></param>
        /// <param name="loadsize"></param>
        /// <param name="taskId"></param>
        /// <param name="cts"></param>
        /// <returns></returns>
        public override bool UploadFolder(FileInformation uploaditem, List<FileInformation> uploadList, long totalSize, long loadsize, string taskId, CancellationTokenSource cts)
        {
            // The caller owns this token source; it is stored in the TaskModel and canceled by the
            // finished handler, Cancel or Pause once the task leaves the running set.
            CancellationToken ct = cts.Token;

            DropBoxUpLoadfile dropBoxUpload = new DropBoxUpLoadfile();
            dropBoxUpload.ProgressEvent += DropBoxload_ProgressEvent;
            dropBoxUpload.FinishedEvent += DropBoxload_FinishedEvent;
            Task<Task<bool>> uploadTask = new Task<Task<bool>>(async () => {
                // One queued task uploads the whole list; totalSize and loadsize are passed
                // through unchanged.
                return await dropBoxUpload.UpLoadFilelists<string>(Cloud.CloudToken, uploaditem, uploadList, totalSize, loadsize, taskId, ct);
            }, ct);

            TaskModel uploadmodel = new TaskModel
            {
                cancellationTokenSource = cts,
                task = uploadTask
            };
            lock (this)
            {
                if (!WaitUploadTask.ContainsKey(taskId))//上传
                {
                    WaitUploadTask.Add(taskId, uploadmodel);
                }
                else
                {
                    // A task id already waiting makes the call return false without queueing.
                    return false;
                }
            }
            StartTask(OperaType.Upload);
            // Blocks until the folder upload has been started and has finished, as in Start.
            return uploadTask.Result.Result;
        }

        /// <summary>
        /// 批量下载
        /// </summary>
        /// <param name="downloaditem"></param>
        /// <param name="downloadList"></param>
        /// <param name="totalSize"></param>
        /// <param name="loadsize"></param>
        /// <param name="taskId"></param>
        /// <param name="cts"></param>
        /// <returns></returns>
        public override bool DownLoadFolder(FileInformation downloaditem, List<FileInformation> downloadList, long totalSize, long loadsize, string taskId, CancellationTokenSource cts)
        {
            CancellationToken ct = cts.Token;

            DropBoxDownLoadFile dropBoxDownload = new DropBoxDownLoadFile();
            dropBoxDownload.ProgressEvent += DropBoxload_ProgressEvent;
            dropBoxDownload.FinishedEvent += DropBoxload_FinishedEvent;
            Task<Task<bool>> downloadTask = new Task<Task<bool>>(async () =>
            {
                // One queued task downloads the whole list, sharing the download slots with
                // single-file downloads.
                return await dropBoxDownload.DownloadFolder<string>(Cloud.CloudToken, downloaditem, downloadList, totalSize, loadsize, taskId, ct);
            }, ct);
            TaskModel downloadmodel = new TaskModel
            {
                cancellationTokenSource = cts,
                task = downloadTask
            };
            lock (this)
            {
                if (!WaitDownloadTask.ContainsKey(taskId))//下载
                {
                    WaitDownloadTask.Add(taskId, downloadmodel);
                }
                else
                {
                    return false;
                }
            }
            StartTask(OperaType.Download);
            // Blocks until the folder download has been started and has finished, as in Start.
            return downloadTask.Result.Result;
        }

        /// <summary>
        /// 文件上传下载任务管理
        /// </summary>
        /// <param name="operaType"></param>
        private void StartTask(OperaType operaType)
        {
            switch (operaType)
            {
                case OperaType.Upload:
                    lock (this)
                    {
                        // Starts at most one queued task per call and only while fewer than
                        // MAXTASK run in this direction; with a full pool or empty queue the call
                        // does nothing.
                        if (UploadTask.Count < MAXTASK && WaitUploadTask.Count > 0)
                        {
                            try
                            {
                                // First() takes whichever entry the dictionary enumerates first,
                                // so start order follows the dictionary's enumeration rather than
                                // a guaranteed arrival order.
                                KeyValuePair<string, TaskModel> task = WaitUploadTask.First();
                                // Removed before Start: if Start throws, for example because the
                                // task's token was already canceled, the entry is dropped and only
                                // logged, not retried.
                                WaitUploadTask.Remove(task.Key);
                                task.Value.task.Start();
                                // The ContainsKey guard keeps Add from throwing when the same id
                                // is already in the running set.
                                if (!UploadTask.ContainsKey(task.Key))
                                {
                                    UploadTask.Add(task.Key, task.Value.cancellationTokenSource);
                                }
                            }
                            catch(Exception e)
                            {
                                LogMessager.WriteInfo("dropbox upload start task exception : " + e.StackTrace);
                            }
                        }
                    }
                    break;
                case OperaType.Download:
                    lock (this)
                    {
                        if (DownloadTask.Count < MAXTASK && WaitDownloadTask.Count > 0)
                        {
                            try
                            {
                                // Same one-at-a-time start for downloads, with the entry removed
                                // before Start as in the upload case.
                                KeyValuePair<string, TaskModel> task = WaitDownloadTask.First();
                                WaitDownloadTask.Remove(task.Key);
                                task.Value.task.Start();
                                if (!DownloadTask.ContainsKey(task.Key))
                                {
                                    DownloadTask.Add(task.Key, task.Value.cancellationTokenSource);
                                }
                            }
                            catch(Exception e)
                            {
                                LogMessager.WriteInfo("dropbox download start task exception : " + e.StackTrace);
                            }
                        }
                    }
                    break;
            }
        }
      
        /// <summary>
        /// 单文件上传传下载回调
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="operaType"></param>
        /// <param name="fileItem"></param>
        /// <param name="filelist"></param>
        private void DropBoxload_FinishedEvent(string taskid, string operaType, FileInformation fileItem, List<FileInformation> filelist)
        {
            // operaType arrives as a string; only "Download" and "Upload" touch the queues, and
            // any other value only raises FinishEvent.
            switch (operaType)
            {
                case "Download":
                    lock (this)
                    {
                        if (DownloadTask.Count > 0)
                        {
                            // This nested lock takes the monitor already held, which Monitor
                            // allows on the same thread.
                            lock (this)
                            {
                                if (DownloadTask.ContainsKey(taskid))
                                {
                                    CancellationTokenSource cancellationToken = DownloadTask[taskid];
                                    if (cancellationToken != null)
                                    {
                                        DownloadTask.Remove(taskid);
                                        // After removal the finished task's token is canceled; the
                                        // removal frees one slot.
                                        cancellationToken.Cancel();
                                    }
                                }
                            }
                        }
                        // Fills the freed slot from the wait queue, which is how waiting transfers
                        // get started as earlier ones end.
                        StartTask(OperaType.Download);
                    }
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
                                    CancellationTokenSource cancellationToken = UploadTask[taskid];
                                    if (cancellationToken != null)
                                    {
                                        UploadTask.Remove(taskid);
                                        cancellationToken.Cancel();
                                    }
                                }
                            }
                        }
                        // Starts the next waiting upload in the slot just freed.
                        StartTask(OperaType.Upload);
                    }
                    break;
            }
            // Raised for each finish after the bookkeeping, carrying the file item and list
            // reported by the transfer.
            OnFinish(new FinishEventhandler(CloudId, taskid, fileItem, filelist, false));
        }

        /// <summary>
        /// 单文件上传下载进度回调
        /// </summary>
        /// <param name="progerss"></param>
        /// <param name="total"></param>
        /// <param name="speed"></param>
        /// <param name="taskId"></param>
        private void DropBoxload_ProgressEvent(double progerss, long total, double speed, string taskId)
        {
            // Forwards transfer progress with CloudId added.
            OnProgress(new ProgressEventhandler(CloudId, taskId, progerss, total, speed));
        }

        #region trans
        /// <summary>
        /// Takes a task that still waits for a free slot off the queue and cancels it, so its Start returns
        /// </summary>
        private void CancelWaitingTask(string taskid)
        {
            // Checks both queues, so it works whatever operaType the caller passes. The unstarted
            // task was built with this token, so canceling it moves the task to Canceled and a
            // thread blocked on its Result gets an exception instead of a bool.
            lock (this)
            {
                if (WaitUploadTask.ContainsKey(taskid))
                {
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
        /// <param name="taskid"></param>
        /// <param name="operaType"></param>
        /// <returns></returns>
        public override bool Cancel(string taskid, OperaType operaType)
        {
            // Removes the task from the wait queues under the lock first, so StartTask can no
            // longer pick it up.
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
                                CancellationTokenSource cancellationToken = UploadTask[taskid];
                                if (cancellationToken != null)
                                {
                                    UploadTask.Remove(taskid);
                                    cancellationToken.Cancel();
                                }
                            }
                        }
                    }
                    // FinishEvent fires with null file data even when the id was found in neither
                    // dictionary, and the method returns true in every case.
                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null, false));
                    // Refills a slot that may have been freed.
                    StartTask(OperaType.Upload);
                    break;
                case OperaType.Download:
                    if (DownloadTask.Count > 0)
                    {
                        lock (this)
                        {
                            if (DownloadTask.ContainsKey(taskid))
                            {
                                CancellationTokenSource cancellationToken = DownloadTask[taskid];
                                if (cancellationToken != null)
                                {
                                    DownloadTask.Remove(taskid);
                                    cancellationToken.Cancel();
                                }
                            }
                        }
                    }
                    // As for uploads, FinishEvent fires with null data and the download queue is
                    // given a chance to start the next task.
                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null, false));
                    StartTask(OperaType.Download);
                    break;
            }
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
            // Takes the same steps as Cancel: the task leaves the queues and its token is
            // canceled. Nothing is kept in this class for resuming.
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
                                CancellationTokenSource cancellationToken = UploadTask[taskid];
                                if (cancellationToken != null)
                                {
                                    UploadTask.Remove(taskid);
                                    cancellationToken.Cancel();
                                }
                            }
                        }
                    }
                    // Raises FinishEvent with null file data just as Cancel does.
                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null, false));
                    StartTask(OperaType.Upload);
                    break;

                case OperaType.Download:
                    if (DownloadTask.Count > 0)
                    {
                        lock (this)
                        {
                            if (DownloadTask.ContainsKey(taskid))
                            {
                                CancellationTokenSource cancellationToken = DownloadTask[taskid];
                                if (cancellationToken != null)
                                {
                                    DownloadTask.Remove(taskid);
                                    cancellationToken.Cancel();
                                }
                            }
                        }
                    }
                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null, false));
                    // Refills the download slot that may have been freed.
                    StartTask(OperaType.Download);
                    break;
            }
            return true;
        }
        #endregion
    }
}
