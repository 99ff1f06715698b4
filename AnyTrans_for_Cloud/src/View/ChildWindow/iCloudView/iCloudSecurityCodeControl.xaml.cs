using System;
using System.Windows;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.iCloudControlViewModel;

namespace AnyTrans_for_Cloud.View.ChildWindow.iCloudView
{
    /// <summary>
    /// The Apple ID's two-factor code; bound to iCLoudLoginViewModel
    /// </summary>
    public partial class iCloudSecurityCodeControl : UserControl
    {
        public iCloudSecurityCodeControl()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        /// <summary>
        /// Tells why the code was refused
        /// </summary>
        public void LoginFailedTips(int errorCode)
        {
            // Any code not listed shows the general tip.
            string key;
            switch (errorCode)
            {
                case -3:
                    key = "iCloudLogin_View_codeTips1";
                    break;
                case -4:
                    key = "iCloudLogin_View_codeTips2";
                    break;
                case -5:
                    key = "iCloudLogin_View_codeTips3";
                    break;
                case 423:
                    key = "iCloudLogin_View_Input_Toomany_ErrorCode";
                    break;
                default:
                    key = "iCloudLogin_View_codeTips5";
                    break;
            }
            // The key is picked on the calling thread; only the text is set on the UI thread.
            Dispatcher.Invoke(new Action(() =>
            {
                errorTips.Text = LanguageResManager.GetResourceValue(key);
                errorTips.Visibility = Visibility.Visible;
            }));
        }

        private void Verify_Click(object sender, RoutedEventArgs e)
        {
            iCLoudLoginViewModel viewModel = DataContext as iCLoudLoginViewModel;
            // Trimmed so that spaces around a pasted code are not sent.
            string code = codeBox.Text.Trim();
            if (viewModel == null)
            {
                return;
            }
            // An empty code shows the same tip as -3 and makes no sign-in call.
            if (string.IsNullOrEmpty(code))
            {
                LoginFailedTips(-3);
                return;
            }
            // Hides the previous error before the new attempt.
            errorTips.Visibility = Visibility.Collapsed;
            viewModel.OnLoginCommand(code);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            ChildWindowManager.GetInstance().CloseChildWindow();
        }
    }
}
