using System;
using System.Windows.Media;
using AnyTrans_for_Cloud.Utilities;
using System.Windows;
using ToolHelper.Common;
using CloudObject.Model;
using AnyTrans_for_Cloud.ViewModel;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel;
using CloudUtilityViewModel = AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ToolHelper.Model;

namespace AnyTrans_for_Cloud.Model.CloudDetail
{
    public class CloudDetailEntityModel : ViewModelBase
    {
        public CloudDetailEntityModel()
        {
            //只弱引用模型，浏览过的文件模型不再使用后可被回收，回收后解除订阅
            WeakReference<CloudDetailEntityModel> weakModel = new WeakReference<CloudDetailEntityModel>(this);
            RadioNotification.LanguageUpdatedHandler languageUpdated = null;
            languageUpdated = delegate()
            {
                CloudDetailEntityModel model;
                if (!weakModel.TryGetTarget(out model))
                {
                    RadioNotification.GetInstence().LanguageUpdatedEvent -= languageUpdated;
                    return;
                }
                model.OnPropertyChanged("FileType");
                if (!string.IsNullOrEmpty(model.FileNameKey))
                {
                    model.FileName = LanguageResManager.GetResourceValue(model.FileNameKey);
                }
                if (!string.IsNullOrEmpty(model.ShareExpireLimitKey))
                {
                    model.ShareExpireLimit = LanguageResManager.GetResourceValue(model.ShareExpireLimitKey);
                }
                
            };
            RadioNotification.GetInstence().LanguageUpdatedEvent += languageUpdated;
        }


        #region Load Child Data and checked

        public bool isFromTreeView;
        public bool isChangeChild = true;
        public bool isChangeParent = true;
        public bool IsLoadingData
        {
            get { return _isLoadingData; }
            set
            {
                _isLoadingData = value;
                OnPropertyChanged("IsLoadingData");
            }
        }

        bool _isLoadingData = false;

        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            set
            {
                _isDataLoaded = value;
                OnPropertyChanged("IsDataLoaded");
                if (value && isFromTreeView)
                {
                    SetChildIsCheck(this._isSourceChecked);
                }
            }
        }

        bool _isDataLoaded = false;
        public TreeViewItem TreeViewPanel1
        {
            get { return _treeViewPanel1; }
            set
            {
                _treeViewPanel1 = value;
            }
        }
        TreeViewItem _treeViewPanel1;

        public TreeViewItem TreeViewPanel2
        {
            get { return _treeViewPanel2; }
            set
            {
                _treeViewPanel2 = value;
            }
        }
        TreeViewItem _treeViewPanel2;

        private bool isChanedChileExpand = true;

        private bool isSourceItemEnable = true;
        public bool IsSourceItemEnable
        {
            get
            {
                return isSourceItemEnable;
            }
            set
            {
                isSourceItemEnable = value;
                OnPropertyChanged("IsSourceItemEnable");
            }
        }

        bool isTargetItemEnable = true;

        public bool IsTargetItemEnable
        {
            get
            {
                return isTargetItemEnable;
            }
            set
            {
                isTargetItemEnable = value;
                OnPropertyChanged("IsTargetItemEnable");
            }
        }

        private bool? _isSourceChecked = false;


        public bool? IsSourceChecked
        {
            get { return _isSourceChecked; }
            set
            {
                if (value != _isSourceChecked)
                {
                    _isSourceChecked = value;
                    OnPropertyChanged("IsSourceChecked");
                    // Set Parent
                    if (isChangeParent && ParentEntityNode != null)
                    {
                        ParentEntityNode.SetIsSourceCheckedState();
                    }

                    SetChildIsCheck(value);

                    if (value != false)
                    {
                        IsTargetChecked = false;
                    }
                }
            }
        }

        bool _isTargetChecked = false;
        public bool IsTargetChecked
        {
            get { return _isTargetChecked; }
            set
            {
                _isTargetChecked = value;
                OnPropertyChanged("IsTargetChecked");
            }
        }

        private bool? _isHasFolder;
        public bool? IsHasFolder
        {
            get { return _isHasFolder; }
            set
            {
                _isHasFolder = value;

                OnPropertyChanged("IsHasFolder");
            }
        }

