/*
 * Queues downloads of cloud items to the local PC and tracks them as rows in
 * CloudTransferManager's shared DownLoadDataList. ExportCloudData and ExportCompleteCloudData each
 * work on a background thread: they prepare each item as a download row on the UI thread, then
 * wrap the real download in an unstarted Task placed in a wait queue keyed by the cloud type's
 * name. DownloadThreadManager moves waiting tasks into the running set and starts them while that
 * cloud type has fewer than MAXTASK running. Non-iCloud downloads report back through
 * CloudManager's static progress, finish and exception events, which update the rows, record
 * history and analytics, and free the slot for the next task; iCloud downloads free their own slot
 * when they return. The two queue dictionaries are static and touched only while taskLock is held.
 */
#region

using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.LocalManager;
using AnyTrans_for_Cloud.LocalViews.ControlPanels;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Model.CloudPageData;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Utilities.Caches;
using AnyTrans_for_Cloud.Utilities.HistoryMonitor;
using AnyTrans_for_Cloud.ViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.iCloud;
using AnyTrans_for_Cloud.iCloud.Tools;
using Clouder;
using CloudManagerment;
using CloudObject.EventHandler;
using CloudObject;
using GoogleTracing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ToolHelper.Common;
using ToolHelper.DataBase;
using ToolHelper.FileNameTools;
using ToolHelper.Model;
using ToolHelper.SysLog;
using AnyTrans_for_Cloud.OneDrive;
using AnyTrans_for_Cloud.YouTube;
using System.IO;

#endregion

