using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AnyTrans_for_Cloud.iCloud.Model
{
    /// <summary>
    /// drivews retrieveItemDetails 的返回
    /// </summary>
    [DataContract]
    public class iCloudDriveContent
    {
        /// <summary>
        /// Only the DataMember names have to match the JSON keys. The C# names can be renamed
        /// freely.
        /// </summary>
        [DataMember(Name = "items")]
        public List<iCloudDriveItem> Items { get; set; }
    }

    /// <summary>
    /// iCloud Drive 的文件(夹)，文件夹带子项 items
    /// </summary>
    [DataContract]
    public class iCloudDriveItem
    {
        /// <summary>
        /// The casing of the property names is mixed, but the serializer only looks at DataMember
        /// Name.
        /// </summary>
        [DataMember(Name = "drivewsid")]
        public string Drivewsid { get; set; }

        [DataMember(Name = "docwsid")]
        public string docwsid { get; set; }

        [DataMember(Name = "zone")]
        public string zone { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }

        [DataMember(Name = "etag")]
        public string etag { get; set; }

        [DataMember(Name = "parentId")]
        public string parentId { get; set; }

        [DataMember(Name = "dateModified")]
        public string dateModified { get; set; }

        /// <summary>
        /// Size is a long, so files over 2 GB fit. If the key is missing, the value is left at 0.
        /// </summary>
        [DataMember(Name = "size")]
        public long size { get; set; }

        [DataMember(Name = "extension")]
        public string extension { get; set; }

        [DataMember(Name = "type")]
        public string type { get; set; }

        [DataMember(Name = "maxDepth")]
        public string maxDepth { get; set; }

        [DataMember(Name = "numberOfItems")]
        public int numberOfItems { get; set; }

        /// <summary>
        /// The type refers to itself. Folders carry their children here; files have no items, so
        /// the list stays null.
        /// </summary>
        [DataMember(Name = "items")]
        public List<iCloudDriveItem> items { get; set; }
    }
}
