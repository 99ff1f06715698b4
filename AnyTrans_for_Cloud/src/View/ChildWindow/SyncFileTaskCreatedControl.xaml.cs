/*
 * Shows the result panel inside a child window after a file sync task is created, filling its
 * image and texts from language resources according to the code passed to the constructor. Escape,
 * reported through a shared notifier, and the close button both close the child window, while the
 * traffic button opens a purchase page.
 */
using AnyTrans_for_Cloud.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// SyncFileTaskCreatedControl.xaml 的交互逻辑
    /// </summary>
    public partial class SyncFileTaskCreatedControl : UserControl
    {

        public SyncFileTaskCreatedControl(int ret)
        {
            InitializeComponent();
            // CreateView must run after InitializeComponent, because the Part_ elements it fills
            // exist only once the XAML is loaded.
            CreateView(ret);
            // Escape arrives through the shared notifier's event, not through this control's own
            // key events.
            RadioNotification.GetInstence().ChildWindowKeyDownEvent += new RadioNotification.ChildWindowKeyDownHandler(SyncFileTaskCreatedControl_ChildWindowKeyDownEvent);
        }

        void SyncFileTaskCreatedControl_ChildWindowKeyDownEvent(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                ChildWindowManager.GetInstance().CloseChildWindow();   
            }
        }

        private void CreateView(int ret)
        {
            // Only 2 and 3 change the view; any other value leaves the XAML's initial content.
            switch (ret)
            {
                case 2:
                    CreateDefault();
                    break;
                case 3:
                    CreateFast();
                    break;
                default:
                    break;
            }
        }

        private void CreateDefault()
        {
            Part_IMG.Source = LanguageResManager.GetImageSourceValue("ATC_SyncTaskCreated_Default");
            Part_Title.Text = LanguageResManager.GetResourceValue("SyncFileTaskCreatedTtile_Default");
            Part_Tip.Text = LanguageResManager.GetResourceValue("SyncFileTaskCreatedTtile_DefaultTip");
            Part_Close.Content = LanguageResManager.GetResourceValue("Button_Close");
            Part_GetTraffic.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Unlike CreateDefault, this keeps Part_Close's content and Part_GetTraffic's visibility
        /// as the XAML sets them.
        /// </summary>
        private void CreateFast()
        {
            Part_IMG.Source = LanguageResManager.GetImageSourceValue("ATC_SyncTaskCreated_FastLocal");
            Part_Title.Text = LanguageResManager.GetResourceValue("SyncFileTaskCreatedTtile_Fast");
            Part_Tip.Text = LanguageResManager.GetResourceValue("SyncFileTaskCreatedTtile_FastTip");
        }

        private void Part_Close_Click(object sender, RoutedEventArgs e)
        {
             ChildWindowManager.GetInstance().CloseChildWindow();   
        }

        private void Part_GetTraffic_Click(object sender, RoutedEventArgs e)
        {
            OpenWebHeper.GetInstance().OpenFormalBuyTraffic();
        }
    }
}