namespace AnyTrans_for_Cloud.TransferManager
{
    /// <summary>
    /// Only the iCloud view model is per instance; the queues and the event handlers are static, so
    /// every instance shares one set of queues and one subscription to CloudManager's events.
    /// </summary>
    public class ExportCloudDataManager
    {
        /// <summary>
        /// Used only for iCloud folders, to collect their contents recursively; when it is null an
        /// iCloud folder item is taken off the queue without being downloaded.
        /// </summary>
        public iCLoudDriveDetailViewModel icloudManagerViewModel;
        /// <summary>
        /// Returns at once and does the work on a new thread, so the caller (typically the UI) is
        /// not blocked; rows appear in DownLoadDataList and downloads start as the queue allows.
        /// </summary>
        public void ExportCloudData(List<CloudDetailEntityModel> exportItems, string ExportFolder)
        {
            if (exportItems == null)
            {
                return;
            }
            // The whole batch runs on this dedicated thread: first every item is turned into a
            // visible row, then every item is queued, so all rows exist before any download
            // begins.
            Thread exportThread = new Thread(
                delegate()
                {
                    LogMessager.WriteInfo("Start ExportCloudData to :" + ExportFolder);
                    CloudTransferManager cloudTransferM = CloudTransferManager.getInstence();
                    // Checked once per batch, before any item is prepared or queued.
                    cloudTransferM.CheckTryOutStatus();
                    // The client is looked up from the first item's CloudIdentifyId and reused for
                    // every iCloud item in the batch, both here and inside the queued tasks.
                    iCloudClient icloudClient = ProgramCaches.getInstence().GetAppleiCloudClient(exportItems[0].CloudIdentifyId);
                    foreach (var _transferData in exportItems)
                    {
                        // iCloud items need a download address fetched up front; it becomes
                        // TransferSourcePath, which the download code then reads from the item.
                        if (_transferData.CloudType == CloudEnum.iCloud)
                        {
                            string thumUrl = "";
                            try
                            {
                                thumUrl = icloudClient.DownloadiCloudDrive(_transferData.Docwsid, _transferData.Zone);
                                _transferData.TransferSourcePath = thumUrl;
                            }
                            catch (Exception)
                            {
                                thumUrl = "";
                            }
                        }
                        // Row properties and DownLoadDataList are changed on the UI thread; Invoke
                        // blocks until done, so each row is complete before the loop moves on.
                        // With no Application, TransferID is not set here, and the queued task for
                        // that item returns early because of its empty-ID check.
                        if (Application.Current != null)
                            Application.Current.Dispatcher.Invoke(new Action(delegate()
                                {
                                    _transferData.CloudIcon = CloudDataHelp.CreatCloudIcon(_transferData.CloudType, CloudIConSize.size_40);
                                    // A fresh GUID per export identifies this transfer; the event
                                    // handlers match CloudManager's TaskId against it, and the
                                    // queues use it as taskId.
                                    _transferData.TransferID = Guid.NewGuid().ToString();
                                    _transferData.TransferEnumType = ListViewSourceTypeEnum.TransferIng;
                                    _transferData.TransferType = TransferTypeEnum.Download;
                                    // The remote file size is taken as the expected total; for
                                    // iCloud folders it is later replaced by the recursive sum
                                    // computed inside the task.
                                    _transferData.TransferTotalSize = _transferData.FileSize;
                                    _transferData.TargetToPCPath = ExportFolder;
                                    _transferData.IsTransfering = true;
                                    // The three commands capture this item, so the row's stop,
                                    // pause and restart buttons act on exactly this transfer.
                                    _transferData.CommandStopTransfer = new RelayCommand(p =>
                                        {
                                            cloudTransferM.OnCommandCancelTransfer(_transferData, false);
                                        });
                                    _transferData.CommandPauseTransfer = new RelayCommand(p =>
                                    {
                                        PauseTransfer(_transferData);
                                    });
                                    _transferData.CommandReStartTransfer = new RelayCommand(p =>
                                    {
                                        cloudTransferM.RestartTransfer(_transferData);
                                    });
                                    cloudTransferM.DownLoadDataList.Add(_transferData);
                                    // The row is added to the shared list before being recorded
                                    // with the transfer manager.
                                    cloudTransferM.RecordTransferData(_transferData);
                                }));
                    }
                    // Passes the number of rows now in the whole download list, not only the items
                    // of this batch.
                    ProgramCaches.getInstence().MainCloudView?.MainTopControl?.OpenTransferTips(ListViewSourceTypeEnum.downloadComplete, cloudTransferM.DownLoadDataList.Count);
                    // Subscribes the finish, progress and exception handlers before any task is
                    // queued, so events from the first started download are not missed.
                    ListenToCloudTransfers();
                    foreach (var item in exportItems)
                    {
                        // Each item gets its own cancellation source; it is stored in the
                        // TransferTaskModel so CancelTaskCommand can cancel it while the task
                        // waits or runs.
                        CancellationTokenSource cts = new CancellationTokenSource();
                        CancellationToken ct = cts.Token;
                        // Created but not started: DownloadThreadManager calls Start only when
                        // fewer than MAXTASK tasks of this cloud type are running.
                        Task task = new Task(() =>
                        {
                            // The token is checked only here, at the start of the body; once the
                            // download call below is under way, the body does not look at it
                            // again.
                            if (ct.IsCancellationRequested)
                            {
                                return;
                            }
                            // Items stopped by the user while waiting, and items that never got a
                            // TransferID, are skipped without touching the row.
                            if (item.IsStopTransfering || string.IsNullOrEmpty(item.TransferID)) return;
                            //start transfering.
                            Application.Current.Dispatcher.Invoke(new Action(
                            delegate()
                            {
                                // Moving the item to index 0 puts the download that is just
                                // starting at the top of the list.
                                cloudTransferM.DownLoadDataList.Remove(item);
                                cloudTransferM.DownLoadDataList.Insert(0, item);
                            }));
                            // CreateMessageSendToGA measures elapsed time from this value to
                            // compute the reported speed.
                            item.StartTrasferTime = DateTime.Now;
                            // iCloud items are downloaded here with the cookies of the iCloud
                            // client; all other clouds go through CloudManager, whose finish event
                            // completes them.
                            if (item.CloudType == CloudEnum.iCloud)
                            {
                                if (!item.IsFolder)
                                {
                                    var fileDown = new iCloudDownloadFile();
                                    // Reading Result blocks this task until the file download
                                    // finishes, so the slot stays taken for the whole download.
                                    var isFinish = fileDown.DownloadToPC(item, icloudClient.CookieContainerData, false);
                                    if (isFinish.Result)
                                    {

                                    }
                                }
                                else
                                {
                                    if (icloudManagerViewModel != null)
                                    {
                                        // The folder is recreated under the export folder with a
                                        // name made valid for the file system.
                                        var itemPath = Path.Combine(ExportFolder,
                                                                    FileNameTool.GetValidFileName(item.FileName));
                                        List<CloudDetailEntityModel> cloudData = new List<CloudDetailEntityModel>();
                                        //recurve get all data in this folder.
                                        long filesize = 0;
                                        // Fills cloudData with every entry under the folder and
                                        // adds their sizes into filesize through the ref
                                        // parameter; that sum becomes the folder's expected total.
                                        icloudManagerViewModel.RecurveGetiCloudData(item, cloudData, itemPath, ref filesize);
                                        item.TransferTotalSize = filesize;
                                        var fileDown = new iCloudDownloadFile();
                                        // Again blocks on Result until the whole folder has been
                                        // downloaded.
                                        var isFinish = fileDown.DownloadFolderToPC(item, cloudData, icloudClient.CookieContainerData, false);
                                        if (isFinish.Result)
                                        {

                                        }
                                    }
                                }
                                // iCloud downloads raise no CloudManager finish event, so the task
                                // frees its own running slot and asks the manager to start the
                                // next waiting task of this cloud type.
                                RemoveDownloadTask(item.CloudType.ToString(), item.TransferID, false);
                                DownloadThreadManager(item.CloudType.ToString());
                            }
                            else
                            {
                                // For other clouds the item is converted to CloudManager's
                                // FileInformation, and completion, failure and queue cleanup
                                // happen later in CloudManager_DownLoadCloudFinish.
                                CloudObject.FileInformation fileInfo = CreateTransferModel(item);
                                if (!item.IsFolder)
                                {
                                    // Files and folders use different CloudManager calls; both
                                    // carry TransferID so the events can be traced back to this
                                    // row.
                                    CloudManager.Start(item.CloudIdentifyId, fileInfo, item.TargetToPCPath, OperaType.download, item.TransferID);
                                }
                                else
                                {
                                    CloudManager.DownloadFolder(item.CloudIdentifyId, fileInfo, item.TargetToPCPath, item.TransferID);
                                }
                            }

                            // Runs for every item once its download call returns, whatever the
                            // cloud type.
                            ProgramCaches.getInstence().MainCloudView?.MainTopControl.OpenTransferTips(ListViewSourceTypeEnum.uploading, 0);
                        }, ct);
                        //add task to waitDownLoadTask quere.
                        TransferTaskModel taskModel = new TransferTaskModel()
                        {
                            task = task,
                            taskId = item.TransferID,
                            cancelTaskModel = cts
                        };
                        // Queues under the cloud type's name; AddWaitTask also calls
                        // DownloadThreadManager, which may start this task immediately.
                        AddWaitTask(item.CloudType.ToString(), taskModel);
                    }

                });
            // The thread is started before it is named, so the name is assigned while it may
            // already be running.
            exportThread.Start();
            exportThread.Name = "ExportThread";
        }

