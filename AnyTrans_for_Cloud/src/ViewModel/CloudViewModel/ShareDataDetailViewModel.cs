/*
 * Loads and shows two lists of shared cloud items, the user's own shares and the shares they
 * starred, and lets the user cancel, copy, open or edit them. Each list is a ShareDataTypeModel
 * with its own root CloudDetailEntityModel, and CurrentShareType decides which one every load,
 * callback and delete works on. A load starts a background thread that asks CloudManager for a
 * list and then blocks on autoResetEvent. CloudManager_ShareCallback adds the returned items on
 * the UI thread and either asks for the next page or sets the event so the waiting thread can
 * finish. Deletes run on their own thread after a confirm window and report progress through a top
 * tips model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows;
using System.Net.Sockets;


using System.IO.MemoryMappedFiles;
using System.Threading;
using System.Security.Cryptography;


using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;

using CloudObject;
using CloudObject.Model;
using ToolHelper.Common;
using ToolHelper.SysLog;
using CloudManagerment;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.View.CustomControl;
using AnyTrans_for_Cloud.View.CloudView;
using AnyTrans_for_Cloud.View.CloudView.CloudUtilityControl;

namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel
{
    public class ShareDataDetailViewModel : CloudUtilityViewModel.DetailBaseViewModel
    {
        /// <summary>
        /// The view that owns the loading overlay. LoadCloudData and LoadFavoriteCloudData call it
        /// without a null check when isAnimation is true, so it must be assigned before they run.
        /// </summary>
        public ShareDataDetailControl shareDetailControl = null;

        #region 
        private Visibility _nodataVisual = Visibility.Collapsed;

        /// <summary>
        /// The tab that is shown now. Loads, the paging callback and deletes all branch on its
        /// ShareType.
        /// </summary>
        private ShareDataTypeModel _currentShareType = null;

        private Visibility _downloadVisible;
        private Visibility _visitVisible;

        /// <summary>
        /// Guards Delete against a second run. Every exit path of Delete and of its delete thread
        /// sets it back to false.
        /// </summary>
        private bool isDeleting;

        /// <summary>
        /// Paging state for the "my shares" list. The same object is passed again for each next
        /// page, so SearchText and SearchFolder must stay valid until the last page arrives.
        /// </summary>
        private CloudObject.Model.SearchCloudDrive searchShareCloudDrive = null;
        /// <summary>
        /// Paging state for the starred list. It serves both FavoriteShareList on the root and
        /// Search on subfolders.
        /// </summary>
        private CloudObject.Model.SearchCloudDrive searchFavoriteShareCloudDrive = null;

        private ObservableCollection<ShareDataTypeModel> _shareTypeList = new ObservableCollection<ShareDataTypeModel>();

        /// <summary>
        /// Starts unsignaled. Each background load calls WaitOne once, and
        /// CloudManager_ShareCallback calls Set once after the last page, on an error, or on input
        /// it cannot use.
        /// </summary>
        System.Threading.AutoResetEvent autoResetEvent = new System.Threading.AutoResetEvent(false);

        #endregion

        /// <summary>
        /// Sets up the tabs and the root of "my shares", then subscribes to CloudManager. The
        /// subscriptions are static events, so OnDispose must remove them.
        /// </summary>
        public ShareDataDetailViewModel()
        {
            // Runs before InitShareType, while CurrentShareType is still null, so the first
            // no-data view is the ShareCloud one.
            InitNoDataControl();
            // init share type
            InitShareType();
               
            // init root 
            CloudDetailEntityModel rootEntity = new CloudDetailEntityModel
            {
                IsRootNode = true,
                MenuIcon = "",
                FileNameKey = "Menu_ShareCloud_Tips",
                FileName = LanguageResManager.GetResourceValue("Menu_ShareCloud_Tips"),
                CloudIdentifyId = "",
            };
            // The root's open-menu command reloads the root's children through
            // GetNodeChildrenData.
            rootEntity.CommandOpenMenu = new RelayCommand((para) =>
            {
                GetNodeChildrenData(rootEntity);
            });
            this.currentExpandedFolder = rootEntity;
            // Only the "my shares" tab gets this root here. The starred tab builds its own root in
            // InitShareType.
            CurrentShareType.CloudParentNode = rootEntity;

            // Both CloudManager events go to one handler. The handler tells the two lists apart by
            // CurrentShareType, not by which event fired.
            CloudManagerment.CloudManager.ShareCallback += CloudManager_ShareCallback;
            CloudManagerment.CloudManager.FavoriteShareCallback += CloudManager_ShareCallback;
            BindingToolMenuButton();
        }

        protected override void OnDispose()
        {
            // Removes the static event handlers. Without this, CloudManager would keep this view
            // model alive and keep calling it.
            base.OnDispose();
            CloudManagerment.CloudManager.ShareCallback -= CloudManager_ShareCallback;
            CloudManagerment.CloudManager.FavoriteShareCallback -= CloudManager_ShareCallback;
        }

        public ShareDataTypeModel CurrentShareType
        {
            get { return this._currentShareType; }
            set
            {
                this._currentShareType = value;
                OnPropertyChanged("CurrentShareType");
            }
        }

        public Visibility NodataVisual
        {
            get { return this._nodataVisual; }
            set
            {
                this._nodataVisual = value;
                OnPropertyChanged("NodataVisual");
            }
        }

        public Visibility DownloadVisible
        {
            get { return _downloadVisible; }
            set
            {
                _downloadVisible = value;
                OnPropertyChanged("DownloadVisible");
            }
        }

        public Visibility VisitVisible
        {
            get { return _visitVisible; }
            set
            {
                _visitVisible = value;
                OnPropertyChanged("VisitVisible");
            }
        }

        public ObservableCollection<ShareDataTypeModel> ShareTypeList
        {
            get { return this._shareTypeList; }
            set
            {
                this._shareTypeList = value;
                base.OnPropertyChanged("ShareTypeList");
            }
        }

        /// <summary>
        /// Builds a new NoDataControl that matches the current tab: ShareCloud for "my shares" or
        /// when no tab is set yet, Favorites otherwise. It runs through the dispatcher because the
        /// control is a UI element and SetNoDataVisibility calls this from background threads. It
        /// does nothing when there is no WPF Application.
        /// </summary>
        public override void InitNoDataControl()
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (CurrentShareType == null || CurrentShareType.ShareType == ShareDataType.ShareData)
                {
                    this.NoDataView = new NoDataControl(ListViewSourceTypeEnum.ShareCloud);
                }
                else
                {
                    this.NoDataView = new NoDataControl(ListViewSourceTypeEnum.Favorites);
                }
            }));
        }

        /// <summary>
        /// Wires the ShareView tool buttons to this view model, then sets the menu and the refresh
        /// and delete commands for the default "my shares" tab.
        /// </summary>
        public override void BindingToolMenuButton()
        {
            CreateButtonItems(CloudUtilityViewModel.ViewEnum.ShareView);
            if (cachesToolBtnList != null && cachesToolBtnList.Count > 0)
            {
                foreach (var item in cachesToolBtnList)
                {
                    // ClickCommand passes false, so a Delete triggered this way acts on the whole
                    // selection from GetSelectItems.
                    item.ClickCommand = new RelayCommand((p) =>
                    {
                        OnClickCommand(item);
                    }, OnToolButtonCanExecute(item));

                    // SingleClickCommand passes true, so Delete acts only on SelectedFileNode.
                    item.SingleClickCommand = new RelayCommand((p) =>
                    {
                        OnClickCommand(item, true);
                    }, OnToolButtonCanExecute(item));
                }
            }
            // Uses false because "my shares" is the tab selected at start. SwitchShareDataList
            // passes true for the starred tab.
            CreateShareMenu(false);
            // Removes the cancel button while nothing is selected.
            CheckToolButton();
            RefreshCommand = new RelayCommand((r) =>
            {
                Refresh();
            });

            DeleteCommand = new RelayCommand((d) =>
            {
                Delete(false);
            });
        }

        /// <summary>
        /// Dispatches a tool button by its ButtonType. Both cancel-share and un-star go through
        /// Delete, and Delete picks the server call from CurrentShareType.
        /// </summary>
        private void OnClickCommand(ToolButtonModel toolButton, bool isSingleCommand = false)
        {
            switch (toolButton.ButtonType)
            {
                case ToolButtonEnum.UnCollectFavoriteShare:
                case ToolButtonEnum.Cancel:
                    this.Delete(isSingleCommand);
                    break;
                case ToolButtonEnum.Download:
                    // Download does not fetch any file. It opens the item's share link in the web
                    // browser, and does nothing when the link is empty.
                    if (this.SelectedFileNode != null && !string.IsNullOrEmpty(this.SelectedFileNode.ShareLink))
                    {
                        ToolsHelperView.OpenWebPage(this.SelectedFileNode.ShareLink);
                    }
                    break;
                case ToolButtonEnum.Refresh:
                    this.Refresh();
                    break;
                case ToolButtonEnum.ModifyShare:
                    this.EditShareData();
                    break;
                case ToolButtonEnum.CopyLink:
                    if (this.SelectedFileNode != null)
                    {
                        // Clipboard.SetText can throw, for example when another process holds the
                        // clipboard. The exception is logged and no success tip is shown.
                        try
                        {
                            System.Windows.Forms.Clipboard.SetText(this.SelectedFileNode.ShareLink);
                            FlyOutTipsModel tipModel = MainTipsManager.CreateTopTipsModel(CloudUtilityViewModel.FlyOutEnum.Cancel);
                            tipModel.AlertText = LanguageResManager.GetResourceValue("ShareSetting_CopyLink_Success");
                            tipModel.TopTipsBorderVisual(true, true);
                            tipModel.UpdateTopTipsModel(true);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo(string.Format("Messae:{0},Stack:{1}", ex.Message, ex.StackTrace));
                        }
                    }
                    break;
                // These buttons have no action in this method.
                case ToolButtonEnum.More:
                case ToolButtonEnum.MoreTile:
                case ToolButtonEnum.Preview:
                    break;
            }
        }

        /// <summary>
        /// Returns a predicate shared by a button's click commands. It turns them off while a
        /// refresh or a load is running, so a click cannot start a second load or delete over a
        /// partly filled list.
        /// </summary>
        private Predicate<object> OnToolButtonCanExecute(ToolButtonModel toolButton)
        {
            return new Predicate<object>(b =>
            {
                bool Result = true;
                if (isRefresh || isLoadingData)
                {
                    Result = false;
                }
                return Result;
            });
        }

        /// <summary>
        /// Creates the two tabs in display order: "my shares" first, selected and set as
        /// CurrentShareType, then the starred tab with its own root node.
        /// </summary>
        private void InitShareType()
        {
            var myShare = new ShareDataTypeModel
            {
                ShareType = ShareDataType.ShareData,
                ShareTypeNameKey = "ShareDetailControl_MyShareTips",
                ShareTypeName = LanguageResManager.GetResourceValue("ShareDetailControl_MyShareTips"),
                IsSelected = true,
            };
            myShare.ClickShareTypeCommand = new RelayCommand((para) =>
            {
                SwitchShareDataList(myShare);
            }); ;
            CurrentShareType = myShare;
            ShareTypeList.Add(myShare);

            var favoriteEntity = new CloudDetailEntityModel
            {
                IsRootNode = true,
                MenuIcon = "",
                FileNameKey = "Menu_FavoriteShareCloud_Tips",
                FileName = LanguageResManager.GetResourceValue("Menu_FavoriteShareCloud_Tips"),
                CloudIdentifyId = "",
            };

            var favoriteShareType = new ShareDataTypeModel
            {
                ShareType = ShareDataType.FavoriteShareData,
                ShareTypeNameKey = "ShareDetailControl_FavoriteShareTips",
                ShareTypeName = LanguageResManager.GetResourceValue("ShareDetailControl_FavoriteShareTips"),
                CloudParentNode = favoriteEntity,
            };
            favoriteShareType.ClickShareTypeCommand = new RelayCommand((para) =>
            {
                SwitchShareDataList(favoriteShareType);
            }); ;

            // The second and last tab hides its border line.
            favoriteShareType.BorderLineVisual = Visibility.Collapsed;
            ShareTypeList.Add(favoriteShareType);
        }

        /// <summary>
        /// Makes the given tab current, sets the toolbar for it and loads its root. The starred tab
        /// hides Download and Visit and uses the starred menu. If the root's IsDataLoaded is
        /// already true, LoadCloudData shows the cached children without a new request. A null tab
        /// is ignored.
        /// </summary>
        public void SwitchShareDataList(ShareDataTypeModel shareModel)
        {
            if (shareModel == null)
            {
                return;
            }
            this.CurrentShareType = shareModel;
            // Hides the no-data view during the switch. SetNoDataVisibility shows it again once
            // the load is done, if the list is empty.
            NodataVisual = Visibility.Collapsed;

            if (shareModel.ShareType == ShareDataType.FavoriteShareData)
            {
                this.DownloadVisible = Visibility.Collapsed;
                this.VisitVisible = Visibility.Collapsed;
                CreateShareMenu(true);
            }
            else
            {
                this.DownloadVisible = Visibility.Visible;
                this.VisitVisible = Visibility.Visible;
                CreateShareMenu(false);
            }

            this.CheckToolButton();
            this.LoadCloudData(shareModel.CloudParentNode);
        }

        /// <summary>
        /// If no child of the current root is selected, removes the first Cancel or
        /// UnCollectFavoriteShare button from ToolButtonList. It never adds a button back.
        /// </summary>
        private void CheckToolButton()
        {
            var selectedEntity = CurrentShareType?.CloudParentNode?.ChildFileList?.FirstOrDefault(p => p.IsSelected == true);
            if (selectedEntity == null)
            {
                var item = ToolButtonList.FirstOrDefault(p => p.ButtonType == ToolButtonEnum.Cancel || p.ButtonType == ToolButtonEnum.UnCollectFavoriteShare);
                if (item != null)
                {
                    ToolButtonList.Remove(item);
                }
            }
        }

        /// <summary>
        /// Shows a folder's children and, if they are not loaded yet, fetches them on a background
        /// thread. The isAnimation path shows the loading view, clears stale children, binds the
        /// list and records folder navigation. The path without animation is used for tree-view
        /// loads and binds the list only for a root. The background thread fills a
        /// SearchCloudDrive, calls CloudManager and blocks until CloudManager_ShareCallback sets
        /// autoResetEvent after the last page.
        /// </summary>
        public override void LoadCloudData(CloudDetailEntityModel currentEntityModel, bool isAnimation = true)
        {
            currentEntityModel.IsLoadingData = true;
            string searchID = currentEntityModel.FileId;
            // Change Command
            if (isAnimation)
            {
                isLoadingData = true;
                if (System.Windows.Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (currentEntityModel.IsDataLoaded == false)
                        {
                            shareDetailControl.VisibleLoadingView();
                        }
                        else
                        {
                            shareDetailControl.CollapsedLoadingView();
                        }
                        // Clears only when the folder is not loaded, so a reload does not append
                        // to old children, while a cached folder keeps its items.
                        if (currentEntityModel.IsDataLoaded == false &&  currentEntityModel.ChildFileList != null)
                        {
                            currentEntityModel.ChildFileList.Clear();
                        }
                        // Binds the view to the entity's own collection, so the items the callback
                        // adds appear in place.
                        this.CloudCurrentDetailList = currentEntityModel.ChildFileList;
                    }));
                }

                // A refresh and the root are kept out of the history, so reloading or returning to
                // the root does not add an entry.
                if (isRefresh == false && currentEntityModel.IsRootNode == false)
                {
                    this.currentExpandedFolder = currentEntityModel;
                    currentEntityModel.CommandOpenMenu = new RelayCommand((para) =>
                    {
                        GetNodeChildrenData(currentEntityModel);
                    });
                   
                    // Uses the history list of the current tab, so each tab keeps its own back
                    // stack.
                    this.BackwardHistoryList = CurrentShareType.BackwardHistoryList;
                    this.BackwardHistoryList.Add(currentEntityModel);
                }
            }
            else
            {
                currentEntityModel.isFromTreeView = true;
                // init list data
                if (currentEntityModel.IsRootNode)
                {
                    this.CloudCurrentDetailList = currentEntityModel.ChildFileList;
                }
            }

            if (!currentEntityModel.IsDataLoaded)
            {
                Thread backgroundthread = new Thread(new ThreadStart(() =>
                {
                    // A new SearchCloudDrive is made only while the tab's IsDataLoaded is false.
                    // Otherwise the existing one is reused with new SearchText and SearchFolder.
                    if (CurrentShareType.ShareType == ShareDataType.ShareData)
                    {
                        if (this.CurrentShareType.IsDataLoaded == false)
                        {
                            searchShareCloudDrive = new SearchCloudDrive();
                        }

                        // An empty FileId means the root of the share list. The string "root" is
                        // sent in that case, and the callback later fills in the root's real
                        // FileId from the returned ParentId.
                        if (string.IsNullOrEmpty(searchID))
                        {
                            searchID = "root";
                        }
                        searchShareCloudDrive.SearchText = searchID;
                        searchShareCloudDrive.Limit = 100;
                        searchShareCloudDrive.SearchFolder = currentEntityModel;
                    }
                    else {
                        if (this.CurrentShareType.IsDataLoaded == false)
                        {
                            searchFavoriteShareCloudDrive = new SearchCloudDrive();
                        }
                        if (string.IsNullOrEmpty(searchID))
                        {
                            searchID = "root";
                        }
                        searchFavoriteShareCloudDrive.SearchText = searchID;
                        searchFavoriteShareCloudDrive.Limit = 100;
                        searchFavoriteShareCloudDrive.SearchFolder = currentEntityModel;
                    }

                    if (CurrentShareType.ShareType == ShareDataType.ShareData)
                    {
                        CloudManagerment.CloudManager.ShareGetList(searchShareCloudDrive);
                    }
                    else
                    {
                        // Starred items: the root is listed with FavoriteShareList, while a
                        // subfolder is searched inside its own cloud, set from the node's
                        // CloudIdentifyId.
                        if (currentEntityModel.IsRootNode)
                        {
                            CloudManagerment.CloudManager.FavoriteShareList(searchFavoriteShareCloudDrive);
                        }
                        else
                        {
                            searchFavoriteShareCloudDrive.CloudId = currentEntityModel.CloudIdentifyId;
                            CloudManagerment.CloudManager.Search(searchFavoriteShareCloudDrive);
                        }
                    }
                    // Blocks until CloudManager_ShareCallback sets the event after the last page.
                    // Only then is the folder marked loaded and the loading view hidden. A request
                    // that never brings a callback leaves this thread waiting.
                    autoResetEvent.WaitOne();
                    isLoadingData = false;
                    currentEntityModel.IsDataLoaded = true;
                    if (isAnimation)
                    {
                        shareDetailControl?.CollapsedLoadingView();
                    }

                    SetNoDataVisibility();
                    currentEntityModel.IsLoadingData = false;
                    isRefresh = false;
                }));
                backgroundthread.Start();
            }
            else
            {
                isLoadingData = false;
                currentEntityModel.IsLoadingData = false;
                SetNoDataVisibility();
            }
        }

        /// <summary>
        /// 加载收藏的数据
        /// </summary>
        /// <param name="currentEntityModel"></param>
        /// <param name="isAnimation"></param>
        public void LoadFavoriteCloudData(CloudDetailEntityModel currentEntityModel, bool isAnimation = true)
        {
            currentEntityModel.IsLoadingData = true;
            string searchID = currentEntityModel.FileId;
            // Change Command
            if (isAnimation)
            {
                isLoadingData = true;
                if (System.Windows.Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (currentEntityModel.IsDataLoaded == false)
                        {
                            shareDetailControl.VisibleLoadingView();
                        }
                        else
                        {
                            shareDetailControl.CollapsedLoadingView();
                        }
                        if (currentEntityModel.IsDataLoaded == false && currentEntityModel.ChildFileList != null)
                        {
                            currentEntityModel.ChildFileList.Clear();
                        }
                        this.CloudCurrentDetailList = currentEntityModel.ChildFileList;
                    }));
                }

                if (isRefresh == false && currentEntityModel.IsRootNode == false)
                {
                    this.currentExpandedFolder = currentEntityModel;
                    currentEntityModel.CommandOpenMenu = new RelayCommand((para) =>
                    {
                        GetNodeChildrenData(currentEntityModel);
                    });
                    this.BackwardHistoryList.Add(currentEntityModel);
                }
            }
            else
            {
                currentEntityModel.isFromTreeView = true;
                // init list data
                if (currentEntityModel.IsRootNode)
                {
                    this.CloudCurrentDetailList = currentEntityModel.ChildFileList;
                }
            }

            if (!currentEntityModel.IsDataLoaded)
            {
                Thread backgroundthread = new Thread(new ThreadStart(() =>
                {
                    if (this.CurrentShareType.IsDataLoaded == false)
                    {
                        searchFavoriteShareCloudDrive = new SearchCloudDrive();
                    }
                    if (string.IsNullOrEmpty(searchID))
                    {
                        searchID = "root";
                    }
                    searchFavoriteShareCloudDrive.SearchText = searchID;
                    searchFavoriteShareCloudDrive.Limit = 100;
                    searchFavoriteShareCloudDrive.SearchFolder = currentEntityModel;

                    // FavoriteShareCallback also routes to CloudManager_ShareCallback, which sets
                    // autoResetEvent after the last page.
                    CloudManagerment.CloudManager.FavoriteShareList(searchFavoriteShareCloudDrive);
                    autoResetEvent.WaitOne();
                    isLoadingData = false;
                    currentEntityModel.IsDataLoaded = true;
                    if (isAnimation)
                    {
                        shareDetailControl?.CollapsedLoadingView();
                    }

                    SetNoDataVisibility();
                    currentEntityModel.IsLoadingData = false;
                    isRefresh = false;
                }));
                backgroundthread.Start();
            }
            else
            {
                currentEntityModel.IsLoadingData = false;
                SetNoDataVisibility();
            }
        }

        // CallBack for LoadCloudData

        private void CloudManager_ShareCallback(CloudObject.EventHandler.SearchEventHandler model)
        {
            // Input it cannot use still sets the event, so a waiting load thread is not left
            // blocked.
            if (model == null || !(model.SearchFolder is CloudDetailEntityModel) || CurrentShareType == null)
            {
                autoResetEvent.Set();
                return;
            }
            CloudDetailEntityModel entityModel = model.SearchFolder as CloudDetailEntityModel;
            entityModel.IsLoadingData = false;
            if (model.FileList != null && model.FileList.Count > 0)
            {
                IList<FileInformation> fileList = model.FileList;

                if (fileList != null && fileList.Count > 0)
                {
                    int number = 0;

                    foreach (var item in fileList)
                    {
                        if (item.IsFolder) { number++; }
                        if (item != null)
                        {
                            // The UI model is built for the current tab's type. Items without a
                            // cloud id inherit the parent folder's, which a later starred Search
                            // on that item relies on.
                            CloudDetailEntityModel cloudItem = CreateCloudUIModelForShare(item, CurrentShareType.ShareType);
                            if (string.IsNullOrEmpty(cloudItem.CloudIdentifyId))
                            {
                                cloudItem.CloudIdentifyId = entityModel.CloudIdentifyId;
                            }
                            cloudItem.BelongViewType = CloudUtilityViewModel.ViewEnum.ShareView;
                            var parentEntity = model.SearchFolder as CloudDetailEntityModel;
                            if (parentEntity != null && parentEntity.IsRootNode && string.IsNullOrEmpty(parentEntity.FileId))
                            {
                                //这时model.SearchFolder里的fileId为空，使用接口返回的parentId赋值
                                parentEntity.FileId = item.ParentId;
                            }
                           // ChildFileList is bound to the view, so each add must run on the
                           // dispatcher thread.
                           Application.Current.Dispatcher.Invoke(() =>
                           {
                               cloudItem.ParentEntityNode = entityModel;
                               entityModel.ChildFileList.Add(cloudItem);
                             });

                        }
                    }
                    // Marks the folder as having subfolders only if this page held at least one
                    // folder item.
                    entityModel.IsHasFolder = number > 0;
                }

            }

            if (model.IsNextPage && !model.IsError)
            {
                // Picks the search object of the current tab. If it is null, no next page can be
                // asked for, so the event is set to release the loader.
                if ((this.CurrentShareType.ShareType == ShareDataType.ShareData ? this.searchShareCloudDrive : this.searchFavoriteShareCloudDrive) != null)
                {
                    if (this.CurrentShareType.ShareType == ShareDataType.ShareData)
                    {
                        CloudManagerment.CloudManager.ShareGetList(searchShareCloudDrive);
                    }
                    else if (entityModel.IsRootNode)
                    {
                        CloudManagerment.CloudManager.FavoriteShareList(searchFavoriteShareCloudDrive);
                    }
                    else
                    {
                        CloudManagerment.CloudManager.Search(searchFavoriteShareCloudDrive);
                    }
                }
                else
                {
                    autoResetEvent.Set();
                }
            }
            else
            {
                // On an error, the failed state is shown only when nothing is listed yet, so pages
                // already loaded stay visible.
                if (model.IsError)
                {
                    if (this.CloudCurrentDetailList == null || this.CloudCurrentDetailList.Count == 0)
                    {
                        SetFailedNoData(false);
                    }
                }
                autoResetEvent.Set();
            }
        }

        /// <summary>
        /// 删除收藏或者分享
        /// </summary>
        /// <param name="isSingleCommand"></param>
        public void Delete(bool isSingleCommand = false)
        {
            if (isDeleting)
            {
                return;
            }
            isDeleting = true;
            List<CloudDetailEntityModel> exportItems = null;
            // A single-item command acts on SelectedFileNode only. Otherwise the whole selection
            // is used.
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

            // With nothing to delete, the guard is cleared and no window opens.
            if (exportItems == null || exportItems.Count() == 0)
            {
                isDeleting = false;
                return;
            }
            string tipMessage = "";
            string titleMessage = "";
            var selectedNode = ShareTypeList.FirstOrDefault(p => p.IsSelected == true);
            if (selectedNode != null && selectedNode.ShareType == ShareDataType.FavoriteShareData)
            {
                if (exportItems.Count() > 1)
                {
                    titleMessage = LanguageResManager.GetResourceValue("CWTitle_cancelCollectionLink1");
                    tipMessage = LanguageResManager.GetResourceValue("CWTip_cancelCollectionLink1");
                }
                else
                {
                    titleMessage = LanguageResManager.GetResourceValue("CWTitle_cancelCollectionLink");
                    tipMessage = LanguageResManager.GetResourceValue("CWTip_cancelCollectionLink");
                }
            }
            else
            {
                if (exportItems.Count() > 1)
                {
                    titleMessage = LanguageResManager.GetResourceValue("CWTitle_CancelShare1");
                    tipMessage = LanguageResManager.GetResourceValue("CWTip_CancelShare1");
                }
                else
                {
                    titleMessage = LanguageResManager.GetResourceValue("CWTitle_CancelShare");
                    tipMessage = LanguageResManager.GetResourceValue("CWTip_CancelShare");
                }
            }
            ChildWindowModel childWindowModel = new ChildWindowModel();
            // Runs when the confirm window closes. Only a yes starts the delete thread, and a no
            // just clears the guard.
            childWindowModel.WindowClosedEvent += (result) =>
            {
                if (result)
                {
                    Thread backgroundthread = new Thread(new ThreadStart(() =>
                    {
                        // One item still transferring blocks the whole batch. An OK dialog is
                        // shown and no item is deleted.
                        var filterItems = exportItems.Where(m => m.IsTransfering == true);

                        if (filterItems != null && filterItems.Count() > 0)
                        {
                            titleMessage = LanguageResManager.GetResourceValue("CWTitle_FileIsTransfering");
                            tipMessage = LanguageResManager.GetResourceValue("CWTip_FileIsTransfering");
                            ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.Ok, titleMessage, tipMessage);
                            isDeleting = false;
                            return;
                        }
                        int totalDeleteCount = exportItems.Count();
                        int currentDeleteCount = 0;

                        FlyOutTipsModel flyOutTipsModel = null;
                        if (selectedNode != null && selectedNode.ShareType == ShareDataType.FavoriteShareData)
                        {
                            flyOutTipsModel = MainTipsManager.CreateTopTipsModel(CloudUtilityViewModel.FlyOutEnum.CancelStarredShare, totalDeleteCount);
                        }
                        else
                        {
                            flyOutTipsModel = MainTipsManager.CreateTopTipsModel(CloudUtilityViewModel.FlyOutEnum.Cancel, totalDeleteCount);
                        }
                        flyOutTipsModel.TopTipsBorderVisual(true, false);
                        // Items are deleted one by one by DocumentId. Only successful ones are
                        // counted and removed from the view by FileId. For example, with 3 chosen
                        // and the second failing, the progress reads 1 of 3, then 2 of 3.
                        foreach (var item in exportItems)
                        {
                            if (CurrentShareType.ShareType == ShareDataType.ShareData)
                            {
                                result = CloudManagerment.CloudManager.ShareDelete(item.DocumentId);
                            }
                            else
                            {
                                result = CloudManagerment.CloudManager.FavoriteShareDelete(item.DocumentId);
                            }
                            // result is reused here for each delete outcome. It no longer holds
                            // the confirm answer.
                            if (result)
                            {
                                currentDeleteCount++;
                                if (selectedNode != null && selectedNode.ShareType == ShareDataType.FavoriteShareData)
                                {
                                    flyOutTipsModel.AlertText = string.Format(LanguageResManager.GetResourceValue("MainTopTips_DeleteStarredShareProgressTips"), currentDeleteCount, totalDeleteCount);
                                }
                                else
                                {
                                    flyOutTipsModel.AlertText = string.Format(LanguageResManager.GetResourceValue("MainTopTips_DeleteShareProgressTips"), currentDeleteCount, totalDeleteCount);
                                }
                                this.RemoveUIFileList(item.FileId);
                            }
                        }
                        // The tip ends in the success state if at least one delete worked, and in
                        // the failed state if all failed.
                        if (currentDeleteCount > 0)
                        {
                            flyOutTipsModel.UpdateTopTipsModel(true);
                        }
                        else
                        {
                            flyOutTipsModel.UpdateTopTipsModel(false);
                        }
                        isDeleting = false;
                        flyOutTipsModel.TopTipsBorderVisual(false, false);
                    }));
                    backgroundthread.Start();
                    backgroundthread.Name = "DeleteThread";
                }
                else
                {
                    isDeleting = false;
                }
            };
            ToolsHelperView.OpenConfirmWindow(childWindowModel, ButtonTypeEnum.YesNO, titleMessage, tipMessage);
        }

        /// <summary>
        /// Reloads the current tab's root on a background thread. Setting IsDataLoaded to false
        /// makes LoadCloudData send a new request. isRefresh keeps the tool buttons disabled and
        /// keeps the load out of the history.
        /// </summary>
        public override void RefreshData()
        {
            Thread backgroundthread = new Thread(new ThreadStart(() =>
            {
                NodataVisual = Visibility.Collapsed;
                this.CurrentShareType.CloudParentNode.IsDataLoaded = false;
                this.CurrentShareType.CloudParentNode.IsLoadingData = false;
                isLoadingData = false;

                isRefresh = true;

                this.LoadCloudData(this.CurrentShareType.CloudParentNode);

                isRefresh = false;
            }));
            backgroundthread.Name = "RefreshThread";
            backgroundthread.Start();
        }

        /// <summary>
        /// Opens the share settings for the given item, or for SelectedFileNode when none is given.
        /// </summary>
        public void EditShareData(CloudDetailEntityModel shareModel = null)
        {
            if (shareModel == null)
            {
                shareModel = this.SelectedFileNode;
            }
            MoreFunctionManager.ShareCloudData(shareModel, true);
        }

        /// <summary>
        /// Rebuilds the no-data control for the current tab, then shows it only when the bound list
        /// is null or empty.
        /// </summary>
        private void SetNoDataVisibility()
        {
            InitNoDataControl();

            if (CloudCurrentDetailList == null || CloudCurrentDetailList.Count == 0)
            {
                NodataVisual = Visibility.Visible;
            }
            else
            {
                NodataVisual = Visibility.Collapsed;
            }
        }
    }
}
