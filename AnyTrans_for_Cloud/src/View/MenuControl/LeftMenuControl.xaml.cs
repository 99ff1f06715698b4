using System.Windows;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.CloudView.CloudUtilityControl;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.View.MenuControl
{
    /// <summary>
    /// The left menu: the account, home, history, favorites, shares and the drives; bound to LeftMenuControlViewModel
    /// </summary>
    public partial class LeftMenuControl : UserControl
    {
        public LeftMenuControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LeftMenuControlViewModel viewModel = DataContext as LeftMenuControlViewModel;
            if (viewModel != null)
            {
                // Set on every load, so the view model always holds the control that is shown.
                viewModel.MenuControl = this;
            }
        }

        private void Home_Click(object sender, RoutedEventArgs e)
        {
            ProgramCaches.getInstence().MainCloudViewModel?.InitUserHome();
        }

        /// <summary>
        /// Opens the photos of an iCloud account
        /// </summary>
        private void OpenICloudPhotos(MenuCloudDataMode cloud)
        {
            MainCloudViewModel mainViewModel = ProgramCaches.getInstence().MainCloudViewModel;
            if (mainViewModel == null)
            {
                return;
            }
            // Each click makes a new view model and page; nothing is reused.
            iCloudPhotoDetailViewModel photoViewModel = new iCloudPhotoDetailViewModel(cloud);
            mainViewModel.CloudDisplayName = cloud.CloudDisplayName;
            mainViewModel.CloudIcon = cloud.CloudIcon;
            // The page is bound and shown first; loading from the view model's CloudParentNode
            // starts afterwards.
            mainViewModel.RightControl = new iCoudPhotoDetailControl { DataContext = photoViewModel };
            photoViewModel.LoadCloudData(photoViewModel.CloudParentNode);
        }

        private void iCloudPhotos_Click(object sender, RoutedEventArgs e)
        {
            MenuCloudDataMode cloud = (sender as FrameworkElement)?.DataContext as MenuCloudDataMode;
            // Acts only for iCloud drives; for any other item nothing opens.
            if (cloud != null && cloud.CloudType == CloudEnum.iCloud)
            {
                OpenICloudPhotos(cloud);
            }
        }
    }
}
