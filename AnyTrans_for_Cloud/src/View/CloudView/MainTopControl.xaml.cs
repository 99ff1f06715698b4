using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Utilities.Caches;
using AnyTrans_for_Cloud.View.ChildWindow;
using AnyTrans_for_Cloud.View.ChildWindow.AboutUpdateView;
using AnyTrans_for_Cloud.View.ChildWindow.FeedBackView;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.FeedBackViewModel;
using AnyTrans_for_Cloud.ViewModel.RightSlideViewModel;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.View.CloudView
{
    /// <summary>
    /// Top bar of the main page: the open drive, the search box, upload, the transfer list and the menu
    /// </summary>
    public partial class MainTopControl : UserControl
    {
        private DispatcherTimer tipsTimer;

        public MainTopControl()
        {
            InitializeComponent();
            // The transfer panel and its three lists bind to shared singleton collections.
            transferPanel.DataContext = SyncViewModel.GetInstance();
            uploadList.ItemsSource = CloudTransferManager.getInstence().TransferDataList;
            downloadList.ItemsSource = CloudTransferManager.getInstence().DownLoadDataList;
            historyList.ItemsSource = CloudTransferManager.getInstence().HistoryDataList;
        }

        /// <summary>
        /// Tells for a moment that items joined the transfer list (or finished downloading)
        /// </summary>
        public void OpenTransferTips(ListViewSourceTypeEnum transferType, int count)
        {
            // Marshalled to the UI thread. A download-complete type picks its own message; every
            // other type uses the general transfer message.
            Dispatcher.Invoke(new Action(() =>
            {
                string key = transferType == ListViewSourceTypeEnum.downloadComplete ? "TopControl_DownloadCompleteTips" : "TopControl_TransferTips";
                transferTips.Text = string.Format(LanguageResManager.GetResourceValue(key), count);
                transferTipsPopup.IsOpen = true;
                // One timer is created lazily and reused. Stop then Start restarts the 3 s
                // countdown, so a new tip extends the popup. The Tick handler stops the timer, so
                // it fires only once per start.
                if (tipsTimer == null)
                {
                    tipsTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
                    tipsTimer.Tick += (s, e) =>
                    {
                        tipsTimer.Stop();
                        transferTipsPopup.IsOpen = false;
                    };
                }
                tipsTimer.Stop();
                tipsTimer.Start();
            }));
        }

        private void transferBtn_Checked(object sender, RoutedEventArgs e)
        {
            SyncViewModel.GetInstance().LoadSyncTasks();
        }

        /// <summary>
        /// Chooses files on this computer and the drive folders to upload them to
        /// </summary>
        private void Upload_Click(object sender, RoutedEventArgs e)
        {
            UploadToCloudControl.Open();
        }

        /// <summary>
        /// The transfer panel's actions: pause or start every download, clear the history
        /// </summary>
        private void TransferAction_Click(object sender, RoutedEventArgs e)
        {
            CloudTransferManager transferManager = CloudTransferManager.getInstence();
            // Actions are chosen by the button's Tag string. Any other tag does nothing.
            switch ((sender as Button)?.Tag as string)
            {
                case "StopAll":
                    transferManager.OnStopAllDownloadData();
                    break;
                case "StartAll":
                    transferManager.OnStartAllDownloadData();
                    break;
                case "ClearAll":
                    transferManager.OnClearAllCommand();
                    break;
            }
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            // Unchecks the menu button first so its drop-down closes before a child window opens.
            // The item is found by the clicked button's Tag; unknown tags do nothing.
            menuBtn.IsChecked = false;
            switch ((e.OriginalSource as Button)?.Tag as string)
            {
                case "Setting":
                    ChildWindowManager.GetInstance().OpenChildWindow(new SettingControl { DataContext = new SettingViewModel() });
                    break;
                case "Language":
                    ChildWindowModel languageWindow = new ChildWindowModel();
                    languageWindow.ContentControl = new LanguageControl(languageWindow);
                    ChildWindowManager.GetInstance().OpenChildWindow(languageWindow, true);
                    break;
                case "FeedBack":
                    ChildWindowManager.GetInstance().OpenChildWindow(new SendFeedBackControl { DataContext = new SendFeedBackViewModel() }, false);
                    break;
                case "Invite":
                    ChildWindowManager.GetInstance().OpenChildWindow(new InviteEmailControl());
                    break;
                case "About":
                    ChildWindowManager.GetInstance().OpenChildWindow(new AboutControl());
                    break;
            }
        }
    }
}
