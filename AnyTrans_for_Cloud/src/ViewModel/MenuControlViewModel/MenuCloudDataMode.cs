/*
 * Data item for one connected cloud account in the menus. The home page also uses these items to
 * build its list of recent clouds. One constructor fills the shared base-class fields from a
 * web-service Cloudbase record and the other from an iCloud account model. Each keeps its source
 * object so that DriveID and the iCloud client can be reached later. The item also carries menu
 * state (pinned to the top, placeholder for adding a cloud, enabled, lost focus) and the commands
 * the menu binds to.
 */
using AnyTrans_for_Cloud.Enumeration;
using AnyTrans_for_Cloud.iCloud;
using AnyTrans_for_Cloud.Model;
using AnyTrans_for_Cloud.Model.Icloud;
using AnyTrans_for_Cloud.ProductTour;
using AnyTrans_for_Cloud.Utilities;
using Clouder;
using Google.ProtocolBuffers.DescriptorProtos;
using System;
using System.Windows.Input;
using AnyTrans_for_Cloud.CloudFactory;
namespace AnyTrans_for_Cloud.ViewModel.MenuControlViewModel
{
    public class MenuCloudDataMode : CloudDataModelBase
    {
        private iCloudAccountModel _icloudAccount = null;
        private iCloudClient _iCloudClient;
        private Cloudbase _webCloudBaseModel;
        private ICommand _topCommand;
        private ICommand _removeCommand;
        /// <summary>
        /// Starts as "--". The CloudEmail setter ignores null or empty values, so an account
        /// without an email keeps "--", which then also appears in the tooltip.
        /// </summary>
        private String _cloudEmail = "--";
        private Boolean _isTopMenu = false;
        private Boolean _addCloudItem = false;
        private double _itemHeight = 80;
        private System.Windows.Visibility _itemVisibility;
        private Boolean _isMenuLostFocus = false;
        private Boolean _isCloudMenuEnabled = true;
        private String _toolTipMessage = "";
        public MenuCloudDataMode()
        {

        }
        /// <summary>
        /// webModel must not be null, because CloudId is read whatever the state of Cloud. Without
        /// a Cloud object, CloudType keeps its default value and the display name and tooltip are
        /// built from that default.
        /// </summary>
        public MenuCloudDataMode(Cloudbase webModel)
        {
            WebCloudBaseModel = webModel;
            if (webModel.Cloud != null)
            {
                CloudRealName = webModel.Cloud.CloudName;
            }
            CloudGuid = webModel.CloudId;
            if (webModel.DriverInfo != null)
            {
                // Free space is the quota total minus the quota used, each converted to Int64.
                // CloudUsedSize and CloudSizeMessage are not set by this constructor.
                CloudTotalSize = Convert.ToInt64(webModel.DriverInfo.quotaTotal);
                CloudFreeSize = Convert.ToInt64(webModel.DriverInfo.quotaTotal) - Convert.ToInt64(webModel.DriverInfo.quotaUsed);
            }
            if (webModel.Cloud != null)
            {
                CloudEmail = webModel.Cloud.CloudEmail;
                // The cloud type comes from the service field here, whereas the iCloud constructor
                // derives it from the cloud name.
                CloudType = CloudDataHelp.GetCloudEnum(webModel.Cloud.CloudService);
                if (webModel.Cloud.CloudCreateTime != null)
                {
                    LastVisistTime = Convert.ToDateTime(webModel.Cloud.CloudCreateTime);
                }
            }
            // The tooltip is the display name and the email on two lines joined by CRLF.
            CloudDisplayName = CloudDataHelp.GetCloudDisplayName(CloudType);
            ToolTipMessage = CloudDataHelp.GetCloudDisplayName(CloudType) + "\r\n" + CloudEmail;
        }
        /// <summary>
        /// Keeps both the account model and its client. For iCloud accounts, CloudGuid holds the
        /// drive id, so DriveID returns it through its fallback.
        /// </summary>
        public MenuCloudDataMode(iCloudAccountModel webModel)
        {
            iCloudAccount = webModel;
            ICloudClient = webModel.ICloudClient;
            CloudRealName = webModel.CloudName;
            CloudGuid = webModel.CloudDriveId;

            CloudTotalSize = webModel.CloudTotal;
            CloudUsedSize = webModel.CloudUsed;
            CloudFreeSize = webModel.CloudTotal - webModel.CloudUsed;

            CloudEmail = webModel.CloudEmail;
            CloudType = CloudDataHelp.GetCloudEnum(webModel.CloudName);
            // The used amount is formatted only when it is above zero, otherwise it is "0 B". For
            // example, the message reads "<used> / <total>" in the units chosen by GetByteUnit.
            string cloudUsed = (CloudUsedSize > 0) ? ToolsHelperView.GetByteUnit(CloudUsedSize) : "0 B";
            CloudSizeMessage = cloudUsed + " / " + ToolsHelperView.GetByteUnit(CloudTotalSize);
            CloudDisplayName = CloudDataHelp.GetCloudDisplayName(CloudType);
            ToolTipMessage = CloudDataHelp.GetCloudDisplayName(CloudType) + "\r\n" + CloudEmail;
        }

