/*
 * A bindable view model for one sync task row, holding everything the view shows about it: the
 * source and target clouds, mode, channel and frequency, progress, start and end times, success
 * and failure counts, failure details and the cancel, edit and restart commands. Most setters
 * store the value and then raise OnPropertyChanged from ViewModelBase with the property's own
 * name, so bound controls refresh. Other code fills it in and owns the command objects. A few
 * setters keep extra rules: Progress only moves upward, FailedText also sets FailedTextVisibility,
 * and IsTrafficNotEnough can reveal the restart button.
 */
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel;
using System;
using Clouder.Data;
using System.Windows;
using System.Windows.Input;
using ToolHelper.Common;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Clouder.Share;

namespace AnyTrans_for_Cloud.Model.Sync
{
    /// <summary>
    /// Holds state and raises change notifications, with no task logic of its own; callers set the
    /// text, brushes and visibilities to match the task's state.
    /// </summary>
    public class SyncTaskModel : ViewModelBase
    {
        #region private var
         /// <summary>
         /// _tasskId backs TaskID and is used under that spelling.
         /// </summary>
         private string _tasskId;
         private string _status;
         private string _errorMessage;
         /// <summary>
         /// Null means no creation time has been recorded.
         /// </summary>
         private DateTime? _createTime;
         private TaskItemModel _task;
         private ListViewSourceTypeEnum _transferEnumType;
         private string _taskImage;
         private ICommand _cancelCommand;
         private ICommand _editCommand;
         private ICommand _restartCommand;
        #endregion

