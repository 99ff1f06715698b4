/*
 * Represents one share category for binding: its type, localized name, item count, loading and
 * loaded flags, selection, divider visibility, click command, parent node and a history list. The
 * properties raise change notifications, except ShareTypeNameKey. The constructor subscribes to
 * the language-change notification so ShareTypeName is re-read from ShareTypeNameKey on every
 * change.
 */
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel;
using ToolHelper.SysLog;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace AnyTrans_for_Cloud.Model.CloudDetail
{
    public class ShareDataTypeModel : ViewModelBase
    {
        /// <summary>
        /// Starts as an empty collection, so readers see no null unless a caller assigns one.
        /// Replacing the list raises a notification, while item changes are reported by the
        /// collection itself.
        /// </summary>
        private ObservableCollection<CloudDetailEntityModel> _backwardHistoryList = new ObservableCollection<CloudDetailEntityModel>();

        public ObservableCollection<CloudDetailEntityModel> BackwardHistoryList
        {
            get { return _backwardHistoryList; }
            set { _backwardHistoryList = value; OnPropertyChanged("BackwardHistoryList"); }
        }
        private ShareDataType _shareType;

        public ShareDataType ShareType
        {
            get { return _shareType; }
            set
            {
                _shareType = value;
                this.OnPropertyChanged("ShareType");
            }
        }
        private CloudDetailEntityModel _cloudParentNode;
        public CloudDetailEntityModel CloudParentNode
        {
            get
            {
                return _cloudParentNode;
            }
            set
            {
                _cloudParentNode = value;
                this.OnPropertyChanged("CloudParentNode");
            }
        }
        private string _shareTypeName = "";

        public string ShareTypeName
        {
            get { return _shareTypeName; }
            set
            {
                _shareTypeName = value;
                this.OnPropertyChanged("ShareTypeName");
            }
        }
        private double _shareDataCount;

        public double ShareDataCount
        {
            get { return _shareDataCount; }
            set
            {
                _shareDataCount = value;
                this.OnPropertyChanged("ShareDataCount");
            }
        }
        /// <summary>
        /// IsDataLoaded and IsLoadingData are separate flags that the model doesn't keep exclusive,
        /// so callers set both.
        /// </summary>
        private bool _isDataLoaded;

        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            set
            {
                _isDataLoaded = value;
                OnPropertyChanged("IsDataLoaded");
            }
        }

        private bool _isLoadingData;

        public bool IsLoadingData
        {
            get { return _isLoadingData; }
            set
            {
                _isLoadingData = value;
                OnPropertyChanged("IsLoadingData");
            }
        }

        private bool _isSelected;
        /// <summary>
        /// 当前选中的分享类型
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        private Visibility _borderLineVisual;

        public Visibility BorderLineVisual
        {
            get { return _borderLineVisual; }
            set
            {
                _borderLineVisual = value;
                OnPropertyChanged("BorderLineVisual");
            }
        }

        private ICommand _clickShareTypeCommand;

        public ICommand ClickShareTypeCommand
        {
            get { return _clickShareTypeCommand; }
            set
            {
                _clickShareTypeCommand = value;
                OnPropertyChanged("ClickShareTypeCommand");
            }
        }

        /// <summary>
        /// The lambda captures this model, so the shared notifier keeps it alive for as long as the
        /// subscription stays.
        /// </summary>
        public ShareDataTypeModel()
        {
            RadioNotification.GetInstence().LanguageUpdatedEvent += new RadioNotification.LanguageUpdatedHandler(() => {
                ShareTypeName = LanguageResManager.GetResourceValue(this.ShareTypeNameKey);
            });
        }

        /// <summary>
        /// Setting the key raises no notification and doesn't update ShareTypeName. The name
        /// changes only when the language-change notification fires, so the current name stays
        /// until then.
        /// </summary>
        private string shareTypeNameKey = null;
        /// <summary>
        /// 语言资源对应的Key,用于切换语言，自动字段名字
        /// </summary>
        public string ShareTypeNameKey
        {
            get
            {
                return shareTypeNameKey;
            }
            set
            {
                shareTypeNameKey = value;
            }
        }
    }
}
