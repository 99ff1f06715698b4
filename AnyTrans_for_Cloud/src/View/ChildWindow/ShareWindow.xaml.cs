using System.Windows.Input;
using AnyTrans_for_Cloud.Utilities;
using CloudModernUI.Windows.Controls;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// Window of the share settings (ShareSettingControl as its ControlContent)
    /// </summary>
    public partial class ShareWindow : ModernWindow
    {
        public ShareWindow()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        private void ModernWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Forwards key presses to a shared notifier so the control hosted in this window can
            // react to them, such as Escape to cancel.
            RadioNotification.GetInstence().OnChildWindowKeyDown(e);
        }
    }
}
