/*
 * Language-choice child window that reports its result through the ChildWindowModel: Save or
 * Return closes it with true, and Escape closes it with false. Keys come from the shared
 * RadioNotification hub; the handler is subscribed in the constructor and removed on Unloaded.
 */
using AnyTrans_for_Cloud.Utilities;
using CloudModernUI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ToolHelper;
using Button = System.Windows.Controls.Button;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// LanguageControl.xaml 的交互逻辑
    /// </summary>
    public partial class LanguageControl
    {
        private ChildWindowModel childWindowModel;

        public LanguageControl(ChildWindowModel childWindow)
        {
            InitializeComponent();
            childWindowModel = childWindow;
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += new RadioNotification.ChildWindowKeyDownHandler(LanguageControl_ChildWindowKeyDownEvent);
        }
        /// <summary>
        /// Both keys do nothing when no ChildWindowModel was passed in.
        /// </summary>
        void LanguageControl_ChildWindowKeyDownEvent(System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (childWindowModel != null)
                {
                    childWindowModel.OnWindowClosedEvent(false);
                }
            }
            else if (e.Key == System.Windows.Input.Key.Return)
            {
                BtnSave_Click(null, null);
            }
        }
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (childWindowModel != null)
            {
                childWindowModel.OnWindowClosedEvent(true);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate for the same instance method compares equal, so this removes the
            // handler added in the constructor and stops an unloaded control from still answering
            // keys.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent -= new RadioNotification.ChildWindowKeyDownHandler(LanguageControl_ChildWindowKeyDownEvent);
        }
    }
}
