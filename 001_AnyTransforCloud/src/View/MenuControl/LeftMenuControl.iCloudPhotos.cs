using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.CloudView.CloudUtilityControl;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;

namespace AnyTrans_for_Cloud.View.MenuControl
{
    public partial class LeftMenuControl
    {
        partial void OpenICloudPhotos(MenuCloudDataMode cloud)
        {
            MainCloudViewModel mainViewModel = ProgramCaches.getInstence().MainCloudViewModel;
            if (mainViewModel == null)
            {
                return;
            }
            iCloudPhotoDetailViewModel photoViewModel = new iCloudPhotoDetailViewModel(cloud);
            mainViewModel.CloudDisplayName = cloud.CloudDisplayName;
            mainViewModel.CloudIcon = cloud.CloudIcon;
            mainViewModel.RightControl = new iCoudPhotoDetailControl { DataContext = photoViewModel };
            photoViewModel.LoadCloudData(photoViewModel.CloudParentNode);
        }
    }
}
