using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.iCloud.Model;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.ShareCollectManager;
using AnyTrans_for_Cloud.TransferManager;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Utilities.Caches;
using AnyTrans_for_Cloud.View.ChildWindow;
using AnyTrans_for_Cloud.View.CustomControl;
using AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using AnyTrans_for_Cloud.ViewModel.RightSlideViewModel;
using CloudManagerment;
using Clouder;
using CloudObject;
using ToolHelper.Common;
using ToolHelper.FileNameTools;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel
{
    /// <summary>
    /// Base of the lists that show cloud items (a drive, iCloud, history, favorites, shares, search results):
    /// the current list and nodes, selection, tool buttons and the operations they share
    /// </summary>
    public abstract class DetailBaseViewModel : ViewModelBase
    {
        /// <summary>
        /// Buttons that act without a selection
        /// </summary>
        private static readonly ToolButtonEnum[] NoSelectButtons = { ToolButtonEnum.UploadFile, ToolButtonEnum.UploadFolder, ToolButtonEnum.CreateFolder, ToolButtonEnum.Past, ToolButtonEnum.Refresh };

        /// <summary>
        /// Buttons that act on one item only
        /// </summary>
        private static readonly ToolButtonEnum[] SingleButtons = { ToolButtonEnum.Preview, ToolButtonEnum.Rename, ToolButtonEnum.Share, ToolButtonEnum.ShowInfo };

        /// <summary>
        /// Set by CreateButtonItems and stamped on each item as BelongViewType.
        /// </summary>
        private ViewEnum viewType;
        private bool isFavoriteShareMenu;
        private ObservableCollection<CloudDetailEntityModel> _cloudCurrentDetailList = new ObservableCollection<CloudDetailEntityModel>();
        private CloudDetailEntityModel _cloudParentNode;
        private CloudDetailEntityModel _selectedFileNode;
        private CloudDetailEntityModel _detailFileInfoNode;
        private bool? _isParentChecked = false;
        private NoDataControl _noDataView;
        private Visibility _headerSourceVisibility = Visibility.Collapsed;
        private Visibility _headerTypeVisibility = Visibility.Collapsed;
        private Visibility _navCatalogVisibility = Visibility.Visible;
        private Visibility _navTipsTextVisibility = Visibility.Collapsed;
        private string _navTipText;
        private string _showModel;
        private ObservableCollection<ToolButtonModel> _toolButtonList = new ObservableCollection<ToolButtonModel>();
        private ObservableCollection<ToolButtonModel> _fileMenuList = new ObservableCollection<ToolButtonModel>();
        private ObservableCollection<CloudDetailEntityModel> _backwardHistoryList = new ObservableCollection<CloudDetailEntityModel>();
        private InformationViewModel _informationVM;
        private ICommand _refreshCommand;
        private ICommand _deleteCommand;

        /// <summary>
        /// True while a folder shown in the list is loading; disables buttons and folder opening.
        /// </summary>
        public bool isLoadingData;
        /// <summary>
        /// True from RefreshOpenFolder until EndLoadFolder.
        /// </summary>
        public bool isRefresh;

        /// <summary>
        /// The folder whose children the list shows
        /// </summary>
        public CloudDetailEntityModel currentExpandedFolder;

        /// <summary>
        /// Items copied or cut, waiting for paste
        /// </summary>
        public List<CloudDetailEntityModel> copyPastItems;

        /// <summary>
        /// The iCloud account of an iCloud list
        /// </summary>
        public iCloudAccountModel icloudAccount;

        /// <summary>
        /// Item being renamed
        /// </summary>
        public CloudDetailEntityModel ModifyNodeModel;

        /// <summary>
        /// Files dropped on the list, imported by the next upload
        /// </summary>
        public bool IsDropImport;
        public string[] DropFilePathes;

        /// <summary>
        /// Every button this kind of list offers; the shown buttons are filtered from it.
        /// </summary>
        protected List<ToolButtonModel> cachesToolBtnList = new List<ToolButtonModel>();

        /// <summary>
        /// The drive of a drive's list, as the left menu gives it
        /// </summary>
        protected readonly MenuCloudDataMode menuCloudData;

        /// <summary>
        /// A drive list's delete is being asked or run
        /// </summary>
        protected bool isDeletingItems;

        protected DetailBaseViewModel()
        {
        }

        /// <summary>
        /// Lists of an iCloud account.
        /// </summary>
        protected DetailBaseViewModel(iCloudAccountModel account)
        {
            icloudAccount = account;
        }

        /// <summary>
        /// A drive's list (CloudDetailControlViewModel, iCLoudDriveDetailViewModel): its root folder from the left
        /// menu's drive, its no-data view and its buttons
        /// </summary>
        protected DetailBaseViewModel(MenuCloudDataMode cloudbase, iCloudAccountModel account)
            : this(account)
        {
            menuCloudData = cloudbase;
            CloudDetailEntityModel root = new CloudDetailEntityModel
            {
                IsRootNode = true,
                IsFolder = true,
                MenuIcon = cloudbase.CloudIcon?.ToString(),
                CloudType = cloudbase.CloudType,
                FileName = cloudbase.CloudDisplayName,
                CloudIdentifyId = cloudbase.CloudGuid
            };
            if (Application.Current != null)
            {
                // The icon image is set only when a WPF application is running.
                root.IconImage32 = root.CloudIcon;
            }
            // Clicking the root in the path reopens it, which empties the path.
            root.CommandOpenMenu = new RelayCommand(p => GetNodeChildrenData(root));
            // Root and open folder are set before InitNoDataControl and BindingToolMenuButton run.
            // Those are subclass overrides called from this constructor, before the subclass
            // constructor body has run.
            CloudParentNode = root;
            currentExpandedFolder = root;
            InitNoDataControl();
            BindingToolMenuButton();
        }

        #region Properties

        public ObservableCollection<CloudDetailEntityModel> CloudCurrentDetailList
        {
            get { return _cloudCurrentDetailList; }
            set { _cloudCurrentDetailList = value; OnPropertyChanged("CloudCurrentDetailList"); }
        }

        public CloudDetailEntityModel CloudParentNode
        {
            get { return _cloudParentNode; }
            set { _cloudParentNode = value; OnPropertyChanged("CloudParentNode"); }
        }

        public CloudDetailEntityModel SelectedFileNode
        {
            get { return _selectedFileNode; }
            set { _selectedFileNode = value; OnPropertyChanged("SelectedFileNode"); }
        }

        /// <summary>
        /// Item whose information the information panel shows
        /// </summary>
        public CloudDetailEntityModel DetailFileInfoNode
        {
            get { return _detailFileInfoNode; }
            set { _detailFileInfoNode = value; OnPropertyChanged("DetailFileInfoNode"); }
        }

        /// <summary>
        /// Select-all box: true all, false none, null some
        /// </summary>
        public bool? IsParentChecked
        {
            get { return _isParentChecked; }
            set { _isParentChecked = value; OnPropertyChanged("IsParentChecked"); }
        }

        public NoDataControl NoDataView
        {
            get { return _noDataView; }
            set { _noDataView = value; OnPropertyChanged("NoDataView"); }
        }

        public Visibility HeaderSourceVisibility
        {
            get { return _headerSourceVisibility; }
            set { _headerSourceVisibility = value; OnPropertyChanged("HeaderSourceVisibility"); }
        }

        public Visibility HeaderTypeVisibility
        {
            get { return _headerTypeVisibility; }
            set { _headerTypeVisibility = value; OnPropertyChanged("HeaderTypeVisibility"); }
        }

        public Visibility NavCatalogVisibility
        {
            get { return _navCatalogVisibility; }
            set { _navCatalogVisibility = value; OnPropertyChanged("NavCatalogVisibility"); }
        }

        public Visibility NavTipsTextVisibility
        {
            get { return _navTipsTextVisibility; }
            set { _navTipsTextVisibility = value; OnPropertyChanged("NavTipsTextVisibility"); }
        }

        public string NavTipText
        {
            get { return _navTipText; }
            set { _navTipText = value; OnPropertyChanged("NavTipText"); }
        }

        /// <summary>
        /// How the list shows its items (list or tiles), as the view names it
        /// </summary>
        public string ShowModel
        {
            get { return _showModel; }
            set { _showModel = value; OnPropertyChanged("ShowModel"); }
        }

        /// <summary>
        /// Buttons of the tool bar
        /// </summary>
        public ObservableCollection<ToolButtonModel> ToolButtonList
        {
            get { return _toolButtonList; }
            set { _toolButtonList = value; OnPropertyChanged("ToolButtonList"); }
        }

        /// <summary>
        /// Items of the right-click menu
        /// </summary>
        public ObservableCollection<ToolButtonModel> FileMenuList
        {
            get { return _fileMenuList; }
            set { _fileMenuList = value; OnPropertyChanged("FileMenuList"); }
        }

        /// <summary>
        /// Folders opened from the root, the path shown above the list
        /// </summary>
        public ObservableCollection<CloudDetailEntityModel> BackwardHistoryList
        {
            get { return _backwardHistoryList; }
            set { _backwardHistoryList = value; OnPropertyChanged("BackwardHistoryList"); }
        }

        /// <summary>
        /// The information panel of the list
        /// </summary>
        public InformationViewModel InformationVM
        {
            get { return _informationVM; }
            set { _informationVM = value; OnPropertyChanged("InformationVM"); }
        }

        public ICommand RefreshCommand
        {
            get { return _refreshCommand; }
            set { _refreshCommand = value; OnPropertyChanged("RefreshCommand"); }
        }

        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
            set { _deleteCommand = value; OnPropertyChanged("DeleteCommand"); }
        }

        #endregion

        #region Virtuals

        public abstract void RefreshData();

        public abstract void InitNoDataControl();

        public abstract void BindingToolMenuButton();

        /// <summary>
        /// isAnimation false loads a folder for a tree without changing the list shown.
        /// </summary>
        public abstract void LoadCloudData(CloudDetailEntityModel currentEntityModel, bool isAnimation = true);

        /// <summary>
        /// Releases what the list holds; subclasses also leave the events they joined
        /// </summary>
        protected virtual void OnDispose()
        {
            copyPastItems = null;
            // The shared copy source is cleared only when it is this list, so a copy made in
            // another list survives.
            if (ProgramCaches.getInstence().CopySourceDetailBaseVM == this)
            {
                ProgramCaches.getInstence().CopySourceDetailBaseVM = null;
            }
        }

        /// <summary>
        /// Releases the list through OnDispose.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }

        #endregion

        #region Navigation and selection

        /// <summary>
        /// Reloads the list unless a refresh runs
        /// </summary>
        public void Refresh()
        {
            // A refresh already running is not started again; EndLoadFolder clears isRefresh.
            if (isRefresh)
            {
                return;
            }
            // The selection is dropped before reloading, since the old items go away.
            SelectedFileNode = null;
            IsParentChecked = false;
            RefreshData();
        }

        /// <summary>
        /// Opens a folder of the list or of the path above it
        /// </summary>
        public virtual void GetNodeChildrenData(CloudDetailEntityModel node)
        {
            // Clicks that come while a folder is loading are ignored, so two loads never compete
            // for the list.
            if (node == null || isLoadingData || Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The index is taken before the path changes. It is -1 for a folder opened from
                // the list, which leaves the path as it is.
                int index = BackwardHistoryList.IndexOf(node);
                // The root is never in the path, so opening it empties the path.
                if (node.IsRootNode)
                {
                    BackwardHistoryList.Clear();
                }
                else if (index >= 0)
                {
                    // Drops the opened folder and every folder after it from the path, because
                    // loading it adds it back at the end. Example: path [A, B, C], open B (index
                    // 1): C and B are removed, leaving [A], and the load makes it [A, B].
                    while (BackwardHistoryList.Count > index)
                    {
                        BackwardHistoryList.RemoveAt(BackwardHistoryList.Count - 1);
                    }
                }
                // Opening a folder drops the old selection and select-all state.
                SelectedFileNode = null;
                IsParentChecked = false;
            });
            currentExpandedFolder = node;
            LoadCloudData(node);
            // A newly opened folder has nothing selected, so the no-selection buttons show.
            CreateToolBtnVarDifFile(ToolBtnShowEnum.Default);
        }

        /// <summary>
        /// Selected items of the list
        /// </summary>
        public List<CloudDetailEntityModel> GetSelectItems()
        {
            List<CloudDetailEntityModel> items = CloudCurrentDetailList?.Where(p => p.IsSelected).ToList() ?? new List<CloudDetailEntityModel>();
            // With nothing checked, the highlighted item counts as the selection, so a single
            // click is enough for operations.
            if (items.Count == 0 && SelectedFileNode != null)
            {
                items.Add(SelectedFileNode);
            }
            return items;
        }

        /// <summary>
        /// Takes an item off the list after it was deleted or moved
        /// </summary>
        public void RemoveUIFileList(string fileId)
        {
            if (string.IsNullOrEmpty(fileId) || CloudCurrentDetailList == null || Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                CloudDetailEntityModel item = CloudCurrentDetailList.FirstOrDefault(p => p.FileId == fileId);
                if (item != null)
                {
                    CloudCurrentDetailList.Remove(item);
                    // Also removes the item from the open folder's move targets, so a deleted or
                    // moved item can't be picked as a destination.
                    currentExpandedFolder?.CouldMoveDataList.Remove(item);
                    if (SelectedFileNode == item)
                    {
                        SelectedFileNode = null;
                    }
                }
                // Runs even when the id was not in the list, so the select-all box and buttons
                // always match what is left.
                UpdateSelectAllState();
            });
            // Outside the dispatcher call; the count is read after the removal has run.
            StatisticsStatusBarData();
        }

        /// <summary>
        /// Checks or unchecks every item (the select-all box)
        /// </summary>
        public void SetParentCheckedStatus(bool isChecked)
        {
            if (CloudCurrentDetailList != null)
            {
                foreach (CloudDetailEntityModel item in CloudCurrentDetailList)
                {
                    item.IsSelected = isChecked;
                }
            }
            UpdateSelectAllState();
        }

        /// <summary>
        /// Sets the select-all box and the buttons from the selection
        /// </summary>
        public void UpdateSelectAllState()
        {
            List<CloudDetailEntityModel> selected = CloudCurrentDetailList?.Where(p => p.IsSelected).ToList() ?? new List<CloudDetailEntityModel>();
            if (selected.Count == 0)
            {
                IsParentChecked = false;
            }
            else
            {
                // Tri-state: all checked gives true, some give null (the box shows a dash).
                // Example: 3 of 5 checked gives null.
                IsParentChecked = selected.Count == CloudCurrentDetailList.Count ? (bool?)true : null;
            }
            ToolBtnShowEnum showType = ToolBtnShowEnum.Default;
            int folderCount = selected.Count(p => p.IsFolder);
            if (selected.Count == 1)
            {
                showType = folderCount == 1 ? ToolBtnShowEnum.Folder : ToolBtnShowEnum.File;
            }
            else if (selected.Count > 1)
            {
                // Example: two files and one folder selected give FileAndFolder; three folders
                // give Folders.
                showType = folderCount == 0 ? ToolBtnShowEnum.Files : (folderCount == selected.Count ? ToolBtnShowEnum.Folders : ToolBtnShowEnum.FileAndFolder);
            }
            CreateToolBtnVarDifFile(showType);
        }

        /// <summary>
        /// Whether the drive can take part in a sync: any drive as source, any but pCloud as target
        /// </summary>
        public bool CheckIsSupportThisOperation(bool isSource)
        {
            // pCloud is refused only as a target.
            return CloudParentNode != null && (isSource || CloudParentNode.CloudType != CloudEnum.pCloud);
        }

        /// <summary>
        /// Shows the list as list or tiles
        /// </summary>
        public void ChangeViewType(string showModel)
        {
            ShowModel = showModel;
        }

        #endregion

        #region Tool buttons

        /// <summary>
        /// Creates the buttons a list of this kind offers
        /// </summary>
        protected void CreateButtonItems(ViewEnum view)
        {
            viewType = view;
            ToolButtonEnum[] types;
            switch (view)
            {
                case ViewEnum.DetailView:
                    types = new[] { ToolButtonEnum.UploadFile, ToolButtonEnum.UploadFolder, ToolButtonEnum.CreateFolder, ToolButtonEnum.Past, ToolButtonEnum.Refresh, ToolButtonEnum.Download, ToolButtonEnum.Preview, ToolButtonEnum.Copy, ToolButtonEnum.Cut, ToolButtonEnum.Move, ToolButtonEnum.Rename, ToolButtonEnum.Share, ToolButtonEnum.Collect, ToolButtonEnum.Sync, ToolButtonEnum.Delete, ToolButtonEnum.ShowInfo };
                    break;
                case ViewEnum.iCloudDetailView:
                    types = new[] { ToolButtonEnum.UploadFile, ToolButtonEnum.UploadFolder, ToolButtonEnum.CreateFolder, ToolButtonEnum.Past, ToolButtonEnum.Refresh, ToolButtonEnum.Download, ToolButtonEnum.Copy, ToolButtonEnum.Cut, ToolButtonEnum.Sync, ToolButtonEnum.Delete, ToolButtonEnum.ShowInfo };
                    break;
                case ViewEnum.iCloudPhotoView:
                    types = new[] { ToolButtonEnum.Refresh, ToolButtonEnum.Download, ToolButtonEnum.Preview, ToolButtonEnum.Copy, ToolButtonEnum.Cut, ToolButtonEnum.Sync, ToolButtonEnum.Delete, ToolButtonEnum.ShowInfo };
                    break;
                case ViewEnum.HistoryView:
                    types = new[] { ToolButtonEnum.Refresh, ToolButtonEnum.Download, ToolButtonEnum.Share, ToolButtonEnum.Collect, ToolButtonEnum.Sync, ToolButtonEnum.Delete, ToolButtonEnum.ShowInfo };
                    break;
                case ViewEnum.FavoriteView:
                    types = new[] { ToolButtonEnum.Refresh, ToolButtonEnum.Download, ToolButtonEnum.Share, ToolButtonEnum.Sync, ToolButtonEnum.UnCollect, ToolButtonEnum.ShowInfo };
                    break;
                case ViewEnum.ShareView:
                    types = new[] { ToolButtonEnum.Refresh, ToolButtonEnum.Download, ToolButtonEnum.CopyLink, ToolButtonEnum.ModifyShare, ToolButtonEnum.Cancel, ToolButtonEnum.UnCollectFavoriteShare };
                    break;
                default:
                    types = new[] { ToolButtonEnum.Download, ToolButtonEnum.Share, ToolButtonEnum.Collect, ToolButtonEnum.Sync, ToolButtonEnum.ShowInfo };
                    break;
            }
            // Each button's text key is "ToolButton_" plus the enum name, e.g.
            // "ToolButton_Download".
            cachesToolBtnList = types.Select(t => new ToolButtonModel { ButtonType = t, MenuNameKey = "ToolButton_" + t }).ToList();
        }

        /// <summary>
        /// Shows the buttons that fit the selection (files, folders, one or many); isShowUpload false hides upload and new folder
        /// </summary>
        protected void CreateToolBtnVarDifFile(ToolBtnShowEnum showType, bool isShowUpload = true)
        {
            if (Application.Current == null)
            {
                return;
            }
            // The share list builds its own buttons. Any show type other than Default means
            // something is selected.
            if (viewType == ViewEnum.ShareView)
            {
                CreateShareMenu(isFavoriteShareMenu, showType != ToolBtnShowEnum.Default);
                return;
            }
            bool isSingle = showType == ToolBtnShowEnum.File || showType == ToolBtnShowEnum.Folder;
            List<ToolButtonModel> buttons = cachesToolBtnList.Where(b =>
            {
                if (b.ButtonType == ToolButtonEnum.Refresh)
                {
                    return true;
                }
                if (showType == ToolBtnShowEnum.Default)
                {
                    if (b.ButtonType == ToolButtonEnum.Past)
                    {
                        // && binds before ||: Paste shows when this list holds copied items or
                        // when the list that copied has some. A null count compares as false.
                        return copyPastItems != null && copyPastItems.Count > 0 || ProgramCaches.getInstence().CopySourceDetailBaseVM?.copyPastItems?.Count > 0;
                    }
                    // With no selection, only the buttons that need none are shown. With
                    // isShowUpload false, upload and new folder are dropped, and of these only
                    // Paste is left (plus Refresh, which is always kept).
                    return NoSelectButtons.Contains(b.ButtonType) && (isShowUpload || b.ButtonType == ToolButtonEnum.Past);
                }
                // Once something is selected, buttons that need no selection are hidden.
                if (NoSelectButtons.Contains(b.ButtonType))
                {
                    return false;
                }
                // Preview is shown only for one selected file, never for a folder or for several
                // items.
                if (b.ButtonType == ToolButtonEnum.Preview)
                {
                    return showType == ToolBtnShowEnum.File;
                }
                // Buttons that act on one item are hidden when more than one item is selected.
                return isSingle || !SingleButtons.Contains(b.ButtonType);
            }).ToList();
            Application.Current.Dispatcher.Invoke(() =>
            {
                ToolButtonList = new ObservableCollection<ToolButtonModel>(buttons);
                // The right-click menu only holds buttons that act on items, so it never offers
                // upload, new folder, paste or refresh.
                FileMenuList = new ObservableCollection<ToolButtonModel>(buttons.Where(b => !NoSelectButtons.Contains(b.ButtonType)));
            });
        }

        /// <summary>
        /// The share list's buttons: starred shares can only be unstarred, own shares opened, copied, changed or cancelled
        /// </summary>
        protected void CreateShareMenu(bool isFavoriteShare)
        {
            CreateShareMenu(isFavoriteShare, true);
        }

        /// <summary>
        /// The share buttons; without a selection no cancel or unstar
        /// </summary>
        private void CreateShareMenu(bool isFavoriteShare, bool hasSelection)
        {
            // Remembered so that later selection changes rebuild the same kind of share buttons.
            isFavoriteShareMenu = isFavoriteShare;
            if (Application.Current == null)
            {
                return;
            }
            ToolButtonEnum[] types = isFavoriteShare
                ? new[] { ToolButtonEnum.Refresh, ToolButtonEnum.CopyLink, ToolButtonEnum.UnCollectFavoriteShare }
                : new[] { ToolButtonEnum.Refresh, ToolButtonEnum.Download, ToolButtonEnum.CopyLink, ToolButtonEnum.ModifyShare, ToolButtonEnum.Cancel };
            // Only buttons this list created can show, so a share list must have been made with
            // ShareView to get them all. With no selection, cancel and unstar are left out.
            List<ToolButtonModel> buttons = cachesToolBtnList.Where(b => types.Contains(b.ButtonType)
                && (hasSelection || (b.ButtonType != ToolButtonEnum.Cancel && b.ButtonType != ToolButtonEnum.UnCollectFavoriteShare))).ToList();
            Application.Current.Dispatcher.Invoke(() =>
            {
                ToolButtonList = new ObservableCollection<ToolButtonModel>(buttons);
                // The right-click menu of shares never holds Refresh.
                FileMenuList = new ObservableCollection<ToolButtonModel>(buttons.Where(b => b.ButtonType != ToolButtonEnum.Refresh));
            });
        }

        #endregion

        #region Shared operations

        /// <summary>
        /// Downloads the selected items (or the right-clicked one) to the folder the settings give or the user picks
        /// </summary>
        public void DownLoadToPC(bool isSingleCommand)
        {
            // A right-click command acts on the highlighted item alone; otherwise the checked
            // items, or the highlighted one, are used.
            List<CloudDetailEntityModel> items = isSingleCommand && SelectedFileNode != null ? new List<CloudDetailEntityModel> { SelectedFileNode } : GetSelectItems();
            if (items.Count == 0)
            {
                ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.Ok, LanguageResManager.GetResourceValue("CWTip_FileTransferNotSelect"), "");
                return;
            }
            // An empty folder means the user cancelled.
            string folder = MoreFunctionManager.ChooseSaveFolder();
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }
            ExportCloudDataManager exportManager = new ExportCloudDataManager();
            // The manager only gets this list when it is an iCloud Drive list; for other lists it
            // gets null.
            exportManager.icloudManagerViewModel = this as iCLoudDriveDetailViewModel;
            exportManager.ExportCloudData(items, folder);
        }

        /// <summary>
        /// Uploads files (or a folder) the user picks, or the files dropped on the list, into the open folder
        /// </summary>
        public void UploadFile(bool importFiles = true)
        {
            List<string> files = new List<string>();
            // Dropped files are used once: the flag and paths are reset even when no paths came
            // with the drop.
            if (IsDropImport)
            {
                if (DropFilePathes != null)
                {
                    files = DropFilePathes.ToList();
                }
                IsDropImport = false;
                DropFilePathes = null;
            }
            else if (importFiles)
            {
                System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog { Multiselect = true };
                if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                files = fileDialog.FileNames.ToList();
            }
            else
            {
                // A chosen folder is passed as one path and uploaded whole.
                string folder = ToolsHelperView.FolderChooseDialog("");
                if (string.IsNullOrEmpty(folder))
                {
                    return;
                }
                files.Add(folder);
            }
            if (files.Count == 0)
            {
                LogMessager.WriteInfo("Choose Files Is Null.");
                return;
            }
            // Needs CloudParentNode, which only the drive-list constructor sets.
            LogMessager.WriteInfo(string.Format("Import {0} file count:{1}", CloudParentNode.FileName, files.Count));
            // The transfer tip shows how many paths were chosen; a folder counts as one.
            ProgramCaches.getInstence().MainCloudView?.MainTopControl?.OpenTransferTips(ListViewSourceTypeEnum.Upload, files.Count);
            new UploadCloudDataManager().UploadCloudData(files, currentExpandedFolder, CloudParentNode.CloudIdentifyId, CloudParentNode.CloudType);
        }

        /// <summary>
        /// Stars the selected items (or the right-clicked one)
        /// </summary>
        public void AddFavoriteData(bool isSingleCommand = false)
        {
            List<CloudDetailEntityModel> items = isSingleCommand && SelectedFileNode != null ? new List<CloudDetailEntityModel> { SelectedFileNode } : GetSelectItems();
            if (items.Count == 0)
            {
                ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.Ok, LanguageResManager.GetResourceValue("CWTip_FileTransferNotSelect"), "");
                return;
            }
            FavoriteManager.AddFavorite(items);
        }

        /// <summary>
        /// Opens the sync dialog: from a drive's list with its selection, else with the checked items of this list
        /// </summary>
        public void TBSyncData(bool isFromCloudDetail = true)
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                SyncFilesControl syncFilesControl = new SyncFilesControl();
                // From a drive's list the dialog starts on its own; from other lists it starts
                // from this list's items.
                SyncFilesViewModel syncFilesViewModel = isFromCloudDetail ? new SyncFilesViewModel(true, true, false) : new SyncFilesViewModel(this);
                syncFilesViewModel.viewControl = syncFilesControl;
                syncFilesControl.DataContext = syncFilesViewModel;
                ChildWindowManager.GetInstance().OpenChildWindow(syncFilesControl);
            });
        }

        /// <summary>
        /// Opens the preview window on a file, with the other files of the list to page through
        /// </summary>
        public void PreviewCommand(CloudDetailEntityModel previewItem)
        {
            if (previewItem == null || previewItem.IsFolder || Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                PreviewWindow previewWindow = new PreviewWindow();
                // Only files are passed, so paging in the preview skips folders.
                previewWindow.InitPreviewData(previewItem, CloudCurrentDetailList.Where(p => !p.IsFolder).ToList());
                Window owner = Application.Current.MainWindow;
                // The preview is owned by the main window only while that window is visible.
                if (owner != null && owner.IsVisible)
                {
                    previewWindow.Owner = owner;
                }
                previewWindow.Show();
            });
        }

        /// <summary>
        /// Fills the information panel: the clicked item, else the list (favorites, history) or its drive; isFromSelect
        /// only updates a panel that is open
        /// </summary>
        public void ShowDetailInfo(object dataContext, bool isFromSelect)
        {
            // A selection change updates the panel only when it is already open; it never opens
            // it.
            if (isFromSelect && InformationVM == null)
            {
                return;
            }
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                string cloudId = CloudParentNode?.CloudIdentifyId;
                // An item set for the panel comes before the highlighted one.
                CloudDetailEntityModel node = DetailFileInfoNode ?? SelectedFileNode;
                // iCloud lists use their account. Lists without a drive (favorites, history) use
                // the item's own drive name and id, with an empty id when there is no item. Drive
                // lists use the drive found in CloudManager.Clouds by the list's id.
                InformationViewModel info = icloudAccount != null ? new InformationViewModel(icloudAccount)
                    : string.IsNullOrEmpty(cloudId) ? new InformationViewModel(node?.CloudDisplayName, node?.CloudIdentifyId ?? "")
                    : new InformationViewModel(CloudManager.Clouds.FirstOrDefault(c => c.CloudId == cloudId));
                if (node != null)
                {
                    info.UpdateFileDetail(node);
                }
                else if (!string.IsNullOrEmpty(cloudId))
                {
                    info.UpdateCloudDetail(cloudId);
                }
                else
                {
                    info.UpdateOtherViewDetail(dataContext);
                }
                InformationVM = info;
            });
        }

        /// <summary>
        /// Writes the list's item count in the status bar
        /// </summary>
        protected void StatisticsStatusBarData()
        {
            MainCloudViewModel mainViewModel = ProgramCaches.getInstence().MainCloudViewModel;
            if (mainViewModel == null)
            {
                return;
            }
            int count = CloudCurrentDetailList?.Count ?? 0;
            // Only counts above one use the plural key, so 0 and 1 both use "Item_id_1".
            mainViewModel.StatusBarTips = string.Format("{0} {1}", count, LanguageResManager.GetResourceValue(count > 1 ? "Item_id_2" : "Item_id_1"));
        }

        /// <summary>
        /// The list could not be loaded: the no-data view says so (with a retry hint when asked)
        /// </summary>
        protected void SetFailedNoData(bool isShowRetry)
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                TextBlock tip = new TextBlock { TextWrapping = TextWrapping.Wrap, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                tip.SetResourceReference(TextBlock.TextProperty, isShowRetry ? "NOData_Failed_Retry" : "NOData_Failed");
                NoDataView = new NoDataControl(ListViewSourceTypeEnum.SearchDataFromNoCloudDrive) { Content = tip };
            });
        }

        /// <summary>
        /// Fetches the thumbnails of the pictures and videos shown
        /// </summary>
        protected void GetCurrentPanelThumbnail(List<CloudDetailEntityModel> items)
        {
            // Only pictures and videos that are not folders get thumbnails. They are fetched one
            // by one at small size on a pool thread, so the list is not held up.
            List<CloudDetailEntityModel> media = items?.Where(p => !p.IsFolder && (p.FileType == FileTypeEnum.Image || p.FileType == FileTypeEnum.Video)).ToList();
            if (media == null || media.Count == 0)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(p =>
            {
                foreach (CloudDetailEntityModel item in media)
                {
                    CloudImageHelp.getInstence().GetFileDetailInfo(item, ThumbnailSize.Small);
                }
            });
        }

        /// <summary>
        /// Sets an item's drive type, name and icon from the service name
        /// </summary>
        protected void GetCloudTypeAndDisplayName(CloudDetailEntityModel model, string cloudService)
        {
            model.CloudType = CloudDataHelp.GetCloudEnum(cloudService);
            model.CloudDisplayName = CloudDataHelp.GetCloudDisplayName(model.CloudType);
        }

        #endregion

        #region Drive lists

        /// <summary>
        /// The no-data view of a drive's list, whose buttons upload files or a folder
        /// </summary>
        protected void InitUploadNoDataControl(ListViewSourceTypeEnum sourceType, CloudEnum cloudType)
        {
            if (Application.Current == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                NoDataView = new NoDataControl(sourceType, cloudType);
                NoDataView.uploadFileBtn.Click += (s, e) => UploadFile(true);
                NoDataView.uploadFolderBtn.Click += (s, e) => UploadFile(false);
            });
        }

        /// <summary>
        /// Creates the buttons of a drive's list and their commands; lostCloudLog is logged when a click finds the
        /// drive lost
        /// </summary>
        protected void BindDriveToolButtons(ViewEnum view, string lostCloudLog)
        {
            CreateButtonItems(view);
            foreach (ToolButtonModel item in cachesToolBtnList)
            {
                // Every button is disabled while a refresh or a folder load runs. The single-click
                // command passes isSingleCommand true, so the operation uses the highlighted item
                // instead of the checked ones.
                item.ClickCommand = new RelayCommand(p => OnDriveClickCommand(item, false, lostCloudLog), p => !isRefresh && !isLoadingData);
                item.SingleClickCommand = new RelayCommand(p => OnDriveClickCommand(item, true, lostCloudLog), p => !isRefresh && !isLoadingData);
            }
            CreateToolBtnVarDifFile(ToolBtnShowEnum.Default);
            RefreshCommand = new RelayCommand(p => Refresh());
            DeleteCommand = new RelayCommand(p => DeleteSelected(false));
        }

        private void OnDriveClickCommand(ToolButtonModel toolButton, bool isSingleCommand, string lostCloudLog)
        {
            // Every click first checks whether the drive was lost. If it was, only the given log
            // line is written and nothing else happens.
            if (CloudDataHelp.CheckCloudIsLost())
            {
                LogMessager.WriteInfo(lostCloudLog);
                return;
            }
            switch (toolButton.ButtonType)
            {
                case ToolButtonEnum.UploadFile:
                    UploadFile(true);
                    break;
                case ToolButtonEnum.UploadFolder:
                    UploadFile(false);
                    break;
                case ToolButtonEnum.CreateFolder:
                    CreateFolder();
                    break;
                case ToolButtonEnum.Copy:
                case ToolButtonEnum.Cut:
                    // Copy and cut record the operation and the source list in the shared caches,
                    // so another list can paste the items.
                    ProgramCaches.getInstence().HotkeyOperate = toolButton.ButtonType == ToolButtonEnum.Copy ? HotKeyEnum.Copy : HotKeyEnum.Cut;
                    copyPastItems = isSingleCommand && SelectedFileNode != null ? new List<CloudDetailEntityModel> { SelectedFileNode } : GetSelectItems();
                    // OnDispose clears this again when this list goes away.
                    ProgramCaches.getInstence().CopySourceDetailBaseVM = this;
                    break;
                case ToolButtonEnum.Past:
                    PasteData();
                    break;
                case ToolButtonEnum.Delete:
                    DeleteSelected(isSingleCommand);
                    break;
                case ToolButtonEnum.Download:
                    DownLoadToPC(isSingleCommand);
                    break;
                case ToolButtonEnum.Preview:
                    PreviewCommand(SelectedFileNode);
                    break;
                case ToolButtonEnum.Move:
                    MoveData();
                    break;
                case ToolButtonEnum.Rename:
                    StartRename(SelectedFileNode);
                    break;
                case ToolButtonEnum.Share:
                    MoreFunctionManager.ShareCloudData(SelectedFileNode);
                    break;
                case ToolButtonEnum.Collect:
                    AddFavoriteData(isSingleCommand);
                    break;
                case ToolButtonEnum.Sync:
                    TBSyncData(true);
                    break;
                case ToolButtonEnum.ShowInfo:
                    ShowDetailInfo(this, false);
                    break;
                case ToolButtonEnum.Refresh:
                    Refresh();
                    break;
            }
        }

        /// <summary>
        /// A drive list's new-folder button
        /// </summary>
        protected virtual void CreateFolder()
        {
        }

        /// <summary>
        /// A drive list's paste button
        /// </summary>
        protected virtual void PasteData()
        {
        }

        /// <summary>
        /// A drive list's delete button and key: the selected items, or the right-clicked one
        /// </summary>
        protected virtual void DeleteSelected(bool isSingleCommand)
        {
        }

        /// <summary>
        /// A drive list's move button
        /// </summary>
        protected virtual void MoveData()
        {
        }

        /// <summary>
        /// A drive list's rename button: opens the item's name box
        /// </summary>
        protected virtual void StartRename(CloudDetailEntityModel item)
        {
        }

        /// <summary>
        /// Lists the open folder of a drive's list again, on a thread; isEndRename also forgets the item being renamed
        /// </summary>
        protected void RefreshOpenFolder(bool isEndRename)
        {
            // Needs currentExpandedFolder set; the drive-list constructor sets it to the root.
            new Thread(() =>
            {
                // isRefresh keeps BeginLoadFolder from adding the folder to the path again.
                isRefresh = true;
                // Clears any loading flag left by an earlier load, so this load is not treated as
                // blocked.
                isLoadingData = false;
                // Marking the folder unlisted makes BeginLoadFolder return true, so its children
                // are fetched from the drive again instead of shown from memory.
                currentExpandedFolder.IsDataLoaded = false;
                currentExpandedFolder.IsLoadingData = false;
                if (isEndRename)
                {
                    ModifyNodeModel = null;
                }
                LoadCloudData(currentExpandedFolder);
            })
            { Name = "RefreshThread", IsBackground = true }.Start();
        }

        /// <summary>
        /// Starts showing a folder of a drive's list (isAnimation false: loads it for a tree without changing the list
        /// shown); true when its children still have to be listed from the drive
        /// </summary>
        protected bool BeginLoadFolder(CloudDetailEntityModel currentEntityModel, bool isAnimation)
        {
            // Tree loads (isAnimation false) skip a folder that is listed or being listed, so
            // expanding it twice never lists it twice.
            if (!isAnimation && (currentEntityModel.IsDataLoaded || currentEntityModel.IsLoadingData))
            {
                return false;
            }
            currentEntityModel.IsLoadingData = true;
            if (isAnimation)
            {
                isLoadingData = true;
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // A folder not yet listed shows the loading view, and its old children are
                        // cleared before listing. A listed folder shows the children it already
                        // holds.
                        if (!currentEntityModel.IsDataLoaded)
                        {
                            ProgramCaches.getInstence().ControlLoadingView(true);
                            currentEntityModel.ChildFileList.Clear();
                            currentEntityModel.CouldMoveDataList.Clear();
                        }
                        // The list is bound to the folder's own ChildFileList, so children added
                        // to it while listing appear at once.
                        CloudCurrentDetailList = currentEntityModel.ChildFileList;
                        // A folder joins the path only when it is opened, not refreshed. The root
                        // is left out, and so is a folder the path already holds, which keeps it
                        // free of duplicates.
                        if (!isRefresh && !currentEntityModel.IsRootNode && !BackwardHistoryList.Contains(currentEntityModel))
                        {
                            // Gives the path entry a command that reopens that folder from the
                            // path.
                            currentEntityModel.CommandOpenMenu = new RelayCommand(p => GetNodeChildrenData(currentEntityModel));
                            BackwardHistoryList.Add(currentEntityModel);
                        }
                    });
                }
                // Only a load that shows the folder makes it the open folder; a tree load leaves
                // the shown list alone.
                currentExpandedFolder = currentEntityModel;
            }
            else
            {
                currentEntityModel.isFromTreeView = true;
            }
            // Already listed: the flags are cleared and the status bar updated, and false tells
            // the caller not to list it again.
            if (currentEntityModel.IsDataLoaded)
            {
                isLoadingData = false;
                currentEntityModel.IsLoadingData = false;
                StatisticsStatusBarData();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ends loading a folder of a drive's list, listed or not as isSucceed says; isAnimation also updates the list
        /// shown (loading and no-data views, status bar and, with loadThumbnails, the thumbnails)
        /// </summary>
        protected void EndLoadFolder(CloudDetailEntityModel folder, bool isSucceed, bool isAnimation, bool loadThumbnails)
        {
            // A failed listing leaves IsDataLoaded false, so the next open lists the folder again
            // instead of showing a partial list as complete.
            folder.IsDataLoaded = isSucceed;
            folder.IsLoadingData = false;
            if (isAnimation)
            {
                isLoadingData = false;
                ProgramCaches.getInstence().ControlLoadingView(false);
                // The retry hint is shown only when listing failed and nothing came back. A
                // partial result or an empty folder gets the list's own no-data view.
                if (!isSucceed && folder.ChildFileList.Count == 0)
                {
                    SetFailedNoData(true);
                }
                else
                {
                    InitNoDataControl();
                }
                StatisticsStatusBarData();
                if (loadThumbnails)
                {
                    GetCurrentPanelThumbnail(folder.ChildFileList.ToList());
                }
            }
            // Cleared for tree loads too. This ends the refresh started by RefreshOpenFolder,
            // which lets Refresh run again and lets opened folders join the path again.
            isRefresh = false;
        }

        /// <summary>
        /// Asks whether to delete items of a drive's list, then deletes them on a thread: deleteInDrive deletes them
        /// and yields the id of each one as it is deleted; removeDeleted takes the deleted ids off other lists
        /// </summary>
        protected void ConfirmDelete(List<CloudDetailEntityModel> items, Func<List<CloudDetailEntityModel>, IEnumerable<string>> deleteInDrive, Action<List<string>> removeDeleted)
        {
            // Set before the question is asked. It is cleared on No, when an item is transferring,
            // and after the delete thread finishes.
            isDeletingItems = true;
            ChildWindowModel windowModel = new ChildWindowModel();
            windowModel.WindowClosedEvent += result =>
            {
                if (!result)
                {
                    isDeletingItems = false;
                    return;
                }
                new Thread(() =>
                {
                    // If any item is still transferring, none of them is deleted.
                    if (items.Any(m => m.IsTransfering))
                    {
                        ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.Ok, LanguageResManager.GetResourceValue("CWTitle_FileIsTransfering"), LanguageResManager.GetResourceValue("CWTip_FileIsTransfering"));
                        isDeletingItems = false;
                        return;
                    }
                    FlyOutTipsModel tipsModel = MainTipsManager.CreateTopTipsModel(FlyOutEnum.Delete, items.Count);
                    tipsModel.TopTipsBorderVisual(true, false);
                    List<string> removeItems = new List<string>();
                    // Each id is handled as deleteInDrive yields it, so the progress tip and the
                    // list follow each deletion. Example: 2 of 5 deleted shows 2 and 5 in the tip.
                    foreach (string fileId in deleteInDrive(items))
                    {
                        removeItems.Add(fileId);
                        tipsModel.AlertText = string.Format(LanguageResManager.GetResourceValue("deleteFileProgressTips"), removeItems.Count, items.Count);
                        RemoveUIFileList(fileId);
                    }
                    // Only the ids that were actually deleted go to the other lists.
                    removeDeleted(removeItems);
                    // The tip reports success when at least one item was deleted.
                    tipsModel.UpdateTopTipsModel(removeItems.Count > 0);
                    tipsModel.TopTipsBorderVisual(false, false);
                    isDeletingItems = false;
                })
                { Name = "DeleteThread", IsBackground = true }.Start();
            };
            ToolsHelperView.OpenConfirmWindow(windowModel, ButtonTypeEnum.YesNO, LanguageResManager.GetResourceValue("CWTitle_DeleteFile"), LanguageResManager.GetResourceValue("CWTip_DeleteFile"));
        }

        /// <summary>
        /// A new folder of a drive's list in parent, before the user names it
        /// </summary>
        protected CloudDetailEntityModel CreateNewFolderModel(CloudDetailEntityModel parent, CloudEnum cloudType)
        {
            // Needs CloudParentNode, so this works only for a drive's list.
            return new CloudDetailEntityModel
            {
                IsFolder = true,
                IsCreateFolder = true,
                FileType = FileTypeEnum.Folder,
                FileName = LanguageResManager.GetResourceValue("DetailView_NewFolderName"),
                CloudIdentifyId = CloudParentNode.CloudIdentifyId,
                CloudType = cloudType,
                ParentEntityNode = parent
            };
        }

        #endregion

        #region Item models

        /// <summary>
        /// An item of a drive's list
        /// </summary>
        protected CloudDetailEntityModel CreateCloudUIModelFromWeb(FileInformation item)
        {
            CloudDetailEntityModel model = new CloudDetailEntityModel
            {
                ParentID = item.ParentId,
                FileId = item.FileId,
                DocumentId = item.DropboxId,
                FileName = item.FileName,
                FileSize = item.FileSize,
                IsFolder = item.IsFolder,
                SysFilePath = item.FilePath,
                ChildCount = item.ChildCount,
                FileMimeType = item.MimeType,
                ThumbnailURL = item.thumbnailLink,
                SmallThumbnailURL = item.thumbnailLinkSmall,
                PhotoLink = item.link,
                CloudIdentifyId = CloudParentNode?.CloudIdentifyId,
                CloudType = CloudParentNode?.CloudType ?? CloudEnum.UnKnown,
                BelongViewType = viewType
            };
            // FileInformation times are text, parsed by SetTimes.
            SetTimes(model, item.CreatedDateTime, item.LastModifiedDateTime);
            SetFileType(model, item.MimeType);
            return model;
        }

        /// <summary>
        /// An item of iCloud Drive
        /// </summary>
        protected CloudDetailEntityModel CreateCloudUIModelFromWeb(IMBiCloudDriveFileEntity item)
        {
            CloudDetailEntityModel model = new CloudDetailEntityModel
            {
                FileId = item.Drivewsid,
                ParentID = item.ParentId,
                Drivewsid = item.Drivewsid,
                Docwsid = item.Docwsid,
                Zone = item.Zone,
                Etag = item.Etag,
                FileName = string.IsNullOrEmpty(item.Extension) ? item.Name : item.Name + "." + item.Extension,
                FileSize = item.Size,
                IsFolder = item.Type != "file",
                CloudIdentifyId = CloudParentNode?.CloudIdentifyId,
                CloudType = CloudEnum.iCloud,
                BelongViewType = viewType
            };
            SetTimes(model, null, item.DateModified);
            // No MIME type is passed, so the type comes from the name's extension.
            SetFileType(model, null);
            return model;
        }

        /// <summary>
        /// A starred item (FileId: the item's id in its drive; DocumentId: the star's id)
        /// </summary>
        protected CloudDetailEntityModel CreateCloudUIModelForFavorite(FileInformation item)
        {
            CloudDetailEntityModel model = new CloudDetailEntityModel
            {
                FileId = item.data_path_id,
                DocumentId = item.FileId,
                ParentID = item.data_album_id,
                FileName = item.FileName,
                FileSize = item.FileSize,
                IsFolder = item.IsFolder,
                CloudIdentifyId = item.data_drive_id,
                ThumbnailURL = item.data_thumb?.middle,
                SmallThumbnailURL = item.data_thumb?.small,
                SourceData = item,
                IsCollected = true
            };
            // Drive type and name come from the service name, since these items can come from any
            // drive.
            GetCloudTypeAndDisplayName(model, item.data_drive_service);
            SetTimes(model, item.CreatedDateTime, item.LastModifiedDateTime);
            SetFileType(model, null);
            return model;
        }

        /// <summary>
        /// A shared item (DocumentId: the share's id, or the starred share's id)
        /// </summary>
        protected CloudDetailEntityModel CreateCloudUIModelForShare(FileInformation item, ShareDataType shareType)
        {
            CloudDetailEntityModel model = new CloudDetailEntityModel
            {
                FileId = item.FileId,
                DocumentId = shareType == ShareDataType.FavoriteShareData ? item.share_favorite_id : item.share_id,
                ParentID = item.data_album_id,
                FileName = item.FileName,
                FileSize = item.FileSize,
                IsFolder = item.IsFolder,
                CloudIdentifyId = item.data_drive_id,
                ShareLink = item.data_link,
                SharePassword = item.data_password,
                ThumbnailURL = item.data_thumb?.middle,
                SmallThumbnailURL = item.data_thumb?.small,
                SourceData = item
            };
            int number;
            // Counts that don't parse keep the model's defaults.
            if (int.TryParse(item.data_visit, out number))
            {
                model.VisitCount = number;
                model.VisitCountText = number.ToString();
            }
            if (int.TryParse(item.data_download_number, out number))
            {
                model.DownloadNumber = number;
            }
            if (int.TryParse(item.data_max_download, out number))
            {
                model.ShareMaxDownload = number;
            }
            DateTime expire;
            // A missing or unparsable expiry shows the text of ShareSetting_Modify_ValidTime_1
            // instead of a date.
            if (DateTime.TryParse(item.data_expire_at, out expire))
            {
                model.ShareExpireTime = expire;
                model.ShareExpireLimit = expire.ToString(Converts.ConvertParameters.timeFormat);
            }
            else
            {
                model.ShareExpireLimitKey = "ShareSetting_Modify_ValidTime_1";
                model.ShareExpireLimit = LanguageResManager.GetResourceValue(model.ShareExpireLimitKey);
            }
            GetCloudTypeAndDisplayName(model, item.data_drive_service);
            SetTimes(model, item.CreatedDateTime, item.LastModifiedDateTime);
            SetFileType(model, item.MimeType);
            return model;
        }

        private static void SetTimes(CloudDetailEntityModel model, string created, string modified)
        {
            DateTime time;
            // Null or unparsable times leave the model's times unset.
            if (DateTime.TryParse(created, out time))
            {
                model.CreateTime = time;
            }
            if (DateTime.TryParse(modified, out time))
            {
                model.LastTime = time;
            }
        }

        private static void SetFileType(CloudDetailEntityModel model, string mimeType)
        {
            if (model.IsFolder)
            {
                model.FileType = FileTypeEnum.Folder;
            }
            else
            {
                string extension = FileNameTool.GetFileExtension(model.FileName);
                // The MIME type decides the type first. When it is missing or maps to Other, the
                // extension decides.
                FileTypeEnum fileType = string.IsNullOrEmpty(mimeType) ? FileTypeEnum.Other : FileMimeTypeHelper.GetInstence().GetFileTypeEnum(mimeType);
                model.FileType = fileType == FileTypeEnum.Other ? ToolsHelperView.GetFileType(extension) : fileType;
                if (!string.IsNullOrEmpty(extension))
                {
                    // Shown upper-case, e.g. "pdf" becomes "PDF".
                    model.FileExtension = extension.ToUpper();
                }
            }
            // Runs after the type is set, which the icon is picked from.
            model.GetFileIConCommon();
        }

        #endregion
    }
}
