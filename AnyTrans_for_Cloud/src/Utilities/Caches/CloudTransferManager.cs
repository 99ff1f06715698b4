/*
 * Keeps the live upload and download lists and the transfer history for the signed-in account as
 * bindable collections, shared through one lazily created instance. A transfer first gets a
 * history record through RecordTransferData, which writes it to the history database. When the
 * transfer ends by success, failure or cancel, TransferFinishedCommand drops it from its live
 * list, updates and saves its history entry, trims history to its cap and disposes the transfer.
 * Adds, inserts and removals on the bound collections go through the WPF dispatcher, while bulk
 * stop, start, clean and history loading run on worker threads or the thread pool. It also reports
 * whether any transfer or Amazon cloud sync is running, and sets the upload and download trial
 * states for non-VIP users.
 */
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.TransferManager;
using AnyTrans_for_Cloud.ViewModel;
using AnyTrans_for_Cloud.ViewModel.RightSlideViewModel;
using CloudManagerment;
using CloudObject;
using Clouder;
using GoogleTracing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using ToolHelper;
using ToolHelper.Common;
using ToolHelper.DataBase;
using ToolHelper.FileNameTools;
using ToolHelper.Model;
using ToolHelper.ProgressBarClass.CircleProgress;
using ToolHelper.SysLog;
using AnyTrans_for_Cloud.Utilities;
using SyncCloudLib.CloudSync.Enums;

namespace AnyTrans_for_Cloud.Utilities.Caches
{
    /// <summary>
    /// Shared through getInstence; an object made with the public constructor skips the
    /// collection-change subscriptions that getInstence adds.
    /// </summary>
    public class CloudTransferManager : ViewModelBase
    {
        /// <summary>
        /// Backing field for the shared instance, set on the first getInstence call.
        /// </summary>
        private static CloudTransferManager _instence;

        /// <summary>
        /// The speed values are only stored here and raise PropertyChanged; nothing in this class
        /// writes them.
        /// </summary>
        private double _uploadSpeed;
        private double _downloadSpeed;
        /// <summary>
        /// The trial states and try-out counters are plain properties with no change notification;
        /// CheckTryOutStatus reads the counters and writes the states.
        /// </summary>
        private DownloadTrialState _downloadTrialState;
        private DownloadTrialState _uploadTrialState;
        private int _uploadTryOutState;
        private int _downloadTryOutState;

        /// <summary>
        /// Cap on HistoryDataList; each TransferFinishedCommand call that pushes the count above it
        /// deletes one entry, the one with the lowest HistoryID.
        /// </summary>
        private int MaxHistoryCount = 1000;

        /// <summary>
        /// Active upload items; TransferFinishedCommand removes entries from here by TransferID
        /// when their TransferType is UploaderType.
        /// </summary>
        private ObservableCollection<CloudDetailEntityModel> _transferDataList = new ObservableCollection<CloudDetailEntityModel>();
        /// <summary>
        /// Active download items, removed by TransferID in TransferFinishedCommand when the type is
        /// DowloaderType; stop-all and start-all scan this list by status.
        /// </summary>
        private ObservableCollection<CloudDetailEntityModel> _downLoadDataList = new ObservableCollection<CloudDetailEntityModel>();
        /// <summary>
        /// Finished and failed transfer records shown to the user; new finishes are inserted at
        /// index 0, while records loaded at start-up are appended in the order the database returns
        /// them.
        /// </summary>
        private ObservableCollection<HistoryModel> _historyDataList = new ObservableCollection<HistoryModel>();


        public ObservableCollection<CloudDetailEntityModel> TransferDataList
        {
            get { return _transferDataList; }
            set
            {
                _transferDataList = value;
                OnPropertyChanged("TransferDataList");
            }
        }
      
        public ObservableCollection<CloudDetailEntityModel> DownLoadDataList
        {
            get { return _downLoadDataList; }
            set
            {
                _downLoadDataList = value;
                OnPropertyChanged("DownLoadDataList");
            }
        }

        public ObservableCollection<HistoryModel> HistoryDataList
        {
            get { return _historyDataList; }
            set
            {
                _historyDataList = value;
                OnPropertyChanged("HistoryDataList");
            }
        }

