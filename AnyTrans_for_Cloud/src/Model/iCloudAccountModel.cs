/*
 * Plain data for one iCloud account: ids, email, name, service, storage totals and the client used
 * to reach it. It does not derive from ViewModelBase and raises no change notifications.
 */
using AnyTrans_for_Cloud.Utilities;
using CloudManagerment;
using CloudModernUI.Controls;
using GoogleTracing;
using ToolHelper;
using ToolHelper.Common;
using System.Windows;
using CloudObject;
using AnyTrans_for_Cloud.iCloud;

namespace AnyTrans_for_Cloud.Model
{
    public class iCloudAccountModel
    {
        /// <summary>
        /// Leaves ICloudClient null until it is assigned.
        /// </summary>
        public iCloudAccountModel()
        { }

        public iCloudAccountModel(iCloudClient icloudClient)
        {
            ICloudClient = icloudClient;
        }

        public int CloudId { get; set; }
        public string CloudDriveId { get; set; }
        public string CloudEmail { get; set; }
        public string CloudName { get; set; }
        public string CloudService { get; set; }
        /// <summary>
        /// CloudTotal and CloudUsed are stored as given; nothing here derives one from the other.
        /// </summary>
        public long CloudTotal { get; set; }
        public long CloudUsed { get; set; }

        private iCloudClient _iCloudClient;
        public iCloudClient ICloudClient
        {
            get { return _iCloudClient; }
            set { _iCloudClient = value; }
        }
    }
}
