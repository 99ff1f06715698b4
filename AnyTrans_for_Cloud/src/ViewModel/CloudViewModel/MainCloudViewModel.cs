/*
 * View model for the main cloud page. It holds the bindable state for the left menu, the right
 * content pane, the status bar, the advertisement banner, the user email and the list of data
 * prepared for upload, and each setter raises a change notification. InitControl must run once the
 * page has loaded: it subscribes to drive errors, binds the shared menu view model, starts the
 * drag-drop file watcher, loads transfer history, shows the account home page and starts a
 * one-second timer that leads to a background update check. Assigning RightControl recomputes the
 * status bar and banner visibility. Drive error 401 signs the user out, and error 462 offers to
 * reconnect the cloud.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using CloudManagerment;
using ToolHelper.SysLog;
using AnyTrans_for_Cloud.Controls.TopTips;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.ActivityBuy;
using AnyTrans_for_Cloud.View.CloudView;
using AnyTrans_for_Cloud.View.CloudView.CloudUtilityControl;
using AnyTrans_for_Cloud.View.MenuControl;

namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel
{
    /// <summary>
    /// Cloud detail page's view model.
    /// </summary>
    public class MainCloudViewModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// Created lazily by MonitorRightViewStatus and reused afterwards; OnWaitTime stops it on
        /// its first tick, so each start gives a single ten-second wait.
        /// </summary>
        private DispatcherTimer _waitTimer;
        /// <summary>
        /// Starts with the localized loading text, read from resources when the instance is
        /// constructed.
        /// </summary>
        private string _statusBarTips = LanguageResManager.GetResourceValue("LoadingDataTips");
        private string _cloudDisplayName = "";
        private UserControl _leftControl;
        private UserControl _rightControl;
        private ImageSource _cloudIcon;
        private string _searchBoxText = "";
        private string userEmail;
        private Visibility visibilityActivateEmail;
        private Visibility _statusBarVisibility = Visibility.Collapsed;
        private Visibility visibilityAdvertisement = Visibility.Collapsed;
        private string advertisementImage;
        /// <summary>
        /// Starts as an empty collection rather than null, so bindings begin with no items.
        /// </summary>
        private ObservableCollection<PrepareCloudDetailModel> _prepareUploadDataList = new ObservableCollection<PrepareCloudDetailModel>();
        private Visibility _prepareBorderVisual = Visibility.Collapsed;
        #endregion

        #region Properties
        /// <summary>
        /// String of Status Bar
        /// </summary>
        public string StatusBarTips
        {
            get { return _statusBarTips; }
            set
            {
                _statusBarTips = value;
                OnPropertyChanged("StatusBarTips");
            }
        }

        /// <summary>
        /// User control on the left
        /// </summary>
        public UserControl LeftControl
        {
            get { return _leftControl; }
            set
            {
                _leftControl = value;
                OnPropertyChanged("LeftControl");
            }
        }

        /// <summary>
        /// User control on the right
        /// </summary>
        public UserControl RightControl
        {
            get { return _rightControl; }
            set
            {
                _rightControl = value;
                // Only the cloud detail page asks for the status bar, but the StatusBarVisibility
                // setter can still collapse it when the tool bar is disabled in configuration.
                if (value is CloudDetailControl)
                {
                    StatusBarVisibility = Visibility.Visible;
                }
                else
                {
                    StatusBarVisibility = Visibility.Collapsed;
                }
                // The activity progress, invite-friends and account home pages ask to hide the
                // banner, and every other page asks to show it; OperationAdvertisement may ignore
                // either request.
                if (value is ActivityProgressControl || value is InviteFriendsControl || value is AccountHomePageControl)
                {
                    OperationAdvertisement(false);
                }
                else
                {
                    OperationAdvertisement(true);
                }
                // Raised after both dependent visibilities are updated, so listeners see
                // consistent state when RightControl changes.
                OnPropertyChanged("RightControl");
            }
        }

        /// <summary>
        /// Drive display name
        /// </summary>
        public string CloudDisplayName
        {
            get { return _cloudDisplayName; }
            set
            {
                _cloudDisplayName = value;
                OnPropertyChanged("CloudDisplayName");
            }
        }

        /// <summary>
        /// Icon location of drive
        /// </summary>
        public ImageSource CloudIcon
        {
            get { return _cloudIcon; }
            set
            {
                _cloudIcon = value;
                OnPropertyChanged("CloudIcon");
            }
        }

        /// <summary>
        /// SearchBox's text
        /// </summary>
        public string SearchBoxText
        {
            get { return _searchBoxText; }
            set
            {
                _searchBoxText = value;
                OnPropertyChanged("SearchBoxText");
            }
        }

        public string UserEmail
        {
            get { return userEmail; }
            set
            {
                userEmail = value;
                // A null or empty email collapses the activation-email element, and any other
                // value shows it.
                if (string.IsNullOrEmpty(value))
                {
                    VisibilityActivateEmail = Visibility.Collapsed;
                }
                else
                {
                    VisibilityActivateEmail = Visibility.Visible;
                }
                OnPropertyChanged("UserEmail");
            }
        }

        /// <summary>
        /// Expose user feedback's visibility.
        /// </summary>
        public Visibility StatusBarVisibility
        {
            get { return _statusBarVisibility; }
            set
            {
                // Visible survives only when the isShowToolBar configuration flag is true; any
                // other input, including Hidden, is stored as Collapsed. For example, setting
                // Visible while the flag is false stores Collapsed.
                if (value == Visibility.Visible && SoftwareConfiguration.GetInstance().isShowToolBar)
                {
                    _statusBarVisibility = Visibility.Visible;
                }
                else
                {
                    _statusBarVisibility = Visibility.Collapsed;
                }
                OnPropertyChanged("StatusBarVisibility");
            }
        }

        /// <summary>
        /// Activate the visibility of Email
        /// </summary>
        public Visibility VisibilityActivateEmail
        {
            get { return visibilityActivateEmail; }
            set
            {
                visibilityActivateEmail = value;
                OnPropertyChanged("VisibilityActivateEmail");
            }
        }

        /// <summary>
        /// Activity Advertisement's visibility.
        /// </summary>
        public Visibility VisibilityAdvertisement
        {
            get { return visibilityAdvertisement; }
            set
            {
                visibilityAdvertisement = value;
                OnPropertyChanged("VisibilityAdvertisement");
            }
        }

        public string AdvertisementImage
        {
            get { return advertisementImage; }
            set
            {
                advertisementImage = value;
                OnPropertyChanged("AdvertisementImage");
            }
        }

        /// <summary>
        /// The data prepared for uploading.
        /// </summary>
        public ObservableCollection<PrepareCloudDetailModel> PrepareUploadDataList
        {
            get { return _prepareUploadDataList; }
            set
            {
                _prepareUploadDataList = value;
                OnPropertyChanged("PrepareUploadDataList");
            }
        }

        /// <summary>
        /// The visibility of adding data to transfer list tip.
        /// </summary>
        public Visibility PrepareBorderVisual
        {
            get { return _prepareBorderVisual; }
            set
            {
                _prepareBorderVisual = value;
                OnPropertyChanged("PrepareBorderVisual");
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// When page loaded need intialize the control.
        /// </summary>
        public void InitControl()
        {
            //Begin monitor the drive exception event.
            CloudManager.DriveException += CloudManager_DriveException;
            // Both handlers subscribe to static CloudManager events, and each call to InitControl
            // adds them again rather than replacing them.
            CloudManager.CloudLostException += CloudManager_CloudLostException;

            //Init left control.
            var menuControl = new LeftMenuControl();
            // The menu is bound to the view model held in ProgramCaches, so other code reaching
            // the menu through that cache works on the same instance this control displays.
            menuControl.DataContext = ProgramCaches.getInstence().MenuControlVM;
            LeftControl = menuControl;

            //Open file watcher to monitor the file changed in the special folder.
            Utilities.DragDataHelper.DragDropFileWatcher.GetInstance().FileWatcher();

            Utilities.Caches.CloudTransferManager.getInstence().InitHistoryData();
            // When no user info is loaded, the null-conditional yields null, and the UserEmail
            // setter then collapses the activation-email element.
            UserEmail = CloudManager.UserRealInfo?.email;
            InitUserHome();

            // One-shot timer: OnAnimationTick stops it on the first tick, so the update check
            // starts once, about one second after InitControl.
            var timer = new DispatcherTimer();
            timer.Tick += OnAnimationTick;
            timer.Interval = TimeSpan.FromSeconds(1.0);
            timer.Start();
        }
        /// <summary>
        /// Delegate for listen the exception of drive
        /// </summary>
        /// <param name="errorCode">error code</param>
        /// <param name="errorMsg">error message</param>
        /// <param name="cloudid">cloud id</param>
        /// <param name="cloudService">service type of cloud</param>
        private void CloudManager_DriveException(string errorCode, string errorMsg, string cloudid, string cloudService)
        {
            // Every error is logged first; codes other than 401 and 462 are only logged.
            LogMessager.WriteInfo("Get cloud data failed,code: " + errorCode + ",message: " + errorMsg);
            switch (errorCode)
            {
                // An authorization failure shows the server message when one is present, then
                // signs out through the cached menu view model if it exists.
                case "401":
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.IKnown, "", errorMsg);
                    }
                    ProgramCaches.getInstence().MenuControlVM?.SiginOut(true);
                    break;
                case "462":
                    // Without a cloud id there is nothing to reconnect, so the error is only
                    // logged.
                    if (string.IsNullOrEmpty(cloudid))
                    {
                        break;
                    }
                    string title = LanguageResManager.GetResourceValue("CWTitle_CloudRelogin");
                    string message = LanguageResManager.GetResourceValue("CWTip_CloudRelogin");
                    var windowModel = new ChildWindowModel();
                    // Runs after the Yes/No window closes, with result true for yes. Whatever the
                    // answer, a cloud still in the list is removed from the view model cache and
                    // the list, and the add-cloud page is opened; only a yes starts reconnecting.
                    windowModel.WindowClosedEvent += result =>
                    {
                        // The cloud is matched by DriveID. If it is not found, neither removal nor
                        // reconnection happens.
                        var model = ProgramCaches.getInstence().MenuControlVM?.MyCloudList?.FirstOrDefault(p => p.DriveID == cloudid);
                        AddControlViewModel addControlVm = new AddControlViewModel();
                        if (model != null)
                        {
                            Caches.ProgramViewModelCaches.GetInstance().RemoveCache(cloudid);
                            ProgramCaches.getInstence().MenuControlVM?.OnAddCloudCommand(false);
                            addControlVm.RemoveCloud(model);

                            if (result)
                            {
                                //Reconnect cloud
                                if (model.CloudType == ToolHelper.Common.CloudEnum.AISuite3)
                                {
                                    addControlVm.OnAddiCloudCommand();
                                }
                                else
                                {
                                    CloudDataMode newAddCloud = new CloudDataMode();
                                    newAddCloud.CloudType = model.CloudType;
                                    newAddCloud.AuthorizationName = cloudService;
                                    addControlVm.OpenAuthorizedComfirmWindow(newAddCloud);
                                }
                            }
                        }
                    };
                    ToolsHelperView.OpenConfirmWindow(windowModel, ButtonTypeEnum.YesNO, title, message);
                    break;
            }
        }

        /// <summary>
        /// The cloud lost its authentication, e.g. after the account signed out elsewhere.
        /// </summary>
        /// <param name="obj"></param>
        private void CloudManager_CloudLostException(CloudObject.EventHandler.CloudLostEventHandler obj)
        {
            // With no application object there is no dispatcher to show the tip on, so the event
            // is ignored.
            if (Application.Current == null)
            {
                return;
            }
            // Invoke runs the failure tip on the UI dispatcher and blocks the calling thread until
            // it is shown, so this handler works whatever thread raises the event.
            Application.Current.Dispatcher.Invoke(() =>
            {
                MainTipsManager.CreateTopTipsFailedModel(LanguageResManager.GetResourceValue("FailedMessage_CloudLost")).TopTipsBorderVisual(true, true);
            });
        }

        /// <summary>
        /// Show User home
        /// </summary>
        public void InitUserHome()
        {
            if (Application.Current == null)
            {
                return;
            }
            // Each call builds a fresh home control and view model. Assigning it to RightControl
            // collapses the status bar and asks to hide the banner.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var homeView = new AccountHomePageControl();
                AccountHomePageControlViewModel homeViewModel = new AccountHomePageControlViewModel();
                homeView.DataContext = homeViewModel;
                RightControl = homeView;
            });
        }
        #endregion
        /// <summary>
        /// Init the main view model.
        /// </summary>
        public MainCloudViewModel()
        {
            // Picks the banner image before the instance is published. Publishing to ProgramCaches
            // replaces any view model stored there earlier.
            CreateAdvertismentImage();

            ProgramCaches.getInstence().MainCloudViewModel = this;

            // Picks the banner image again on every language change, so the banner follows the
            // current UI language.
            RadioNotification.GetInstence().LanguageUpdatedEvent += () =>
            {
                CreateAdvertismentImage();
            };
        }

        /// <summary>
        /// Matches substrings in a fixed order, and the first match wins. A name containing "fr"
        /// gets the French banner, a name containing both "de" and "es" gets the German one because
        /// "de" is tested first, and any name with no match falls back to English.
        /// </summary>
        private void CreateAdvertismentImage()
        {
            String cultureName = LanguageResManager.GetCultureDomainName();
            if (cultureName.Contains("ar"))
            {
                AdvertisementImage = LanguageResManager.GetResourceValue("ATC_Activity_Background_ar");
            }
            else if (cultureName.Contains("de"))
            {
                AdvertisementImage = LanguageResManager.GetResourceValue("ATC_Activity_Background_de");
            }
            else if (cultureName.Contains("fr"))
            {
                AdvertisementImage = LanguageResManager.GetResourceValue("ATC_Activity_Background_fr");
            }
            else if (cultureName.Contains("jp"))
            {
                AdvertisementImage = LanguageResManager.GetResourceValue("ATC_Activity_Background_jp");
            }
            else if (cultureName.Contains("es"))
            {
                AdvertisementImage = LanguageResManager.GetResourceValue("ATC_Activity_Background_es");
            }
            else
            {
                AdvertisementImage = LanguageResManager.GetResourceValue("ATC_Activity_Background_en");
            }
        }

        /// <summary>
        /// The timer is built once and then reused; after ten seconds OnWaitTime checks whether the
        /// add-cloud page is still showing.
        /// </summary>
        public void MonitorRightViewStatus()
        {
            if (_waitTimer == null)
            {
                _waitTimer = new DispatcherTimer();
                _waitTimer.Tick += OnWaitTime;
                _waitTimer.Interval = TimeSpan.FromSeconds(10);
            }
            _waitTimer.Start();
        }

        private void OnWaitTime(object sender, EventArgs e)
        {
            #region Monitor the AddCloudControl page.
            // Stopping on the first tick keeps the wait one-shot until MonitorRightViewStatus
            // starts it again.
            if (_waitTimer != null)
            {
                _waitTimer.Stop();
            }
            // The cloud list is refreshed only if the add-cloud page is still in the right pane
            // when the wait ends.
            if (RightControl is AddCloudControl)
            {
                var cache = ProgramCaches.getInstence();
                #region Update the left cloud list.
                if (cache.MenuControlVM != null)
                {
                    cache.MenuControlVM.RefreshMyCloudList();
                }
                #endregion
            }
            #endregion
        }

        private void OnAnimationTick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            AutoUpdateInfo();
        }

        public void AutoUpdateInfo()
        {
            // The update query runs on a named worker thread so the UI thread keeps running; its
            // result comes back through UpdateCompleteEvent.
            new Thread(() =>
            {
                // Each call replaces _updateVM, and the completion handler and update window both
                // read this field.
                _updateVM = new ViewModel.ChildWindowViewModel.AboutUpdateViewModel.UpdateViewModel();
                _updateVM.UpdateCompleteEvent += updateVm_UpdateCompleteEvent;
                _updateVM.AutoGetSoftwareUpdateInfo();
            })
            { Name = "UpdateInfoThread" }.Start();
        }

        private ViewModel.ChildWindowViewModel.AboutUpdateViewModel.UpdateViewModel _updateVM;
        private void updateVm_UpdateCompleteEvent(bool state)
        {
            // Unsubscribes first, so each update view model triggers this handler at most once.
            _updateVM.UpdateCompleteEvent -= updateVm_UpdateCompleteEvent;
            LogMessager.WriteInfo("Auto update program config info completed.");
            // The update window is shown only when the event reports true; otherwise only the log
            // line is written.
            if (state)
            {
                // The check was started on a worker thread, so the window is created through the
                // UI dispatcher, which owns the controls.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ChildWindowModel model = new ChildWindowModel();
                    View.ChildWindow.AboutUpdateView.UpdateControl control = new View.ChildWindow.AboutUpdateView.UpdateControl(false);
                    control.DataContext = _updateVM;
                    model.ContentControl = control;
                    model.WindowClosedEvent += result =>
                    {
                        // A false close counts as cancelling. A mandatory update shuts the
                        // application down, while an optional update just closes the window.
                        if (result == false)
                        {
                            //cancel update
                            if (_updateVM.MustUpdate)
                            {
                                Application.Current.Shutdown();
                            }
                        }
                    };
                    ChildWindowManager.GetInstance().OpenChildWindow(model,true);
                });
            }
        }

        /// <summary>
        /// Show or hide the activity advertisement.
        /// </summary>
        /// <param name="isShow"></param>
        /// <param name="isFromButton"></param>
        public void OperationAdvertisement(bool isShow, bool isFromButton = false)
        {
            // VIP accounts return before any change, so their banner visibility is never changed
            // by this method.
            if (CloudManager.UserRealInfo?.isvipaccount == true)
            {
                return;
            }
            // Once the banner is closed from the button, later page changes can no longer show or
            // hide it. The button call itself still applies its own isShow, because the flag is
            // set afterwards.
            if (!isClosedAdvertisement)
            {
                VisibilityAdvertisement = isShow ? Visibility.Visible : Visibility.Collapsed;
            }
            if (isFromButton)
            {
                isClosedAdvertisement = true;
            }
        }

        /// <summary>
        /// Set to true only by OperationAdvertisement when the call comes from the button; nothing
        /// in this class sets it back to false.
        /// </summary>
        private bool isClosedAdvertisement = false;
    }
}