        #region public var
        /// <summary>
        /// TaskID, Status, ErroeMessage and CreateTime raise no change notification, so a bound
        /// view sees a new value only when it reads the property again.
        /// </summary>
        public string TaskID
        {
            get { return _tasskId; }
            set { _tasskId = value; }
        }
        public string Status
        {
            get { return _status; }
            set { _status = value; }
        }
        public string ErroeMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }
        public DateTime? CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }

        /// <summary>
        /// Raises "Task" after storing, so bindings that go through Task re-read the whole item.
        /// </summary>
        public TaskItemModel Task
        {
            get { return _task; }
            set
            {
                this._task = value;
                OnPropertyChanged("Task");
            }
        }
        /// <summary>
        /// The setter raises a change named "Progress", not "TransferEnumType", so bindings to
        /// Progress re-read while bindings to this property are not told of the new value.
        /// </summary>
        public ListViewSourceTypeEnum TransferEnumType
        {
            get { return _transferEnumType; }
            set 
            {
                this._transferEnumType = value;
                OnPropertyChanged("Progress");
            }
        }

        public string TaskImage
        {
            get { return _taskImage; }
            set
            {
                _taskImage = value;
                OnPropertyChanged("TaskImage");
            }
        }
        /// <summary>
        /// The command is assigned from outside and is null until then; a button bound to it stays
        /// inert while it is null.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
            set
            {
                _cancelCommand = value;
                OnPropertyChanged("CancelCommand");
            }
        }
        public ICommand EditCommand
        {
            get { return _editCommand; }
            set
            {
                _editCommand = value;
                OnPropertyChanged("EditCommand");
            }
        }
        public ICommand RestartCommand
        {
            get { return _restartCommand;}
            set
            {
                _restartCommand = value;
                OnPropertyChanged("RestartCommand");
            }
        }
        #region property
        /// <summary>
        /// 源网盘名称
        /// </summary>
        private string _sourceCloudName;
        /// <summary>
        /// 源网盘用户名
        /// </summary>
        private string _sourceCloudUserName;
        /// <summary>
        /// 源网盘图标
        /// </summary>
        private string _sourceCloudIcon;
        /// <summary>
        /// 目标网盘名称
        /// </summary>
        private string _targetCloudName;
        /// <summary>
        /// 目标网盘用户名
        /// </summary>
        private string _targetCloudUserName;
        /// <summary>
        /// 目标网盘图标
        /// </summary>
        private string _targetCloudIcon;
        /// <summary>
        /// 同步模式
        /// </summary>
        private string _syncMode;
        /// <summary>
        /// 同步渠道
        /// </summary>
        private string _syncChannel;
        /// <summary>
        /// 渠道显示状态
        /// </summary>
        private Visibility _syncChannelVisibility;

        /// <summary>
        /// syncTaskFrequence and syncFrequencyVisibility back SyncTaskFrequence and
        /// PSyncFrequencyVisibility further down. With no initializer, the Visibility field takes
        /// the enum default, Visible. The same holds for _syncChannelVisibility,
        /// visibilitySuccessCount and visibilityTransferFailed, unlike the fields set to Collapsed.
        /// </summary>
        private string syncTaskFrequence;
        private Visibility syncFrequencyVisibility;
        /// <summary>
        /// 源网盘名称
        /// </summary>
        public string PSourceCloudName
        {
            get { return _sourceCloudName; }
            set
            {
                _sourceCloudName = value;
                OnPropertyChanged("PSourceCloudName");
            }
        }
        /// <summary>
        /// 源网盘用户名
        /// </summary>
        public string PSourceCloudUserName
        {
            get { return _sourceCloudUserName; }
            set
            {
                _sourceCloudUserName = value;
                OnPropertyChanged("PSourceCloudUserName");
            }
        }
        /// <summary>
        /// 源网盘图标
        /// </summary>
        public string PSourceCloudIcon
        {
            get { return _sourceCloudIcon; }
            set
            {
                _sourceCloudIcon = value;
                OnPropertyChanged("PSourceCloudIcon");
            }
        }
        /// <summary>
        /// 目标网盘名称
        /// </summary>
        public string PTargetCloudName
        {
            get { return _targetCloudName; }
            set
            {
                _targetCloudName = value;
                OnPropertyChanged("PTargetCloudName");
            }
        }
        /// <summary>
        /// 目标网盘用户名
        /// </summary>
        public string PTargetCloudUserName
        {
            get { return _targetCloudUserName; }
            set
            {
                _targetCloudUserName = value;
                OnPropertyChanged("PTargetCloudUserName");
            }
        }
        /// <summary>
        /// 目标网盘图标
        /// </summary>
        public string PTargetCloudIcon
        {
            get { return _targetCloudIcon; }
            set
            {
                _targetCloudIcon = value;
                OnPropertyChanged("PTargetCloudIcon");
            }
        }

        /// <summary>
        /// 同步模式
        /// </summary>
        public string PSyncMode
        {
            get { return _syncMode; }
            set
            {
                _syncMode = value;
                OnPropertyChanged("PSyncMode");
            }
        }

        /// <summary>
        /// 同步渠道
        /// </summary>
        public string PSyncChannel
        {
            get { return _syncChannel; }
            set
            {
                _syncChannel = value;
                OnPropertyChanged("PSyncChannel");
            }
        }

        /// <summary>
        /// Starts as Visible because its field has no initializer, so the channel shows until a
        /// caller collapses it.
        /// </summary>
        public Visibility PSyncChannelVisibility
        {
            get { return _syncChannelVisibility; }
            set
            {
                _syncChannelVisibility = value;
                OnPropertyChanged("PSyncChannelVisibility");
            }
        }

        /// <summary>
        /// Starts at 0, which is also the floor for accepted values.
        /// </summary>
        private double _progress;
        public double Progress
        {
            get { return _progress; }
            // Only a strictly larger value is stored and announced. At 40, setting 30 or 40 is
            // ignored, while 55 is stored and raises "Progress". There is no way through this
            // setter to lower the value once set.
            set
            {
                if (value > _progress)
                {
                    _progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }

        /// <summary>
        /// "--" is what the view shows until a real start time string is assigned; PEndTime works
        /// the same way.
        /// </summary>
        private string _startTime = "--";
        public string PStartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                OnPropertyChanged("PStartTime");
            }
        }

        private string _endTime = "--";
        public string PEndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                OnPropertyChanged("PEndTime");
            }
        }



        private string _failedText;
        /// <summary>
        /// Collapsed by default, so the tips stay hidden until a caller shows them.
        /// </summary>
        private Visibility _transferTipsVisibility = Visibility.Collapsed;
        public Visibility TransferTipsVisibility
        {
            get { return _transferTipsVisibility; }
            set
            {
                // Notifies only when the value differs, so setting the same visibility twice
                // raises one change, not two.
                if (value != _transferTipsVisibility)
                {
                    _transferTipsVisibility = value;
                    OnPropertyChanged("TransferTipsVisibility");
                }
            }
        }

        /// <summary>
        /// _fialedPanelVisibility backs FailedPanelVisibility under that spelling. Unlike
        /// TransferTipsVisibility, its setter notifies even when the value is unchanged.
        /// </summary>
        private Visibility _fialedPanelVisibility = Visibility.Collapsed;
        public Visibility FailedPanelVisibility
        {
            get { return _fialedPanelVisibility; }
            set
            {
                _fialedPanelVisibility = value;
                OnPropertyChanged("FailedPanelVisibility");
            }
        }



        /// <summary>
        /// Setting this also drives FailedTextVisibility, so callers need not set both.
        /// </summary>
        public string FailedText
        {
            get { return _failedText; }
            set 
            { 
                _failedText = value;
                // Null or "" collapses the failure text, and any other string makes it Visible.
                // FailedTextVisibility raises its own change first, and "FailedText" is raised
                // after it.
                if (string.IsNullOrEmpty(value))
                {
                    FailedTextVisibility = Visibility.Collapsed;
                }
                else
                {
                    FailedTextVisibility = Visibility.Visible;
                }
                OnPropertyChanged("FailedText"); 
            }
        }

        /// <summary>
        /// The success tip text is held as given; nothing here formats it.
        /// </summary>
        private string _transferSuccessTips;
        /// <summary>
        /// 成功的传输
        /// </summary>
        public string TransferSuccessTips
        {
            get { return _transferSuccessTips; }
            set
            {
                _transferSuccessTips = value;
                OnPropertyChanged("TransferSuccessTips");
            }
        }
        /// <summary>
        /// The success and failure counts are strings the caller formats, so no arithmetic happens
        /// here.
        /// </summary>
        private string _transferSuccessConut;
        public string TransferSuccessConut
        {
            get { return _transferSuccessConut; }
            set
            {
                _transferSuccessConut = value;
                OnPropertyChanged("TransferSuccessConut");
            }
        }
        private string _transferFailedCount;
        public string TransferFailedCount
        {
            get { return _transferFailedCount; }
            set
            {
                _transferFailedCount = value;
                OnPropertyChanged("TransferFailedCount");
            }
        }

        /// <summary>
        /// Holds a WPF TextBlock element rather than text. Like any DispatcherObject, it is tied to
        /// the thread that created it, normally the UI thread.
        /// </summary>
        private TextBlock _transferingTips;
        public TextBlock TransferingTips
        {
            get { return _transferingTips; }
            set
            {
                _transferingTips = value;
                OnPropertyChanged("TransferingTips");
            }
        }

        /// <summary>
        /// Created empty, so TransferFailedList is never null unless a caller assigns null. Adding
        /// or removing entries notifies the view through the collection itself, but replacing the
        /// whole collection through the setter raises no change.
        /// </summary>
        private ObservableCollection<string> _transferFailedList = new ObservableCollection<string>();
        public ObservableCollection<string> TransferFailedList
        {
            get { return _transferFailedList; }
            set { _transferFailedList = value; }
        }


        private Visibility _detailVisibility = Visibility.Collapsed;
        public Visibility DetailVisibility
        {
            get { return _detailVisibility; }
            set
            {
                _detailVisibility = value;
                OnPropertyChanged("DetailVisibility");
            }
        }


        /// <summary>
        /// Normally changed through FailedText; setting it directly can make it disagree with
        /// whether FailedText is empty.
        /// </summary>
        private Visibility failedTextVisibility = Visibility.Collapsed;
        public Visibility FailedTextVisibility
        {
            get { return failedTextVisibility; }
            set
            {
                failedTextVisibility = value;
                OnPropertyChanged("FailedTextVisibility");
            }
        }


        /// <summary>
        /// The progress area starts Collapsed and appears only when a caller sets it Visible.
        /// </summary>
        private Visibility transferProgressVisibility = Visibility.Collapsed;

        public Visibility TransferProgressVisibility
        {
            get { return transferProgressVisibility; }
            set
            {
                transferProgressVisibility = value;
                OnPropertyChanged("TransferProgressVisibility");
            }
        }


        private string transferProgressText;
        public string TransferProgressText
        {
            get { return transferProgressText; }
            set
            {
                transferProgressText = value;
                OnPropertyChanged("TransferProgressText");
            }
        }

        /// <summary>
        /// A short state label; TransferProgressText carries the progress wording separately.
        /// </summary>
        private string transferStateText;
        /// <summary>
        /// Loading等
        /// </summary>
        public string TransferStateText
        {
            get { return transferStateText; }
            set
            {
                transferStateText = value;
                OnPropertyChanged("TransferStateText");
            }
        }

        /// <summary>
        /// The canceling indicator and its text are set by callers while a cancel is in progress;
        /// the indicator starts Collapsed.
        /// </summary>
        private Visibility cancelingVisibility = Visibility.Collapsed;

        public Visibility CancelingVisibility
        {
            get { return cancelingVisibility; }
            set
            {
                cancelingVisibility = value;
                OnPropertyChanged("CancelingVisibility");
            }
        }


        private string cancelingText;

        public string CancelingText
        {
            get { return cancelingText; }
            set
            {
                cancelingText = value;
                OnPropertyChanged("CancelingText");
            }
        }

        /// <summary>
        /// 同步频率 手动同步|实时同步|定时同步|定时备份
        /// </summary>
        public string SyncTaskFrequence
        {
            get { return syncTaskFrequence; }
            set
            {
                syncTaskFrequence = value;
                OnPropertyChanged("SyncTaskFrequence");
            }
        }

        /// <summary>
        /// 同步频率显示状态
        /// </summary>
        public Visibility PSyncFrequencyVisibility
        {
            get { return syncFrequencyVisibility; }
            set
            {
                syncFrequencyVisibility = value;
                OnPropertyChanged("PSyncFrequencyVisibility");
            }
        }

        /// <summary>
        /// Hidden by default; the only path shown here that makes it Visible apart from a direct
        /// set is IsTrafficNotEnough.
        /// </summary>
        private Visibility _restartButtonVisibility = Visibility.Collapsed;
        /// <summary>
        /// 重启Button是否显示
        /// </summary>
        public Visibility RestartButtonVisibility
        {
            get { return _restartButtonVisibility; }
            set
            {
                _restartButtonVisibility = value;
                OnPropertyChanged("RestartButtonVisibility");
            }
        }

        /// <summary>
        /// SourceCloudType and TargetCloudType are plain auto-properties without notification, so
        /// bindings read them once.
        /// </summary>
        public string SourceCloudType { get; set; }
        public string TargetCloudType { get; set; }

        /// <summary>
        /// Brushes.Red is a shared, frozen brush, so it can be used from any thread but not changed
        /// in place; assign a new brush to change the colour.
        /// </summary>
        private Brush failedBrush = Brushes.Red;
        public Brush FailedBrush
        {
            get { return failedBrush; }
            set
            {
                failedBrush = value;
                OnPropertyChanged("FailedBrush");
            }
        }

        private Visibility visibilityPartSuccess = Visibility.Collapsed;
        public Visibility VisibilityPartSuccess
        {
            get { return visibilityPartSuccess; }
            set
            {
                visibilityPartSuccess = value;
                OnPropertyChanged("VisibilityPartSuccess");
            }
        }

        /// <summary>
        /// Starts Visible by the enum default, so the success count shows until collapsed.
        /// </summary>
        private Visibility visibilitySuccessCount;
        public Visibility VisibilitySuccessCount
        {
            get { return visibilitySuccessCount; }
            set
            {
                visibilitySuccessCount = value;
                OnPropertyChanged("VisibilitySuccessCount");
            }
        }

        private Brush failedWebBrush = Brushes.Red;
        public Brush FailedWebBrush
        {
            get { return failedWebBrush; }
            set
            {
                failedWebBrush = value;
                OnPropertyChanged("FailedWebBrush");
            }
        }
        /// <summary>
        /// 传输失败个数显示状态
        /// </summary>
        private Visibility visibilityTransferFailed;
        public Visibility VisibilityTransferFailed
        {
            get { return visibilityTransferFailed; }
            set
            {
                visibilityTransferFailed = value;
                OnPropertyChanged("VisibilityTransferFailed");
            }
        }


        /// <summary>
        /// Zero margin on all four sides until a caller supplies one.
        /// </summary>
        private Thickness failedThickness = new Thickness(0, 0, 0, 0);
        /// <summary>
        /// 失败提示模块边距
        /// </summary>
        public Thickness FailedThickness
        {
            get { return failedThickness; }
            set
            {
                failedThickness = value;
                OnPropertyChanged("FailedThickness");
            }
        }
        private bool isTrafficNotEnough = false;

        /// <summary>
        /// true makes RestartButtonVisibility Visible before "IsTrafficNotEnough" is raised. false
        /// leaves the button as it was, so hiding it again needs a direct set of
        /// RestartButtonVisibility.
        /// </summary>
        public bool IsTrafficNotEnough
        {
            get { return isTrafficNotEnough; }
            set
            {
                isTrafficNotEnough = value;
                if (value)
                {
                    RestartButtonVisibility = Visibility.Visible;
                }
                OnPropertyChanged("IsTrafficNotEnough");
            }
        }

        /// <summary>
        /// Read once from LanguageResManager when the object is built, under the key
        /// "ExplainFontColor", so the resource manager must be ready before construction. A later
        /// change to that resource does not reach this model unless the brush is reassigned.
        /// </summary>
        private Brush transferStatBrush = LanguageResManager.GetBrushValue("ExplainFontColor");
        public Brush TransferStatBrush
        {
            get { return transferStatBrush; }
            set
            {
                transferStatBrush = value;
                OnPropertyChanged("TransferStatBrush");
            }
        }

        #endregion

        
        #endregion

    }
}
