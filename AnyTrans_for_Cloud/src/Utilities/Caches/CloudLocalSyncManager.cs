/*
 * Copies or backs up files from one cloud drive to another by staging them in a local temporary
 * folder. The source and target folder trees are listed, then compared by name. Missing folders
 * are created on the target, and files that need to move are first downloaded into the temp folder
 * and then uploaded. LoaclSyncCloudData runs the whole task on the calling thread:
 * GetFolderChildList lists and compares (CloudManager.Search answered through SearchCallBack and
 * an AutoResetEvent), then the download loop, the upload loop, analytics and OnTaskCompleted run
 * in that order. iCloud drives go through iCloudDownloadFile, iCloudUploadFile and
 * CreateiCloudFolder instead of CloudManager, and every stage shares the instance's counters,
 * failure list and cancel flag.
 */
namespace AnyTrans_for_Cloud.Utilities.Caches
{
    using AnyTrans_for_Cloud.Converts;
    using AnyTrans_for_Cloud.Enumeration;
    using AnyTrans_for_Cloud.iCloud;
    using AnyTrans_for_Cloud.iCloud.Model;
    using AnyTrans_for_Cloud.iCloud.Operation;
    using AnyTrans_for_Cloud.iCloud.Tools;
    using AnyTrans_for_Cloud.Model.CloudDetail;
    using AnyTrans_for_Cloud.Model.MenuControl;
    using AnyTrans_for_Cloud.Model.Sync;
    using AnyTrans_for_Cloud.ViewModel;
    using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
    using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
    using AnyTrans_for_Cloud.ViewModel.RightSlideViewModel;
    using CloudManagerment;
    using CloudObject;
    using CloudObject.EventHandler;
    using CloudObject.Model;
    using Clouder;
    using GoogleTracing;
    using SyncCloudLib.CloudSync.Enums;
    using SyncCloudLib.CloudSync.Model;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using ToolHelper.Common;
    using ToolHelper.FileNameTools;
    using ToolHelper.SysLog;

    /// <summary>
    /// One instance carries the state of a single sync task: its own temp folder, the counters read
    /// by the progress handlers and by the completed-task item, and the cancel flag that the worker
    /// loops poll.
    /// </summary>
    public class CloudLocalSyncManager
    {
        /// <summary>
        /// Number of files queued into downloadList; it is the denominator of the non-iCloud
        /// download progress.
        /// </summary>
        private int downloadTotalCount = 0;
        /// <summary>
        /// Downloads attempted so far. It is incremented whether or not the download succeeded, so
        /// download progress moves past failed files.
        /// </summary>
        private int downloadedCount = 0;
        /// <summary>
        /// Files taken into account for the task, counting both queued files and files recorded as
        /// failed. It is the denominator of upload progress and the TotalCount sent to analytics.
        /// </summary>
        private int totalCount = 0;
        /// <summary>
        /// Bytes of successfully uploaded files. It is only reported to analytics, and only when
        /// greater than zero.
        /// </summary>
        private long totalSize = 0;
        /// <summary>
        /// Files finished so far, whether they succeeded or failed; the upload progress formulas
        /// use it as the completed part.
        /// </summary>
        private int currCount = 0;
        /// <summary>
        /// Files that did not sync; a value of zero makes the completed item's status "success".
        /// </summary>
        private int failedCount = 0;
        private LocalSyncModel localSyncModel;
        /// <summary>
        /// Handshake between GetCloudChildFileList, which waits on it after starting a search, and
        /// SearchCallBack, which sets it once the last page arrives or the 60-second timeout fires.
        /// </summary>
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        private CloudDetailEntityModel selectTargetFolder;
        /// <summary>
        /// Cloud id taken from the first export item; every item is downloaded from this drive.
        /// </summary>
        private string sourceCloudid = "";//源网盘唯一id
        private string targetCloudid = "";//目标网盘唯一id
        /// <summary>
        /// Set only from the cancel confirmation in OnDeleteSyncTaskCommand; each loop checks it
        /// between items and records the remaining items as failed.
        /// </summary>
        private bool isCancel = false;//取消任务的标志
        /// <summary>
        /// The search currently in progress; SearchCallBack reuses it to request the next page, and
        /// it is cleared once the wait ends.
        /// </summary>
        private SearchCloudDrive searchCloudDrive;
        private SyncResquestModel syncResquestModel;
        public iCLoudDriveDetailViewModel sourceiCloudDrive;//源iCloud网盘节点
        public iCLoudDriveDetailViewModel targetiCloudDrive;//目标iCloud网盘节点
        /// <summary>
        /// Top-level entries built from the export items. Their Childrens are filled in by search
        /// or by iCloud node listing, and CompareFiles then walks them.
        /// </summary>
        private List<FileInformation> sourceFile = new List<FileInformation>();
        /// <summary>
        /// Root of the target tree that source entries are compared against; in backup mode it is
        /// replaced by the newly created timestamped folder.
        /// </summary>
        private FileInformation targetFile = new FileInformation();
        /// <summary>
        /// Files to download and then upload, in order. CompareFiles and the folder-creation
        /// helpers fill it, and each entry's FilePath is the local folder it is staged in.
        /// </summary>
        private List<FileInformation> downloadList = new List<FileInformation>();//要进行下载的File列表
        /// <summary>
        /// Per-instance staging folder under the app's temp data path. Source entries are mirrored
        /// beneath it, and DeleteExistsFile clears it at the end.
        /// </summary>
        private string tempPath;
        private string sourceFolderName = "";//要同步的源文件夹名字
        /// <summary>
        /// share_id of the transfer in flight; cancelling passes it to CloudManager.Cancel for both
        /// the download and upload side.
        /// </summary>
        private string currTransferId;//当前正在传输文件的ID
        private iCloudUploadFile icloudUpload;//iCloudUpload对象
        private iCloudDownloadFile icloudDownload; //iCloudDownload对象
        /// <summary>
        /// Cancel fallback timer started after the user confirms cancelling; OnTaskCompleted stops
        /// it when the task ends cancelled.
        /// </summary>
        public DispatcherTimer timer;
        /// <summary>
        /// Items the user chose to sync; their IsTransfering flag is set during listing and cleared
        /// on completion.
        /// </summary>
        List<CloudDetailEntityModel> exportItems;//同步文件列表
        /// <summary>
        /// Timeout started when a search callback arrives with a null model. If no real result
        /// comes within 60 seconds, its tick releases the waiting thread.
        /// </summary>
        DispatcherTimer dispatcherTimer;//判断获取文件夹下数据超时

        public delegate void CancelSyncTaskHandle();
        public event CancelSyncTaskHandle CancelSyncTaskEvent;

        public CloudLocalSyncManager()
        {
            // Each instance gets a fresh folder named by a 32-hex-digit GUID, so concurrent tasks
            // never share staged files.
            this.tempPath = CommonTools.GetToCloudTempDataPath();
            this.tempPath = Path.Combine(this.tempPath, Guid.NewGuid().ToString("N"));
            if (!Directory.Exists(this.tempPath))
            {
                Directory.CreateDirectory(this.tempPath);
            }
        }

