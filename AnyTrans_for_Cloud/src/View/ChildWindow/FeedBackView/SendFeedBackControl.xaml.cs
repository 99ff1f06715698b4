/*
 * Handles the feedback dialog's view events and passes the real work to the SendFeedBackViewModel
 * found in DataContext. On load, the control gives itself to the model and subscribes to the
 * shared child-window key notification. Escape then acts like Cancel and Enter acts like Submit.
 * Unloading removes that subscription. Double-clicking an uploaded item shows its file in
 * Explorer.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.FeedBackViewModel;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Model;
using System.Diagnostics;
using System.IO;


namespace AnyTrans_for_Cloud.View.ChildWindow.FeedBackView
{
    /// <summary>
    /// SendFeedBackControl.xaml 的交互逻辑
    /// </summary>
    public partial class SendFeedBackControl : UserControl
    {
        public SendFeedBackControl()
        {
            InitializeComponent();
            // Unsubscribing on unload stops the notification singleton from holding this control
            // and from routing keys to it after it closes.
            Unloaded += (s, args) => RadioNotification.GetInstence().ChildWindowKeyDownEvent -= new RadioNotification.ChildWindowKeyDownHandler(SettingControl_ChildWindowKeyDownEvent);
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Copies the grid's new height onto the control, so the control grows or shrinks with
            // its content.
            Height = e.NewSize.Height;
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            SendFeedBackViewModel model = DataContext as SendFeedBackViewModel;
            if (model != null)
            {
                // While a log upload is running, Cancel stops the upload and leaves the dialog
                // open; otherwise it closes the dialog.
                if (!model.isUploadLog)
                {
                    ChildWindowManager.GetInstance().CloseChildWindow();
                }
                else {
                    model.CancelSubmitLog();
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SendFeedBackViewModel model = DataContext as SendFeedBackViewModel;
            // Gives the model a reference back to this view so it can reach the control.
            if (model != null) model.SendFeedBackView = this;
            themeTBox.Focus();
            themeTBox.Select(themeTBox.Text.Length, 0);//保证输入时，光标在文字末尾
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
            // Removing before adding keeps a single subscription even if Loaded fires more than
            // once, because delegates with the same target and method compare equal.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent -= new RadioNotification.ChildWindowKeyDownHandler(SettingControl_ChildWindowKeyDownEvent);
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += new RadioNotification.ChildWindowKeyDownHandler(SettingControl_ChildWindowKeyDownEvent);
        }
        private void SettingControl_ChildWindowKeyDownEvent(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Null arguments are fine because both click handlers ignore sender and args.
                cancelBtn_Click(null, null);
            }
            else if (e.Key == Key.Return)
            {
                sumitBtn_Click(null, null);
            }
        }

        private void sumitBtn_Click(object sender, RoutedEventArgs e)
        {
            SendFeedBackViewModel model = DataContext as SendFeedBackViewModel;
            if (model != null)
            {
                model.SubmitFeedBack();
            }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            ChildWindowManager.GetInstance().CloseChildWindow();
        }
        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FeedBackEntityModel model = uploadList.SelectedItem as FeedBackEntityModel;
            if (model != null) {
                // Files that no longer exist are skipped silently.
                if (File.Exists(model.UploadPath))
                {
                    // The "/select," argument makes Explorer open the containing folder with this
                    // file highlighted.
                    Process.Start("Explorer", string.Format("/select,{0}", model.UploadPath));
                }
            }
        }
    }
}
