using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel;

namespace AnyTrans_for_Cloud.View.LoginView
{
    /// <summary>
    /// Two-step sign-in: asks for the authenticator code and signs in with it; bound to SigninViewModel
    /// </summary>
    public partial class GA2FASigninView : UserControl
    {
        /// <summary>
        /// Only isFALogin is kept. It decides whether the refusal tip shows on load.
        /// </summary>
        private readonly bool isCodeFailed;

        /// <summary>
        /// isFALogin: the code given before was refused
        /// </summary>
        public GA2FASigninView(bool isLoginSuccess, bool isFALogin)
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
            isCodeFailed = isFALogin;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the code box so the user can type at once.
            errorTips.Visibility = isCodeFailed ? Visibility.Visible : Visibility.Collapsed;
            codeBox.Focus();
        }

        private void Verify_Click(object sender, RoutedEventArgs e)
        {
            SigninViewModel viewModel = DataContext as SigninViewModel;
            string code = codeBox.Text.Trim();
            // An empty or all-blank code is not sent.
            if (viewModel != null && !string.IsNullOrEmpty(code))
            {
                viewModel.OnLoginCommand(code);
            }
        }

        private void codeBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Verify_Click(null, null);
            }
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = ProgramCaches.getInstence().MainWinView;
            SigninViewModel viewModel = DataContext as SigninViewModel;
            if (mainWindow != null && viewModel?.SigninViewControl != null)
            {
                // Goes back to the sign-in page the view model holds; nothing happens when it has
                // none.
                mainWindow.ControlContent = viewModel.SigninViewControl;
            }
        }
    }
}
