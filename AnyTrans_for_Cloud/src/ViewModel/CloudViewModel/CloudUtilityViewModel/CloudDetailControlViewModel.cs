using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.ChildWindow;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using CloudManagerment;
using CloudObject;
using CloudObject.EventHandler;
using CloudObject.Model;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel
{
    /// <summary>
    /// Browses one drive: its folders page by page, upload, drop import, copy/cut/paste, move, rename, new folder, delete
    /// </summary>
    public class CloudDetailControlViewModel : DetailBaseViewModel
    {
        /// <summary>
        /// Items asked for per page of a folder listing.
        /// </summary>
        private const int PageLimit = 100;

        /// <summary>
        /// A folder being listed: the search that pages it, the signal of its last page and whether the drive failed
        /// </summary>
        private class PendingSearch
        {
            public SearchCloudDrive Search;
            public ManualResetEvent Done = new ManualResetEvent(false);
            public bool IsError;
        }

        private readonly Dictionary<CloudDetailEntityModel, PendingSearch> searching = new Dictionary<CloudDetailEntityModel, PendingSearch>();

        public CloudDetailControlViewModel(MenuCloudDataMode cloudbase)
            : base(cloudbase, null)
        {
            CloudManager.SearchCallback += CloudManager_SearchCallback;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // The handler on the static event is removed, so a disposed instance no longer
            // receives search callbacks.
            CloudManager.SearchCallback -= CloudManager_SearchCallback;
        }

        public override void InitNoDataControl()
        {
            InitUploadNoDataControl(ListViewSourceTypeEnum.ListView_DetailViewValue, CloudParentNode?.CloudType ?? CloudEnum.UnKnown);
        }

        public override void BindingToolMenuButton()
        {
            BindDriveToolButtons(ViewEnum.DetailView, "Cloud Lost, CloudDetailViewModel Click Stop.");
        }

        #region Load

        public override void RefreshData()
        {
            RefreshOpenFolder(true);
        }

        /// <summary>
        /// Shows a folder's children, listing them from the drive the first time; isAnimation false loads for a tree
        /// without changing the list shown
        /// </summary>
        public override void LoadCloudData(CloudDetailEntityModel currentEntityModel, bool isAnimation = true)
        {
            if (!BeginLoadFolder(currentEntityModel, isAnimation))
            {
                return;
            }
            new Thread(() =>
            {
                bool isSucceed = SearchChildren(currentEntityModel);
                EndLoadFolder(currentEntityModel, isSucceed, isAnimation, true);
            })
            { Name = "LoadCloudDataThread", IsBackground = true }.Start();
        }

        /// <summary>
        /// Fills a folder of the move tree: lists it when it has not been listed, then shows its sub-folders
        /// </summary>
        public void LoadCurrentChildNodeData(CloudDetailEntityModel detailEntityModel)
        {
            ThreadPool.QueueUserWorkItem(p =>
            {
                // IsLoadingData keeps a second expansion from starting another listing. A failed
                // listing leaves IsDataLoaded false, so the next expansion retries.
                if (detailEntityModel.IsFolder && !detailEntityModel.IsDataLoaded && !detailEntityModel.IsLoadingData)
                {
                    detailEntityModel.IsLoadingData = true;
                    detailEntityModel.IsDataLoaded = SearchChildren(detailEntityModel);
                    detailEntityModel.IsLoadingData = false;
                }
                // Application.Current is null while the app shuts down; the list is then left as
                // is.
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Rebuilt on the UI thread, with folders only, because only a folder can be a
                    // move target.
                    detailEntityModel.CouldMoveDataList.Clear();
                    foreach (CloudDetailEntityModel item in detailEntityModel.ChildFileList.Where(c => c.IsFolder))
                    {
                        detailEntityModel.CouldMoveDataList.Add(item);
                    }
                });
            });
        }

        /// <summary>
        /// Lists a folder through CloudManager, every page, into its ChildFileList; false when the drive answered with an error
        /// </summary>
        private bool SearchChildren(CloudDetailEntityModel folder)
        {
            PendingSearch pending = new PendingSearch();
            pending.Search = new SearchCloudDrive
            {
                CloudId = CloudParentNode.CloudIdentifyId,
                SearchText = string.IsNullOrEmpty(folder.FileId) ? "root" : folder.FileId,
                Limit = PageLimit,
                SearchFolder = folder
            };
            // Cleared first because every page is appended, never replaced.
            Application.Current?.Dispatcher.Invoke(() => folder.ChildFileList.Clear());
            lock (searching)
            {
                // The entry is registered before the search starts, so a callback that arrives at
                // once still finds its folder. Entries are keyed by the folder object.
                searching[folder] = pending;
            }
            CloudManager.Search(pending.Search);
            // Blocks until the callback signals the last page or an error. Both callers run this
            // on a worker thread, and the callback adds each page through the dispatcher.
            pending.Done.WaitOne();
            lock (searching)
            {
                searching.Remove(folder);
            }
            return !pending.IsError;
        }

        private void CloudManager_SearchCallback(SearchEventHandler model)
        {
            CloudDetailEntityModel folder = model?.SearchFolder as CloudDetailEntityModel;
            PendingSearch pending;
            lock (searching)
            {
                // The event is static and shared, so callbacks for text searches, and for folders
                // this instance is not listing, are ignored here. The lock covers only the lookup.
                if (folder == null || model.FromSearchText || !searching.TryGetValue(folder, out pending))
                {
                    return;
                }
            }
            if (model.FileList != null && model.FileList.Count > 0 && Application.Current != null)
            {
                List<CloudDetailEntityModel> items = model.FileList.Where(f => f != null).Select(CreateCloudUIModelFromWeb).ToList();
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (CloudDetailEntityModel item in items)
                    {
                        item.ParentEntityNode = folder;
                        folder.ChildFileList.Add(item);
                    }
                });
                // Invoke is synchronous, so this count includes the page just added.
                folder.IsHasFolder = folder.ChildFileList.Any(c => c.IsFolder);
            }
            // A later page is fetched by sending the same SearchCloudDrive again. Done is set only
            // after the last page or an error.
            if (model.IsNextPage && !model.IsError)
            {
                CloudManager.Search(pending.Search);
                return;
            }
            // IsError is written before Set, so the waiting thread reads it after WaitOne returns.
            pending.IsError = model.IsError;
            pending.Done.Set();
        }

        #endregion

        #region Operations

        /// <summary>
        /// Deletes the selected items (or the right-clicked one) after asking, and takes them off history and favorites
        /// </summary>
        protected override void DeleteSelected(bool isSingleCommand)
        {
            // Ignored while an earlier delete is still running.
            if (isDeletingItems)
            {
                return;
            }
            // The context command acts on the right-clicked item; otherwise the current selection
            // is used.
            List<CloudDetailEntityModel> items = isSingleCommand && SelectedFileNode != null ? new List<CloudDetailEntityModel> { SelectedFileNode } : GetSelectItems();
            if (items.Count == 0)
            {
                return;
            }
            ConfirmDelete(items, DeleteInDrive, RemoveFromHistoryAndFavorite);
        }

        /// <summary>
        /// Deletes the items through CloudManager one by one, yielding the id of each one deleted
        /// </summary>
        private IEnumerable<string> DeleteInDrive(List<CloudDetailEntityModel> items)
        {
            foreach (CloudDetailEntityModel item in items)
            {
                if (CloudManager.Delete(CloudParentNode.CloudIdentifyId, item.FileId, item.IsFolder))
                {
                    yield return item.FileId;
                }
            }
        }

        /// <summary>
        /// Pastes the copied or cut items into the open folder: in the same drive by the drive's own copy or move,
        /// from another drive through this machine (a cut deletes the source once copied)
        /// </summary>
        protected override void PasteData()
        {
            DetailBaseViewModel source = ProgramCaches.getInstence().CopySourceDetailBaseVM;
            List<CloudDetailEntityModel> items = source?.copyPastItems;
            // Items copied from an iCloud Drive view are not pasted here.
            if (items == null || items.Count == 0 || source is iCLoudDriveDetailViewModel)
            {
                return;
            }
            bool isCut = ProgramCaches.getInstence().HotkeyOperate == HotKeyEnum.Cut;
            // Captured before the thread starts, so navigating away during the paste does not
            // change the destination.
            CloudDetailEntityModel target = currentExpandedFolder;
            string targetId = string.IsNullOrEmpty(target.FileId) ? "root" : target.FileId;
            string cloudId = CloudParentNode.CloudIdentifyId;
            new Thread(() =>
            {
                FlyOutTipsModel tipsModel = MainTipsManager.CreateTopTipsModel(isCut ? FlyOutEnum.Cut : FlyOutEnum.Copy, items.Count);
                tipsModel.TopTipsBorderVisual(true, false);
                int succeed = 0;
                foreach (CloudDetailEntityModel item in items)
                {
                    FileInformation file = ToFileInformation(item);
                    bool isDone;
                    if (item.CloudIdentifyId == cloudId)
                    {
                        // MoveFile and CopyFile return a non-empty id on success.
                        isDone = !string.IsNullOrEmpty(isCut ? CloudManager.MoveFile(cloudId, file, targetId, item.IsFolder) : CloudManager.CopyFile(cloudId, file, targetId));
                    }
                    else
                    {
                        // Sync2Cloud returns 0 on success. For a cut, the source is deleted only
                        // after the copy succeeded.
                        isDone = CloudManager.Sync2Cloud(item.CloudIdentifyId, cloudId, file, targetId, Guid.NewGuid().ToString()) == 0;
                        if (isDone && isCut)
                        {
                            CloudManager.Delete(item.CloudIdentifyId, item.FileId, item.IsFolder);
                        }
                    }
                    if (isDone)
                    {
                        succeed++;
                        if (isCut)
                        {
                            source.RemoveUIFileList(item.FileId);
                        }
                    }
                }
                if (isCut)
                {
                    // After a cut, the list is dropped so a second paste cannot repeat it. A copy
                    // keeps it for further pastes.
                    source.copyPastItems = null;
                }
                // Reported as done when at least one item succeeded.
                tipsModel.UpdateTopTipsModel(succeed > 0);
                tipsModel.TopTipsBorderVisual(false, false);
                ReloadFolder(target);
            })
            { Name = "PasteThread", IsBackground = true }.Start();
        }

        /// <summary>
        /// Moves the selected items to the folder chosen in the move window
        /// </summary>
        protected override void MoveData()
        {
            List<CloudDetailEntityModel> items = GetSelectItems();
            if (items.Count == 0 || Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                ChildWindowModel windowModel = new ChildWindowModel();
                MoveFileControl moveControl = new MoveFileControl(windowModel) { DataContext = this };
                windowModel.ContentControl = moveControl;
                windowModel.WindowClosedEvent += result =>
                {
                    CloudDetailEntityModel target = moveControl.selectFolder;
                    // Moving an item into itself is refused.
                    if (!result || target == null || items.Contains(target))
                    {
                        return;
                    }
                    new Thread(() =>
                    {
                        FlyOutTipsModel tipsModel = MainTipsManager.CreateTopTipsModel(FlyOutEnum.Move, items.Count);
                        tipsModel.TopTipsBorderVisual(true, false);
                        int succeed = 0;
                        string targetId = string.IsNullOrEmpty(target.FileId) ? "root" : target.FileId;
                        foreach (CloudDetailEntityModel item in items)
                        {
                            if (!string.IsNullOrEmpty(CloudManager.MoveFile(CloudParentNode.CloudIdentifyId, ToFileInformation(item), targetId, item.IsFolder)))
                            {
                                succeed++;
                                RemoveUIFileList(item.FileId);
                            }
                        }
                        // Marks the target unlisted so its next expansion lists it again with the
                        // moved items.
                        target.IsDataLoaded = false;
                        tipsModel.UpdateTopTipsModel(succeed > 0);
                        tipsModel.TopTipsBorderVisual(false, false);
                    })
                    { Name = "MoveThread", IsBackground = true }.Start();
                };
                // Fills the tree root before the window opens, so the move window has folders to
                // show.
                LoadCurrentChildNodeData(CloudParentNode);
                ChildWindowManager.GetInstance().OpenChildWindow(windowModel, true);
            });
        }

        /// <summary>
        /// Adds a new folder at the top of the list, named by the user in its name box
        /// </summary>
        protected override void CreateFolder()
        {
            if (Application.Current == null)
            {
                return;
            }
            CloudDetailEntityModel parent = currentExpandedFolder;
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only a placeholder in the list. The drive folder is created when the rename is
                // committed.
                CloudDetailEntityModel folder = CreateNewFolderModel(parent, CloudParentNode.CloudType);
                folder.GetFileIConCommon();
                parent.ChildFileList.Insert(0, folder);
                StartRename(folder);
            });
        }

        /// <summary>
        /// Opens an item's name box; its rename command renames it (or creates the new folder) in the drive
        /// </summary>
        protected override void StartRename(CloudDetailEntityModel item)
        {
            if (item == null)
            {
                return;
            }
            ModifyNodeModel = item;
            item.ModifyName = item.FileName;
            item.IsModifyName = Visibility.Visible;
            item.CommandRename = new RelayCommand(p => CommitRename(item));
        }

        private void CommitRename(CloudDetailEntityModel item)
        {
            item.IsModifyName = Visibility.Collapsed;
            ModifyNodeModel = null;
            string newName = item.ModifyName?.Trim();
            // An empty or unchanged name cancels a rename. A new folder is still created under its
            // default name, and an emptied name discards it.
            if (string.IsNullOrEmpty(newName) || (newName == item.FileName && !item.IsCreateFolder))
            {
                if (item.IsCreateFolder)
                {
                    item.ParentEntityNode?.ChildFileList.Remove(item);
                }
                return;
            }
            string cloudId = CloudParentNode.CloudIdentifyId;
            new Thread(() =>
            {
                if (item.IsCreateFolder)
                {
                    string parentId = string.IsNullOrEmpty(item.ParentEntityNode?.FileId) ? "root" : item.ParentEntityNode.FileId;
                    string folderId = CloudManager.CreateFolder(cloudId, parentId, newName);
                    if (string.IsNullOrEmpty(folderId))
                    {
                        // The placeholder is removed so the list does not show a folder the drive
                        // lacks.
                        Application.Current?.Dispatcher.Invoke(() => item.ParentEntityNode?.ChildFileList.Remove(item));
                        MainTipsManager.CreateTopTipsFailedModel(LanguageResManager.GetResourceValue("MainTopTips_operateFailedTips")).TopTipsBorderVisual(true, true);
                        return;
                    }
                    // The placeholder takes the drive's id, and IsCreateFolder is cleared so later
                    // renames go through ReNameFile.
                    item.FileId = folderId;
                    item.IsCreateFolder = false;
                    item.FileName = newName;
                }
                else if (!string.IsNullOrEmpty(CloudManager.ReNameFile(cloudId, item.FileId, newName, item.IsFolder)))
                {
                    item.FileName = newName;
                }
                else
                {
                    MainTipsManager.CreateTopTipsFailedModel(LanguageResManager.GetResourceValue("MainTopTips_operateFailedTips")).TopTipsBorderVisual(true, true);
                }
            })
            { Name = "RenameThread", IsBackground = true }.Start();
        }

        private void ReloadFolder(CloudDetailEntityModel folder)
        {
            // Cleared so LoadCloudData lists the folder again instead of showing cached children.
            folder.IsDataLoaded = false;
            // Only the open folder is reloaded now; any other folder relists when it is next
            // opened.
            if (folder == currentExpandedFolder)
            {
                isRefresh = true;
                LoadCloudData(folder);
            }
        }

        private static FileInformation ToFileInformation(CloudDetailEntityModel item)
        {
            return new FileInformation
            {
                FileId = item.FileId,
                FileName = item.FileName,
                IsFolder = item.IsFolder,
                FileSize = item.FileSize,
                ParentId = item.ParentID,
                DropboxId = item.DocumentId,
                FilePath = item.SysFilePath
            };
        }

        private static void RemoveFromHistoryAndFavorite(List<string> removeItems)
        {
            ProgramCaches caches = ProgramCaches.getInstence();
            caches.HistoryVM?.FindHistoryToDelete(removeItems);
            caches.FavoriteVM?.FindFavoriteToDelete(removeItems);
        }

        #endregion
    }
}
