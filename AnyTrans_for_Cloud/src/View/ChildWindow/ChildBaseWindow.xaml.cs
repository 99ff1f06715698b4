/*
 * Base child window that applies the global font, gives a ChildBaseViewModel content a reference
 * back to itself, and forwards every key press to RadioNotification. Child controls subscribe to
 * that singleton's ChildWindowKeyDownEvent.
 */
using AnyTrans_for_Cloud.ViewModel;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using CloudModernUI.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AnyTrans_for_Cloud.Utilities;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// ChildBaseWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChildBaseWindow : ModernWindow
    {
        public ChildBaseWindow()
        {
            InitializeComponent();
        }

        private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
            // The back-reference is set only when ControlContent is a ChildBaseViewModel.
            if (ControlContent != null && ControlContent is ChildBaseViewModel)
            {
                (ControlContent as ChildBaseViewModel).ChildWindow = this;
            }
        }

        private void ModernWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Forwarding here is how the child controls receive Enter and Escape.
            RadioNotification.GetInstence().OnChildWindowKeyDown(e);
        }

        /// <summary>
        /// Must be called explicitly. It sets the title and icon from language resources.
        /// </summary>
        public void SetWindowTitle()
        {
            this.Title = AnyTrans_for_Cloud.Utilities.LanguageResManager.GetResourceValue("ProductName");
            this.Icon = AnyTrans_for_Cloud.Utilities.LanguageResManager.GetImageSourceValue("ATC_Sync_ChildWindowIcon");
        }
    }
}
