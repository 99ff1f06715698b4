/*
 * Adapts the Cloudbase operations to Google Drive: each public method creates a request helper,
 * sends it with Cloud.CloudToken, and turns the HttpResponse into a return value or a raised
 * event. A response counts as success by its ResponseCode text: "OK" for most calls and
 * "NoContent" for Delete. Other codes raise Exception with the code and body, and most methods
 * then return an empty string, false or null. Uploads and downloads go through a two-stage queue:
 * Start, UploadFolder and DownloadFolder add an unstarted task to a waiting dictionary, StartTask
 * moves one entry into a running dictionary while fewer than MAXTASK run, and the finish, Cancel
 * and Pause paths free a slot and call StartTask again. The four task dictionaries are shared
 * across threads and are read and changed under lock(this).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ToolHelper;


using Clouder;
using HttpLib;
using CloudObject;
using System.Threading;
using System.Collections.Concurrent;
using System.Threading.Tasks.Schedulers;
using CloudObject.Model;
using ToolHelper.Serializa;
using GoogleDrivedll.GoogleDriveOperation;
using ToolHelper.Netword;
using ToolHelper.SQLOperation;
using CloudObject.EventHandler;
using GoogleDrivedll.GoogleDriveModel;
using GoogleDrivedll.CloudInfoEncryp;

namespace GoogleDrivedll
{
    /// <summary>
    /// google drive network request adapter
    /// </summary>
    public class GoogleDriveManager : Cloudbase
    {
        /// <summary>
        /// the max of upload or download task in googledrive cloud account
        /// </summary>
        private int MAXTASK = 10;

        /// <summary>
        /// Running uploads keyed by task id, holding each one's cancellation source. StartTask
        /// compares its Count with MAXTASK. Entries leave it in GoogleLoadFile_FinishedEvent,
        /// Cancel and Pause, and each removal frees one slot.
        /// </summary>
        public Dictionary<string, CancellationTokenSource> UploadTask = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Uploads created but not yet started, keyed by task id. Start and UploadFolder refuse a
        /// task id already present here by returning false. StartTask takes whichever entry First()
        /// yields, so the start order is the dictionary's enumeration order.
        /// </summary>
        public Dictionary<string, TaskModel> WaitUploadTask = new Dictionary<string, TaskModel>();
        /// <summary>
        /// Running downloads keyed by task id. This works like UploadTask but is counted against
        /// MAXTASK separately, so up to MAXTASK uploads and MAXTASK downloads can run at the same
        /// time.
        /// </summary>
        public Dictionary<string, CancellationTokenSource> DownloadTask = new Dictionary<string, CancellationTokenSource>();
        /// <summary>
        /// Downloads waiting for a free slot. Start and DownLoadFolder fill it, and StartTask and
        /// CancelWaitingTask drain it.
        /// </summary>
        public Dictionary<string, TaskModel> WaitDownloadTask = new Dictionary<string, TaskModel>();

        /// <summary>
        /// cloud' id
        /// </summary>
        public override string CloudId { get; set; }

        /// <summary>
        /// cloud drive
        /// </summary>
        public override CloudInfo Cloud { get; set; }

        /// <summary>
        /// cloud information
        /// </summary>
        public override DriverInformation DriverInfo { get; set; }

 



        /// <summary>
        /// callback of exception
        /// </summary>
        public override event Action<ExceptionEventHandler> Exception;

        /// <summary>
        /// progress callback of uploding file and download file
        /// </summary>
        public override event Action<ProgressEventhandler> Progress;

        /// <summary>
        /// Raised when a transfer finishes, and also by Cancel and Pause. In those two cases the
        /// file item and the list are null.
        /// </summary>
        public override event Action<FinishEventhandler> FinishEvent;


        /// <summary>
        /// search result come back
        /// </summary>
        public override event Action<SearchEventHandler> SearchCallback;

        /// <summary>
        /// callback of each deleted item
        /// </summary>
        public override event Action<FileInformation> DeletelistCallback;

        /// <summary>
        /// callback of progress
        /// </summary>
        /// <param name="obj"></param>
        private void OnProgress(ProgressEventhandler obj)
        {
            // The null check skips the call when nobody has subscribed, because invoking a null
            // delegate would throw NullReferenceException.
            if (this.Progress != null)
            {
                this.Progress(obj);
            }
        }

        /// <summary>
        /// callback of exception
        /// </summary>
        /// <param name="obj"></param>
        private void OnException(ExceptionEventHandler obj)
        {
            if (this.Exception != null)
            {
                this.Exception(obj);
            }
        }

        /// <summary>
        /// callback of finished action
        /// </summary>
        /// <param name="obj"></param>
        private void OnFinish(FinishEventhandler obj)
        {
            if (this.FinishEvent != null)
            {
                this.FinishEvent(obj);
            }
        }

        /// <summary>
        /// callback of seraching
        /// </summary>
        /// <param name="obj"></param>
        private void OnSearchCallBack(SearchEventHandler obj)
        {
            if (this.SearchCallback != null)
            {
                this.SearchCallback(obj);
            }
        }

        /// <summary>
        /// callback of deleting list
        /// </summary>
        /// <param name="obj"></param>
        private void OnDeletelistCallback(FileInformation obj)
        {
            // DeleteList passes null here to tell subscribers that there was nothing to delete.
            if (this.DeletelistCallback != null)
            {
                this.DeletelistCallback(obj);
            }
        }



        /// <summary>
        /// search file by text
        /// </summary>
        /// <param name="searchModel"></param>
        public override void Search(SearchCloudDrive searchModel)
        {
            // An empty search text is never sent. Instead the callback reports an error with no
            // results and no next page.
            if (string.IsNullOrEmpty(searchModel.SearchText))
            {
                searchModel.IsNextPage = false;
                OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder)
                {
                    IsError = true
                });
            }
            else
            {
                GoogleDriveSearchfile googleSearch = new GoogleDriveSearchfile();
                List<FileInformation> fileItemList = new List<FileInformation>();
                // NextLink holds the page token saved by the previous call on the same model, so
                // calling again with that model continues from where the last page ended.
                HttpResponse responseList = googleSearch.SearchFile(Cloud.CloudToken, searchModel.SearchText, searchModel.Limit, searchModel.NextLink);
                if (responseList != null)
                {
                    if (responseList.ResponseCode == "OK")
                    {
                        try
                        {
                            GoogleSearchRoot catalogList = ToolHelper.Serializa.SerializerHelper.DeserializeObject<GoogleSearchRoot>(responseList.ResponseBody);
                            // Writing nextPageToken back into the model lets the next call
                            // continue. An empty token ends paging. This method only ever clears
                            // IsNextPage and never sets it to true, so otherwise it keeps the
                            // value the caller passed in.
                            searchModel.NextLink = catalogList.nextPageToken;
                            if (string.IsNullOrEmpty(searchModel.NextLink))
                            {
                                searchModel.IsNextPage = false;
                            }
                            fileItemList = this.SearchDeserializeObject(catalogList.files);
                        }
                        catch (Exception ex)
                        {
                            ToolHelper.SysLog.LogMessager.WriteInfo("google Search text Exception : " + ex.StackTrace);

                        }
                        finally
                        {
                            OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, fileItemList, searchModel.SearchFolder));
                        }
                    }
                    else
                    {
                        // For a non-OK status, subscribers first get an error search callback and
                        // then the Exception event with the raw code and body.
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder)
                        {
                            IsError = true
                        });
                        OnException(new ExceptionEventHandler(CloudId, "", responseList.ResponseCode, responseList.ResponseBody));
                    }
                    return;
                }
                // A null response (no HTTP result at all) reaches this point and is reported as an
                // error. Only this branch of Search passes the fifth constructor argument.
                OnSearchCallBack(new SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder, true)
                {
                    IsError = true
                });
               
            }
        }


        /// <summary>
        /// search file by text
        /// </summary>
        /// <param name="searchCloud"></param>
        public override void SearchText(SearchCloudDrive searchCloud)
        {
            if (string.IsNullOrEmpty(searchCloud.SearchText))
            {
                searchCloud.IsNextPage = false;
                // Same empty-text rule as Search, but every callback in this method except the
                // null-response one passes the fifth argument as true.
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true)
                {
                    IsError = true
                });
            }
            else
            {
                GoogleDriveSearchfile googleSearch = new GoogleDriveSearchfile();
                HttpResponse response = googleSearch.SearchText(Cloud.CloudToken, searchCloud.SearchText, searchCloud.Limit, searchCloud.NextLink);
                if (response != null)
                {
                    if (response.ResponseCode == "OK")
                    {
                        // This starts as null rather than an empty list, so a deserialization
                        // failure is reported with a null list. Search reports an empty one in
                        // that case.
                        List<FileInformation> fileItemList = null;
                        try
                        {
                            GoogleSearchRoot catalogList = ToolHelper.Serializa.SerializerHelper.DeserializeObject<GoogleSearchRoot>(response.ResponseBody);
                            searchCloud.NextLink = catalogList.nextPageToken;
                            // Unlike Search, IsNextPage is set in both directions here: true when
                            // a page token came back, false when it did not.
                            searchCloud.IsNextPage = string.IsNullOrEmpty(searchCloud.NextLink) ? false : true;
                            fileItemList = this.SearchDeserializeObject(catalogList.files);
                        }
                        catch (Exception ex)
                        {
                            ToolHelper.SysLog.LogMessager.WriteInfo("google Search Exception : " + ex.StackTrace);
                        }
                        finally
                        {
                            // This runs after both success and a caught exception. After an
                            // exception, NextLink and IsNextPage hold whatever was set before the
                            // failure.
                            OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, fileItemList, searchCloud.SearchFolder, true));
                        }
                    }
                    else
                    {
                        OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder, true)
                        {
                            IsError = true
                        });
                        OnException(new ExceptionEventHandler(CloudId, "", response.ResponseCode, response.ResponseBody));

                    }
                    return;
                }
                // A null response gives an error callback, but no Exception event, because there
                // is no status code to report.
                OnSearchCallBack(new SearchEventHandler(CloudId, searchCloud.IsNextPage, null, searchCloud.SearchFolder)
                {
                    IsError = true
                });
            }
        }


        /// <summary>
        /// deserialize object and distinct the file or folder
        /// </summary>
        /// <param name="catalogData"></param>
        /// <returns></returns>
        private List<FileInformation> SearchDeserializeObject(List<GoogleFilesItem> catalogData)
        {
            // Builds one FileInformation for each non-null item, so the result can be shorter than
            // the input. A null or empty input returns an empty list, never null.
            List<FileInformation> fileItemList = new List<FileInformation>();
            if (catalogData != null && catalogData.Count > 0)
            {
                foreach (var item in catalogData)
                {
                    FileInformation fileInfo = new FileInformation();
                    if (item != null)
                    {
                        fileInfo.FileId = item.id;
                        fileInfo.FileName = item.name;
                        fileInfo.CreatedDateTime = item.createdTime;
                        fileInfo.LastModifiedDateTime = item.modifiedTime;
                        fileInfo.MimeType = item.mimeType;
                        // fileExtension is copied for folders too. The else branch below copies it
                        // again for files.
                        fileInfo.fileExtension = item.fileExtension;
                        if (item.parents != null)
                        {
                            // Only the first parent id is kept. Drive items can list several
                            // parents, and any after the first are dropped.
                            fileInfo.ParentId = item.parents.FirstOrDefault();
                        }

                        // Drive marks folders by this MIME type. Only non-folders get a FileSize,
                        // so folders keep the default size.
                        if (item.mimeType.Equals("application/vnd.google-apps.folder"))
                        {
                            fileInfo.IsFolder = true;
                        }
                        else
                        {
                            fileInfo.FileSize = item.size;
                            fileInfo.fileExtension = item.fileExtension;
                            fileInfo.IsFolder = false;
                        }

                        // hasThumbnail is a string here, compared case-insensitively with "true".
                        // thumbnailLink stays unset otherwise, which GetThumbnails relies on to
                        // skip the second request.
                        if (item.hasThumbnail.ToLower() == "true")
                        {
                            fileInfo.thumbnailLink = item.thumbnailLink;
                        }
                        fileItemList.Add(fileInfo);
                    }
                }
            }
            return fileItemList;
        }

        /// <summary>
        /// search for the traverse function
        /// </summary>
        /// <param name="folderId"></param>
        public override List<FileInformation> SearchforTraverse(string folderId)
        {
            // Returns the items SearchList yields for folderId, mapped through
            // SearchDeserializeObject. It returns null, not an empty list, when the response is
            // null or not OK. There is no try block, so a deserialization exception reaches the
            // caller.
            GoogleDriveSearchfile googleSearch = new GoogleDriveSearchfile();
            HttpResponse responseList = googleSearch.SearchList(Cloud.CloudToken, folderId);
            if (responseList != null)
            {
                if (responseList.ResponseCode == "OK")
                {
                    GoogleSearchRoot catalogList = ToolHelper.Serializa.SerializerHelper.DeserializeObject<GoogleSearchRoot>(responseList.ResponseBody);
                    return this.SearchDeserializeObject(catalogList.files);
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId, "", responseList.ResponseCode, responseList.ResponseBody));
                }
            }
            return null;

        }



        /// <summary>
        /// search for the information
        /// </summary>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public override FileInformation SearchInfo(string folderId)
        {
            // Fetches the metadata of a single item. Any failure, including a null response,
            // returns null without raising Exception. Unlike SearchDeserializeObject, the result
            // carries no MimeType.
            GoogleDriveSearchfile googleSearch = new GoogleDriveSearchfile();
            HttpResponse responseList = googleSearch.SearchInfo(Cloud.CloudToken, folderId);
            if (responseList != null && responseList.ResponseCode == "OK")
            {
                GoogleFilesItem item = ToolHelper.Serializa.SerializerHelper.DeserializeObject<GoogleFilesItem>(responseList.ResponseBody);
                FileInformation fileInfo = new FileInformation();
                fileInfo.FileId = item.id;
                fileInfo.FileName = item.name;
                fileInfo.CreatedDateTime = item.createdTime;
                fileInfo.LastModifiedDateTime = item.modifiedTime;
                if (item.parents != null)
                {
                    fileInfo.ParentId = item.parents.FirstOrDefault();
                }

                if (item.mimeType.Equals("application/vnd.google-apps.folder"))
                {
                    fileInfo.IsFolder = true;
                }
                else
                {
                    fileInfo.FileSize = item.size;
                    fileInfo.fileExtension = item.fileExtension;
                    fileInfo.IsFolder = false;
                }

                if (item.hasThumbnail.ToLower() == "true")
                {
                    fileInfo.thumbnailLink = item.thumbnailLink;
                }
                return fileInfo;
            }
            return null;

        }



        /// <summary>
        /// 获得缩略图
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public override byte[] GetThumbnails(string fileId, string Suffix, ThumbnailSize thumbnailSize)
        {
            // Takes two requests: SearchInfo first reads the item's thumbnailLink, then the bytes
            // are downloaded from that link. It returns null when the item is missing, has no
            // thumbnail, or the download fails. Only the last of these raises Exception.
            FileInformation fileInfo = new FileInformation();
            fileInfo = this.SearchInfo(fileId);
            if (fileInfo != null)
            {
                if (!string.IsNullOrEmpty(fileInfo.thumbnailLink))
                {
                    GoogledriveGetThumbnail googleSearch = new GoogledriveGetThumbnail();
                    HttpResponse responseList = googleSearch.GetThumbnails(Cloud.CloudToken, fileInfo.thumbnailLink);
                    if (responseList != null)
                    {
                        if (responseList.ResponseCode == "OK")
                        {
                            // The raw response bytes are returned as the image. ResponseBody is
                            // used only when reporting errors.
                            return responseList.ResponseByte;
                        }
                        else
                        {
                            OnException(new ExceptionEventHandler(CloudId, "", responseList.ResponseCode, responseList.ResponseBody));
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// create folder
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="foldername"></param>
        /// <returns></returns>
        public override string CreateFolder(string fileInfo, string foldername)
        {
            // Returns the new folder's id taken from the response body. Every failure path returns
            // an empty string rather than null, so callers should test for empty.
            GoogleDriveCreateFilecs googleSearch = new GoogleDriveCreateFilecs();
            HttpResponse responseList = googleSearch.CreateFolder(Cloud.CloudToken, fileInfo, foldername);
            if (responseList != null)
            {
                if (responseList.ResponseCode == "OK")
                {
                    GoogleDriveCreateResponse retData = ToolHelper.Serializa.SerializerHelper.DeserializeObject<GoogleDriveCreateResponse>(responseList.ResponseBody);
                    if (retData != null)
                    {
                        return retData.id;
                    }
                    return "";
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", responseList.ResponseCode, responseList.ResponseBody));
                }
            }
            return "";
        }


        /// <summary>
        /// delete file or folder 
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public override bool Delete(string fileInfo)
        {
            GoogleDriveDeleteFile googleDeleteFile = new GoogleDriveDeleteFile();
            HttpResponse responseData = googleDeleteFile.DeleteFileOrFolder(Cloud.CloudToken, fileInfo);
            if (responseData != null)
            {
                // Success is recognised only by the NoContent status name (HTTP 204, no body). Any
                // other code, even OK, raises Exception and returns false.
                if (responseData.ResponseCode == "NoContent")
                {
                    return true;
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", responseData.ResponseCode, responseData.ResponseBody));
                }
            }
            return false;
        }

        /// <summary>
        /// delete list of file or folder
        /// </summary>
        /// <param name="fileList"></param>
        /// <param name="RefreshcloudToken"></param>
        public override void DeleteList(List<FileInformation> fileList, Action<string> RefreshcloudToken)
        {
            if (fileList != null && fileList.Count > 0)
            {
                // The scheduler lets at most five deletes run at once, and the rest queue behind
                // them. The loop itself only queues work and returns before the deletes finish.
                LimitedConcurrencyLevelTaskScheduler scheduler = new LimitedConcurrencyLevelTaskScheduler(5);
                foreach (var item in fileList)
                {
                    // The token refresh callback runs on the caller's thread, once per item,
                    // before that item is queued. A refresh for item N can therefore happen while
                    // earlier deletes are still running.
                    RefreshcloudToken(CloudId);
                    DoTask(item, scheduler);
                }
            }
            else
            {
                // A null or empty list produces exactly one callback, with null, so subscribers
                // still learn that the batch ended.
                OnDeletelistCallback(null);
            }
        }


        /// <summary>
        /// Queues one delete on the given scheduler. When it runs, the Delete result is stored as
        /// "True" or "False" (bool.ToString) in delStatus and the item is passed to
        /// DeletelistCallback. Each item therefore produces one callback for each attempt that gets
        /// that far.
        /// </summary>
        public void DoTask(FileInformation file, TaskScheduler scheduler)
        {
            Task.Factory.StartNew(obj =>
                 {
                     bool bret = Delete(file.FileId);
                     file.delStatus = bret.ToString();
                     OnDeletelistCallback(file);
                 }, file, CancellationToken.None, TaskCreationOptions.None, scheduler).ContinueWith((t, obj) =>
                 {
                     // Any outcome other than RanToCompletion, for example an exception thrown by
                     // Delete or by a DeletelistCallback handler, queues the same file again on
                     // the same scheduler. There is no retry count.
                     if (t.Status != TaskStatus.RanToCompletion)
                     {
                         this.DoTask(file, scheduler);
                     }
                 }, file);
        }  

        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="source"></param>
        /// <param name="des"></param>
        public override string MoveFile(FileInformation source, string des)
        {
            // Returns the moved item's id from the response. An OK response that deserializes to
            // null, a non-OK code, or a null response all return an empty string. Only the non-OK
            // case raises Exception.
            GoogleDriveMoveFile googleSearch = new GoogleDriveMoveFile();
            HttpResponse responseList = googleSearch.MovingFile(Cloud.CloudToken, source, des);
            if (responseList != null)
            {
                if (responseList.ResponseCode == "OK")
                {
                    GoogleFilesItem retData = ToolHelper.Serializa.SerializerHelper.DeserializeObject<GoogleFilesItem>(responseList.ResponseBody);
                    if (retData != null)
                    {
                        return retData.id;
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", responseList.ResponseCode, responseList.ResponseBody));
                }
            }
            return "";
        }

        /// <summary>
        /// div copy file 
        /// </summary>
        /// <param name="src"></param>
        /// <param name="des"></param>
        /// <param name="name"></param>
        /// <param name="isFolder"></param>
        public override string DivCopy(string src, string des, string name, bool isFolder)
        {
            // Passes isFolder to the copy helper and returns the id of the new copy, or an empty
            // string on any failure.
            CoogleDriveCopyFile googleSearch = new CoogleDriveCopyFile();
            HttpResponse responseList = googleSearch.CopyFile(Cloud.CloudToken, src, des, name, isFolder);
            if (responseList != null)
            {
                if (responseList.ResponseCode == "OK")
                {
                    GoogleDriveCreateResponse retData = ToolHelper.Serializa.SerializerHelper.DeserializeObject<GoogleDriveCreateResponse>(responseList.ResponseBody);
                    if (retData != null)
                    {
                        return retData.id;
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId, "", responseList.ResponseCode, responseList.ResponseBody));
                }
            }
            return "";
        }


        /// <summary>
        /// copy file
        /// </summary>
        /// <param name="src"></param>
        /// <param name="des"></param>
        public override string CopyFile(string src, string des, string name)
        {
            // Same path as DivCopy with isFolder fixed to false.
            CoogleDriveCopyFile googleSearch = new CoogleDriveCopyFile();
            HttpResponse responseList = googleSearch.CopyFile(Cloud.CloudToken, src, des, name, false);
            if (responseList != null)
            {
                if (responseList.ResponseCode == "OK")
                {
                    GoogleDriveCreateResponse retData = ToolHelper.Serializa.SerializerHelper.DeserializeObject<GoogleDriveCreateResponse>(responseList.ResponseBody);
                    if (retData != null)
                    {
                        return retData.id;
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId, "", responseList.ResponseCode, responseList.ResponseBody));
                }
            }
            return "";
        }

        /// <summary>
        /// rename file
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="newName"></param>
        public override string ReNameFile(string fileInfo, string newName)
        {
            // Returns the id found in the rename response, or an empty string. The response body
            // is read with the same type CreateFolder uses, so only its id is read.
            GoogleDriveRenameFile googleSearch = new GoogleDriveRenameFile();
            HttpResponse responseList = googleSearch.ReNameFile(Cloud.CloudToken, fileInfo, newName);
            if (responseList != null)
            {
                if (responseList.ResponseCode == "OK")
                {
                    GoogleDriveCreateResponse retData = ToolHelper.Serializa.SerializerHelper.DeserializeObject<GoogleDriveCreateResponse>(responseList.ResponseBody);
                    if (retData != null)
                    {
                        return retData.id;
                    }
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", responseList.ResponseCode, responseList.ResponseBody));
                }
            }
            return "";
        }

        /// <summary>
        /// get user information
        /// </summary>
        public override void GetUserInfo()
        {
            GoogleDriveUserInfo googleSearch = new GoogleDriveUserInfo();
            HttpResponse responseList = googleSearch.GetUserInfo(Cloud.CloudToken);
            if (responseList != null)
            {
                if (responseList.ResponseCode == "OK")
                {
                    // long.Parse throws if storageQuota.limit or usage is null or not numeric.
                    // Nothing in this method catches that, so the exception reaches the caller and
                    // DriverInfo is left unchanged.
                    UserInformation retData = ToolHelper.Serializa.SerializerHelper.DeserializeObject<UserInformation>(responseList.ResponseBody);
                    DriverInformation driverInfo = new DriverInformation()
                    {
                        userDisplayName = retData.user.displayName,
                        quotaTotal = long.Parse(retData.storageQuota.limit),
                        quotaUsed = long.Parse(retData.storageQuota.usage)
                    };
                    // Replaces DriverInfo as a whole. A failed request keeps the previous value.
                    this.DriverInfo = driverInfo;
                }
                else
                {
                    OnException(new ExceptionEventHandler(CloudId.ToString(), "", responseList.ResponseCode, responseList.ResponseBody));
                }
            }
        }

        /// <summary>
        /// Queues one file transfer and blocks the calling thread until it ends, then returns the
        /// helper's bool. It returns false at once for a null source or for a task id that is
        /// already waiting. Any operaType other than Upload or Download returns false without doing
        /// anything.
        /// </summary>
        public override bool Start(FileInformation source, string target, OperaType operaType, string taskId)
        {
            bool bret = false;
            if (source == null)
            {
                return false;
            }
            // A new source for every call. Its token goes both into the Task constructor and into
            // the helper: cancelling before the task starts moves the task to Canceled, and
            // cancelling after that is left to the helper to observe.
            CancellationTokenSource ctSources = new CancellationTokenSource();
            CancellationToken ct = ctSources.Token;
            switch (operaType)
            {
                case OperaType.Upload:
                    {
                        GoogleDriveUploadFile googleUpLoadFile = new GoogleDriveUploadFile();
                        // A fresh helper for each call. It is subscribed to the shared handlers,
                        // and its FinishedEvent (carrying the task id and "Upload"/"Download") is
                        // what frees the queue slot later.
                        googleUpLoadFile.ProgressEvent += GoogleLoadFile_ProgressEvent;
                        googleUpLoadFile.FinishedEvent += GoogleLoadFile_FinishedEvent;
                        // Creating the outer task from an async lambda leaves it unstarted. When
                        // StartTask starts it, it quickly returns the inner Task<bool> that
                        // represents the real upload.
                        Task<Task<bool>> startTask = new Task<Task<bool>>(async () =>
                        {
                            return await googleUpLoadFile.UpLoadFile(Cloud.CloudToken, source, target, taskId, ct);
                        }, ct);
                        TaskModel taskModel = new TaskModel
                        {
                            cancellationTokenSource = ctSources,
                            task = startTask
                        };
                        // The duplicate check and the insert must happen under the same lock that
                        // StartTask uses. Otherwise two callers with the same id could both pass
                        // ContainsKey.
                        lock (this)
                        {
                            if (!WaitUploadTask.ContainsKey(taskId))
                            {
                                WaitUploadTask.Add(taskId, taskModel);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        //上传任务开始
                        StartTask(OperaType.Upload);
                        // The first Result waits until StartTask has started the outer task, which
                        // may be much later: with 10 uploads already running, an 11th call waits
                        // here until one of them finishes and its FinishedEvent calls StartTask.
                        // The second Result waits for the transfer itself.
                        bret = startTask.Result.Result;
                    }
                    break;
                case OperaType.Download:
                    {
                        GoogleDriveDownloadFile googleDownLoadFile = new GoogleDriveDownloadFile();
                        googleDownLoadFile.ProgressEvent += GoogleLoadFile_ProgressEvent;
                        googleDownLoadFile.FinishedEvent += GoogleLoadFile_FinishedEvent;
                        // Download twin of the upload path. The same rules apply, but it uses the
                        // download dictionaries and their own MAXTASK count.
                        Task<Task<bool>> startTask = new Task<Task<bool>>(async () =>
                        {
                            return await googleDownLoadFile.DownloadFile(Cloud.CloudToken, source, target, taskId, ct);
                        }, ct);
                        TaskModel taskModel = new TaskModel
                        {
                            cancellationTokenSource = ctSources,
                            task = startTask
                        };
                        lock (this)
                        {
                            if (!WaitDownloadTask.ContainsKey(taskId))
                            {
                                WaitDownloadTask.Add(taskId, taskModel);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        // This may start a different waiting download, whichever First() yields,
                        // or none if MAXTASK downloads are running. This call then stays blocked
                        // on Result.
                        StartTask(OperaType.Download);
                        bret = startTask.Result.Result;
                    }
                    break;

            }
            return bret;
        }

        /// <summary>
        /// 批量上传文件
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
            // Unlike Start, this uses the caller's CancellationTokenSource. Cancelling it from
            // outside affects the queued task, and Cancel, Pause and the finish handler cancel the
            // caller's source.
            CancellationToken ct = cts.Token;
            GoogleDriveUploadFile googleUpLoadFile = new GoogleDriveUploadFile();
            googleUpLoadFile.ProgressEvent += GoogleLoadFile_ProgressEvent;
            googleUpLoadFile.FinishedEvent += GoogleLoadFile_FinishedEvent;
            Task<Task<bool>> startTask = new Task<Task<bool>>(async () =>
            {
                // The whole list goes to one helper call under a single task id. totalSize and
                // loadsize are passed through untouched.
                return await googleUpLoadFile.UpLoadFilelists(Cloud.CloudToken, uploaditem, uploadList, totalSize, loadsize, taskId, ct);
            }, ct);
            TaskModel TaskModel = new TaskModel
            {
                cancellationTokenSource = cts,
                task = startTask
            };
            // A folder upload takes one slot and one task id in the same queue as single-file
            // uploads, and the same duplicate-id rule returns false.
            lock (this)
            {
                if (!WaitUploadTask.ContainsKey(taskId))
                {
                    WaitUploadTask.Add(taskId, TaskModel);
                }
                else
                {
                    return false;
                }
            }
            StartTask(OperaType.Upload);
            // Blocks exactly as Start does: first until the task is started, then until
            // UpLoadFilelists completes.
            return startTask.Result.Result;
        }

        /// <summary>
        /// 批量下载文件
        /// </summary>
        /// <param name="uploaditem"></param>
        /// <param name="downloadList"></param>
        /// <param name="totalSize"></param>
        /// <param name="loadsize"></param>
        /// <param name="taskId"></param>
        /// <param name="cts"></param>
        /// <returns></returns>
        public override bool DownLoadFolder(FileInformation uploaditem, List<FileInformation> downloadList, long totalSize, long loadsize, string taskId, CancellationTokenSource cts)
        {
            // Download twin of UploadFolder. The first parameter is named uploaditem but is passed
            // to DownloadFolder as the folder being downloaded.
            CancellationToken ct = cts.Token;
            GoogleDriveDownloadFile googleDownLoadFile = new GoogleDriveDownloadFile();
            googleDownLoadFile.ProgressEvent += GoogleLoadFile_ProgressEvent;
            googleDownLoadFile.FinishedEvent += GoogleLoadFile_FinishedEvent;
            Task<Task<bool>> startTask = new Task<Task<bool>>(async () =>
            {
                return await googleDownLoadFile.DownloadFolder(Cloud.CloudToken, uploaditem, downloadList, totalSize, loadsize, taskId, ct);
            }, ct);
            TaskModel TaskModel = new TaskModel
            {
                cancellationTokenSource = cts,
                task = startTask
            };
            // The duplicate check is made only against waiting downloads. An id that is already
            // running passes, and StartTask's ContainsKey check then keeps the running entry's
            // source.
            lock (this)
            {
                if (!WaitDownloadTask.ContainsKey(taskId))
                {
                    WaitDownloadTask.Add(taskId, TaskModel);
                }
                else
                {
                    return false;
                }
            }
            StartTask(OperaType.Download);
            return startTask.Result.Result;
        }


        /// <summary>
        /// enough condition start task
        /// </summary>
        private void StartTask(OperaType operaType)
        {
            // Starts at most one task per call. Each finish, cancel or pause frees one slot and
            // starts one waiting task, which keeps the running count at or below MAXTASK.
            switch (operaType)
            {
                case OperaType.Upload:
                    lock (this)
                    {
                        if (UploadTask.Count < MAXTASK && WaitUploadTask.Count > 0)
                        {
                            try
                            {
                                // Removing the entry before Start means that, if Start throws, the
                                // entry is dropped instead of being retried on every later call.
                                KeyValuePair<string, TaskModel> value = WaitUploadTask.First();
                                WaitUploadTask.Remove(value.Key);
                                // Task.Start throws if the task already ended, for example when
                                // its token was cancelled while it waited. The catch below logs
                                // that, and the task never enters UploadTask.
                                value.Value.task.Start();

                                // When an id is already running, the existing source is kept, and
                                // the new task runs without being tracked for Cancel or Pause.
                                if (!UploadTask.ContainsKey(value.Key))
                                {
                                    UploadTask.Add(value.Key, value.Value.cancellationTokenSource);
                                }
                            }
                            catch (Exception ex)
                            {
                                ToolHelper.SysLog.LogMessager.WriteInfo("googledrive upload start task exception : " + ex.StackTrace);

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

                                KeyValuePair<string, TaskModel> value = WaitDownloadTask.First();
                                WaitDownloadTask.Remove(value.Key);
                                value.Value.task.Start();
                                // Same rule as the upload branch: an id that is already running
                                // keeps its first source.
                                if (!DownloadTask.ContainsKey(value.Key))
                                {
                                    DownloadTask.Add(value.Key, value.Value.cancellationTokenSource);
                                }
                            }
                            catch (Exception ex)
                            {
                                ToolHelper.SysLog.LogMessager.WriteInfo("googledrive download start task exception : " + ex.StackTrace);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// the callback of finished upload or download
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="operaType"></param>
        /// <param name="fileItem"></param>
        /// <param name="fileList"></param>
        private void GoogleLoadFile_FinishedEvent(string taskid, string operaType, FileInformation fileItem, List<FileInformation> fileList)
        {
            // operaType arrives as text from the helper. Values other than "Download" and "Upload"
            // skip the queue work but still raise FinishEvent below.
            switch (operaType)
            {
                case "Download":
                    // C# lock is re-entrant for the same thread, so the inner lock(this) below
                    // does not deadlock. StartTask then takes the lock again on its own after this
                    // block has released it.
                    lock (this)
                    {
                        if (DownloadTask.Count > 0)
                        {
                            lock (this)
                            {
                                if (DownloadTask.ContainsKey(taskid))
                                {
                                    // Cancelling the finished task's own source signals anything
                                    // still observing its token. Removing the entry frees the slot
                                    // that StartTask fills next.
                                    CancellationTokenSource ctsSource = DownloadTask[taskid];
                                    if (ctsSource != null)
                                    {
                                        //取消下载操作
                                        ctsSource.Cancel();
                                        DownloadTask.Remove(taskid);
                                    }
                                }
                            }
                        }
                    }
                    ////下载任务完成，启动下载任务
                    StartTask(OperaType.Download);
                    break;
                case "Upload":
                    lock (this)
                    {
                        // Same steps as the download branch, for the upload dictionaries.
                        if (UploadTask.Count > 0)
                        {
                            lock (this)
                            {
                                if (UploadTask.ContainsKey(taskid))
                                {
                                    CancellationTokenSource ctsSource = UploadTask[taskid];
                                    if (ctsSource != null)
                                    {
                                        //取消上传操作
                                        ctsSource.Cancel();
                                        UploadTask.Remove(taskid);
                                    }
                                }
                            }
                        }
                    }
                    //上传任务开始
                    StartTask(OperaType.Upload);
                    break;
            }
            // Raised for every finish, after the next queued task has already been started, so
            // subscribers see the finish after the queue has moved on.
            OnFinish(new FinishEventhandler(CloudId, taskid, fileItem, fileList));
        }



        /// <summary>
        /// 操作进度回调
        /// </summary>
        /// <param name="progerss"></param>
        /// <param name="total"></param>
        /// <param name="speed"></param>
        /// <param name="taskId"></param>
        private void GoogleLoadFile_ProgressEvent(double progerss, long total, double speed, string taskId)
        {
            // Adds CloudId to the helper's per-task progress so that subscribers can tell accounts
            // apart.
            OnProgress(new ProgressEventhandler(CloudId, taskId, progerss, total, speed));
        }

        /// <summary>
        /// Takes a task that still waits for a free slot off the queue and cancels it, so its Start returns
        /// </summary>
        private void CancelWaitingTask(string taskid)
        {
            // Both waiting queues are checked whatever operaType the caller passes to Cancel or
            // Pause, so a task id is cleared from both.
            lock (this)
            {
                if (WaitUploadTask.ContainsKey(taskid))
                {
                    // The unstarted task was built with this token, so cancelling moves it to
                    // Canceled. The caller blocked on startTask.Result is then released, and
                    // Result throws an AggregateException instead of returning a value.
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
        /// 取消上传或者下载任务
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="operaType"></param>
        /// <returns></returns>
        public override bool Cancel(string taskid, OperaType operaType)
        {
            // Waiting entries are cleared first. Then the running entry for operaType is stopped,
            // so the id is gone whether or not it had started.
            CancelWaitingTask(taskid);
            switch (operaType)
            {
                case OperaType.Upload:
                    {
                        if (UploadTask.Count > 0)
                        {
                            lock (this)
                            {
                                if (UploadTask.ContainsKey(taskid))
                                {
                                    CancellationTokenSource ctsSource = UploadTask[taskid];
                                    if (ctsSource != null)
                                    {
                                        // Removing before cancelling means that a FinishedEvent
                                        // raised as a result of the cancel no longer finds the id,
                                        // so the slot is freed only once.
                                        UploadTask.Remove(taskid);
                                        ctsSource.Cancel();
                                    }
                                }
                            }
                        }

                        // Raised unconditionally with null item and list, even when the task id
                        // was not found in any dictionary.
                        OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                        //取消后，把下面的任务开启
                        StartTask(OperaType.Upload);
                    }
                    break;
                case OperaType.Download:
                    {
                        if (DownloadTask.Count > 0)
                        {
                            lock (this)
                            {
                                if (DownloadTask.ContainsKey(taskid))
                                {
                                    CancellationTokenSource cts = DownloadTask[taskid];
                                    if (cts != null)
                                    {
                                        DownloadTask.Remove(taskid);
                                        cts.Cancel();

                                    }
                                }
                            }
                        }
                        // Same as the upload branch: FinishEvent is raised first, then the next
                        // waiting download is started.
                        OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                        StartTask(OperaType.Download);
                    }
                    break;
            }
            // Returns true whatever happened, including when the task id was unknown.
            return true;
        }

        /// <summary>
        /// 暂停上传或者下载任务
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="operaType"></param>
        /// <returns></returns>
        public override bool Pause(string taskid, OperaType operaType)
        {
            // Pause runs the same steps as Cancel. Waiting entries are cleared, the running token
            // is cancelled and removed, FinishEvent is raised with nulls, and the next task is
            // started. No state is kept here for resuming.
            CancelWaitingTask(taskid);
            switch (operaType)
            {
                case OperaType.Upload:
                    {
                        if (UploadTask.Count > 0)
                        {
                            lock (this)
                            {
                                if (UploadTask.ContainsKey(taskid))
                                {
                                    CancellationTokenSource ctsSource = UploadTask[taskid];
                                    if (ctsSource != null)
                                    {
                                        UploadTask.Remove(taskid);
                                        ctsSource.Cancel();
                                    }
                                }
                            }
                        }

                        // Subscribers receive the same FinishEvent shape for a pause as for a
                        // cancel, so they cannot tell the two apart from this event alone.
                        OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                        //取消后，把下面的任务开启
                        StartTask(OperaType.Upload);
                    }
                    break;
                case OperaType.Download:
                    {
                        if (DownloadTask.Count > 0)
                        {
                            lock (this)
                            {
                                if (DownloadTask.ContainsKey(taskid))
                                {
                                    CancellationTokenSource cts = DownloadTask[taskid];
                                    if (cts != null)
                                    {
                                        DownloadTask.Remove(taskid);
                                        cts.Cancel();

                                    }
                                }
                            }
                        }
                        OnFinish(new FinishEventhandler(CloudId, taskid, null, null));
                        // Frees the paused download's slot for the next waiting download.
                        StartTask(OperaType.Download);
                    }
                    break;
            }
            // Always returns true, as Cancel does.
            return true;
        }

    }
}
