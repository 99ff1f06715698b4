using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AnyTrans_for_Cloud.Caches;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Utilities.Caches;
using AnyTrans_for_Cloud.View.CloudView;
using AnyTrans_for_Cloud.View.CloudView.CloudUtilityControl;
using AnyTrans_for_Cloud.View.MenuControl;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.ViewModel.RightSlideViewModel;
using CloudManagerment;
using CloudManagerment.Model;
using ToolHelper.Common;
using ToolHelper.DataBase;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.ViewModel.MenuControlViewModel
{
    /// <summary>
    /// The left menu: the account, the drives (CloudManager.Clouds and the saved iCloud accounts; the most recently
    /// used on top), and the entries that open a drive, history, favorites, shares and the add-drive page
    /// </summary>
    public class LeftMenuControlViewModel : ViewModelBase
    {
        /// <summary>
        /// How many recently used drives the top list holds
        /// </summary>
        private const int TopCloudCount = 3;

        private ObservableCollection<MenuCloudDataMode> _myCloudList = new ObservableCollection<MenuCloudDataMode>();
        private ObservableCollection<MenuCloudDataMode> _topCloudList = new ObservableCollection<MenuCloudDataMode>();
        private ObservableCollection<MenuCloudDataMode> _otherCloudList = new ObservableCollection<MenuCloudDataMode>();
        private string _accountName;
        private string _trafficTips;
        private ImageSource _userHeadImage;
        private bool _addRadioChecked;
        private Visibility _visibilityLockButton = Visibility.Visible;

        public delegate void RefreshCloudsCallbackHandler();

        /// <summary>
        /// Raised when the drive list has been reloaded
        /// </summary>
        public event RefreshCloudsCallbackHandler RefreshCloudsCallbackEvent;

        public LeftMenuControlViewModel()
        {
            HistoryCloudCommand = new RelayCommand(p => OnHistoryCloudCommand());
            FavoriteCloudCommand = new RelayCommand(p => OnFavoriteCloudCommand());
            ShareCloudCommand = new RelayCommand(p => OnShareCloudCommand());
            AddCloudCommand = new RelayCommand(p => OnAddCloudCommand(true));
            SiginOutCommand = new RelayCommand(p => SiginOut(false));
            RadioNotification.GetInstence().UserInfoUpdatedEvent += LeftMenuControlViewModel_UserInfoUpdatedEvent;
            LeftMenuControlViewModel_UserInfoUpdatedEvent();
        }

        #region Properties

        /// <summary>
        /// The left menu view, set by the view when it loads
        /// </summary>
        public LeftMenuControl MenuControl { get; set; }

        /// <summary>
        /// Every drive of the account
        /// </summary>
        public ObservableCollection<MenuCloudDataMode> MyCloudList
        {
            get { return _myCloudList; }
            set { _myCloudList = value; OnPropertyChanged("MyCloudList"); }
        }

        /// <summary>
        /// The most recently used drives
        /// </summary>
        public ObservableCollection<MenuCloudDataMode> TopCloudList
        {
            get { return _topCloudList; }
            set { _topCloudList = value; OnPropertyChanged("TopCloudList"); }
        }

        /// <summary>
        /// The other drives, then the add-drive entry
        /// </summary>
        public ObservableCollection<MenuCloudDataMode> OtherCloudList
        {
            get { return _otherCloudList; }
            set { _otherCloudList = value; OnPropertyChanged("OtherCloudList"); }
        }

        /// <summary>
        /// The services the add-drive page offers, by category
        /// </summary>
        public CategoryCloudData CategoryCloud { get; set; }

        public string AccountName
        {
            get { return _accountName; }
            set { _accountName = value; OnPropertyChanged("AccountName"); }
        }

        public string TrafficTips
        {
            get { return _trafficTips; }
            set { _trafficTips = value; OnPropertyChanged("TrafficTips"); }
        }

        public ImageSource UserHeadImage
        {
            get { return _userHeadImage; }
            set { _userHeadImage = value; OnPropertyChanged("UserHeadImage"); }
        }

        /// <summary>
        /// The add-drive entry is the one selected
        /// </summary>
        public bool AddRadioChecked
        {
            get { return _addRadioChecked; }
            set { _addRadioChecked = value; OnPropertyChanged("AddRadioChecked"); }
        }

        /// <summary>
        /// The lock (set password) button; hidden for accounts signed in through a third party
        /// </summary>
        public Visibility VisibilityLockButton
        {
            get { return _visibilityLockButton; }
            set { _visibilityLockButton = value; OnPropertyChanged("VisibilityLockButton"); }
        }

        public ICommand HistoryCloudCommand { get; private set; }
        public ICommand FavoriteCloudCommand { get; private set; }
        public ICommand ShareCloudCommand { get; private set; }
        public ICommand AddCloudCommand { get; private set; }
        public ICommand SiginOutCommand { get; private set; }

        #endregion

        #region Drive list

        /// <summary>
        /// Builds the drive lists from CloudManager.Clouds (each with its quota) and the iCloud accounts saved for this
        /// user, and the add-drive categories
        /// </summary>
        public void InitCloudBindingList()
        {
            CategoryCloud = CloudManager.GetCategoryCloudList();
            // Snapshot of CloudManager.Clouds, most recently sorted first. A null or unparseable
            // CloudSortedAt sorts last (see ParseTime).
            List<MenuCloudDataMode> clouds = CloudManager.Clouds.ToList()
                .OrderByDescending(c => ParseTime(c.Cloud?.CloudSortedAt))
                .Select(c =>
                {
                    // The drive's quota (DriverInfo) for its entry
                    CloudManager.GetUserInfo(c.CloudId);
                    // The constructor copies the quota once, so the quota has to be fetched before
                    // this line. A later fetch does not reach the entry.
                    return new MenuCloudDataMode(c);
                }).ToList();
            // A null result counts as no saved accounts. iCloud accounts are appended after every
            // web drive, whatever their use time, so they only reach the top list when there are
            // fewer than TopCloudCount web drives.
            List<iCloudModel> iCloudAccounts = iCloudDB.getInstence().QueryiCloudData(CloudManager.UserRealInfo.loginName) ?? new List<iCloudModel>();
            foreach (iCloudModel account in iCloudAccounts)
            {
                clouds.Add(new MenuCloudDataMode(new iCloudAccountModel
                {
                    CloudId = account.Id,
                    CloudDriveId = account.DriveId,
                    CloudEmail = account.CloudEmail,
                    CloudName = "icloud",
                    CloudService = "icloud",
                    CloudTotal = account.CloudTotal,
                    CloudUsed = account.CloudUsed
                }));
            }
            // With no application (shutting down), the lists keep their old entries and the sync
            // tasks are not reloaded.
            if (Application.Current == null)
            {
                return;
            }
            // Invoke is synchronous, so the lists are rebuilt before LoadSyncTasks runs. This
            // method is also reached from the refresh thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Removed one at a time from the end, so bound views get a Remove notification per
                // entry rather than one Reset.
                while (MyCloudList.Count > 0)
                {
                    MyCloudList.RemoveAt(MyCloudList.Count - 1);
                }
                foreach (MenuCloudDataMode cloud in clouds)
                {
                    AddMenuCloud(cloud);
                }
                SortMenuLists();
            });
            SyncViewModel.GetInstance().LoadSyncTasks();
        }

        /// <summary>
        /// Reloads the drives from the account server and rebuilds the lists
        /// </summary>
        public void RefreshMyCloudList()
        {
            // The server call runs off the UI thread. The callback fires even when the reload
            // failed, and it fires on this worker thread, so handlers must marshal to the
            // dispatcher themselves.
            new Thread(() =>
            {
                if (CloudManager.GetCouldListPHP())
                {
                    InitCloudBindingList();
                }
                RefreshCloudsCallbackEvent?.Invoke();
            })
            { Name = "RefreshCloudListThread", IsBackground = true }.Start();
        }

        /// <summary>
        /// Adds an iCloud account just signed in to the drives and opens it
        /// </summary>
        public void AddiCloudDriveToMyCloudList(iCloudAccountModel account)
        {
            if (account == null || Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Matched by drive id. Signing in again to an account already listed swaps in the
                // new client instead of adding a second entry.
                MenuCloudDataMode cloud = MyCloudList.FirstOrDefault(c => c.CloudType == CloudEnum.iCloud && c.CloudGuid == account.CloudDriveId);
                if (cloud == null)
                {
                    cloud = new MenuCloudDataMode(account);
                    AddMenuCloud(cloud);
                    SortMenuLists();
                }
                else
                {
                    cloud.iCloudAccount = account;
                    cloud.ICloudClient = account.ICloudClient;
                }
                OpenCloudDetail(cloud);
            });
        }

        /// <summary>
        /// Takes a removed drive off the lists and drops its cached list
        /// </summary>
        public void OnRemoveMyCloud(string cloudGuid)
        {
            // The lists are bound to the view and changed here without the dispatcher, so call
            // this on the UI thread.
            MenuCloudDataMode cloud = MyCloudList.FirstOrDefault(c => c.CloudGuid == cloudGuid);
            if (cloud == null)
            {
                return;
            }
            // TopCloudList and OtherCloudList hold the same instances as MyCloudList, so the entry
            // must leave all three.
            MyCloudList.Remove(cloud);
            TopCloudList.Remove(cloud);
            OtherCloudList.Remove(cloud);
            ProgramViewModelCaches.GetInstance().RemoveCache(cloud.DriveID);
            // The removed drive was the one shown; the right side falls back to the home view.
            if (cloud.IsChecked)
            {
                ProgramCaches.getInstence().MainCloudViewModel?.InitUserHome();
            }
        }

        /// <summary>
        /// The drive of that id (drive id or menu guid)
        /// </summary>
        public MenuCloudDataMode GetCloudBaseData(string cloudId)
        {
            if (string.IsNullOrEmpty(cloudId))
            {
                return null;
            }
            // Either key matches. For iCloud entries DriveID falls back to CloudGuid, so both keys
            // are the same.
            return MyCloudList.FirstOrDefault(c => c.CloudGuid == cloudId || c.DriveID == cloudId);
        }

        /// <summary>
        /// Icon and select command are set only here, so every entry must go through this method to
        /// be clickable.
        /// </summary>
        private void AddMenuCloud(MenuCloudDataMode cloud)
        {
            cloud.CloudIcon = CloudDataHelp.CreatCloudIcon(cloud.CloudType, CloudIConSize.size_40);
            cloud.SelectCommand = new RelayCommand(p => OpenCloudDetail(cloud));
            MyCloudList.Add(cloud);
        }

        /// <summary>
        /// Splits the drives into the recently used ones and the others, with the add-drive entry last
        /// </summary>
        private void SortMenuLists()
        {
            TopCloudList.Clear();
            OtherCloudList.Clear();
            foreach (MenuCloudDataMode cloud in MyCloudList)
            {
                // MyCloudList order decides the split. With 5 drives, the first 3 go to the top
                // list and 2 go to the other list, which then gets the add-drive entry as well (3
                // items).
                cloud.IsTopMenu = TopCloudList.Count < TopCloudCount;
                (cloud.IsTopMenu ? TopCloudList : OtherCloudList).Add(cloud);
            }
            // A fresh add-drive entry on every sort. It is never in MyCloudList, so it is never
            // checked, removed or looked up.
            MenuCloudDataMode addItem = new MenuCloudDataMode { AddCloudItem = true };
            addItem.SelectCommand = AddCloudCommand;
            OtherCloudList.Add(addItem);
        }

        private static DateTime ParseTime(string time)
        {
            DateTime result;
            // TryParse uses the current culture. Null or unparseable gives DateTime.MinValue.
            return DateTime.TryParse(time, out result) ? result : DateTime.MinValue;
        }

        #endregion

        #region Open the right side

        /// <summary>
        /// Opens a drive's list (the cached one, else a new one) and records the visit, which moves it on top
        /// </summary>
        public void OpenCloudDetail(MenuCloudDataMode cloud)
        {
            // The add-drive entry has no drive behind it.
            if (cloud == null || cloud.AddCloudItem)
            {
                return;
            }
            foreach (MenuCloudDataMode item in MyCloudList)
            {
                // Exactly one drive ends up checked.
                item.IsChecked = item == cloud;
            }
            AddRadioChecked = false;
            // List view models are cached by DriveID, so reopening a drive reloads the folder it
            // was left in rather than the root.
            DetailBaseViewModel detailViewModel = ProgramViewModelCaches.GetInstance().GetCacheViewModelData(cloud.DriveID);
            if (detailViewModel == null)
            {
                detailViewModel = cloud.CloudType == CloudEnum.iCloud ? (DetailBaseViewModel)new iCLoudDriveDetailViewModel(cloud) : new CloudDetailControlViewModel(cloud);
                ProgramViewModelCaches.GetInstance().CacheViewModelData(cloud.DriveID, detailViewModel);
            }
            MainCloudViewModel mainViewModel = ProgramCaches.getInstence().MainCloudViewModel;
            if (mainViewModel != null)
            {
                mainViewModel.CloudDisplayName = cloud.CloudDisplayName;
                mainViewModel.CloudIcon = cloud.CloudIcon;
                // A new control every time; the cached view model is reused.
                mainViewModel.RightControl = new CloudDetailControl { DataContext = detailViewModel };
            }
            detailViewModel.LoadCloudData(detailViewModel.currentExpandedFolder);
            detailViewModel.UpdateSelectAllState();
            // Only web drives have their use recorded on the server; an iCloud entry keeps its
            // place.
            if (cloud.CloudType != CloudEnum.iCloud)
            {
                ThreadPool.QueueUserWorkItem(p =>
                {
                    // Runs on a pool thread. The list moves only when the server returned a
                    // result.
                    if (CloudManager.SetCloudTopMenu(cloud.DriveID) != null)
                    {
                        Application.Current?.Dispatcher.Invoke(() =>
                        {
                            // IndexOf is 0 when the drive is already first and -1 when it was
                            // removed meanwhile; both leave the lists alone.
                            if (MyCloudList.IndexOf(cloud) > 0)
                            {
                                MyCloudList.Move(MyCloudList.IndexOf(cloud), 0);
                                // Re-sorting after the move puts it in the top list and pushes the
                                // former third top drive into the other list.
                                SortMenuLists();
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Opens the history list
        /// </summary>
        public void OnHistoryCloudCommand()
        {
            ProgramCaches caches = ProgramCaches.getInstence();
            if (caches.HistoryVM == null)
            {
                caches.HistoryVM = new HistoryViewModel();
                caches.HistoryVM.RefreshData();
            }
            if (MenuControl != null)
            {
                MenuControl.historyRadioBtn.IsChecked = true;
            }
            ShowList(caches.HistoryVM);
        }

        /// <summary>
        /// Opens the favorites
        /// </summary>
        public void OnFavoriteCloudCommand()
        {
            ProgramCaches caches = ProgramCaches.getInstence();
            if (caches.FavoriteVM == null)
            {
                caches.FavoriteVM = new FavoriteViewModel();
                caches.FavoriteVM.RefreshData();
            }
            ShowList(caches.FavoriteVM);
        }

        /// <summary>
        /// Opens the shares (own and starred)
        /// </summary>
        public void OnShareCloudCommand()
        {
            ProgramCaches caches = ProgramCaches.getInstence();
            // Only the first opening loads a share list. Later openings show the list as it was
            // left, on a new control.
            bool isNew = caches.ShareDetailVM == null;
            if (isNew)
            {
                caches.ShareDetailVM = new ShareDataDetailViewModel();
            }
            ShareDataDetailViewModel shareViewModel = caches.ShareDetailVM;
            UncheckClouds();
            MainCloudViewModel mainViewModel = caches.MainCloudViewModel;
            if (mainViewModel != null)
            {
                ShareDataDetailControl shareControl = new ShareDataDetailControl { DataContext = shareViewModel };
                shareViewModel.shareDetailControl = shareControl;
                mainViewModel.RightControl = shareControl;
            }
            if (isNew)
            {
                // Runs after the new control is attached to the view model, and only when that
                // view model was just created.
                shareViewModel.SwitchShareDataList(shareViewModel.CurrentShareType);
            }
        }

        /// <summary>
        /// Opens the add-drive page; isReload reloads the drives from the account server first
        /// </summary>
        public void OnAddCloudCommand(bool isReload)
        {
            if (isReload)
            {
                RefreshMyCloudList();
            }
            UncheckClouds();
            MainCloudViewModel mainViewModel = ProgramCaches.getInstence().MainCloudViewModel;
            if (mainViewModel != null)
            {
                mainViewModel.RightControl = new AddCloudControl { DataContext = new AddControlViewModel() };
                mainViewModel.MonitorRightViewStatus();
            }
        }

        private void ShowList(DetailBaseViewModel listViewModel)
        {
            UncheckClouds();
            MainCloudViewModel mainViewModel = ProgramCaches.getInstence().MainCloudViewModel;
            if (mainViewModel != null)
            {
                mainViewModel.RightControl = new CloudDetailControl { DataContext = listViewModel };
            }
        }

        private void UncheckClouds()
        {
            AddRadioChecked = false;
            foreach (MenuCloudDataMode item in MyCloudList)
            {
                item.IsChecked = false;
            }
        }

        #endregion

        #region Account

        /// <summary>
        /// Shows the account's name after its information changed
        /// </summary>
        public void LeftMenuControlViewModel_UserInfoUpdatedEvent()
        {
            CloudManagerment.DTO.UserInfo user = CloudManager.UserRealInfo;
            // An empty nickname shows the login name. With no user, both fields become null.
            AccountName = string.IsNullOrEmpty(user?.nickname) ? user?.loginName : user.nickname;
            TrafficTips = user?.loginName;
        }

        /// <summary>
        /// Downloads the account's picture and shows it
        /// </summary>
        public void LoadUserHeadImage()
        {
            ThreadPool.QueueUserWorkItem(p =>
            {
                CloudManager.UpdateUserImage();
                byte[] image = CloudManager.UserRealInfo?.image;
                // No picture leaves the current one shown.
                if (image == null || image.Length == 0 || Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // OnLoad reads the whole stream at EndInit, so the bitmap does not depend on
                    // the stream afterwards. It is built inside Invoke so it belongs to the UI
                    // thread that binds it.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = new MemoryStream(image);
                    bitmap.EndInit();
                    UserHeadImage = bitmap;
                });
            });
        }

        /// <summary>
        /// Signs out: stops the transfers, drops the account's lists and shows the sign-in view; asks first unless
        /// isForce (the account server refused the account)
        /// </summary>
        public void SiginOut(bool isForce)
        {
            // Asks first. Answering yes re-enters with isForce true, and nothing is stopped until
            // then.
            if (!isForce)
            {
                ChildWindowModel windowModel = new ChildWindowModel();
                windowModel.WindowClosedEvent += result =>
                {
                    if (result)
                    {
                        SiginOut(true);
                    }
                };
                ToolsHelperView.OpenConfirmWindow(windowModel, ButtonTypeEnum.YesNO, LanguageResManager.GetResourceValue("CWTitle_SignOut"), LanguageResManager.GetResourceValue("CWTip_SignOut"));
                return;
            }
            LogMessager.WriteInfo("Sign out.");
            // Clouds is cleared in the callback handed to the transfer manager, not here.
            CloudTransferManager.getInstence().OnStopAllDownloadData(() => CloudManager.Clouds.Clear());
            // Unsubscribed so the notification singleton stops calling this view model for the
            // next account.
            RadioNotification.GetInstence().UserInfoUpdatedEvent -= LeftMenuControlViewModel_UserInfoUpdatedEvent;
            // Runs while MyCloudList still holds the drives, since their DriveIDs are the cache
            // keys.
            foreach (MenuCloudDataMode cloud in MyCloudList)
            {
                ProgramViewModelCaches.GetInstance().RemoveCache(cloud.DriveID);
            }
            ProgramCaches caches = ProgramCaches.getInstence();
            caches.ShareDetailVM?.Dispose();
            caches.ShareDetailVM = null;
            caches.HistoryVM = null;
            caches.FavoriteVM = null;
            caches.InviteFriendsVM = null;
            caches.MenuControlVM = null;
            SyncViewModel.GetInstance().CloseProgressConnection();
            if (Application.Current == null)
            {
                return;
            }
            // The history list and views belong to the UI thread. MainCloudView is cleared only
            // after the sign-in view is shown.
            Application.Current.Dispatcher.Invoke(() =>
            {
                CloudTransferManager.getInstence().HistoryDataList.Clear();
                App.ShowSigninView();
                caches.MainCloudView = null;
            });
        }

        #endregion
    }
}
