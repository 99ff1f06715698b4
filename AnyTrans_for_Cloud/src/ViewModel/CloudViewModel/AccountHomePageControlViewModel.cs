/*
 * View model behind the account home page. It shows the user's nickname, a loading indicator, a
 * grid of history entries (CollectionFrequentVisits) and a strip of connected clouds
 * (CollectionRecentlyVisits). It pulls its data from the HistoryVM and MenuControlVM instances
 * held in ProgramCaches. The constructor hooks their change notifications so both lists are
 * rebuilt whenever the source data changes. Both lists are sized to the panel dimensions the view
 * last passed to SetFrequentVisitsCount and SetRecentlyVisitsCount. Those dimensions are stored in
 * fields so event handlers can repeat the layout later without the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CloudModernUI.AttachedProperties.Fontawesome;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Utilities;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using AnyTrans_for_Cloud.Enumeration;
using System.Windows.Input;
using CloudManagerment;
using AnyTrans_for_Cloud.View;
using System.Windows.Controls.Primitives;
using AnyTrans_for_Cloud.Utilities.Browser;
using GoogleTracing;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using AnyTrans_for_Cloud.Model.ChannelLab;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.View.ChildWindow;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.LoadingWinControl;

namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel
{
    public class AccountHomePageControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Entity the context menu was last built for by CreateToolButon. Every menu action in
        /// OnClickCommand works on this entity rather than on the clicked button.
        /// </summary>
        private CloudDetailEntityModel operateEntityModel = null;
        /// <summary>
        /// Merged copy of the left menu's TopCloudList followed by its OtherCloudList, without the
        /// add-cloud placeholder. Rebuilt on each TopCloudList change and trimmed to the panel
        /// width by SetRecentlyVisitsCount.
        /// </summary>
        public List<MenuCloudDataMode> _cacheRecentlyVisits = null;
        /// <summary>
        /// Last history panel size given to SetFrequentVisitsCount. Reused when the history list
        /// changes so the grid can be refitted without the view calling again.
        /// </summary>
        private double historyPanelWidth = 0.0;
        private double historyPanelHeight = 0.0; 
        /// <summary>
        /// Stays 0 until SetRecentlyVisitsCount is first called. TopCloudList_CollectionChanged
        /// uses that 0 to skip layout before the view has measured the panel.
        /// </summary>
        private double cloudPanelWidth = 0.0;
        private SyncLoadingControl _loadingControl;
        private String _userName;
        /// <summary>
        /// The setter stores the value before calling SetLoadingControl, because that method reads
        /// the backing field to decide whether to start or stop the spinner.
        /// </summary>
        public Visibility LoadingVisibility
        {
            get
            {
                return _loadingVisibility;
            }
            set
            {
                _loadingVisibility = value;
                SetLoadingControl();
                OnPropertyChanged("LoadingVisibility");
            }
        }

        public SyncLoadingControl LoadingControl
        {
            get
            {
                return _loadingControl;
            }
            set
            {
                _loadingControl = value;
                OnPropertyChanged("LoadingControl");
            }
        }

        public String UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public Visibility MoreBtnVisible
        {
            get
            {
                return _moreBtnVisible;
            }
            set
            {
                _moreBtnVisible = value;
                OnPropertyChanged("MoreBtnVisible");
            }
        }

        /// <summary>
        /// Visible creates and starts a fresh SyncLoadingControl for the view to host. Any other
        /// value stops the current control and clears it, so LoadingControl is null whenever
        /// loading is not shown.
        /// </summary>
        private void SetLoadingControl()
        {
            if (_loadingVisibility == Visibility.Visible)
            {
                LoadingControl = new SyncLoadingControl();
                LoadingControl.StartLoading();
            }
            else
            {
                if (LoadingControl != null)
                {
                    LoadingControl.StopLoading();
                    LoadingControl = null;
                }
            }
        }

        private Visibility _loadingVisibility = Visibility.Collapsed;
        private UserControl accountInfoPanel;
        public UserControl AccountInfoPanel 
        {
            get { return accountInfoPanel; }
            set 
            {
                accountInfoPanel = value;
                OnPropertyChanged("AccountInfoPanel");
            }
        }

        private Visibility _moreBtnVisible = Visibility.Collapsed;
        private ObservableCollection<CloudDetailEntityModel> _collectionFrequentVisits = new ObservableCollection<CloudDetailEntityModel>();
        public ObservableCollection<CloudDetailEntityModel> CollectionFrequentVisits
        {
            get
            {
                return _collectionFrequentVisits;
            }
            set
            {
                _collectionFrequentVisits = value;
                OnPropertyChanged("CollectionFrequentVisits");
            }
        }

        private ObservableCollection<MenuCloudDataMode> _collectionRecentlyVisits;
        public ObservableCollection<MenuCloudDataMode> CollectionRecentlyVisits
        {
            get
            {
                return _collectionRecentlyVisits;
            }
            set
            {
                _collectionRecentlyVisits = value;
                OnPropertyChanged("CollectionRecentlyVisits");
            }
        }

        private ObservableCollection<ToolButtonModel> _fileMenuList = new ObservableCollection<ToolButtonModel>();
        public ObservableCollection<ToolButtonModel> FileMenuList
        {
            get
            {
                return _fileMenuList;
            }
            set
            {
                _fileMenuList = value;
                OnPropertyChanged("FileMenuList");
            }
        }

        private Visibility _frequentNoDataVisiblity = Visibility.Collapsed;

        public Visibility FrequentNoDataVisiblity
        {
            get
            {
                return _frequentNoDataVisiblity;
            }
            set
            {
                _frequentNoDataVisiblity = value;
                OnPropertyChanged("FrequentNoDataVisiblity");
            }
        }
        private Visibility _recentlyNoDataVisiblity = Visibility.Collapsed;

        public Visibility RecentlyNoDataVisiblity
        {
            get
            {
                return _recentlyNoDataVisiblity;
            }
            set
            {
                _recentlyNoDataVisiblity = value;
                OnPropertyChanged("RecentlyNoDataVisiblity");
            }
        }

        /// <summary>
        /// 升级命令
        /// </summary>
        private ICommand _commandGoUpgrade;

        public ICommand CommandGoUpgrade
        {
            get { return _commandGoUpgrade; }
            set 
            { 
                _commandGoUpgrade = value;
                OnPropertyChanged("CommandGoUpgrade");
            }
        }

        /// <summary>
        /// 编辑信息 命令
        /// </summary>
        private ICommand _commandEditUserInfo;

        public ICommand CommandEditUserInfo
        {
            get { return _commandEditUserInfo; }
            set 
            {
                _commandEditUserInfo = value;
                OnPropertyChanged("CommandEditUserInfo");
            }
        }

        /// <summary>
        /// 更多常用云盘 命令
        /// </summary>
        private ICommand _commandMoreFrequentVisits;

        public ICommand CommandMoreFrequentVisits
        {
            get { return _commandMoreFrequentVisits; }
            set 
            { 
                _commandMoreFrequentVisits = value;
                OnPropertyChanged("CommandMoreFrequentVisits");
            }
        }

        /// <summary>
        /// 添加云盘命令
        /// </summary>
        private ICommand _commandAddColud;

        public ICommand CommandAddColud
        {
            get { return _commandAddColud; }
            set 
            {
                _commandAddColud = value;
                OnPropertyChanged("CommandAddColud");
            }
        }

        private ICommand _moreHistoryCommand;

        public ICommand MoreHistoryCommand
        {
            get { return _moreHistoryCommand; }
            set { _moreHistoryCommand = value;
            OnPropertyChanged("MoreHistoryCommand");
            }
        }


        /// <summary>
        /// Width of one item in the recent-clouds strip. Defaults to 270 and is replaced for good
        /// by the first nonzero itemAcWidth passed to SetRecentlyVisitsCount.
        /// </summary>
        int itemWidth = 270;
        public AccountHomePageControlViewModel()
        {
            InitializeViewModel();
        }

        /// <summary>
        /// Rebuilds the context menu for one history entry and records that entry for the click
        /// handler. A folder gets Download and a file gets Sync, so the menu always holds exactly
        /// two entries. Each command's lambda captures its own button model, and OnClickCommand
        /// switches on that button's ButtonType.
        /// </summary>
        public void CreateToolButon(CloudDetailEntityModel cloudDetailModel)
        {
            FileMenuList.Clear();
            operateEntityModel = cloudDetailModel;
            if (cloudDetailModel.IsFolder)
            {
                ToolButtonModel toolButton_download = new ToolButtonModel();
                toolButton_download.ButtonType = ToolButtonEnum.Download;
                toolButton_download.MenuNameKey = "Mouse_Right_Menu_2";
                toolButton_download.ClickCommand = new RelayCommand((p) =>
                {
                    this.OnClickCommand(toolButton_download);
                },
                        this.OnToolButtonCanExecute(toolButton_download));
                FileMenuList.Add(toolButton_download);
            }
            else
            {
                ToolButtonModel toolButton_sync = new ToolButtonModel();
                toolButton_sync.ButtonType = ToolButtonEnum.Sync;
                toolButton_sync.MenuNameKey = "Mouse_Right_Menu_11";
                toolButton_sync.ClickCommand = new RelayCommand((p) =>
                {
                    this.OnClickCommand(toolButton_sync);
                },
                        this.OnToolButtonCanExecute(toolButton_sync));
                FileMenuList.Add(toolButton_sync);
            }

            // Delete is added for files and folders alike. Its LineVisibility is set so a divider
            // shows above it.
            ToolButtonModel toolButton_delete = new ToolButtonModel();
            toolButton_delete.ButtonType = ToolButtonEnum.Delete;
            toolButton_delete.LineVisibility = Visibility.Visible;
            toolButton_delete.MenuNameKey = "Mouse_Right_Menu_4";
            toolButton_delete.ClickCommand = new RelayCommand((p) =>
            {
                this.OnClickCommand(toolButton_delete);
            },
                    this.OnToolButtonCanExecute(toolButton_delete));
            FileMenuList.Add(toolButton_delete);
        }

        /// <summary>
        /// Returns a predicate that accepts any parameter, so every menu command can always run.
        /// </summary>
        private Predicate<object> OnToolButtonCanExecute(ToolButtonModel toolButton)
        {
            return new Predicate<object>(b =>
            {
                return true;
            });
        }

        /// <summary>
        /// Runs the chosen menu action on operateEntityModel. The Delete and Sync cases do nothing
        /// if HistoryVM or the entity is missing.
        /// </summary>
        private void OnClickCommand(ToolButtonModel toolButton)
        {
            HistoryViewModel historyViewModel = null;
            switch (toolButton.ButtonType)
            {
                case ToolButtonEnum.Delete:
                    historyViewModel = ProgramCaches.getInstence().HistoryVM;
                    //判断是否需要删除历史添加里的数据
                    if (historyViewModel != null && operateEntityModel != null)
                    {
                        // The tile is removed only when the history model reports a successful
                        // delete. Only the first tile with a matching FileId is removed.
                        if (historyViewModel.DeleteHistory(operateEntityModel))
                        {
                            for (int i = 0; i < this.CollectionFrequentVisits.Count; i++)
                            {
                                if (operateEntityModel.FileId == this.CollectionFrequentVisits[i].FileId)
                                {
                                    // Dispatcher.Invoke runs synchronously, so the captured loop
                                    // variable i still holds the matching index when RemoveAt
                                    // runs. The break then follows.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        this.CollectionFrequentVisits.RemoveAt(i);
                                    }));
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case ToolButtonEnum.Download:
                    {
                        if (operateEntityModel != null)
                        {
                            MoreFunctionManager.DownLoadToPC(operateEntityModel);
                        }
                    }
                    break;
                case ToolButtonEnum.Sync:
                    {
                        historyViewModel = ProgramCaches.getInstence().HistoryVM;
                        if (historyViewModel != null && operateEntityModel != null)
                        {
                            if (operateEntityModel != null)
                            {
                                // The entity is marked as the checked source only for the length
                                // of the call that opens the sync child window. The flag is
                                // cleared again right after that call returns.
                                operateEntityModel.IsSourceChecked = true;
                                SyncFilesControl syncFilesControl = new SyncFilesControl();
                                SyncFilesViewModel syncFilesViewModel = new SyncFilesViewModel(historyViewModel);
                                syncFilesViewModel.viewControl = syncFilesControl;
                                syncFilesControl.DataContext = syncFilesViewModel;
                                ChildWindowManager.GetInstance().OpenChildWindow(syncFilesControl);
                                operateEntityModel.IsSourceChecked = false;
                            }

                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Wires the commands, then subscribes to the left menu's TopCloudList and to the history
        /// list event. It calls the collection handler once so the recent-clouds cache is filled at
        /// construction. It also copies the nickname and login name from CloudManager.UserRealInfo
        /// into this model and the left menu. MoreHistoryCommand is created only when the left menu
        /// view model exists, so it stays null otherwise.
        /// </summary>
        public void InitializeViewModel()
        {
            CommandGoUpgrade = new RelayCommand((p) => { this.OnGoUpgrade(); });
            CommandEditUserInfo = new RelayCommand((p) => { this.OnEditUserInfo(); });
            CommandMoreFrequentVisits = new RelayCommand((p) => { this.OnMoreFrequentVisits(); });
            CommandAddColud = new RelayCommand((p) => { this.OnCommandAddCloud(); });
            LeftMenuControlViewModel leftViewModel = ProgramCaches.getInstence().MenuControlVM; ;
            if (leftViewModel != null)
            {
                MoreHistoryCommand = new RelayCommand((p) => { leftViewModel.OnHistoryCloudCommand(); });
                leftViewModel.TopCloudList.CollectionChanged += TopCloudList_CollectionChanged;
                // Null sender and args are accepted, because the handler reads only the left menu
                // view model.
                TopCloudList_CollectionChanged(null, null);
            }
            //监听常用盘列表刷新
            HistoryViewModel historyViewModel = ProgramCaches.getInstence().HistoryVM;
            if (historyViewModel != null)
            {
                historyViewModel.ChanageHistoryListEvent += new HistoryViewModel.ChanageHistoryListHandler(HistoryVM_ChanageHistoryListEvent);
                // Mirrors the history model's isLoadingData flag so the spinner shows if history
                // is still being fetched when this page is built.
                LoadingVisibility = historyViewModel.isLoadingData == true ? Visibility.Visible : Visibility.Collapsed;
            }
            UserName = CloudManager.UserRealInfo.nickname;
            if (leftViewModel != null)
            {
                leftViewModel.AccountName = UserName;
                leftViewModel.TrafficTips = CloudManager.UserRealInfo.loginName;
            }
            // The account panel is an activity progress control, given a fresh view model of its
            // own.
            AccountInfoPanel = new View.ActivityBuy.ActivityProgressControl();
            AccountInfoPanel.DataContext = new ActivityBuyViewModel.ActivityProgressViewModel();
        }

        private void OnCommandAddCloud()
        {
            LeftMenuControlViewModel model = ProgramCaches.getInstence().MenuControlVM;
            if (model != null)
            {
                model.OnAddCloudCommand(true);
            }
        }

        /// <summary>
        /// 当历史添加表数据有添加、删除时执行
        /// </summary>
        private void HistoryVM_ChanageHistoryListEvent()
        {
            // The event can fire when no WPF Application object exists. In that case the method
            // returns before anything is marshalled to the dispatcher.
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                HistoryViewModel historyViewModel = ProgramCaches.getInstence().HistoryVM;
                if (historyViewModel != null)
                {
                    LoadingVisibility = historyViewModel.isLoadingData == true ? Visibility.Visible : Visibility.Collapsed;
                }
                // Refits the grid with the last stored panel size. Before the view has passed a
                // size, both values are 0, which gives a 0 x 1 grid and an empty list.
                SetFrequentVisitsCount(historyPanelWidth, historyPanelHeight);
            }));
        }
        /// <summary>
        /// 当最近访问表数据有添加时执行
        /// </summary>
        private void TopCloudList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Rebuilds _cacheRecentlyVisits from the left menu, top clouds first, then the other
            // clouds except the add-cloud item. The visible strip is only re-laid out once a panel
            // width has been recorded. Nothing happens if the left menu view model is missing.
            LeftMenuControlViewModel model = ProgramCaches.getInstence().MenuControlVM;
            if (model != null)
            {
                if (_cacheRecentlyVisits == null)
                {
                    _cacheRecentlyVisits = new List<MenuCloudDataMode>();
                }
                else
                {
                    _cacheRecentlyVisits.Clear();
                }

                if (model.TopCloudList != null && model.TopCloudList.Count > 0)
                {
                    foreach (MenuCloudDataMode cloud in model.TopCloudList)
                    {
                        _cacheRecentlyVisits.Add(cloud);
                    }
                }

                if (model.OtherCloudList != null && model.OtherCloudList.Count > 0)
                {
                    foreach (MenuCloudDataMode cloud in model.OtherCloudList)
                    {
                        if (!cloud.AddCloudItem)
                        {
                            _cacheRecentlyVisits.Add(cloud);
                        }
                    }
                }
                if (cloudPanelWidth > 0.0)
                {
                    SetRecentlyVisitsCount(cloudPanelWidth);
                }
            }
        }

        private void OnMoreFrequentVisits()
        {

        }

        private void OnEditUserInfo()
        {
            // Opens the account page and then records an Account_Click event with the success
            // label in the analytics tracker.
            OpenWebHeper.GetInstance().OpenAccount();
            //Google统计
            TracingUserAction.getInstence().CreateActionToAnayticsLibrary(CategoryEnum.Account, GoogleTracing.EventAction.Account_Click, LableParameters.SuccessLable);
        }

        private void OnGoUpgrade()
        {
            OpenWebHeper.GetInstance().OpenAccountUpgrade();
        }

        /// <summary>
        /// Fills CollectionFrequentVisits from a snapshot of HistoryVM.CloudCurrentDetailList,
        /// limited to what fits a grid of 150 x 180 cells. One cell is kept back for a "more" tile.
        /// The size is stored first so the history event handler can call this again.
        /// </summary>
        public void SetFrequentVisitsCount(double panelWidth, double panelHeight)
        {
            historyPanelWidth = panelWidth;
            historyPanelHeight = panelHeight;

            List<CloudDetailEntityModel> historyFiles = null;
            HistoryViewModel historyViewModel = ProgramCaches.getInstence().HistoryVM;
            if (historyViewModel != null)
            {
                if (historyViewModel.CloudCurrentDetailList != null)
                {
                    historyFiles = historyViewModel.CloudCurrentDetailList.ToList();
                }
            }
            // With no history, only the no-data marker is shown and the method returns early. The
            // frequent list and MoreBtnVisible are left as they were.
            if (historyFiles == null || historyFiles.Count == 0)
            {
                FrequentNoDataVisiblity = Visibility.Visible;
                return;
            }

            if (CollectionFrequentVisits.Count > 0)
            {
                CollectionFrequentVisits.Clear();
            }
            // This local 150 hides the class field itemWidth, which only the recent-clouds strip
            // uses.
            int itemWidth = 150;
            int itemHeight = 180;
            int col_count = (int)panelWidth / itemWidth;
            int row_count = (int)panelHeight / itemHeight;
            if (row_count == 0) row_count = 1;
            // Example: 620 x 400 gives 4 columns and 2 rows, so maxCount is 7. A width under 150
            // gives 0 columns and a maxCount of -1, so no tile is added.
            int maxCount = col_count * row_count - 1;
            for (int i = 0; i < maxCount; i++)
            {
                if (i >= historyFiles.Count)
                {
                    break;
                }

                CollectionFrequentVisits.Add(historyFiles[i]);
            }
            // With 10 history files and maxCount 7, seven tiles are added, so the "more" button
            // and a placeholder tile make eight. With 5 files all five fit and no placeholder is
            // added.
            if (CollectionFrequentVisits.Count == 0 || CollectionFrequentVisits.Count >= historyFiles.Count)
            {
                MoreBtnVisible = Visibility.Collapsed;
            }
            else
            {
                MoreBtnVisible = Visibility.Visible;
                // The placeholder is a blank entity whose MoreVisibility is set, so the item
                // template can draw it as the "more" tile.
                CloudDetailEntityModel model = new CloudDetailEntityModel();
                model.MoreVisibility = Visibility.Visible;
                CollectionFrequentVisits.Add(model);
            }
            FrequentNoDataVisiblity = (historyFiles.Count > 0) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Fills CollectionRecentlyVisits with as many cached clouds as fit in panelWidth. It
        /// returns the pixel width those items take up.
        /// </summary>
        public double SetRecentlyVisitsCount(double panelWidth,double itemAcWidth=0)
        {
            // A nonzero itemAcWidth is truncated to int and kept in the field for all later calls,
            // including those from TopCloudList_CollectionChanged, which passes none.
            if (itemAcWidth != 0)
            {
                itemWidth = (int)itemAcWidth;
            }
            cloudPanelWidth = panelWidth;

            // With nothing cached, the method returns 0 and leaves CollectionRecentlyVisits as it
            // was.
            if (_cacheRecentlyVisits == null || _cacheRecentlyVisits.Count == 0)
            {
                RecentlyNoDataVisiblity = Visibility.Collapsed;
                return 0;
            }

            if (CollectionRecentlyVisits == null)
            {
                CollectionRecentlyVisits = new ObservableCollection<MenuCloudDataMode>();
            }
            else
            {
                CollectionRecentlyVisits.Clear();
            }

            // Example: a width of 1000 and an itemWidth of 270 give 3. With five cached clouds the
            // first three are shown, and 3 * 270 = 810 is returned.
            int showCount = (int)panelWidth / itemWidth;
            if (_cacheRecentlyVisits.Count >= showCount)
            {
                for (int i = 0; i < showCount; i++)
                {
                    CollectionRecentlyVisits.Add(_cacheRecentlyVisits[i]);
                }
            }
            else
            {
                // When fewer clouds than the space allows are cached, the collection is replaced
                // with a new instance. The property setter then raises a change notification for
                // the view.
                CollectionRecentlyVisits = new ObservableCollection<MenuCloudDataMode>(_cacheRecentlyVisits);
            }
            RecentlyNoDataVisiblity = (_cacheRecentlyVisits.Count > 0) ? Visibility.Collapsed : Visibility.Visible;
            
            return CollectionRecentlyVisits.Count * itemWidth;
        }
    }
}
