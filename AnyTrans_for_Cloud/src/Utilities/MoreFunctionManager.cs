using System;
using System.Collections.Generic;
using System.Windows;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.TransferManager;
using AnyTrans_for_Cloud.View.ChildWindow;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 列表项的更多功能：分享、下载到电脑
    /// </summary>
    public static class MoreFunctionManager
    {
        /// <summary>
        /// 打开分享窗口；isModify 时修改已有的分享
        /// </summary>
        public static void ShareCloudData(CloudDetailEntityModel cloudDetail, bool isModify = false)
        {
            // Without a WPF Application there is no dispatcher to show the window on, so nothing
            // opens.
            if (cloudDetail == null || Application.Current == null)
            {
                return;
            }
            // ShowDialog is modal inside a synchronous Invoke, so the caller is blocked until the
            // share window closes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ShareWindow shareWindow = new ShareWindow();
                ShareSettingControl shareControl = new ShareSettingControl(cloudDetail, isModify);
                shareControl.shareWindowObject = shareWindow;
                shareWindow.ControlContent = shareControl;
                Window owner = Application.Current.MainWindow;
                // WPF throws when Owner is set to a window that has never been shown, so an owner
                // is set only while the main window is visible.
                if (owner != null && owner.IsVisible)
                {
                    shareWindow.Owner = owner;
                }
                shareWindow.ShowDialog();
            }));
        }

        /// <summary>
        /// 下载到电脑：设置为每次询问时选择文件夹，否则存到设置的文件夹
        /// </summary>
        public static void DownLoadToPC(CloudDetailEntityModel cloudDetail)
        {
            if (cloudDetail == null)
            {
                return;
            }
            string folder = ChooseSaveFolder();
            // An empty folder means the user cancelled, and nothing is exported.
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }
            new ExportCloudDataManager().ExportCloudData(new List<CloudDetailEntityModel> { cloudDetail }, folder);
        }

        /// <summary>
        /// The folder to download to: the one the settings give, or the one the user picks when the settings say to ask
        /// or give none; empty when the user cancels
        /// </summary>
        public static string ChooseSaveFolder()
        {
            SoftwareConfiguration config = SoftwareConfiguration.GetInstance();
            string folder = config.fileSavePath;
            // The dialog opens when the settings say to ask or hold no folder. It starts at the
            // saved path.
            if (config.isAlwaysQuerySavePath || string.IsNullOrEmpty(folder))
            {
                // With no Application the result is empty, which callers treat as a cancel.
                folder = Application.Current == null ? "" : Application.Current.Dispatcher.Invoke(() => ToolsHelperView.FolderChooseDialog(config.fileSavePath));
            }
            return folder;
        }
    }
}
