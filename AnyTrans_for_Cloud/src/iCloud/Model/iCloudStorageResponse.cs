using System.Runtime.Serialization;

namespace AnyTrans_for_Cloud.iCloud.Model
{
    /// <summary>
    /// storageUsageInfo 的返回
    /// </summary>
    [DataContract]
    public class iCloudStorageResponse
    {
        [DataMember(Name = "storageUsageInfo")]
        public iCloudStorageUsageInfo StorageUsageInfo { get; set; }
    }

    [DataContract]
    public class iCloudStorageUsageInfo
    {
        /// <summary>
        /// Both counts are long because byte totals exceed the int range. If storageUsageInfo is
        /// missing, the caller gets null.
        /// </summary>
        [DataMember(Name = "totalStorageInBytes")]
        public long TotalStorageInBytes { get; set; }

        [DataMember(Name = "usedStorageInBytes")]
        public long UsedStorageInBytes { get; set; }
    }
}