        /// <summary>
        /// Restarts a download from a history entry: one item, rebuilt from the history record,
        /// queued the same way as ExportCloudData, always through CloudManager.
        /// </summary>
        public void ExportCompleteCloudData(HistoryModel historyItem)
        {
            Thread completeUploadThread = new Thread(delegate()
            {
                CloudTransferManager cloudTransferM = CloudTransferManager.getInstence();
                cloudTransferM.CheckTryOutStatus();
                // The rebuilt model already carries a new TransferID and the in-progress download
                // state, so only the icon and commands are added on the UI thread.
                var _transferData = this.CreateUIModelFromCompleteDownFile(historyItem);
                // Keeps the source history entry on the row.
                _transferData.HistoryM = historyItem;
                if (Application.Current != null)
                    Application.Current.Dispatcher.Invoke(new Action(delegate()
                        {
                            _transferData.CloudIcon = historyItem.CloudIcon;
                            _transferData.CommandStopTransfer = new RelayCommand(p =>
                                {
                                    cloudTransferM.OnCommandCancelTransfer(_transferData, false);
                                });
                            _transferData.CommandPauseTransfer = new RelayCommand(p =>
                            {
                                PauseTransfer(_transferData);
                            });
                            _transferData.CommandReStartTransfer = new RelayCommand(p =>
                            {
                                cloudTransferM.RestartTransfer(_transferData);
                            });
                            // Unlike ExportCloudData, this path does not call RecordTransferData
                            // and does not set StartTrasferTime.
                            cloudTransferM.DownLoadDataList.Add(_transferData);
                        }));
                // Ensures the shared handlers are attached once before this task can be started.
                ListenToCloudTransfers();
                CancellationTokenSource cts = new CancellationTokenSource();
                CancellationToken ct = cts.Token;
                Task task = new Task(() =>
                {
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    // Same early exits as the export tasks: a stopped row or a row without
                    // TransferID is not downloaded.
                    if (_transferData.IsStopTransfering || string.IsNullOrEmpty(_transferData.TransferID)) return;
                    // Completion of this download is reported by CloudManager's finish event,
                    // which also frees the queue slot.
                    CloudObject.FileInformation fileInfo = CreateTransferModel(_transferData);
                    if (!_transferData.IsFolder)
                    {
                        CloudManager.Start(_transferData.CloudIdentifyId, fileInfo, _transferData.TargetToPCPath, OperaType.download, _transferData.TransferID);
                    }
                    else
                    {
                        CloudManager.DownloadFolder(_transferData.CloudIdentifyId, fileInfo, _transferData.TargetToPCPath, _transferData.TransferID);
                    }
                }, ct);
                //add task to waitDownLoadTask quere.
                TransferTaskModel taskModel = new TransferTaskModel()
                {
                    task = task,
                    taskId = _transferData.TransferID,
                    cancelTaskModel = cts
                };
                // The queue key comes from the rebuilt model's CloudType, which
                // CreateUIModelFromCompleteDownFile does not assign.
                AddWaitTask(_transferData.CloudType.ToString(), taskModel);
            });
            completeUploadThread.Name = "CompleteToExportThread";
            completeUploadThread.Start();
        }

        #region Cloud Transfer Progress events

        /// <summary>
        /// Hooks the download handlers to CloudManager's transfer events once, however many exports ran
        /// </summary>
        private static void ListenToCloudTransfers()
        {
            // Removing each handler before adding it means repeated calls leave exactly one
            // subscription per event; because the handlers are static methods, the removed
            // delegate matches the one added earlier.
            CloudManager.CloudException -= new Action<ExceptionEventHandler>(CloudManager_DownLoadCloudCloudException);
            CloudManager.CloudFinish -= new Action<CloudObject.EventHandler.FinishEventhandler>(CloudManager_DownLoadCloudFinish);
            CloudManager.CloudProgress -= new Action<CloudObject.EventHandler.ProgressEventhandler>(CloudManager_DownLoadCloudProgress);
            CloudManager.CloudException += new Action<ExceptionEventHandler>(CloudManager_DownLoadCloudCloudException);
            CloudManager.CloudFinish += new Action<CloudObject.EventHandler.FinishEventhandler>(CloudManager_DownLoadCloudFinish);
            CloudManager.CloudProgress += new Action<CloudObject.EventHandler.ProgressEventhandler>(CloudManager_DownLoadCloudProgress);
        }

        /// <summary>
        /// Marks the row whose TransferID equals the event's TaskId as failed; unknown task IDs are
        /// ignored.
        /// </summary>
        private static void CloudManager_DownLoadCloudCloudException(ExceptionEventHandler obj)
        {
            // ToList takes a snapshot so the lookup is not enumerating the live list while other
            // threads insert or remove rows.
            var transferItem_ = CloudTransferManager.getInstence().DownLoadDataList.ToList().FirstOrDefault(t => t.TransferID == obj.TaskId);
            if (transferItem_ != null)
            {
                transferItem_.IsCompelete = false;
                transferItem_.TransferingTextTips = LanguageResManager.GetResourceValue("TransferControl_TransferingFailedTxt");
                transferItem_.TransferEnumType = ListViewSourceTypeEnum.TransferFailed;
            }
        }