        bool _isExpand = false;
        public bool IsExpand
        {
            get
            {
                return _isExpand;
            }
            set
            {
                _isExpand = value;
                OnPropertyChanged("IsExpand");


                if (value && ParentEntityNode != null)
                {
                    ParentEntityNode.IsExpand = value;
                }

                if (!value && isChanedChileExpand && ChildFileList != null)
                {
                    foreach (var c in ChildFileList)
                    {
                        c.isChanedChileExpand = false;
                        c.IsExpand = false;
                        c.isChanedChileExpand = true;
                    }
                }
            }
        }


        private void SetChildIsCheck(bool? isChecked)
        {
            if (isChangeChild && ChildFileList != null && ChildFileList.Count > 0)
            {
                for (int i = 0; i < ChildFileList.Count; i++)
                {
                    ChildFileList[i].isChangeParent = false;
                    ChildFileList[i].IsSourceChecked = isChecked;
                    ChildFileList[i].isChangeParent = true;
                }
            }
        }

        private void SetIsSourceCheckedState()
        {
            double childerCount = 0.0;
            double checkedCount = 0.0;
            bool? isChecked = false;
            if (ChildFileList != null && ChildFileList.Count > 0)
            {
                for (int i = 0; i < ChildFileList.Count; i++)
                {
                    childerCount++;
                    if (ChildFileList[i].IsSourceChecked == true)
                    {
                        checkedCount++;
                    }
                    else if(ChildFileList[i].IsSourceChecked == null)
                    {
                        isChecked = null;
                        break;
                    }
                }
                if (isChecked!=null)
                {
                    if (checkedCount == childerCount)
                    {
                        isChecked = true;
                    }
                    else if (checkedCount == 0.0)
                    {
                        isChecked = false;
                    }
                    else
                    {
                        isChecked = null;
                    }
                }
                isChangeChild = false;
                IsSourceChecked = isChecked;
                isChangeChild = true;
            }
        }

        public void ResetCheckedState()
        {
            // Set Child
            SetChildIsCheck(false);
            IsTargetChecked = false;
            IsSourceChecked = false;
            if (ChildFileList != null && ChildFileList.Count > 0)
            {
                for (var i = 0; i < ChildFileList.Count; i++)
                {
                    ChildFileList[i].ResetCheckedState();
                }
            }
        }

        public void SetChildTargetChecked()
        {
            if (this.ChildFileList != null && this.ChildFileList.Count > 0)
            {
                for (var i = 0; i < ChildFileList.Count; i++)
                {
                    ChildFileList[i].IsTargetChecked = false;
                    ChildFileList[i].SetChildTargetChecked();
                }
            }
        }
        #endregion Load Child Data and checked
        
        #region ------ Propertys ------
        private object _sourceData = "";
        public object SourceData
        {
            get { return _sourceData; }
            set
            {
                _sourceData = value;
            }
        }

        private string _cloudDisplayName = "";
        public string CloudDisplayName
        {
            get { return _cloudDisplayName; }
            set
            {
                _cloudDisplayName = value;
                OnPropertyChanged("CloudDisplayName");
            }
        }

        private string _cloudIdentifyId;
        public string CloudIdentifyId
        {
            get { return _cloudIdentifyId; }
            set
            {
                _cloudIdentifyId = value;
                OnPropertyChanged("CloudIdentifyId");
            }
        }

        private bool _isRootNode = false;
        public bool IsRootNode
        {
            get { return _isRootNode; }
            set
            {
                _isRootNode = value;
            }
        }

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// 显示名
        /// </summary>
        public string DisplayName => FileName;

        public string FileNameKey
        {
            get { return fileNameKey; }
            set
            {
                fileNameKey = value;
            }
        }
        string fileNameKey;

        private string _fileExtension;
        public string FileExtension
        {
            get { return _fileExtension; }
            set
            {
                _fileExtension = value;
                OnPropertyChanged("FileExtension");
            }
        }

        private string _fileMimeType;
        public string FileMimeType
        {
            get { return _fileMimeType; }
            set
            {
                _fileMimeType = value;
            }
        }

