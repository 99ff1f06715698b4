/*
 * Adapts one cloud drive account to the shared Cloudbase contract. Each operation creates a helper
 * from Boxdll.BoxOperation, passes it Cloud.CloudToken, checks the response's ResponseCode text,
 * deserializes the JSON body and maps it into FileInformation or an id string. Failures are
 * reported through the Exception event rather than thrown. Transfers go through a queue: Start,
 * UploadFolder and DownLoadFolder each build an unstarted task and store it in a waiting
 * dictionary keyed by task id. StartTask then moves it into a running dictionary while fewer than
 * MAXTASK are running, and the helper's finish event frees the slot so the next queued task can
 * start. The four dictionaries are shared state guarded by lock(this); batch deletes run
 * separately on their own five-thread scheduler.
 */
using ToolHelper.SysLog;
using System;
using CloudObject;
using System.Collections.Generic;
using Clouder;
using ToolHelper.Serializa;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using CloudObject.EventHandler;
using CloudObject.Model;
using HttpLib;
using Boxdll.BoxModel;
using System.Linq;
using Boxdll.BoxOperation;
using System.Threading.Tasks.Schedulers;

namespace Boxdll
{
    public class BoxManager : Cloudbase
    {
        /// <summary>
        /// Raised with the response code and body whenever a call returns a non-success code.
        /// Callers learn of failures here because most methods return null, "" or false instead of
        /// throwing.
        /// </summary>
        public override event Action<ExceptionEventHandler> Exception;
        /// <summary>
        /// Forwarded from the upload and download helpers by Boxload_ProgressEvent, tagged with
        /// CloudId.
        /// </summary>
        public override event Action<ProgressEventhandler> Progress;
        /// <summary>
        /// Raised when a transfer finishes through Boxload_FinishedEvent, and also by Cancel and
        /// Pause with null file data.
        /// </summary>
        public override event Action<FinishEventhandler> FinishEvent;
        /// <summary>
        /// Receives every search page result, including the empty "no more pages" reply and error
        /// replies.
        /// </summary>
        public override event Action<SearchEventHandler> SearchCallback;
        /// <summary>
        /// Raised once per file by the batch delete tasks, or once with null when DeleteList gets
        /// an empty or null list.
        /// </summary>
        public override event Action<FileInformation> DeletelistCallback;
        /// <summary>
        /// Running uploads keyed by task id. StartTask adds entries; finish, Cancel and Pause
        /// remove them and cancel the stored source. Guarded by lock(this).
        /// </summary>
        public Dictionary<string, CancellationTokenSource> UploadTask = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Queued uploads keyed by task id that are not yet started. A duplicate id is rejected by
        /// the method that queues it.
        /// </summary>
        public Dictionary<string, TaskModel> WaitUploadTask = new Dictionary<string, TaskModel>();
        /// <summary>
        /// Running downloads keyed by task id, managed the same way as UploadTask.
        /// </summary>
        public Dictionary<string, CancellationTokenSource> DownloadTask = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Queued downloads keyed by task id, waiting for a free slot in DownloadTask.
        /// </summary>
        public Dictionary<string, TaskModel> WaitDownloadTask = new Dictionary<string, TaskModel>();
        /// <summary>
        /// Upper bound on running tasks, counted separately for uploads and downloads, so up to 10
        /// of each can run at once.
        /// </summary>
        private int MAXTASK = 10;
        /// <summary>
        /// User cloud id
        /// </summary>
        public override string CloudId { get; set; }

        /// <summary>
        /// Cloud information
        /// </summary>
        public override CloudInfo Cloud { get; set; }

        /// <summary>
        /// Cloud drive information
        /// </summary>
        public override DriverInformation DriverInfo { get; set; }

        /// <summary>
        /// Each On* method raises its event only if something is subscribed, so calls are harmless
        /// without listeners.
        /// </summary>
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
        private void OnDeletelistCallback(FileInformation obj)
        {
            DeletelistCallback?.Invoke(obj);
        }

