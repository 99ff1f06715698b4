using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Model.UpdateModel;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.AboutUpdateViewModel;

namespace AnyTrans_for_Cloud.View.ChildWindow.AboutUpdateView
{
    /// <summary>
    /// Offers the newer version found by UpdateViewModel: its version, what changed, update now or later
    /// </summary>
    public partial class UpdateControl : UserControl
    {
        /// <summary>
        /// True when the user asked for the check, false for the check at start.
        /// </summary>
        private readonly bool isManualCheck;

        /// <summary>
        /// isManualCheck: asked for by the user rather than by the check at start
        /// </summary>
        public UpdateControl(bool isManualCheck)
        {
            InitializeComponent();
            // Takes the program font, which may differ from the system font.
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
            this.isManualCheck = isManualCheck;
        }

        private ReleaseLog CurrentLog
        {
            get
            {
                UpdateInfo info = (DataContext as UpdateViewModel)?.UpdateInfo;
                // Uses the release log for the current culture, else the first one; null when
                // there is none.
                return info?.ReleaseLogList?.FirstOrDefault(l => l.Language == LanguageResManager.Culture) ?? info?.ReleaseLogList?.FirstOrDefault();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateInfo info = (DataContext as UpdateViewModel)?.UpdateInfo;
            if (info != null)
            {
                txtVersion.Text = string.Format(LanguageResManager.GetResourceValue("Update_Window_Text4"), info.AppVersion);
                releaseLogList.ItemsSource = CurrentLog?.Details;
            }
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // With no url nothing opens, but the window still closes.
            string url = CurrentLog?.Url;
            if (!string.IsNullOrEmpty(url))
            {
                ToolsHelperView.OpenWebPage(url);
            }
            ChildWindowManager.GetInstance().CloseChildWindow();
        }

        /// <summary>
        /// Later; a version that must be installed ends the program
        /// </summary>
        private void Later_Click(object sender, RoutedEventArgs e)
        {
            // Only the automatic check can end the program. After a manual check, Later just
            // closes the window, even when the update is required.
            if (!isManualCheck && (DataContext as UpdateViewModel)?.MustUpdate == true)
            {
                // Returns so the child window is not closed while the application is shutting
                // down.
                Application.Current.Shutdown();
                return;
            }
            ChildWindowManager.GetInstance().CloseChildWindow();
        }
    }
}