        private string _fileId;
        public string FileId
        {
            get
            {
                return _fileId;
            }
            set
            {
                _fileId = value;
                OnPropertyChanged("FileId");
            }

        }
        
        private string _documentId;
        public string DocumentId
        {
            get
            {
                return _documentId;
            }
            set
            {
                _documentId = value;
            }

        }

        private long _fileSize = -1;
        public long FileSize
        {
            get { return _fileSize; }
            set
            {
                _fileSize = value;
                OnPropertyChanged("FileSize");
                this.FileSizeString = ToolsHelperView.GetByteUnit(_fileSize);
            }
        }


        private string _fileSizeString = "";
        public string FileSizeString
        {
            get { return _fileSizeString; }
            set
            {
                _fileSizeString = value;
                OnPropertyChanged("FileSizeString");
            }
        }

        private string _parentID = "root";
        public string ParentID
        {
            get { return _parentID; }
            set
            {
                _parentID = value;
                OnPropertyChanged("ParentID");
            }
        }

        private CloudDetailEntityModel _parentEntityNode;
        public CloudDetailEntityModel ParentEntityNode
        {
            get
            {
                return _parentEntityNode;
            }
            set
            {
                _parentEntityNode = value;
            }
        }

        private bool? _isChecked = false;
        public bool? IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;

