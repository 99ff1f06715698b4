/*
 * Shows the contents of an iCloud Drive account as a folder tree and file list, and runs the
 * toolbar actions on it. The constructor builds a root node whose open command loads its children.
 * LoadCloudData marks a node busy and may clear it and show a loading view. Its background thread
 * then logs in from a stored cookie if there is no client, calls MoveFileSearchCallBack, and
 * blocks on the shared AutoResetEvent, which that method sets on each of its return paths. After
 * loading, thumbnails for image entries are fetched on the thread pool, while Delete, UploadFile
 * and RefreshData all work on the current folder and selection.
 */
using AnyTrans_for_Cloud.Utilities.Caches;
using AnyTrans_for_Cloud.Utilities.DataBaseManager;
using AnyTrans_for_Cloud.Utilities.LogManager;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.View.CustomControl;
using AnyTrans_for_Cloud.View.CustomControl.MessageShowControl;
using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.TransferManager;
using AnyTrans_for_Cloud.ViewModel.MenuControlViewModel;
using CloudManagerment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using AnyTrans_for_Cloud.iCloud.Model;
using AnyTrans_for_Cloud.iCloud;
using AnyTrans_for_Cloud.Model;
using Clouder;
using AnyTrans_for_Cloud.Enumeration;
using ToolHelper.Common;
using ToolHelper.DataBase;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel
{
    public class iCloudPhotoDetailViewModel : DetailBaseViewModel
    {
        public bool isCreateTreeView;
        /// <summary>
        /// Overwritten by every MoveFileSearchCallBack call with the listing it fetched, and read
        /// straight after within that same call.
        /// </summary>
        public IMBiCloudDriveFolderEntity _driveFolder;

        /// <summary>
        /// Supplies the account, cloud identity and ICloudClient; AutoLoginCloud replaces the
        /// client here on a successful cookie login.
        /// </summary>
        private MenuCloudDataMode _menuCloudData;
        public iCloudPhotoDetailViewModel(MenuCloudDataMode cloudbase)
            : base(cloudbase.iCloudAccount)
        {
            _menuCloudData = cloudbase;
            this.InitNoDataControl();
            // IsRootNode is what makes MoveFileSearchCallBack resolve the drive root through
            // GetDriverRootInfo instead of using a Drivewsid the node does not yet have.
            CloudDetailEntityModel initFile = new CloudDetailEntityModel()
            {
                IsRootNode = true,
                IsFolder = true,
                MenuIcon = cloudbase.CloudIcon != null ? cloudbase.CloudIcon.ToString() : null,
                CloudType = cloudbase.CloudType,
                FileName = cloudbase.CloudDisplayName,
                CloudIdentifyId = cloudbase.CloudGuid,
            };
            // The dispatcher call is synchronous, so IconImage32 is already set on the UI thread
            // before the constructor goes on.
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                initFile.IconImage32 = CloudDataHelp.CreatCloudIcon(initFile.CloudType, CloudIConSize.size_40);
            });
            // Opening the root from the menu hands it to GetNodeChildrenData.
            initFile.CommandOpenMenu = new RelayCommand(delegate(object para)
            {
                GetNodeChildrenData(initFile);
            });
            // The root is both the tree parent and the first expanded folder, so uploads and
            // refresh target the root until currentExpandedFolder changes.
            CloudParentNode = initFile;
            this.currentExpandedFolder = initFile;
            this.BindingToolMenuButton();
        }

        /// <summary>
        /// Builds a new NoDataControl on each call and wires its upload buttons to it;
        /// MoveFileSearchCallBack calls this again whenever the list ends up empty.
        /// </summary>
        public override void InitNoDataControl()
        {
            // Without a WPF Application there is no dispatcher, so nothing is built.
            if (System.Windows.Application.Current == null)
            {
                return;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                NoDataView = new NoDataControl(ListViewSourceTypeEnum.iCloudPhotoView);
                if (NoDataView.uploadFileBtn != null)
                {
                    NoDataView.uploadFileBtn.Click += UploadFileBtn_Click;
                }
                if (NoDataView.uploadFolderBtn != null)
                {
                    NoDataView.uploadFolderBtn.Click += UploadFolderBtn_Click;
                }
            });
        }

        /// <summary>
        /// Passing false makes UploadFile show a folder picker instead of a multi-file picker.
        /// </summary>
        private void UploadFolderBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.UploadFile(false);
        }

        private void UploadFileBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.UploadFile(true);
        }
        /// <summary>
        /// CreateButtonItems fills cachesToolBtnList, and each button then gets a command that
        /// routes to OnClickCommand and is gated by its own can-execute predicate.
        /// </summary>
        public override void BindingToolMenuButton()
        {
            this.CreateButtonItems(ViewEnum.iCloudPhotoView);
            if (this.cachesToolBtnList != null && this.cachesToolBtnList.Count > 0)
            {
                foreach (AnyTrans_for_Cloud.Model.ToolButtonModel item in this.cachesToolBtnList)
                {
                    // In C# 5 and later each foreach iteration has its own item, so each closure
                    // keeps its own button.
                    item.ClickCommand = new RelayCommand(delegate(object p)
                    {
                        this.OnClickCommand(item);
                    }, this.OnToolButtonCanExecute(item));
                }
            }
            this.CreateToolBtnVarDifFile(ToolBtnShowEnum.Default, false);
            // RefreshCommand and DeleteCommand are bound apart from the button list but call the
            // same Refresh and Delete as the matching toolbar buttons.
            this.RefreshCommand = new RelayCommand(delegate(object r)
            {
                this.Refresh();
            });
            this.DeleteCommand = new RelayCommand(delegate(object d)
            {
                this.Delete();
            });
        }
        /// <summary>
        /// Nothing runs when CheckCloudIsLost reports the cloud as lost. Button types with no case
        /// below, such as Move, Rename, Share and Collect, do nothing here.
        /// </summary>
        private void OnClickCommand(AnyTrans_for_Cloud.Model.ToolButtonModel toolButton)
        {
            if (CloudDataHelp.CheckCloudIsLost())
            {
                LogMessager.WriteInfo("Cloud Lost, CloudDetailViewModel Click Stop.");
                return;
            }
            AnyTrans_for_Cloud.Enumeration.ToolButtonEnum toolButtonEnum = toolButton.ButtonType;
            switch (toolButtonEnum)
            {
                case ToolButtonEnum.Copy:
                    // Copy and Cut only record the operation, the current selection and this view
                    // model as the source in ProgramCaches; no data moves at this point.
                    ProgramCaches.getInstence().HotkeyOperate = HotKeyEnum.Copy;
                    this.copyPastItems = this.GetSelectItems();
                    ProgramCaches.getInstence().CopySourceDetailBaseVM = this;
                    break;
                case ToolButtonEnum.Cut:
                    ProgramCaches.getInstence().HotkeyOperate = HotKeyEnum.Cut;
                    this.copyPastItems = this.GetSelectItems();
                    ProgramCaches.getInstence().CopySourceDetailBaseVM = this;
                    break;
                case ToolButtonEnum.Delete:
                    this.Delete();
                    break;
                case ToolButtonEnum.Download:
                    this.DownLoadToPC(false);
                    break;
                case ToolButtonEnum.ShowInfo:
                    this.ShowDetailInfo(this, false);
                    break;
                case ToolButtonEnum.Refresh:
                    this.Refresh();
                    break;
                case ToolButtonEnum.Sync:
                    this.TBSyncData(true);
                    break;
                case ToolButtonEnum.Preview:
                    if (this.SelectedFileNode != null)
                        this.PreviewCommand(this.SelectedFileNode);
                    break;
            }
        }
        /// <summary>
        /// Builds one predicate per button. All buttons are disabled while refreshing or loading,
        /// and the buttons that need items are also disabled when the current list is null or
        /// empty. For example, Download in an empty folder gives false, while Refresh there gives
        /// true.
        /// </summary>
        private Predicate<object> OnToolButtonCanExecute(ToolButtonModel toolButton)
        {
            return delegate(object b)
            {
                bool result = true;
                if (this.isRefresh || this.isLoadingData)
                {
                    result = false;
                }
                else
                {
                    AnyTrans_for_Cloud.Enumeration.ToolButtonEnum toolButtonEnum = toolButton.ButtonType;
                    if (toolButtonEnum == ToolButtonEnum.Copy || toolButtonEnum == ToolButtonEnum.Delete || toolButtonEnum == ToolButtonEnum.Download || toolButtonEnum == ToolButtonEnum.ShowInfo
                        || toolButtonEnum == ToolButtonEnum.Move || toolButtonEnum == ToolButtonEnum.Rename || toolButtonEnum == ToolButtonEnum.Share || toolButtonEnum == ToolButtonEnum.Collect)
                    {
                        if ((this.CloudCurrentDetailList == null) ||
                            (this.CloudCurrentDetailList.Count == 0))
                        {
                            result = false;
                        }
                    }
                }
                return result;
            };
        }

        /// <summary>
        /// Raised on the loading thread, not the UI thread, once a node's children have been
        /// fetched.
        /// </summary>
        public delegate void LoadDtaCompletedHandle(CloudDetailEntityModel model);

        public event LoadDtaCompletedHandle LoadDtaCompletedEvent;
        /// <summary>
        /// Handshake between LoadCloudData's worker thread and MoveFileSearchCallBack: it starts
        /// unsignaled, and as an auto-reset event each Set releases a single WaitOne.
        /// </summary>
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Reads the stored record for this user under the current login name and Base64-decodes
        /// its UTF-8 cookie bytes. A return code of 0 from CookieCloudLogin counts as success. A
        /// missing record, a null cookie, an empty decoded cookie or any non-zero code gives false.
        /// </summary>
        private bool AutoLoginCloud(string UserName)
        {
            bool autoLoginSucceed = false;
            AnyTrans_for_Cloud.iCloud.iCloudClient m_iCloudClient = new iCloudClient();
            iCloudModel cookieModel = iCloudDB.getInstence().QueryiCloudUserName(UserName, CloudManager.UserRealInfo.loginName);
            if (cookieModel != null)
            {
                if (cookieModel.Cookie != null)
                {
                    string cookie = Base64Helper.Base64Decode(Encoding.UTF8.GetString(cookieModel.Cookie));
                    if (!string.IsNullOrEmpty(cookie))
                    {
                        int login = m_iCloudClient.CookieCloudLogin(cookie);
                        autoLoginSucceed = (login == 0) ? true : false;
                        if (autoLoginSucceed)
                        {
                            // The new client is stored on both the account and the menu data, so
                            // later loads see a non-null ICloudClient and skip this login.
                            _menuCloudData.iCloudAccount.ICloudClient = m_iCloudClient;
                            _menuCloudData.ICloudClient = m_iCloudClient;
                        }
                    }
                }
            }
            return autoLoginSucceed;
        }
        /// <summary>
        /// 加载Cloud 数据
        /// </summary>
        /// <param name="currentEntityModel"></param>
        /// <param name="isSetLoadingAnimation"></param>
        public override void LoadCloudData(CloudDetailEntityModel currentEntityModel, bool isSetLoadingAnimation = true)
        {
            // Called without animation, as from the tree view, an already loaded or loading node
            // is skipped, so repeated expands do not fetch twice.
            if (!isSetLoadingAnimation)
            {
                if (currentEntityModel.IsDataLoaded || currentEntityModel.IsLoadingData)
                {
                    return;
                }
            }
            // Set before any thread starts, so a second tree call on the same node sees it as
            // busy.
            currentEntityModel.IsLoadingData = true;
            var parentFileId = currentEntityModel.FileId;
            if (isSetLoadingAnimation)
            {
                // isLoadingData also disables every toolbar button through OnToolButtonCanExecute.
                isLoadingData = true;
                if (System.Windows.Application.Current != null)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        if (!currentEntityModel.IsDataLoaded)
                        {
                            ProgramCaches.getInstence().ControlLoadingView(true);
                        }
                        // Both child lists of a not-yet-loaded node are cleared on the UI thread
                        // before refilling, because MoveFileSearchCallBack only appends; without
                        // this, a refresh would duplicate entries.
                        if (!currentEntityModel.IsDataLoaded && currentEntityModel.ChildFileList != null)
                        {
                            currentEntityModel.CouldMoveDataList.Clear();
                            currentEntityModel.ChildFileList.Clear();
                        }
                        // The main list is bound to the node's own child collection, so items
                        // appended later appear without rebinding.
                        CloudCurrentDetailList = currentEntityModel.ChildFileList;
                    });
                }
            }
            else
            {
                // On the tree path the node is only marked, and only the root replaces the main
                // list.
                currentEntityModel.isFromTreeView = true;
                if (currentEntityModel.IsRootNode)
                {
                    CloudCurrentDetailList = currentEntityModel.ChildFileList;
                }
            }
            if (!currentEntityModel.IsDataLoaded)
            {
                // The worker thread waits on autoResetEvent until MoveFileSearchCallBack signals.
                // If login fails the fetch is skipped, but the node is still marked loaded, so it
                // stays empty until RefreshData resets IsDataLoaded.
                Thread migrateCloudDataThread_S = new Thread(new ThreadStart(delegate
                {
                    bool isLoginSucceed = true;
                    if (_menuCloudData.ICloudClient == null)
                    {
                        isLoginSucceed = AutoLoginCloud(_menuCloudData.CloudEmail);
                    }
                    if (isLoginSucceed)
                    {
                        MoveFileSearchCallBack(currentEntityModel);
                        this.autoResetEvent.WaitOne();
                    }
                    isLoadingData = false;
                    currentEntityModel.IsDataLoaded = true;
                    if (isSetLoadingAnimation)
                    {
                        ProgramCaches.getInstence().ControlLoadingView(false);
                    }
                    if (LoadDtaCompletedEvent != null)
                    {
                        LoadDtaCompletedEvent(currentEntityModel);
                    }
                    currentEntityModel.IsLoadingData = false;
                    // Thumbnails are requested only after the list has been filled and the flags
                    // cleared.
                    GetCurrCloudListImage();
                    this.isRefresh = false;
                }));
                migrateCloudDataThread_S.Start();
            }
            else
            {
                // An already loaded node keeps its list and only has its busy flags cleared.
                isLoadingData = false;
                currentEntityModel.IsLoadingData = false;
            }
        }       
        /// <summary>
        /// Asks the drive for its root item details and copies only the first returned item. An
        /// exception is logged and treated as an empty reply, and an empty, undeserializable or
        /// itemless reply returns null; errorCode is whatever the client sets.
        /// </summary>
        private IMBiCloudDriveFolderEntity GetDriverRootInfo(ref int errorCode)
        {
            IMBiCloudDriveFolderEntity migrateFolder = null;
            string parameters = "/retrieveItemDetails";
            string jsonStr = "";
            try
            {
                jsonStr = _menuCloudData.ICloudClient.GetiCloudDriveContent(parameters, "", true, ref errorCode);
            }
            catch (Exception ex)
            {
                jsonStr = "";
                LogMessager.WriteInfo("Get iCloud Driver Exception:" + ex.Message);
            }
            if (!string.IsNullOrEmpty(jsonStr))
            {
                iCloudDriveContent driverRoot = SerializerHelper.DeserializeObject<iCloudDriveContent>(jsonStr);
                if (driverRoot != null)
                {
                    if (driverRoot.Items != null && driverRoot.Items.Any())
                    {
                        migrateFolder = new IMBiCloudDriveFolderEntity();
                        migrateFolder.Drivewsid = driverRoot.Items[0].Drivewsid;
                        migrateFolder.Docwsid = driverRoot.Items[0].docwsid;
                        migrateFolder.Zone = driverRoot.Items[0].zone;
                        migrateFolder.Name = driverRoot.Items[0].name;
                        migrateFolder.Etag = driverRoot.Items[0].etag;
                        migrateFolder.ParentId = driverRoot.Items[0].parentId;
                        migrateFolder.DateModified = driverRoot.Items[0].dateModified;
                        migrateFolder.Size = driverRoot.Items[0].size;
                        migrateFolder.Extension = driverRoot.Items[0].extension;
                        migrateFolder.Type = driverRoot.Items[0].type;
                        migrateFolder.MaxDepth = driverRoot.Items[0].maxDepth;
                        migrateFolder.NumberOfItems = driverRoot.Items[0].numberOfItems;
                    }
                }
            }
            return migrateFolder;
        }
        /// <summary>
        /// 点击treeview
        /// 当前节点没有child时请求数据，否则把子文件夹加入CouldMoveDataList
        /// </summary>
        /// <param name="detailEntityModel"></param>
        public void LoadCurrentChildNodeData(CloudDetailEntityModel detailEntityModel)
        {
            // Runs on the thread pool and, unlike LoadCloudData, does not wait on autoResetEvent
            // after calling MoveFileSearchCallBack.
            ThreadPool.QueueUserWorkItem(p =>
            {
                CloudDetailEntityModel cloudNode = detailEntityModel;
                if (System.Windows.Application.Current != null)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        // The move list is cleared first so that it is rebuilt, not appended to,
                        // on each click.
                        cloudNode.CouldMoveDataList.Clear();
                    });
                }
                var parentFileId = cloudNode.FileId;
                // An empty folder is fetched, which only fills ChildFileList. A folder that
                // already has children has just its subfolders copied into CouldMoveDataList, each
                // one added through the dispatcher.
                if (cloudNode.IsFolder && cloudNode.ChildFileList.Count == 0)
                {
                    cloudNode.IsLoadingData = true;
                    MoveFileSearchCallBack(cloudNode);
                }
                else if (cloudNode.IsFolder && cloudNode.ChildFileList.Count > 0)
                {
                    foreach (var item in cloudNode.ChildFileList)
                    {
                        if (item.IsFolder)
                        {
                            if (System.Windows.Application.Current != null)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(delegate
                                {
                                    cloudNode.CouldMoveDataList.Add(item);
                                });
                            }
                        }
                    }
                }
                isLoadingData = false;
                cloudNode.IsLoadingData = false;
            });
        }
        /// <summary>
        /// Fills currentEntityModel.ChildFileList from the drive. With no client it signals at
        /// once, so a waiting LoadCloudData thread is released rather than blocked.
        /// </summary>
        private void MoveFileSearchCallBack(CloudDetailEntityModel currentEntityModel)
        {
            if (_menuCloudData.ICloudClient == null)
            {
                autoResetEvent.Set();
                return;
            }
            int errorCode = 0;
            if (currentEntityModel.IsRootNode)
            {
                // The root's Drivewsid and Docwsid come from the root details and are stored on
                // the node before its children are requested.
                IMBiCloudDriveFolderEntity rootInfo = GetDriverRootInfo(ref errorCode);
                if (rootInfo != null)
                {
                    currentEntityModel.Drivewsid = rootInfo.Drivewsid;
                    currentEntityModel.Docwsid = rootInfo.Docwsid;
                    _driveFolder = _menuCloudData.ICloudClient.GetDriveChild(rootInfo.Drivewsid, ref errorCode);
                }
                else
                {
                    // If the root lookup fails, the failed or no-data view is shown only when
                    // nothing is listed yet.
                    if (CloudCurrentDetailList == null || CloudCurrentDetailList.Count == 0)
                    {
                        SetFailedNoData(false);
                    }
                    autoResetEvent.Set();
                    return;
                }
            }
            else
            {
                _driveFolder = _menuCloudData.ICloudClient.GetDriveChild(currentEntityModel.Drivewsid, ref errorCode);
            }
            if ((_driveFolder != null) && (_driveFolder.FileItemsList != null) && (_driveFolder.FileItemsList.Count > 0))
            {
                List<IMBiCloudDriveFileEntity> iFilesList = _driveFolder.FileItemsList;
                if (iFilesList != null && iFilesList.Count > 0)
                {
                    // Every entry whose Type is not "file" counts as a folder. For example, 3
                    // files and 1 folder give folderCount 1, so IsHasFolder is true; 4 files give
                    // false.
                    int folderCount = 0;
                    foreach (var iFile in iFilesList)
                    {
                        if (iFile.Type != "file")
                        {
                            folderCount++;
                        }
                        if (iFile != null)
                        {
                            // An item already in the download list is reused, so the listed row
                            // and the transfer entry are the same object.
                            CloudDetailEntityModel cloudItem = SearchTransferingTask(iFile.Docwsid);
                            if (cloudItem == null)
                            {
                                cloudItem = CreateCloudUIModelFromWeb(iFile);
                            }
                            // Items are added through the dispatcher because ChildFileList may be
                            // the collection bound as CloudCurrentDetailList.
                            System.Windows.Application.Current.Dispatcher.Invoke(delegate
                            {
                                cloudItem.ParentEntityNode = currentEntityModel;
                                currentEntityModel.ChildFileList.Add(cloudItem);
                            });
                        }
                    }
                    currentEntityModel.IsHasFolder = folderCount > 0 ? (bool?)true : (bool?)false;
                }
            }
            else
            {
                // An empty or failed listing clears the busy flags here, since no items follow.
                isLoadingData = false;
                currentEntityModel.IsLoadingData = false;
            }
            // An empty main list gets a freshly built no-data control.
            if (CloudCurrentDetailList == null || CloudCurrentDetailList.Count == 0)
            {
                InitNoDataControl();
            }
            // Final signal that releases the thread waiting in LoadCloudData.
            this.autoResetEvent.Set();
        }

        /// <summary>
        /// Looks in a snapshot of the download list for an entry whose FileId equals the given
        /// Docwsid and whose cloud type matches this root. A match is detached from its old parent
        /// and its children and load flags are reset, so it can be re-parented and loaded as a
        /// fresh node.
        /// </summary>
        private CloudDetailEntityModel SearchTransferingTask(string taskFileId)
        {
            List<CloudDetailEntityModel> downloadDataList = CloudTransferManager.getInstence().DownLoadDataList.ToList();
            CloudDetailEntityModel detailEntity = downloadDataList.Find(t => t.FileId == taskFileId && t.CloudType == this.CloudParentNode.CloudType);
            if (detailEntity != null)
            {
                detailEntity.ParentEntityNode = null;
                detailEntity.ChildFileList.Clear();
                detailEntity.CouldMoveDataList.Clear();
                detailEntity.IsDataLoaded = false;
                detailEntity.IsLoadingData = false;
            }
            return detailEntity;
        }
        /// <summary>
        /// Dropped paths take priority, and the drop state is reset so the next call uses the
        /// dialogs. The file dialog allows several files, while the folder dialog adds one path.
        /// Cancelling either dialog returns without uploading.
        /// </summary>
        public void UploadFile(bool importFiles = true)
        {
            List<string> lstFiles = new List<string>();
            if (IsDropImport)
            {
                if (DropFilePathes != null)
                {
                    lstFiles = DropFilePathes.ToList();
                }
                IsDropImport = false;
                DropFilePathes = null;
            }
            else
            {
                if (importFiles)
                {
                    System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
                    fileDialog.Multiselect = true;
                    if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        lstFiles = fileDialog.FileNames.ToList();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
                    if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        lstFiles.Add(folderDialog.SelectedPath);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            // An empty pick, for example a drop with null paths, is logged and nothing is
            // uploaded.
            if (lstFiles == null || lstFiles.Count() == 0)
            {
                IsDropImport = false;
                LogMessager.WriteInfo("Choose Files Is Null.");
                return;
            }
            LogMessager.WriteInfo(string.Format("Import {0} file count:{1}", CloudParentNode.DisplayName, lstFiles.Count()));

            ProgramCaches.getInstence().MainCloudView.MainTopControl?.OpenTransferTips(ListViewSourceTypeEnum.Upload, (int)lstFiles?.Count);

            UploadCloudDataManager uploadManager = new UploadCloudDataManager();

            // Uploads go to currentExpandedFolder, the folder currently shown, not necessarily the
            // root.
            uploadManager.UploadCloudData(lstFiles, this.currentExpandedFolder, CloudParentNode.CloudIdentifyId, CloudParentNode.CloudType);
        }

        /// <summary>
        /// Stays true from the time the confirm dialog opens until the delete thread finishes or
        /// the dialog is declined, so a second Delete during that time returns at once.
        /// </summary>
        private bool isDeleting;
        public void Delete()
        {
            if (_menuCloudData.ICloudClient == null)
            {
                return;
            }
            if (isDeleting)
            {
                return;
            }
            isDeleting = true;
            string titleMessage = LanguageResManager.GetResourceValue("CWTitle_DeleteFile");
            string tipMessage = LanguageResManager.GetResourceValue("CWTip_DeleteFile");
            ChildWindowModel cwModel = new ChildWindowModel();
            // The handler is attached before OpenConfirmWindow below, so the dialog result reaches
            // it.
            cwModel.WindowClosedEvent += delegate(bool result)
            {
                if (result)
                {
                    Thread migrateThread_deleteData = new Thread(new ThreadStart(
                        delegate
                        {
                            // The selection is read on the worker thread after confirmation, not
                            // when Delete was called.
                            List<CloudDetailEntityModel> selectItems = this.GetSelectItems();
                            if (selectItems == null || selectItems.Count() == 0)
                            {
                                this.isDeleting = false;
                                return;
                            }
                            // If any selected item is transferring, the whole delete is cancelled
                            // with a notice and nothing is sent.
                            IEnumerable<CloudDetailEntityModel> entityModels = from m in selectItems where m.IsTransfering == true select m;
                            if (entityModels != null && entityModels.Count() > 0)
                            {
                                titleMessage = LanguageResManager.GetResourceValue("CWTitle_FileIsTransfering");
                                tipMessage = LanguageResManager.GetResourceValue("CWTip_FileIsTransfering");
                                ToolsHelperView.OpenConfirmWindow(null, ButtonTypeEnum.Ok, titleMessage, tipMessage);
                                this.isDeleting = false;
                                return;
                            }
                            int deleteTotalCount = selectItems.Count();
                            int deleting = 0;
                            var tipsModel = MainTipsManager.CreateTopTipsModel(FlyOutEnum.Delete, deleteTotalCount);
                            tipsModel.TopTipsBorderVisual(true);
                            List<string> removeItems = new List<string>();

                            iCloudOperationInfo iCloudOperation = new iCloudOperationInfo();
                            iCloudOperation.operateType = iCloudOperatType.Delete;
                            iCloudOperation.operateItems = selectItems;

                            // All selected items go in one batch request. Only results with status
                            // "ok", in any case, are counted and removed from the UI. For example,
                            // 5 selected with 3 ok show progress 3 of 5 and end with the success
                            // tip, while 0 ok ends with the failure tip.
                            iCloudRenameGetItemsData deleteResultData = _menuCloudData.ICloudClient.iCloudDriverOperationManager(iCloudOperation) as iCloudRenameGetItemsData;
                            if (deleteResultData != null)
                            {
                                foreach (iCloudRenameGetData itemResult in deleteResultData.items)
                                {
                                    if (itemResult.status.ToLower() == "ok")
                                    {
                                        removeItems.Add(itemResult.drivewsid);
                                        deleting++;
                                        tipsModel.AlertText = string.Format(LanguageResManager.GetResourceValue("deleteFileProgressTips"), deleting, deleteTotalCount);
                                        //去除界面UI的item
                                        RemoveUIFileList(itemResult.drivewsid);
                                    }
                                }
                            }
                            // Only the ids confirmed as deleted are passed on to history.
                            DeleteHistoryOrFavorite(removeItems);
                            if (deleting > 0)
                            {
                                tipsModel.UpdateTopTipsModel(true);
                            }
                            else
                            {
                                tipsModel.UpdateTopTipsModel(false);
                            }
                            this.isDeleting = false;
                            tipsModel.TopTipsBorderVisual();
                        }));
                    migrateThread_deleteData.Start();
                    migrateThread_deleteData.Name = "DeleteThread";

                }
                else
                {
                    this.isDeleting = false;
                }
            };
            ToolsHelperView.OpenConfirmWindow(cwModel, ButtonTypeEnum.YesNO, titleMessage, tipMessage);
        }

        /// <summary>
        /// Has no effect when there is no history view model.
        /// </summary>
        private void DeleteHistoryOrFavorite(List<string> removeItems)
        {
            var cacher = ProgramCaches.getInstence();
            if (cacher.HistoryVM != null)
            {
                cacher.HistoryVM.FindHistoryToDelete(removeItems);
            }
        }
        /// <summary>
        /// Resetting the current folder's load flags makes LoadCloudData fetch again with the
        /// loading animation, which also clears the old children before refilling.
        /// </summary>
        public override void RefreshData()
        {
            this.isLoadingData = false;
            currentExpandedFolder.IsDataLoaded = false;
            currentExpandedFolder.IsLoadingData = false;
            ModifyNodeModel = null;

            LoadCloudData(currentExpandedFolder);
        }

        /// <summary>
        /// Collects the image entries of the current list into a fixed list first, so the
        /// background loop iterates over a snapshot. It then requests 512x384 thumbnails one at a
        /// time on the thread pool with the current client.
        /// </summary>
        public void GetCurrCloudListImage()
        {
            if (CloudCurrentDetailList != null && CloudCurrentDetailList.Count > 0)
            {
                var cloudImage = CloudImageHelp.getInstence();
                if (CloudCurrentDetailList != null && CloudCurrentDetailList.Count() > 0)
                {
                    var currphotoList = from t in CloudCurrentDetailList where t.FileType == FileTypeEnum.Image select t;
                    if (currphotoList != null && currphotoList.Count() > 0)
                    {
                        List<CloudDetailEntityModel> photoList = currphotoList.ToList();
                        ThreadPool.QueueUserWorkItem(para =>
                        {
                            for (int i = 0; i < photoList.Count(); i++)
                            {
                                if (i > photoList.Count())
                                {
                                    break;
                                }
                                CloudDetailEntityModel cellModel = photoList[i];
                                cloudImage.GetAppleDriveDetailInfo(cellModel, _menuCloudData.ICloudClient, ThumbnailSize.c512x384);
                            }
                        });
                    }
                }
            }
        }
    }
}
