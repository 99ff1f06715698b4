/*
 * Uploads local files and folders to a cloud account and throttles how many run at once for each
 * cloud type. A background thread measures each path, builds a transfer row on the UI thread, and
 * wraps the upload in an unstarted Task. Each Task goes into a static wait queue keyed by the
 * CloudEnum name, and UploadThreadManager promotes waiting tasks into a running list, starting
 * them while that type has fewer than MAXTASK running. CloudManager progress and finish events
 * update the matching row by TransferID; a finish frees the running slot and pulls in the next
 * waiting task. iCloud batches upload through iCloudUploadFile instead of CloudManager.
 */
using AnyTrans_for_Cloud.iCloud;
using AnyTrans_for_Cloud.iCloud.Tools;
using AnyTrans_for_Cloud.ListViewDataSource;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Utilities.Caches;
using AnyTrans_for_Cloud.ViewModel;
using AnyTransCloudAPI;
using Clouder;
using CloudManagerment;
using CloudObject;
using CloudObject.EventHandler;
using GoogleTracing;
using ToolHelper.Common;
using ToolHelper.DataBase;
using ToolHelper.FileNameTools;
using ToolHelper.Model;
using ToolHelper.SysLog;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Threading;
using System.Windows;
using ToolHelper.DiskHelper;
using System.IO;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using CloudUtilityViewModel = AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.Utilities.HistoryMonitor;
using System.Threading.Tasks;

