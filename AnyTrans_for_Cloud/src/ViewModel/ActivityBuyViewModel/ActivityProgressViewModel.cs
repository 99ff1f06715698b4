/*
 * Drives the activity progress panel: four reward task cards (add cloud, invite friends, verify
 * email, install app), a VIP day summary and a free-traffic bar. The constructor builds the cards
 * and fills the texts from the cached account in CloudManager.UserRealInfo. It then listens to
 * RadioNotification for language, user-info, mail-sent and account-activated events.
 * ReloadUserDetail puts the three server-backed cards into a loading state and fetches day counts,
 * traffic and VIP limits on a worker thread, sending each card update back through the WPF
 * dispatcher. The invite count arrives later from the shared InviteFriendsViewModel through an
 * event subscription that removes itself after one call.
 */
using AnyTrans_for_Cloud.Converts;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.Events;
using AnyTrans_for_Cloud.Model.ActivityTask;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.ActivityBuy;
using CloudManagerment;
using CloudManagerment.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace AnyTrans_for_Cloud.ViewModel.ActivityBuyViewModel
{
    public class ActivityProgressViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound to the view. CreateTaskCllection appends the cards in a fixed order: add cloud,
        /// invite friends, verify email, install app.
        /// </summary>
        private ObservableCollection<ActivityTaskModel> avtivityCollection = new ObservableCollection<ActivityTaskModel>();
        /// <summary>
        /// The three cards whose values come from the server are also kept in fields, so
        /// ReloadUserDetail and the event handlers can update them directly. The install-app card
        /// can only be reached through the collection.
        /// </summary>
        private ActivityTaskModel activityAddCloud;
        private ActivityTaskModel activityInvaiteFriends;
        private ActivityTaskModel activityVerifyEmail;

        private string welcomeTitle;
        public string WelcomeTitle
        {
            get { return welcomeTitle; }
            set { welcomeTitle = value; OnPropertyChanged("WelcomeTitle"); }
        }

        private string vipTitle;
        public string VipTitle
        {
            get { return vipTitle; }
            set { vipTitle = value; OnPropertyChanged("VipTitle"); }
        }

        private string vipDescriptioin;
        public string VipDescriptioin
        {
            get { return vipDescriptioin; }
            set { vipDescriptioin = value; OnPropertyChanged("VipDescriptioin"); }
        }

        private string flowTitle;
        public string FlowTitle
        {
            get { return flowTitle; }
            set { flowTitle = value; OnPropertyChanged("FlowTitle"); }
        }

        private string flowDescription;
        public string FlowDescription
        {
            get { return flowDescription; }
            set { flowDescription = value; OnPropertyChanged("FlowDescription"); }
        }

        private bool isVipAccount;
        public bool IsVipAccount
        {
            get { return isVipAccount; }
            set { isVipAccount = value; OnPropertyChanged("IsVipAccount"); }
        }

        /// <summary>
        /// Collapsed for VIP accounts and Visible otherwise; set by
        /// RadioNotification_UserInfoUpdatedEvent.
        /// </summary>
        private Visibility visibilityUpgrade;
        public Visibility VisibilityUpgrade
        {
            get { return visibilityUpgrade; }
            set { visibilityUpgrade = value; OnPropertyChanged("VisibilityUpgrade"); }
        }

        /// <summary>
        /// Percentage of free traffic still left, from 0 to 100, computed in
        /// ActivityProgressViewModel_LanguageUpdatedEvent.
        /// </summary>
        private double progressAccountFlow;
        public double ProgressAccountFlow
        {
            get { return progressAccountFlow; }
            set { progressAccountFlow = value; OnPropertyChanged("ProgressAccountFlow"); }
        }

        public ObservableCollection<ActivityTaskModel> AvtivityCollection
        {
            get { return avtivityCollection; }
            set { avtivityCollection = value; OnPropertyChanged("AvtivityCollection"); }
        }

        private ICommand upgradeCommand;
        public ICommand UpgradeCommand
        {
            get { return upgradeCommand; }
            set { upgradeCommand = value; OnPropertyChanged("UpgradeCommand"); }
        }

        /// <summary>
        /// The cards must exist before the refresh handlers run. Both handlers are also called once
        /// directly, so the bound texts and VIP state are filled before any event fires.
        /// </summary>
        public ActivityProgressViewModel()
        {
            this.UpgradeCommand = new RelayCommand((p) => { OnUpgradeCommand(); });
            CreateTaskCllection();
            ActivityProgressViewModel_LanguageUpdatedEvent();
            RadioNotification_UserInfoUpdatedEvent();
            RadioNotification radioEvent = RadioNotification.GetInstence();
            radioEvent.LanguageUpdatedEvent += new RadioNotification.LanguageUpdatedHandler(ActivityProgressViewModel_LanguageUpdatedEvent);
            radioEvent.UserInfoUpdatedEvent += new RadioNotification.UserInfoUpdatedHandle(RadioNotification_UserInfoUpdatedEvent);
            radioEvent.SendActivityAccountMailEvent += new RadioNotification.SendActivityAccountMailHandle(RadioNotification_SendActivityAccountMailEvent);
            radioEvent.AccountActivitiedEvent += new RadioNotification.AccountActivitiedHandle(RadioNotification_AccountActivitiedEvent);
        }

        /// <summary>
        /// Refreshes the three server-backed cards, the traffic and the VIP state. Each card first
        /// shows its loading indicator. The worker thread then replaces the indicator with the day
        /// count once that card's own request returns, so the cards finish independently.
        /// </summary>
        public void ReloadUserDetail()
        {
            if (activityAddCloud != null)
            {
                activityAddCloud.LoadActive = true;
                activityAddCloud.LoadDayVisibility = Visibility.Visible;
                activityAddCloud.DaysVisibility = Visibility.Collapsed;
            }
            if (this.activityInvaiteFriends != null)
            {
                activityInvaiteFriends.LoadActive = true;
                activityInvaiteFriends.LoadDayVisibility = Visibility.Visible;
                activityInvaiteFriends.DaysVisibility = Visibility.Collapsed;
            }
            if (this.activityVerifyEmail != null)
            {
                activityVerifyEmail.LoadActive = true;
                activityVerifyEmail.LoadDayVisibility = Visibility.Visible;
                activityVerifyEmail.DaysVisibility = Visibility.Collapsed;
            }
            // When MenuControlVM is null, the ?. chain yields null, which is not equal to 0, so
            // the add-more text is used. Only a cloud list known to be empty shows the new-cloud
            // text.
            if (ProgramCaches.getInstence().MenuControlVM?.MyCloudList.Count == 0)
            {
                activityAddCloud.taskButtonTextKey = "TopControl_NewCloud";
                this.activityAddCloud.TaskButtonText = LanguageResManager.GetResourceValue("TopControl_NewCloud");
            }
            else
            {
                activityAddCloud.taskButtonTextKey = "ActivityTask_Button_AddMore";
                this.activityAddCloud.TaskButtonText = LanguageResManager.GetResourceValue("ActivityTask_Button_AddMore");
            }

            // Network calls run off the UI thread. Every change to a bound card goes through
            // Dispatcher.Invoke, which blocks this thread until the UI has applied it, so the card
            // updates happen in the order written.
            Thread thread = new Thread(new ThreadStart(delegate
            {
                Utilities.Caches.CloudTransferManager.getInstence().CheckTryOutStatus();
                AddCloudAward addCloudAward = CloudManager.GetPromotionAddCloud();
                // Application.Current is null once the application has shut down, so the thread
                // stops here instead of dispatching.
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (addCloudAward != null)
                    {
                        // A null award shows 0 days instead of leaving the card in its loading
                        // state.
                        this.activityAddCloud.DayValue = addCloudAward.days;
                        this.activityAddCloud.TaskDescription = string.Format(LanguageResManager.GetResourceValue("ActivityProgress_Day1"), addCloudAward.days);
                    }
                    else
                    {
                        this.activityAddCloud.TaskDescription = string.Format(LanguageResManager.GetResourceValue("ActivityProgress_Day1"), 0);
                    }
                    activityAddCloud.LoadActive = false;
                    activityAddCloud.LoadDayVisibility = Visibility.Collapsed;
                    activityAddCloud.DaysVisibility = Visibility.Visible;
                }));
                ActivateEmailStatus activateEmail = CloudManager.GetPromotionActivateEmail();
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (activateEmail != null)
                    {
                        // Verifying the email is worth a fixed 5 days: is_active equal to the
                        // string "true" gives 5, and any other value gives 0.
                        this.activityVerifyEmail.DayValue = activateEmail.is_active == "true" ? 5 : 0;
                        this.activityVerifyEmail.TaskDescription = string.Format(LanguageResManager.GetResourceValue("ActivityProgress_Day1"), activityVerifyEmail.DayValue);
                    }
                    else
                    {
                        this.activityVerifyEmail.TaskDescription = string.Format(LanguageResManager.GetResourceValue("ActivityProgress_Day1"), 0);
                    }
                    activityVerifyEmail.LoadActive = false;
                    activityVerifyEmail.LoadDayVisibility = Visibility.Collapsed;
                    activityVerifyEmail.DaysVisibility = Visibility.Visible;
                }));

                // The invite count is delivered later to InviteFriendsVM_LoadInviteFriendsEvent. A
                // newly created view model starts loading in its own constructor, so it only needs
                // the subscription; an existing one is asked to load again.
                ProgramCaches programCaches = ProgramCaches.getInstence();
                if (programCaches.InviteFriendsVM == null)
                {
                    programCaches.InviteFriendsVM = new InviteFriendsViewModel();
                    programCaches.InviteFriendsVM.LoadInviteFriendsEvent += InviteFriendsVM_LoadInviteFriendsEvent;
                }
                else
                {
                    programCaches.InviteFriendsVM.LoadInviteFriendsEvent += InviteFriendsVM_LoadInviteFriendsEvent;
                    programCaches.InviteFriendsVM.LoadInviteFriends();
                }
                if (CloudManager.UserRealInfo != null)
                {
                    UserDetailModel detailModel = CloudManager.UserRealInfo.DetailModel;
                    // The detail model is created when missing, so the traffic and VIP values
                    // below have a place to be stored for
                    // ActivityProgressViewModel_LanguageUpdatedEvent to read.
                    if (detailModel == null)
                    {
                        detailModel = new UserDetailModel();
                        CloudManager.UserRealInfo.DetailModel = detailModel;
                    }
                    TrafficeModel tfModel = CloudManager.GetUserFreeTraffic();
                    if (tfModel != null && CloudManager.UserRealInfo != null)
                    {
                        detailModel.traffic_total = tfModel.traffic_total;
                        detailModel.traffic_used = tfModel.traffic_used;
                    }
                    VIPLimitModel vipModel = CloudManager.GetUserVIPLimit();
                    if (vipModel != null && CloudManager.UserRealInfo != null)
                    {
                        detailModel.vip_expires_at = vipModel.vip_expires_at;
                        detailModel.vip_days = vipModel.vip_days;
                        // VIP status follows the day count: any positive vip_days makes the
                        // account VIP, and 0 clears it.
                        CloudManager.UserRealInfo.isvipaccount = vipModel.vip_days > 0 ? true : false;
                    }
                    // Once the cached account is updated, the VIP flags, the menu's user head
                    // image and info, and all computed texts are refreshed from it.
                    RadioNotification_UserInfoUpdatedEvent();
                    if (programCaches.MenuControlVM != null)
                    {
                        programCaches.MenuControlVM.LoadUserHeadImage();
                        programCaches.MenuControlVM.LeftMenuControlViewModel_UserInfoUpdatedEvent();
                    }
                    ActivityProgressViewModel_LanguageUpdatedEvent();
                }
            }));
            thread.Name = "ReloadUserDetailThread";
            thread.Start();
        }

        /// <summary>
        /// Receives the number of activated invitees. It unsubscribes itself first, so each
        /// subscription made in ReloadUserDetail yields at most one callback.
        /// </summary>
        private void InviteFriendsVM_LoadInviteFriendsEvent(int activateCount)
        {
            ProgramCaches programCaches = ProgramCaches.getInstence();
            if (programCaches.InviteFriendsVM != null)
            {
                programCaches.InviteFriendsVM.LoadInviteFriendsEvent -= InviteFriendsVM_LoadInviteFriendsEvent;
            }
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Each activated friend is worth 5 days, so 3 activated friends show 15. The
                // button switches to the invite-more text only when at least one friend is
                // activated.
                this.activityInvaiteFriends.DayValue = activateCount * 5;
                if (activateCount > 0)
                {
                    this.activityInvaiteFriends.taskButtonTextKey = "ActivityTask_Button_InviteMore";
                    this.activityInvaiteFriends.TaskButtonText = LanguageResManager.GetResourceValue("ActivityTask_Button_InviteMore");
                }
                this.activityInvaiteFriends.TaskDescription = string.Format(LanguageResManager.GetResourceValue("ActivityProgress_Day1"), this.activityInvaiteFriends.DayValue);
                activityInvaiteFriends.LoadActive = false;
                activityInvaiteFriends.LoadDayVisibility = Visibility.Collapsed;
                activityInvaiteFriends.DaysVisibility = Visibility.Visible;
            }));
        }

        private void OnUpgradeCommand()
        {
            OpenWebHeper.GetInstance().OpenFormalBuyPlan();
        }

        /// <summary>
        /// After the activation mail is sent successfully, the verify-email button switches to the
        /// check-mailbox text. A failed send leaves the button unchanged.
        /// </summary>
        private void RadioNotification_SendActivityAccountMailEvent(bool isSuccess)
        {
            if (isSuccess)
            {
                ActivityTaskModel taskModel = AvtivityCollection.FirstOrDefault(p => p.TaskType == ActivityTaskEnum.VerifyEmail);
                if (taskModel != null)
                {
                    taskModel.taskButtonTextKey = "HomeView_CheckedMailBox";
                    taskModel.TaskButtonText = LanguageResManager.GetResourceValue("HomeView_CheckedMailBox");
                }
            }
        }

        private void RadioNotification_UserInfoUpdatedEvent()
        {
            if (CloudManager.UserRealInfo != null)
            {
                this.IsVipAccount = CloudManager.UserRealInfo.isvipaccount;
                if (CloudManager.UserRealInfo.isvipaccount)
                {
                    this.VisibilityUpgrade = Visibility.Collapsed;
                }
                else
                {
                    this.VisibilityUpgrade = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Also serves as the general refresh for all computed texts, because it reads the cached
        /// account again on every call. With no detail model, every value stays 0.
        /// </summary>
        private void ActivityProgressViewModel_LanguageUpdatedEvent()
        {
            // If no user is cached, the nickname argument is null and formats as empty text.
            WelcomeTitle = string.Format(LanguageResManager.GetResourceValue("ActivityProgress_Welcome"), CloudManager.UserRealInfo?.nickname);
            int vipDayValue = 0;
            string vipDescriptio = "";
            long flowUsedValue = 0;
            long flowTotalValue = 0;
            if (CloudManager.UserRealInfo?.DetailModel != null)
            {
                vipDayValue = CloudManager.UserRealInfo.DetailModel.vip_days;
                flowUsedValue = CloudManager.UserRealInfo.DetailModel.traffic_used;
                flowTotalValue = CloudManager.UserRealInfo.DetailModel.traffic_total;
                // Used traffic is clamped to the total, so the remaining percentage cannot drop
                // below 0.
                if (flowUsedValue > flowTotalValue)
                {
                    flowUsedValue = flowTotalValue;
                }
            }
            // A zero total would divide by zero. In that case the bar keeps its previous value and
            // only the description is set, with "0".
            if (flowTotalValue != 0)
            {
                // The bar shows what is left, not what is used: 3 GB used of 10 GB gives 100 - 30
                // = 70.
                ProgressAccountFlow = 100 - ((double)flowUsedValue / flowTotalValue * 100);
                FlowDescription = string.Format(LanguageResManager.GetResourceValue("ActivityProgress_FreeFlowDescription1"), ToolsHelperView.GetByteGB(flowUsedValue), ToolsHelperView.GetByteGB(flowTotalValue));
            }
            else
            {
                FlowDescription = string.Format(LanguageResManager.GetResourceValue("ActivityProgress_FreeFlowDescription"), "0");
            }
            // Day counts of 2 or more use the ActivityProgress_VipTitleDescription1 text, and 0 or
            // 1 use ActivityProgress_VipTitleDescription. Either text is then formatted with the
            // day count.
            if (vipDayValue > 1)
            {
                vipDescriptio = LanguageResManager.GetResourceValue("ActivityProgress_VipTitleDescription1");
            }
            else
            {
                vipDescriptio = LanguageResManager.GetResourceValue("ActivityProgress_VipTitleDescription");
            }
            VipDescriptioin = string.Format(vipDescriptio, vipDayValue);
            VipTitle = LanguageResManager.GetResourceValue("ActivityProgress_VipTitle");
            FlowTitle = LanguageResManager.GetResourceValue("ActivityProgress_FlowTitle");
        }

        /// <summary>
        /// Marks the verify-email card as completed when the account is reported as activated.
        /// </summary>
        private void RadioNotification_AccountActivitiedEvent()
        {
            ActivityTaskModel taskModel = AvtivityCollection.FirstOrDefault(p => p.TaskType == ActivityTaskEnum.VerifyEmail);
            if (taskModel != null)
            {
                taskModel.TaskCompletedVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Builds the four cards and adds them to AvtivityCollection. Each key field is set to the
        /// same resource key as the text resolved beside it. The day values of the three
        /// server-backed cards are left for ReloadUserDetail to fill.
        /// </summary>
        private void CreateTaskCllection()
        {
            activityAddCloud = new ActivityTaskModel();
            activityAddCloud.TaskType = ActivityTaskEnum.AddCloud;
            activityAddCloud.taskTitleKey = "ActivityTask_AddCloud_Title";
            activityAddCloud.taskDescriptionKey = "ActivityProgress_Day1";
            activityAddCloud.taskButtonTextKey = "ActivityTask_Button_AddMore";
            activityAddCloud.TaskTitle = LanguageResManager.GetResourceValue("ActivityTask_AddCloud_Title");
            activityAddCloud.TaskButtonText = LanguageResManager.GetResourceValue("ActivityTask_Button_AddMore");
            activityAddCloud.ButtonClick = new RelayCommand(new Action<object>(delegate (object p)
            {
                OnButtonClick(activityAddCloud);
            }));
            activityAddCloud.TaskImage = LanguageResManager.GetResourceValue("ATC_ActivityTask_AddCloud");
            // Same empty-list check as in ReloadUserDetail: only a cloud list known to be empty
            // switches to the new-cloud text.
            if (ProgramCaches.getInstence().MenuControlVM?.MyCloudList.Count == 0)
            {
                activityAddCloud.taskButtonTextKey = "TopControl_NewCloud";
                activityAddCloud.TaskButtonText = LanguageResManager.GetResourceValue("TopControl_NewCloud");
            }
            AvtivityCollection.Add(activityAddCloud);

            activityInvaiteFriends = new ActivityTaskModel();
            activityInvaiteFriends.TaskType = ActivityTaskEnum.InviteFriends;
            activityInvaiteFriends.taskTitleKey = "ActivityTask_Invite_Title";
            activityInvaiteFriends.taskDescriptionKey = "ActivityProgress_Day1";
            activityInvaiteFriends.taskButtonTextKey = "ActivityTask_Button_Invite";
            activityInvaiteFriends.TaskTitle = LanguageResManager.GetResourceValue("ActivityTask_Invite_Title");
            activityInvaiteFriends.TaskButtonText = LanguageResManager.GetResourceValue("ActivityTask_Button_Invite"); ;
            activityInvaiteFriends.ButtonClick = new RelayCommand(new Action<object>(delegate (object p)
            {
                OnButtonClick(activityInvaiteFriends);
            }));
            activityInvaiteFriends.TaskImage = LanguageResManager.GetResourceValue("ATC_ActivityTask_Invite");
            AvtivityCollection.Add(activityInvaiteFriends);

            activityVerifyEmail = new ActivityTaskModel();
            activityVerifyEmail.TaskType = ActivityTaskEnum.VerifyEmail;
            activityVerifyEmail.taskTitleKey = "ActivityTask_Verfily_Title";
            activityVerifyEmail.taskDescriptionKey = "ActivityProgress_Day1";
            activityVerifyEmail.taskCompletedTextKey = "ActivityTask_Completed_Verify";
            // When ProgramCaches records that the activation mail was already sent, the button
            // shows the check-mailbox text. OnButtonClick reads the same flag to choose its
            // action.
            if (ProgramCaches.getInstence().IsHadSendActivityEmail)
            {
                activityVerifyEmail.taskButtonTextKey = "HomeView_CheckedMailBox";
                activityVerifyEmail.TaskButtonText = LanguageResManager.GetResourceValue("HomeView_CheckedMailBox");
            }
            else
            {
                activityVerifyEmail.taskButtonTextKey = "ActivityTask_Button_Verify";
                activityVerifyEmail.TaskButtonText = LanguageResManager.GetResourceValue("ActivityTask_Button_Verify");
            }
            activityVerifyEmail.TaskTitle = LanguageResManager.GetResourceValue("ActivityTask_Verfily_Title");
            activityVerifyEmail.TaskCompletedText = LanguageResManager.GetResourceValue("ActivityTask_Completed_Verify");
            activityVerifyEmail.ButtonClick = new RelayCommand(new Action<object>(delegate (object p)
            {
                OnButtonClick(activityVerifyEmail);
            }));
            // An account that is already active shows the card as completed from the start.
            if (CloudManager.UserRealInfo?.active == "true")
            {
                activityVerifyEmail.TaskCompletedVisibility = Visibility.Visible;
            }
            activityVerifyEmail.TaskImage = LanguageResManager.GetResourceValue("ATC_ActivityTask_Verify");
            AvtivityCollection.Add(activityVerifyEmail);

            // The install-app card has a fixed value of 5 days, starts as completed and gets no
            // ButtonClick command.
            ActivityTaskModel activityInstallApp = new ActivityTaskModel();
            activityInstallApp.TaskType = ActivityTaskEnum.InstallApp;
            activityInstallApp.taskTitleKey = "ActivityTask_Install_Title";
            activityInstallApp.taskDescriptionKey = "ActivityProgress_Day1";
            activityInstallApp.taskCompletedTextKey = "ActivityTask_Completed_Install";
            activityInstallApp.DayValue = 5;
            activityInstallApp.TaskTitle = LanguageResManager.GetResourceValue("ActivityTask_Install_Title");
            activityInstallApp.TaskDescription = string.Format(LanguageResManager.GetResourceValue("ActivityProgress_Day1"), activityInstallApp.DayValue);
            activityInstallApp.TaskCompletedText = LanguageResManager.GetResourceValue("ActivityTask_Completed_Install");
            activityInstallApp.TaskCompletedVisibility = Visibility.Visible;
            activityInstallApp.TaskImage = LanguageResManager.GetResourceValue("ATC_ActivityTask_Install");
            AvtivityCollection.Add(activityInstallApp);
        }


        /// <summary>
        /// Guards against repeated clicks on any card. The first click raises the count to 1 and
        /// proceeds; later clicks raise it past 1 and return, until the branch that handled the
        /// click resets it to 0.
        /// </summary>
        private int clickCount = 0;
        private void OnButtonClick(ActivityTaskModel activityTaskModel)
        {
            if (++clickCount > 1)
            {
                return;
            }
            ProgramCaches programCaches = ProgramCaches.getInstence();
            switch (activityTaskModel.TaskType)
            {
                case ActivityTaskEnum.AddCloud:
                    // The add-cloud and invite branches finish synchronously, so they reset the
                    // counter right away.
                    programCaches.MenuControlVM?.OnAddCloudCommand(false);
                    clickCount = 0;
                    break;
                case ActivityTaskEnum.InviteFriends:
                    if (programCaches.MainCloudViewModel != null)
                    {
                        if (programCaches.InviteFriendsVM == null)
                        {
                            programCaches.InviteFriendsVM = new InviteFriendsViewModel();
                        }
                        // A new control is created on each click, but it is bound to the shared
                        // InviteFriendsVM, so the list and its loading state are kept between
                        // visits.
                        InviteFriendsControl inviteFriendsControl = new InviteFriendsControl();
                        inviteFriendsControl.DataContext = programCaches.InviteFriendsVM;
                        programCaches.MainCloudViewModel.RightControl = inviteFriendsControl;
                    }
                    clickCount = 0;
                    break;
                // The mail work runs on a background thread, so clickCount is reset only when that
                // thread finishes. Clicks made while it runs are ignored.
                case ActivityTaskEnum.VerifyEmail:
                    Thread thread = new Thread(new ThreadStart(delegate
                    {
                        if (programCaches.IsHadSendActivityEmail)
                        {
                            programCaches.MainCloudView?.ActivatedAccount_Click(null, null);
                        }
                        else
                        {
                            // The flag is set only on a confirmed success. A null view or a failed
                            // send leaves it false, so the next click tries to send again.
                            bool? isSuccess = programCaches.MainCloudView?.StartActivateAccount();
                            if (isSuccess == true)
                            {
                                programCaches.IsHadSendActivityEmail = true;
                            }
                        }
                        clickCount = 0;
                    }));
                    thread.IsBackground = true;
                    thread.Name = "ActivityAccountThread2";
                    thread.Start();
                    break;
                default:
                    break;
            }
        }
    }
}