        /// <summary>
        /// Central completion path for CloudManager downloads: it decides success or failure from
        /// the event, updates the row, records history and analytics, then frees the queue slot and
        /// starts the next waiting task of the same cloud type.
        /// </summary>
        private static void CloudManager_DownLoadCloudFinish(FinishEventhandler obj)
        {
            var transferItem = CloudTransferManager.getInstence().DownLoadDataList.ToList().FirstOrDefault(t => t.TransferID == obj.TaskId);
            if (transferItem != null)
            {
                // A paused row has TransferEnumType set to transferStop by PauseTransfer; the
                // handler returns here, skipping both the row update and the queue cleanup at the
                // end.
                if (transferItem.TransferEnumType == ListViewSourceTypeEnum.transferStop)
                    return;
                // An empty CloudId means the cloud could not be resolved; the row is finished as
                // failed with the no-cloud status text.
                if (string.IsNullOrEmpty(obj.CloudId))
                {
                    transferItem.IsCompelete = false;
                    transferItem.StatusText = LanguageResManager.GetResourceValue("Transfer_Failed_NoCloud");
                    CloudTransferManager.getInstence().TransferFinishedCommand(transferItem);
                }
                else
                {
                    // A file list in the event means a folder download: each entry is one file
                    // inside it.
                    if (obj.FileItemlist != null)
                    {
                        if (obj.FileItemlist != null && obj.FileItemlist.Count > 0)
                        {
                            // Each failed file gets its own failed row, and successes are counted.
                            // Example: 10 files with 3 failures give 3 extra failed rows and
                            // successCount 7, so the folder completes and the analytics text
                            // reports SuccessCount 7 of TotalCount 10.
                            int successCount = 0;
                            for (int i = 0; i < obj.FileItemlist.Count(); i++)
                            {
                                var file = obj.FileItemlist[i];
                                if (file?.LoadStatus == false)
                                {
                                    CreateFailEntityModel(transferItem, file);
                                    continue;
                                }
                                successCount++;
                            }
                            // The folder row's local path becomes the target address of the first
                            // file in the list.
                            var targetPath = obj.FileItemlist[0].TargetAddr;
                            // One successful file is enough for the folder to count as complete;
                            // only when every file failed is the folder row marked failed.
                            if (successCount > 0)
                            {
                                transferItem.TargetToPCPath = targetPath;
                                transferItem.IsCompelete = true;
                                CloudTransferManager.getInstence().TransferFinishedCommand(transferItem);
                                RecordDownloadHistory(transferItem);
                                CreateMessageSendToGA(transferItem, EventAction.download_folder, obj.FileItemlist.Count(),
                                                      successCount);
                            }
                            else
                            {
                                transferItem.SetTransferFailStatus();
                                // The failure event carries CloudManager's last error code and
                                // message when there is one, otherwise code -1 and a fixed text.
                                if (!string.IsNullOrEmpty(CloudManager.LastErrors))
                                {
                                    TracingUserAction.getInstence()
                                                     .CreateActionToAnayticsLibrary(CategoryEnum.Clouds,
                                                                                    EventAction.download_folder,
                                                                                    string.Format(
                                                                                        LableParameters.FailedLable,
                                                                                        CloudManager.LastErrorCode,
                                                                                        CloudManager.LastErrors));
                                }
                                else
                                {
                                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(
                                        CategoryEnum.Clouds, EventAction.download_folder,
                                        string.Format(
                                            LableParameters.FailedLable, -1,
                                            "An unknown error occurred during downloading the folder"));
                                }
                            }
                        }
                        else
                        {
                            // An empty file list is treated as a failed folder download, with the
                            // same error reporting as when every file failed.
                            transferItem.SetTransferFailStatus();
                            if (!string.IsNullOrEmpty(CloudManager.LastErrors))
                            {
                                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Clouds,
                                                                                              EventAction.download_folder,
                                                                                              string.Format(
                                                                                                  LableParameters.
                                                                                                      FailedLable,
                                                                                                  CloudManager.
                                                                                                      LastErrorCode,
                                                                                                  CloudManager.
                                                                                                      LastErrors));
                            }
                            else
                            {
                                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(
                                    CategoryEnum.Clouds, EventAction.download_folder,
                                    string.Format(
                                        LableParameters.FailedLable, -1,
                                        "An unknown error occurred during downloading the folder"));
                            }
                        }
                    }
                    else if (obj.FileItem != null)
                    {
                        if (obj.FileItem?.LoadStatus == true)
                        {
                            // The row takes the downloaded size and the actual local file path
                            // reported by CloudManager, which may differ from the chosen export
                            // folder.
                            transferItem.TransferSize = obj.FileItem.FileSize;
                            transferItem.TargetToPCPath = obj.FileItem.FilePath;
                            transferItem.IsCompelete = true;
                            CloudTransferManager.getInstence().TransferFinishedCommand(transferItem);
                            RecordDownloadHistory(transferItem);
                            CreateMessageSendToGA(transferItem, EventAction.download_file, 1, 1);
                        }
                        else
                        {
                            transferItem.SetTransferFailStatus();
                            if (!string.IsNullOrEmpty(CloudManager.LastErrors))
                            {
                                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Clouds,
                                                                                              EventAction.download_file,
                                                                                              string.Format(
                                                                                                  LableParameters.
                                                                                                      FailedLable,
                                                                                                  CloudManager.
                                                                                                      LastErrorCode,
                                                                                                  CloudManager.
                                                                                                      LastErrors));
                            }
                            else
                            {
                                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(
                                    CategoryEnum.Clouds, EventAction.download_file,
                                    string.Format(
                                        LableParameters.FailedLable, -1,
                                        "An unknown error occurred during downloading the file"));
                            }
                        }
                    }
                    else if (obj.FileItem == null && obj.FileItemlist == null && !transferItem.IsStopTransfering)
                    {
                        if (!obj.Folderempty)
                        {
                            transferItem.IsCompelete = false;
                            transferItem.StatusText = LanguageResManager.GetResourceValue("Transfer_Failed_NoItems");
                        }
                        else transferItem.IsCompelete = true;
                        CloudTransferManager.getInstence().TransferFinishedCommand(transferItem);
                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Clouds,
                                                                                      EventAction.download_file,
                                                                                      string.Format(LableParameters.
                                                                                                        FailedLable,
                                                                                                    -1,
                                                                                                    transferItem.
                                                                                                        StatusText));
                    }
                }
                // Reached for every outcome except a paused row; freeing the slot and calling
                // DownloadThreadManager is what lets the next waiting download of this cloud type
                // start.
                RemoveDownloadTask(transferItem.CloudType.ToString(), obj.TaskId, false);
                DownloadThreadManager(transferItem.CloudType.ToString());
            }
        }

        /// <summary>
        /// Updates the matching row's progress and speed, then recomputes the total download speed
        /// shown for all running rows.
        /// </summary>
        private static void CloudManager_DownLoadCloudProgress(ProgressEventhandler obj)
        {
            CloudTransferManager cloudTransfer = CloudTransferManager.getInstence();
            var transferData =
                cloudTransfer.DownLoadDataList.ToList().Where(t => t.TransferID == obj.TaskId);
            if (transferData != null && transferData.Count() > 0)
            {
                var model = transferData.First();
                if (model != null)
                {
                    // Progress is rounded to two decimals, e.g. 47.3861 becomes 47.39.
                    model.TransferProgress = Math.Round(obj.Progress, 2);
                    model.TransferSpeed = obj.Speed;
                    if (model.IsFolder)
                    {
                        // Folders often start with an unknown size (-1 or 0); the first progress
                        // event carrying a total fills it in, and later events leave a known size
                        // unchanged.
                        if (model.FileSize == -1 || model.FileSize == 0)
                        {
                            model.FileSize = obj.TotalSize;
                            model.TransferTotalSize = obj.TotalSize;
                        }
                    }
                }
                try
                {
                    // DownLoadDataList is enumerated directly here rather than through a snapshot,
                    // so the try block catches and logs any exception raised while summing.
                    var runingTask = cloudTransfer.DownLoadDataList.Where(d => d.IsTransfering);
                    if (runingTask != null && runingTask.Count() > 0)
                    {
                        int count = runingTask.Count();
                        // The total speed is the sum over every row still marked IsTransfering;
                        // e.g. rows at 1.25 and 2.5 give 3.75, which is set on the UI thread.
                        var sumSpeed = Math.Round(runingTask.Sum(f => f.TransferSpeed), 2);
                        if (Application.Current != null)
                            Application.Current.Dispatcher.Invoke(
                                new Action(delegate { cloudTransfer.DownloadSpeed = Math.Round(sumSpeed, 2); }));
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo($"Calculate download speed failed.MEssage:{ex.Message},Stack:{ex.StackTrace}");
                }
            }
        }

        /// <summary>
        /// Create the downloaded file's log and send it to the GA server.
        /// </summary>
        /// <param name="downloadFileModel"></param>
        /// <param name="eventAction"></param>
        /// <param name="totalCount"></param>
        private static void CreateMessageSendToGA(CloudDetailEntityModel downloadFileModel, EventAction eventAction, int totalCount,
                                           int successCount)
        {
            // Builds a single analytics text from the finished row; any exception is logged and
            // swallowed so reporting can never fail a completed transfer.
            try
            {
                long fileSize = downloadFileModel.FileSize;
                string fileType = downloadFileModel.FileType.ToString();
                var endTime = DateTime.Now;
                // Duration runs from StartTrasferTime, which only the ExportCloudData task sets,
                // to now.
                TimeSpan ts = endTime.Subtract(downloadFileModel.StartTrasferTime);
                var seconds = Math.Round(ts.TotalSeconds, 2);
                // Speed is file size over seconds; e.g. 10,485,760 bytes in 4 seconds gives
                // 2,621,440 per second, formatted as a size string with two decimals.
                var speed = ToolsHelperView.GetFileSizeString((long)(fileSize / seconds), 2, true);
                StringBuilder infoBuilder = new StringBuilder();
                // Resulting format: success label, then Type, Size, Time, Speed, SuccessCount and
                // TotalCount, joined by three dashes.
                infoBuilder.Append(LableParameters.SuccessLable);
                infoBuilder.Append("---");
                infoBuilder.Append(string.Format("Type: {0}", fileType));
                infoBuilder.Append("---");
                infoBuilder.Append(string.Format("Size: {0}", ToolsHelperView.GetFileSizeString(fileSize, 2, true)));
                infoBuilder.Append("---");
                infoBuilder.Append(string.Format("Time: {0} seconds", seconds));
                infoBuilder.Append("---");
                infoBuilder.Append(string.Format("Speed: {0}", speed));
                infoBuilder.Append("---");
                infoBuilder.Append(string.Format("SuccessCount: {0}", successCount));
                infoBuilder.Append("---");
                infoBuilder.Append(string.Format("TotalCount: {0}", totalCount));
                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Clouds, eventAction, infoBuilder.ToString());
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Send Google Analytics Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Create the CloudApi transfer model.
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        private FileInformation CreateTransferModel(CloudDetailEntityModel fileId)
        {
            return new FileInformation()
            {
                FileName = FileNameTool.GetValidFileName(fileId.FileName),
                FileSize = fileId.TransferTotalSize,
                FilePath = fileId.TransferSourcePath,
                ParentId = fileId.ParentID,
                IsFolder = fileId.IsFolder,
                FileId = fileId.FileId,
                MimeType = fileId.FileMimeType
            };
        }

        /// <summary>
        /// Sends one history record for a finished download to the web history; the cloud's display
        /// name is looked up from CloudManager.Clouds by the row's cloud ID.
        /// </summary>
        private static void RecordDownloadHistory(CloudDetailEntityModel cloudEntity)
        {
            Cloudbase cloudBase = CloudManager.Clouds != null
                                      ? CloudManager.Clouds.FirstOrDefault(
                                          c => c.CloudId == cloudEntity.CloudIdentifyId)
                                      : null;
            // If the cloud is no longer listed, an empty name is used.
            string cloudName = cloudBase != null ? cloudBase.Cloud.CloudName : "";
            OperationHistory historyItem = null;
            if (!cloudEntity.IsFolder)
            {
                // Only for files on the cloud named Google Photo is the parent ID passed along;
                // files elsewhere pass null, and folders use the overload with a folder flag.
                if (cloudName == "Google Photo")
                {
                    historyItem = UserHistoryDB.getInstence().GetOperationHistoryItem(cloudEntity.CloudIdentifyId,
                        cloudName, cloudEntity.FileId, cloudEntity.FileName, cloudEntity.FileSize.ToString(),
                        cloudEntity.ParentID);
                }
                else
                {
                    historyItem = UserHistoryDB.getInstence().GetOperationHistoryItem(cloudEntity.CloudIdentifyId,
                        cloudName, cloudEntity.FileId, cloudEntity.FileName, cloudEntity.FileSize.ToString(), null);
                }
            }
            else
            {
                historyItem = UserHistoryDB.getInstence().GetOperationHistoryItem(cloudEntity.CloudIdentifyId, cloudName,
                    cloudEntity.FileId, cloudEntity.FileName, true);
            }

            HistorySyncHelp.GetInstence().AddHistoryToWeb(historyItem);
        }

        /// <summary>
        /// Marks the row as stopped before asking CloudManager to pause, so a finish event arriving
        /// for this task is ignored by CloudManager_DownLoadCloudFinish.
        /// </summary>
        private static void PauseTransfer(CloudDetailEntityModel transferData)
        {
            transferData.TransferEnumType = ListViewSourceTypeEnum.transferStop;
            CloudManager.Pause(transferData.CloudIdentifyId, transferData.TransferID, OperaType.download);
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Clouds,
                    EventAction.stop_download, LableParameters.SuccessLable);
        }

        #endregion
        /// <summary>
        /// Create CloudDetailEntityModel from historyModel
        /// </summary>
        /// <param name="historyItem"></param>
        /// <returns></returns>
        protected CloudDetailEntityModel CreateUIModelFromCompleteDownFile(HistoryModel historyItem)
        {
            // Only the name part of HistoryName is used to find the extension, while FileName
            // keeps the full HistoryName.
            string fileName = FileNameTool.GetPathInFileName(historyItem.HistoryName);
            CloudDetailEntityModel uploadFile = new CloudDetailEntityModel();
            uploadFile.FileId = historyItem.SourceFileId;
            uploadFile.IsFolder = historyItem.IsFolder;
            uploadFile.TransferTotalSize = historyItem.TransferTotalSize;
            uploadFile.CloudIdentifyId = historyItem.CloudIdentifyId;
            // A new GUID is assigned so this restart is tracked separately from the earlier
            // transfer.
            uploadFile.TransferID = Guid.NewGuid().ToString();
            uploadFile.TransferEnumType = ListViewSourceTypeEnum.TransferIng;
            uploadFile.TransferType = TransferTypeEnum.Download;
            uploadFile.IsTransfering = true;
            uploadFile.FileName = historyItem.HistoryName;
            uploadFile.TargetToPCPath = historyItem.HistoryPath;
            // The history's target file ID becomes the parent ID of the rebuilt item.
            uploadFile.ParentID = historyItem.TargetFileId;
            if (uploadFile.IsFolder)
            {
                uploadFile.FileType = FileTypeEnum.Folder;
            }
            else
            {
                string extension = FileNameTool.GetFileExtension(fileName);
                uploadFile.FileType = ToolsHelperView.GetFileType(extension);

                // The extension is stored in upper case when present, e.g. pdf becomes PDF; files
                // without one keep no extension and only the type derived from it.
                if (!string.IsNullOrEmpty(extension))
                {
                    uploadFile.FileExtension = extension.ToUpper();
                }
            }
            return uploadFile;
        }

        /// <summary>
        /// Builds a standalone failed row for one file that failed inside a folder download and
        /// inserts it at the top of the list, so each failure is visible and can be restarted on
        /// its own.
        /// </summary>
        private static CloudDetailEntityModel CreateFailEntityModel(CloudDetailEntityModel folderEntity, FileInformation failedInfo)
        {
            CloudTransferManager cloudTransferM = CloudTransferManager.getInstence();
            CloudDetailEntityModel failModel = new CloudDetailEntityModel();
            failModel.FileId = failedInfo.FileId;
            failModel.FileName = failedInfo.FileName;
            // The per-file result's DropboxId is stored as the row's DocumentId.
            failModel.DocumentId = failedInfo.DropboxId;
            failModel.FileSize = failedInfo.FileSize;
            failModel.IsFolder = false;
            failModel.CloudType = folderEntity.CloudType;
            failModel.CloudIdentifyId = folderEntity.CloudIdentifyId;
            // The failed row gets its own TransferID, so its commands and any restart do not
            // affect the folder's transfer.
            failModel.TransferID = Guid.NewGuid().ToString();
            failModel.TransferType = TransferTypeEnum.Download;
            failModel.TransferEnumType = ListViewSourceTypeEnum.TransferFailed;
            failModel.TransferTotalSize = failModel.FileSize;
            failModel.TargetToPCPath = failedInfo.FilePath;
            // Marked as transferring even though its state is failed.
            failModel.IsTransfering = true;
            failModel.TransferingTextTips = LanguageResManager.GetResourceValue("TransferControl_TransferingFailedTxt");
            failModel.CommandStopTransfer = new RelayCommand(p =>
            {
                cloudTransferM.OnCommandCancelTransfer(failModel, false);
            });
            failModel.CommandPauseTransfer = new RelayCommand(p =>
            {
                PauseTransfer(failModel);
            });
            failModel.CommandReStartTransfer = new RelayCommand(p =>
            {
                cloudTransferM.RestartTransfer(failModel);
            });
            // Only the icon and the list insertion run on the UI thread; the other properties are
            // set on the calling event thread before the row becomes visible.
            if (Application.Current != null)
                Application.Current.Dispatcher.Invoke(new Action(delegate ()
                {
                    failModel.CloudIcon = CloudDataHelp.CreatCloudIcon(failModel.CloudType, CloudIConSize.size_40);
                    cloudTransferM.DownLoadDataList.Insert(0, failModel);
                }));

            return failModel;
        }

        #region Manager concurrent down thread

        /// <summary>
        /// Maximum number of downloads allowed to run at once for each cloud type key.
        /// </summary>
        private static int MAXTASK = 5;
        /// <summary>
        /// Waiting tasks per cloud type name, in arrival order; tasks here are created but not yet
        /// started.
        /// </summary>
        private static Dictionary<string, List<TransferTaskModel>> WaitDownloadTask = new Dictionary<string, List<TransferTaskModel>>();
        /// <summary>
        /// Started tasks per cloud type name; the count of a key's list is what MAXTASK is compared
        /// against.
        /// </summary>
        private static Dictionary<string, List<TransferTaskModel>> DownloadTask = new Dictionary<string, List<TransferTaskModel>>();
        /// <summary>
        /// Guards both dictionaries. The lock is reentrant for the owning thread, so AddWaitTask
        /// can hold it and still call DownloadThreadManager and RemoveWaitTask, which take it
        /// again.
        /// </summary>
        private static readonly object taskLock = new object();

        /// <summary>
        /// Starts at most one waiting task per cloud type per call. If the key has no running list,
        /// one task of that key is started; if it has, every key with between 1 and MAXTASK minus
        /// one running tasks gets one more. Example: queuing 8 files of one cloud calls this 8
        /// times, starting tasks on calls 1 to 5; the other 3 start one at a time as running tasks
        /// finish.
        /// </summary>
        static public void DownloadThreadManager(string waitTaskCloud)
        {
            List<string> removeKeys = new List<string>();
            List<string> removeWaitKeys = new List<string>();
            List<TransferTaskModel> removeTasks = new List<TransferTaskModel>();
            lock (taskLock)
            if (DownloadTask.ContainsKey(waitTaskCloud))
            {
                if (DownloadTask.Count > 0)
                {
                    // Counts are copied first because the loop below adds to and replaces entries
                    // in DownloadTask, which cannot change while it is being enumerated.
                    Dictionary<string, int> keysCount = new Dictionary<string, int>();
                    foreach (KeyValuePair<string, List<TransferTaskModel>> pair in DownloadTask)
                    {
                        if (!keysCount.ContainsKey(pair.Key))
                        {
                            keysCount.Add(pair.Key, pair.Value.Count);
                        }
                    }
                    foreach (KeyValuePair<string, int> pair in keysCount)
                    {
                        int keyCount = pair.Value;
                        if (keyCount > 0)
                        {
                            // WaitDownloadTask.Count counts keys that have waiting lists, across
                            // all cloud types, not the tasks waiting for this key.
                            if (keyCount < MAXTASK && WaitDownloadTask.Count > 0)
                            {//If count is less than concurrent count,add new task.
                                try
                                {
                                    if (WaitDownloadTask.ContainsKey(pair.Key))
                                    {
                                        var waitDown = WaitDownloadTask[pair.Key];
                                        if (waitDown.Count > 0)
                                        {
                                            TransferTaskModel firstOrDefault = waitDown.First();
                                            // Only a task still in Created state is started;
                                            // either way it is moved from the waiting queue to the
                                            // running set.
                                            if (firstOrDefault.task.Status == TaskStatus.Created)
                                            {
                                                firstOrDefault.task.Start();
                                            }
                                            RemoveWaitTask(pair.Key, firstOrDefault.taskId, false);
                                            AddDownloadTask(pair.Key, firstOrDefault);
                                        }
                                        else
                                        {
                                            // Keys whose waiting list is empty are collected and
                                            // removed after the loop.
                                            removeWaitKeys.Add(pair.Key);
                                        }
                                    }
                                    else
                                    {
                                        // No waiting list for this key;
                                        // AddDownloadTaskFromWaitTask finds none either, so
                                        // nothing is started.
                                        AddDownloadTaskFromWaitTask(pair.Key);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogMessager.WriteInfo($"Message:{ex.Message},Stack:{ex.StackTrace}");
                                }
                            }
                        }
                        else
                        {
                            // A running list with no tasks means that cloud type is idle; its key
                            // is dropped so the next call takes the branch for an absent key.
                            removeKeys.Add(pair.Key);//remove empty keys
                        }
                    }
                    foreach (string removeKey in removeKeys)
                    {
                        DownloadTask.Remove(removeKey);
                    }
                    foreach (string removeKey in removeWaitKeys)
                    {
                        WaitDownloadTask.Remove(removeKey);
                    }
                }
                else
                {
                    // Reached only when the key exists but DownloadTask is empty, which cannot
                    // both hold; the branch below handles the usual idle case.
                    AddDownloadTaskFromWaitTask(waitTaskCloud);
                }
            }
            else
            {
                // No downloads of this cloud type are running, so the first waiting one is started
                // directly.
                AddDownloadTaskFromWaitTask(waitTaskCloud);
            }
        }

        /// <summary>
        /// Starts the first waiting task of the given cloud type and moves it to the running set;
        /// an empty waiting list only removes the key. It is called with taskLock already held by
        /// DownloadThreadManager.
        /// </summary>
        private static void AddDownloadTaskFromWaitTask(string uploadCloudType)
        {
            if (WaitDownloadTask.Count > 0)
            {
                List<string> removeKeys = new List<string>();
                try
                {
                    try
                    {
                        if (WaitDownloadTask.ContainsKey(uploadCloudType))
                        {
                            var waitDownList = WaitDownloadTask[uploadCloudType];
                            if (waitDownList.Count > 0)
                            {
                                TransferTaskModel firstOrDefault = waitDownList.First();
                                // As in DownloadThreadManager, the task is moved to the running
                                // set even when it is no longer in Created state.
                                if (firstOrDefault.task.Status == TaskStatus.Created)
                                {
                                    firstOrDefault.task.Start();
                                }
                                RemoveWaitTask(uploadCloudType, firstOrDefault.taskId, false);
                                AddDownloadTask(uploadCloudType, firstOrDefault);
                            }
                            else
                            {
                                removeKeys.Add(uploadCloudType);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo($"Message:{ex.Message},Stack:{ex.StackTrace}");
                    }
                    foreach (string removeKey in removeKeys)
                    {
                        WaitDownloadTask.Remove(removeKey);
                    }
                }
                catch (Exception removeEx)
                {
                    LogMessager.WriteInfo("download start task exception : " + removeEx.StackTrace);
                }
            }
        }
        #region concurrent task helper

        /// <summary>
        /// Appends a task to the running list of a key, creating the list when the key is new;
        /// callers already hold taskLock.
        /// </summary>
        private static void AddDownloadTask(string key, TransferTaskModel taskModel)
        {
            try
            {
                List<TransferTaskModel> taskLst = null;
                if (!DownloadTask.ContainsKey(key))
                {
                    taskLst = new List<TransferTaskModel>();
                    taskLst.Add(taskModel);
                    DownloadTask.Add(key, taskLst);
                }
                else
                {
                    taskLst = DownloadTask[key];
                    if (taskLst == null)
                    {
                        taskLst = new List<TransferTaskModel>();
                    }
                    taskLst.Add(taskModel);
                }
                // Removing and re-adding stores the list under the key again; for a new key this
                // replaces the entry just added with the same list.
                DownloadTask.Remove(key);
                DownloadTask.Add(key, taskLst);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo($"AddDownloadTask method,Message:{ex.Message},Stack:{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Takes one task out of a cloud type's running set, optionally cancelling its token first;
        /// a key whose list ends up empty is removed, so its absence means nothing of that type is
        /// running.
        /// </summary>
        private static void RemoveDownloadTask(string key, string taskId, bool isCancel = false)
        {
            lock (taskLock)
            try
            {
                if (DownloadTask.Count > 0 && DownloadTask.ContainsKey(key))
                {
                    var taskLst = DownloadTask[key];
                    if (taskLst.Count() == 0)
                    {
                        DownloadTask.Remove(key);
                    }
                    else
                    {
                        for (int i = 0; i < taskLst.Count; i++)
                        {
                            // Task IDs are GUIDs from TransferID, so normally at most one entry
                            // matches.
                            if (taskLst[i].taskId == taskId)
                            {
                                if (isCancel)
                                {
                                    // Cancelling only sets the token; a task already past its
                                    // start check keeps running its download.
                                    taskLst[i].cancelTaskModel.Cancel();
                                }
                                taskLst.Remove(taskLst[i]);
                            }
                        }
                        // The key is removed and re-added only with a non-empty list, so
                        // DownloadTask never keeps an empty list after this call.
                        DownloadTask.Remove(key);
                        if (taskLst.Count > 0 && !DownloadTask.ContainsKey(key))
                        {
                            DownloadTask.Add(key, taskLst);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo($"RemoveDownloadTask method,Message:{ex.Message},Stack:{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Same as RemoveDownloadTask but for the waiting queue; cancelling here sets the token of
        /// a task that was never started, so if it is ever started its body returns at the token
        /// check.
        /// </summary>
        private static void RemoveWaitTask(string key, string taskId, bool isCancel = false)
        {
            lock (taskLock)
            try
            {
                if (WaitDownloadTask.Count > 0 && WaitDownloadTask.ContainsKey(key))
                {
                    var waitDown = WaitDownloadTask[key];
                    if (waitDown.Count() == 0)
                    {
                        WaitDownloadTask.Remove(key);
                    }
                    else
                    {
                        for (int i = 0; i < waitDown.Count; i++)
                        {
                            if (waitDown[i].taskId == taskId)
                            {
                                if (isCancel)
                                {
                                    waitDown[i].cancelTaskModel.Cancel();
                                }
                                waitDown.Remove(waitDown[i]);
                            }
                        }
                        WaitDownloadTask.Remove(key);
                        if (waitDown.Count > 0 && !WaitDownloadTask.ContainsKey(key))
                        {
                            WaitDownloadTask.Add(key, waitDown);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo($"RemoveWaitDownloadTask method,Message:{ex.Message},Stack:{ex.StackTrace}");
            }
        }

        /// <summary>
        /// The only way tasks enter the queues: appends under taskLock and then calls
        /// DownloadThreadManager for the same key, so a task may start before this method returns.
        /// </summary>
        private void AddWaitTask(string key, TransferTaskModel taskModel)
        {
            lock (taskLock)
            {
                try
                {
                    List<TransferTaskModel> taskLst = null;
                    if (!WaitDownloadTask.ContainsKey(key))
                    {
                        taskLst = new List<TransferTaskModel>();
                        taskLst.Add(taskModel);
                        WaitDownloadTask.Add(key, taskLst);
                    }
                    else
                    {
                        taskLst = WaitDownloadTask[key];
                        if (taskLst == null)
                        {
                            taskLst = new List<TransferTaskModel>();
                        }
                        taskLst.Add(taskModel);
                    }
                    WaitDownloadTask.Remove(key);
                    if (WaitDownloadTask != null)
                    {
                        WaitDownloadTask.Add(key, taskLst);
                    }
                    // Runs while taskLock is still held; the reentrant lock lets
                    // DownloadThreadManager and the removal helpers lock again on this thread.
                    DownloadThreadManager(key);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo($"AddWaitDownloadTask method,Message:{ex.Message},Stack:{ex.StackTrace}");
                }
            }
        }

        #endregion

        #region cancel Task

        /// <summary>
        /// Cancels a transfer wherever it sits: removed and cancelled from the waiting queue first,
        /// then from the running set, so a task moved between the two checks is still caught by one
        /// of them.
        /// </summary>
        public static void CancelTaskCommand(string key, string taskId)
        {
            RemoveWaitTask(key, taskId, true);
            RemoveDownloadTask(key, taskId, true);
        }

        #endregion
        #endregion
    }
}