        /// <summary>
        /// Search cloud drive
        /// </summary>
        /// <param name="searchCloud"></param>
        public override void SearchText(SearchCloudDrive searchCloud)
        {
            // An empty search text returns without any callback, so the caller gets no reply at
            // all for it.
            if (string.IsNullOrEmpty(searchCloud.SearchText))
            {
                return;
            }
            // IsNextPage false means earlier calls already fetched the last page; the else branch
            // answers with a null list.
            if (searchCloud.IsNextPage)
            {
                var search = new BoxFileSearch();
                // NextLink is sent before it is normalized below, so the first request carries
                // whatever NextLink was (possibly empty).
                var response = search.SearchText(Cloud.CloudToken, searchCloud.SearchText, searchCloud.Limit, searchCloud.NextLink);
                if (response != null)
                {
                    if (response.ResponseCode == "OK")
                    {
                        // NextLink holds a numeric offset as text; empty is treated as offset 0 so
                        // int.Parse below succeeds.
                        if (string.IsNullOrEmpty(searchCloud.NextLink))
                        {
                            searchCloud.NextLink = "0";
                        }
                        var searchResult = SerializerHelper.DeserializeObject<SearchList>(response.ResponseBody);
                        // Next offset is the current offset plus the page size. For example, Limit
                        // 100 and NextLink "200" give 300; with total_count 250, 300 >= 250 ends
                        // paging and NextLink becomes "300".
                        var havePage = searchCloud.Limit + int.Parse(searchCloud.NextLink);
                        if (havePage >= searchResult.total_count)
                        {
                            searchCloud.IsNextPage = false;
                        }
                        searchCloud.NextLink = havePage.ToString();
                        var fileList = new List<FileInformation>();
                        // Null or empty entries still produce a callback, with an empty list
                        // rather than null.
                        if (searchResult.entries != null && searchResult.entries.Count > 0)
                        {
                            foreach (var item in searchResult.entries)
                            {
                                var file = new FileInformation
                                {
                                    FileId = item.id,
                                    FileName = item.name,
                                    FileSize = item.size,
                                    ParentId = item.parent.id,
                                    CreatedDateTime = item.created_at,
                                    LastModifiedDateTime = item.modified_at,
                                };
                                // Only the type text "folder" marks a folder; any other type is
                                // treated as a file.
                                if (item.type == "folder")
                                {
                                    file.IsFolder = true;
                                }
                                else
                                {
                                    file.IsFolder = false;
                                }
                                fileList.Add(file);
                            }
                        }
                        // The last constructor argument is true here; the null-response branch
                        // below passes false.
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, fileList, searchCloud.SearchFolder, true));
                    }
                    else
                    {
                        // A non-OK code is reported twice: once as an exception event and once as
                        // a search callback flagged IsError with a null list.
                        OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true) { IsError = true });
                    }
                }
                else
                {
                    OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, false) { IsError = true });
                }
            }
            else
            {
                // Paging already ended, so a null list with IsNextPage false tells the listener
                // there is nothing more.
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true));
            }
        }

        /// <summary>
        /// Search files based on name and size
        /// </summary>
        /// <param name="searchModel"></param>

        public override void Search(SearchCloudDrive searchModel)
        {
            var searchCloud = searchModel;
            if (string.IsNullOrEmpty(searchCloud.SearchText))
            {
                return;
            }
            if (searchCloud.IsNextPage)
            {
                var search = new BoxFileSearch();
                var response = search.SearchFile(Cloud.CloudToken, searchCloud.SearchText, searchCloud.Limit, searchCloud.NextLink);
                if (response != null)
                {
                    if (response.ResponseCode == "OK")
                    {
                        if (string.IsNullOrEmpty(searchCloud.NextLink))
                        {
                            searchCloud.NextLink = "0";
                        }
                        var searchResult = SerializerHelper.DeserializeObject<SearchList>(response.ResponseBody);
                        // Same offset arithmetic as SearchText: offset plus Limit, compared
                        // against total_count to decide whether another page exists.
                        var havePage = searchCloud.Limit + int.Parse(searchCloud.NextLink);
                        if (havePage >= searchResult.total_count)
                        {
                            searchCloud.IsNextPage = false;
                        }
                        searchCloud.NextLink = havePage.ToString();
                        var fileList = new List<FileInformation>();
                        if (searchResult.entries != null && searchResult.entries.Count > 0)
                        {
                            foreach (var item in searchResult.entries)
                            {
                                var file = new FileInformation
                                {
                                    FileId = item.id,
                                    FileName = item.name,
                                    FileSize = item.size,
                                    ParentId = item.parent.id,
                                    CreatedDateTime = item.created_at,
                                    LastModifiedDateTime = item.modified_at,
                                };
                                if (item.type == "folder")
                                {
                                    file.IsFolder = true;
                                }
                                else
                                {
                                    file.IsFolder = false;
                                }
                                fileList.Add(file);
                            }
                        }
                        // The callback omits the last argument that SearchText passes as true.
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, fileList, searchCloud.SearchFolder));
                    }
                    else
                    {
                        OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder) { IsError = true });
                    }
                }
                else
                {
                    // A null response, which probably means the request itself failed, is flagged
                    // IsError and, unlike in SearchText, passes true.
                    OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true) { IsError = true });
                }
            }
            else
            {
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder));
            }
        }

        /// <summary>
        /// Traversal
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public override List<FileInformation> SearchforTraverse(string folderId)
        {
            // Makes a single request with no offset or limit handling, so the result is whatever
            // that one response holds.
            var search = new BoxFileSearch();
            var response = search.SearchTraverse(Cloud.CloudToken, folderId);
            if (response != null && response.ResponseCode == "OK")
            {
                var searchResult = SerializerHelper.DeserializeObject<SearchList>(response.ResponseBody);
                if (searchResult.entries != null)
                {
                    var fileList = new List<FileInformation>();
                    foreach (var item in searchResult.entries)
                    {
                        var file = new FileInformation
                        {
                            FileId = item.id,
                            FileName = item.name,
                            FileSize = item.size,
                            ParentId = item.parent.id,
                            CreatedDateTime = item.created_at,
                            LastModifiedDateTime = item.modified_at,
                        };
                        if (item.type == "folder")
                        {
                            file.IsFolder = true;
                        }
                        else
                        {
                            file.IsFolder = false;
                        }
                        fileList.Add(file);
                    }
                    // An OK response with an empty entries array returns an empty list, not null.
                    return fileList;
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
                }
            }


            return null;
        }
        /// <summary>
        /// Query related information based on ID
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public override FileInformation SearchInfo(string folderId)
        {
            var search = new BoxFileSearch();
            var response = search.SearchInfo(Cloud.CloudToken, folderId);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    try
                    {
                        // Deserialization or mapping failures, such as a missing parent, are
                        // logged with the stack trace and end in null rather than an exception.
                        var searchResult = SerializerHelper.DeserializeObject<EntriesItem>(response.ResponseBody);
                        if (searchResult != null)
                        {
                            return new FileInformation()
                            {
                                ParentId = searchResult.parent.id,
                                FileName = searchResult.name,
                                FileId = searchResult.id
                            };
                        }
                    }
                    catch (Exception e)
                    {
                        LogMessager.WriteInfo("Box search info error : " + e.StackTrace);
                    }
                }
                else
                {
                    // Non-OK codes go to the exception event; a null response returns null
                    // silently.
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
                }
            }

            return null;
        }

        /// <summary>
        /// Query thumbnail
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="suffix"></param>
        /// <param name="thumbnailSize"></param>
        /// <returns></returns>
        public override byte[] GetThumbnails(string fileId, string suffix, ThumbnailSize thumbnailSize)
        {
            var height = 0;
            var width = 0;
            // A thumbnailSize outside the three listed values leaves height and width at 0, and
            // they are passed on as is.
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
            var thumbnail = new BoxGetThumbnail();
            var response = thumbnail.GetThumbnails(Cloud.CloudToken, fileId, suffix, height, width);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    // Returns the body as bytes; ResponseBody is used only for the error report.
                    return response.ResponseByte;
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                }
            }
            return null;
        }

        /// <summary>
        /// Create new folder
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="foldername"></param>
        /// <returns></returns>
        public override string CreateFolder(string fileInfo, string foldername)
        {
            var create = new BoxCreateFile();
            var response = create.CreateFolder(Cloud.CloudToken, fileInfo, foldername);
            if (response != null)
            {
                try
                {
                    // Creation succeeds only on the "Created" code; an "OK" code is treated as a
                    // failure here.
                    if (response.ResponseCode == "Created")
                    {
                        var createFolder = SerializerHelper.DeserializeObject<CreateFolder>(response.ResponseBody);
                        return createFolder.id;
                    }
                    else
                    {
                        OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
                    }
                }
                catch (Exception e)
                {
                    LogMessager.WriteInfo("Box Create Exception : " + e.StackTrace);
                    // Unlike the other methods here, a deserialization failure is logged and then
                    // rethrown to the caller.
                    throw;
                }
            }
            return "";
        }

        /// <summary>
        /// One deletion method
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public override bool Delete(string fileInfo)
        {
            return false;
        }
        /// <summary>
        /// Single delete function
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="isFolder"></param>
        /// <returns></returns>
        public override bool DivDelete(string fileId, bool isFolder)
        {
            var delete = new BoxDeleteFile();
            var response = delete.DeleteFileOrFolder(Cloud.CloudToken, fileId, isFolder);
            if (response != null)
            {
                // Only "NoContent" counts as success; any other code raises the exception event
                // and returns false.
                if (response.ResponseCode == "NoContent")
                {
                    return true;
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
                }
            }
            return false;
        }
        /// <summary>
        /// Batch deletion method
        /// </summary>
        /// <param name="fileList"></param>
        /// <param name="RefreshcloudToken"></param>

        public override void DeleteList(List<FileInformation> fileList, Action<string> RefreshcloudToken)
        {
            if (fileList != null && fileList.Count > 0)
            {
                // A new scheduler per call caps this batch at 5 concurrent deletes; separate
                // DeleteList calls do not share the cap.
                var scheduler = new LimitedConcurrencyLevelTaskScheduler(5);
                foreach (var file in fileList)
                {

                    // The caller's callback runs with CloudId before each file is scheduled, on
                    // the calling thread, in list order.
                    RefreshcloudToken(CloudId);
                    DoTask(file, scheduler);
                }

            }
            else
            {
                OnDeletelistCallback(null);
            }
        }

        /// <summary>
        /// Queues DivDelete for one file on the given scheduler. The outcome goes into
        /// file.delStatus as "True" or "False" before the file is passed to DeletelistCallback.
        /// </summary>
        public void DoTask(FileInformation file, TaskScheduler scheduler)
        {
            Task.Factory.StartNew(obj =>
             {
                 var del = DivDelete(file.FileId, file.IsFolder);
                 // A false result, meaning the server refused or the response was null, still
                 // completes normally and is not retried.
                 file.delStatus = del.ToString();
                 OnDeletelistCallback(file);
             }, file, CancellationToken.None, TaskCreationOptions.None, scheduler).ContinueWith((t, obj) =>
             {
                 // Only a task that faulted or was canceled, for example because DivDelete threw,
                 // is rescheduled on the same scheduler. No retry count is kept, so a delete that
                 // keeps throwing keeps being rescheduled.
                 if (t.Status != TaskStatus.RanToCompletion)
                 {
                     DoTask(file, scheduler);
                 }
             }, file);
        }

        /// <summary>
        /// Move Method
        /// </summary>
        /// <param name="source"></param>
        /// <param name="des"></param>
        /// <returns></returns>
        public override string MoveFile(FileInformation source, string des)
        {
            var move = new BoxMoveFile();
            var response = move.MovingFile(Cloud.CloudToken, source, des);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    try
                    {
                        var result = SerializerHelper.DeserializeObject<CreateFolder>(response.ResponseBody);
                        return result.id;
                    }
                    catch (Exception e)
                    {
                        LogMessager.WriteInfo("Box move error : " + e.StackTrace);

                    }

                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
                }
            }
            return "";
        }
        public override string CopyFile(string src, string des, string name)
        {
            return "";
        }
        /// <summary>
        /// Copies src into des under name and returns the new item's id on "Created", otherwise "".
        /// Parse failures are logged only, and non-success codes raise the exception event.
        /// </summary>
        public override string DivCopy(string src, string des, string name, bool isFolder)
        {
            var copy = new BoxCopyFile();
            var response = copy.CopyFile(Cloud.CloudToken, src, des, name, isFolder);
            if (response != null)
            {
                if (response.ResponseCode == "Created")
                {
                    try
                    {
                        var result = SerializerHelper.DeserializeObject<EntriesItem>(response.ResponseBody);
                        return result.id;
                    }
                    catch (Exception e)
                    {
                        LogMessager.WriteInfo("Box copy error : " + e.StackTrace);
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));
                }
            }
            return "";
        }
        public override string ReNameFile(string fileInfo, string newName)
        {
            return "";
        }
        /// <summary>
        /// Renames the item and returns its id from the "OK" response, or "" on any failure.
        /// isFolder lets the helper choose the folder or file endpoint.
        /// </summary>
        public override string DivRename(string fileId, string newName, bool isFolder)
        {
            var rename = new BoxRenameFile();
            var response = rename.RenameFile(Cloud.CloudToken, fileId, newName, isFolder);
            if (response != null)
            {
                if (response.ResponseCode == "OK")
                {
                    try
                    {
                        var result = SerializerHelper.DeserializeObject<CreateFolder>(response.ResponseBody);
                        return result.id;
                    }
                    catch (Exception e)
                    {
                        LogMessager.WriteInfo("Box rename error : " + e.StackTrace);

                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", response.ResponseCode, response.ResponseBody));
                }

            }
            return "";

        }
        /// <summary>
        /// Get user information
        /// </summary>
        public override void GetUserInfo()
        {
            var userInfo = new BoxUserInfo();
            var userResponse = userInfo.GetUserInfo(Cloud.CloudToken);
            if (userResponse != null)
            {
                if (userResponse.ResponseCode == "OK")
                {
                    try
                    {
                        var result = SerializerHelper.DeserializeObject<UserInformation>(userResponse.ResponseBody);
                        var driverInfo = new DriverInformation()
                        {
                            userDisplayName = result.name,
                            quotaTotal = result.space_amount,
                            quotaUsed = result.space_used//Use capacity
                        };
                        DriverInfo = driverInfo;
                    }
                    catch (Exception e)
                    {
                        LogMessager.WriteInfo("Box userinfo error : " + e.StackTrace);
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", userResponse.ResponseCode, userResponse.ResponseBody));
                }
            }

        }

        /// <summary>
        /// Start Method
        /// </summary>
        /// <param name="source">Operation Object</param>
        /// <param name="target">Target object</param>
        /// <param name="operaType">operation type</param>
        /// <param name="taskId">operation of guid</param>
        /// <returns></returns>
        public override bool Start(FileInformation source, string target, OperaType operaType, string taskId)
        {
            var operbool = false;
            if (source == null)
            {
                LogMessager.WriteInfo($"Box {operaType.ToString()} source is null");
                return false;
            }
            // Each call gets its own token source; it is stored with the task so Cancel, Pause and
            // the finish handler can cancel it by task id.
            var cts = new CancellationTokenSource();
            var ct = cts.Token;
            switch (operaType)
            {
                case OperaType.Upload:
                    {
                        var boxUpload = new BoxUploadFile();
                        // Handlers are attached before the task can start, so the first progress
                        // report and the finish notification reach this manager.
                        boxUpload.ProgressEvent += Boxload_ProgressEvent;
                        boxUpload.FinishedEvent += Boxload_FinishedEvent;
                        // The outer task is created but not started; its result is the helper's
                        // inner task, which is unwrapped below. It runs only when StartTask calls
                        // Start on it.
                        var task = new Task<Task<bool>>(async () => await boxUpload.UpLoadFile(Cloud.CloudToken, source, target, taskId, ct), ct);
                        var uploadtask = new TaskModel
                        {
                            cancellationTokenSource = cts,
                            task = task
                        };
                        lock (this)
                        {
                            // The duplicate check and the insert share one lock, so two callers
                            // with the same taskId cannot both queue it. The later one gets false,
                            // and its helper is never run.
                            if (!WaitUploadTask.ContainsKey(taskId))
                            {
                                WaitUploadTask.Add(taskId, uploadtask);
                            }
                            else
                            {
                                return false;
                            }

                        }
                        // StartTask starts at most one waiting upload, and not necessarily this
                        // one. If the running limit is reached or another entry is picked, this
                        // task waits for a later StartTask call.
                        StartTask(OperaType.Upload);
                        // The outer Result blocks until the task has been started and returned its
                        // inner task; the inner Result then blocks until the transfer finishes.
                        operbool = task.Result.Result;
                    }
                    break;
                case OperaType.Download:
                    {
                        var boxDownload = new BoxDownloadFile();
                        boxDownload.ProgressEvent += Boxload_ProgressEvent;
                        boxDownload.FinishedEvent += Boxload_FinishedEvent;
                        // Same queue and blocking pattern as the upload case, using the download
                        // dictionaries and DownloadFile.
                        var task = new Task<Task<bool>>(async () => await boxDownload.DownloadFile(Cloud.CloudToken, source, target, taskId, ct), ct);
                        var downloadTask = new TaskModel
                        {
                            cancellationTokenSource = cts,
                            task = task
                        };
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
                        operbool = task.Result.Result;
                    }
                    break;
            }
            return operbool;
        }
        /// <summary>
        /// Upload Folder
        /// </summary>
        /// <param name="uploaditem">Source file</param>
        /// <param name="uploadList">File upload directory</param>
        /// <param name="totalSize"></param>
        /// <param name="loadsize"></param>
        /// <param name="taskId"></param>
        /// <param name="cts"></param>
        /// <returns></returns>
        public override bool UploadFolder(FileInformation uploaditem, List<FileInformation> uploadList, long totalSize, long loadsize, string taskId, CancellationTokenSource cts)
        {
            var ct = cts.Token;
            var boxUpload = new BoxUploadFile();
            boxUpload.ProgressEvent += Boxload_ProgressEvent;
            boxUpload.FinishedEvent += Boxload_FinishedEvent;
            var task = new Task<Task<bool>>(async () => await boxUpload.UpLoadFilelists(Cloud.CloudToken, uploaditem, uploadList, totalSize, loadsize, taskId, ct), ct);
            var uploadtask = new TaskModel
            {
                cancellationTokenSource = cts,
                task = task
            };
            lock (this)
            {
                // A taskId already waiting returns false at once, leaving cts untouched and
                // nothing queued.
                if (!WaitUploadTask.ContainsKey(taskId))
                {
                    WaitUploadTask.Add(taskId, uploadtask);
                }
                else
                {
                    return false;
                }

            }
            StartTask(OperaType.Upload);
            // Blocks through both task layers, as in Start, and returns the helper's result.
            return task.Result.Result;
        }
        /// <summary>
        /// Download Folder
        /// </summary>
        /// <param name="downloaditem"></param>
        /// <param name="downlist"></param>
        /// <param name="totalSize"></param>
        /// <param name="loadsize"></param>
        /// <param name="taskId"></param>
        /// <param name="cts"></param>
        /// <returns></returns>
        public override bool DownLoadFolder(FileInformation downloaditem, List<FileInformation> downlist, long totalSize, long loadsize, string taskId, CancellationTokenSource cts)
        {
            var ct = cts.Token;
            var boxDownloadFolder = new BoxDownloadFile();
            boxDownloadFolder.ProgressEvent += Boxload_ProgressEvent;
            boxDownloadFolder.FinishedEvent += Boxload_FinishedEvent;
            var task = new Task<Task<bool>>(async () => await boxDownloadFolder.DownloadFolder(Cloud.CloudToken, downloaditem, downlist, totalSize, loadsize, taskId, ct), ct);
            var downloadTask = new TaskModel
            {
                cancellationTokenSource = cts,
                task = task
            };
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
            return task.Result.Result;
        }
        /// <summary>
        /// Start and control multithreading
        /// </summary>
        /// <param name="operaType"></param>

        private void StartTask(OperaType operaType)
        {
            switch (operaType)
            {
                case OperaType.Upload:
                    lock (this)
                    {
                        if (UploadTask.Count < MAXTASK && WaitUploadTask.Count > 0)
                        {
                            try
                            {
                                // First takes whichever entry the dictionary enumerates first,
                                // which is not guaranteed to be the earliest queued.
                                var dic = WaitUploadTask.First();
                                // The entry leaves the waiting queue before Start is called, so if
                                // Start throws, for example on a task already canceled, it is
                                // logged and not put back.
                                WaitUploadTask.Remove(dic.Key);
                                dic.Value.task.Start();
                                // A running task with the same id is not overwritten, so the
                                // existing token source stays registered.
                                if (!UploadTask.ContainsKey(dic.Key))
                                {
                                    UploadTask.Add(dic.Key, dic.Value.cancellationTokenSource);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogMessager.WriteInfo("box upload start task exception : " + ex.StackTrace);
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
                                // Same selection and start rules as the upload branch, applied to
                                // the download dictionaries.
                                var dic = WaitDownloadTask.First();
                                WaitDownloadTask.Remove(dic.Key);
                                dic.Value.task.Start();
                                if (!DownloadTask.ContainsKey(dic.Key))
                                {
                                    DownloadTask.Add(dic.Key, dic.Value.cancellationTokenSource);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogMessager.WriteInfo("box download start task exception: " + ex.StackTrace);
                            }

                        }
                    }

                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Called by the helpers when a transfer ends. It removes the task from the running
        /// dictionary, cancels its token source, starts the next waiting task of that kind, and
        /// then raises FinishEvent, which is raised even for unknown operaType text.
        /// </summary>
        private void Boxload_FinishedEvent(string taskid, string operaType, FileInformation fileItem, List<FileInformation> uploadlist)
        {
            switch (operaType)
            {
                // The operation kind arrives as text, so only the exact strings "Download" and
                // "Upload" free a slot.
                case "Download":
                    lock (this)
                    {
                        if (DownloadTask.Count > 0)//Task count greater than 0
                        {
                            // The inner lock is on the same object and is re-entrant, so it does
                            // not block the thread already holding it.
                            lock (this)
                            {
                                if (DownloadTask.ContainsKey(taskid))//Does the task exist
                                {
                                    var cts = DownloadTask[taskid];
                                    if (cts != null)
                                    {
                                        // Removal happens before Cancel, so StartTask below sees
                                        // the freed slot.
                                        DownloadTask.Remove(taskid);
                                        cts.Cancel();//Terminate Task
                                    }
                                }
                            }

                        }
                    }
                    // Runs after the lock is released and fills the slot this task just vacated.
                    StartTask(OperaType.Download);
                    break;
                case "Upload":
                    lock (this)
                    {
                        if (UploadTask.Count > 0)//Task count greater than 0
                        {
                            lock (this)
                            {
                                if (UploadTask.ContainsKey(taskid))//Does the task exist
                                {
                                    var cts = UploadTask[taskid];
                                    if (cts != null)
                                    {
                                        UploadTask.Remove(taskid);
                                        cts.Cancel();//Terminate Task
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

            // Listeners get the finished file and the list the helper passed, both possibly null
            // depending on the helper.
            OnFinish(new FinishEventhandler(CloudId, taskid, fileItem, uploadlist));

        }
        /// <summary>
        /// Forwards helper progress with this manager's CloudId added so listeners can tell
        /// accounts apart.
        /// </summary>
        private void Boxload_ProgressEvent(double progerss, long total, double speed, string taskId)
        {
            OnProgress(new ProgressEventhandler(CloudId, taskId, progerss, total, speed));
        }
        /// <summary>
        /// Cancel the method
        /// </summary>
        /// <param name="taskid">Task id</param>
        /// <param name="operaType">Operation</param>
        /// <returns></returns>


        public override bool Cancel(string taskid, OperaType operaType)
        {
            // A waiting upload with this id is removed and canceled whatever operaType says.
            lock (this)
            {
                if (WaitUploadTask.ContainsKey(taskid))
                {
                    WaitUploadTask[taskid].cancellationTokenSource.Cancel();
                    WaitUploadTask.Remove(taskid);
                }
            }
            switch (operaType)
            {
                case OperaType.Upload:
                    // The count check runs outside the lock; the ContainsKey check inside the lock
                    // is what decides whether a running upload is removed.
                    if (UploadTask.Count > 0)//Task count greater than 0
                    {
                        lock (this)
                        {
                            if (UploadTask.ContainsKey(taskid))//Does the task exist
                            {
                                var cts = UploadTask[taskid];
                                if (cts != null)
                                {
                                    UploadTask.Remove(taskid);
                                    cts.Cancel();//Terminate Task
                                }
                            }
                        }

                    }
                    // FinishEvent fires even when nothing matched taskid, so listeners may see a
                    // finish for an id that was never queued.
                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                    StartTask(OperaType.Upload);
                    break;
                case OperaType.Download:
                    if (DownloadTask.Count > 0)//Task count greater than 0
                    {
                        // The waiting download is removed here only when at least one download is
                        // running; with none running it stays queued.
                        lock (this)
                        {
                            if (WaitDownloadTask.ContainsKey(taskid))
                            {
                                WaitDownloadTask[taskid].cancellationTokenSource.Cancel();
                                WaitDownloadTask.Remove(taskid);
                            }
                            if (DownloadTask.ContainsKey(taskid))//Does the task exist
                            {
                                var cts = DownloadTask[taskid];
                                if (cts != null)
                                {
                                    DownloadTask.Remove(taskid);
                                    // Cancel only signals the token; the helper's own checks of it
                                    // decide when the transfer actually stops.
                                    cts.Cancel();//Terminate Task
                                }
                            }
                        }

                    }
                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                    StartTask(OperaType.Download);
                    break;
            }
            return true;
        }
        /// <summary>
        /// Pause Method
        /// </summary>
        /// <param name="taskid">Task id</param>
        /// <param name="operaType">Operation</param>
        /// <returns></returns>
        public override bool Pause(string taskid, OperaType operaType)
        {
            lock (this)
            {
                if (WaitUploadTask.ContainsKey(taskid))
                {
                    WaitUploadTask[taskid].cancellationTokenSource.Cancel();
                    WaitUploadTask.Remove(taskid);
                }
            }
            switch (operaType)
            {
                case OperaType.Upload:
                    if (UploadTask.Count > 0)//Task count greater than 0
                    {
                        lock (this)
                        {
                            if (UploadTask.ContainsKey(taskid))//Does the task exist
                            {
                                var cts = UploadTask[taskid];
                                if (cts != null)
                                {
                                    UploadTask.Remove(taskid);
                                    cts.Cancel();//Terminate Task
                                }
                            }
                        }

                    }
                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                    StartTask(OperaType.Upload);
                    break;
                case OperaType.Download:
                    // Unlike Cancel, the waiting download is removed whether or not any download
                    // is running.
                    lock (this)
                    {
                        if (WaitDownloadTask.ContainsKey(taskid))
                        {
                            WaitDownloadTask[taskid].cancellationTokenSource.Cancel();
                            WaitDownloadTask.Remove(taskid);
                        }
                    }
                    if (DownloadTask.Count > 0)//Task count greater than 0
                    {
                        lock (this)
                        {
                            if (DownloadTask.ContainsKey(taskid))//Does the task exist
                            {
                                var cts = DownloadTask[taskid];
                                if (cts != null)
                                {
                                    DownloadTask.Remove(taskid);
                                    cts.Cancel();//Terminate Task
                                }
                            }
                        }

                    }
                    // As in Cancel, FinishEvent is raised with null file data, whether or not a
                    // task matched taskid.
                    OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                    StartTask(OperaType.Download);
                    break;
            }
            return true;
        }
    }
}