        /// <summary>
        /// This setter and the next two store their values without raising property change
        /// notifications.
        /// </summary>
        public iCloudAccountModel iCloudAccount
        {
            get
            {
                return _icloudAccount;
            }
            set
            {
                _icloudAccount = value;
            }
        }

        public iCloudClient ICloudClient
        {
            get
            {
                return _iCloudClient;
            }
            set
            {
                _iCloudClient = value;
            }
        }
        public Cloudbase WebCloudBaseModel
        {
            get
            {
                return _webCloudBaseModel;
            }
            set
            {
                _webCloudBaseModel = value;
            }
        }

        public ICommand TopCommand
        {
            get
            {
                return _topCommand;
            }
            set
            {
                _topCommand = value;
                OnPropertyChanged("TopCommand");
            }
        }
        public ICommand RemoveCommand
        {
            get
            {
                return _removeCommand;
            }
            set
            {
                _removeCommand = value;
                OnPropertyChanged("RemoveCommand");
            }
        }
        /// <summary>
        /// Prefers the drive id on the web record's Cloud object and falls back to CloudGuid when
        /// either object is missing.
        /// </summary>
        public String DriveID
        {
            get
            {
                if (WebCloudBaseModel != null && WebCloudBaseModel.Cloud != null)
                {
                    return WebCloudBaseModel.Cloud.CloudDriveId;
                }
                return CloudGuid;
            }
        }
        public Boolean IsTopMenu
        {
            get
            {
                return _isTopMenu;
            }
            set
            {
                _isTopMenu = value;
                OnPropertyChanged("IsTopMenu");
            }
        }

        /// <summary>
        /// Marks the placeholder entry for adding a cloud. The home page leaves entries with this
        /// flag out of its recent-clouds cache.
        /// </summary>
        public Boolean AddCloudItem
        {
            get
            {
                return _addCloudItem;
            }
            set
            {
                _addCloudItem = value;
                OnPropertyChanged("AddCloudItem");
            }
        }

        public String CloudEmail
        {
            get
            {
                return _cloudEmail;
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    _cloudEmail = value;
                    OnPropertyChanged("CloudEmail");
                }
            }
        }

        public double ItemHeight
        {
            get
            {
                return _itemHeight;
            }
            set
            {
                _itemHeight = value;
                OnPropertyChanged("ItemHeight");
            }
        }
        public System.Windows.Visibility ItemVisibility
        {
            get
            {
                return _itemVisibility;
            }
            set
            {
                _itemVisibility = value;
                OnPropertyChanged("ItemVisibility");
            }
        }
        public Boolean IsMenuLostFocus
        {
            get
            {
                return _isMenuLostFocus;
            }
            set
            {
                _isMenuLostFocus = value;
                OnPropertyChanged("IsMenuLostFocus");
            }
        }
        public Boolean IsCloudMenuEnabled
        {
            get
            {
                return _isCloudMenuEnabled;
            }
            set
            {
                _isCloudMenuEnabled = value;
                OnPropertyChanged("IsCloudMenuEnabled");
            }
        }


        public string ToolTipMessage
        {
            get { return _toolTipMessage; }
            set 
            {
                _toolTipMessage = value;
                OnPropertyChanged("ToolTipMessage");
            }
        }
    }
}
