/*
 * Base model for one connected cloud account as the UI shows it: names, a storage summary, service
 * type, icon, visit time, byte sizes, a check flag, a select command and a GUID. Most setters
 * raise a change notification through ViewModelBase. CloudNormalName, CloudType and ParentId raise
 * none, so views bound to them keep the value read at binding time. The model does no arithmetic:
 * the three byte sizes and the summary text are stored independently, and nothing here keeps them
 * consistent.
 */
using AnyTrans_for_Cloud.ViewModel;
using System;
using System.Windows.Input;
using ToolHelper.Common;
using ToolHelper.DataBase;
namespace AnyTrans_for_Cloud.Model
{
    public class CloudDataModelBase : ViewModelBase
    {
        private string _cloudDisplayName = "";
        public string CloudDisplayName
        {
            get { return _cloudDisplayName; }
            set { _cloudDisplayName = value; OnPropertyChanged("CloudDisplayName"); }
        }

        private string _cloudNormalName;
        public string CloudNormalName
        {
            get { return _cloudNormalName; }
            set { _cloudNormalName = value; }
        }

        private string _cloudRealName = "";
        public string CloudRealName
        {
            get { return _cloudRealName; }
            set { _cloudRealName = value; OnPropertyChanged("CloudRealName"); }
        }

        /// <summary>
        /// The text starts as "-- / --" and stays that way until a caller sets a summary; it is not
        /// derived from the size fields below.
        /// </summary>
        private string _cloudSizeMessage = "-- / --";
        public string CloudSizeMessage
        {
            get { return _cloudSizeMessage; }
            set { _cloudSizeMessage = value; OnPropertyChanged("CloudSizeMessage"); }
        }

        private CloudEnum _cloudType;
        public CloudEnum CloudType
        {
            get { return _cloudType; }
            set { _cloudType = value; }
        }

        private int _parentId;
        public int ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }
        
        private System.Windows.Media.ImageSource _cloudIcon;
        public System.Windows.Media.ImageSource CloudIcon
        {
            set { _cloudIcon = value; OnPropertyChanged("CloudIcon"); }
            get { return _cloudIcon; }
        }


        /// <summary>
        /// Null means no visit time has been recorded.
        /// </summary>
        private DateTime? _lastVisistTime;
        public DateTime? LastVisistTime
        {
            set { _lastVisistTime = value; OnPropertyChanged("LastVisistTime"); }
            get { return _lastVisistTime; }
        }

        /// <summary>
        /// Sizes are longs set one by one. For example, setting CloudUsedSize does not update
        /// CloudFreeSize or CloudTotalSize.
        /// </summary>
        private long _cloudTotalSize;
        public long CloudTotalSize
        {
            set { _cloudTotalSize = value; OnPropertyChanged("CloudTotalSize"); }
            get { return _cloudTotalSize; }
        }
        private long _cloudFreeSize;
        public long CloudFreeSize
        {
            set { _cloudFreeSize = value; OnPropertyChanged("CloudFreeSize"); }
            get { return _cloudFreeSize; }
        }

        private long _cloudUsedSize;
        public long CloudUsedSize
        {
            set { _cloudUsedSize = value; OnPropertyChanged("CloudUsedSize"); }
            get { return _cloudUsedSize; }
        }

        private bool _isChecked;
        public bool IsChecked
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


        private ICommand _selectCommand;

        public ICommand SelectCommand
        {
            get { return _selectCommand; }
            set { _selectCommand = value; OnPropertyChanged("SelectCommand"); }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so an unset model compares as "".
        /// </summary>
        private string _cloudGuid = "";
        public string CloudGuid
        {
            get { return _cloudGuid; }
            set { _cloudGuid = value; OnPropertyChanged("CloudGuid"); }
        }
    }
}