        /// <summary>
        /// 本地同步
        /// </summary>
        public void LoaclSyncCloudData(List<CloudDetailEntityModel> exportItems, SyncResquestModel syncResquestModel, CloudDetailEntityModel selectTargetFolder)
        {
            // With nothing to sync the task goes straight to completion. Here localSyncModel was
            // never created, since CreateSyncingTaskItem has not run.
            if (exportItems == null || exportItems.Count == 0)
            {
                this.OnTaskCompleted();
                return;
            }
            this.exportItems = exportItems;
            // The first item decides the source drive, so all export items are expected to come
            // from the same cloud.
            sourceCloudid = exportItems[0].CloudIdentifyId;
            targetCloudid = selectTargetFolder?.CloudIdentifyId;
            LogMessager.WriteInfo("Local Sync:Source-" + exportItems[0].CloudType + " Target-" + selectTargetFolder?.CloudType);
            // When no request is passed, a default one-way copy is built that skips name
            // conflicts; its name is a localized prefix followed by the current time in the sync
            // task format.
            if (syncResquestModel == null)
            {
                syncResquestModel = new SyncResquestModel();
                syncResquestModel.TargetdriveId = selectTargetFolder.CloudIdentifyId;
                syncResquestModel.SourcedriveId = exportItems[0].CloudIdentifyId;
                syncResquestModel.SyncMode = "copy";
                syncResquestModel.Conflict = "skip";
                syncResquestModel.SyncType = "local";
                syncResquestModel.Name = LanguageResManager.GetResourceValue("SyncControl_CopyTask") + " " + DateTime.Now.ToString(ConvertParameters.syncTaskFormat);
            }
            this.syncResquestModel = syncResquestModel;
            this.selectTargetFolder = selectTargetFolder;
            // The syncing list item and localSyncModel are created on the UI thread because they
            // change SyncViewModel lists. Invoke blocks until that is done, so localSyncModel
            // exists before the next lines use it.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.CreateSyncingTaskItem(exportItems, syncResquestModel);
                    ProgramCaches.getInstence().MainCloudView.MainTopControl?.OpenTransferTips(ListViewSourceTypeEnum.Syncing, SyncViewModel.GetInstance().ListSyncing.Count);
                }));
            }
            //Tracing
            var startTime = DateTime.Now;
            string traceId = Guid.NewGuid().ToString("N");
            // The start event and the later end event carry the same traceId, so the two analytics
            // records can be matched.
            this.CreateStartMessageToGA(syncResquestModel, traceId);

            // A generic failure text is set before any work; later steps overwrite it with a more
            // specific reason, and whatever is left becomes the completed item's code_text.
            localSyncModel.SyncProgress.message = LanguageResManager.GetResourceValue("FailedMessage_SyncOther");
            //Get source folder child data
            this.GetFolderChildList(exportItems, syncResquestModel);
            //Download list
            if (!isCancel)
            {
                // These are static CloudManager events, so the handlers are attached only for the
                // download phase and detached right after it. CreateCompleteModel detaches them
                // again in case the loop was left early.
                CloudManager.CloudFinish += new Action<FinishEventhandler>(CloudManager_DownLoadCloudFinish);
                CloudManager.CloudProgress += new Action<ProgressEventhandler>(CloudManager_DownLoadCloudProgress);
                CloudManager.CloudException += new Action<ExceptionEventHandler>(CloudManager_DownLoadCloudException);
                LogMessager.WriteInfo("Local Sync:Download count-" + this.downloadList.Count);
                for (int i = 0; i < this.downloadList.Count; i++)
                {
                    // The loop bound is re-read on every pass because failed entries are removed
                    // from downloadList during the loop.
                    if (i >= downloadList.Count)
                    {
                        return;
                    }
                    // A new GUID per file acts as the transfer id. It is the CloudManager task id
                    // that the progress handler matches against DownloadIdList, and the id used
                    // when cancelling.
                    this.downloadList[i].share_id = Guid.NewGuid().ToString();
                    this.currTransferId = downloadList[i].share_id;
                    if (isCancel)
                    {
                        break;
                    }
                    // iCloud sources are fetched with the source account's cookies through
                    // iCloudDownloadFile, whose progress is reported by
                    // DownloadIcloudFile_ProgressTransferEvent.
                    if (this.downloadList[i].IsiCloud)
                    {
                        this.icloudDownload = new iCloudDownloadFile();
                        this.icloudDownload.ProgressTransferEvent += new iCloudDownloadFile.ProgressTransferHadle(DownloadIcloudFile_ProgressTransferEvent);
                        if (!this.icloudDownload.DownloadSyncFileToPC(this.downloadList[i], this.sourceiCloudDrive.icloudAccount?.ICloudClient?.CookieContainerData))
                        {
                            this.localSyncModel.SyncProgress.message = LanguageResManager.GetResourceValue("FailedMessage_SyncDownload");
                            this.failedCount++;
                            this.currCount++;
                            this.localSyncModel.FailedList.Add(this.downloadList[i].FileName);
                            // A failed download is removed so the upload loop never sees it. The
                            // index is stepped back so that the entry which moved into this slot
                            // is not skipped.
                            this.downloadList.RemoveAt(i);
                            i--;
                        }
                        this.downloadedCount++;
                        this.icloudDownload.ProgressTransferEvent -= new iCloudDownloadFile.ProgressTransferHadle(DownloadIcloudFile_ProgressTransferEvent);
                        icloudDownload = null;
                    }
                    else
                    {
                        // The id is recorded before starting, so
                        // CloudManager_DownLoadCloudProgress accepts progress for this transfer
                        // and ignores others.
                        this.localSyncModel.DownloadIdList.Add(this.downloadList[i].share_id);
                        // The file is downloaded into its FilePath, the local staging folder
                        // assigned during comparison.
                        if (!CloudManager.Start(this.sourceCloudid, this.downloadList[i], this.downloadList[i].FilePath, OperaType.download, this.downloadList[i].share_id))
                        {
                            this.localSyncModel.SyncProgress.message = LanguageResManager.GetResourceValue("FailedMessage_SyncDownload");
                            this.failedCount++;
                            this.currCount++;
                            this.localSyncModel.FailedList.Add(this.downloadList[i].FileName);
                            this.downloadList.RemoveAt(i);
                            i--;
                        }
                        // The downloaded file's location becomes the upload source. Any exception
                        // from this assignment is only logged, so the loop moves on to the next
                        // entry.
                        try
                        {
                            this.downloadList[i].TargetFilePath = this.downloadList[i].FilePath;
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo("Download error, message" + ex.Message);
                        }

                        this.downloadedCount++;
                    }
                }
                CloudManager.CloudFinish -= new Action<FinishEventhandler>(CloudManager_DownLoadCloudFinish);
                CloudManager.CloudProgress -= new Action<ProgressEventhandler>(CloudManager_DownLoadCloudProgress);
                CloudManager.CloudException -= new Action<ExceptionEventHandler>(CloudManager_DownLoadCloudException);
                // On cancel, every entry still in downloadList is recorded as failed, starting
                // from index 0.
                if (isCancel)
                {
                    this.RecordFailedData(0, this.downloadList.Count, this.downloadList, false);
                }
            }

            //List upload
            if (!isCancel)
            {
                // Upload progress from CloudManager maps onto the second half of the task bar.
                CloudManager.CloudProgress += new Action<ProgressEventhandler>(CloudManager_UploadCloudProgress);
                foreach (var info in this.downloadList)
                {
                    this.currTransferId = info.share_id;
                    if (isCancel)
                    {
                        // From the current entry to the end, every remaining file is recorded as
                        // failed.
                        int index = this.downloadList.IndexOf(info);
                        this.RecordFailedData(index, this.downloadList.Count, this.downloadList, false);
                        break;
                    }
                    //iCloud file attribute process(file extension)
                    if (info.IsiCloud && !info.IsFolder && !string.IsNullOrEmpty(info.data_file_extension))
                    {
                        info.FileName = info.FileName + "." + info.data_file_extension.ToLower();
                    }
                    // An iCloud target uploads through iCloudUploadFile with the target account's
                    // client; any other target uploads through CloudManager into the folder id in
                    // syncParentid.
                    if (this.selectTargetFolder.CloudType == CloudEnum.iCloud)
                    {
                        this.icloudUpload = new iCloudUploadFile(this.targetiCloudDrive?.icloudAccount?.ICloudClient);
                        this.icloudUpload.ProgressTransferEvent += new iCloudUploadFile.ProgressTransferHadle(UploadiCloudFile_ProgressEvent);
                        // Success adds to the finished count and to the uploaded byte total.
                        if (this.icloudUpload.UploadSyncFileToiCloudDrive(info))
                        {
                            this.currCount++;
                            this.totalSize += info.FileSize;
                        }
                        else
                        {
                            this.failedCount++;
                            this.currCount++;
                            this.localSyncModel.FailedList.Add(info.FileName);
                            this.localSyncModel.SyncProgress.message = LanguageResManager.GetResourceValue("FailedMessage_SyncUpload");
                        }
                        this.icloudUpload.ProgressTransferEvent -= new iCloudUploadFile.ProgressTransferHadle(UploadiCloudFile_ProgressEvent);
                        icloudUpload = null;
                    }
                    else
                    {
                        if (CloudManager.Start(this.targetCloudid, info, info.syncParentid, OperaType.upload_syncFile, info.share_id))
                        {
                            this.currCount++;
                            this.totalSize += info.FileSize;
                        }
                        else
                        {
                            this.failedCount++;
                            this.localSyncModel.FailedList.Add(info.FileName);
                            this.localSyncModel.SyncProgress.message = LanguageResManager.GetResourceValue("FailedMessage_SyncUpload");
                        }
                    }
                }
                CloudManager.CloudProgress -= new Action<ProgressEventhandler>(CloudManager_UploadCloudProgress);
            }

            // The end message has to run before OnTaskCompleted, because CreateCompleteModel
            // resets totalCount and currCount to zero.
            this.CreateEndMessageToGA(syncResquestModel, traceId, startTime);
            this.OnTaskCompleted();
        }

        /// <summary>
        /// 获取单个文件属性以及对比获取到的源，目标网盘文件信息
        /// </summary>
        private void GetFolderChildList(List<CloudDetailEntityModel> exportItems, SyncResquestModel syncResquestModel)
        {
            // Search results arrive through this static event for the whole listing phase; it is
            // detached on cancel and again after the target listing.
            CloudManager.SearchCallback += new Action<SearchEventHandler>(SearchCallBack);
            FileInformation fileInfor = null;
            foreach (var item in exportItems)
            {
                // Every export item is marked as syncing before any listing starts, so the whole
                // selection shows as busy at once.
                item.IsTransfering = true;
                item.TransferEnumType = ListViewSourceTypeEnum.Syncing;
            }
            foreach (var item in exportItems)
            {
                if (isCancel)
                {
                    // On cancel, this item and all later export items are counted as failed, each
                    // by its own name, whether file or folder.
                    for (int i = exportItems.IndexOf(item); i < exportItems.Count; i++)
                    {
                        this.failedCount++;
                        this.currCount++;
                        this.totalCount++;
                        this.localSyncModel.FailedList.Add(exportItems[i].FileName);
                    }
                    CloudManager.SearchCallback -= new Action<SearchEventHandler>(SearchCallBack);
                    break;
                }
                fileInfor = new FileInformation();
                // Providers that leave FileId empty use DocumentId as the item id.
                if (!string.IsNullOrEmpty(item.FileId))
                {
                    fileInfor.FileId = item.FileId;
                }
                else
                {
                    fileInfor.FileId = item.DocumentId;
                }
                fileInfor.FileName = item.FileName;
                fileInfor.IsFolder = item.IsFolder;
                fileInfor.FileSize = item.FileSize;
                fileInfor.data_file_extension = item.FileExtension;
                if (item.CloudType == CloudEnum.iCloud)
                {
                    fileInfor.IsiCloud = true;
                    // An iCloud file uses its document id as FileId, and its path is set to a
                    // download URL fetched ahead of time. If fetching throws, path is simply left
                    // unset.
                    if (!item.IsFolder)
                    {
                        fileInfor.FileId = item.Docwsid;
                        fileInfor.currentdriveid = item.Drivewsid;
                        string url = "";
                        try
                        {
                            url = this.sourceiCloudDrive.icloudAccount?.ICloudClient?.DownloadiCloudDrive(item.Docwsid, item.Zone);
                            fileInfor.path = url;
                        }
                        catch(Exception)
                        {
                            url = "";
                        }
                    }

                }
                // Flickr items carry their photo link for the download step.
                if (item.CloudType == CloudEnum.Flickr)
                {
                    fileInfor.link = item.PhotoLink;
                }
                this.sourceFile.Add(fileInfor);
                if (item.IsFolder)
                {
                    // iCloud folders are walked by the source drive node, which fills fileInfor's
                    // children and returns the total size through the ref argument; other clouds
                    // use paged CloudManager searches.
                    if (item.CloudType == CloudEnum.iCloud)
                    {
                        long size = 0;
                        this.sourceiCloudDrive.RecurveGetiCloudNodeData(item, fileInfor, this.tempPath, ref size);
                        item.TransferTotalSize = size;
                    }
                    else
                    {
                        this.GetCloudChildFileList(this.sourceCloudid, fileInfor, true);
                    }
                }
            }
            if (isCancel)
            {
                // If cancelled during listing, every collected source entry is recorded as failed
                // and counted into totalCount.
                this.totalCount += this.RecordFailedData(0, this.sourceFile.Count, this.sourceFile, false);
            }
            if (!isCancel)
            {
                //Get target folder child files
                if (!string.IsNullOrEmpty(selectTargetFolder.FileId))
                {
                    this.targetFile.FileId = selectTargetFolder.FileId;
                }
                else
                {
                    this.targetFile.FileId = selectTargetFolder.DocumentId;
                }
                //backup
                if (syncResquestModel.SyncMode.Equals("backup"))
                {
                    if (syncResquestModel.Conflict.Equals("skip"))
                    {
                        // sourceFolderName is set in CreateSyncTask to the display name of the
                        // target cloud type.
                        string folderName = this.sourceFolderName + "-" + DateTime.Now.ToString("yyyyMMddHHmmss");
                        FileInformation info = new FileInformation();
                        info.FileName = folderName;
                        info.IsFolder = true;
                        // For an iCloud target, the new folder is created under the selected
                        // folder. CreateiCloudFolder replaces info's FileId and currentdriveid
                        // with the created folder's ids.
                        if (selectTargetFolder.CloudType == CloudEnum.iCloud)
                        {
                            info.IsiCloud = true;
                            info.currentdriveid = selectTargetFolder.Drivewsid;
                            info.FileId = selectTargetFolder.Docwsid;
                            info.syncParentid = selectTargetFolder.FileId;
                            this.CreateiCloudFolder(info);
                            this.targetFile = info;
                        }
                        else
                        {
                            // If the non-iCloud create returns no id, targetFile stays as the
                            // selected folder with only its id set and no children listed.
                            string id = CloudManager.CreateFolder(this.targetCloudid, this.targetFile.FileId, folderName);
                            if (!string.IsNullOrEmpty(id))
                            {
                                info.FileId = id;
                                info.IsiCloud = false;
                                this.targetFile = info;
                            }
                        }
                    }
                }
                else
                {
                    // In copy modes the selected target folder's current children are listed, so
                    // CompareFiles can detect name conflicts.
                    this.targetFile.FileName = selectTargetFolder.FileName;
                    this.targetFile.IsFolder = selectTargetFolder.IsFolder;
                    if (selectTargetFolder.IsFolder)
                    {
                        if (selectTargetFolder.CloudType == CloudEnum.iCloud)
                        {
                            this.targetFile.FileId = selectTargetFolder.Docwsid;
                            this.targetFile.currentdriveid = selectTargetFolder.Drivewsid;
                            long size = 0;
                            this.targetiCloudDrive?.RecurveGetiCloudNodeData(selectTargetFolder, this.targetFile, this.tempPath, ref size);
                            selectTargetFolder.TransferTotalSize = size;
                            this.targetFile.IsiCloud = true;
                        }
                        else
                        {
                            this.GetCloudChildFileList(this.targetCloudid, this.targetFile, false);
                        }
                    }
                    //Cancel
                    if (isCancel)
                    {
                        this.totalCount += this.RecordFailedData(0, this.sourceFile.Count, this.sourceFile, false);
                    }
                }
            }
            CloudManager.SearchCallback -= new Action<SearchEventHandler>(SearchCallBack);
            if (!isCancel)
            {
                // The comparison walks both trees from the temp root. It creates the local staging
                // folders and target folders, and fills downloadList.
                this.CompareFiles(this.sourceFile, this.targetFile, true, this.tempPath);
                if (isCancel)
                {
                    //Record folder
                    this.RecordFailedData(0, this.downloadList.Count, this.downloadList, false);
                }
            }
        }

        /// <summary>
        ///  递归获取文件列表信息
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="fileInformation"></param>
        /// <param name="isGetSourceData"></param>
        private void GetCloudChildFileList(string cloudid, FileInformation fileInformation, bool isGetSourceData)
        {
            // Cancellation stops any further listing; nodes already listed are kept.
            if (isCancel)
            {
                return;
            }
            this.searchCloudDrive = new SearchCloudDrive();
            this.searchCloudDrive.CloudId = cloudid;
            this.searchCloudDrive.SearchText = fileInformation.FileId;
            // An item without an id is searched as the drive root.
            if (string.IsNullOrEmpty(this.searchCloudDrive.SearchText))
            {
                this.searchCloudDrive.SearchText = "root";
            }
            // Results come in pages of 100. SearchCallBack asks for the following pages with the
            // same request and appends each page, so Childrens ends up holding every page.
            this.searchCloudDrive.Limit = 100;
            this.searchCloudDrive.SearchFolder = fileInformation;
            // Waits only when the search was accepted. A rejected search falls through with no
            // children, and the folder is compared as empty.
            if (CloudManager.Search(this.searchCloudDrive))
            {
                this.autoResetEvent.WaitOne();
            }
            this.searchCloudDrive = null;
            if (fileInformation != null && fileInformation.Childrens?.Count > 0)
            {
                foreach (var item in fileInformation.Childrens)
                {
                    if (isCancel)
                    {
                        // When listing the target, cancel just stops the walk. When listing the
                        // source, the folders from here on are recorded as failed and their file
                        // counts are added to totalCount.
                        if (!isGetSourceData)
                        {
                            break;
                        }
                        int index = fileInformation.Childrens.IndexOf(item);
                        //Record folder
                        this.totalCount += this.RecordFailedData(index, fileInformation.Childrens.Count, fileInformation.Childrens, true, true);
                        return;
                    }
                    if (item.IsFolder)
                    {
                        // Depth-first: each subfolder is fully listed, including all its pages,
                        // before the next sibling is searched.
                        this.GetCloudChildFileList(cloudid, item, isGetSourceData);
                    }
                }
            }
        }

        /// <summary>
        /// 搜索回调
        /// </summary>
        /// <param name="model"></param>
        private void SearchCallBack(SearchEventHandler model)
        {
            // A null result starts a 60-second timer instead of releasing the waiter. A later real
            // result stops the timer; otherwise its tick sets the event so the listing thread is
            // not blocked forever.
            if (model == null)
            {
                dispatcherTimer = new DispatcherTimer();
                dispatcherTimer.Interval = TimeSpan.FromSeconds(60);
                dispatcherTimer.Tick += (s, e) =>
                {
                    dispatcherTimer.Stop();
                    dispatcherTimer = null;
                    this.autoResetEvent.Set();
                };
                dispatcherTimer.Start();
                return;
            }
            // SearchFolder is the node passed in the request, so each page is appended to the
            // folder being listed.
            FileInformation fileInformation = model.SearchFolder as FileInformation;
            if (fileInformation != null)
            {
                dispatcherTimer?.Stop();
                dispatcherTimer = null;
                if (fileInformation.Childrens == null)
                {
                    fileInformation.Childrens = new List<FileInformation>();
                }
                if (model.FileList != null && model.FileList.Count > 0)
                {
                    fileInformation.Childrens.AddRange(model.FileList);
                }
                // Another page is requested only if the provider reports more, the page had no
                // error, and the request is still current. Any other case releases the waiting
                // thread, keeping what was collected.
                if (model.IsNextPage && !model.IsError && (this.searchCloudDrive != null))
                {
                    CloudManager.Search(this.searchCloudDrive);
                }
                else
                {
                    this.autoResetEvent.Set();
                }
            }
        }

        /// <summary>
        /// 对比两个文件夹信息
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        private void CompareFiles(List<FileInformation> source, FileInformation target, bool isCreateFolder, string patentPath)
        {
            // A null target or a cancelled task leaves this level unprocessed.
            if (target == null || isCancel)
            {
                return;
            }
            string newPath = patentPath;
            // The local staging folder for this level is created before its children are handled.
            if (isCreateFolder && !Directory.Exists(patentPath))
            {
                System.IO.Directory.CreateDirectory(patentPath);
            }
            if (source != null && source.Count > 0)
            {
                //Compare
                if (target.Childrens != null && target.Childrens.Count > 0)
                {
                    // When the target folder has children, each source item is matched by name.
                    // When it is empty, the else branch treats every source item as new.
                    foreach (var item in source)
                    {
                        if (isCancel)
                        {
                            int index = source.IndexOf(item);
                            this.RecordFailedData(index, source.Count, source, false);
                            return;
                        }
                        //Folder
                        if (item.IsFolder)
                        {
                            // The local path of the subfolder uses a sanitised name, while
                            // matching on the target uses the original name.
                            newPath = Path.Combine(patentPath, FileNameTool.GetValidFileName(item.FileName));
                            //Exists
                            var p = target.Childrens.FirstOrDefault(f => f.IsFolder && item.FileName.Equals(f.FileName));
                            if (p != null)
                            {
                                // For a matched folder, the parent id is taken from the match,
                                // using ParentDriveId on iCloud and ParentId elsewhere. The walk
                                // then continues into the matched folder's children.
                                if (target.IsiCloud)
                                {
                                    item.syncParentid = p.ParentDriveId;
                                }
                                else
                                {
                                    item.syncParentid = p.ParentId;
                                }
                                this.CompareFiles(item.Childrens, p, isCreateFolder, newPath);
                            }
                            else
                            {
                                //Create folder
                                if (isCreateFolder && !Directory.Exists(newPath))
                                {
                                    Directory.CreateDirectory(newPath);
                                }
                                // If the target folder has no FileId, its DropboxId is used as the
                                // parent id.
                                string parentId = target.FileId;
                                if (string.IsNullOrEmpty(parentId))
                                {
                                    parentId = target.DropboxId;
                                }
                                item.FilePath = newPath;
                                // The new target folder is created, and the helper queues every
                                // file beneath it. For iCloud the parent is the target's drive id;
                                // other clouds use parentId.
                                if (target.IsiCloud)
                                {
                                    item.syncParentid = target.currentdriveid;
                                    this.CreateiCloudFolder(item);
                                }
                                else
                                {
                                    this.CreateCloudFolder(this.targetCloudid, parentId, item);
                                }
                            }
                        }
                        //File
                        else
                        {
                            item.FilePath = newPath;
                            item.syncParentid = target.FileId;
                            // Files match case-insensitively. iCloud target names are rebuilt with
                            // their lowercase extension first, so "Report.PDF" matches an iCloud
                            // entry "report" with extension "pdf".
                            var p = target.Childrens.FirstOrDefault(f =>
                                {
                                    bool isEquals = false;
                                    if (!f.IsFolder)
                                    {
                                        if (f.IsiCloud)
                                        {
                                            string fileName = f.FileName;
                                            if (!string.IsNullOrEmpty(f.data_file_extension))
                                            {
                                                fileName = f.FileName + "." + f.data_file_extension.ToLower();
                                            }
                                            if (item.FileName?.Equals(fileName, StringComparison.OrdinalIgnoreCase) ?? false)
                                            {
                                                isEquals = true;
                                            }
                                        }
                                        else
                                        {
                                             if (item.FileName?.Equals(f.FileName,StringComparison.OrdinalIgnoreCase) ?? false)
                                            {
                                                isEquals = true;
                                            }
                                        }
                                    }
                                    return isEquals;
                                });
                            if (p == null)
                            {
                                // Any old staged copy of a new file is deleted so the download
                                // starts from nothing.
                                item.syncFileName = item.FileName;
                                CommonTools.TryDeleteFile(System.IO.Path.Combine(newPath, FileNameTool.GetValidFileName(item.FileName)));
                                this.downloadTotalCount++;
                                this.downloadList.Add(item);
                            }
                            //Exists file,Variable:syncMode  conflict
                            else
                            {
                                // A name clash is handled only in copy mode: rename queues a
                                // renamed copy, skip records the file as failed. Other modes leave
                                // the clash out of the transfer but still count it in totalCount.
                                if (syncResquestModel.SyncMode.Equals("copy"))
                                {
                                    if (syncResquestModel.Conflict.Equals("rename"))
                                    {
                                        string compareName;
                                        int index = 1;
                                        string pathExtension = "";
                                        string fileName = item.FileName;
                                        // The extension is split off at the last dot, and only
                                        // when the dot is not the first character, so ".env" stays
                                        // whole and "a.b.txt" splits into "a.b" and ".txt".
                                        if (!item.IsFolder && fileName.LastIndexOf(".") > 0)
                                        {
                                            pathExtension = fileName.Substring(fileName.LastIndexOf("."));
                                            fileName = fileName.Substring(0, fileName.LastIndexOf("."));
                                        }
                                        // Suffixes build on the previous attempt. If "report.txt"
                                        // and "report (1).txt" both exist, the next name tried is
                                        // "report (1) (2).txt". The loop ends at the first name
                                        // with no file of that name in the target folder.
                                        while (true)
                                        {
                                            compareName = fileName;
                                            if (!string.IsNullOrEmpty(pathExtension))
                                            {
                                                compareName += pathExtension;
                                            }
                                            //Find
                                            var child = target.Childrens.FirstOrDefault(f =>
                                                {
                                                    bool isFind = false;
                                                    if (!f.IsFolder)
                                                    {
                                                        if (f.IsiCloud)
                                                        {
                                                            string sourceFileName = f.FileName;
                                                            if (!string.IsNullOrEmpty(f.data_file_extension))
                                                            {
                                                                sourceFileName = f.FileName + "." + f.data_file_extension.ToLower();
                                                            }
                                                            if (compareName?.Equals(sourceFileName, StringComparison.OrdinalIgnoreCase) ?? false)
                                                            {
                                                                isFind = true;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (compareName?.Equals(f.FileName, StringComparison.OrdinalIgnoreCase) ?? false)
                                                            {
                                                                isFind = true;
                                                            }
                                                        }
                                                    }
                                                    return isFind;    
                                                });
                                            if (child == null)
                                            {
                                                item.FileName = compareName;
                                                break;
                                            }
                                            else
                                            {
                                                fileName = fileName + " (" +index +")";
                                                index++;
                                            }
                                        }
                                        this.downloadTotalCount++;
                                        this.downloadList.Add(item);
                                    }
                                    else if (syncResquestModel.Conflict.Equals("skip"))
                                    {
                                        // In skip mode an existing file is counted as failed, with
                                        // a message saying nothing needed syncing.
                                        this.failedCount++;
                                        this.localSyncModel.SyncProgress.message = LanguageResManager.GetResourceValue("FailedMessage_NoItemNeedSync");
                                        this.localSyncModel.FailedList.Add(item.FileName);
                                    }
                                }
                            }
                            this.totalCount++;
                        }
                    }
                }
                else
                {
                    // The target folder is empty, so folders are created as they are and every
                    // file is queued.
                    foreach (var item in source)
                    {
                        if (isCancel)
                        {
                            int index = source.IndexOf(item);
                            this.RecordFailedData(index, source.Count, source, false);
                            return;
                        }
                        if (item.IsFolder)
                        {
                            string parentId = target.FileId;
                            if (string.IsNullOrEmpty(parentId))
                            {
                                parentId = target.DropboxId;
                            }
                            // The folder keeps the parent directory as FilePath. CreateCloudFolder
                            // appends the folder's own name to it when staging its children.
                            item.syncParentid = target.currentdriveid;
                            item.FilePath = patentPath;
                            if (target.IsiCloud)
                            {
                                this.CreateiCloudFolder(item);
                            }
                            else
                            {
                                this.CreateCloudFolder(this.targetCloudid, parentId, item);
                            }
                        }
                        else
                        {
                            item.syncParentid = target.FileId;
                            item.FilePath = newPath;
                            // Any stale staged copy is removed before the file is queued, as in
                            // the matching branch.
                            CommonTools.TryDeleteFile(System.IO.Path.Combine(newPath, FileNameTool.GetValidFileName(item.FileName)));
                            this.downloadTotalCount++;
                            this.totalCount++;
                            this.downloadList.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create cloud folder
        /// </summary>
        /// <param name="cloudId"></param>
        /// <param name="parentId"></param>
        /// <param name="fileInformation"></param>
        private string CreateCloudFolder(string cloudId, string parentId, FileInformation fileInformation)
        {
            // Only folders are created; a file gets an empty id and nothing else happens.
            if (!fileInformation.IsFolder)
            {
                return "";
            }
            string newId = "";
            newId = CloudManager.CreateFolder(cloudId, parentId, fileInformation.FileName);
            // An empty id means creating failed. Every file below this folder is then recorded as
            // failed, and Childrens is cleared so nothing beneath it is queued.
            if (string.IsNullOrEmpty(newId))
            {
                int count = this.GetFileCount(fileInformation.Childrens, false, "", this.localSyncModel.FailedList, false);
                this.currCount += count;
                this.failedCount += count;
                this.totalCount += count;
                fileInformation.Childrens?.Clear();
            }
            else if (fileInformation.Childrens != null && fileInformation.Childrens.Count > 0)
            {
                // Children are staged locally in FilePath joined with this folder's sanitised
                // name, and get the new folder id as their target parent.
                string newPath = System.IO.Path.Combine(fileInformation.FilePath, FileNameTool.GetValidFileName(fileInformation.FileName));
                if (!System.IO.Directory.Exists(newPath))
                {
                    System.IO.Directory.CreateDirectory(newPath);
                }
                foreach (var f in fileInformation.Childrens)
                {
                    // From the current child on, the remaining children are recorded as failed,
                    // and the files already queued stay queued.
                    if (isCancel)
                    {
                        int index = fileInformation.Childrens.IndexOf(f);
                        this.RecordFailedData(index, fileInformation.Childrens.Count, fileInformation.Childrens, false);
                        break;
                    }
                    f.FilePath = newPath;
                    f.syncFileName = f.FileName;
                    f.syncParentid = newId;
                    f.ParentId = newId;
                    if (!f.IsFolder)
                    {
                        this.totalCount++;
                        this.downloadTotalCount++;
                        this.downloadList.Add(f);
                    }
                    else
                    {
                        // Subfolders are created under the new id. Their FilePath is this folder's
                        // staging path, so the next level joins its own name onto it.
                        this.CreateCloudFolder(cloudId, newId, f);
                    }
                }
            }
            return newId;
        }

        /// <summary>
        /// Create iCloud folder
        /// </summary>
        /// <param name="fileInformation"></param>
        private void CreateiCloudFolder(FileInformation fileInformation)
        {
            string userAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/40.0.2214.93 Safari/537.36";
            iCloudCreatFolderGetData iCloudCreatFolderJson = null;
            NetClient netClient = null;
            // The request client uses the account's cookie container when it has one, and
            // otherwise its plain cookie value.
            if (this.targetiCloudDrive?.icloudAccount?.ICloudClient != null)
            {
                if (this.targetiCloudDrive.icloudAccount.ICloudClient.CookieContainerData == null)
                {
                    netClient = new NetClient(this.targetiCloudDrive.icloudAccount.ICloudClient.cookie, "https://www.icloud.com", "https://www.icloud.com", "*/*", "text/plain", userAgent);
                }
                else
                {
                    netClient = new NetClient(this.targetiCloudDrive.icloudAccount.ICloudClient.CookieContainerData, "https://www.icloud.com", "https://www.icloud.com", "*/*", "text/plain", userAgent);
                }
            }
            else
            {
                // Without a target iCloud client nothing can be created: every file in the subtree
                // is counted as failed and the children are dropped.
                int count = this.GetFileCount(fileInformation.Childrens, false, "", this.localSyncModel.FailedList, false);
                this.currCount += count;
                this.failedCount += count;
                this.totalCount += count;
                //Clear list
                fileInformation.Childrens?.Clear();
                return;
            }
            if (netClient != null)
            {
                // The folder is created under syncParentid, which holds the parent's drive id,
                // together with the account's dsid.
                iCloudCreatFolderJson = iCloudCreateFolderManager.CreateDriverFolderInfo(fileInformation.FileName, fileInformation.syncParentid, netClient, targetiCloudDrive?.icloudAccount?.ICloudClient?.currentdsid);
            }
            if (iCloudCreatFolderJson != null)
            {
                // The created folder's drive id becomes the parent for subfolders, and its
                // document id becomes the upload parent for files.
                fileInformation.currentdriveid = iCloudCreatFolderJson.folders[0].drivewsid;
                fileInformation.FileId = iCloudCreatFolderJson.folders[0].docwsid;
                if (fileInformation.Childrens != null && fileInformation.Childrens.Count > 0)
                {
                    foreach (var f in fileInformation.Childrens)
                    {
                        if (isCancel)
                        {
                            int index = fileInformation.Childrens.IndexOf(f);
                            this.RecordFailedData(index, fileInformation.Childrens.Count, fileInformation.Childrens, false);
                            return;
                        }
                        f.syncFileName = f.FileName;
                        f.syncParentid = fileInformation.currentdriveid;
                        // Files are staged directly in this folder's FilePath. Here FilePath is
                        // the folder's own local path, unlike CreateCloudFolder, where it is the
                        // parent path.
                        if (!f.IsFolder)
                        {
                            f.syncParentid = fileInformation.FileId;
                            f.FilePath = fileInformation.FilePath;
                            CommonTools.TryDeleteFile(System.IO.Path.Combine(fileInformation.FilePath, f.FileName));
                            this.totalCount++;
                            this.downloadTotalCount++;
                            this.downloadList.Add(f);
                        }
                        else
                        {
                            //Set path
                            f.FilePath = System.IO.Path.Combine(fileInformation.FilePath, f.FileName);
                            this.CreateiCloudFolder(f);
                        }
                    }
                }
            }
            else
            {
                // A failed create is handled like a missing client: every file beneath is recorded
                // as failed and the children are cleared.
                int count = this.GetFileCount(fileInformation.Childrens, false, "", this.localSyncModel.FailedList, false);
                this.currCount += count;
                this.failedCount += count;
                this.totalCount += count;
                fileInformation.Childrens?.Clear();
            }
        }

        /// <summary>
        /// 获取文件总数（只统计文件，不统计文件夹）
        /// </summary>
        /// <param name="source"></param>
        /// <param name="parentPath">isCreateFolder=False 传""</param>
        /// <returns></returns>
        private int GetFileCount(List<FileInformation> source, bool isCreateFolder,string parentPath,List<string> failedList,bool isRecordFolder)
        {
            // Counts files recursively, skipping folders themselves. Each counted file's name goes
            // into failedList when that list is given, and folder names are added too when
            // isRecordFolder is true.
            string newPath = parentPath;
            int count = 0;
            //Create folder
            if (isCreateFolder && !Directory.Exists(parentPath))
            {
                Directory.CreateDirectory(parentPath);
            }
            if(source!=null && source.Count > 0)
            {
                foreach(var item in source)
                {
                    if(item.IsFolder)
                    {
                        // With isCreateFolder, the local folder tree is mirrored and any staged
                        // file at each path is deleted. An empty parentPath aborts the walk and
                        // returns the count so far.
                        if (isCreateFolder)
                        {
                            if (string.IsNullOrEmpty(parentPath))
                            {
                                LogMessager.WriteInfo("Request to create folder,but path is null.");
                                return count;
                            }
                            newPath = Path.Combine(parentPath, FileNameTool.GetValidFileName(item.FileName));
                        }
                        if (isRecordFolder)
                        {
                            failedList.Add(item.FileName);
                        }
                        count += this.GetFileCount(item.Childrens, isCreateFolder, newPath, failedList, isRecordFolder);
                    }
                    else
                    {
                        // Files with no name are skipped and not counted.
                        if (string.IsNullOrEmpty(item.FileName))
                        {
                            LogMessager.WriteInfo("Request to Combine file path,but file name is null.");
                            continue;
                        }
                        if (failedList != null)
                        {
                            failedList.Add(item.FileName);
                        }
                        if (isCreateFolder)
                        {
                            item.FilePath = newPath;
                            CommonTools.TryDeleteFile(Path.Combine(newPath, FileNameTool.GetValidFileName(item.FileName)));
                        }
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 同步任务执行完成回调
        /// </summary>
        private void OnTaskCompleted()
        {
            // When cancelled, the fallback timer is stopped and the progress is marked "cancel".
            // files_count is set to the number of failed files.
            if (isCancel)
            {
                if (timer != null)
                {
                    timer.Stop();
                    timer = null;
                }
                this.localSyncModel.SyncProgress.files_count = this.failedCount.ToString();
                this.localSyncModel.SyncProgress.code = "cancel";
                this.localSyncModel.SyncProgress.message = LanguageResManager.GetResourceValue("FailedMessage_UserCanceled");
            }
            if (Application.Current != null)
            {
                // Completion changes UI-bound items, so it runs on the UI thread. Staged files are
                // deleted only after that call returns.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (exportItems != null)
                    {
                        foreach (var info in exportItems)
                        {
                            info.IsTransfering = false;
                        }
                    }
                    this.CreateCompleteModel();
                }));
            }
            DeleteExistsFile();
        }

        /// <summary>
        /// Create complete item
        /// </summary>
        private void CreateCompleteModel()
        {
            // Converts the finished task into the same model used for completed sync tasks, so
            // SyncViewModel can show it in the completed list.
            var cloudTaskModel = new CloudTaskModel();
            cloudTaskModel.task = new CloudTaskItemModel();
            cloudTaskModel.task.created_at = this.localSyncModel.TaskModel.PStartTime;
            cloudTaskModel.task.name = this.localSyncModel.TaskModel.Task.TaskName;
            cloudTaskModel.task.target_drive_id = this.localSyncModel.TaskModel.Task.TaskTargetID;
            cloudTaskModel.task.source_drive_id = this.localSyncModel.TaskModel.Task.TaskSourceID;
            cloudTaskModel.task.channel = ETSChannel.sticky.ToString();
            cloudTaskModel.task.mode = this.localSyncModel.TaskModel.Task.TaskModel.ToString();
            if (this.localSyncModel.FailedList != null)
            {
                cloudTaskModel.files = new List<CloudTaskFialedModel>();
                CloudTaskFialedModel model;
                foreach (string name in this.localSyncModel.FailedList)
                {
                    model = new CloudTaskFialedModel();
                    model.name = name;
                    cloudTaskModel.files.Add(model);
                }
            }
            cloudTaskModel.count = this.totalCount;
            // The task counts as a success only when failedCount is zero. Otherwise the number of
            // failed files is reported with the names from FailedList.
            if (this.failedCount == 0)
            {
                cloudTaskModel.status = "success";
            }
            else
            {
                cloudTaskModel.files_count = this.failedCount;
                cloudTaskModel.status = "failed";
            }
            cloudTaskModel.code = this.localSyncModel.SyncProgress.code;
            cloudTaskModel.code_text = this.localSyncModel.SyncProgress.message;
            cloudTaskModel.updated_at = DateTime.Now.ToString();
            var completeItem = SyncViewModel.GetInstance().ToViewModel(cloudTaskModel, ListViewSourceTypeEnum.SyncComplete);
            //设置界面显示为同步模式
            completeItem.PSyncMode = localSyncModel.TaskModel.PSyncMode;
            completeItem.DetailVisibility = Visibility.Visible;
            completeItem.IsSelected = true;
            // The new item is the only selected, expanded entry, and it is inserted at the top of
            // the completed list.
            SyncViewModel.GetInstance().ListSyncComplete.ToList().ForEach(p => p.IsSelected = false);
            SyncViewModel.GetInstance().ListSyncComplete.ToList().ForEach(p => p.DetailVisibility = Visibility.Collapsed);
            SyncViewModel.GetInstance().ListSyncComplete.Insert(0, completeItem);
            // The syncing entry with the same task id is removed, if it is still there.
            var removeItem = SyncViewModel.GetInstance().ListSyncing.FirstOrDefault(p => p.TaskID == localSyncModel.TaskModel.TaskID);
            if (removeItem != null)
            {
                SyncViewModel.GetInstance().ListSyncing.Remove(removeItem);
            }

            CloudManager.CloudFinish -= new Action<FinishEventhandler>(CloudManager_DownLoadCloudFinish);
            CloudManager.CloudProgress -= new Action<ProgressEventhandler>(CloudManager_DownLoadCloudProgress);
            // The counters are cleared after the item is built. Anything reading them afterwards,
            // such as analytics, sees zero.
            this.totalCount = 0;
            this.currCount = 0;
        }
        private void DeleteExistsFile()
        {
            // Only the top-level export items are removed from the temp folder: folders
            // recursively, files singly. Entries without a name are skipped.
            if (this.localSyncModel.ExportItem?.Count > 0)
            {
                foreach (var item in this.localSyncModel.ExportItem)
                {
                    if (!string.IsNullOrEmpty(item.FileName))
                    {
                        string newPath = Path.Combine(this.tempPath, FileNameTool.GetValidFileName(item.FileName));
                        if (item.IsFolder)
                        {
                            CommonTools.DeleteFolder(newPath);
                        }
                        else
                        {
                            CommonTools.TryDeleteFile(newPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 删除正在同步任务
        /// </summary>
        /// <param name="taskModel"></param>
        private void OnDeleteSyncTaskCommand(SyncTaskModel taskModel)
        {
            ChildWindowModel childWindowModel = new ChildWindowModel();
            // Nothing changes unless the user confirms the dialog.
            childWindowModel.WindowClosedEvent += new Action<bool>((result) =>
            {
                if (result)
                {
                    this.localSyncModel.TaskModel.CancelingText = LanguageResManager.GetResourceValue("SyncControl_CancelingTask");
                    this.localSyncModel.TaskModel.CancelingVisibility = Visibility.Visible;
                    // If the worker has not wound down, a 30-second timer raises
                    // CancelSyncTaskEvent and completes the task. It only does this when that
                    // event has subscribers, and it ticks again every 30 seconds until
                    // OnTaskCompleted stops it.
                    timer = new DispatcherTimer();
                    timer.Interval = TimeSpan.FromSeconds(30);
                    timer.Tick += (s, e) =>
                    {
                        if (this.CancelSyncTaskEvent != null)
                        {
                            this.CancelSyncTaskEvent();
                            OnTaskCompleted();
                        }
                    };
                    timer.Start();
                    // The flag is set before the current transfer is cancelled, so the loops see
                    // it as soon as the blocking transfer call returns.
                    this.isCancel = true;
                    //Cancel
                    CloudManager.Cancel(this.localSyncModel.TaskModel.Task?.TaskSourceID, this.currTransferId, OperaType.download);
                    CloudManager.Cancel(this.localSyncModel.TaskModel.Task?.TaskTargetID, this.currTransferId, OperaType.upload_syncFile);
                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.SyncCloudContent, EventAction.MenuControlFunction, "Success---Syncing");
                }
            });
            string childWindowTitle = LanguageResManager.GetResourceValue("CWTitle_SyncTaskCancel");
            string childWindowTip = LanguageResManager.GetResourceValue("CWTip_SyncTaskCancel");
            ToolsHelperView.OpenConfirmWindow(childWindowModel, ButtonTypeEnum.YesNO, childWindowTitle, childWindowTip);
        }

        /// <summary>
        /// 记录失败的项目
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="fileList"></param>
        /// <returns>返回失败的总数</returns>
        private int RecordFailedData(int startIndex, int endIndex, List<FileInformation> fileList,bool isRecordFolder,bool isOnlyFolder = false)
        {
            int failedTotal = 0;
            // endIndex is exclusive. Folder entries add the files inside them, and plain files are
            // recorded unless isOnlyFolder is true. For example, indexes 1 to 3 holding a folder
            // with 2 files and 1 plain file add 3 to failedCount.
            for (int i = startIndex; i < endIndex; i++)
            {
                if (fileList[i].IsFolder)
                {
                    int folderFailedTotal = this.GetFileCount(fileList[i].Childrens, false, "", this.localSyncModel.FailedList, isRecordFolder);
                    this.failedCount += folderFailedTotal;
                    this.currCount += folderFailedTotal;
                    if (isRecordFolder)
                    {
                        // The returned total includes folder contents only when isRecordFolder is
                        // set. Files are always included, so callers that ignore the result still
                        // had failedCount updated.
                        failedTotal += folderFailedTotal;
                    }
                    // A recorded folder with no files inside is listed by its own name, so it is
                    // not lost from the failure report.
                    if (isRecordFolder && folderFailedTotal == 0)
                    {
                        this.localSyncModel.FailedList.Add(fileList[i].FileName);
                    }
                }
                else if (!isOnlyFolder)
                {
                    this.failedCount++;
                    this.currCount++;
                    failedTotal++;
                    this.localSyncModel.FailedList.Add(fileList[i].FileName);
                }
            }
            return failedTotal;
        }

        /// <summary>
        /// icloud下载文件进度回调
        /// </summary>
        /// <param name="totalByte"></param>
        /// <param name="transferedByte"></param>
        /// <param name="downloadId"></param>
        private void DownloadIcloudFile_ProgressTransferEvent(long totalByte, long transferedByte, string downloadId)
        {
            // Progress for an iCloud download is per file and maps onto the first half of the bar.
            // For example, 300 of 600 bytes gives 0.25, shown as 25%.
            var p = (double)transferedByte / totalByte / 2;
            this.localSyncModel.TaskModel.Progress = p * 100;
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SyncViewModel.GetInstance().CreateSyncingProgress(localSyncModel.TaskModel);
                }));
            }
        }

        /// <summary>
        /// 下载文件进度回调
        /// </summary>
        /// <param name="obj"></param>
        private void CloudManager_DownLoadCloudProgress(ProgressEventhandler obj)
        {
            // Progress from transfers not started by this task is ignored.
            if (this.localSyncModel?.DownloadIdList?.FirstOrDefault(p => p == obj.TaskId) == null)
            {
                return;
            }
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    //下载阶段的进度按总进度的50%计算
                    double progress = obj.Progress;
                    // Finished downloads plus the fraction of the current one, over all queued
                    // downloads, halved. For example, 2 done, 50% of the third, 4 queued gives 2.5
                    // / 4 / 2 = 0.3125, shown as 31.25%.
                    progress = (this.downloadedCount + progress / 100) / this.downloadTotalCount / 2;
                    this.localSyncModel.TaskModel.Progress = progress * 100;
                    SyncViewModel.GetInstance().CreateSyncingProgress(localSyncModel.TaskModel);
                }));
            }

        }

        /// <summary>
        /// 上传文件进度回调
        /// </summary>
        /// <param name="obj"></param>
        private void CloudManager_UploadCloudProgress(ProgressEventhandler obj)
        {
            // The upload half starts at 50%. For example, 3 files done, the current one at 50%, 10
            // in total gives 3.5 / 10 / 2 + 0.5 = 0.675, shown as 67.5%.
            double progress = (this.currCount + (double)obj.Progress / 100) / this.totalCount / 2 + 0.5;
            this.localSyncModel.TaskModel.Progress = progress * 100;
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SyncViewModel.GetInstance().CreateSyncingProgress(localSyncModel.TaskModel);
                }));
            }
        }

        /// <summary>
        /// 上传Iclodu文件进度回调
        /// </summary>
        /// <param name="totalByte"></param>
        /// <param name="transferedByte"></param>
        private void UploadiCloudFile_ProgressEvent(long totalByte, long transferedByte)
        {
            // currCount is clamped to totalCount so the bar cannot pass 100% when more files have
            // been counted as finished than were counted in total.
            if (this.currCount > this.totalCount)
            {
                this.currCount = this.totalCount;
            }
            //上传过程中假设每一个已经下载完毕的文件的进度都是100%
            double progress = (this.currCount + (double)transferedByte / totalByte) / this.totalCount / 2 + 0.5;
            this.localSyncModel.TaskModel.Progress = progress * 100;
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SyncViewModel.GetInstance().CreateSyncingProgress(localSyncModel.TaskModel);
                }));
            }
        }

        /// <summary>
        /// 文件下载完成
        /// </summary>
        /// <param name="obj"></param>
        private void CloudManager_DownLoadCloudFinish(FinishEventhandler obj)
        {
            
        }

        /// <summary>
        /// Cloud exception
        /// </summary>
        /// <param name="obj"></param>
        private void CloudManager_DownLoadCloudException(ExceptionEventHandler obj)
        {
            // Only timeouts from the source drive change the message, which then reports a timeout
            // instead of the generic failure.
            if (obj.CloudId == this.localSyncModel.TaskModel.Task?.TaskSourceID)
            {
                if (obj?.ResponseCode == "Timeout")
                {
                    this.localSyncModel.SyncProgress.message = LanguageResManager.GetResourceValue("FailedMessage_TimeOut");
                }
            }
        }

        /// <summary>
        /// 创建同步正在同步项目
        /// </summary>
        /// <param name="exportItems"></param>
        /// <param name="syncResquestModel"></param>
        private void CreateSyncingTaskItem(List<CloudDetailEntityModel> exportItems, SyncResquestModel syncResquestModel)
        {
            var id = Guid.NewGuid().ToString();
            // This creates localSyncModel, which every later step writes to, so it has to run
            // before the worker touches progress or the failure list.
            localSyncModel = new LocalSyncModel();
            localSyncModel.ExportItem = exportItems;
            localSyncModel.TaskModel = CreateSyncTask(syncResquestModel, id);
            localSyncModel.SyncProgress = new SyncProgressModel();
            localSyncModel.SyncProgress.id = id;
            // count holds the number of top-level export items, not the number of files.
            localSyncModel.SyncProgress.count = exportItems.Count.ToString();
            localSyncModel.SyncProgress.files_count = "0";
        }

        /// <summary>
        /// 创建Task Item
        /// </summary>
        /// <param name="syncResquestModel"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private SyncTaskModel CreateSyncTask(SyncResquestModel syncResquestModel, string id)
        {
            SyncTaskModel taskModel = new SyncTaskModel();
            taskModel.TransferEnumType = ListViewSourceTypeEnum.Syncing;
            taskModel.TaskID = id;
            taskModel.TaskImage = LanguageResManager.GetResourceValue("ATC_Sync_Online");
            // The item's cancel button runs the confirm-and-cancel flow for this instance.
            taskModel.CancelCommand = new RelayCommand(p =>
            {
                this.OnDeleteSyncTaskCommand(taskModel);
            });
            taskModel.Task = new TaskItemModel();
            taskModel.Task.Channel = ETSChannel.sticky;
            taskModel.PSyncFrequencyVisibility = Visibility.Collapsed;
            taskModel.CreateTime = DateTime.Now;
            if (syncResquestModel != null)
            {
                taskModel.Task.TaskSourceID = syncResquestModel.SourcedriveId;
                taskModel.Task.TaskTargetID = syncResquestModel.TargetdriveId;
                taskModel.Task.TaskName = syncResquestModel.Name;
            }
            taskModel.TransferStateText = LanguageResManager.GetResourceValue("SyncFilesControl_Analysising");
            taskModel.PStartTime = DateTime.Now.ToString(ConvertParameters.timeFormat);
            taskModel.PSyncChannelVisibility = Visibility.Visible;
            taskModel.PSyncChannel = LanguageResManager.GetResourceValue("SyncFileTaskControl_PaseModeTitle3");
            ETSMode Mode;
            // A SyncMode that does not parse leaves Mode at the enum's default value.
            Enum.TryParse<ETSMode>(syncResquestModel.SyncMode, out Mode);
            taskModel.Task.TaskModel = Mode;
            //Source cloud info
            MenuCloudDataMode menuItem = this.FindCloud(syncResquestModel.SourcedriveId);
            if (menuItem != null)
            {
                taskModel.PSourceCloudName = menuItem.CloudNormalName;
                if (string.IsNullOrEmpty(menuItem.CloudNormalName))
                {
                    taskModel.PSourceCloudName = menuItem.CloudDisplayName;
                }
                taskModel.PSourceCloudIcon = menuItem.CloudIcon.ToString();
                taskModel.PSourceCloudUserName = menuItem?.WebCloudBaseModel?.DriverInfo?.userDisplayName;
                taskModel.SourceCloudType = menuItem.CloudType.ToString();
            }
            else if (this.sourceiCloudDrive != null && this.sourceiCloudDrive.CloudParentNode != null)
            {
                taskModel.PSourceCloudName = CloudDataHelp.GetCloudDisplayName(this.sourceiCloudDrive.CloudParentNode.CloudType);
                taskModel.PSourceCloudIcon = CloudDataHelp.CreatCloudIcon(this.sourceiCloudDrive.CloudParentNode.CloudType, CloudIConSize.size_40).ToString();
                taskModel.PSourceCloudUserName = menuItem?.WebCloudBaseModel?.DriverInfo?.userDisplayName;
                taskModel.SourceCloudType = this.sourceiCloudDrive.CloudParentNode.CloudType.ToString();
            }
            //Target cloud info
            menuItem = this.FindCloud(syncResquestModel.TargetdriveId);
            if (menuItem != null)
            {
                taskModel.PTargetCloudName = menuItem.CloudNormalName;
                // The target cloud's display name is stored in sourceFolderName and later prefixes
                // the backup folder name.
                this.sourceFolderName = CloudDataHelp.GetCloudDisplayName(menuItem.CloudType);
                if (string.IsNullOrEmpty(menuItem.CloudNormalName))
                {
                    taskModel.PTargetCloudName = CloudDataHelp.GetCloudDisplayName(menuItem.CloudType);
                }
                taskModel.PTargetCloudIcon = menuItem.CloudIcon.ToString();
                taskModel.PTargetCloudUserName = menuItem?.WebCloudBaseModel?.DriverInfo?.userDisplayName;
                taskModel.TargetCloudType = menuItem.CloudType.ToString();
            }
            else if (this.targetiCloudDrive != null && this.targetiCloudDrive.CloudParentNode != null)
            {
                taskModel.PTargetCloudName = CloudDataHelp.GetCloudDisplayName(this.targetiCloudDrive.CloudParentNode.CloudType);
                taskModel.PTargetCloudIcon = CloudDataHelp.CreatCloudIcon(this.targetiCloudDrive.CloudParentNode.CloudType, CloudIConSize.size_40).ToString();
                taskModel.PTargetCloudUserName = menuItem?.WebCloudBaseModel?.DriverInfo?.userDisplayName;
                taskModel.TargetCloudType = this.targetiCloudDrive.CloudParentNode.CloudType.ToString();
            }
            //Sync Mode
            if (syncResquestModel.SyncMode.Equals("copy"))
            {
                if (syncResquestModel.Conflict.Equals("rename"))
                {
                    taskModel.PSyncMode = LanguageResManager.GetResourceValue("SyncFileTaskControl_Mode2_Title");
                }
                else if (syncResquestModel.Conflict.Equals("skip"))
                {
                    taskModel.PSyncMode = LanguageResManager.GetResourceValue("SyncFileTaskControl_Mode1_Title");
                }
            }
            else if (syncResquestModel.SyncMode.Equals("backup") && syncResquestModel.Conflict.Equals("skip"))
            {
                taskModel.PSyncMode = LanguageResManager.GetResourceValue("SyncFileTaskControl_Mode3_Title");
            }
            taskModel.DetailVisibility = Visibility.Visible;
            taskModel.IsSelected = true;
            // The new task becomes the only selected, expanded syncing entry, and it is inserted
            // at the top of the list.
            SyncViewModel.GetInstance().ListSyncing.ToList().ForEach(p => p.IsSelected = false);
            SyncViewModel.GetInstance().ListSyncing.ToList().ForEach(p => p.DetailVisibility = Visibility.Collapsed);
            SyncViewModel.GetInstance().ListSyncing.Insert(0, taskModel);

            return taskModel;
        }

        /// <summary>
        /// Returns the first menu entry whose cloud id matches. It returns null when the menu view
        /// model is not available or no entry matches.
        /// </summary>
        private MenuCloudDataMode FindCloud(string cloudId)
        {
            MenuCloudDataMode cloudModel = null;
            var menuControl = ProgramCaches.getInstence().MenuControlVM;
            if (menuControl != null)
            {
                foreach (var item in menuControl.MyCloudList)
                {
                    if (item.WebCloudBaseModel?.CloudId == cloudId)
                    {
                        cloudModel = item;
                        break;
                    }
                }
            }
            return cloudModel;
        }

        /// <summary>
        /// Create start message to ga
        /// </summary>
        /// <param name="guid"></param>
        private void CreateStartMessageToGA(SyncResquestModel resquestModel, string guid)
        {
            // The category pairs the two cloud types, such as source type "-" target type. The
            // action is the mode name followed by "---" and the trace id.
            StringBuilder category = new StringBuilder();
            category.Append(localSyncModel.TaskModel.SourceCloudType);
            category.Append("-");
            category.Append(localSyncModel.TaskModel.TargetCloudType);
            StringBuilder action = new StringBuilder();
            action.Append(this.GetSyncModel(resquestModel));
            action.Append("---");
            action.Append(guid);
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.SyncCloudContent, category.ToString(), action.ToString());
        }

        /// <summary>
        /// Create end message to ga
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="startTime"></param>
        private void CreateEndMessageToGA(SyncResquestModel resquestModel, string guid, DateTime startTime)
        {
            DateTime endTime = DateTime.Now;
            TimeSpan takeTime = endTime.Subtract(startTime);
            StringBuilder category = new StringBuilder();
            category.Append(localSyncModel.TaskModel.SourceCloudType);
            category.Append("-");
            category.Append(localSyncModel.TaskModel.TargetCloudType);
            StringBuilder action = new StringBuilder();
            action.Append(this.GetSyncModel(resquestModel));
            // The end action lists the size, only when something was uploaded, then elapsed
            // seconds, successes (totalCount minus failedCount), the total and the trace id,
            // joined by "---". For example: "One-way Sync---Time:
            // 12.5---SuccessCount:8---TotalCount:10---" followed by the id.
            if(this.totalSize > 0)
            {
                action.Append("---");
                action.Append("Size: " + ToolsHelperView.GetFileSizeString(this.totalSize, 2, true));
            }
            action.Append("---");
            action.Append("Time: " + takeTime.TotalSeconds);
            int successCount = totalCount - failedCount;
            action.Append("---");
            action.Append("SuccessCount:" + successCount);
            action.Append("---");
            action.Append("TotalCount:" + totalCount);
            action.Append("---");
            action.Append(guid);
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.SyncCloudContent, category.ToString(), action.ToString());
        }

        private string GetSyncModel(SyncResquestModel resquestModel)
        {
            string module = "";
            string syncMode = resquestModel.SyncMode;
            // Maps the request's mode and conflict pair to an analytics label. Any pair not listed
            // gives an empty string.
            if (syncMode.Equals("copy"))
            {
                if (resquestModel.Conflict.Equals("rename"))
                {
                    module = "One-way Cumulative Sync";
                }
                else if (resquestModel.Conflict.Equals("skip"))
                {
                    module = "One-way Sync";
                }
            }
            else if (syncMode.Equals("backup") && resquestModel.Conflict.Equals("skip"))
            {
                module = "One-way Backup sync";
            }
            return module;
        }
    }
}
