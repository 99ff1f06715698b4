using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ToolHelper.Common;

namespace ToolHelper.Model
{
    /// <summary>
    /// 传输历史列表的一行
    /// </summary>
    public class HistoryModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised on every set. Binding updates depend on the name strings passed to Set matching
        /// the property names exactly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private int _historyID;
        private string _historyName;
        private string _historyPath;
        private bool _isFolder;
        private bool _isCompelete;
        private FileTypeEnum _fileType;
        private string _fileMimyType;
        private CloudEnum _cloudType;
        private string _cloudIdentifyId;
        private ImageSource _cloudIcon;
        private string _targetFileId;
        private string _sourceFileId;
        private TransferTypeEnum _transferEnumType;
        private ListViewSourceTypeEnum _transferStatusEnumType;
        private long _transferSize;
        private long _transferTotalSize;
        private string _failedResonText;
        private string _belongAccountName;
        /// <summary>
        /// The find control starts hidden until a caller sets this to Visible.
        /// </summary>
        private Visibility _findVisibility = Visibility.Collapsed;
        private ICommand _commandFind;
        private ICommand _commandReStartTransfer;
        private ICommand _commandDelete;

        public int HistoryID { get { return _historyID; } set { Set(ref _historyID, value, "HistoryID"); } }

        public string HistoryName { get { return _historyName; } set { Set(ref _historyName, value, "HistoryName"); } }

        /// <summary>
        /// 下载为本地保存路径，上传为本地源路径
        /// </summary>
        public string HistoryPath { get { return _historyPath; } set { Set(ref _historyPath, value, "HistoryPath"); } }

        public bool IsFolder { get { return _isFolder; } set { Set(ref _isFolder, value, "IsFolder"); } }

        /// <summary>
        /// The name string keeps the property's own spelling, so a rename must change both
        /// together.
        /// </summary>
        public bool IsCompelete { get { return _isCompelete; } set { Set(ref _isCompelete, value, "IsCompelete"); } }

        public FileTypeEnum FileType { get { return _fileType; } set { Set(ref _fileType, value, "FileType"); } }

        public string FileMimyType { get { return _fileMimyType; } set { Set(ref _fileMimyType, value, "FileMimyType"); } }

        public CloudEnum CloudType { get { return _cloudType; } set { Set(ref _cloudType, value, "CloudType"); } }

        public string CloudIdentifyId { get { return _cloudIdentifyId; } set { Set(ref _cloudIdentifyId, value, "CloudIdentifyId"); } }

        public ImageSource CloudIcon { get { return _cloudIcon; } set { Set(ref _cloudIcon, value, "CloudIcon"); } }

        public string TargetFileId { get { return _targetFileId; } set { Set(ref _targetFileId, value, "TargetFileId"); } }

        public string SourceFileId { get { return _sourceFileId; } set { Set(ref _sourceFileId, value, "SourceFileId"); } }

        public TransferTypeEnum TransferEnumType { get { return _transferEnumType; } set { Set(ref _transferEnumType, value, "TransferEnumType"); } }

        public ListViewSourceTypeEnum TransferStatusEnumType { get { return _transferStatusEnumType; } set { Set(ref _transferStatusEnumType, value, "TransferStatusEnumType"); } }

        /// <summary>
        /// TransferSize is not checked against TransferTotalSize; both are stored as given.
        /// </summary>
        public long TransferSize { get { return _transferSize; } set { Set(ref _transferSize, value, "TransferSize"); } }

        public long TransferTotalSize { get { return _transferTotalSize; } set { Set(ref _transferTotalSize, value, "TransferTotalSize"); } }

        public string FailedResonText { get { return _failedResonText; } set { Set(ref _failedResonText, value, "FailedResonText"); } }

        public string BelongAccountName { get { return _belongAccountName; } set { Set(ref _belongAccountName, value, "BelongAccountName"); } }

        public Visibility FindVisibility { get { return _findVisibility; } set { Set(ref _findVisibility, value, "FindVisibility"); } }

        /// <summary>
        /// Commands are assigned by the owner of the row. Until then they are null and the bound
        /// control has no action.
        /// </summary>
        public ICommand CommandFind { get { return _commandFind; } set { Set(ref _commandFind, value, "CommandFind"); } }

        public ICommand CommandReStartTransfer { get { return _commandReStartTransfer; } set { Set(ref _commandReStartTransfer, value, "CommandReStartTransfer"); } }

        public ICommand CommandDelete { get { return _commandDelete; } set { Set(ref _commandDelete, value, "CommandDelete"); } }

        /// <summary>
        /// There is no equality check, so assigning the same value still raises PropertyChanged on
        /// the calling thread.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            field = value;
            // ?. reads the handler once, so a subscriber removed on another thread between the
            // check and the call causes no null reference.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