                OnPropertyChanged("IsChecked");
            }
        }

        private bool _isFolder = true;
        public bool IsFolder
        {
            get { return _isFolder; }
            set
            {
                _isFolder = value;
                OnPropertyChanged("IsFolder");
            }
        }

        private DateTime? _createTime = null;
        public DateTime? CreateTime
        {
            get { return _createTime; }
            set
            {
                _createTime = value;
                OnPropertyChanged("CreateTime");
            }
        }

        private DateTime? _lastTime = null;
        public DateTime? LastTime
        {
            get { return _lastTime; }
            set
            {
                _lastTime = value;
                OnPropertyChanged("LastTime");
            }
        }

        private string _sysFilePath = "";
        public string SysFilePath
        {
            get { return _sysFilePath; }
            set
            {
                _sysFilePath = value;
                OnPropertyChanged("SysFilePath");
            }
        }

        private int _childCount = 0;
        public int ChildCount
        {
            get { return _childCount; }
            set
            {
                _childCount = value;
                OnPropertyChanged("ChildCount");
            }
        }
        private Visibility _createTimeVisibility;
        public Visibility CreateTimeVisibility
        {
            get { return _createTimeVisibility; }
            set {
                _createTimeVisibility = value;
                OnPropertyChanged("CreateTimeVisibility");
            }
        }

        private FileTypeEnum _fileType;
        public FileTypeEnum FileType
        {
            get { return _fileType; }
            set
            {
                _fileType = value;
                OnPropertyChanged("FileType");
            }
        }
        
        public bool LoadingThumb { get; set; }
        public bool LoadedThumbCompleted { get; set; }
        
        private ImageSource _iconImage;
        public ImageSource IconImage
        {
            get
            {
                return _iconImage;
            }
            set
            {
                if (value != null)
                {
                    _iconImage = value;
                    OnPropertyChanged("IconImage");
                }
            }
        }

        private ImageSource _iconImage32;
        public ImageSource IconImage32
        {
            get
            {
                return _iconImage32;
            }
            set
            {
                _iconImage32 = value;
                OnPropertyChanged("IconImage32");
            }
        }

        private ImageSource _cloudIcon;
        public ImageSource CloudIcon
        {
            get
            {
                return _cloudIcon;
            }
            set
            {
                _cloudIcon = value;
                OnPropertyChanged("CloudIcon");
            }
        }

        private CloudEnum _cloudType;
        public CloudEnum CloudType
        {
            get { return _cloudType; }
            set
            {
                _cloudType = value;
                if (Application.Current == null) { return; }
                Application.Current.Dispatcher.Invoke(new Action(() => 
                {
                    CloudIcon = CloudDataHelp.CreatCloudIcon(value, Enumeration.CloudIConSize.size_40);
                }));
            }
        }


        private CloudUtilityViewModel.ViewEnum _belongViewType;
        public CloudUtilityViewModel.ViewEnum BelongViewType
        {
            get
            {
                return _belongViewType;
            }
            set
            {
                _belongViewType = value;
                OnPropertyChanged("BelongViewType");
            }

        }
    
        private ImageSource _detailIconImage;
        public ImageSource DetailIconImage
        {
            get { return _detailIconImage; }
            set
            {
                _detailIconImage = value;
            }
        }

        private string _fileLocalPath;
        public string FileLocalPath
        {
            get { return _fileLocalPath; }
            set { _fileLocalPath = value; }
        }

        private string _menuIcon;
        public string MenuIcon
        {
            get { return _menuIcon; }
            set
            {
                _menuIcon = value;
                OnPropertyChanged("MenuIcon");
            }
        }

        private Visibility _moreVisibility = Visibility.Collapsed;
        public Visibility MoreVisibility
        {
            get
            {
                return _moreVisibility;
            }
            set
            {
                _moreVisibility = value;
                OnPropertyChanged("MoreVisibility");
            }
        }

        private bool _isDataEnable = true;
        public bool IsDataEnable
        {
            get
            {
                return _isDataEnable;
            }
            set
            {
                _isDataEnable = value;
                OnPropertyChanged("IsDataEnable");
            }
        }

        //--------------当前云盘相关属性-----------------
        public SearchCloudDrive SearchCloud { get; set; }

        private string _drivewsid = "";
        public string Drivewsid
        {
            get { return _drivewsid; }
            set
            {
                _drivewsid = value;
                OnPropertyChanged("Drivewsid");
            }
        }

        private string _docwsid = "";
        public string Docwsid
        {
            get { return _docwsid; }
            set
            {
                _docwsid = value;
                OnPropertyChanged("Docwsid");
            }
        }

        private string _etag = "";
        public string Etag
        {
            get { return _etag; }
            set
            {
                _etag = value;
            }
        }

        private string _zone = "";
        public string Zone
        {
            get { return _zone; }
            set
            {
                _zone = value;
                OnPropertyChanged("Zone");
            }
        }

        //这里异常重要，这个是移动到时候这个item 的drivewsid
        public CloudDetailEntityModel TargetiCloudDriveModel { get; set; }

        private string _childDrivewsid = "";
        public string ChildDrivewsid
        {
            get
            {
                return _childDrivewsid;
            }
            set
            {
                _childDrivewsid = value;
            }
        }

        private List<CloudDetailEntityModel> _downloadFileItems = new List<CloudDetailEntityModel>();
        public List<CloudDetailEntityModel> DownloadFileItems
        {
            get
            {
                return _downloadFileItems;
            }
            set
            {
                _downloadFileItems = value;
                OnPropertyChanged("DownloadFileItems");
            }

        }

        private List<CloudDetailEntityModel> _cachesCatalogs = new List<CloudDetailEntityModel>();
        public List<CloudDetailEntityModel> CachesCatalogs
        {
            get
            {
                return _cachesCatalogs;
            }
            set
            {
                _cachesCatalogs = value;
            }
        }

        private int _visitCount;
        public int VisitCount
        {
            get
            {
                return _visitCount;
            }
            set
            {
                _visitCount = value;
                OnPropertyChanged("VisitCount");

            }
        }

        private string _visitCountText = "";
        public string VisitCountText
        {
            get
            {
                return _visitCountText;
            }
            set
            {
                _visitCountText = value;
                OnPropertyChanged("VisitCountText");
            }
        }

        private DateTime? _shareExpireTime;
        public DateTime? ShareExpireTime
        {
            get
            {
                return _shareExpireTime;
            }
            set
            {
                _shareExpireTime = value;
                OnPropertyChanged("ShareExpireTime");
            }
        }

        public string ShareExpireLimitKey
        {
            get
            {
                return shareExpireLimitKey;
            }
            set
            {
                shareExpireLimitKey = value;
            }
        }

        string shareExpireLimitKey;

        private string _shareExpireLimit = "";
        public string ShareExpireLimit
        {
            get
            {
                return _shareExpireLimit;
            }
            set
            {
                _shareExpireLimit = value;
                OnPropertyChanged("ShareExpireLimit");
            }
        }

        private string _shareLink = "";
        public string ShareLink
        {
            get
            {
                return _shareLink;
            }
            set
            {
                _shareLink = value;
                OnPropertyChanged("ShareLink");
            }
        }

        private string _sharePassword = "";
        public string SharePassword
        {
            get
            {
                return _sharePassword;
            }
            set
            {
                _sharePassword = value;
                OnPropertyChanged("SharePassword");
            }
        }

        private int _shareMaxDownload;
        public int ShareMaxDownload
        {
            get
            {
                return _shareMaxDownload;
            }
            set
            {
                _shareMaxDownload = value;
                if (_shareMaxDownload > 0)
                {
                    DownloadNumberText = DownloadNumber + "/" + _shareMaxDownload;
                }
                else
                {
                    DownloadNumberText = LanguageResManager.GetResourceValue("ShareSetting_Modify_downloadCount_1");
                }
                OnPropertyChanged("ShareMaxDownload");
            }
        }

        private int _downloadNumber;
        public int DownloadNumber
        {
            get
            {
                return _downloadNumber;
            }
            set
            {
                _downloadNumber = value;
                OnPropertyChanged("DownloadNumber");
            }
        }

        private string _downloadNumberText = "";
        public string DownloadNumberText
        {
            get
            {
                return _downloadNumberText;
            }
            set
            {
                _downloadNumberText = value;
                OnPropertyChanged("DownloadNumberText");
            }
        }

        private Visibility _isModifyName = Visibility.Collapsed;
        public Visibility IsModifyName
        {
            get
            {
                return _isModifyName;
            }
            set
            {
                _isModifyName = value;
                OnPropertyChanged("IsModifyName");
            }
        }

        private string _modifyName;
        public string ModifyName
        {
            get
            {
                return _modifyName;
            }
            set
            {
                _modifyName = value;
                if (!string.IsNullOrEmpty(_modifyName))
                {
                    _modifyName = _modifyName.Trim();
                }

                OnPropertyChanged("ModifyName");
            }
        }

        private bool _isCreated = true;
        public bool IsCreated
        {
            get
            {
                return _isCreated;
            }
            set
            {
                _isCreated = value;
            }
        }

        private Visibility _backListVisible;
        public Visibility BackListVisible
        {
            get
            {
                return _backListVisible;
            }
            set
            {
                _backListVisible = value;
                OnPropertyChanged("BackListVisible");
            }
        }

        private TransferTypeEnum _transferType;
        public TransferTypeEnum TransferType
        {
            get
            {
                return _transferType;
            }
            set
            {
                _transferType = value;
                OnPropertyChanged("TransferType");
            }
        }
        
        private ListViewSourceTypeEnum _transferEnumType;
        public ListViewSourceTypeEnum TransferEnumType
        {
            get { return _transferEnumType; }
            set
            {
                _transferEnumType = value;

                if (_transferEnumType == ListViewSourceTypeEnum.Transfering)
                {
                    CancelTransfering = Visibility.Visible;
                    PauseTransfering = Visibility.Visible;
                    ReStartTransfering = Visibility.Collapsed;
                }
                else if (_transferEnumType == ListViewSourceTypeEnum.TransforPause)
                {
                    CancelTransfering = Visibility.Visible;
                    PauseTransfering = Visibility.Collapsed;
                    ReStartTransfering = Visibility.Visible;
                }
                else if (_transferEnumType == ListViewSourceTypeEnum.TransforRestart)
                {
                    CancelTransfering = Visibility.Collapsed;
                    PauseTransfering = Visibility.Collapsed;
                    ReStartTransfering = Visibility.Visible;
                }
                else if (_transferEnumType == ListViewSourceTypeEnum.TransforFail)
                {
                    CancelTransfering = Visibility.Visible;
                    PauseTransfering = Visibility.Collapsed;
                    ReStartTransfering = Visibility.Visible;
                }

                OnPropertyChanged("TransferEnumType");
            }
        }

        private Visibility _cancelTransfering = Visibility.Collapsed;
        public Visibility CancelTransfering
        {
            get { return _cancelTransfering; }
            set
            {
                _cancelTransfering = value;
                OnPropertyChanged("CancelTransfering");
            }
        }

        private Visibility _pauseTransfering = Visibility.Collapsed;
        public Visibility PauseTransfering
        {
            get { return _pauseTransfering; }
            set
            {
                _pauseTransfering = value;
                OnPropertyChanged("PauseTransfering");
            }
        }

        private Visibility _reStartTransfering = Visibility.Collapsed;
        public Visibility ReStartTransfering
        {
            get { return _reStartTransfering; }
            set
            {
                _reStartTransfering = value;
                OnPropertyChanged("ReStartTransfering");
            }
        }

        private bool _isStopTransfering = false;
        public bool IsStopTransfering
        {
            get
            {
                return _isStopTransfering;
            }
            set
            {
                _isStopTransfering = value;
            }
        }

        private bool _isTransfering;
        public bool IsTransfering
        {
            get
            {
                return _isTransfering;
            }
            set
            {
                _isTransfering = value;
                if (_isTransfering)
                {
                    IsDataEnable = false;
                }
                else
                {
                    IsDataEnable = true;
                }
            }
        }

        private string _transferID = "";
        public string TransferID
        {
            get
            {
                return _transferID;
            }
            set
            {
                _transferID = value;
            }
        }

        private long _transferTotalSize;
        public long TransferTotalSize
        {
            get
            {
                return _transferTotalSize;
            }
            set
            {
                _transferTotalSize = value;
                OnPropertyChanged("TransferTotalSize");
            }
        }

        private string _trasferTime = DateTime.Now.ToString("yyyy-MM-dd");
        public string TrasferTime
        {
            get
            {
                return _trasferTime;
            }
            set
            {
                _trasferTime = value;
                OnPropertyChanged("TrasferTime");
            }
        }

        private long _transferSize;
        public long TransferSize
        {
            get
            {
                return _transferSize;
            }
            set
            {
                _transferSize = value;
                OnPropertyChanged("TransferSize");
            }
        }


        private int _transferCount;
        public int TransferCount
        {
            get
            {
                return _transferCount;
            }
            set
            {
                _transferCount = value;
                OnPropertyChanged("TransferCount");
            }
        }

        private int _prepareCount;
        public int PrepareCount
        {
            get
            {
                return _prepareCount;
            }
            set
            {
                _prepareCount = value;
                OnPropertyChanged("PrepareCount");
            }
        }

        private int _transferTotalCount;
        public int TransferTotalCount
        {
            get
            {
                return _transferTotalCount;
            }
            set
            {
                _transferTotalCount = value;
                OnPropertyChanged("TransferTotalCount");
            }
        }

        private long _copySize;
        public long CopySize
        {
            get
            {
                return _copySize;
            }
            set
            {
                _copySize = value;
            }
        }

        //这个是传输的文件的本地路径
        private string _transferSourcePath = "";
        public string TransferSourcePath
        {
            get
            {
                return _transferSourcePath;
            }
            set
            {
                _transferSourcePath = value;
            }
        }

        //这个是传输的文件的目的路径
        private string _targetToPCPath = "";
        public string TargetToPCPath
        {
            get
            {
                return _targetToPCPath;
            }
            set
            {
                _targetToPCPath = value;
            }
        }

        private double _transferProgress;
        public double TransferProgress
        {
            get
            {
                return _transferProgress / 100 * 360;
            }
            set
            {
                if (value > _transferProgress + 0.06 || value == 0)
                {
                    _transferProgress = value;
                    TransferingTextTips = string.Format(LanguageResManager.GetResourceValue("TransferControl_TransferingProgressTips"), _transferProgress.ToString("0.00"));
                    OnPropertyChanged("TransferProgress");
                }
            }
        }

        private double _transferSpeed;
        public double TransferSpeed
        {
            get
            {
                return _transferSpeed;
            }
            set
            {
                _transferSpeed = value;
            }
        }

        private string _transferingTextTips = string.Format(LanguageResManager.GetResourceValue("TransferControl_TransferingProgressTips"), "0.00");
        public string TransferingTextTips
        {
            get
            {
                return _transferingTextTips;
            }
            set
            {
                _transferingTextTips = value;
                OnPropertyChanged("TransferingTextTips");
            }
        }

        private bool _isCompelete;
        public bool IsCompelete
        {
            get
            {
                return _isCompelete;
            }
            set
            {
                _isCompelete = value;
                OnPropertyChanged("IsCompelete");
            }
        }

        private string _statusText;
        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                OnPropertyChanged("StatusText");
            }
        }

        private HistoryModel _historyM;
        public HistoryModel HistoryM
        {
            get { return _historyM; }
            set { _historyM = value; }
        }

        private string _targetCloudFileId = "";
        public string TargetCloudFileId
        {
            get { return _targetCloudFileId; }
            set { _targetCloudFileId = value; }
        }

        private ICommand _commandTransferFind;
        public ICommand CommandTransferFind
        {
            get
            {
                return _commandTransferFind;
            }
            set
            {
                _commandTransferFind = value;
                OnPropertyChanged("CommandTransferFind");
            }
        }

        private ICommand _commandTransferDelete;
        public ICommand CommandTransferDelete
        {
            get
            {
                return _commandTransferDelete;
            }
            set
            {
                _commandTransferDelete = value;
                OnPropertyChanged("CommandTransferDelete");
            }
        }

        private ICommand _commandTransferRetry;
        public ICommand CommandTransferRetry
        {
            get
            {
                return _commandTransferRetry;
            }
            set
            {
                _commandTransferRetry = value;
                OnPropertyChanged("CommandTransferRetry");
            }
        }

        //释放传输相关的属性
        public void DisposeTransfer()
        {
            this.IsStopTransfering = false;
            this.IsTransfering = false;
            this.TransferSize = 0;
            this.TransferTotalSize = 0;
            this.CopySize = 0;
            this.TransferID = "";
            this.TransferProgress = 0;
            this.TargetToPCPath = "";
            this.TransferSourcePath = "";
            this.TransferType = TransferTypeEnum.None;
            this.TransferEnumType = ListViewSourceTypeEnum.TransforWaiting;
            this.HistoryM = null;
            this.TargetCloudFileId = null;
            this.StatusText = "";
            this.PrepareCount = 0;
            this.TransferCount = 0;

        }

        public void SetTransferFailStatus()
        {
            this.IsTransfering = false;
            this.IsCompelete = false;
            this.TransferingTextTips = LanguageResManager.GetResourceValue("TransferControl_TransferingFailedTxt");
            this.TransferEnumType = ListViewSourceTypeEnum.TransforFail;

        }

        private DateTime _startTrasferTime;
        public DateTime StartTrasferTime
        {
            get { return _startTrasferTime; }
            set
            {
                _startTrasferTime = value;
                OnPropertyChanged("StartTrasferTime");
            }
        }

        private ObservableCollection<CloudDetailEntityModel> _childFileList = new ObservableCollection<CloudDetailEntityModel>();
        public ObservableCollection<CloudDetailEntityModel> ChildFileList
        {
            get { return _childFileList; }
            set
            {
                _childFileList = value;
                OnPropertyChanged("ChildFileList");
            }
        }

        ObservableCollection<CloudDetailEntityModel> _couldMoveDataList = new ObservableCollection<CloudDetailEntityModel>();
        public ObservableCollection<CloudDetailEntityModel> CouldMoveDataList
        {
            get { return _couldMoveDataList; }
            set
            {
                _couldMoveDataList = value;
                OnPropertyChanged("CouldMoveDataList");
            }
        }


        private ICommand _commandOpenMenu;
        public ICommand CommandOpenMenu
        {
            get
            {
                return _commandOpenMenu;
            }
            set
            {
                _commandOpenMenu = value;
                OnPropertyChanged("CommandOpenMenu");
            }
        }

        private ICommand _commandCollection;
        public ICommand CommandCollection
        {
            get
            {
                return _commandCollection;
            }
            set
            {
                _commandCollection = value;
                OnPropertyChanged("CommandCollection");
            }
        }

        private ICommand _commandShare;
        public ICommand CommandShare
        {
            get
            {
                return _commandShare;
            }
            set
            {
                _commandShare = value;
                OnPropertyChanged("CommandShare");
            }
        }

        private ICommand _commandRefresh;
        public ICommand CommandRefresh
        {
            get
            {
                return _commandRefresh;
            }
            set
            {
                _commandRefresh = value;
                OnPropertyChanged("CommandRefresh");
            }
        }

        private ICommand _commandCopy;
        public ICommand CommandCopy
        {
            get
            {
                return _commandCopy;
            }
            set
            {
                _commandCopy = value;
                OnPropertyChanged("CommandCopy");
            }
        }

        private ICommand _commandDelete;
        public ICommand CommandDelete
        {
            get
            {
                return _commandDelete;
            }
            set
            {
                _commandDelete = value;
                OnPropertyChanged("CommandDelete");
            }
        }

        private ICommand _commandRename;
        public ICommand CommandRename
        {
            get
            {
                return _commandRename;
            }
            set
            {
                _commandRename = value;
                OnPropertyChanged("CommandRename");
            }
        }

        private ICommand _commandStopTransfer;
        public ICommand CommandStopTransfer
        {
            get
            {
                return _commandStopTransfer;
            }
            set
            {
                _commandStopTransfer = value;
                OnPropertyChanged("CommandStopTransfer");
            }
        }

        private ICommand _commandPauseTransfer;
        public ICommand CommandPauseTransfer
        {
            get
            {
                return _commandPauseTransfer;
            }
            set
            {
                _commandPauseTransfer = value;
                OnPropertyChanged("CommandPauseTransfer");
            }
        }

        private ICommand _commandReStartTransfer;
        public ICommand CommandReStartTransfer
        {
            get
            {
                return _commandReStartTransfer;
            }
            set
            {
                _commandReStartTransfer = value;
                OnPropertyChanged("CommandReStartTransfer");
            }
        }
        
        public string ThumbnailURL
        {
            get
            {
                return thumbnailURL;
            }
            set
            {
                thumbnailURL = value;
            }
        }
        string thumbnailURL;

        public string SmallThumbnailURL
        {
            get
            {
                return smallThumbnailURL;
            }
            set
            {
                smallThumbnailURL = value;
            }
        }
        string smallThumbnailURL;

        public string PhotoLink
        {
            get
            {
                return photoLink;
            }
            set
            {
                photoLink = value;
            }
        }
        string photoLink;

        private bool _isCollected;
        public bool IsCollected
        {
            get
            {
                return _isCollected;
            }
            set
            {
                _isCollected = value;
                OnPropertyChanged("IsCollected");
            }
        }

        public void GetFileIConCommon()
        {
            if (Application.Current == null) { return; }
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                IconImage = CloudDataHelp.GetFileTypeImage(this.FileType, "img");
                IconImage32 = CloudDataHelp.GetFileTypeImage(this.FileType, "img32");
            }));
        }

        private bool _isCreateFolder = false;
        public bool IsCreateFolder
        {
            get
            {
                return _isCreateFolder;
            }
            set
            {
                _isCreateFolder = value;                 
            }

        }

        public CloudDetailEntityModel CreateCopyNewEntityModel()
        {
            CloudDetailEntityModel newModel = new CloudDetailEntityModel()
            {
                 FileName = this.FileName,
                FileSize = this.FileSize,
                IsFolder = this.IsFolder,
                ChildCount = this.ChildCount,
                CloudType = this.CloudType,
                FileMimeType = this.FileMimeType,
                CloudIdentifyId = this.CloudIdentifyId
            };

            if (this.LastTime != null)
            {
                newModel.LastTime = this.LastTime;
            }

            if (this.CreateTime != null)
            {
                newModel.CreateTime = this.CreateTime;
            }
            newModel.FileExtension = this.FileExtension;
            newModel.FileType = this.FileType;
            newModel.IconImage = this.IconImage;
            newModel.IconImage32 = this.IconImage32;

            return newModel;
        }
        
        #endregion
    }
}