namespace AnyTrans_for_Cloud.TransferManager
{
    /// <summary>
    /// The upload methods are instance methods, but the queues they feed are static and shared by
    /// every instance. The CloudManager handlers are bound to the instance that subscribes them.
    /// </summary>
    public class UploadCloudDataManager
    {
        /// <summary>  
        /// 上传数据到云盘
        /// </summary>
        public void UploadCloudData(List<string> exportItems, CloudDetailEntityModel currentFolder, string cloudId, CloudEnum cloudType)
        {
            // Without a destination folder nothing is measured, no row appears and no thread is
            // started.
            if (currentFolder == null)
            {
                return;
            }
            //创建一个后台线程处理上传消息。
            Thread uploadThread = new Thread(new ThreadStart(() =>
            {
                // Everything in this lambda runs on the background thread. Here, changes to
                // UI-bound collections and row properties are marshalled through
                // Dispatcher.Invoke.
                LogMessager.WriteInfo(string.Format("Start UploadCloudData method."));
                CloudTransferManager cloudTransferM = CloudTransferManager.getInstence();
                cloudTransferM.CheckTryOutStatus();
                PrepareTransferDataManager cloudPrepareManager = PrepareTransferDataManager.getInstence();
                List<CloudDetailEntityModel> transferitems = new List<CloudDetailEntityModel>();
                // This placeholder row shows the running totals while paths are being measured. It
                // is removed again once every path has been scanned.
                PrepareCloudDetailModel prepareModel = new PrepareCloudDetailModel();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cloudPrepareManager.PrepareUploadDataList.Add(prepareModel);
                });
                //生成上传模型
                foreach (string item in exportItems)
                {
                    // Measuring happens here, off the UI thread. For a folder this walks the whole
                    // directory to get its size and file count.
                    CloudDetailEntityModel _transferData = CreateUIModelFromAddFile(item, currentFolder, cloudId);
                    if (_transferData != null)
                    {
                        // Rows for iCloud are tagged so they belong to the iCloud detail view.
                        if (cloudType == CloudEnum.iCloud)
                        {
                            _transferData.BelongViewType = CloudUtilityViewModel.ViewEnum.iCloudDetailView;
                        }
                        // If the application is shutting down, scanning stops. The check at the
                        // next step then returns before any task is queued.
                        if (Application.Current == null)
                        {
                            break;
                        }
                        // Each iteration has its own _transferData variable, so the stop and
                        // restart commands capture the row they were built for.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            _transferData.CloudType = cloudType;
                            _transferData.CloudIcon = CloudDataHelp.CreatCloudIcon(_transferData.CloudType, CloudIConSize.size_40);
                            _transferData.CommandStopTransfer = new RelayCommand((p) =>
                            {
                                // Stopping goes through CloudTransferManager, which is given the
                                // row itself.
                                cloudTransferM.OnCommandCancelTransfer(_transferData, false);
                            });
                            _transferData.CommandReStartTransfer = new RelayCommand((p) =>
                            {
                                RestartTransfer(_transferData);
                            });
                            // The destination's FileId is stored on the row before the row is
                            // listed.
                            _transferData.TargetCloudFileId = currentFolder.FileId;
                            cloudTransferM.TransferDataList.Add(_transferData);
                            cloudTransferM.RecordTransferData(_transferData);
                        });
                        // Totals accumulate per path. For example, a 10 MB file and a folder of 3
                        // files totalling 30 MB give PrepareTotalItems 4 and PrepareTotalSize 40
                        // MB. TransferGUID is overwritten on every pass and ends up holding the
                        // last row's ID.
                        Application.Current.Dispatcher.Invoke (()=>
                        {
                            prepareModel.TransferGUID = _transferData.TransferID;
                            prepareModel.PrepareTotalItems += _transferData.PrepareCount;
                            prepareModel.PrepareTotalSize += _transferData.TransferTotalSize;
                        });
                        transferitems.Add(_transferData);
                    }
                }
                // Largest first: sizes 5, 50 and 20 are queued as 50, 20, 5. Because the wait
                // queue is drained from its head, the biggest uploads start first.
                transferitems = transferitems.OrderByDescending(u => u.TransferTotalSize).ToList();
                // The check returns before the placeholder is removed, so on shutdown no task is
                // queued.
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // By this point every path has been measured, so the placeholder totals are no
                    // longer needed.
                    if (cloudPrepareManager.PrepareUploadDataList != null)
                    {
                        cloudPrepareManager.PrepareUploadDataList.Remove(prepareModel);
                    }
                });
                //ICloud独立上传方式
                iCloudClient icloudClient = null;
                if (cloudType == CloudEnum.iCloud)
                {
                    // A single iCloud client is looked up once from the cache and shared by every
                    // task in this batch.
                    icloudClient = ProgramCaches.getInstence().GetAppleiCloudClient(currentFolder.CloudIdentifyId);
                }
                else
                {
                    //订阅Cloud传输相关事件
                    CloudManager.CloudProgress -= new Action<ProgressEventhandler>(CloudManager_UploadCloudProgress);
                    // Removing before adding keeps at most one subscription of this instance's
                    // handlers, however many batches are started. Removing works even when the
                    // handler was never added.
                    CloudManager.CloudFinish -= new Action<FinishEventhandler>(CloudManager_UploadCloudFinish);
                    // Progress and finish from CloudManager reach this instance only through these
                    // two handlers. They match rows by the TransferID passed as the task id.
                    CloudManager.CloudProgress += new Action<ProgressEventhandler>(CloudManager_UploadCloudProgress);
                    CloudManager.CloudFinish += new Action<FinishEventhandler>(CloudManager_UploadCloudFinish);
                }

                // Each row gets its own Task and CancellationTokenSource. Tasks are built but not
                // started; UploadThreadManager decides when each one runs.
                foreach (CloudDetailEntityModel item in transferitems)
                {
                    //CancellationTokenSource 操作类
                    CancellationTokenSource cts = new CancellationTokenSource();
                    //CancellationToken 线程操作控制类
                    CancellationToken ct = cts.Token;
                    // 构造 task
                    var task = new System.Threading.Tasks.Task(() =>
                    {
                        // The token is read only here, before any upload work begins. After this
                        // point the body does not check it again.
                        if (ct.IsCancellationRequested)
                        {
                            return;
                        }
                        // A row stopped while it was still waiting, or one with no TransferID, is
                        // skipped without uploading.
                        if ( item.IsStopTransfering || string.IsNullOrEmpty(item.TransferID))
                        {
                            return;
                        }
                        //启动任务，置前UI显示
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // When the upload starts, its row moves to the top of the transfer
                            // list.
                            cloudTransferM.TransferDataList.Remove(item);
                            cloudTransferM.TransferDataList.Insert(0, item);
                        });

                        // CreateMessageSendToGA later measures the elapsed upload time from this
                        // start time.
                        item.StartTrasferTime = DateTime.Now;
                        if (item.CloudType == CloudEnum.iCloud)
                        {
                            if (!item.IsFolder)
                            {
                                //文件上传
                                iCloudUploadFile icloudUploadFileM = new iCloudUploadFile(icloudClient);
                                // This upload is done by iCloudUploadFile with the batch's shared
                                // client, not by CloudManager.
                                icloudUploadFileM.UploadFileToiCloudDrive(item, false);
                            }
                            else
                            {
                                //文件夹上传
                                iCloudUploadFile icloudUploadFileM = new iCloudUploadFile(icloudClient);
                                icloudUploadFileM.UploadFolderToiCloudDrive(item, false);
                            }
                        }
                        else
                        {
                            // The FileInformation is built for folders too, but only the file
                            // branch passes it on.
                            FileInformation transferFile = CreateUploadTransferModel(item);

                            if (item.IsFolder)
                            {
                                // A folder is uploaded from its local path into the destination
                                // folder. The TransferID comes back as TaskId in the progress and
                                // finish events.
                                CloudManager.UploadFolder(cloudId, item.TransferSourcePath, currentFolder.FileId, item.TransferID);
                            }
                            else
                            {
                                CloudManager.Start(cloudId, transferFile, currentFolder.FileId, OperaType.Upload, item.TransferID);
                            }
                        }
                    }, ct);
                    // The model ties the Task to its TransferID and token source, so that removal
                    // and cancellation can find it by id.
                    TransferTaskModel taskdModel = new TransferTaskModel()
                    {
                        task = task,
                        taskId = item.TransferID,
                        cancelTaskModel = cts
                    };
                    // The queue key is the cloud type name, not the account. Two accounts of the
                    // same cloud type share one queue and one MAXTASK limit.
                    AddWaitTask(item.CloudType.ToString(), taskdModel);
                }
            }));
            uploadThread.Start();
            uploadThread.Name = "UploadThread";
        }

        /// <summary>
        /// 从历史记录上传数据到云盘
        /// </summary>
        /// <param name="historyItem"></param>
        public void UploadCloudData(HistoryModel historyItem)
        {
            // A history entry with no local path is ignored, and no thread is started.
            if (string.IsNullOrEmpty(historyItem.HistoryPath))
            {
                return;
            }
            Thread historyUploadThread = new Thread(new ThreadStart(() =>
            {
                CloudTransferManager cloudTransferM = CloudTransferManager.getInstence();
                cloudTransferM.CheckTryOutStatus();
                // No destination folder is passed, so the row gets no ParentID and no
                // ParentEntityNode. That makes its restart command only log a message, and it is
                // not added to any folder listing when it finishes.
                CloudDetailEntityModel _transferData = CreateUIModelFromAddFile(historyItem.HistoryPath, null, historyItem.CloudIdentifyId);
                if (Application.Current == null)
                {
                    return;
                }
                // This path has no iCloud branch, so history uploads always go through
                // CloudManager.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _transferData.CloudType = historyItem.CloudType;
                    _transferData.CloudIcon = historyItem.CloudIcon;
                    _transferData.CommandStopTransfer = new RelayCommand((p) =>
                    {
                        cloudTransferM.OnCommandCancelTransfer(_transferData, false);
                    });
                    _transferData.CommandReStartTransfer = new RelayCommand((p) =>
                    {
                        RestartTransfer(_transferData);
                    });
                    // The originating history entry is kept on the row.
                    _transferData.HistoryM = historyItem;
                    cloudTransferM.TransferDataList.Add(_transferData);
                });
                // The upload model is built once, before the task exists. Its ParentID is unset
                // because no folder was given.
                FileInformation transferFile = CreateUploadTransferModel(_transferData);
                //订阅Cloud传输相关事件
                CloudManager.CloudProgress -= new Action<ProgressEventhandler>(CloudManager_UploadCloudProgress);
                CloudManager.CloudFinish -= new Action<FinishEventhandler>(CloudManager_UploadCloudFinish);
                CloudManager.CloudProgress += new Action<ProgressEventhandler>(CloudManager_UploadCloudProgress);
                CloudManager.CloudFinish += new Action<FinishEventhandler>(CloudManager_UploadCloudFinish);

                CancellationTokenSource cts = new CancellationTokenSource();
                CancellationToken ct = cts.Token;
                var task = new System.Threading.Tasks.Task(() =>
                {
                    if (ct.IsCancellationRequested)
                    {
                        return;
                    }
                    if (_transferData.IsFolder)
                    {
                        // The destination comes from the history entry's TargetFileId, not from a
                        // folder model.
                        CloudManager.UploadFolder(historyItem.CloudIdentifyId, historyItem.HistoryPath, historyItem.TargetFileId, _transferData.TransferID);
                    }
                    else
                    {
                        CloudManager.Start(historyItem.CloudIdentifyId, transferFile, historyItem.TargetFileId, OperaType.Upload, _transferData.TransferID);
                    }
                }, ct);
                TransferTaskModel taskdModel = new TransferTaskModel()
                {
                    task = task,
                    taskId = _transferData.TransferID,
                    cancelTaskModel = cts
                };
                // Queued under the history item's cloud type name. From here it is throttled
                // together with batch uploads of that type.
                AddWaitTask(_transferData.CloudType.ToString(), taskdModel);
            }));
            // The thread is named before it starts. It queues a single task and then ends.
            historyUploadThread.Name = "HistoryUploadThread";
            historyUploadThread.Start();
        }


        /// <summary>
        /// 文件传输完成
        /// </summary>
        /// <param name="obj"></param>
        private void CloudManager_UploadCloudFinish(FinishEventhandler obj)
        {
            // This runs on whichever thread raises CloudFinish. Exceptions are logged and
            // swallowed, so a failure here also skips freeing the queue slot further down.
            try
            {
                // A snapshot of the list is searched by TaskId. An event with no matching row is
                // ignored, including the queue upkeep at the end.
                CloudDetailEntityModel progressM = CloudTransferManager.getInstence().TransferDataList.ToList().Find(t => t.TransferID == obj.TaskId);
                if (progressM != null)
                {
                    // An empty CloudId marks the upload as failed with the no-cloud status text,
                    // before any payload is examined.
                    if (string.IsNullOrEmpty(obj.CloudId))
                    {
                        progressM.IsCompelete = false;
                        progressM.StatusText = LanguageResManager.GetResourceValue("Transfer_Failed_NoCloud");
                        CloudTransferManager.getInstence().TransferFinishedCommand(progressM);
                    }
                    else
                    {
                        // A non-null FileItemlist is treated as a folder result, with one entry
                        // per file that was transferred.
                        if (obj.FileItemlist != null)
                        {
                            if (obj.FileItemlist != null)
                            {
                                LogMessager.WriteInfo(string.Format("CloudManager_UploadCloudFinish upload folder items count:{0}", obj.FileItemlist.Count()));
                                int transferFileCount = 0;
                                long folderSize = 0;
                                // Worked example: four entries with LoadStatus true, false, null,
                                // and one null entry. This gives one failure row,
                                // transferFileCount 2, and folderSize equal to the sizes of the
                                // first and third entries added together. A null LoadStatus counts
                                // as success.
                                for (int i = 0; i < obj.FileItemlist.Count(); i++)
                                {
                                    FileInformation file = obj.FileItemlist[i];
                                    if (file != null)
                                    {
                                        if (file.LoadStatus != null && file.LoadStatus != true)
                                        {
                                            // Each failed file gets its own failed row in the
                                            // transfer list, so it can be retried separately. It
                                            // is not counted in the folder total.
                                            CreateFailEntityModel(progressM, file);
                                            continue;
                                        }
                                    }
                                    if (file != null)
                                    {
                                        folderSize += file.FileSize;
                                        ++transferFileCount;
                                    }
                                }

                                // One successful file is enough to mark the whole folder complete,
                                // even if other files failed.
                                if (transferFileCount > 0)
                                {
                                    progressM.IsCompelete = true;
                                    // IsCompelete is set before this check. On shutdown the row
                                    // stays marked complete, but the queue upkeep at the end is
                                    // skipped by the return.
                                    if (Application.Current == null)
                                    {
                                        return;
                                    }
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        CloudTransferManager.getInstence().TransferFinishedCommand(progressM);
                                        //switch to folder detail view
                                        CloudDetailEntityModel fileEntity = progressM;
                                        // The transfer row itself becomes the folder's listing
                                        // entry. Its size is the sum of the successful files only.
                                        fileEntity.FileSize = folderSize;
                                        // The timestamps and the FileId (TargetAddr) for the
                                        // folder entry are taken from the first entry in the list.
                                        if (obj.FileItemlist[0].LastModifiedDateTime != null)
                                        {
                                            fileEntity.LastTime = Convert.ToDateTime(obj.FileItemlist[0].LastModifiedDateTime);
                                        }
                                        if (obj.FileItemlist[0].CreatedDateTime != null)
                                        {
                                            fileEntity.CreateTime = Convert.ToDateTime(obj.FileItemlist[0].CreatedDateTime);
                                        }
                                        fileEntity.FileId = obj.FileItemlist[0].TargetAddr;
                                        fileEntity.GetFileIConCommon();
                                        if (progressM.ParentEntityNode != null)
                                        {
                                            // Adding the entry to the parent's child list makes
                                            // the uploaded folder appear in the open folder view.
                                            progressM.ParentEntityNode.ChildFileList.Add(fileEntity);
                                        }
                                        RecordUploadHistory(fileEntity);
                                        // Both counts go into the analytics message: every entry
                                        // reported, and the ones that succeeded.
                                        CreateMessageSendToGA(fileEntity, EventAction.FolderUpload, obj.FileItemlist.Count, transferFileCount);
                                    });
                                }
                                else
                                {
                                    // Nothing succeeded. CloudManager's last error code and text
                                    // are reported when present; otherwise -1 with a generic
                                    // message is sent.
                                    progressM.SetTransferFailStatus();
                                    if (!string.IsNullOrEmpty(CloudManager.LastErrors))
                                    {
                                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.AnytransCloud, EventAction.FolderUpload, string.Format(LableParameters.FailedLable, CloudManager.LastErrorCode, CloudManager.LastErrors));
                                    }
                                    else
                                    {
                                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.AnytransCloud, EventAction.FolderUpload, string.Format(LableParameters.FailedLable, "-1", "An unknown error occurred during uploading the folder"));
                                    }
                                }
                            }
                            else
                            {
                                progressM.SetTransferFailStatus();
                                if (!string.IsNullOrEmpty(CloudManager.LastErrors))
                                {
                                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.AnytransCloud, EventAction.FolderUpload, string.Format(LableParameters.FailedLable, CloudManager.LastErrorCode, CloudManager.LastErrors));
                                }
                                else
                                {
                                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.AnytransCloud, EventAction.FolderUpload, string.Format(LableParameters.FailedLable, "-1", "An unknown error occurred during uploading the folder"));
                                }
                            }
                        }
                        else if (obj.FileItem != null)
                        {
                            if (obj.FileItem!=null && obj.FileItem.LoadStatus != null && (bool)obj.FileItem.LoadStatus)
                            {
                                // The row is marked complete before the shutdown check, like the
                                // folder branch.
                                progressM.IsCompelete = true;
                                if (Application.Current == null)
                                {
                                    return;
                                }
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    CloudTransferManager.getInstence().TransferFinishedCommand(progressM);
                                    CloudDetailEntityModel fileEntity = null;
                                    if (obj.FileItem != null)
                                    {
                                        // As with folders, the finished row is reused as the cloud
                                        // listing entry, with the size, dates, ParentId and FileId
                                        // from the service.
                                        fileEntity = progressM;
                                        fileEntity.FileSize = obj.FileItem.FileSize;
                                        if (obj.FileItem.LastModifiedDateTime != null)
                                        {
                                            fileEntity.LastTime = Convert.ToDateTime(obj.FileItem.LastModifiedDateTime);
                                        }
                                        if (obj.FileItem.CreatedDateTime != null)
                                        {
                                            fileEntity.CreateTime = Convert.ToDateTime(obj.FileItem.CreatedDateTime);
                                        }
                                        fileEntity.ParentID = obj.FileItem.ParentId;
                                        fileEntity.FileId = obj.FileItem.FileId;
                                        fileEntity.ParentEntityNode = progressM.ParentEntityNode;
                                        fileEntity.CloudIdentifyId = progressM.CloudIdentifyId;
                                        
                                    }
                                    else
                                    {
                                        fileEntity = CreateUploadEntityModel(progressM, false);
                                    }
                                    // GetFileIConCommon is called once the entry's fields are set,
                                    // just before it is added to the parent listing.
                                    fileEntity.GetFileIConCommon();
                                    if (progressM.ParentEntityNode != null)
                                    {
                                        progressM.ParentEntityNode.ChildFileList.Add(fileEntity);
                                    }
                                    // History is recorded and analytics sent on the UI thread,
                                    // inside the same dispatcher call.
                                    RecordUploadHistory(fileEntity);
                                    CreateMessageSendToGA(fileEntity, EventAction.FileUpload, 1, 1);
                                });
                            }
                            else
                            {
                                // A failed file uses the same error reporting as the folder path,
                                // but under the FileUpload action.
                                progressM.SetTransferFailStatus();
                                if (!string.IsNullOrEmpty(CloudManager.LastErrors))
                                {
                                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.AnytransCloud, EventAction.FileUpload, string.Format(LableParameters.FailedLable, CloudManager.LastErrorCode, CloudManager.LastErrors));
                                }
                                else
                                {
                                    TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.AnytransCloud, EventAction.FileUpload, string.Format(LableParameters.FailedLable, "-1", "An unknown error occurred during uploading the file"));
                                }
                            }
                        }
                        else if (obj.FileItem == null && obj.FileItemlist == null && !progressM.IsStopTransfering)
                        {
                            if (obj.Folderempty)
                            {
                                progressM.IsCompelete = true;
                            }
                            else
                            {
                                progressM.IsCompelete = false;
                                progressM.StatusText = LanguageResManager.GetResourceValue("Transfer_Failed_NoItems");
                            }
                            CloudTransferManager.getInstence().TransferFinishedCommand(progressM);
                            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.AnytransCloud, EventAction.FileUpload, string.Format(LableParameters.FailedLable, "-1", progressM.StatusText));
                        }
                    }
                    // This runs for every matched row that reaches it, whatever the outcome. It
                    // frees the row's running slot and then lets the scheduler start the next
                    // waiting task of the same cloud type.
                    RemoveUploadTask(progressM.CloudType.ToString(), obj.TaskId);
                    UploadThreadManager(progressM.CloudType.ToString());
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("CloudManager_UploadCloudFinish method,Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Send trasfer message to GA
        /// </summary>
        /// <param name="uploadFileModel"></param>
        /// <param name="eventAction"></param>
        /// <param name="totalCount"></param>
        /// <param name="successCount"></param>
        private void CreateMessageSendToGA(CloudDetailEntityModel uploadFileModel,EventAction eventAction,int totalCount,int successCount)
        {
            // Exceptions while building the message are logged, so analytics never interrupts the
            // finish handling.
            try
            {
                long fileSize = uploadFileModel.FileSize;
                string fileType = uploadFileModel.FileType.ToString();
                DateTime dt = DateTime.Now;
                // The elapsed time runs from StartTrasferTime, which is set when the task body
                // begins, to now.
                TimeSpan ts = dt.Subtract(uploadFileModel.StartTrasferTime);
                double time = Math.Round(ts.TotalSeconds, 2);
                // Speed is bytes divided by seconds. For example, 10,485,760 bytes in 4.00 s gives
                // 2,621,440 bytes per second, which is then formatted as a readable size string.
                string speed = ToolsHelperView.GetFileSizeString((long)(fileSize / time), 2, true);
                // The message is the success label followed by type, size, time, speed and counts,
                // each segment separated by "---".
                StringBuilder valueBuilder = new StringBuilder();
                valueBuilder.Append(LableParameters.SuccessLable);
                valueBuilder.Append("---");
                valueBuilder.Append(string.Format("Type: {0}", fileType));
                valueBuilder.Append("---");
                valueBuilder.Append(string.Format("Size: {0}", ToolsHelperView.GetFileSizeString(fileSize, 2, true)));
                valueBuilder.Append("---");
                valueBuilder.Append(string.Format("Time: {0} seconds", time));
                valueBuilder.Append("---");
                valueBuilder.Append(string.Format("Speed: {0}", speed));
                valueBuilder.Append("---");
                valueBuilder.Append(string.Format("SuccessCount: {0}", successCount));
                valueBuilder.Append("---");
                valueBuilder.Append(string.Format("TotalCount: {0}", totalCount));
                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.AnytransCloud, eventAction, valueBuilder.ToString());
            }
            catch(Exception ex)
            {
                LogMessager.WriteInfo("Send Google Analytics Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 上传文件进度
        /// </summary>
        /// <param name="obj"></param>
        private void CloudManager_UploadCloudProgress(ProgressEventhandler obj)
        {
            //更新UI
            CloudTransferManager cloudTransfer = CloudTransferManager.getInstence();
            // The row is found by TaskId, which is the TransferID handed to CloudManager when the
            // upload was started.
            var temp = cloudTransfer.TransferDataList.Where(t => t.TransferID == obj.TaskId);
            if (temp != null && temp.Count() > 0)
            {
                CloudDetailEntityModel transferMdol = temp.First();
                if (transferMdol!=null)
                {
                    // Progress is rounded to two decimals, and the speed is stored as reported so
                    // the total below can add it up.
                    transferMdol.TransferProgress = Math.Round(obj.Progress, 2);
                    transferMdol.TransferSpeed = obj.Speed;
                    if (transferMdol.IsFolder && transferMdol.FileSize == -1)
                    {//文件大小为-1 说明是文件夹传输，这里更新文件夹的大小
                        // TotalSize from the service replaces both the displayed size and the size
                        // measured locally before the upload.
                        transferMdol.FileSize = obj.TotalSize;
                        transferMdol.TransferTotalSize = obj.TotalSize;
                    }
                }
                try
                {
                    // The overall speed adds up every row flagged IsTransfering, whatever its
                    // TransferType. For example, 1.25, 2.5 and 0.333 give 4.08.
                    var models = cloudTransfer.TransferDataList.Where(d => d.IsTransfering == true);
                    if (models != null && models.Count() > 0)
                    {
                        int count = models.Count();
                        double sumSpeed = Math.Round(models.Sum(f => f.TransferSpeed), 2);
                        if (Application.Current == null)
                        {
                            return;
                        }
                        //UI更新传输进度
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // The total is rounded again when it is assigned on the UI thread.
                            cloudTransfer.UploadSpeed = Math.Round(sumSpeed, 2);
                        });
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                }
            }
        }


        /// <summary>
        /// 创建UI显示模型
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected CloudDetailEntityModel CreateCloudUIModelFromWeb(FileInformation item)
        {
            // Maps a file record from the service onto a listing model, copying the ids, name,
            // size and folder flag.
            CloudDetailEntityModel fileEntitiModel = new CloudDetailEntityModel()
            {
                ParentID = item.ParentId,
                FileId = item.FileId,
                FileName = item.FileName,
                FileSize = item.FileSize,
                IsFolder = item.IsFolder
            };
            //set default file icon - 文件大小在这里计算
            if (!fileEntitiModel.IsFolder)
            {
                // For files, the type is first taken from the MIME type when one is given. The
                // extension is used when there is no MIME type or the MIME lookup yields Other;
                // for example, "a.pdf" with an empty MimeType is typed by "pdf".
                string fileExtension = FileNameTool.GetFileExtension(fileEntitiModel.FileName);
                FileTypeEnum transferFileType = FileTypeEnum.Other;
                if (!string.IsNullOrEmpty(item.MimeType))
                {
                    //根据MimeType判断
                    transferFileType = FileMimeTypeHelper.GetInstence().GetFileTypeEnum(item.MimeType);
                }
                if (transferFileType == FileTypeEnum.Other)
                {
                    //根据扩展名判断
                    transferFileType = ToolsHelperView.GetFileType(fileExtension);
                }
                fileEntitiModel.FileType = transferFileType;
            }
            else
            {
                fileEntitiModel.FileType = FileTypeEnum.Folder;
            }
            return fileEntitiModel;
        }


        /// <summary>
        /// 获取添加的上传文件的大小相关信息
        /// </summary>
        /// <param name="item"></param>
        /// <param name="currentFolder"></param>
        /// <param name="cloudId"></param>
        protected CloudDetailEntityModel CreateUIModelFromAddFile(string item,CloudDetailEntityModel currentFolder,string cloudId)
        {
            // Builds the transfer row for one local path. The TransferID made here is the key used
            // by the queues, the events and the commands.
            string fileName = FileNameTool.GetPathInFileName(item);
            CloudDetailEntityModel fileEntitiModel = new CloudDetailEntityModel();
            // A directory is measured recursively, giving its total byte size and its file count.
            // A single file contributes its length and a count of 1.
            if (Directory.Exists(item))
            {
                fileEntitiModel.IsFolder = true;
                int fileCount = 0;
                fileEntitiModel.TransferTotalSize = CommonTools.GetDirectorySize(item, out fileCount);
                fileEntitiModel.PrepareCount = fileCount;
            }
            else if (File.Exists(item))
            {
                FileInfo fileInfo = new FileInfo(item);
                fileEntitiModel.TransferTotalSize = fileInfo.Length;
                fileEntitiModel.PrepareCount = 1;
                fileEntitiModel.IsFolder = false;
            }
            fileEntitiModel.CloudIdentifyId = cloudId;
            // A new GUID is made for each call, so adding the same path twice produces two
            // independent transfers.
            fileEntitiModel.TransferID = System.Guid.NewGuid().ToString();
            fileEntitiModel.TransferEnumType = ListViewSourceTypeEnum.TransferIng;
            fileEntitiModel.TransferType = TransferTypeEnum.UploadType;
            fileEntitiModel.IsTransfering = true;
            // When no name comes back, the root is used instead; for a path like D:\,
            // Path.GetPathRoot returns D:\.
            if (!string.IsNullOrEmpty(fileName))
            {
                fileEntitiModel.FileName = fileName;
            }
            else
            {
                fileEntitiModel.FileName = Path.GetPathRoot(item);
            }
            fileEntitiModel.TransferSourcePath = item;
            if (currentFolder != null)
            {
                // Drivewsid is preferred as the parent id when the destination has one; otherwise
                // the destination's FileId is used.
                fileEntitiModel.Docwsid = currentFolder.Docwsid;
                fileEntitiModel.Drivewsid = currentFolder.Drivewsid;
                if (!string.IsNullOrEmpty(currentFolder.Drivewsid))
                {
                    fileEntitiModel.ParentID = currentFolder.Drivewsid;
                }
                else
                {
                    fileEntitiModel.ParentID = currentFolder.FileId;
                }
                // ParentEntityNode is what the finish handler adds the new entry under, and what
                // RestartTransfer needs in order to run.
                fileEntitiModel.ParentEntityNode = currentFolder;
            }
            ////set default file icon - 文件大小在这里计算 - 上传文件模式
            if (fileEntitiModel.IsFolder)
            {
                fileEntitiModel.FileType = FileTypeEnum.Folder;
            }
            else
            {
                // For files, the type comes from the extension alone, and FileExtension stores
                // that extension in upper case.
                string fileExtension = FileNameTool.GetFileExtension(fileName);
                fileEntitiModel.FileType = ToolsHelperView.GetFileType(fileExtension);
                if (!string.IsNullOrEmpty(fileExtension))
                {
                    fileEntitiModel.FileExtension = fileExtension.ToUpper();
                }
            }
            return fileEntitiModel;
        }

        #region Util Class

        //生成上传文件或文件夹的模型
        protected CloudDetailEntityModel CreateUploadEntityModel(CloudDetailEntityModel currentFolder, bool isfolder)
        {
            // Copies the name, type and account from the given model. Its FileId becomes the new
            // model's ParentID, and its ParentEntityNode is carried over.
            CloudDetailEntityModel addFolderModel = new CloudDetailEntityModel()
            {
                IsFolder = isfolder,
                CloudIdentifyId = currentFolder.CloudIdentifyId,
                FileName = currentFolder.FileName,
                ParentID = currentFolder.FileId,
                ParentEntityNode = currentFolder.ParentEntityNode,
                FileType = currentFolder.FileType
            };
            return addFolderModel;
        }

        /// <summary>
        /// 生成上传失败的模型
        /// </summary>
        /// <param name="folderEntity"></param>
        /// <param name="failedInfo"></param>
        /// <returns></returns>
        private CloudDetailEntityModel CreateFailEntityModel(CloudDetailEntityModel folderEntity, FileInformation failedInfo)
        {
            // Creates a separate failed row for one file inside a folder upload. It has its own
            // TransferID, so it does not collide with the folder's row.
            CloudTransferManager cloudTransferM = CloudTransferManager.getInstence();

            CloudDetailEntityModel failModel = new CloudDetailEntityModel();
            failModel.FileId = failedInfo.FileId;
            failModel.FileName = failedInfo.FileName;
            // DropboxId from the service record is stored as the DocumentId.
            failModel.DocumentId = failedInfo.DropboxId;
            failModel.FileSize = failedInfo.FileSize;
            failModel.IsFolder = false;
            failModel.CloudType = folderEntity.CloudType;
            failModel.CloudIdentifyId = folderEntity.CloudIdentifyId;
            failModel.CloudIcon = folderEntity.CloudIcon;
            failModel.TransferID = System.Guid.NewGuid().ToString();
            failModel.TransferEnumType = ListViewSourceTypeEnum.TransferFailed;
            failModel.TransferType = TransferTypeEnum.UploadType;
            failModel.TransferTotalSize = failModel.FileSize;
            // The local path goes into both the target and source fields; RestartTransfer reads
            // TransferSourcePath.
            failModel.TargetToPCPath = failedInfo.FilePath;
            failModel.TransferSourcePath = failedInfo.FilePath;
            failModel.IsTransfering = true;
            // The failed row inherits the folder row's ParentEntityNode. Without one, its retry
            // command only logs a message.
            failModel.ParentEntityNode = folderEntity.ParentEntityNode;
            failModel.CommandStopTransfer = new RelayCommand((p) =>
            {
                cloudTransferM.OnCommandCancelTransfer(failModel, false);
            });
            failModel.CommandReStartTransfer = new RelayCommand((p) =>
            {
                RestartTransfer(failModel);
            });

            // The row is added on the UI thread only while the application is alive, but it is
            // returned either way.
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    cloudTransferM.TransferDataList.Add(failModel);
                });
            }
            return failModel;
        }

        /// <summary>
        /// 记录Upload History
        /// </summary>
        private void RecordUploadHistory(CloudDetailEntityModel cloudEntity)
        {
            // Root nodes are never written to history.
            if (cloudEntity.IsRootNode)
            {
                return;
            }
            // The cloud's display name is looked up by account id, and becomes an empty string
            // when the account is not found.
            var curState = CloudManager.Clouds?.Find((c) => c.CloudId == cloudEntity.CloudIdentifyId);
            string cloudname = curState != null ? curState.Cloud.CloudName : "";
            OperationHistory operation = null;
            // There are three record shapes: folders, "Google Photo" (which also carries the
            // parent id), and other files (which pass null for the parent).
            if (cloudEntity.IsFolder)
            {
                operation = UserHistoryDB.getInstence().GetOperationHistoryItem(cloudEntity.CloudIdentifyId, cloudname, cloudEntity.FileId, cloudEntity.FileName, true);
            }
            else if (cloudname == "Google Photo")
            {
                operation = UserHistoryDB.getInstence().GetOperationHistoryItem(cloudEntity.CloudIdentifyId, cloudname, cloudEntity.FileId, cloudEntity.FileName, cloudEntity.FileSize.ToString(), cloudEntity.ParentID);
            }
            else
            {
                operation = UserHistoryDB.getInstence().GetOperationHistoryItem(cloudEntity.CloudIdentifyId, cloudname, cloudEntity.FileId, cloudEntity.FileName, cloudEntity.FileSize.ToString(), null);
            }
            
            // The record is handed to HistorySyncHelp to be added to the web history.
            HistorySyncHelp.GetInstence().AddHistoryToWeb(operation);
        }

        /// <summary>
        /// 再次传送
        /// </summary>
        /// <param name="transferData"></param>
        private void RestartTransfer(CloudDetailEntityModel transferData)
        {
            // A restart needs a parent node, because the destination id is read from it.
            if (transferData.ParentEntityNode != null)
            {
                // The row is put back into the transferring state, with progress text showing 0,
                // before the upload is queued.
                transferData.IsTransfering = true;
                transferData.TransferEnumType = ListViewSourceTypeEnum.TransferIng;
                transferData.TransferingTextTips = string.Format(LanguageResManager.GetResourceValue("TransferControl_TransferingProgressTips"), 0);
                // Restarts run on the thread pool directly. They are not queued, so they do not
                // count toward MAXTASK.
                ThreadPool.QueueUserWorkItem(new WaitCallback((d) => {
                    if (transferData.IsFolder)
                    {
                        // The same TransferID is reused, so progress and finish events update this
                        // same row. The finish handler then finds no running slot for it and only
                        // runs the scheduler.
                        CloudManager.UploadFolder(transferData.CloudIdentifyId, transferData.TransferSourcePath, transferData.ParentEntityNode?.FileId, transferData.TransferID);
                    }
                    else
                    {
                        FileInformation transferFile = CreateUploadTransferModel(transferData);
                        CloudManager.Start(transferData.CloudIdentifyId, transferFile, transferData.ParentEntityNode?.FileId, OperaType.Upload, transferData.TransferID);
                    }
                }));
                // The restart is reported as successful once it has been queued, not once the
                // upload has finished.
                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.AnytransCloud, EventAction.ReStarTransfer, LableParameters.SuccessLable);
            }
            else
            {
                LogMessager.WriteInfo("Upload file restart failed,ParentEntityNode is null.");
            }
        }

        /// <summary>
        /// 转化为传输传输模型
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        private FileInformation CreateUploadTransferModel(CloudDetailEntityModel fileId)
        {
            // The size is TransferTotalSize, measured locally, rather than FileSize; FileId and
            // ParentId are copied from the model.
            FileInformation transferFile = new FileInformation()
            {
                FileName = fileId.FileName,
                FileSize = fileId.TransferTotalSize,
                FilePath = fileId.TransferSourcePath,
                ParentId = fileId.ParentID,
                IsFolder = fileId.IsFolder,
                FileId = fileId.FileId
            };
            return transferFile;
        }
        #endregion

        #region Task
        /// <summary>
        /// Upper limit on tasks running at once for each cloud type key. UploadThreadManager starts
        /// a task only while that key has fewer than this many running.
        /// </summary>
        private static int MAXTASK = 5;
        /// <summary>
        /// Tasks waiting to start, listed per cloud type name in queue order. Every access in this
        /// file happens under lock(UploadTask).
        /// </summary>
        private static Dictionary<string, List<TransferTaskModel>> WaitUploadTask = new Dictionary<string, List<TransferTaskModel>>();
        /// <summary>
        /// Tasks already started, per cloud type name. A key is dropped once its list is empty.
        /// </summary>
        private static Dictionary<string, List<TransferTaskModel>> UploadTask = new Dictionary<string, List<TransferTaskModel>>();
        /// <summary>
        /// Starts at most one waiting task per cloud type per call. When the key has no running
        /// list, the first waiting task for that key is started. Example: five quick AddWaitTask
        /// calls start tasks 1 to 5 (running counts 0 to 4), and a sixth waits until a finish
        /// brings the count back below 5.
        /// </summary>
        public static void UploadThreadManager(string waitTaskCloud)
        {
          lock (UploadTask)
          {
            List<string> removeKeys = new List<string>();
            List<string> removeWaitKeys = new List<string>();
            List<TransferTaskModel> removeuploadTasks = new List<TransferTaskModel>();
            if (UploadTask.ContainsKey(waitTaskCloud))
            {
                if (UploadTask.Count > 0)
                {
                    // The counts are copied first because AddUploadTask and the removals below
                    // change UploadTask. Enumerating the dictionary while it changes would throw
                    // InvalidOperationException.
                    Dictionary<string, int> runningUploadTask = new Dictionary<string, int>();
                    foreach (var item in UploadTask)
                    {
                        runningUploadTask.Add(item.Key, item.Value.Count);
                    }
                    foreach (var item in runningUploadTask)
                    {
                        int currUploadTaskCount = item.Value;
                        // Cloud types with running tasks below the cap and a non-empty wait queue
                        // each get one promoted task. Types with zero running tasks are cleared
                        // from UploadTask.
                        if (currUploadTaskCount > 0)
                        {
                            //本地的上传任务小于MaxTask任务数量时可以增加Task数量，否则不作处理
                            if (currUploadTaskCount < MAXTASK && WaitUploadTask.Count > 0)
                            {
                                try
                                {
                                    if (WaitUploadTask.ContainsKey(item.Key))
                                    {
                                        var waitUploadTaskList = WaitUploadTask[item.Key];

                                        if (waitUploadTaskList.Count > 0)
                                        {//如果对应的云盘网盘类型等待的任务列表有数据则将其提到正在执行的任务列表中同时在等待列表中移除
                                            TransferTaskModel task = waitUploadTaskList.First();
                                            // Task.Start throws on a task past the Created state,
                                            // so only untouched tasks are started. Whether or not
                                            // it starts, the task moves from waiting to running.
                                            if (task.task.Status == TaskStatus.Created)
                                            {
                                                task.task.Start();
                                            }
                                            RemoveWaitTask(item.Key, task.taskId);
                                            AddUploadTask(item.Key, task);
                                        }
                                        else
                                        {
                                            // Wait lists that are empty are collected and deleted
                                            // after the loop.
                                            removeWaitKeys.Add(item.Key);
                                        }
                                    }
                                    else
                                    {
                                        // This type has no wait list, so this call finds nothing
                                        // to start.
                                        AddUploadTaskFromWaitTask(item.Key);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                                }
                            }
                        }
                        else
                        {
                            removeKeys.Add(item.Key);
                        }
                    }
                    //清理任务队列缓存数据
                    foreach (var item in removeKeys)
                    {
                        // The running keys collected earlier are removed now, after the loop over
                        // the snapshot has finished.
                        UploadTask.Remove(item);
                    }
                    foreach (var item in removeWaitKeys)
                    {
                        WaitUploadTask.Remove(item);
                    }
                }
                else
                {
                    //如果没有在执行的任务则直接开启一个新的任务
                    AddUploadTaskFromWaitTask(waitTaskCloud);
                }
            }
            else
            {
                // This branch is reached when the key has no running list, which is also what
                // happens after RemoveUploadTask drops the key's last running task.
                AddUploadTaskFromWaitTask(waitTaskCloud);
            }
          }
        }

        /// <summary>
        /// 取出第一个云盘的任务列表开始传输
        /// </summary>
        /// <param name="uploadCloudType"></param>
        private static void AddUploadTaskFromWaitTask(string uploadCloudType)
        {
            // This method takes no lock itself. In this file it is only called from
            // UploadThreadManager, which holds lock(UploadTask).
            if (WaitUploadTask.Count > 0)
            {
                List<string> removeWaitKeys = new List<string>();
                try
                {
                    try
                    {
                        if (WaitUploadTask.ContainsKey(uploadCloudType))
                        {
                            var waitUploadTaskList = WaitUploadTask[uploadCloudType];
                            if (waitUploadTaskList.Count > 0)
                            {//如果对应的云盘网盘类型等待的任务列表有数据则将其提到正在执行的任务列表中同时在等待列表中移除
                                // Only the head of the queue is taken, so tasks start in the order
                                // they were queued, largest first within a batch.
                                TransferTaskModel task = waitUploadTaskList.First();
                                if (task.task.Status == TaskStatus.Created)
                                {
                                    task.task.Start();
                                }
                                RemoveWaitTask(uploadCloudType, task.taskId);
                                AddUploadTask(uploadCloudType, task);
                            }
                            else
                            {
                                removeWaitKeys.Add(uploadCloudType);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                    }
                    // An empty wait list is removed so the key no longer shows up as waiting.
                    foreach (var item in removeWaitKeys)
                    {
                        WaitUploadTask.Remove(item);
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("AddUploadTaskFromWaitTask start task exception : " + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// 添加任务到上传任务
        /// </summary>
        /// <param name="key"></param>
        /// <param name="task"></param>
        private static void AddUploadTask(string key, TransferTaskModel task)
        {
            try
            {
                List<TransferTaskModel> tasklist = null;
                // The first task for a key creates its list. Later tasks are appended to the
                // existing list, and a null list is replaced with a new one.
                if (!UploadTask.ContainsKey(key))
                {
                    tasklist = new List<TransferTaskModel>();
                    tasklist.Add(task);
                    UploadTask.Add(key, tasklist);
                }
                else
                {
                    tasklist = UploadTask[key];
                    if (tasklist == null)
                    {
                        tasklist = new List<TransferTaskModel>();
                    }
                    tasklist.Add(task);
                }
                // Removing and re-adding the key just stores the list under it again. The key is
                // present afterwards in every case.
                UploadTask.Remove(key);
                UploadTask.Add(key, tasklist);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("AddUploadTask method,Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 移除Task 在已执行Task和WaitTask中均需要移除
        /// </summary>
        /// <param name="key"></param>
        /// <param name="taskId"></param>
        /// <param name="isCancel"></param>
        private static void RemoveUploadTask(string key, string taskId, bool isCancel = false)
        {
            try
            {
                // Takes the shared lock itself. Monitor locks are reentrant, so a call from
                // CancelTaskCommand, which already holds the lock, does not deadlock.
                lock (UploadTask)
                {
                    if (UploadTask.Count > 0 && UploadTask.ContainsKey(key))
                    {
                        var tasklist = UploadTask[key];
                        // An empty list left under a key is dropped, and the method returns.
                        if (tasklist.Count() == 0)
                        {
                            UploadTask.Remove(key);
                            return;
                        }
                        for (int i = 0; i < tasklist.Count; i++)
                        {
                            if (tasklist[i].taskId == taskId)
                            {
                                if (isCancel)
                                {
                                    // The token is cancelled only on explicit cancellation. The
                                    // task body checks the token only before it starts uploading.
                                    tasklist[i].cancelTaskModel.Cancel();
                                }
                                tasklist.Remove(tasklist[i]);
                            }
                        }
                        // The key is dropped when its list becomes empty. The next
                        // UploadThreadManager call then takes its not-running branch and starts
                        // the next waiting task directly.
                        UploadTask.Remove(key);
                        if (tasklist.Count > 0 && !UploadTask.ContainsKey(key))
                        {
                            UploadTask.Add(key, tasklist);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("RemoveUploadTask method,Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 移除WaitTask
        /// </summary>
        /// <param name="key"></param>
        /// <param name="taskId"></param>
        private static void RemoveWaitTask(string key, string taskId, bool isCancel = false)
        {
            try
            {
                // This method takes no lock of its own. In this file it is called from
                // UploadThreadManager, AddUploadTaskFromWaitTask and CancelTaskCommand, which all
                // run under lock(UploadTask).
                if (WaitUploadTask.Count > 0 && WaitUploadTask.ContainsKey(key))
                {
                    var tasklist = WaitUploadTask[key];
                    if (tasklist.Count() == 0)
                    {
                        WaitUploadTask.Remove(key);
                        return;
                    }
                    for (int i = 0; i < tasklist.Count; i++)
                    {
                        if (tasklist[i].taskId == taskId)
                        {
                            if (isCancel)
                            {
                                tasklist[i].cancelTaskModel.Cancel();
                            }
                            tasklist.Remove(tasklist[i]);
                        }
                    }
                    // As with the running list, the key is re-added only while tasks remain, so an
                    // empty wait queue leaves no key behind.
                    WaitUploadTask.Remove(key);
                    if (tasklist.Count > 0 && !WaitUploadTask.ContainsKey(key))
                    {
                        WaitUploadTask.Add(key, tasklist);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("RemoveUploadTask method,Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 添加任务到等待任务
        /// </summary>
        /// <param name="key"></param>
        /// <param name="task"></param>
        private void AddWaitTask(string key, TransferTaskModel task)
        {
            try
            {
              // Guards both dictionaries with the single lock on UploadTask. The nested call to
              // UploadThreadManager takes the same lock again, which is allowed.
              lock (UploadTask)
              {
                List<TransferTaskModel> tasklist = null;
                if (!WaitUploadTask.ContainsKey(key))
                {
                    tasklist = new List<TransferTaskModel>();
                    tasklist.Add(task);
                    WaitUploadTask.Add(key, tasklist);
                }
                else
                {
                    tasklist = WaitUploadTask[key];
                    if (tasklist == null)
                    {
                        tasklist = new List<TransferTaskModel>();
                    }
                    tasklist.Add(task);
                }
                WaitUploadTask.Remove(key);
                WaitUploadTask?.Add(key, tasklist);

                // The scheduler runs right after each enqueue, so while the running count is below
                // the cap, new tasks start immediately.
                UploadThreadManager(key);
              }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("AddWaitUploadTask method,Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
            }
        }


        /// <summary>
        /// 取消Task
        /// </summary>
        /// <param name="key"></param>
        /// <param name="taskId"></param>
        public static void CancelTaskCommand(string key, string taskId)
        {
            //检查在执行的任务队列
            lock (UploadTask)
            {
                // The task is removed and cancelled in both queues, since it may be waiting or
                // running. This call does not run the scheduler, so a freed running slot is filled
                // on the next AddWaitTask or finish event.
                RemoveWaitTask(key, taskId, true);
                RemoveUploadTask(key, taskId, true);
            }
        }
        #endregion
    }
}
