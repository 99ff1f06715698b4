/*
 * Shows the favorite list under a root node and lets the user sync, share, download, view info or
 * remove favorites. Loading runs on a worker thread that requests pages through
 * CloudManager.GetFavoriteFilelist and blocks on autoResetEvent. CloudManager_FavoriteCallback
 * adds each page to the root's children on the UI thread, asks for the next page while more
 * remain, and sets the event when done or failed. The loader and the callback share
 * _searchCloudDrive, so later pages reuse the same search object. A deferred grouping by cloud id
 * backs CheckElementIsFavorite, and removals go through CloudManager.DeleteFavorite on background
 * threads guarded by isDeleting.
 */
#region namespace
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using CloudManagerment;
using CloudObject;
using CloudObject.EventHandler;
using CloudObject.Model;
using CloudObject.Utilities;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Model.CloudInformation;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.CustomControl;
using AnyTrans_for_Cloud.Manager;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using ToolHelper.Common;
using ToolHelper.Common.HostDevice;
using ToolHelper.SysLog;
using ToolHelper.MessageBox;
#endregion

namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel
{
    /// <summary>
    /// Favorite view model
    /// </summary>
    public class FavoriteViewModel : CloudUtilityViewModel.DetailBaseViewModel
    {
        /// <summary>
        /// Reset event
        /// </summary>
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Favorite conversion
        /// </summary>
        private IEnumerable<IGrouping<string, CloudDetailEntityModel>> favoriteGroupBy;

        /// <summary>
        /// Search parameters of the favorite list
        /// </summary>
        private SearchCloudDrive _searchCloudDrive;

        #region event

        /// <summary>
        /// Change history list event
        /// </summary>
        public event ChanageHistoryListHandler ChanageHistoryListEvent;

        /// <summary>
        /// Chanage history list handler
        /// </summary>
        public delegate void ChanageHistoryListHandler();

        #endregion

        /// <summary>
        /// The constructor
        /// </summary>
        public FavoriteViewModel()
        {
            HeaderSourceVisibility = Visibility.Visible;
            HeaderTypeVisibility = Visibility.Visible;
            InitNoDataControl();
            // The root node has an empty cloud id and a localized title, and it owns the
            // ChildFileList that LoadCloudData assigns to CloudCurrentDetailList and that the
            // favorite callback and AddToFavoriteList fill.
            this.CloudParentNode = new CloudDetailEntityModel()
            {
                IsRootNode = true,
                MenuIcon = "",
                FileNameKey = "Menu_FavoriteCloud_Tips",
                FileName = LanguageResManager.GetResourceValue("Menu_FavoriteCloud_Tips"),
                CloudIdentifyId = ""
            };
            this.currentExpandedFolder = this.CloudParentNode;
            // Pages of favorites arrive only through this callback, and the loader thread waits on
            // autoResetEvent until the callback sets it, so the subscription must exist before any
            // load starts.
            CloudManager.FavoriteCallback += CloudManager_FavoriteCallback;
            //工具栏菜单
            this.BindingToolMenuButton();

            RadioNotification.GetInstence().UnbindCloudEvent += UnbindCloudAndRefreshFavorite;
        }

        /// <summary>
        /// unbind cloud and refresh favorite
        /// </summary>
        /// <param name="cloudId">cloudid</param>
        private void UnbindCloudAndRefreshFavorite(string cloudId)
        {
            // An unbind with an empty id is ignored, and any other id leads to a Refresh of this
            // list.
            if (!string.IsNullOrEmpty(cloudId))
            {
                // unbind cloud and refresh
                Refresh();
            }            
        }

        /// <summary>
        /// Init no data control
        /// </summary>
        public override void InitNoDataControl()
        {
            // Without a running WPF Application there is no dispatcher, so the empty-state control
            // is not created.
            if (Application.Current == null)
            {
                return;
            }
            // NoDataControl is a UI element and is built on the dispatcher thread, and Invoke
            // blocks until it exists.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.NoDataView = new NoDataControl(ListViewSourceTypeEnum.Favorite);
            });
        }

        /// <summary>
        /// Binding tools menu button
        /// </summary>
        public override void BindingToolMenuButton()
        {
            //工具栏菜单按钮
            this.CreateButtonItems(CloudUtilityViewModel.ViewEnum.FavoriteView);
            //按钮们是否可用的绑定事件
            if (this.cachesToolBtnList != null && this.cachesToolBtnList.Count > 0)
            {
                // Each cached button gets two commands, and the single-click one passes true,
                // which makes UnCollect delete only SelectedFileNode. In C# 5 and later, foreach
                // gives each iteration its own item, so every lambda captures its own button.
                foreach (var item in this.cachesToolBtnList)
                {
                    item.ClickCommand = new RelayCommand((p) => { this.OnClickCommand(item); }, this.OnToolButtonCanExecute(item));
                    item.SingleClickCommand = new RelayCommand((p) => { this.OnClickCommand(item, true); }, this.OnToolButtonCanExecute(item));
                }
            }
            //工具栏菜单显示和隐藏操作
            this.CreateToolBtnVarDifFile(CloudUtilityViewModel.ToolBtnShowEnum.Default);

            // refresh
            this.RefreshCommand = new RelayCommand((r) => { this.Refresh(); });
            // delete
            this.DeleteCommand = new RelayCommand((d) => { this.Delete(); });
        }

        /// <summary>
        /// Func of on tool button can execute
        /// </summary>
        /// <returns>predicate</returns>
        private Predicate<object> OnToolButtonCanExecute(ToolButtonModel toolButton, bool isSingleCommand = false)
        {
            // WPF evaluates the returned predicate each time it requeries the command, so it reads
            // the current flags and selection rather than values from when the button was bound.
            return o =>
            {
                bool isCanExecut = true;
                // While a refresh or a page load is running, every tool button is disabled.
                if (this.isRefresh || this.isLoadingData)
                {
                    isCanExecut = false;
                }
                else
                {
                    // Only Sync has its own rule, and every other button type stays enabled.
                    switch (toolButton.ButtonType)
                    {
                        case ToolButtonEnum.UnKnown:
                            break;
                        case ToolButtonEnum.Copy:
                            break;
                        case ToolButtonEnum.Past:
                            break;
                        case ToolButtonEnum.Cut:
                            break;
                        case ToolButtonEnum.Delete:
                            break;
                        case ToolButtonEnum.Download:
                            break;
                        case ToolButtonEnum.Upload:
                            break;
                        case ToolButtonEnum.UploadFile:
                            break;
                        case ToolButtonEnum.UploadFolder:
                            break;
                        case ToolButtonEnum.ShowInfo:
                            break;
                        case ToolButtonEnum.Move:
                            break;
                        case ToolButtonEnum.Refresh:
                            break;
                        case ToolButtonEnum.Rename:
                            break;
                        case ToolButtonEnum.CreateFolder:
                            break;
                        case ToolButtonEnum.Share:
                            break;
                        case ToolButtonEnum.Sort:
                            break;
                        case ToolButtonEnum.Sync:
                            isCanExecut = false;
                            // sync is enabled only when an item is selected
                            if (this.CloudCurrentDetailList != null && this.CloudCurrentDetailList.Count > 0)
                            {
                                // FirstOrDefault stops at the first selected item, so one
                                // selection among many rows is enough to enable Sync.
                                CloudDetailEntityModel results = this.CloudCurrentDetailList.Where(p => p.IsSelected).FirstOrDefault();
                                if (results != null)
                                {
                                    isCanExecut = true;
                                }
                            }
                            break;
                        case ToolButtonEnum.Collect:
                            break;
                        case ToolButtonEnum.UnCollect:
                            break;
                        case ToolButtonEnum.UnCollectFavoriteShare:
                            break;
                        case ToolButtonEnum.More:
                            break;
                        default:
                            break;
                    }
                }
                return isCanExecut;
            };
        }

        /// <summary>
        /// On click command
        /// </summary>
        /// <param name="toolButton">tool button</param>
        private void OnClickCommand(ToolButtonModel toolButton, bool isSingleCommand = false)
        {
            // when cloud lost, only can refresh or delete data;
            if (toolButton.ButtonType != ToolButtonEnum.Refresh && toolButton.ButtonType != ToolButtonEnum.Delete)
            {
                if (CloudDataHelp.CheckCloudIsLost())
                {
                    // The stop is only logged, and no message is shown to the user.
                    LogMessager.WriteInfo("Cloud Lost, Favorite Click Stop.");
                    return;
                }
            }
            switch (toolButton.ButtonType)
            {
                case ToolButtonEnum.Download:
                    this.DownLoadToPC(isSingleCommand);
                    break;
                case ToolButtonEnum.ShowInfo:
                    this.ShowDetailInfo(this, false);
                    break;
                // UnCollect goes to Delete with isSingleCommand, so the single-click command
                // removes only SelectedFileNode, while the normal command removes every selected
                // item.
                case ToolButtonEnum.UnCollect:
                    this.Delete(isSingleCommand);
                    break;
                case ToolButtonEnum.Refresh:
                    this.Refresh();
                    break;
                case ToolButtonEnum.Sync:
                    // before syncing, reset sync data
                    if (this.CloudCurrentDetailList != null && this.CloudCurrentDetailList.Count > 0)
                    {
                        // Items ticked through IsSourceChecked take priority. Comparing against a
                        // nullable true matches only items whose value is exactly true, not null
                        // or false.
                        List<CloudDetailEntityModel> syncData = this.CloudCurrentDetailList.ToList().FindAll(p => p.IsSourceChecked == true as bool?);
                        if (syncData == null || syncData.Count == 0)
                        {
                            // When nothing is ticked, highlighted items are used instead. For
                            // example, one selected row with none ticked gives a one-item sync
                            // set.
                            syncData = this.CloudCurrentDetailList.ToList().FindAll(p => p.IsSelected);
                        }
                        if (syncData != null && syncData.Count > 0)
                        {
                            // The chosen items are marked IsSourceChecked for the duration of
                            // TBSyncData(false) and cleared afterwards, so every item in the set
                            // ends unchecked, including items that were ticked before.
                            syncData.ForEach(p => p.IsSourceChecked = true);
                            this.TBSyncData(false);
                            syncData.ForEach(p => p.IsSourceChecked = false);
                        }
                    }
                    break;
                case ToolButtonEnum.Share:                                        
                    // Share needs a node, so nothing happens when none is selected.
                    if (this.SelectedFileNode != null)
                    {
                        // When CheckItemInCloudIsLost returns true, the node is shared through
                        // MoreFunctionManager. Otherwise an informational window shows the folder
                        // or file variant of the history operation tip.
                        if (CloudDataHelp.CheckItemInCloudIsLost(this.SelectedFileNode))
                        {
                            MoreFunctionManager.ShareCloudData(this.SelectedFileNode);
                        }
                        else
                        {
                            var title = LanguageResManager.GetResourceValue("CWTitle_HistoryOperation");
                            var tip = this.SelectedFileNode.IsFolder ? LanguageResManager.GetResourceValue("CWTip_HistoryFolderOperation") : LanguageResManager.GetResourceValue("CWTip_HistoryFileOperation");
                            ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.IKnown, title, tip);
                        }
                    }
                    break;
                // Sort and Collect have no action in this view.
                case ToolButtonEnum.Sort:                    
                    break;
                case ToolButtonEnum.Collect:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Override refresh data
        /// </summary>
        public override void RefreshData()
        {
            // The work runs on a named background thread so the caller is not blocked while the
            // flags are reset and the load starts.
            new Thread(() =>
            {
                // Clearing IsDataLoaded makes LoadCloudData clear the children and request the
                // list again instead of keeping the loaded data.
                this.CloudParentNode.IsDataLoaded = false;
                this.CloudParentNode.IsLoadingData = false;
                this.isRefresh = true;
                // LoadCloudData returns once its search thread has started. So
                // ChanageHistoryListEvent fires and isRefresh turns false here, possibly before
                // the favorite pages arrive. The search thread sets isRefresh to false again when
                // it finishes.
                this.LoadCloudData(null, true);
                if (this.ChanageHistoryListEvent != null)
                {
                    this.ChanageHistoryListEvent();
                }
                this.isRefresh = false;
            })
            { Name = "RefreshThread" }.Start();
        }

        /// <summary>
        /// Loading the cloud data
        /// </summary>
        /// <param name="currentEntityModel">current entityModel</param>
        /// <param name="isAnimation">The isAnimation</param>
        public override void LoadCloudData(CloudDetailEntityModel currentEntityModel, bool isAnimation = true)
        {
            ProgramCaches programCach = ProgramCaches.getInstence();
            bool checkFavorite = false;
            if (Application.Current == null)
            {
                return;
            }
            // The favorite radio button is a UI control, so it is read on the dispatcher thread.
            // Invoke is synchronous, so checkFavorite is set before it is used below.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LeftMenuControlViewModel vm = programCach.MenuControlVM;
                if (vm != null)
                {
                    if (vm.MenuControl != null)
                    {
                        checkFavorite = vm.MenuControl.favoriteRadioBtn.IsChecked.Value;
                    }
                }
            });
            if (isAnimation)
            {
                // isLoadingData disables all tool buttons until the search thread clears it.
                this.isLoadingData = true;
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The loading overlay appears only for a load that has no data yet while the
                    // favorite menu entry is checked. A reload with another menu entry checked
                    // shows no overlay.
                    if (!this.CloudParentNode.IsDataLoaded && checkFavorite)
                    {
                        ProgramCaches.getInstence().ControlLoadingView(true);
                    }
                    // Old children are cleared only when data is not loaded, so a load with data
                    // already present keeps the list and only rebinds it.
                    if (!this.CloudParentNode.IsDataLoaded)
                    {
                        if (this.CloudParentNode.ChildFileList != null)
                        {
                            this.CloudParentNode.ChildFileList.Clear();
                        }
                    }
                    this.CloudCurrentDetailList = this.CloudParentNode.ChildFileList;
                });
            }
            else
            {
                // Without animation, isFromTreeView is marked on the root, and the list is bound
                // to the root's children without clearing them or showing the overlay.
                this.CloudParentNode.isFromTreeView = true;
                if (this.CloudParentNode.IsRootNode)
                {
                    this.CloudCurrentDetailList = this.CloudParentNode.ChildFileList;
                }
            }
            if (!this.CloudParentNode.IsDataLoaded)
            {
                var searchThread = new Thread(() =>
                {
                    // A new SearchCloudDrive is stored in the shared field, so the callback can
                    // pass the same object, including Limit 100 and the root as search folder,
                    // when it asks for each next page.
                    this._searchCloudDrive = new SearchCloudDrive();
                    this._searchCloudDrive.Limit = 100;
                    this._searchCloudDrive.SearchFolder = this.CloudParentNode;
                    CloudManager.GetFavoriteFilelist(this._searchCloudDrive);
                    // The thread blocks here until CloudManager_FavoriteCallback sets the event
                    // after the last page, a failure, a null result or a search-text result. The
                    // auto-reset event then returns to unsignaled for the next load.
                    this.autoResetEvent.WaitOne();

                    // Status bar figures, the flags and the overlay are updated only after the
                    // event is set, so they come after the final page has been added.
                    this.StatisticsStatusBarData();
                    this.isLoadingData = false;
                    this.CloudParentNode.IsDataLoaded = true;
                    if (isAnimation)
                    {
                        ProgramCaches.getInstence().ControlLoadingView(false);
                    }
                    this.CloudParentNode.IsLoadingData = false;
                    this.isRefresh = false;
                });
                searchThread.Start();
            }
            else
            {
                // Data that is already loaded skips the server request, and only IsLoadingData is
                // cleared.
                this.CloudParentNode.IsLoadingData = false;
            }
        }

        /// <summary>
        /// Clouds the manager favoritecallback
        /// </summary>
        /// <param name="model">The model</param>
        private void CloudManager_FavoriteCallback(SearchEventHandler model)
        {
            // Null results and results from a text search are not added to the list, but the event
            // is still set so a waiting loader thread is released.
            if (model == null || model.FromSearchText)
            {
                this.autoResetEvent.Set();
                return;
            }
            CloudDetailEntityModel entityModel = this.CloudParentNode;
            if (model.FileList != null && model.FileList.Count > 0)
            {
                var files = model.FileList;
                if (files != null && files.Count > 0)
                {
                    Int32 index = 0;
                    foreach (var item in files)
                    {
                        if (item.IsFolder)
                        {
                            index++;
                        }
                        if (item != null)
                        {
                            if (Application.Current == null)
                            {
                                // Without an Application, the rest of this page is dropped, but
                                // the paging and signalling below still run.
                                break;
                            }
                            // Each item is converted and added on the dispatcher thread because
                            // ChildFileList is the same collection assigned to
                            // CloudCurrentDetailList. Invoke runs synchronously, which keeps the
                            // page order.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                var itemModel = this.CreateCloudUIModelForFavorite(item);
                                itemModel.BelongViewType = CloudUtilityViewModel.ViewEnum.FavoriteView;
                                itemModel.ParentEntityNode = entityModel;
                                entityModel.ChildFileList.Add(itemModel);
                            });
                        }
                    }
                    // IsHasFolder is set from this batch alone. For example, a page with two
                    // folders and three files sets it to true.
                    entityModel.IsHasFolder = (index > 0);
                }
            }
            // More pages are requested with the same _searchCloudDrive, and the method returns
            // without setting the event, so the loader keeps waiting. For example, three pages
            // give two follow-up requests and one Set.
            if (model.IsNextPage && !model.IsError)
            {
                CloudManager.GetFavoriteFilelist(this._searchCloudDrive);
                return;
            }
            else
            {
                if (model.IsError)
                {
                    // A failure shows the failed empty state only when nothing was loaded, and a
                    // failure after earlier pages keeps what already arrived.
                    if (this.CloudCurrentDetailList == null || this.CloudCurrentDetailList.Count == 0)
                    {
                        this.SetFailedNoData(false);
                    }
                }
                this.autoResetEvent.Set();
            }
            if (this.CloudCurrentDetailList == null || this.CloudCurrentDetailList.Count == 0)
            {
                return;
            };
            // GroupBy is deferred, so favoriteGroupBy reads CloudCurrentDetailList again each time
            // it is enumerated and sees items added or removed later. It is assigned only once the
            // list has at least one item.
            this.favoriteGroupBy = CloudCurrentDetailList.GroupBy(c => c.CloudIdentifyId);
        }

        /// <summary>
        /// Add the favorite list
        /// </summary>
        /// <param name="fileInformation">file information</param>
        /// <param name="cloudid">cloud id</param>
        public void AddToFavoriteList(FileInformation fileInformation, string cloudid)
        {
            if (fileInformation == null || string.IsNullOrEmpty(cloudid))
            {
                return;
            }
            // When the file carries a drive name, it is replaced with the bound cloud's real name
            // and its CloudType text, looked up through the menu view model. If no cloud matches
            // cloudid, the original values stay.
            if (!string.IsNullOrEmpty(fileInformation.data_drive_name))
            {
                ProgramCaches cach = ProgramCaches.getInstence();
                if (cach.MenuControlVM != null)
                {
                    LeftMenuControlViewModel vm = cach.MenuControlVM;
                    var model = vm.GetCloudBaseData(cloudid);
                    if (model != null)
                    {
                        fileInformation.data_drive_name = model.CloudRealName;
                        fileInformation.data_drive_service = model.CloudType.ToString();
                    }
                }
            }
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                CloudDetailEntityModel itemModel = this.CreateCloudUIModelForFavorite(fileInformation);
                itemModel.BelongViewType = CloudUtilityViewModel.ViewEnum.FavoriteView;
                if (this.CloudParentNode != null)
                {
                    itemModel.ParentEntityNode = this.CloudParentNode;
                    // New favorites go to index 0 so they appear first, and nothing is added when
                    // there is no root node.
                    this.CloudParentNode.ChildFileList.Insert(0, itemModel);
                }
            });
        }

        /// <summary>
        /// Is delete
        /// </summary>
        private bool isDeleting = false;
        /// <summary>
        /// Deletes the isSingleCommand
        /// </summary>
        /// <param name="isSingleCommand">is single command</param>
        public void Delete(bool isSingleCommand = false)
        {
            // isDeleting blocks a second delete while a confirmation window is open or a delete
            // thread is running. Each exit path in this method resets it: an empty selection, a
            // declined window, a transferring item and a finished batch.
            if (isDeleting)
            {
                return;
            }
            isDeleting = true;
            List<CloudDetailEntityModel> exportItems = null;
            // The single-click command removes only SelectedFileNode, and otherwise every item
            // from GetSelectItems is used.
            if (isSingleCommand)
            {
                if (this.SelectedFileNode != null)
                {
                    if (exportItems == null)
                    {
                        exportItems = new List<CloudDetailEntityModel>();
                    }
                    exportItems.Add(this.SelectedFileNode);
                }
            }
            else
            {
                exportItems = this.GetSelectItems();
            }
            // With nothing to delete, the guard is released and no window is shown.
            if (exportItems == null || exportItems.Count() == 0)
            {
                isDeleting = false;
                return;
            }
            string tipMessage = "";
            string titleMessage = "";
            // Plural wording is used for two or more items. For example, three items get the
            // DeleteFavoriteItems texts and one item gets the singular ones.
            if (exportItems.Count > 1)
            {
                titleMessage = LanguageResManager.GetResourceValue("CWTitle_DeleteFavoriteItems");
                tipMessage = LanguageResManager.GetResourceValue("CWTip_DeleteFavoriteItems");
            }
            else
            {
                titleMessage = LanguageResManager.GetResourceValue("CWTitle_DeleteFavorite");
                tipMessage = LanguageResManager.GetResourceValue("CWTip_DeleteFavorite");
            }            
            var model = new ChildWindowModel();
            // The deletion runs in the close handler and only when the user confirms. A negative
            // result only releases the guard.
            model.WindowClosedEvent += (result) =>
            {
                if (result)
                {
                    var theadDelete = new Thread(() =>
                    {
                        //传入对象已经添加到下载列表后，才来进行弹窗的提示
                        var transInfomation = exportItems.Where(m => m.IsTransfering);
                        // If any chosen item is still transferring, none are removed: an OK window
                        // explains this and the whole batch is dropped.
                        if (transInfomation != null && transInfomation.Count() > 0)
                        {
                            titleMessage = LanguageResManager.GetResourceValue("CWTitle_FileIsTransfering");
                            tipMessage = LanguageResManager.GetResourceValue("CWTip_FileIsTransfering");
                            ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.Ok, titleMessage, tipMessage);
                            isDeleting = false;
                            return;
                        }
                        else
                        {
                            var totalCount = exportItems.Count();
                            int successCount = 0;
                            // A top tips panel sized for totalCount shows progress. For example,
                            // after the second of five successes its text is formatted with 2 and
                            // 5.
                            var topTipsModel = MainTipsManager.CreateTopTipsModel(CloudUtilityViewModel.FlyOutEnum.CancelFavorite, totalCount);
                            topTipsModel.TopTipsBorderVisual(true, false);
                            foreach (var item in exportItems)
                            {
                                // Each favorite is removed on the server by DocumentId but from
                                // the UI list by FileId. Failed items are skipped and not counted.
                                result = CloudManager.DeleteFavorite(item.DocumentId);
                                if (result)
                                {
                                    successCount++;
                                    topTipsModel.AlertText = string.Format(LanguageResManager.GetResourceValue("MainTopTips_DeleteFavoriteProgressTips"), successCount, totalCount);
                                    this.RemoveUIFileList(item.FileId);
                                }
                            }
                            // The panel reports success if at least one item was removed. For
                            // example, one of four removed still counts as success.
                            if (successCount > 0)
                            {
                                topTipsModel.UpdateTopTipsModel(true);
                            }
                            else
                            {
                                topTipsModel.UpdateTopTipsModel(false);
                            }
                            isDeleting = false;
                            topTipsModel.TopTipsBorderVisual(false, false);
                        }
                    });
                    theadDelete.Start();
                    theadDelete.Name = "DeleteThread";
                }
                else
                {
                    isDeleting = false;
                }
            };
            ToolsHelperView.OpenConfirmWindow(model, ButtonTypeEnum.YesNO, titleMessage, tipMessage);
        }

        /// <summary>
        /// Deletes the item favorite
        /// </summary>
        /// <param name="cloudDetail">Cloud detail</param>
        public void DeleteItemFavorite(CloudDetailEntityModel cloudDetail)
        {
            // A batch delete in progress from Delete makes this call do nothing.
            if (isDeleting)
            {
                return;
            }
            
            CloudDetailEntityModel favoriteItem = null;
            if (this.CloudCurrentDetailList != null && this.CloudCurrentDetailList.Count > 0)
            {
                // Cloud store items are matched by their DocumentId against the favorite entries'
                // FileId, and others by FileId. For example, a cloud store item with DocumentId X
                // matches the favorite whose FileId is X.
                if (cloudDetail.CloudType == CloudEnum.CloudStore)
                {
                    favoriteItem = this.CloudCurrentDetailList.FirstOrDefault(c => c.FileId == cloudDetail.DocumentId);
                }
                else
                {
                    favoriteItem = this.CloudCurrentDetailList.FirstOrDefault(c => c.FileId == cloudDetail.FileId);
                }
            }
            if (favoriteItem != null)
            {
                Thread deleteThread = new Thread(() =>
                {
                    int successCount = 0;
                    var topTipsModel = MainTipsManager.CreateTopTipsModel(CloudUtilityViewModel.FlyOutEnum.CancelFavorite, 1);
                    topTipsModel.TopTipsBorderVisual(true, false);
                    // The DocumentId of the matched favorite entry is sent to the server, not the
                    // one of the passed item.
                    if (CloudManager.DeleteFavorite(favoriteItem.DocumentId))
                    {
                        successCount++;
                        topTipsModel.AlertText = string.Format(LanguageResManager.GetResourceValue("MainTopTips_DeleteFavoriteProgressTips"), successCount, 1);
                        this.RemoveUIFileList(favoriteItem.FileId);
                    }

                    if (successCount > 0)
                    {
                        // IsCollected on the passed item is cleared only after a successful
                        // removal, so on failure the item stays marked as collected.
                        cloudDetail.IsCollected = false;
                        topTipsModel.UpdateTopTipsModel(true);
                    }
                    else
                    {
                        topTipsModel.UpdateTopTipsModel(false);
                    }
                    isDeleting = false;
                    topTipsModel.TopTipsBorderVisual(false, false);
                });
                deleteThread.Start();
                deleteThread.Name = "DeleteThread";
            }
            else
            {
                isDeleting = false;
            }
        }

        /// <summary>
        /// Search for newly favorited deletions
        /// </summary>
        /// <param name="removeItems">remove items</param>
        public void FindFavoriteToDelete(List<string> removeItems)
        {
            if (removeItems == null || removeItems.Count == 0)
            {
                return;
            }
            if (this.CloudCurrentDetailList != null && this.CloudCurrentDetailList.Count > 0)
            {
                var threadFind = new Thread(() =>
                {
                    // Count is read again on each pass because items are removed inside the loop.
                    for (int i = 0; i < this.CloudCurrentDetailList.Count; i++)
                    {
                        // Because && short-circuits, DeleteFavorite is called only for items whose
                        // FileId is in removeItems. An item whose server call fails stays in the
                        // list.
                        if (removeItems.Contains(CloudCurrentDetailList[i].FileId) && (CloudManager.DeleteFavorite(CloudCurrentDetailList[i].DocumentId)))
                        {
                            try
                            {
                                if (Application.Current == null)
                                {
                                    // Without an Application, the item is already deleted on the
                                    // server but stays in the list.
                                    continue;
                                }
                                // Invoke is synchronous, so the lambda sees the current i, and the
                                // removal is done before i is adjusted.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    this.CloudCurrentDetailList.Remove(this.CloudCurrentDetailList[i]);
                                });
                                // Stepping back keeps the next item from being skipped. For
                                // example, removing B at index 1 from A, B, C leaves A, C, and the
                                // loop's increment returns to index 1, which is now C.
                                i--;
                            }
                            catch (Exception ex)
                            {
                                // A failed UI removal is logged and the loop goes on with the next
                                // index.
                                LogMessager.WriteInfo("Remove favorite from UI exception:" + ex.Message);
                            }
                        }
                    }
                })
                {
                    Name = "RemoveFavoriteThread"
                };
                threadFind.Start();
            }
        }

        /// <summary>
        /// Check the element is collected
        /// </summary>
        /// <param name="cloudDetailItem">cloud detail item</param>
        /// <returns>bool value</returns>
        public bool CheckElementIsFavorite(CloudDetailEntityModel cloudDetailItem)
        {
            if (cloudDetailItem == null)
            {
                return false;
            }
            // Cloud store items are looked up by DocumentId and others by FileId, the same rule
            // DeleteItemFavorite uses.
            string fileid = (cloudDetailItem.CloudType == CloudEnum.CloudStore) ? cloudDetailItem.DocumentId : cloudDetailItem.FileId;
            string cloudid = cloudDetailItem.CloudIdentifyId;
            // Count() enumerates the deferred grouping, so this check already reflects the current
            // list contents.
            if (this.favoriteGroupBy == null || this.favoriteGroupBy.Count() == 0)
            {
                return false;
            }
            bool result = false;
            // Only the group whose key equals the item's cloud id is searched. For example, an
            // item with cloud id C and id F is a favorite only if group C holds an entry whose
            // FileId is F.
            foreach (var item in this.favoriteGroupBy)
            {
                if (item.Key == cloudid)
                {
                    List<CloudDetailEntityModel> modelList = item.ToList();
                    if (modelList != null)
                    {
                        if (modelList.Find(c => c.FileId == fileid) != null)
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }
    }
}