        public double UploadSpeed
        {
            get { return _uploadSpeed; }
            set 
            { 
                _uploadSpeed = value;
                OnPropertyChanged("UploadSpeed");
            }
        }

        public double DownloadSpeed
        {
            get { return _downloadSpeed; }
            set
            {
                _downloadSpeed = value;
                OnPropertyChanged("DownloadSpeed");
            }
        }

        public DownloadTrialState DownloadTrialState
        {
            get { return _downloadTrialState; }
            set { _downloadTrialState = value; }
        }

        public DownloadTrialState UploadTrialState
        {
            get { return _uploadTrialState; }
            set { _uploadTrialState = value; }
        }

        public int UploadTryOutState
        {
            get { return _uploadTryOutState; }
            set { _uploadTryOutState = value; }
        }

        public int DownloadTryOutState
        {
            get { return _downloadTryOutState; }
            set { _downloadTryOutState = value; }
        }

        public CloudTransferManager()
        {
        }

        /// <summary>
        /// Creates the instance on the first call and subscribes its handlers to both live lists;
        /// later calls return the same object.
        /// </summary>
        public static CloudTransferManager getInstence()
        {
            if (_instence == null)
            {
                _instence = new CloudTransferManager();
                _instence.TransferDataList.CollectionChanged += _instence.OnUploadCollectionChange;
                _instence.DownLoadDataList.CollectionChanged += _instence.OnDownloadingCollectionChange;
                return _instence;
            }
            return _instence;
        }

        /// <summary>
        /// Loads history for the current login name, or for an empty name when no user info is set,
        /// on a new thread so the database reads don't block the caller. Finished records are
        /// decorated and added to HistoryDataList. Records still marked in progress get their
        /// commands but are not added to the list, and each is handed to
        /// RestartTransferCompleteItem to run again.
        /// </summary>
        public void InitHistoryData()
        {
            Thread initThread = new Thread(() =>
            {
                string accountName = CloudManager.UserRealInfo != null ? CloudManager.UserRealInfo.loginName : "";
                var completeHistoryList = TransferHistoryDB.getInstance().GetRecordHistoryDatas(accountName);
                List<HistoryModel> ingHistoryList;
                // A null or empty result adds nothing to the view.
                if (completeHistoryList != null && completeHistoryList.Count > 0)
                {
                    foreach (var item in completeHistoryList)
                    {
                        SetDefaultAtribute(item);
                    }
                }

                ingHistoryList = TransferHistoryDB.getInstance().GetINGRecordHistoryDatas(accountName);
                if (ingHistoryList != null && ingHistoryList.Count > 0)
                {
                    for (int i = 0; i < ingHistoryList.Count(); i++)
                    {
                        // Passing false keeps these in-progress records out of HistoryDataList
                        // while they are restarted.
                        SetDefaultAtribute(ingHistoryList[i], false);
                        RestartTransferCompleteItem(ingHistoryList[i]);
                    }
                }
            });
            initThread.Start();
        }

