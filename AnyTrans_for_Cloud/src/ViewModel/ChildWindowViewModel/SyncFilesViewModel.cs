/*
 * Drives the child window where the user picks a source cloud or source items and a target folder
 * for a cloud-to-cloud sync. One constructor lists every connected cloud, or the current cloud's
 * checked items when opened from a cloud detail view; the other takes a detail view's checked or
 * selected items as the source. Both fill the source and target trees from cached per-cloud detail
 * view models, creating and caching any that are missing. The command's CanExecute is polled and
 * fixes selectedSource as a side effect. OnCommandNextStep then builds a SyncResquestModel. For
 * iCloud it starts the sync and closes the window; otherwise it slides to a SyncFileTaskControl,
 * which needs viewControl to be set.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AnyTrans_for_Cloud.Caches;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.ChildWindow;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using ToolHelper.Common;
using SyncCloudLib.CloudSync.Enums;
using SyncCloudLib.CloudSync.Model;
using ToolHelper.SysLog;
using System.Threading;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;

#endregion

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel {
    /// <summary>
    /// Exposes the source tree, target tree and chosen source items to the view, and the source and
    /// target cloud nodes picked so far.
    /// </summary>
    public class SyncFilesViewModel : ViewModelBase {
        #region Constructed

        /// <summary>
        /// The hosting control. It must be assigned after construction: LoginiCloud uses it to
        /// build iCloud trees, and OnCommandNextStep uses it to animate to the task panel.
        /// </summary>
        public SyncFilesControl viewControl;

        /// <summary>
        /// Lists every connected cloud, or lists the checked cloud's current items when
        /// isFromCloudDetail is true. isResetSource clears existing check states first.
        /// isHasSelected makes only already-checked items count as chosen, ignoring the highlighted
        /// ones.
        /// </summary>
        public SyncFilesViewModel(bool isFromCloudDetail, bool isResetSource, bool isHasSelected) {
            this.isFromCloud = true;
            this.CreateSyncList(isFromCloudDetail, isResetSource, isHasSelected);
        }

        /// <summary>
        /// Takes the source items from the given detail view and offers every other cloud as a
        /// target.
        /// </summary>
        public SyncFilesViewModel(DetailBaseViewModel detailBaseView) {
            this.isFromCloud = false;
            CreateOtherCloudSyncList(detailBaseView);
        }

        #endregion

        #region Data

        /// <summary>
        /// Set by CanExecute, by ResetSelectTips (cleared when nothing is chosen) and by
        /// CreateOtherCloudSyncList; OnCommandNextStep does nothing while it is null.
        /// </summary>
        public CloudDetailEntityModel selectedSource;
        /// <summary>
        /// The next step only proceeds when this is non-null; FindSyncList's target mode writes it
        /// to the first checked node it meets.
        /// </summary>
        public CloudDetailEntityModel selectedTarget;
        private List<string> targetList = new List<string>();
        private ObservableCollection<CloudDetailEntityModel> _sourceCloudList;
        /// <summary>
        /// Decides how CanExecute picks the source. When true, the first checked root is re-read on
        /// every poll. When false, the source fixed by CreateOtherCloudSyncList is kept; if that
        /// source is null, the flag flips to true.
        /// </summary>
        private bool isFromCloud = true;

        private ObservableCollection<CloudDetailEntityModel> _targetCloudList;
        private ICommand _commandNextStep;
        /// <summary>
        /// Explicitly chosen source items. When this is non-empty, it replaces any tree-based
        /// selection in OnCommandNextStep.
        /// </summary>
        private ObservableCollection<CloudDetailEntityModel> _chooseSourceList = new ObservableCollection<CloudDetailEntityModel>();

        public ObservableCollection<CloudDetailEntityModel> SourceCloudList {
            get { return _sourceCloudList; }
            set { _sourceCloudList = value; }
        }

        public ObservableCollection<CloudDetailEntityModel> TargetCloudList {
            get { return _targetCloudList; }
            set { _targetCloudList = value; }
        }

        /// <summary>
        /// Raises change notification because the list is swapped as a whole in
        /// CreateOtherCloudSyncList.
        /// </summary>
        public ObservableCollection<CloudDetailEntityModel> ChooseSourceList {
            get { return _chooseSourceList; }
            set {
                _chooseSourceList = value;
                OnPropertyChanged("ChooseSourceList");
            }
        }

        /// <summary>
        /// Each read builds a fresh RelayCommand, so the value stored by the setter is never
        /// returned.
        /// </summary>
        public ICommand CommandNextStep {
            get {
                return new RelayCommand(p => { this.OnCommandNextStep(); }, OnCommandNextStepCanExecute);
            }
            set { _commandNextStep = value; }
        }

        /// <summary>
        /// Collapsed whenever explicit source items exist, so the user sees a count description
        /// instead of the source tree.
        /// </summary>
        private Visibility _visibilityLeftTree = Visibility.Visible;

        public Visibility VisibilityLeftTree {
            get { return _visibilityLeftTree; }
            set {
                _visibilityLeftTree = value;
                OnPropertyChanged("VisibilityLeftTree");
            }
        }

        private string _sourceListDescription = LanguageResManager.GetResourceValue("SyncFilesControl_SourceTitle");

        public string SourceListDescription {
            get { return _sourceListDescription; }
            set {
                _sourceListDescription = value;
                OnPropertyChanged("SourceListDescription");
            }
        }

        /// <summary>
        /// When true, the button reads Start rather than Next, because an iCloud source or target
        /// makes OnCommandNextStep start the sync directly.
        /// </summary>
        public bool IsSelectSourceCloud {
            get {
                return this.isSelectSourceCloud;
            }
            set {
                this.isSelectSourceCloud = value;
            }
        }

        public bool IsSelectTargetCloud {
            get {
                return this.isSelectTargetCloud;
            }
            set {
                this.isSelectTargetCloud = value;
            }
        }

        private bool isSelectSourceCloud = false;
        private bool isSelectTargetCloud = false;
        /// <summary>
        /// Counts entries into OnCommandNextStep, so a second call made before the first finishes
        /// returns at once; the count is reset to zero at the end.
        /// </summary>
        private int clickCount = 0;
        private string nextStepText = LanguageResManager.GetResourceValue("Button_Next");
        public string NextStepText {
            get {
                return nextStepText;
            }
            set {
                nextStepText = value;
                OnPropertyChanged("NextStepText");
            }
        }
        /// <summary>
        /// Made visible by both list builders when no target cloud could be offered.
        /// </summary>
        private Visibility noDataTargetVisibility = Visibility.Collapsed;
        public Visibility NoDataTargetVisibility {
            get {
                return noDataTargetVisibility;
            }
            set {
                noDataTargetVisibility = value;
                OnPropertyChanged("NoDataTargetVisibility");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Also recomputes selectedSource and the button text on every poll, so the button label
        /// follows the current tree checks.
        /// </summary>
        public bool OnCommandNextStepCanExecute(object obj) {
            bool isCanCreate = false;
            if (SourceCloudList != null) {
                if (isFromCloud) {
                    // IsSourceChecked is a nullable bool: true means fully checked, null means
                    // partly checked. Either one counts, so a root with some checked children is
                    // picked.
                    selectedSource = SourceCloudList.FirstOrDefault(p => p.IsSourceChecked != false || p.IsSourceChecked == null);
                } else {
                    // Keeps the preset source from the detail view; it falls back to the tree only
                    // when that preset was cleared, for example by ResetSelectTips after every
                    // chosen item was removed.
                    if (selectedSource == null) {
                        isFromCloud = true;
                        selectedSource = SourceCloudList.FirstOrDefault(p => p.IsSourceChecked != false || p.IsSourceChecked == null);
                    }
                }
                if (selectedSource != null) {
                    IsSelectSourceCloud = selectedSource.CloudType == CloudEnum.iCloud;
                    // Enabling needs both a source and a target node; the target list merely has
                    // to exist, not be non-empty.
                    if (TargetCloudList != null && selectedTarget != null) {
                        isCanCreate = true;
                    }
                }
                if (IsSelectSourceCloud || IsSelectTargetCloud) {
                    NextStepText = LanguageResManager.GetResourceValue("SyncFileTaskControl_Start");
                } else {
                    NextStepText = LanguageResManager.GetResourceValue("Button_Next");
                }
            }
            return isCanCreate;
        }

        /// <summary>
        /// Builds the sync request from the current selection, then either starts it immediately
        /// (iCloud involved) or hands it to the task panel for channel choice.
        /// </summary>
        public void OnCommandNextStep() {
            // Re-entry guard. The counter is cleared only at the end of the method.
            ++this.clickCount;
            if (this.clickCount > 1)
                return;

            // 源云盘为空不做操作。
            if (selectedSource == null) {
                return;
            }

            // Without a target nothing is built, and only the counter is reset.
            if (selectedTarget != null) {
                #region 准备数据结构，SyncResquestModel

                SyncResquestModel resquestModel = new SyncResquestModel();

                #region 拼接路径

                string sourcedriveId = "";
                List<CloudDetailEntityModel> syncList = new List<CloudDetailEntityModel>();
                // Starts as a snapshot of ChooseSourceList. In the partly-checked case
                // FindSyncList clears it through ref and refills it with the checked descendants,
                // so SourcePath and syncList then hold the same items.
                List<CloudDetailEntityModel> modelList = ChooseSourceList.ToList();
                // Three source cases from the tree: explicit items win; a partly-checked root is
                // walked for checked descendants; a fully checked root is synced as a whole.
                if (isFromCloud) {
                    sourcedriveId = selectedSource?.CloudIdentifyId;
                    if (ChooseSourceList?.Count > 0) {
                        syncList = ChooseSourceList.ToList();
                    } else if(selectedSource.IsSourceChecked == null) {
                        syncList = FindSyncList(selectedSource?.ChildFileList?.ToList(), true , ref modelList);                  
                    } else {
                        syncList.Add(selectedSource);
                    }
                } else {
                    // In detail-view mode the drive id comes from the first chosen item, which
                    // assumes all chosen items belong to one cloud.
                    if (ChooseSourceList != null && ChooseSourceList.Count > 0) {
                        sourcedriveId = ChooseSourceList[0].CloudIdentifyId;
                        syncList = ChooseSourceList.ToList();
                        modelList = ChooseSourceList.ToList();
                    }
                }
                resquestModel.SourcedriveId = sourcedriveId;
                resquestModel.TargetdriveId = selectedTarget?.CloudIdentifyId;

                // Each source becomes a SourceEntity keyed by FileId, falling back to DocumentId
                // when FileId is empty.
                if (modelList != null && modelList.Count > 0) {
                    resquestModel.SourcePath = new List<SourceEntity>();
                    foreach (var item in modelList) {
                        SourceEntity entity = new SourceEntity();
                        if (!string.IsNullOrEmpty(item.FileId)) {
                            entity.Id = item.FileId;
                        } else {
                            entity.Id = item.DocumentId;
                        }
                        // Only pCloud entries also carry parent folder and folder flag.
                        if (item.CloudType == CloudEnum.pCloud) {
                            entity.ParentFolderId = item.ParentID;
                            entity.Folder = item.IsFolder;
                        }
                        resquestModel.SourcePath.Add(entity);
                    }
                }
                // For the root target node TargetPath stays unset; otherwise it uses the node's
                // FileId or, if that is empty, its DocumentId.
                if (!selectedTarget.IsRootNode) {
                    if (!string.IsNullOrEmpty(selectedTarget.FileId)) {
                        resquestModel.TargetPath = selectedTarget.FileId;
                    } else {
                        resquestModel.TargetPath = selectedTarget.DocumentId;
                    }
                }
                // A pCloud source forces InsertOrUpdate mode; other sources leave SyncMode as the
                // model's default.
                if (selectedSource?.CloudType == CloudEnum.pCloud) {
                    resquestModel.SyncMode = ETSMode.InsertOrUpdate.ToString();
                }
                #endregion
                #endregion

                // This local control shadows the viewControl field. The new task panel is this
                // local, while the field is the current window's control that performs the slide.
                SyncFileTaskControl viewControl = new SyncFileTaskControl(false);
                viewControl.BTNCancel.Content = LanguageResManager.GetResourceValue("Login_AuthCode_BackBtn");
                // The task view model receives the request, the flat list of chosen items and the
                // target node.
                SyncFileTaskViewModel syncTaskViewModel = new SyncFileTaskViewModel(resquestModel, syncList, selectedTarget);
                if (selectedSource.CloudType == CloudEnum.iCloud) {
                    IsSelectSourceCloud = true;
                }
                if (selectedTarget.CloudType == CloudEnum.iCloud) {
                    IsSelectTargetCloud = true;
                }
                // With iCloud on either side there is no channel step: the cached iCloud detail
                // view models are attached, the cloud channel is preselected, the sync is created
                // and the child window closes.
                if (IsSelectTargetCloud || IsSelectSourceCloud) {
                    if (IsSelectSourceCloud) {
                        syncTaskViewModel.selectSourceiCloud = ProgramViewModelCaches.GetInstance().GetCacheViewModelData(selectedSource.CloudIdentifyId) as iCLoudDriveDetailViewModel;
                    }
                    if (IsSelectTargetCloud) {
                        syncTaskViewModel.selectTargetiCloud = ProgramViewModelCaches.GetInstance().GetCacheViewModelData(selectedTarget.CloudIdentifyId) as iCLoudDriveDetailViewModel;
                    }
                    // Marks the entry whose SyncPass is CloudChannel as selected and every other
                    // entry as unselected.
                    syncTaskViewModel.SyncPassList.ToList().ForEach(p => {
                        if (p.SyncPass == ETSChannel.CloudChannel) {
                            p.IsSelected = true;
                        } else {
                            p.IsSelected = false;
                        }
                    });
                    syncTaskViewModel.OnCommandCreateSync();
                    ChildWindowManager.GetInstance().CloseChildWindow();
                } else {
                    // Gives the task view model the outer control so it can animate back, then
                    // binds the new panel and slides to it.
                    syncTaskViewModel.viewControl = this.viewControl;
                    viewControl.DataContext = syncTaskViewModel;
                    this.viewControl.AnimationPanel(true, viewControl);
                }
            }
            this.clickCount = 0;
        }

        /// <summary>
        /// Walks a tree of nodes recursively. In source mode it returns the fully checked nodes and
        /// descends only into partly checked ones. In target mode it stops a level at the first
        /// checked node and records it as selectedTarget. The ref list is cleared or created on
        /// entry, then receives the same nodes.
        /// </summary>
        private List<CloudDetailEntityModel> FindSyncList(List<CloudDetailEntityModel> modelList,bool isSourceCloud,ref List<CloudDetailEntityModel> syncList) {
            // Callers may pass null for the ref list, as the recursive calls do, so it is always
            // non-null on return.
            if (syncList == null) {
                syncList = new List<CloudDetailEntityModel>();
            } else {
                syncList.Clear();
            }
            List<CloudDetailEntityModel> returnSyncList = new List<CloudDetailEntityModel>();
            if (modelList != null) {
                foreach (var item in modelList) {
                    if (isSourceCloud) {
                        if (item.IsSourceChecked == true) {
                            if (!string.IsNullOrEmpty(item.DocumentId)) {
                                returnSyncList.Add(item);
                                syncList.Add(item);
                            } else {
                                returnSyncList.Add(item);
                                syncList.Add(item);
                            }
                        } else if (item.IsSourceChecked == null) {
                            List<CloudDetailEntityModel> childrenList = null;
                            // The child call creates childrenList itself, so the AddRange below
                            // never receives null. A null ChildFileList simply yields empty lists.
                            List<CloudDetailEntityModel> tempSyncList = FindSyncList(item.ChildFileList?.ToList(), isSourceCloud, ref childrenList);
                            syncList.AddRange(childrenList);
                            foreach (var itemInner in tempSyncList) {
                                returnSyncList.Add(itemInner);
                            }
                        }
                    } else {
                        // In target mode break only ends this level's loop, so a checked node
                        // found in a nested call does not stop the walk of outer siblings.
                        if (item.IsTargetChecked == true) {
                            selectedTarget = item;
                            if (!string.IsNullOrEmpty(item.DocumentId)) {
                                syncList.Add(item);
                                break;
                            } else {
                                syncList.Add(item);
                                break;
                            }
                        } else {
                            List<CloudDetailEntityModel> childrenList = null;
                            FindSyncList(item.ChildFileList?.ToList(), isSourceCloud, ref childrenList);
                            syncList.AddRange(childrenList);
                        }
                    }
                }
            }
            return returnSyncList;
        }

        #endregion

        #region Private Methodss

        /// <summary>
        /// Reuses the existing collections when present so bound views keep their instances;
        /// otherwise it creates them.
        /// </summary>
        private void InitCollection() {
            if (SourceCloudList == null) {
                SourceCloudList = new ObservableCollection<CloudDetailEntityModel>();
            } else {
                SourceCloudList.Clear();
            }

            if (TargetCloudList == null) {
                TargetCloudList = new ObservableCollection<CloudDetailEntityModel>();
            } else {
                TargetCloudList.Clear();
            }
        }
        

        /// <summary>
        /// Builds the lists for a sync started from a detail view. The view's checked items, or
        /// failing that its selected items, become the chosen sources. Their cloud becomes the only
        /// source root, and every other cloud is a target candidate.
        /// </summary>
        private void CreateOtherCloudSyncList(DetailBaseViewModel detailBaseView) {
            if (detailBaseView == null)
                return;
            LeftMenuControlViewModel leftMenu = ProgramCaches.getInstence().MenuControlVM;

            // Nothing is built without at least one connected cloud, so the no-target banner is
            // then shown.
            if (leftMenu != null && leftMenu.MyCloudList.Count > 0) {
                InitCollection();
                string sourceDriveId = "";
                if (detailBaseView.CloudCurrentDetailList != null && detailBaseView.CloudCurrentDetailList.Count > 0) {
                    // Checked items take priority; highlighted (IsSelected) items are used only
                    // when nothing is checked.
                    List<CloudDetailEntityModel> sourceList = detailBaseView.CloudCurrentDetailList.ToList().FindAll(p => p.IsSourceChecked == true);
                    if (sourceList == null || sourceList.Count == 0) {
                        sourceList = detailBaseView.CloudCurrentDetailList.ToList().FindAll(p => p.IsSelected);
                    }
                    if (sourceList != null) {
                        ChooseSourceList = new ObservableCollection<CloudDetailEntityModel>(sourceList);
                    }
                }
                // With no chosen items the method logs and returns before the no-target check,
                // leaving both lists empty.
                if (ChooseSourceList != null && ChooseSourceList.Count > 0) {
                    sourceDriveId = ChooseSourceList[0].CloudIdentifyId;
                    this.VisibilityLeftTree = Visibility.Collapsed;
                    ResetSelectTips();
                } else {
                    LogMessager.WriteInfo("Sync select source is null.");
                    return;
                }
                // The chosen items' CloudIdentifyId is used as the cache key and matched against
                // the menu's CloudGuid to rebuild a missing detail view model.
                DetailBaseViewModel sourceBaseModel = ProgramViewModelCaches.GetInstance().GetCacheViewModelData(sourceDriveId);
                if (sourceBaseModel == null) {
                    MenuCloudDataMode mode = leftMenu.MyCloudList.FirstOrDefault(m => m.CloudGuid == sourceDriveId);
                    if (mode != null) {
                        // The new iCloud node is disabled until LoginiCloud's background load
                        // re-enables it. This model is cached under the menu entry's DriveID,
                        // while other clouds are cached under sourceDriveId.
                        if (mode.CloudType == CloudEnum.iCloud) {
                            iCLoudDriveDetailViewModel iCloudVM = new iCLoudDriveDetailViewModel(mode);
                            iCloudVM.CloudParentNode.IsTargetItemEnable = false;
                            iCloudVM.CloudParentNode.IsSourceItemEnable = false;
                            this.LoginiCloud(iCloudVM, mode.CloudEmail);
                            sourceBaseModel = iCloudVM;
                            ProgramViewModelCaches.GetInstance().CacheViewModelData(mode.DriveID, sourceBaseModel);
                        } else {
                            sourceBaseModel = new CloudDetailControlViewModel(mode);
                            ProgramViewModelCaches.GetInstance().CacheViewModelData(sourceDriveId, sourceBaseModel);
                        }
                    }
                }
                // The source root is reset so stale check marks from the detail view do not alter
                // the selection.
                if (sourceBaseModel != null) {
                    this.selectedSource = sourceBaseModel.CloudParentNode;
                    if (this.selectedSource.CloudType == CloudEnum.iCloud) {
                        IsSelectSourceCloud = true;
                    }
                    sourceBaseModel.CloudParentNode.ResetCheckedState();
                    SourceCloudList.Add(sourceBaseModel.CloudParentNode);
                }
                // 获取目标源数据。
                foreach (MenuCloudDataMode mode in leftMenu.MyCloudList) {
                    // The source cloud cannot also be a target.
                    if (mode.DriveID == sourceDriveId)
                        continue;
                    DetailBaseViewModel baseModel = ProgramViewModelCaches.GetInstance().GetCacheViewModelData(mode.DriveID);
                    if (baseModel == null) {
                        if (mode.CloudType == CloudEnum.iCloud) {
                            iCLoudDriveDetailViewModel iCloudVM = new iCLoudDriveDetailViewModel(mode);
                            iCloudVM.CloudParentNode.IsTargetItemEnable = false;
                            iCloudVM.CloudParentNode.IsSourceItemEnable = false;
                            this.LoginiCloud(iCloudVM, mode.CloudEmail);
                            baseModel = iCloudVM;
                        } else {
                            baseModel = new CloudDetailControlViewModel(mode);
                        }
                        ProgramViewModelCaches.GetInstance().CacheViewModelData(mode.DriveID, baseModel);
                    }
                    baseModel.CloudParentNode.IsExpand = false;
                    baseModel.CloudParentNode?.ResetCheckedState();
                    // If the source cloud's model could not be found or built, every other cloud
                    // is offered as a source instead.
                    if (sourceBaseModel == null) {
                        SourceCloudList.Add(baseModel.CloudParentNode);
                    }
                    // A cloud becomes a target only when its model reports support for the
                    // operation with false.
                    if (baseModel.CheckIsSupportThisOperation(false)) {
                        TargetCloudList.Add(baseModel.CloudParentNode);
                    }
                }

            }
            if (TargetCloudList == null || TargetCloudList.Count == 0) {
                NoDataTargetVisibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Fills the lists for the general sync window. It works either from the cloud checked in
        /// the left menu, with its chosen items, or from all connected clouds.
        /// </summary>
        private void CreateSyncList(bool isFromCloudDetail, bool isResetSource, bool isHasSelected) {
            LeftMenuControlViewModel leftMenu = ProgramCaches.getInstence().MenuControlVM;

            if (leftMenu != null && leftMenu.MyCloudList.Count > 0) {
                InitCollection();
                DetailBaseViewModel baseModel = null;
                // With no cloud checked in the menu, isFromCloudDetail is cleared below so the
                // all-clouds branch runs instead.
                if (isFromCloudDetail) {
                    MenuCloudDataMode mode = leftMenu.MyCloudList.FirstOrDefault(p => p.IsChecked);
                    if (mode != null) {
                        baseModel = ProgramViewModelCaches.GetInstance().GetCacheViewModelData(mode.DriveID);
                        if (baseModel != null) {
                            // Resetting happens before the scan, so with isResetSource only
                            // highlighted items can become chosen.
                            if (isResetSource) {
                                baseModel.CloudParentNode?.ResetCheckedState();
                            }
                            int countAdd = 0;
                            // Only the currently expanded folder's direct children are considered,
                            // not deeper levels.
                            if (baseModel.currentExpandedFolder != null && baseModel.currentExpandedFolder.ChildFileList != null) {
                                for (int i = 0; i < baseModel.currentExpandedFolder.ChildFileList.Count; i++) {
                                    // Example with isHasSelected false and children X (selected),
                                    // Y (selected but transferring) and Z (checked, not selected):
                                    // X is checked and added, Y is skipped, Z is added through the
                                    // else branch, so countAdd is 2.
                                    if (!isHasSelected && baseModel.currentExpandedFolder.ChildFileList[i].IsSelected) {
                                        if (!baseModel.currentExpandedFolder.ChildFileList[i].IsTransfering) {
                                            baseModel.currentExpandedFolder.ChildFileList[i].IsSourceChecked = true;
                                            ChooseSourceList.Add(baseModel.currentExpandedFolder.ChildFileList[i]);
                                            countAdd++;
                                        }
                                    } else {
                                        // The else branch covers isHasSelected being true and,
                                        // either way, items that are not highlighted; these count
                                        // only if already fully checked.
                                        if (baseModel.currentExpandedFolder.ChildFileList[i].IsSourceChecked == true) {
                                            ChooseSourceList.Add(baseModel.currentExpandedFolder.ChildFileList[i]);
                                            countAdd++;
                                        }
                                    }
                                }
                            }

                            if (mode.CloudType == CloudEnum.iCloud) {
                                IsSelectSourceCloud = true;
                            }
                            // With at least one chosen item the tree is hidden and the count
                            // description shown.
                            if (countAdd > 0) {
                                this.VisibilityLeftTree = Visibility.Collapsed;
                                ResetSelectTips();
                            }
                            SourceCloudList.Add(baseModel.CloudParentNode);
                        }

                        // 获取目标源数据。
                        foreach (MenuCloudDataMode item in leftMenu.MyCloudList) {
                            // The source cloud and pCloud accounts are never offered as targets in
                            // this mode.
                            if (item.DriveID == mode.DriveID || item.CloudType == CloudEnum.pCloud)
                                continue;
                            baseModel = ProgramViewModelCaches.GetInstance().GetCacheViewModelData(item.DriveID);
                            if (baseModel == null) {
                                if (item.CloudType == CloudEnum.iCloud) {
                                    iCLoudDriveDetailViewModel iCloudVM = new iCLoudDriveDetailViewModel(item);
                                    iCloudVM.CloudParentNode.IsTargetItemEnable = false;
                                    iCloudVM.CloudParentNode.IsSourceItemEnable = false;
                                    this.LoginiCloud(iCloudVM, item.CloudEmail);
                                    baseModel = iCloudVM;
                                } else {
                                    baseModel = new CloudDetailControlViewModel(item);
                                }
                                ProgramViewModelCaches.GetInstance().CacheViewModelData(item.DriveID, baseModel);
                            }
                            baseModel.CloudParentNode.IsExpand = false;
                            baseModel.CloudParentNode?.ResetCheckedState();
                            TargetCloudList.Add(baseModel.CloudParentNode);
                        }
                    } else {
                        // Falls through to the all-clouds listing below.
                        isFromCloudDetail = false;
                    }
                }

                // 从粗Data界面进入的添加在CloudList中。
                if (!isFromCloudDetail) {
                    foreach (MenuCloudDataMode item in leftMenu.MyCloudList) {
                        baseModel = ProgramViewModelCaches.GetInstance().GetCacheViewModelData(item.DriveID);
                        if (baseModel == null) {
                            if (item.CloudType == CloudEnum.iCloud) {
                                iCLoudDriveDetailViewModel iCloudVM = new iCLoudDriveDetailViewModel(item);
                                iCloudVM.CloudParentNode.IsTargetItemEnable = false;
                                iCloudVM.CloudParentNode.IsSourceItemEnable = false;
                                this.LoginiCloud(iCloudVM, item.CloudEmail);
                                baseModel = iCloudVM;
                            } else {
                                baseModel = new CloudDetailControlViewModel(item);
                            }
                            ProgramViewModelCaches.GetInstance().CacheViewModelData(item.DriveID, baseModel);
                        }
                        baseModel.CloudParentNode?.ResetCheckedState();
                        baseModel.CloudParentNode.IsExpand = false;
                        SourceCloudList.Add(baseModel.CloudParentNode);
                        // Every cloud can be a source, but pCloud is excluded as a target here as
                        // well.
                        if (item.CloudType != CloudEnum.pCloud) {
                            TargetCloudList.Add(baseModel.CloudParentNode);
                        }
                    }
                }
            }
            if (TargetCloudList == null || TargetCloudList.Count == 0) {
                NoDataTargetVisibility = Visibility.Visible;
            }
        }


        /// <summary>
        ///     登陆iCloud
        /// </summary>
        /// <param name="detailViewModel">要加载的iCloud详情视图模型</param>
        /// <param name="iCloudEmail"></param>
        private void LoginiCloud(iCLoudDriveDetailViewModel detailViewModel, string iCloudEmail) {
            // Loads the iCloud tree on a background thread. Only after the load are the loading
            // flag cleared and both item flags re-enabled. If the control is attached, it is asked
            // to build the tree for that node.
            Thread threadLoginiCloud = new Thread(() => {
                detailViewModel.LoadCloudData(detailViewModel.CloudParentNode, false);
                detailViewModel.CloudParentNode.IsLoadingData = false;
                detailViewModel.CloudParentNode.IsTargetItemEnable = true;
                detailViewModel.CloudParentNode.IsSourceItemEnable = true;
                if (this.viewControl != null) {
                    this.viewControl.CreateiCloudTreeView(detailViewModel, detailViewModel.CloudParentNode);
                }
            }) {
                // A background thread, so it does not keep the process alive once the window's
                // application exits.
                Name = "ThreadLoginiCloudSync",
                IsBackground = true
            };
            threadLoginiCloud.Start();
        }

        /// <summary>
        /// Syncs the source panel with ChooseSourceList. With zero items it re-shows the tree,
        /// drops the source and restores the title. With one or more items it formats the count
        /// into a singular or plural resource string.
        /// </summary>
        public void ResetSelectTips() {
            if (ChooseSourceList.Count == 0) {
                this.VisibilityLeftTree = Visibility.Visible;
                this.selectedSource = null;
                SourceListDescription = LanguageResManager.GetResourceValue("SyncFilesControl_SourceTitle");
            } else if (ChooseSourceList.Count == 1) {
                SourceListDescription = string.Format(LanguageResManager.GetResourceValue("SyncFilesControl_SelectCount"), ChooseSourceList.Count);
            } else {
                SourceListDescription = string.Format(LanguageResManager.GetResourceValue("SyncFilesControl_SelectCount1"), ChooseSourceList.Count);
            }
        }

        /// <summary>
        /// Counts leaf selections recursively. A selected file counts 1; a selected folder with no
        /// children counts 1; a selected folder with children counts its selected descendants
        /// instead. Unselected folders are not descended.
        /// </summary>
        private int GetSelectCount(ObservableCollection<CloudDetailEntityModel> listModel) {
            int ret = 0;
            if (listModel != null && listModel.Count > 0) {
                foreach (CloudDetailEntityModel item in listModel) {
                    if (item.IsSelected) {
                        if (item.IsFolder == false) {
                            ret++;
                        } else {
                            // Example: a selected folder holding two selected files and one
                            // unselected file returns 2, not 3.
                            if (item.ChildFileList == null || item.ChildFileList.Count == 0) {
                                ret++;
                            } else {
                                ret += this.GetSelectCount(item.ChildFileList);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        #endregion Private Method
    }
}
