using System.Windows;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel;

namespace AnyTrans_for_Cloud.View.LoginView
{
    /// <summary>
    /// Create-account page: email, password and its confirmation; bound to SigninViewModel
    /// </summary>
    public partial class SignupView : UserControl
    {
        public SignupView()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        private SigninViewModel ViewModel
        {
            get { return DataContext as SigninViewModel; }
        }

        /// <summary>
        /// Shows an error under the field errorKey names (email, password, confirmpass); isFieldError clears the others
        /// </summary>
        public void SetPasswordErrorTips(string errorKey, string errorMessage, bool isFieldError)
        {
            // A field error clears the other tips first, so only one shows. Otherwise earlier tips
            // stay visible.
            if (isFieldError)
            {
                ClearTips();
            }
            // Any key other than email or password goes to the confirmation tip.
            TextBlock tips = errorKey == "email" ? emailTips : errorKey == "password" ? passwordTips : confirmTips;
            tips.Text = errorMessage;
            tips.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Empties the form after the account was created
        /// </summary>
        public void CleanRegData()
        {
            // PasswordBox.Password is not a dependency property, so the boxes are cleared here.
            // Their PasswordChanged handlers then empty RegPass and RegConfirmPass.
            passwordBox.Password = "";
            confirmBox.Password = "";
            if (ViewModel != null)
            {
                ViewModel.Email = "";
            }
            ClearTips();
        }

        private void ClearTips()
        {
            emailTips.Visibility = Visibility.Collapsed;
            passwordTips.Visibility = Visibility.Collapsed;
            confirmTips.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Each change is copied into the view model by hand, because Password cannot be bound.
        /// </summary>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.RegPass = passwordBox.Password;
            }
        }

        private void confirmBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.RegConfirmPass = confirmBox.Password;
            }
        }

        private void Signin_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = ProgramCaches.getInstence().MainWinView;
            if (mainWindow != null && ViewModel?.SigninViewControl != null)
            {
                mainWindow.ControlContent = ViewModel.SigninViewControl;
            }
        }
    }
}
