using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.iCloudControlViewModel;

namespace AnyTrans_for_Cloud.View.ChildWindow.iCloudView
{
    /// <summary>
    /// Adds an iCloud account: Apple ID and password; bound to iCLoudLoginViewModel
    /// </summary>
    public partial class iCLoudLoginControl : UserControl
    {
        public iCLoudLoginControl()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        /// <summary>
        /// Shows a sign-in error; isUserNameError marks the Apple ID box, false the password box
        /// </summary>
        public void SetErrorTipData(string errorText, bool? isUserNameError)
        {
            // Sign-in results may arrive off the UI thread.
            Dispatcher.Invoke(new Action(() =>
            {
                errorTips.Text = errorText;
                errorTips.Visibility = Visibility.Visible;
                Brush normal = LanguageResManager.GetBrushValue("TextBoxLineColor");
                // true marks the Apple ID box and false the password box. Null marks neither, and
                // both go back to the normal line color.
                userNameBox.BorderBrush = isUserNameError == true ? Brushes.Red : normal;
                passwordBox.BorderBrush = isUserNameError == false ? Brushes.Red : normal;
            }));
        }

        /// <summary>
        /// The Apple ID is locked
        /// </summary>
        public void SetForbidenTipText()
        {
            // Null because a locked account is neither a name error nor a password error.
            SetErrorTipData(LanguageResManager.GetResourceValue("iCloudLogin_View_Account_Locked"), null);
        }

        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            iCLoudLoginViewModel viewModel = DataContext as iCLoudLoginViewModel;
            if (viewModel != null)
            {
                // PasswordBox.Password is not a dependency property and cannot be bound, so it is
                // copied on each change.
                viewModel.Pass = passwordBox.Password;
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            ChildWindowManager.GetInstance().CloseChildWindow();
        }
    }
}
