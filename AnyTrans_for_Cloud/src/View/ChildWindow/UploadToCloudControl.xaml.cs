using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.TransferManager;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.View.ChildWindow
{
    /// <summary>
    /// Chooses the drive folders to upload files of this computer to; bound to UploadToCloudViewModel
    /// </summary>
    public partial class UploadToCloudControl : UserControl
    {
        public UploadToCloudControl()
        {
            InitializeComponent();
            this.FontFamily = ProgramCaches.getInstence().GlobalFont;
        }

        /// <summary>
        /// Asks for the files, then for the folders, and uploads the files to each folder chosen
        /// </summary>
        public static void Open()
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog { Multiselect = true };
            // If the file dialog is cancelled, no folder window opens.
            if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            List<string> files = fileDialog.FileNames.ToList();
            UploadToCloudViewModel viewModel = new UploadToCloudViewModel();
            // The choice is read right after this call, so this relies on the call returning only
            // when the window is closed.
            ChildWindowManager.GetInstance().OpenChildWindow(new UploadToCloudControl { DataContext = viewModel });
            // Null means the window was closed without choosing a folder.
            if (viewModel.SelectTargetList == null)
            {
                return;
            }
            foreach (CloudDetailEntityModel target in viewModel.SelectTargetList)
            {
                // There is one tip per folder, each with the full file count. For example, 3 files
                // sent to 2 folders give two tips of 3.
                ProgramCaches.getInstence().MainCloudView?.MainTopControl?.OpenTransferTips(ListViewSourceTypeEnum.Upload, files.Count);
                // Each folder gets its own manager and the same file list.
                new UploadCloudDataManager().UploadCloudData(files, target, target.CloudIdentifyId, target.CloudType);
            }
        }

        /// <summary>
        /// Lists a folder of the tree when it is opened
        /// </summary>
        private void TreeView_Expanded(object sender, RoutedEventArgs e)
        {
            SyncFilesControl.LoadExpandedFolder(e);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            ChildWindowManager.GetInstance().CloseChildWindow();
        }
    }
}
