using System;
using System.Windows;
using AnyTrans_for_Cloud.iCloud;
using AnyTrans_for_Cloud.LoadingWinControl;
using AnyTrans_for_Cloud.View.CloudView;
using AnyTrans_for_Cloud.ViewModel.ActivityBuyViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 全局缓存中的窗口、视图与视图模型
    /// </summary>
    public partial class ProgramCaches
    {
        /// <summary>
        /// At most one overlay exists at a time; the field holds the one currently shown.
        /// </summary>
        private LoadingOverlay loadingOverlay;

        public MainWindow MainWinView { get; set; }
        public MainCloudControl MainCloudView { get; set; }
        public MainCloudViewModel MainCloudViewModel { get; set; }
        public LeftMenuControlViewModel MenuControlVM { get; set; }
        public HistoryViewModel HistoryVM { get; set; }
        public FavoriteViewModel FavoriteVM { get; set; }
        public ShareDataDetailViewModel ShareDetailVM { get; set; }
        public InviteFriendsViewModel InviteFriendsVM { get; set; }

        /// <summary>
        /// 复制或剪切的来源列表
        /// </summary>
        public DetailBaseViewModel CopySourceDetailBaseVM { get; set; }

        /// <summary>
        /// 在主界面右侧内容上显示或关闭加载动画
        /// </summary>
        public void ControlLoadingView(bool isShow)
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // Any existing overlay is stopped first, so repeated show calls never stack
                // overlays. A hide call does only this step.
                if (loadingOverlay != null)
                {
                    loadingOverlay.StopLoadingOverlay();
                    loadingOverlay = null;
                }
                // If MainCloudView has not been set yet, a show request only clears the old
                // overlay.
                if (isShow && MainCloudView != null)
                {
                    loadingOverlay = new LoadingOverlay(MainCloudView.rightBorder, MainCloudView.rightBorder);
                }
            }));
        }

        /// <summary>
        /// 取已添加的 iCloud 网盘的客户端
        /// </summary>
        public iCloudClient GetAppleiCloudClient(string cloudId)
        {
            // Returns null when the menu view model is not set yet or has no entry for cloudId.
            MenuCloudDataMode menuItem = MenuControlVM?.GetCloudBaseData(cloudId);
            return menuItem?.ICloudClient;
        }
    }
}
