using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    /// <summary>
    /// 可添加的云盘分类：流行、个人、应用、商业、其他
    /// </summary>
    [DataContract]
    public class CategoryCloudData
    {
        /// <summary>
        /// Each list maps to one JSON key; a key missing from the response leaves its list null,
        /// not empty.
        /// </summary>
        [DataMember(Name = "popular")]
        public List<CloudDriveData> popular { get; set; }
        [DataMember(Name = "personal")]
        public List<CloudDriveData> personal { get; set; }
        [DataMember(Name = "application")]
        public List<CloudDriveData> application { get; set; }
        [DataMember(Name = "business")]
        public List<CloudDriveData> business { get; set; }
        [DataMember(Name = "other")]
        public List<CloudDriveData> other { get; set; }
    }

    /// <summary>
    /// One drive type that can be added; users is a count of people who added it, not a list.
    /// </summary>
    [DataContract]
    public class CloudDriveData
    {
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "service")]
        public string service { get; set; }
        /// <summary>
        /// 添加过该云盘的人数
        /// </summary>
        [DataMember(Name = "users")]
        public int users { get; set; }
    }
}
