using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel;
using ToolHelper.AESManager;

namespace AnyTrans_for_Cloud.View.LoginView
{
    /// <summary>
    /// Sign-in page: account, password, remembered accounts, remember me; bound to SigninViewModel
    /// </summary>
    public partial class SigninView : UserControl
    {
        /// <summary>
        /// Static, so auto sign-in is tried once per process, not once per page. After a sign-out
        /// or a failed try, the page does not sign in by itself again.
        /// </summary>
        private static bool isAutoSigninTried = false;
        private bool isSettingPassword = false;

        public SigninView()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        private SigninViewModel ViewModel
        {
            get { return DataContext as SigninViewModel; }
        }

        /// <summary>
        /// Shows the view model's password in the password box and clears the error
        /// </summary>
        public void InitUserPassTextStatus()
        {
            if (ViewModel == null)
            {
                return;
            }
            // The flag stops PasswordChanged from writing the same value back into the view model.
            isSettingPassword = true;
            passwordBox.Password = ViewModel.Pass ?? "";
            isSettingPassword = false;
            ShowPasswordErrorMsg("", false, "");
        }

        public void ClosePopupMenu()
        {
            userHistoryBtn.IsChecked = false;
        }

        public void ShowPasswordErrorMsg(string errorMsg, string errorKey)
        {
            ShowPasswordErrorMsg(errorMsg, true, errorKey);
        }

        /// <summary>
        /// Shows a sign-in error; isFieldError marks the box the errorKey names (email, else password)
        /// </summary>
        public void ShowPasswordErrorMsg(string errorMsg, bool isFieldError, string errorKey)
        {
            errorTips.Text = errorMsg;
            errorTips.Visibility = string.IsNullOrEmpty(errorMsg) ? Visibility.Collapsed : Visibility.Visible;
            Brush normal = LanguageResManager.GetBrushValue("TextBoxLineColor");
            // "user" counts as an email error too; any other key marks the password box.
            bool isEmail = errorKey == "email" || errorKey == "user";
            userBorder.BorderBrush = isFieldError && isEmail ? Brushes.Red : normal;
            // The password box turns red only when there is a message, while the email box turns
            // red even with an empty message.
            passBorder.BorderBrush = isFieldError && !isEmail && !string.IsNullOrEmpty(errorMsg) ? Brushes.Red : normal;
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!isSettingPassword && ViewModel != null)
            {
                ViewModel.Pass = passwordBox.Password;
            }
        }

        private void UserItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UserModel user = (sender as FrameworkElement)?.DataContext as UserModel;
            if (user != null && ViewModel != null)
            {
                ViewModel.UserName = user.LoginName;
                // The remembered password is stored AES-256 encrypted and is decrypted to fill the
                // box.
                ViewModel.Pass = AESTool.AES256Decrypt(user.LoginPass);
                // A RememberPass above zero turns remember me off; zero or less turns it on.
                ViewModel.IsRememberMe = user.RememberPass > 0 ? false : true;
                InitUserPassTextStatus();
            }
            ClosePopupMenu();
        }

        private void CreateAccount_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = ProgramCaches.getInstence().MainWinView;
            if (ViewModel == null || mainWindow == null)
            {
                return;
            }
            if (ViewModel.SignupViewControl == null)
            {
                // The sign-up page is made once and shares this view model, so the same instance
                // is shown on every visit.
                ViewModel.SignupViewControl = new SignupView { DataContext = ViewModel };
            }
            mainWindow.ControlContent = ViewModel.SignupViewControl;
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && ViewModel != null)
            {
                ViewModel.OnLoginCommand();
            }
        }

        /// <summary>
        /// Signs in by itself once, with the remembered account, when the setting asks for it
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitUserPassTextStatus();
            SigninViewModel viewModel = ViewModel;
            if (isAutoSigninTried || viewModel == null)
            {
                return;
            }
            // Set before the setting is checked, so a page without a remembered account also uses
            // up the one try.
            isAutoSigninTried = true;
            if (SoftwareConfiguration.GetInstance().isAutoLogin && !string.IsNullOrEmpty(viewModel.UserName) && !string.IsNullOrEmpty(viewModel.Pass))
            {
                viewModel.AutoSignin = true;
                viewModel.OnLoginCommand();
            }
        }
    }
}
