using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.TransferManager;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.CustomControl;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using CloudManagerment;

namespace AnyTrans_for_Cloud.View.CloudView
{
    /// <summary>
    /// The main page after sign-in: the left menu, the top bar and the page on the right; bound to MainCloudViewModel
    /// </summary>
    public partial class MainCloudControl : UserControl
    {
        /// <summary>
        /// Loaded can fire each time the control re-enters the visual tree. This guard makes
        /// InitControl and the head-image load run once.
        /// </summary>
        private bool isInitialized = false;

        public MainCloudControl()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
            // The preparing-transfer border binds to the shared PrepareTransferDataManager
            // instance.
            prepareBorder.DataContext = PrepareTransferDataManager.getInstence();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainCloudViewModel viewModel = DataContext as MainCloudViewModel;
            if (!isInitialized && viewModel != null)
            {
                isInitialized = true;
                viewModel.InitControl();
                // The active flag is compared as the string "true". Any other value, or missing
                // user info, leaves the activation reminder shown.
                if (CloudManager.UserRealInfo?.active == "true")
                {
                    viewModel.VisibilityActivateEmail = Visibility.Collapsed;
                }
                ProgramCaches.getInstence().MenuControlVM?.LoadUserHeadImage();
            }
        }

        /// <summary>
        /// Slides a tip in at the top of the right side
        /// </summary>
        public void OpenTopTipsBorder(bool isOpen, FlyOutTipsModel flyModel)
        {
            // The tip starts 20 above its place and slides to a zero margin over 200 ms. HoldEnd
            // keeps it there. Its Tag holds the id that CloseTopTipsBorder matches.
            Dispatcher.Invoke(new Action(() =>
            {
                FlyOutControl flyControl = new FlyOutControl { Tag = flyModel.TopTipsGuid, DataContext = flyModel, Margin = new Thickness(0, -20, 0, 0) };
                flyGrid.Children.Add(flyControl);
                flyControl.BeginAnimation(MarginProperty, new ThicknessAnimation(new Thickness(0), TimeSpan.FromMilliseconds(200), FillBehavior.HoldEnd));
            }));
        }

        /// <summary>
        /// Slides out and removes the tip of that id
        /// </summary>
        public void CloseTopTipsBorder(string guidStr)
        {
            // Only the first tip with a matching id is closed. It is removed in the animation's
            // Completed handler, after the loop has ended, so the collection is not changed while
            // being enumerated.
            Dispatcher.Invoke(new Action(() =>
            {
                foreach (UIElement child in flyGrid.Children)
                {
                    FlyOutControl flyControl = child as FlyOutControl;
                    if (flyControl != null && flyControl.Tag?.ToString() == guidStr)
                    {
                        ThicknessAnimation animation = new ThicknessAnimation(new Thickness(0, -20, 0, 0), TimeSpan.FromMilliseconds(200), FillBehavior.HoldEnd);
                        animation.Completed += (s, e) => flyGrid.Children.Remove(flyControl);
                        flyControl.BeginAnimation(MarginProperty, animation);
                        break;
                    }
                }
            }));
        }

        /// <summary>
        /// Sends the account's activation mail and tells whether it went
        /// </summary>
        public bool StartActivateAccount()
        {
            // VerifyAccount runs on the calling thread. Only the tip is marshalled to the UI
            // thread, so callers on the UI thread are blocked until it returns.
            bool isSent = CloudManager.VerifyAccount();
            RadioNotification.GetInstence().OnSendActivityAccountMail(isSent);
            string message = LanguageResManager.GetResourceValue(isSent ? "HomeView_CheckedMailBox" : "MainTopTips_operateFailedTips");
            Application.Current?.Dispatcher.Invoke(new Action(() =>
            {
                FlyOutTipsModel tipsModel = isSent ? MainTipsManager.CreateTopTipsModel(FlyOutEnum.Other, 0, message) : MainTipsManager.CreateTopTipsFailedModel(message);
                if (isSent)
                {
                    tipsModel.UpdateTopTipsModel(true);
                }
                tipsModel.TopTipsBorderVisual(true, true);
            }));
            return isSent;
        }

        /// <summary>
        /// Checks whether the account has been activated; hides the reminder if so, else sends the mail again
        /// </summary>
        public void ActivatedAccount_Click(object sender, RoutedEventArgs e)
        {
            // The refresh and any mail sending run on a background thread so the UI stays
            // responsive. IsBackground keeps the thread from holding the process open at exit.
            new Thread(() =>
            {
                // User info is refreshed first, so the activation check reads the server's current
                // state.
                CloudManager.RefreshUserInfo();
                if (CloudManager.UserRealInfo?.active == "true")
                {
                    Application.Current?.Dispatcher.Invoke(new Action(() =>
                    {
                        MainCloudViewModel viewModel = ProgramCaches.getInstence().MainCloudViewModel;
                        if (viewModel != null)
                        {
                            viewModel.VisibilityActivateEmail = Visibility.Collapsed;
                        }
                        RadioNotification.GetInstence().OnAccountActivitied();
                    }));
                }
                else
                {
                    StartActivateAccount();
                }
            })
            { Name = "ActivateAccountThread", IsBackground = true }.Start();
        }

        private void Advertisement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OpenWebHeper.GetInstance().OpenActivityBuy();
        }

        private void CloseAdvertisement_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as MainCloudViewModel)?.OperationAdvertisement(false, true);
        }
    }
}
