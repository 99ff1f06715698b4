/*
 * Shows the user's operation history as one flat list, merging records fetched from the cloud
 * service with records cached in the local history database. A load runs off the UI thread: it
 * gets the web list, adds local entries whose path_id is not already present, turns each record
 * into a CloudDetailEntityModel and adds them to CloudCurrentDetailList on the dispatcher. Toolbar
 * buttons are routed through one click handler and one can-execute predicate, and the shared flags
 * isRefresh, isLoadingData and isDeleting keep a second refresh or delete from starting while one
 * is running. Deletions go either to the web API or to the local database, depending on where the
 * record came from. Unbinding a cloud removes that cloud's rows from the list.
 */
namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using AnyTrans_for_Cloud.Enumeration;
    using AnyTrans_for_Cloud.Model;
    using AnyTrans_for_Cloud.Model.CloudDetail;
    using AnyTrans_for_Cloud.ShareCollectManager;
    using AnyTrans_for_Cloud.Utilities;
    using AnyTrans_for_Cloud.View.CustomControl;
    using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
    using CloudManagerment;
    using CloudManagerment.Model;
    using ToolHelper.Common;
    using ToolHelper.DataBase;
    using ToolHelper.FileNameTools;
    using ToolHelper.SysLog;

    /// <summary>
    /// View model for the history page, built on the shared detail-list base class; it has no
    /// folder navigation and lists everything under one root node.
    /// </summary>
    public class HistoryViewModel : CloudUtilityViewModel.DetailBaseViewModel
    {
        /// <summary>
        /// Copy of the left menu's MyCloudList, refreshed at the start of each load so the list is
        /// taken once rather than read while it may change.
        /// </summary>
        private List<MenuCloudDataMode> _menuCloudList;

        /// <summary>
        /// Raised after every completed load in LoadCloudData, once the list and the status bar
        /// have been updated.
        /// </summary>
        public event ChanageHistoryListHandler ChanageHistoryListEvent;

        /// <summary>
        /// Sets up the empty-state control and the source and type header columns. It then creates
        /// a root node with a localized title and an empty cloud id, and uses it as both the parent
        /// node and the current folder, so the page always stays at this single level.
        /// </summary>
        public HistoryViewModel()
        {
            InitNoDataControl();
            HeaderSourceVisibility = System.Windows.Visibility.Visible;
            HeaderTypeVisibility = System.Windows.Visibility.Visible;
            var rootEntityModel = new CloudDetailEntityModel()
            {
                IsRootNode = true,
                MenuIcon = "",
                FileNameKey = "Menu_HistoryCloud_Tips",
                FileName = LanguageResManager.GetResourceValue("Menu_HistoryCloud_Tips"),
                CloudIdentifyId = ""
            };
            this.CloudParentNode = rootEntityModel;
            this.currentExpandedFolder = rootEntityModel;
            BindingToolMenuButton();
            // The subscription lets the page drop the rows of a cloud as soon as that cloud is
            // unbound, without waiting for a reload.
            RadioNotification.GetInstence().UnbindCloudEvent += RadioNotification_UnbindCloudEvent;
        }

        #region 监听

        /// <summary>
        /// Removes every row whose CloudIdentifyId equals the unbound cloud id. An empty id does
        /// nothing.
        /// </summary>
        private void RadioNotification_UnbindCloudEvent(string cloudId)
        {
            if (string.IsNullOrEmpty(cloudId))
            {
                return;
            }
            if (CloudCurrentDetailList != null && CloudCurrentDetailList.Count > 0)
            {
                var dataList = CloudCurrentDetailList.Where(c => c.CloudIdentifyId == cloudId);
                if (dataList != null && dataList.Count() > 0)
                {
                    // The matches are copied into a list first, because the query reads
                    // CloudCurrentDetailList lazily and removing from that collection while still
                    // enumerating it would throw.
                    List<CloudDetailEntityModel> cloudDetailList = dataList.ToList();
                    if (System.Windows.Application.Current == null) return;
                    // The removals are made on the UI thread because the collection is bound to
                    // the view.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        for (int i = 0; i < cloudDetailList.Count(); i++)
                        {
                            if (i > cloudDetailList.Count())
                            {
                                break;
                            }
                            CloudCurrentDetailList.Remove(cloudDetailList[i]);
                        }
                    }));
                }
            }
        }

        #endregion 监听

        #region Init Methods
        /// <summary>
        /// The empty-state view is a WPF control, so it is created on the dispatcher thread. When
        /// no Application exists, for example during shutdown, it is not created.
        /// </summary>
        public override void InitNoDataControl()
        {
            if (System.Windows.Application.Current == null) return;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                NoDataView = new NoDataControl(ListViewSourceTypeEnum.HistoryView, CloudEnum.UnKnown);
            }));
        }

        /// <summary>
        /// Fills cachesToolBtnList with the history-view buttons and gives each button two commands
        /// that share one can-execute predicate. ClickCommand works on the current selection.
        /// SingleClickCommand passes isSingleCommand = true, so delete acts on SelectedFileNode
        /// alone. It also wires the refresh command.
        /// </summary>
        public override void BindingToolMenuButton()
        {
            CreateButtonItems(CloudUtilityViewModel.ViewEnum.HistoryView);
            if (cachesToolBtnList != null && cachesToolBtnList.Count > 0)
            {
                foreach (var item in cachesToolBtnList)
                {
                    // Each loop pass has its own item variable, so every lambda keeps the button
                    // it was created for.
                    item.ClickCommand = new RelayCommand((p) =>
                    {
                        OnClickCommand(item);
                    }, OnToolButtonCanExecute(item));

                    item.SingleClickCommand = new RelayCommand((p) =>
                    {
                        OnClickCommand(item, true);
                    }, OnToolButtonCanExecute(item));

                }
            }
            CreateToolBtnVarDifFile(CloudUtilityViewModel.ToolBtnShowEnum.Default, false);
            RefreshCommand = new RelayCommand((r) =>
            {
                Refresh();
            });
        }

        /// <summary>
        /// Runs the action for a toolbar button. Buttons other than Refresh and Delete first check
        /// whether the cloud is lost; if it is, the click is logged and ignored, so those two still
        /// work when the cloud is lost.
        /// </summary>
        private void OnClickCommand(ToolButtonModel toolButton,bool isSingleCommand=false)
        {
            if (toolButton.ButtonType != ToolButtonEnum.Refresh && toolButton.ButtonType != ToolButtonEnum.Delete)
            {
                if (CloudDataHelp.CheckCloudIsLost())
                {
                    LogMessager.WriteInfo("Cloud Lost, History Click Stop.");
                    return;
                }
            }
            switch (toolButton.ButtonType)
            {
                case ToolButtonEnum.Delete:
                    DeleteHistoryData(isSingleCommand);
                    break;

                case ToolButtonEnum.Download:
                    DownLoadToPC(isSingleCommand);
                    break;

                case ToolButtonEnum.ShowInfo:
                    ShowDetailInfo(this, false);
                    break;

                case ToolButtonEnum.Refresh:
                    RefreshData();
                    break;

                // Share needs a selected node. When CheckItemInCloudIsLost returns true the node
                // is shared. Otherwise an info dialog opens, with a different text for a folder
                // and for a file.
                case ToolButtonEnum.Share:
                    if (SelectedFileNode != null)
                    {
                        if (CloudDataHelp.CheckItemInCloudIsLost(SelectedFileNode))
                        {
                            MoreFunctionManager.ShareCloudData(SelectedFileNode, false);
                        }
                        else
                        {
                            string title = LanguageResManager.GetResourceValue("CWTitle_HistoryOperation");
                            string contentTip;
                            if (SelectedFileNode.IsFolder)
                            {
                                contentTip = LanguageResManager.GetResourceValue("CWTip_HistoryFolderOperation");
                            }
                            else
                            {
                                contentTip = LanguageResManager.GetResourceValue("CWTip_HistoryFileOperation");
                            }
                            ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.IKnown, title, contentTip);
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("Select is null.");
                    }
                    break;
                // Sync uses the rows marked IsSourceChecked, or the IsSelected rows when none are
                // marked.
                case ToolButtonEnum.Sync:
                    {
                        if (CloudCurrentDetailList != null && CloudCurrentDetailList.Count > 0)
                        {
                            List<CloudDetailEntityModel> selectItems = CloudCurrentDetailList.ToList().FindAll(p => p.IsSourceChecked == true);
                            if (selectItems == null || selectItems.Count == 0)
                            {
                                selectItems = CloudCurrentDetailList.ToList().FindAll(p => p.IsSelected == true);
                            }
                            if (selectItems != null && selectItems.Count > 0)
                            {
                                // The chosen rows are marked IsSourceChecked only for the
                                // TBSyncData call, which reads that flag. Afterwards all of them
                                // are cleared, including rows that were already marked before the
                                // click.
                                selectItems.ForEach(p =>
                                {
                                    p.IsSourceChecked = true;
                                });
                                TBSyncData(false);
                                selectItems.ForEach(p =>
                                {
                                    p.IsSourceChecked = false;
                                });
                            }
                        }
                    }
                    break;
                case ToolButtonEnum.Collect:
                    AddFavoriteData(isSingleCommand);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The predicate is evaluated each time the command is queried, so it reflects the current
        /// state. While a refresh or a load is running every button is disabled. Otherwise every
        /// listed type is enabled, and Sync additionally needs at least one IsSelected row.
        /// </summary>
        private Predicate<object> OnToolButtonCanExecute(ToolButtonModel toolButton)
        {
            return new Predicate<object>((b) =>
            {
                bool isExecute = true;
                if (isRefresh || isLoadingData)
                {
                    isExecute = false;
                    return isExecute;
                }
                switch (toolButton.ButtonType)
                {
                    case ToolButtonEnum.UnKnown:
                    case ToolButtonEnum.Copy:
                    case ToolButtonEnum.Past:
                    case ToolButtonEnum.Cut:
                    case ToolButtonEnum.Delete:
                    case ToolButtonEnum.Download:
                    case ToolButtonEnum.Upload:
                    case ToolButtonEnum.UploadFile:
                    case ToolButtonEnum.UploadFolder:
                    case ToolButtonEnum.ShowInfo:
                    case ToolButtonEnum.Move:
                    case ToolButtonEnum.Refresh:
                    case ToolButtonEnum.Rename:
                    case ToolButtonEnum.CreateFolder:
                    case ToolButtonEnum.Share:
                    case ToolButtonEnum.Sort:
                    case ToolButtonEnum.Collect:
                    case ToolButtonEnum.UnCollect:
                    case ToolButtonEnum.UnCollectFavoriteShare:
                    case ToolButtonEnum.More:
                        break;
                    // Sync starts as disabled and is enabled only when some row in the current
                    // list is selected.
                    case ToolButtonEnum.Sync:
                        isExecute = false;
                        if (CloudCurrentDetailList != null && CloudCurrentDetailList.Count > 0)
                        {
                            var selectItem = CloudCurrentDetailList.FirstOrDefault(p => p.IsSelected == true);
                            if (selectItem != null)
                            {
                                isExecute = true;
                            }
                        }
                        break;
                    default:
                        break;
                }
                return isExecute;
            });
        }
        #endregion

        #region Responce Method
        /// <summary>
        /// Reloads on a background thread. isRefresh stays true for the whole load, which disables
        /// the toolbar through OnToolButtonCanExecute.
        /// </summary>
        public override void RefreshData()
        {
            Thread refreshThread = new Thread(() =>
            {
                isRefresh = true;
                LoadCloudData(null);
                isRefresh = false;

            });
            refreshThread.Name = "RefreshThread";
            refreshThread.Start();
        }

        /// <summary>
        /// Asks for confirmation, then deletes either the selected node (single-click command) or
        /// all selected items on a background thread. It updates a progress tip and removes each
        /// deleted row from the UI.
        /// </summary>
        public void DeleteHistoryData(bool isSingleCommand = false)
        {
            // isDeleting lets only one delete run at a time. It is reset when the dialog is
            // cancelled, when nothing is selected and when the loop ends.
            if (isDeleting)
            {
                return;
            }
            isDeleting = true;
            string title = LanguageResManager.GetResourceValue("CWTitle_HistoryDeleteFile");
            string content = LanguageResManager.GetResourceValue("CWTip_History_DeleteFile");

            ChildWindowModel childWindowModel = new ChildWindowModel();
            childWindowModel.WindowClosedEvent += new System.Action<bool>((result) =>
            {
                if (result)
                {
                    // The closed-event parameter result is reused inside the thread to hold the
                    // outcome of each item's deletion.
                    Thread saveDataThread = new Thread(new ThreadStart(() =>
                    {
                        List<CloudDetailEntityModel> deleteItems = null;
                        if (isSingleCommand)
                        {
                            if (SelectedFileNode != null)
                            {
                                if (deleteItems == null)
                                {
                                    deleteItems = new List<CloudDetailEntityModel>();
                                }
                                deleteItems.Add(SelectedFileNode);
                            }
                        }
                        else
                        {
                            deleteItems = GetSelectItems();
                        }

                        // With nothing to delete the flag is cleared and no tip is shown.
                        if (deleteItems == null || deleteItems.Count() == 0)
                        {
                            isDeleting = false;
                            return;
                        }
                        int deleteItemsCount = deleteItems.Count();
                        int operationCount = 0;
                        // The tip counts successful deletions against the total. With 3 items of
                        // which 2 succeed, the final text reports 2 of 3 and the tip is marked
                        // successful; with 0 successes it is marked failed.
                        var topToisModel = MainTipsManager.CreateTopTipsModel(CloudUtilityViewModel.FlyOutEnum.Delete, deleteItemsCount, "");
                        topToisModel.TopTipsBorderVisual(true, false);
                        foreach (CloudDetailEntityModel deleteFile in deleteItems)
                        {
                            result = DeleteHistory(deleteFile);
                            if (result)
                            {
                                operationCount++;
                                topToisModel.AlertText = string.Format(LanguageResManager.GetResourceValue("MainTopTips_DeleteFileProgress"), operationCount, deleteItemsCount);
                                // Only rows whose deletion succeeded are removed from the list,
                                // matched by FileId, which holds the record's path_id.
                                RemoveUIFileList(deleteFile.FileId);
                            }
                        }
                        if (operationCount > 0)
                        {
                            topToisModel.AlertText = string.Format(LanguageResManager.GetResourceValue("MainTopTips_DeleteFileCompleted"), operationCount, deleteItemsCount);
                            topToisModel.UpdateTopTipsModel(true);
                        }
                        else
                        {
                            topToisModel.UpdateTopTipsModel(false);
                        }
                        isDeleting = false;
                        topToisModel.TopTipsBorderVisual(false, false);
                    }));
                    saveDataThread.Start();
                    saveDataThread.Name = "DeleteThread";
                }
                else
                {
                    isDeleting = false;
                    return;
                }
            });
            ToolsHelperView.OpenConfirmWindow(childWindowModel, ButtonTypeEnum.YesNO, title, content);
        }

        /// <summary>
        /// Deletes one history record and returns true on success. Items that do not belong to the
        /// history view, or whose SourceData is not an OperationHistory, return false.
        /// </summary>
        public bool DeleteHistory(CloudDetailEntityModel cloudDetail)
        {
            bool result = false;
            if (cloudDetail.BelongViewType == CloudUtilityViewModel.ViewEnum.HistoryView)
            {
                if (cloudDetail.SourceData is OperationHistory)
                {
                    OperationHistory model = cloudDetail.SourceData as OperationHistory;
                    // Records that came from the web are deleted through the user-history API by
                    // id. Local records are deleted from UserHistoryDB by id.
                    if (model.from_web)
                    {
                        result = CloudManager.DeleteUserHistory(model.id);
                    }
                    else
                    {
                        try
                        {
                            // A local id must convert to an int. If the conversion or the database
                            // call throws, the exception is logged and false is returned.
                            int operationId = Convert.ToInt32(model.id);
                            UserHistoryDB.getInstence().DeleteHistoryItem(operationId);
                            result = true;
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo("Delete history exception from history view:" + ex.Message);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes every listed row whose FileId appears in removeItems, on a background thread. A
        /// null or empty list, or an empty view, does nothing.
        /// </summary>
        public void FindHistoryToDelete(List<string> removeItems)
        {
            if (removeItems == null || removeItems.Count == 0)
            {
                return;
            }
            if (CloudCurrentDetailList != null && CloudCurrentDetailList.Count > 0)
            {
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    for (int i = 0; i < CloudCurrentDetailList.Count; i++)
                    {
                        if (removeItems.Contains(CloudCurrentDetailList[i].FileId))
                        {
                            bool result = DeleteHistory(CloudCurrentDetailList[i]);
                            if (result)
                            {
                                try
                                {
                                    if (System.Windows.Application.Current == null) continue;
                                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // Invoke blocks until the dispatcher has removed the row,
                                        // so i still points at it.
                                        CloudCurrentDetailList.Remove(CloudCurrentDetailList[i]);
                                    }));
                                    // After a removal the next row moves into index i, so i is
                                    // decremented to recheck that slot. For [A, B, C] with A
                                    // removed, i goes 0 → -1 → 0, and B is checked next.
                                    i--;
                                }
                                catch (Exception ex)
                                {
                                    LogMessager.WriteInfo("Remove history from UI exception:" + ex.Message);
                                }
                            }
                        }
                    }
                }));
                thread.Name = "RemoveHistoryThread";
                thread.Start();
            }
        }
        #endregion

        #region 加载数据
        /// <summary>
        /// Builds the full history: web records first, mapped by GetOperationHistoryItem, then
        /// local database records whose path_id is not already present. If the web call returns
        /// null, only local records are returned.
        /// </summary>
        public List<OperationHistory> RequestWebHistoyData()
        {
            List<OperationHistory> viewSourcehistoryList = new List<OperationHistory>();
            var result = CloudManager.GetUserHistoryList();
            if (result != null && result.data != null)
            {
                foreach (var history in result.data)
                {
                    viewSourcehistoryList.Add(GetOperationHistoryItem(history));
                }
            }
            ReadLocalCachesHistory(viewSourcehistoryList);
            if (result == null && viewSourcehistoryList == null)
            {
                SetFailedNoData(false);
            }
            return viewSourcehistoryList;
        }

        /// <summary>
        /// Maps a web DataItem to an OperationHistory marked from_web, so that DeleteHistory later
        /// removes it through the web API.
        /// </summary>
        private OperationHistory GetOperationHistoryItem(DataItem item)
        {
            OperationHistory history = new OperationHistory();
            history.id = item.id;
            history.cloud_id = item.drive_id;
            history.path_id = item.path_id;
            history.name = item.name;
            // The service sends is_folder as a number: 1 means folder and any other value means
            // file.
            history.is_folder = item.is_folder == 1 ? true : false;
            history.path = item.path;
            if (item.drive != null)
            {
                history.server_name = item.drive.service;
                history.cloud_type = item.drive.service;
                // For SugarSync, path_id is replaced by the path, so rows from that service are
                // identified and de-duplicated by path.
                if (item.drive.service == CloudEnum.SugarSync.ToString())
                {
                    history.path_id = history.path;
                }
            }
            history.size = item.size;
            history.size_byte = item.size_byte;
            history.album_id = item.album_id;
            // created_at and updated_at are parsed text. A value that cannot be parsed gives
            // DateTime.MinValue, because DateTime.TryParse overwrites the out value with its
            // default on failure.
            history.create_time = ConvertStringToDateTime(item.created_at);
            history.updated_time = ConvertStringToDateTime(item.updated_at);
            history.from_web = true;
            return history;
        }

        private DateTime ConvertStringToDateTime(string time)
        {
            DateTime resultTime = DateTime.Now;
            DateTime.TryParse(time, out resultTime);
            return resultTime;
        }

        /// <summary>
        /// Appends local records to historyList, skipping any whose path_id is already present. The
        /// search also covers local records added earlier in the loop, so repeated local path_ids
        /// are added only once. Example: web has P1, local has P1, P2, P2 → result is P1 (web), P2.
        /// </summary>
        private void ReadLocalCachesHistory(List<OperationHistory> historyList)
        {
            List<OperationHistory> localHistories = UserHistoryDB.getInstence().QueryUserHistoryList();
            if (localHistories != null && localHistories.Count > 0)
            {
                foreach (var localItem in localHistories)
                {
                    if (historyList != null && historyList.Count > 0)
                    {
                        var sameItem = historyList.Find(h => h.path_id == localItem.path_id);
                        if (sameItem == null)
                        {
                            historyList.Add(localItem);
                        }
                    }
                    else
                    {
                        historyList.Add(localItem);
                    }
                }
            }
        }

        /// <summary>
        /// Full reload of the history list. The parameters are not read. The state of the history
        /// radio button decides whether the loading overlay is shown. The list is cleared and
        /// refilled, thumbnails are requested for the first rows, the status bar is updated and
        /// ChanageHistoryListEvent is raised.
        /// </summary>
        public override void LoadCloudData(CloudDetailEntityModel currentEntityModel, bool isAnimation = true)
        {
            if (System.Windows.Application.Current == null) return;
            bool checkHistory = false;
            var programCaches = ProgramCaches.getInstence();
            // The radio button is a UI element, so its IsChecked value is read on the dispatcher.
            // checkHistory is false when the menu is not available.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var leftMenuVM = programCaches.MenuControlVM;
                if (leftMenuVM != null && leftMenuVM.MenuControl != null)
                {
                    checkHistory = leftMenuVM.MenuControl.historyRadioBtn.IsChecked.Value;
                }
            }));
            // A load that is already running is not restarted; only the overlay is shown again
            // when the history tab is active.
            if (isLoadingData)
            {
                if (checkHistory)
                {
                    programCaches.ControlLoadingView(true);
                }
                return;
            }
            isLoadingData = true;
            // The list is cleared before the fetch starts, so the view is empty while the data
            // loads.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (CloudCurrentDetailList != null)
                {
                    CloudCurrentDetailList.Clear();
                }
                if (checkHistory)
                {
                    programCaches.ControlLoadingView(true);
                }
            }));

            if (programCaches.MenuControlVM != null)
            {
                var leftMenuVM = programCaches.MenuControlVM;
                if (leftMenuVM.MyCloudList != null)
                {
                    _menuCloudList = leftMenuVM.MyCloudList.ToList();
                }
            }
            List<OperationHistory> historyList = RequestWebHistoyData();
            if (historyList != null && historyList.Count > 0)
            {
                if (System.Windows.Application.Current == null) return;
                // All rows are added in a single dispatcher call rather than one call per record.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (var item in historyList)
                    {
                        CloudCurrentDetailList.Add(GetCloudDetailEntityModel(item));
                    }
                }));
                historyList.Clear();
                historyList = null;
                if (CloudCurrentDetailList != null && CloudCurrentDetailList.Count > 0)
                {
                    List<CloudDetailEntityModel> currentList = new List<CloudDetailEntityModel>();
                    // Thumbnails are requested only for the first 30 rows, or fewer when the list
                    // is shorter. With 12 rows all 12 are sent.
                    for (int i = 0; i < 30; i++)
                    {
                        if (i >= CloudCurrentDetailList.Count)
                        {
                            break;
                        }
                        currentList.Add(CloudCurrentDetailList[i]);
                    }
                    GetCurrentPanelThumbnail(currentList);
                }
            }
            StatisticsStatusBarData();
            isLoadingData = false;
            if (ChanageHistoryListEvent != null)
            {
                ChanageHistoryListEvent();
            }
            if (checkHistory)
            {
                if (System.Windows.Application.Current == null) return;
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    programCaches.ControlLoadingView(false);
                }));
            }
        }

        /// <summary>
        /// Converts an OperationHistory to a list row. FileId takes path_id, and the record itself
        /// is kept in SourceData so that DeleteHistory can reach its id and from_web flag.
        /// </summary>
        private CloudDetailEntityModel GetCloudDetailEntityModel(OperationHistory item)
        {
            CloudDetailEntityModel historyModel = new CloudDetailEntityModel();
            historyModel.IsFolder = item.is_folder;
            historyModel.FileName = item.name;
            historyModel.FileExtension = FileNameTool.GetFileExtension(item.name);
            if (historyModel.IsFolder)
            {
                historyModel.FileType = FileTypeEnum.Folder;
            }
            else
            {
                // Files with no extension, including an empty name, get the Menu_History type
                // instead of a type looked up from the extension.
                string extender = !string.IsNullOrEmpty(item.name) ? FileNameTool.GetFileExtension(item.name) : "";
                if (!string.IsNullOrEmpty(extender))
                {
                    historyModel.FileType = ToolsHelperView.GetFileType(extender);
                }
                else
                {
                    historyModel.FileType = FileTypeEnum.Menu_History;
                }
            }
            historyModel.FileId = item.path_id;
            historyModel.CloudIdentifyId = item.cloud_id;
            historyModel.CreateTime = item.create_time;
            historyModel.LastTime = item.updated_time;
            historyModel.FileSize = item.size_byte;
            historyModel.BelongViewType = CloudUtilityViewModel.ViewEnum.HistoryView;
            historyModel.SourceData = item;
            historyModel.GetFileIConCommon();
            GetCloudTypeAndDisplayName(historyModel, item.cloud_type);
            var programCaches = ProgramCaches.getInstence();
            if (programCaches.FavoriteVM != null)
            {
                // The favourite state is set from the favourites page, when that page exists, so
                // the row shows whether it is collected.
                historyModel.IsCollected = programCaches.FavoriteVM.CheckElementIsFavorite(historyModel);
            }
            return historyModel;
        }

        /// <summary>
        /// Adds one newly reported web item to the top of the list so it shows as the newest entry.
        /// A null item or a null list does nothing.
        /// </summary>
        public void AddDataItemToHistoryList(DataItem item)
        {
            if (item == null || CloudCurrentDetailList == null)
            {
                return;
            }
            OperationHistory operationHistory = GetOperationHistoryItem(item);
            if (operationHistory == null)
            {
                return;
            }
            if (System.Windows.Application.Current == null) return;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var model = GetCloudDetailEntityModel(operationHistory);
                if (model != null)
                {
                    // The row is built and inserted on the dispatcher because both the row and the
                    // collection are bound to the UI.
                    CloudCurrentDetailList.Insert(0, model);
                }
                operationHistory = null;
            }));
        }

        #endregion
        /// <summary>
        /// Adds the selected items to favourites. With no selection it shows a "nothing selected"
        /// dialog and adds nothing.
        /// </summary>
        public void AddFavoriteData()
        {
            List<CloudDetailEntityModel> count = GetSelectItems();
            if (count == null || count.Count() == 0)
            {
                string cwTitle = LanguageResManager.GetResourceValue("CWTip_FileTransferNotSelect");
                ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.Ok, cwTitle, "");
                return;
            }
            FavoriteManager.AddFavorite(count);
        }

        #region 类变量

        /// <summary>
        /// Guard shared by DeleteHistoryData and its background thread; true from the moment a
        /// delete starts until it ends or is cancelled.
        /// </summary>
        private bool isDeleting = false;

        /// <summary>
        /// Parameterless signature of ChanageHistoryListEvent; listeners must read the list
        /// themselves.
        /// </summary>
        public delegate void ChanageHistoryListHandler();

        #endregion

    }
}