        /// <summary>
        /// Fills display fields and commands on a history record inside one synchronous dispatcher
        /// call, so the UI-bound properties and the list change happen on the UI thread; with no
        /// application object it does nothing. A record with an empty name keeps its stored file
        /// type. Otherwise the type is Folder for folders and comes from the name's extension for
        /// files. Completed downloads get a visible Find command, failed records get a restart
        /// command, and every record gets Delete.
        /// </summary>
        private void SetDefaultAtribute(HistoryModel historyItem, bool isHistory = true)
        {
            if (App.Current == null) return;
            App.Current.Dispatcher.Invoke(() =>
                {
                    if (!string.IsNullOrEmpty(historyItem.HistoryName))
                    {
                        if (historyItem.IsFolder)
                        {
                            historyItem.FileType = FileTypeEnum.Folder;
                        }
                        else
                        {
                            var fileExt = FileNameTool.GetFileExtension(historyItem.HistoryName);
                            historyItem.FileType = ToolsHelperView.GetFileType(fileExt);
                        }
                    }
                    historyItem.CloudIcon = CloudDataHelp.CreatCloudIcon(historyItem.CloudType, CloudIConSize.size_40);
                    if (historyItem.TransferStatusEnumType == ListViewSourceTypeEnum.TransferComplete)
                    {
                        if(historyItem.TransferEnumType == TransferTypeEnum.DowloaderType)
                        {
                            historyItem.FindVisibility = Visibility.Visible;
                            historyItem.CommandFind = new RelayCommand(p => OnCommandFid(historyItem));
                        }
                    }
                    else if (historyItem.TransferStatusEnumType == ListViewSourceTypeEnum.TransferFailed)
                    {
                        historyItem.CommandReStartTransfer = new RelayCommand((para) =>
                            {
                                RestartTransferCompleteItem(historyItem);
                            });
                    }
                    historyItem.CommandDelete = new RelayCommand(p => OnCommandDelete(historyItem));
                    // Only records meant for the history view are added; failed ones with no
                    // stored reason first get the localized no-reason text.
                    if (isHistory)
                    {
                        if (historyItem.TransferStatusEnumType == ListViewSourceTypeEnum.TransferFailed)
                            if (string.IsNullOrEmpty(historyItem.FailedResonText))
                                historyItem.FailedResonText = LanguageResManager.GetResourceValue("Transfer_Failed_NoReson");
                        HistoryDataList.Add(historyItem);
                    }
                });
        }

