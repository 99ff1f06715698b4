/*
 * Uploads local files and folders to iCloud Drive and reflects the results in the app's entity
 * models and analytics. A single file goes through three calls to the client's
 * iCloudDriverOperationManager, in order: UploadPrepare returns a document id and upload URL,
 * UploadStart sends the bytes, and UploadUpdate attaches the document under a parent. Each step
 * needs the previous step's result. A folder upload first creates the top folder;
 * DirectoryUploadModel then walks the local tree, creating every subfolder remotely, and
 * StartUpload sends each file with the same three steps. A copy flag switches the parent to
 * TargetiCloudDriveModel and leaves reporting to the caller, while sync uploads call
 * iCloudUploadManager directly.
 */
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Utilities.Caches;
using CloudObject;
using GoogleTracing;
using System;
using System.Collections.Generic;
using System.IO;
using ToolHelper.FileNameTools;
using ToolHelper.SysLog;
using System.Windows;
using AnyTrans_for_Cloud.iCloud.Model;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.iCloud.Tools
{
    /// <summary>
    /// Each instance holds one iCloudClient used for every operation; apart from that client and
    /// the progress event it keeps no state, so it can serve several uploads.
    /// </summary>
    public class iCloudUploadFile
    {
        private iCloudClient _icloudClient;
        /// <summary>
        /// Progress callbacks receive the transfer's total bytes and the bytes sent so far.
        /// </summary>
        public delegate void ProgressTransferHadle(long totalByte, long transferedByte);
        /// <summary>
        /// Raised only while UploadSyncFileToiCloudDrive runs, by relaying iCloudUploadManager's
        /// static progress event to this instance.
        /// </summary>
        public event ProgressTransferHadle ProgressTransferEvent;

        public iCloudUploadFile(iCloudClient icloudClient)
        {
            _icloudClient = icloudClient;
        }

        /// <summary>
        /// Uploads the file described by item and returns item.IsCompelete. In a normal upload the
        /// same entity receives the new ids and is added to ParentEntityNode's child list. In copy
        /// mode a new entity is created under TargetiCloudDriveModel, and no status text, analytics
        /// or transfer-finished notice is produced.
        /// </summary>
        public bool UploadFileToiCloudDrive(CloudDetailEntityModel item, bool isCopyToCloud = false)
        {
            CloudTransferManager cacheHelper = CloudTransferManager.getInstence();
            string docWsId = "";
            iCloudOperationInfo operateInfo = new iCloudOperationInfo();
            operateInfo.operateType = iCloudOperatType.UploadPrepare;
            operateInfo.operatename = item.FileName;
            // The prepare request declares TransferTotalSize, not FileSize, as the size to be
            // uploaded.
            operateInfo.operatefilesize = item.TransferTotalSize;
            DriveUploadPrepareModel prepareResult = _icloudClient.iCloudDriverOperationManager(operateInfo) as DriveUploadPrepareModel;
            if (prepareResult != null)
            {
                // The document id from the prepare step is kept for the update step, which binds
                // the uploaded bytes to that document.
                docWsId = prepareResult.Docid;
                operateInfo.operateType = iCloudOperatType.UploadStart;
                operateInfo.prepareurl = prepareResult.Url;
                // One operateInfo object is reused across all three steps. Each step switches
                // operateType and adds its own fields, so values set for earlier steps stay in
                // place.
                operateInfo.operateEntity = item;
                DriveUploadCompleteModel uploadComplete = _icloudClient.iCloudDriverOperationManager(operateInfo) as DriveUploadCompleteModel;
                if (uploadComplete != null)
                {
                    operateInfo.operateType = iCloudOperatType.UploadUpdate;
                    operateInfo.uploadresult = uploadComplete;
                    operateInfo.documentid = docWsId;
                    // The document is named after the last path component of TransferSourcePath,
                    // not after item.FileName.
                    operateInfo.operatename = FileNameTool.GetPathInFileName(item.TransferSourcePath);
                    if (isCopyToCloud)
                    {
                        // The null-conditional yields a null parent id when no copy target is set.
                        operateInfo.parentid = item.TargetiCloudDriveModel?.Docwsid;
                    }
                    else
                    {
                        // A normal upload dereferences ParentEntityNode here, so that node must be
                        // set.
                        operateInfo.parentid = item.ParentEntityNode.Docwsid;
                    }
                    DriveUploadFileResults uploadResult = _icloudClient.iCloudDriverOperationManager(operateInfo) as DriveUploadFileResults;
                    if (uploadResult != null)
                    {
                        item.IsCompelete = true;
                        if (!isCopyToCloud)
                        {
                            //upload icloud
                            item.Docwsid = uploadResult.ResultsInfo[0].document.Docid;
                            item.Etag = uploadResult.ResultsInfo[0].document.etag;
                            // The drivewsid is the document id behind a fixed prefix, so a
                            // document id X becomes FILE::com.apple.CloudDocs::X; FileId mirrors
                            // it.
                            item.Drivewsid = "FILE::com.apple.CloudDocs::" + item.Docwsid;
                            item.FileId = item.Drivewsid;
                            item.GetFileIConCommon();
                            item.FileSize = uploadResult.ResultsInfo[0].document.Size;
                            // The parent's child list is changed only on the application
                            // dispatcher's thread, and Invoke waits until the change is done.
                            Application.Current.Dispatcher.Invoke((Action)(() =>
                            {
                                if (item.ParentEntityNode != null)
                                {
                                    item.ParentEntityNode.ChildFileList.Add(item);
                                }
                            }));
                        }
                        else
                        {
                            //copy to cloud
                            if (Application.Current != null)
                            {
                                Application.Current.Dispatcher.Invoke((Action)(() =>
                                {
                                    // The source entity is left untouched; a new copy receives the
                                    // uploaded document's ids and size and is attached under the
                                    // target folder.
                                    CloudDetailEntityModel model = item.CreateCopyNewEntityModel();
                                    model.Docwsid = uploadResult.ResultsInfo[0].document.Docid;
                                    model.Etag = uploadResult.ResultsInfo[0].document.etag;
                                    model.Drivewsid = "FILE::com.apple.CloudDocs::" + model.Docwsid;
                                    model.FileId = model.Drivewsid;
                                    model.ParentEntityNode = item.TargetiCloudDriveModel;
                                    model.FileSize = uploadResult.ResultsInfo[0].document.Size;
                                    item.TargetiCloudDriveModel?.ChildFileList.Add(model);
                                }));
                            }

                        }
                    }
                    else
                    {
                        item.IsCompelete = false;
                        LogMessager.WriteInfo("Update upload file status failed");
                    }
                }
                else
                {
                    item.IsCompelete = false;
                    LogMessager.WriteInfo("Upload file failed!");
                }
            }
            else
            {
                // A failed prepare step marks the item incomplete without logging, unlike failures
                // in the two later steps.
                item.IsCompelete = false;
            }


            // Status text, analytics and CloudTransferManager's finished notice are produced only
            // for normal uploads; copy callers rely on the returned flag instead.
            if (!isCopyToCloud)
            {
                if (!item.IsCompelete)
                {
                    item.StatusText = LanguageResManager.GetResourceValue("Transfer_Failed_NoReson");
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.iCloud, EventAction.iCloud上传文件, string.Format(LableParameters.FailedLable, "-1", "An unknown error occurred while uploading iCloud"));
                }
                else
                {
                    // A single file counts as one total and one success in the analytics message.
                    CreateMessageSendToGA(item, EventAction.iCloud上传文件, 1, 1);
                }
                cacheHelper.TransferFinishedCommand(item);
            }
            return item.IsCompelete;
        }

        /// <summary>
        /// upload sync icloud file or folder
        /// </summary>
        public bool UploadSyncFileToiCloudDrive(FileInformation syncInfo)
        {
            // Sync uploads call iCloudUploadManager directly with the client's cookies, URLs, ids
            // and time zone, instead of going through iCloudDriverOperationManager.
            if (_icloudClient == null)
            {
                return false;
            }
            bool isCompelete = false;
            CloudTransferManager cacheHelper = CloudTransferManager.getInstence();
            string userAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/40.0.2214.93 Safari/537.36";
            string docWsId = "";
            NetClient netClient = null;
            // The NetClient uses the client's CookieContainer when one exists, and otherwise its
            // raw cookie string.
            if (_icloudClient.CookieContainerData == null)
            {
                netClient = new NetClient(_icloudClient.cookie, "https://www.icloud.com", "https://www.icloud.com", "*/*", "text/plain", userAgent);
            }
            else
            {
                netClient = new NetClient(_icloudClient.CookieContainerData, "https://www.icloud.com", "https://www.icloud.com", "*/*", "text/plain", userAgent);
            }
            // Prepare declares syncInfo.FileName and FileSize, while the upload below is handed
            // syncInfo.TargetFilePath.
            DriveUploadPrepareModel prepareResult = iCloud.Operation.iCloudUploadManager.UploadFilePrepare(syncInfo.FileName, syncInfo.FileSize, netClient, _icloudClient.webservicesdocwsurl, _icloudClient.clientId, _icloudClient.currentdsid);
            if (prepareResult != null)
            {
                // iCloudUploadManager's progress event is static, so this instance subscribes only
                // around the transfer and unsubscribes immediately afterwards.
                iCloud.Operation.iCloudUploadManager.ProgressTransferEvent += ICloudUploadManager_ProgressTransferEvent;
                docWsId = prepareResult.Docid;
                DriveUploadCompleteModel uploadComplete = null;
                if (_icloudClient.CookieContainerData == null)
                {
                    uploadComplete = Operation.iCloudUploadManager.UploadFilesToDrive(prepareResult.Url, syncInfo.TargetFilePath, null, _icloudClient.cookie, "");
                }
                else
                {
                    uploadComplete = Operation.iCloudUploadManager.UploadFilesToDrive(prepareResult.Url, syncInfo.TargetFilePath, _icloudClient.CookieContainerData, "", "");
                }
                iCloud.Operation.iCloudUploadManager.ProgressTransferEvent -= ICloudUploadManager_ProgressTransferEvent;
                if (uploadComplete != null)
                {
                    // A separate NetClient is built for the status update instead of reusing the
                    // one from the prepare call.
                    NetClient netupdateClient = null;
                    if (_icloudClient.CookieContainerData == null)
                    {
                        netupdateClient = new NetClient(_icloudClient.cookie, "https://www.icloud.com", "https://www.icloud.com", "*/*", "text/plain", userAgent);
                    }
                    else
                    {
                        netupdateClient = new NetClient(_icloudClient.CookieContainerData, "https://www.icloud.com", "https://www.icloud.com", "*/*", "text/plain", userAgent);
                    }
                    if (netupdateClient != null)
                    {
                        // Success means only that the update call returned a non-null result; it
                        // attaches the document under syncInfo.syncParentid.
                        isCompelete = iCloud.Operation.iCloudUploadManager.UpdateUploadFileStatus(uploadComplete, docWsId, syncInfo.syncParentid, syncInfo.FileName, _icloudClient.timeZone, _icloudClient.webservicesdocwsurl, netupdateClient) != null;
                    }

                }
            }
            return isCompelete;
        }

        /// <summary>
        /// Forwards the static manager's progress to this instance's subscribers, if there are any.
        /// </summary>
        private void ICloudUploadManager_ProgressTransferEvent(long totalByte, long transferedByte)
        {
            if (ProgressTransferEvent != null)
            {
                this.ProgressTransferEvent(totalByte, transferedByte);
            }
        }

        /// <summary>
        /// Creates the top folder remotely, then mirrors the local tree at TransferSourcePath:
        /// GetDirectory creates every subfolder while it scans, and StartUpload sends each file.
        /// The result is true when at least one file was sent or the tree contains no files. As
        /// with single files, copy mode adds a new entity under the target and skips all reporting.
        /// </summary>
        public bool UploadFolderToiCloudDrive(CloudDetailEntityModel uploadFolder, bool isCopyToiCloud = false)
        {
            iCloudOperationInfo operateInfo = new iCloudOperationInfo();
            operateInfo.operateType = iCloudOperatType.CreateFolder;
            operateInfo.operatename = uploadFolder.FileName;
            if (isCopyToiCloud)
            {
                // Copy mode places the folder under the copy target; otherwise ParentEntityNode is
                // dereferenced, so it must be set.
                operateInfo.drivewsid = uploadFolder.TargetiCloudDriveModel?.Drivewsid;
            }
            else
            {
                operateInfo.drivewsid = uploadFolder.ParentEntityNode.Drivewsid;
            }
            iCloudCreatFolderGetData createDataResult = _icloudClient.iCloudDriverOperationManager(operateInfo) as iCloudCreatFolderGetData;
            if (createDataResult != null)
            {
                // Only the first entry in folders is read, for both the new drivewsid and the
                // docwsid.
                string driveId = createDataResult.folders[0].drivewsid;
                string docwsId = createDataResult.folders[0].docwsid;
                // GetDirectory resets and fills the static currentDirecSize, so it is read
                // immediately after this call; the result is null when TransferSourcePath is not
                // an existing directory.
                DirectoryTempModel directory = DirectoryUploadModel.GetDirectory(_icloudClient, uploadFolder.TransferSourcePath, driveId, docwsId);
                uploadFolder.TransferTotalSize = DirectoryUploadModel.currentDirecSize;
                // Only top-level entries are iterated here; StartUpload recurses into subfolders
                // itself.
                foreach (DirectoryTempModel model in directory.childFile)
                {
                    StartUpload(model, uploadFolder);
                }
                // FileSize becomes the bytes actually sent, as summed by StartUpload, which is
                // less than TransferTotalSize when some files fail.
                uploadFolder.FileSize = uploadFolder.TransferSize;
                // This replaces the per-file flag left by StartUpload. For example, 2 of 5 files
                // sent counts as complete, 0 of 3 does not, and a tree with no files counts as
                // complete.
                uploadFolder.IsCompelete = uploadFolder.TransferCount > 0 || uploadFolder.TransferTotalCount == 0;
                if (!isCopyToiCloud)
                {
                    uploadFolder.Docwsid = docwsId;
                    uploadFolder.Drivewsid = driveId;
                    uploadFolder.FileId = driveId;
                    uploadFolder.Etag = createDataResult.folders[0].etag;
                    uploadFolder.GetFileIConCommon();
                    Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                        if (uploadFolder.ParentEntityNode != null)
                        {
                            uploadFolder.ParentEntityNode.ChildFileList.Add(uploadFolder);
                        }
                    }));
                }
                else
                {
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            CloudDetailEntityModel model = uploadFolder.CreateCopyNewEntityModel();
                            model.Docwsid = docwsId;
                            model.Etag = createDataResult.folders[0].etag;
                            model.Drivewsid = driveId;
                            model.FileId = driveId;
                            model.ParentEntityNode = uploadFolder.TargetiCloudDriveModel;
                            uploadFolder.TargetiCloudDriveModel?.ChildFileList.Add(model);
                        }));
                    }
                }
            }
            else
            {
                uploadFolder.IsCompelete = false;
            }
            if (!isCopyToiCloud)
            {
                if (!uploadFolder.IsCompelete)
                {
                    uploadFolder.StatusText = LanguageResManager.GetResourceValue("Transfer_Failed_CreateFolderFail");
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.iCloud, EventAction.iCloud文件夹上传, string.Format(LableParameters.FailedLable, "-1", "An unknown error occurred while uploading iCloud"));
                }
                else
                {
                    // Analytics receive the folder's total and successful file counts.
                    CreateMessageSendToGA(uploadFolder, EventAction.iCloud文件夹上传, uploadFolder.TransferTotalCount, uploadFolder.TransferCount);
                }
                CloudTransferManager cacheHelper = CloudTransferManager.getInstence();
                // Progress is set to full before the finished notice, whatever the outcome.
                uploadFolder.TransferProgress = 1;
                cacheHelper.TransferFinishedCommand(uploadFolder);
            }
            return uploadFolder.IsCompelete;
        }
        /// <summary>
        /// Walks the scanned tree depth first. Folder nodes only recurse, and each file node is
        /// uploaded with the same prepare, start and update steps as a single file, under the
        /// remote folder created for its parent during the scan. Counters and IsCompelete
        /// accumulate on the top uploadFolder entity, so IsCompelete reflects the last file
        /// processed until the caller replaces it.
        /// </summary>
        private void StartUpload(DirectoryTempModel parentFolder, CloudDetailEntityModel uploadFolder)
        {
            if (parentFolder.isFolder)
            {
                if (parentFolder.childFile != null)
                {
                    for (int i = 0; i < parentFolder.childFile.Count; i++)
                    {
                        DirectoryTempModel model = parentFolder.childFile[i];
                        StartUpload(model, uploadFolder);
                    }
                }
            }
            else
            {
                // Every file is counted toward TransferTotalCount before the attempt, so failed
                // files still count in the total.
                uploadFolder.TransferTotalCount += 1;
                string docWsId = "";
                iCloudOperationInfo operateInfo = new iCloudOperationInfo();
                operateInfo.operateType = iCloudOperatType.UploadPrepare;
                operateInfo.operatename = parentFolder.Name;
                operateInfo.operatefilesize = parentFolder.currentSize;
                DriveUploadPrepareModel prepareResult = _icloudClient.iCloudDriverOperationManager(operateInfo) as DriveUploadPrepareModel;
                if (prepareResult != null)
                {
                    docWsId = prepareResult.Docid;
                    operateInfo.operateType = iCloudOperatType.UploadStart;
                    operateInfo.prepareurl = prepareResult.Url;
                    // operateEntity is the whole folder entity, while uploadfoldertemppath points
                    // at this file's own local path.
                    operateInfo.operateEntity = uploadFolder;
                    operateInfo.uploadfoldertemppath = parentFolder.filePath;
                    DriveUploadCompleteModel uploadComplete = _icloudClient.iCloudDriverOperationManager(operateInfo) as DriveUploadCompleteModel;
                    if (uploadComplete != null)
                    {
                        operateInfo.operateType = iCloudOperatType.UploadUpdate;
                        operateInfo.uploadresult = uploadComplete;
                        operateInfo.documentid = docWsId;
                        operateInfo.operatename = FileNameTool.GetPathInFileName(parentFolder.filePath);
                        // parentDocwsId was set during the scan from the remote folder created for
                        // this file's local parent. If creating that folder failed, the scan never
                        // descended into it, so its files never reach this point.
                        operateInfo.parentid = parentFolder.parentDocwsId;
                        DriveUploadFileResults uploadResult = _icloudClient.iCloudDriverOperationManager(operateInfo) as DriveUploadFileResults;
                        if (uploadResult != null)
                        {
                            uploadFolder.TransferCount += 1;
                            // Only files that finish all three steps add to TransferCount and
                            // TransferSize.
                            uploadFolder.TransferSize += parentFolder.currentSize;
                            uploadFolder.IsCompelete = true;
                        }
                        else
                        {
                            uploadFolder.IsCompelete = false;
                            LogMessager.WriteInfo("Update upload file status failed");
                        }
                    }
                    else
                    {
                        uploadFolder.IsCompelete = false;
                        LogMessager.WriteInfo("Upload file failed!");
                    }
                }
                else
                {
                    uploadFolder.IsCompelete = false;
                }
            }
        }

        /// <summary>
        /// Returns the new folder's drivewsid, or an empty string when creation returns no result.
        /// </summary>
        private string CreateFolder(string name, string parentDriveId)
        {
            string drivewsid = "";
            iCloudOperationInfo operateInfo = new iCloudOperationInfo();
            operateInfo.operateType = iCloudOperatType.CreateFolder;
            operateInfo.operatename = name;
            operateInfo.drivewsid = parentDriveId;
            iCloudCreatFolderGetData createDataResult = _icloudClient.iCloudDriverOperationManager(operateInfo) as iCloudCreatFolderGetData;
            if (createDataResult != null)
            {
                drivewsid = createDataResult.folders[0].drivewsid;
            }
            createDataResult = null;
            return drivewsid;
        }
        /// <summary>
        /// Builds one analytics message, separated by ---, with type, size, seconds since
        /// StartTrasferTime, average speed and counts. Speed is FileSize divided by the rounded
        /// seconds; for example, 10,000,000 bytes over 4 seconds gives 2,500,000 bytes per second
        /// before formatting. Exceptions are only logged, so reporting cannot fail the upload.
        /// </summary>
        private void CreateMessageSendToGA(CloudDetailEntityModel uploadFileModel, EventAction eventAction, int totalCount, int successCount)
        {
            try
            {
                long fileSize = uploadFileModel.FileSize;
                string type = uploadFileModel.FileType.ToString();
                DateTime endTime = DateTime.Now;
                TimeSpan resultTime = endTime.Subtract(uploadFileModel.StartTrasferTime);
                double allTime = Math.Round(resultTime.TotalSeconds, 2);
                string speed = ToolsHelperView.GetFileSizeString((long)(fileSize / allTime), 2, true);
                System.Text.StringBuilder strbld = new System.Text.StringBuilder();
                strbld.Append(LableParameters.SuccessLable);
                strbld.Append("---");
                strbld.Append(string.Format("Type: {0}", type));
                strbld.Append("---");
                strbld.Append(string.Format("Size: {0}", ToolsHelperView.GetFileSizeString(fileSize, 2, true)));
                strbld.Append("---");
                strbld.Append(string.Format("Time: {0} seconds", allTime));
                strbld.Append("---");
                strbld.Append(string.Format("Speed: {0}", speed));
                strbld.Append("---");
                strbld.Append(string.Format("SuccessCount: {0}", successCount));
                strbld.Append("---");
                strbld.Append(string.Format("TotalCount: {0}", totalCount));
                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.iCloud, eventAction, strbld.ToString());
            }
            catch (Exception exp)
            {
                LogMessager.WriteInfo("Send Google Analytics Exception:" + exp.Message);
            }
        }

    }

    /// <summary>
    /// Scans a local directory into a DirectoryTempModel tree and creates each subfolder remotely
    /// during the scan, so every node carries the remote ids of its parent. currentDirecSize is
    /// static and shared by all callers; it holds the total file bytes of the most recent scan.
    /// </summary>
    public class DirectoryUploadModel
    {
        public static long currentDirecSize = 0;

        /// <summary>
        /// The root node takes the ids of a remote folder that already exists, so its direct
        /// children attach under that folder.
        /// </summary>
        public static DirectoryTempModel GetDirectory(iCloudClient icloudClient, string sourcePath, string currentDriveId, string currentDocwsId)
        {
            DirectoryTempModel resultModel = null;
            currentDirecSize = 0;
            if (Directory.Exists(sourcePath))
            {
                resultModel = new DirectoryTempModel();
                resultModel.Name = FileNameTool.GetPathInFileName(sourcePath);
                resultModel.isFolder = true;
                resultModel.filePath = sourcePath;
                resultModel.childFile = new List<DirectoryTempModel>();
                resultModel.currentDriveId = currentDriveId;
                resultModel.currentDocwsId = currentDocwsId;
                Start(icloudClient, resultModel);
            }
            return resultModel;
        }
        private static void Start(iCloudClient icloudClient, DirectoryTempModel parentFolder)
        {
            // Each file adds its size to its own node, to its direct parent and to the static
            // total. For example, files of 3 and 4 bytes in a subfolder give that subfolder
            // currentSize 7 and add 7 to currentDirecSize, but leave the root's currentSize
            // unchanged.
            string[] entrys = Directory.GetFileSystemEntries(parentFolder.filePath);
            for (int i = 0; i < entrys.Length; i++)
            {
                DirectoryTempModel model = new DirectoryTempModel();
                model.Name = FileNameTool.GetPathInFileName(entrys[i]);
                model.filePath = entrys[i];
                model.parentDriveId = parentFolder.currentDriveId;
                model.parentDocwsId = parentFolder.currentDocwsId;
                if (File.Exists(entrys[i]))
                {
                    long fileSize = new FileInfo(entrys[i]).Length;
                    model.currentSize += fileSize;
                    parentFolder.currentSize += fileSize;
                    currentDirecSize += fileSize;
                    model.isFolder = false;
                    if (parentFolder.childFile == null)
                    {
                        parentFolder.childFile = new List<DirectoryTempModel>();
                    }
                    parentFolder.childFile.Add(model);
                }
                else
                {
                    // Any entry that is not a file becomes a folder node, but it is created
                    // remotely and scanned only when it is an existing directory.
                    model.isFolder = true;
                    if (parentFolder.childFile == null)
                    {
                        parentFolder.childFile = new List<DirectoryTempModel>();
                    }
                    parentFolder.childFile.Add(model);
                    if (Directory.Exists(entrys[i]))
                    {
                        iCloudOperationInfo operateInfo = new iCloudOperationInfo();
                        operateInfo.operateType = iCloudOperatType.CreateFolder;
                        operateInfo.operatename = model.Name;
                        operateInfo.drivewsid = model.parentDriveId;
                        // The remote folder is created before recursing, because its new drivewsid
                        // and docwsid become the parent ids of everything inside it. On failure
                        // the node stays in the tree with no children, and the failure is only
                        // logged.
                        iCloudCreatFolderGetData createDataResult = icloudClient.iCloudDriverOperationManager(operateInfo) as iCloudCreatFolderGetData;
                        if (createDataResult != null)
                        {
                            model.currentDriveId = createDataResult.folders[0].drivewsid;
                            model.currentDocwsId = createDataResult.folders[0].docwsid;
                            createDataResult = null;
                            operateInfo = null;
                            Start(icloudClient, model);
                        }
                        else
                        {
                            LogMessager.WriteInfo("Create Folder Failed," + model.Name);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One node of the scanned tree. Files carry a size and their parent's remote ids; folders also
    /// carry their own remote ids and their children.
    /// </summary>
    public class DirectoryTempModel
    {
        public bool isFolder { get; set; }
        public string Name { get; set; }
        public string filePath { get; set; }
        public bool isHasChild { get; set; }
        public string parentDriveId { get; set; }
        public string currentDriveId { get; set; }
        public string parentDocwsId { get; set; }
        public string currentDocwsId { get; set; }
        /// <summary>
        /// For a file this is its byte length; for a folder it is the sum of its direct file
        /// children only.
        /// </summary>
        public long currentSize { get; set; } = 0;
        public List<DirectoryTempModel> childFile { get; set; }
        public DirectoryTempModel()
        {

        }
    }
}
