using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using AnyTrans_for_Cloud.iCloud;
using AnyTrans_for_Cloud.iCloud.Model;
using AnyTrans_for_Cloud.iCloud.Operation;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using CloudManagerment;
using CloudObject;
using ToolHelper.Common;
using ToolHelper.DataBase;
using ToolHelper.FileNameTools;
using ToolHelper.Serializa;

namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel
{
    /// <summary>
    /// Browses iCloud Drive through the account's iCloud client: folders, upload, copy/cut/paste within the drive,
    /// new folder, delete, and the folder walks that download and sync use
    /// </summary>
    public class iCLoudDriveDetailViewModel : DetailBaseViewModel
    {
        public iCLoudDriveDetailViewModel(MenuCloudDataMode cloudbase)
            : base(cloudbase, cloudbase.iCloudAccount)
        {
        }

        private iCloudClient Client
        {
            get { return icloudAccount?.ICloudClient ?? menuCloudData.ICloudClient; }
        }

        public override void InitNoDataControl()
        {
            InitUploadNoDataControl(ListViewSourceTypeEnum.ListView_iCloudDetailValue, CloudEnum.iCloud);
        }

        public override void BindingToolMenuButton()
        {
            BindDriveToolButtons(ViewEnum.iCloudDetailView, "Cloud Lost, iCloudDriveDetailViewModel Click Stop.");
        }

        #region Load

        public override void RefreshData()
        {
            RefreshOpenFolder(false);
        }

        /// <summary>
        /// Shows a folder's children, listing them from iCloud the first time (signing in with the saved cookie when
        /// needed); isAnimation false loads for a tree without changing the list shown
        /// </summary>
        public override void LoadCloudData(CloudDetailEntityModel currentEntityModel, bool isAnimation = true)
        {
            if (!BeginLoadFolder(currentEntityModel, isAnimation))
            {
                return;
            }
            if (isAnimation)
            {
                // With animation the listing runs on a background thread; without it, it runs on
                // the caller's thread, so a tree load has the children in place when this returns.
                new Thread(() => LoadChildren(currentEntityModel, true)) { Name = "LoadiCloudDataThread", IsBackground = true }.Start();
            }
            else
            {
                LoadChildren(currentEntityModel, false);
            }
        }

        private void LoadChildren(CloudDetailEntityModel folder, bool isAnimation)
        {
            // Short-circuits: with no client it signs in from the saved cookie first, and the
            // folder is listed only once a client exists; a failed sign-in ends the load as
            // unsuccessful.
            bool isSucceed = (Client != null || AutoLoginCloud()) && FillChildren(folder);
            EndLoadFolder(folder, isSucceed, isAnimation, false);
        }

        /// <summary>
        /// Signs in to iCloud with the cookie saved for this account
        /// </summary>
        private bool AutoLoginCloud()
        {
            iCloudModel cookieModel = iCloudDB.getInstence().QueryiCloudUserName(menuCloudData.CloudEmail, CloudManager.UserRealInfo.loginName);
            if (cookieModel?.Cookie == null)
            {
                return false;
            }
            // The cookie is stored as UTF-8 bytes of Base64 text, so it is decoded twice; only a
            // login result of 0 counts as success.
            string cookie = Base64Helper.Base64Decode(Encoding.UTF8.GetString(cookieModel.Cookie));
            iCloudClient client = new iCloudClient();
            if (string.IsNullOrEmpty(cookie) || client.CookieCloudLogin(cookie) != 0)
            {
                return false;
            }
            // The client is stored on both holders so the Client getter finds it whichever one it
            // reads.
            if (icloudAccount != null)
            {
                icloudAccount.ICloudClient = client;
            }
            menuCloudData.ICloudClient = client;
            return true;
        }

        /// <summary>
        /// Lists a folder into its ChildFileList (the root's ids come from the drive's root details)
        /// </summary>
        private bool FillChildren(CloudDetailEntityModel folder)
        {
            int errorCode = 0;
            // Runs only until the root has its ids; after the first load the root is listed by its
            // stored Drivewsid.
            if (folder.IsRootNode && string.IsNullOrEmpty(folder.Drivewsid))
            {
                iCloudDriveContent root = SerializerHelper.DeserializeObject<iCloudDriveContent>(Client.GetiCloudDriveContent("/retrieveItemDetails", "", true, ref errorCode));
                if (root?.Items == null || root.Items.Count == 0)
                {
                    return false;
                }
                folder.Drivewsid = root.Items[0].Drivewsid;
                folder.Docwsid = root.Items[0].docwsid;
            }
            IMBiCloudDriveFolderEntity driveFolder = Client.GetDriveChild(folder.Drivewsid, ref errorCode);
            if (driveFolder?.FileItemsList == null)
            {
                return false;
            }
            List<CloudDetailEntityModel> items = driveFolder.FileItemsList.Select(CreateCloudUIModelFromWeb).ToList();
            // ChildFileList is shown in the UI, so children are added on the dispatcher thread
            // while the models are built on the calling thread.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                foreach (CloudDetailEntityModel item in items)
                {
                    item.ParentEntityNode = folder;
                    folder.ChildFileList.Add(item);
                }
            });
            folder.IsHasFolder = items.Any(i => i.IsFolder);
            return true;
        }

        /// <summary>
        /// Walks a folder for download: every file and folder under it, files with their download address, each
        /// with the local folder it goes to; folderSize adds up the files' sizes
        /// </summary>
        public void RecurveGetiCloudData(CloudDetailEntityModel folder, List<CloudDetailEntityModel> cloudData, string folderPath, ref long folderSize)
        {
            int errorCode = 0;
            // With no client or a failed listing the walk stops here, leaving whatever was
            // collected so far.
            IMBiCloudDriveFolderEntity driveFolder = Client?.GetDriveChild(folder.Drivewsid, ref errorCode);
            if (driveFolder?.FileItemsList == null)
            {
                return;
            }
            foreach (IMBiCloudDriveFileEntity iFile in driveFolder.FileItemsList)
            {
                CloudDetailEntityModel item = CreateCloudUIModelFromWeb(iFile);
                // TargetToPCPath is the folder the item lands in; a subfolder's children go one
                // level deeper, e.g. folder "a" under "D:\x" gives its children "D:\x\a".
                item.TargetToPCPath = folderPath;
                // A folder is added before its contents, so the list always runs parent before
                // children.
                cloudData.Add(item);
                if (item.IsFolder)
                {
                    RecurveGetiCloudData(item, cloudData, Path.Combine(folderPath, FileNameTool.GetValidFileName(item.FileName)), ref folderSize);
                }
                else
                {
                    item.TransferSourcePath = Client.DownloadiCloudDrive(item.Docwsid, item.Zone);
                    folderSize += item.FileSize;
                }
            }
        }

        /// <summary>
        /// Walks a folder for sync: fills folderInfo.Childrens with its files and folders (names without extension,
        /// files with their download address and the local folder they go to); size adds up the files' sizes
        /// </summary>
        public void RecurveGetiCloudNodeData(CloudDetailEntityModel folder, FileInformation folderInfo, string folderPath, ref long size)
        {
            RecurveNode(folder.Drivewsid, folder.Docwsid, folderInfo, folderPath, ref size);
        }

        private void RecurveNode(string drivewsid, string docwsid, FileInformation folderInfo, string folderPath, ref long size)
        {
            // Replaces any previous children, so a folder walked twice holds only the latest
            // listing.
            folderInfo.Childrens = new List<FileInformation>();
            int errorCode = 0;
            IMBiCloudDriveFolderEntity driveFolder = Client?.GetDriveChild(drivewsid, ref errorCode);
            if (driveFolder?.FileItemsList == null)
            {
                return;
            }
            foreach (IMBiCloudDriveFileEntity iFile in driveFolder.FileItemsList)
            {
                FileInformation info = new FileInformation
                {
                    FileName = iFile.Name,
                    data_file_extension = iFile.Extension,
                    IsFolder = iFile.Type != "file",
                    IsiCloud = true,
                    FileSize = iFile.Size,
                    FileId = iFile.Docwsid,
                    currentdriveid = iFile.Drivewsid,
                    ParentDriveId = drivewsid,
                    parentdocwsid = docwsid,
                    FilePath = folderPath,
                    share_id = iFile.Docwsid
                };
                if (info.IsFolder)
                {
                    RecurveNode(iFile.Drivewsid, iFile.Docwsid, info, Path.Combine(folderPath, FileNameTool.GetValidFileName(iFile.Name)), ref size);
                }
                else
                {
                    info.path = Client.DownloadiCloudDrive(iFile.Docwsid, iFile.Zone);
                    size += iFile.Size;
                }
                // Unlike the download walk, a folder is added to its parent only after its own
                // subtree is filled.
                folderInfo.Childrens.Add(info);
            }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Moves the selected items (or the right-clicked one) to iCloud's trash after asking
        /// </summary>
        protected override void DeleteSelected(bool isSingleCommand)
        {
            // The single command uses the right-clicked node when there is one, otherwise the
            // selection.
            List<CloudDetailEntityModel> items = isSingleCommand && SelectedFileNode != null ? new List<CloudDetailEntityModel> { SelectedFileNode } : GetSelectItems();
            if (isDeletingItems || Client == null || items.Count == 0)
            {
                return;
            }
            ConfirmDelete(items, DeleteInDrive, removeItems => ProgramCaches.getInstence().HistoryVM?.FindHistoryToDelete(removeItems));
        }

        /// <summary>
        /// Moves the items to iCloud's trash in one request, yielding the id of each one moved
        /// </summary>
        private IEnumerable<string> DeleteInDrive(List<CloudDetailEntityModel> items)
        {
            iCloudRenameGetItemsData deleteResult = Client.iCloudDriverOperationManager(new iCloudOperationInfo { operateType = iCloudOperatType.Delete, operateItems = items }) as iCloudRenameGetItemsData;
            // This is an iterator, so the delete request is sent only when the caller starts
            // enumerating; a null result yields nothing, and only items with status "ok" (any
            // case) are yielded.
            foreach (iCloudRenameGetData itemResult in deleteResult?.items ?? new List<iCloudRenameGetData>())
            {
                if (string.Equals(itemResult.status, "ok", StringComparison.OrdinalIgnoreCase))
                {
                    yield return itemResult.drivewsid;
                }
            }
        }

        /// <summary>
        /// Pastes items copied or cut in this iCloud Drive into the open folder (a copy goes through this machine)
        /// </summary>
        protected override void PasteData()
        {
            // Only items copied or cut from this same view are pasted; a copy from another view
            // leaves nothing to do.
            List<CloudDetailEntityModel> items = ProgramCaches.getInstence().CopySourceDetailBaseVM == this ? copyPastItems : null;
            if (items == null || items.Count == 0 || Client == null)
            {
                return;
            }
            bool isCut = ProgramCaches.getInstence().HotkeyOperate == HotKeyEnum.Cut;
            // The target is fixed now, so opening another folder during the paste does not
            // redirect it.
            CloudDetailEntityModel target = currentExpandedFolder;
            new Thread(() =>
            {
                FlyOutTipsModel tipsModel = MainTipsManager.CreateTopTipsModel(isCut ? FlyOutEnum.Cut : FlyOutEnum.Copy, items.Count);
                tipsModel.TopTipsBorderVisual(true, false);
                iCloudRenameGetItemsData result = isCut
                    ? Client.iCloudDriverOperationManager(new iCloudOperationInfo { operateType = iCloudOperatType.Move, operateItems = items, operateEntity = target }) as iCloudRenameGetItemsData
                    : iCloudCopyManager.CopyiCloudDriveFile(items, target, this);
                // Counts as done when at least one item came back "ok".
                bool isDone = result?.items != null && result.items.Any(i => string.Equals(i.status, "ok", StringComparison.OrdinalIgnoreCase));
                if (isCut)
                {
                    // A cut is cleared so it cannot be pasted twice; a copy stays available for
                    // further pastes.
                    copyPastItems = null;
                }
                tipsModel.UpdateTopTipsModel(isDone);
                tipsModel.TopTipsBorderVisual(false, false);
                // Marks the folder unloaded and forces a refresh so it is listed again from
                // iCloud.
                target.IsDataLoaded = false;
                isRefresh = true;
                LoadCloudData(target);
            })
            { Name = "PasteThread", IsBackground = true }.Start();
        }

        /// <summary>
        /// Creates a folder in the open folder, named by the user in its name box
        /// </summary>
        protected override void CreateFolder()
        {
            CloudDetailEntityModel parent = currentExpandedFolder;
            if (Client == null || Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                CloudDetailEntityModel folder = CreateNewFolderModel(parent, CloudEnum.iCloud);
                folder.IsModifyName = Visibility.Visible;
                folder.ModifyName = folder.FileName;
                folder.GetFileIConCommon();
                ModifyNodeModel = folder;
                // Confirming the name box is what actually creates the folder.
                folder.CommandRename = new RelayCommand(p => CommitCreateFolder(folder));
                // The placeholder goes first in the list, with its name box open for editing.
                parent.ChildFileList.Insert(0, folder);
            });
        }

        private void CommitCreateFolder(CloudDetailEntityModel folder)
        {
            folder.IsModifyName = Visibility.Collapsed;
            ModifyNodeModel = null;
            string name = folder.ModifyName?.Trim();
            // An empty or blank name drops the placeholder without any request.
            if (string.IsNullOrEmpty(name))
            {
                folder.ParentEntityNode.ChildFileList.Remove(folder);
                return;
            }
            new Thread(() =>
            {
                iCloudCreatFolderGetData result = Client.iCloudDriverOperationManager(new iCloudOperationInfo { operateType = iCloudOperatType.CreateFolder, operatename = name, drivewsid = folder.ParentEntityNode.Drivewsid }) as iCloudCreatFolderGetData;
                if (result?.folders == null || result.folders.Count == 0)
                {
                    // On failure the placeholder is removed on the UI thread and a failure tip is
                    // shown.
                    Application.Current?.Dispatcher.Invoke(() => folder.ParentEntityNode.ChildFileList.Remove(folder));
                    MainTipsManager.CreateTopTipsFailedModel(LanguageResManager.GetResourceValue("MainTopTips_operateFailedTips")).TopTipsBorderVisual(true, true);
                    return;
                }
                // Name and ids are set only after iCloud confirms; FileId takes the new folder's
                // drivewsid.
                folder.FileName = name;
                folder.FileId = result.folders[0].drivewsid;
                folder.Drivewsid = result.folders[0].drivewsid;
                folder.Docwsid = result.folders[0].docwsid;
                folder.IsCreateFolder = false;
            })
            { Name = "CreateFolderThread", IsBackground = true }.Start();
        }

        #endregion
    }
}