        /// <summary>
        /// Ends a transfer whatever the outcome; it reads IsCompelete and StatusText, so those must
        /// be set first, as OnCommandCancelTransfer does. The steps run in order: remove the item
        /// from its live list on the UI thread, cancel the queued task and call the thread manager
        /// for Amazon cloud, update and save the history entry, then DisposeTransfer. The history
        /// steps are skipped when HistoryM is null, which is the case when RecordTransferData never
        /// created a record.
        /// </summary>
        public void TransferFinishedCommand(CloudDetailEntityModel transferM)
        {
            if (App.Current != null)
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    if (transferM.TransferType == TransferTypeEnum.UploaderType)
                    {
                        for (int i = 0; i < TransferDataList.Count; i++)
                        {
                            if (TransferDataList[i].TransferID == transferM.TransferID)
                            {
                                TransferDataList.RemoveAt(i);
                            }
                        }
                    }
                    else if (transferM.TransferType == TransferTypeEnum.DowloaderType)
                    {
                        for (int i = 0; i < DownLoadDataList.Count; i++)
                        {
                            if (DownLoadDataList[i].TransferID == transferM.TransferID)
                            {
                                DownLoadDataList.RemoveAt(i);
                            }
                        }
                    }
                });
            }
            // Only Amazon cloud transfers are detached from the static upload and export managers
            // here, keyed by the cloud type's name and the transfer ID.
            if (transferM.CloudType == CloudEnum.Amazon_Cloud)
            {
                if (transferM.TransferType == TransferTypeEnum.UploaderType)
                {
                    UploadCloudDataManager.CancelTaskCommand(transferM.CloudType.ToString(), transferM.TransferID);
                    UploadCloudDataManager.UploadThreadManager(transferM.CloudType.ToString());
                }
                else if (transferM.TransferType == TransferTypeEnum.DowloaderType)
                {
                    ExportCloudDataManager.CancelTaskCommand(transferM.CloudType.ToString(), transferM.TransferID);
                    ExportCloudDataManager.DownloadThreadManager(transferM.CloudType.ToString());
                }
            }
            if (transferM.HistoryM != null)
            {
                var transferHistoryVM = transferM.HistoryM;
                // On success the entry is marked complete and, for downloads, HistoryPath points
                // at the local target so Find opens the saved file. On failure or cancel,
                // StatusText becomes the shown reason and a restart command is attached.
                if (transferM.IsCompelete)
                {
                    transferHistoryVM.TransferStatusEnumType = ListViewSourceTypeEnum.TransferComplete;
                    if (transferM.TransferType == TransferTypeEnum.DowloaderType)
                    {
                        transferHistoryVM.FindVisibility = Visibility.Visible;
                        transferHistoryVM.HistoryPath = transferM.TargetToPCPath;
                    }
                }
                else
                {
                    transferHistoryVM.FailedResonText = transferM.StatusText;
                    transferHistoryVM.CommandReStartTransfer = new RelayCommand((para) =>
                    {
                        RestartTransferCompleteItem(transferHistoryVM);
                    });
                    transferHistoryVM.TransferStatusEnumType = ListViewSourceTypeEnum.TransferFailed;
                }
                transferHistoryVM.TransferSize = transferM.TransferSize;
                transferHistoryVM.TransferTotalSize = transferM.TransferTotalSize;
                // The lookup runs on a snapshot taken on the calling thread and matches by
                // HistoryID, so a record already in the view is updated in place rather than added
                // twice.
                var isContain = HistoryDataList.ToList().Find(h => h.HistoryID == transferHistoryVM.HistoryID);
                if(isContain == null && App.Current!=null)
                {
                    App.Current.Dispatcher.Invoke(() =>
                        {
                            // Inserting at 0 keeps the latest finish at the top.
                            HistoryDataList.Insert(0, transferHistoryVM);
                        });
                }
                if (HistoryDataList.Count > MaxHistoryCount)//如果历史条数超出历史缓存的Max大小，则清除最远一次数据
                {
                    try
                    {
                        // The smallest HistoryID is taken as the oldest. For example, with 1001
                        // entries whose IDs run from 5 to 1005, OnCommandDelete removes ID 5 from
                        // the database and the view, leaving 1000. Exceptions here are logged and
                        // do not stop the database update that follows.
                        var oldestHistoryItem = HistoryDataList?.OrderBy(h => h.HistoryID)?.First();
                        if(oldestHistoryItem != null)
                        {
                            OnCommandDelete(oldestHistoryItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                    }
                }
                // Saves the final status, sizes and reason even when the entry was already in the
                // view.
                TransferHistoryDB.getInstance().UpdateRecordHistoryInfo(transferHistoryVM);
            }
            // Runs on every path, after the history is saved.
            transferM.DisposeTransfer();
        }

        /// <summary>
        /// Creates the history record for a transfer only once: when HistoryM is already set it
        /// does nothing, so RecordHistoryInfo is not called again for the same transfer. The record
        /// is built on the UI thread; with no application object it stays null and nothing is
        /// stored. Otherwise it is attached to the transfer, tagged with the current login name
        /// (empty when there is no user info) and inserted through RecordHistoryInfo, which
        /// TransferFinishedCommand later updates.
        /// </summary>
        public void RecordTransferData(CloudDetailEntityModel transferM)
        {
            var transferHistoryVM = transferM.HistoryM;
            if (transferHistoryVM == null)
            {
                if (App.Current != null)
                {
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        transferHistoryVM = CreateHistoryData(transferM);
                    });
                }
                if (transferHistoryVM != null)
                {
                    transferM.HistoryM = transferHistoryVM;
                    transferHistoryVM.BelongAccountName = CloudManager.UserRealInfo != null ? CloudManager.UserRealInfo.loginName : "";
                    TransferHistoryDB.getInstance().RecordHistoryInfo(transferHistoryVM);
                }
            }
        }
        
        /// <summary>
        /// Copies a transfer into a new history record. The property names are swapped: on the
        /// transfer, TransferType is the direction and TransferEnumType the list status, while on
        /// HistoryModel TransferEnumType is the direction and TransferStatusEnumType the status.
        /// HistoryPath is the local target for downloads and the source path for uploads, and stays
        /// unset for any other type. Find and Delete commands are attached at creation.
        /// </summary>
        private HistoryModel CreateHistoryData(CloudDetailEntityModel transferM)
        {
            HistoryModel hm = new HistoryModel();
            hm.HistoryName = transferM.FileName;
            hm.TransferSize = transferM.TransferSize;
            hm.TransferTotalSize = transferM.TransferTotalSize;
            hm.IsCompelete = transferM.IsCompelete;
            hm.FileType = transferM.FileType;
            hm.CloudType = transferM.CloudType;
            hm.CloudIdentifyId = transferM.CloudIdentifyId;
            hm.TargetFileId = transferM.TargetCloudFileId;
            hm.SourceFileId = transferM.FileId;
            hm.IsFolder = transferM.IsFolder;
            hm.TransferEnumType = transferM.TransferType;
            hm.FileMimyType = transferM.FileMimeType;
            hm.TransferStatusEnumType = transferM.TransferEnumType;
            if (transferM.TransferType == TransferTypeEnum.DowloaderType)
            {
                hm.HistoryPath = transferM.TargetToPCPath;
            }
            else if(transferM.TransferType == TransferTypeEnum.UploaderType)
            {
                hm.HistoryPath = transferM.TransferSourcePath;
            }
            hm.CommandFind = new RelayCommand(p => OnCommandFid(hm));
            hm.CommandDelete = new RelayCommand(p => OnCommandDelete(hm));
            // When reached from RecordTransferData this already runs on the UI thread, where
            // Dispatcher.Invoke runs the delegate directly.
            if (App.Current != null)
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    hm.CloudIcon = CloudDataHelp.CreatCloudIcon(hm.CloudType, CloudIConSize.size_40);
                });
            }
            return hm;
        }

        /// <summary>
        /// Cancels every upload on a new thread. Each OnCommandCancelTransfer call ends in
        /// TransferFinishedCommand, which removes the item from TransferDataList, so the index
        /// usually stays at 0 and the loop ends when the list is empty. The else branch advances
        /// only if the list shrank between the two checks. Passing true suppresses the per-item
        /// events; the single clean-all analytics event is sent right after the thread starts, not
        /// when it finishes.
        /// </summary>
        public void OnCleanUploadTransferData()
        {
            Thread cleanAllUploadThread = new Thread(() =>
                {
                    LogMessager.WriteInfo("Start cleanAll upload transfer list data.");
                    int i = 0;
                    while (i < TransferDataList.Count )
                    {
                        if(TransferDataList.Count != 0 && i < TransferDataList.Count)
                            OnCommandCancelTransfer(TransferDataList[i], true);
                        else
                            ++i;
                    }
                    LogMessager.WriteInfo("CleanAll upload transfer list data end.");
                });
            cleanAllUploadThread.Start();
            cleanAllUploadThread.Name = "CleanAllUpload";
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.U, EventAction.C_ALL, LableParameters.SuccessLable);
        }

        /// <summary>
        /// Works like the upload clean-up, applied to DownLoadDataList with the download analytics
        /// category.
        /// </summary>
        public void OnCleanDownloadTransferData()
        {
            Thread cleanAllDownloadThread = new Thread(() =>
            {
                LogMessager.WriteInfo("Start cleanAll download transfer list data.");
                int i = 0;
                while ( i < DownLoadDataList.Count)
                {
                    if (DownLoadDataList.Count != 0 && i < DownLoadDataList.Count)
                        OnCommandCancelTransfer(DownLoadDataList[i], true);
                    else
                        ++i;
                }
                LogMessager.WriteInfo("CleanAll download transfer list data end.");
            });
            cleanAllDownloadThread.Start();
            cleanAllDownloadThread.Name = "CleanAllDownload";
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.D, EventAction.C_ALL, LableParameters.SuccessLable);
        }

        /// <summary>
        /// Pauses every running download on the thread pool, then calls stopped (sign-out clears the drives there)
        /// </summary>
        public void OnStopAllDownloadData(Action stopped = null)
        {
            // Everything runs on a pool thread, so the caller returns at once.
            // CloudManager.StopAll runs first, then a snapshot of the downloads in TransferIng is
            // taken, so items changing state during the loop don't disturb the iteration. An item
            // already set to TransferStop after the snapshot is skipped, and each other item is
            // marked TransferStop before its Pause. SetStopAllStatus follows the loop, and stopped
            // runs last, after the analytics event.
            ThreadPool.QueueUserWorkItem((c) =>
            {
                LogMessager.WriteInfo("Start stopall download transfer list data.");
                CloudManager.StopAll();
                var transferList = (from d in DownLoadDataList
                                    where d.TransferEnumType == ListViewSourceTypeEnum.TransferIng
                                    select d).ToList();
                for (int i = 0; i < transferList.Count; ++i)
                {
                    if (transferList.Count != 0 && i < transferList.Count)
                    {
                        var transferData = transferList[i];
                        if (transferData != null)
                        {
                            if (transferData.TransferEnumType != ListViewSourceTypeEnum.TransferStop)
                            {
                                transferData.TransferEnumType = ListViewSourceTypeEnum.TransferStop;
                                CloudManager.Pause(transferData.CloudIdentifyId, transferData.TransferID, OperaType.Download);
                            }
                        }
                    }
                }
                CloudManager.SetStopAllStatus();
                LogMessager.WriteInfo("Stopall download transfer list data end.");
                TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.D, EventAction.PA_ALL, LableParameters.SuccessLable);
                stopped?.Invoke();
            });
        }

        public void OnStartAllDownloadData()
        {
            // Restarts on a pool thread every download whose status is TransferStop. It iterates a
            // snapshot because RestartTransfer switches each item to TransferIng, and each restart
            // queues its own pool work item.
            ThreadPool.QueueUserWorkItem((c) =>
            {
                var transferList = (from d in DownLoadDataList
                                    where d.TransferEnumType == ListViewSourceTypeEnum.TransferStop
                                    select d).ToList();
                for(int i = 0; i < transferList.Count; ++i)
                {
                    if (transferList.Count != 0 && i < transferList.Count)
                    {
                        var transferData = transferList[i];
                        if (transferData != null)
                        {
                            RestartTransfer(transferData);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Runs a history record's transfer again with a new manager instance: uploads go to
        /// UploadCloudDataManager.UploadCloudData and downloads to
        /// ExportCloudDataManager.ExportCompleteCloudData. Here TransferEnumType is the direction;
        /// any other value does nothing, and a null record is only logged. It serves both the
        /// restart command on failed entries and the in-progress records found at start-up.
        /// </summary>
        public void RestartTransferCompleteItem(HistoryModel transferData)
        {
            if (transferData != null)
            {
                if (transferData.TransferEnumType == TransferTypeEnum.UploaderType)
                {
                    UploadCloudDataManager uploadManager = new UploadCloudDataManager();
                    uploadManager.UploadCloudData(transferData);
                }
                else if (transferData.TransferEnumType == TransferTypeEnum.DowloaderType)
                {
                    ExportCloudDataManager exportManager = new ExportCloudDataManager();
                    exportManager.ExportCompleteCloudData(transferData);
                }
            }
            else
            {
                LogMessager.WriteInfo("CloudTransferManager RestartTransferCompleteItem method failed,transferData is null");
            }
        }

        
        /// <summary>
        /// Resumes a live download item. A failed item is first switched back to a transferring
        /// display with a 0 progress tip. Every item is set to TransferIng on the calling thread
        /// before the work is queued, so stop-all already sees it as running. On the pool thread a
        /// FileInformation is built and sent to CloudManager.Start as a download for a file, or to
        /// DownloadFolder for a folder, both under the same TransferID. The analytics event is sent
        /// when the work is queued, not when the transfer starts.
        /// </summary>
        public void RestartTransfer(CloudDetailEntityModel transferData)
        {
            if (transferData.TransferEnumType == ListViewSourceTypeEnum.TransferFailed)
            {
                transferData.IsTransfering = true;
                transferData.TransferingTextTips = string.Format(LanguageResManager.GetResourceValue("TransferControl_TransferingProgressTips"), 0);
            }
            transferData.TransferEnumType = ListViewSourceTypeEnum.TransferIng;
            ThreadPool.QueueUserWorkItem((d) =>
            {
                var fileId = CreateTransferModel(transferData);
                if (!transferData.IsFolder)
                {
                    CloudManager.Start(transferData.CloudIdentifyId, fileId, transferData.TargetToPCPath, OperaType.Download, transferData.TransferID);
                }
                else
                {
                    CloudManager.DownloadFolder(transferData.CloudIdentifyId, fileId, transferData.TargetToPCPath, transferData.TransferID);
                }
            });
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.D, EventAction.R_ITEM, LableParameters.SuccessLable);
        }

        /// <summary>
        /// Builds the file description that CloudManager needs from the whole transfer item passed
        /// in; the size comes from TransferTotalSize and the path from TransferSourcePath.
        /// </summary>
        private FileInformation CreateTransferModel(CloudDetailEntityModel fileId)
        {
            FileInformation information = new FileInformation
            {
                FileName = fileId.FileName,
                FileSize = fileId.TransferTotalSize,
                FilePath = fileId.TransferSourcePath,
                ParentId = fileId.ParentID,
                IsFolder = fileId.IsFolder,
                FileId = fileId.FileId
            };
            return information;
        }

        /// <summary>
        /// Cancels one transfer. The queued task is removed from the matching static manager for
        /// any upload or download, but CloudManager.Cancel is called only once the transfer has
        /// begun: status TransferStart for uploads, TransferIng for downloads. The item is then
        /// marked incomplete with the localized cancel text and passed to TransferFinishedCommand,
        /// so it leaves its live list, its history entry is saved as failed with a restart command,
        /// and the transfer is disposed. isClearAll true suppresses the per-item analytics event.
        /// </summary>
        public void OnCommandCancelTransfer(CloudDetailEntityModel transferData,bool isClearAll = false)
        {
            transferData.IsStopTransfering = true;
            if (transferData.TransferType == TransferTypeEnum.UploaderType)
            {
                UploadCloudDataManager.CancelTaskCommand(transferData.CloudType.ToString(), transferData.TransferID);
                if (transferData.TransferEnumType == ListViewSourceTypeEnum.TransferStart)
                {
                    CloudManager.Cancel(transferData.CloudIdentifyId, transferData.TransferID, OperaType.Upload);
                    if (!isClearAll)
                    {
                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.U, EventAction.C_ITEM, LableParameters.SuccessLable);
                    }
                }
            }
            else if (transferData.TransferType == TransferTypeEnum.DowloaderType)
            {
                ExportCloudDataManager.CancelTaskCommand(transferData.CloudType.ToString(), transferData.TransferID);
                if (transferData.TransferEnumType == ListViewSourceTypeEnum.TransferIng)
                {
                    CloudManager.Cancel(transferData.CloudIdentifyId, transferData.TransferID, OperaType.Download);
                    if (!isClearAll)
                    {
                        TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.D, EventAction.C_ITEM, LableParameters.SuccessLable);
                    }
                }
            }
            transferData.IsCompelete = false;
            transferData.StatusText = LanguageResManager.GetResourceValue("Transfer_Cancel_Progress");
            TransferFinishedCommand(transferData);
        }
        
        public void OnCommandRetry(CloudDetailEntityModel transferData)
        {

        }

        /// <summary>
        /// Deletes the database row first, then removes the record from the view on the UI thread;
        /// with no application object only the row is deleted. TransferFinishedCommand also calls
        /// this to drop the oldest entry.
        /// </summary>
        public void OnCommandDelete(HistoryModel transferData)
        {
            TransferHistoryDB.getInstance().ClearItemByHistoryID(transferData.HistoryID);
            if (App.Current != null)
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    HistoryDataList.Remove(transferData);
                });
            }
        }

        /// <summary>
        /// Shows the item in Explorer with /select when the path is an existing file or folder;
        /// when the path no longer exists a localized not-found dialog opens, and an empty path
        /// does nothing. For uploads HistoryPath holds the local source path, so Find points there.
        /// </summary>
        public void OnCommandFid(HistoryModel transferData)
        {
            if (!string.IsNullOrEmpty(transferData.HistoryPath))
            {
                if (File.Exists(transferData.HistoryPath))
                {
                    Process.Start("Explorer", string.Format(@"/select,{0}", transferData.HistoryPath));
                }
                else if (Directory.Exists(transferData.HistoryPath))
                {
                    Process.Start("Explorer", string.Format(@"/select,{0}", transferData.HistoryPath));
                }
                else
                {
                    string content = LanguageResManager.GetResourceValue("CWTitle_FileNotExist");
                    string txt = LanguageResManager.GetResourceValue("CWTip_FileNotExist");
                    ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.Ok, content, txt);
                }
            }
        }

        #region event
        private void OnDownloadingCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private void OnUploadCollectionChange(object sender, NotifyCollectionChangedEventArgs e)
        {
        }    
        #endregion event

        /// <summary>
        /// Clears every history row in the database, then empties the view on the UI thread; live
        /// transfers are untouched.
        /// </summary>
        public void OnClearAllCommand()
        {
            LogMessager.WriteInfo("Clean all history info method.");
            TransferHistoryDB.getInstance().ClearAllHistoryInfo();
            if (App.Current != null)
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    HistoryDataList.Clear();
                });
            }
        }

        /// <summary>
        /// Reports whether work is in progress, checking in order: any upload with IsTransfering,
        /// any download with IsTransfering, then any sync entry on the Amazon cloud channel; the
        /// later checks are skipped once one matches. An exception while reading sync entries is
        /// logged and counts as not running.
        /// </summary>
        public bool CheckIsTransferTask()
        {
            bool isRunning = false;
            if (TransferDataList != null && TransferDataList.Count > 0)
            {
                var runingUploadProcress = from t in TransferDataList where t.IsTransfering == true select t;
                if(runingUploadProcress != null && runingUploadProcress.Count() > 0)
                {
                    isRunning = true;
                }
            }
            if (!isRunning)
            {
                if (DownLoadDataList != null && DownLoadDataList.Count > 0)
                {
                    var runingDownProcress = from t in DownLoadDataList where t.IsTransfering == true select t;
                    if (runingDownProcress != null && runingDownProcress.Count() > 0)
                    {
                        isRunning = true;
                    }
                }
            }
            if (!isRunning)
            {
                var syncManager = SyncViewModel.GetInstance();
                if (syncManager.ListSyncing != null && syncManager.ListSyncing.Count > 0)
                {
                    try
                    {
                        var syncingList = from l in syncManager.ListSyncing where l.Task.Channel == ETSChannel.Amazon_Cloud select l;
                        if (syncingList != null && syncingList.Count() > 0)
                        {
                            isRunning = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Check is transfer task exception:" + ex.Message);
                    }
                }
            }

            return isRunning;
        }

        /// <summary>
        /// Sets the trial states only for a signed-in non-VIP user with a stored try-out record. A
        /// nonzero try-out counter sets TrialEnd outright. With a zero counter, the stored try-out
        /// time is compared with the service time, and TrialEnd is set when less than a whole day
        /// separates them, since TimeSpan.Days truncates: 10 hours gives Days 0 and TrialEnd, while
        /// 30 hours gives Days 1 and leaves the state unchanged. No state is set back to any other
        /// value here.
        /// </summary>
        public void CheckTryOutStatus()
        {
            if (CloudManager.UserRealInfo != null && !CloudManager.UserRealInfo.isvipaccount)
            {
                UserTryOutModel model = UserTryOutDB.getInstence().QueryUserTryOut(CloudManager.UserRealInfo.loginName);
                if (model != null)
                {
                    if (DownloadTryOutState == 0)
                    {
                        if (model.Download_tryout_time.HasValue)
                        {
                            var deltaTime = CloudManager.GetSerivceTime().Subtract(model.Download_tryout_time.Value);
                            if (deltaTime.Days == 0)
                            {
                                DownloadTrialState = DownloadTrialState.TrialEnd;
                            }
                        }
                    }
                    else
                    {
                        DownloadTrialState = DownloadTrialState.TrialEnd;
                    }

                    if (UploadTryOutState == 0)
                    {
                        if (model.Upload_tryout_time.HasValue)
                        {
                            var deltaTime = CloudManager.GetSerivceTime().Subtract(model.Upload_tryout_time.Value);
                            if (deltaTime.Days == 0)
                            {
                                UploadTrialState = DownloadTrialState.TrialEnd;
                            }
                        }
                    }
                    else
                    {
                        UploadTrialState = DownloadTrialState.TrialEnd;
                    }
                }
            }
        }
    }
}
