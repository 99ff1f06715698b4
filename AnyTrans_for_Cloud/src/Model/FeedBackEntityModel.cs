/*
 * Tracks one attachment of a feedback upload for display: file name, type and size, upload
 * progress, state flags and a cancel command. It also holds the task id, paths and FBUploadModel
 * used by the upload. Properties shown in the view raise change notifications. The task id, the
 * two paths and FbModel raise none.
 */
using System.Windows.Threading;
using System.Windows;
using System.Windows.Input;
using CloudManagerment.Model;
using ToolHelper.Common;
using CloudManagerment;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.ViewModel;
using CloudModernUI.Controls;
using AnyTrans_for_Cloud.ViewModel.HelpViewModel;


namespace AnyTrans_for_Cloud.Model
{
    public class FeedBackEntityModel : ViewModelBase
    {
        /// <summary>
        /// Empty string until an upload task id is assigned; setting it raises no notification.
        /// </summary>
        private string _uploadFeedBackTaskId = "";
        public string UploadFeedBackTaskId
        {
            get { return _uploadFeedBackTaskId; }
            set { _uploadFeedBackTaskId = value; }
        }

        private string _uploadPath="";
        public string UploadPath
        {
            get { return _uploadPath; }
            set { _uploadPath = value; }
        }

        /// <summary>
        /// IsUploaded, IsUploading and IsUploadComplete are separate flags. Nothing in this class
        /// keeps them mutually exclusive, so the code driving the upload sets each one.
        /// </summary>
        private bool _isUploaded;
        public bool IsUploaded
        {
            get { return _isUploaded; }
            set { _isUploaded = value; OnPropertyChanged("IsUploaded"); }
        }

        private bool _isUploading;
        public bool IsUploading
        {
            get { return _isUploading; }
            set { _isUploading = value; OnPropertyChanged("IsUploading"); }
        }

        private bool _isUploadComplete;
        public bool IsUploadComplete
        {
            get { return _isUploadComplete; }
            set { _isUploadComplete = value; OnPropertyChanged("IsUploadComplete"); }
        }

        private string _feedBackPath = "";
        public string FeedBackPath
        {
            get { return _feedBackPath; }
            set { _feedBackPath = value; }
        }

        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; OnPropertyChanged("FileName"); }
        }

        private FileTypeEnum _fileType;
        public FileTypeEnum FileType
        {
            get { return _fileType; }
            set { _fileType = value; OnPropertyChanged("FileType"); }
        }

        /// <summary>
        /// Starts at -1 and stays there until a size is assigned, which keeps it distinct from an
        /// empty file's 0.
        /// </summary>
        private long _fileSize = -1;
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; OnPropertyChanged("FileSize"); }
        }

        /// <summary>
        /// Stored as given with no range check, so the caller decides the scale.
        /// </summary>
        private double _uploadProgress;
        public double UploadProgress
        {
            get { return _uploadProgress; }
            set { _uploadProgress = value; OnPropertyChanged("UploadProgress"); }
        }

        private FBUploadModel _fbModel;
        public FBUploadModel FbModel
        {
            get { return _fbModel; }
            set { _fbModel = value; }
        }

        private ICommand _cancelUploadCommand;
        public ICommand CancelUploadCommand
        {
            get { return _cancelUploadCommand; }
            set { _cancelUploadCommand = value; this.OnPropertyChanged("CancelUploadCommand"); }
        }
    }
}
