using System.Runtime.Serialization;

namespace PClouddll.PCloudModel
{
    /// <summary>
    /// Properties can be renamed freely; only the DataMember Name values must match the response
    /// keys.
    /// </summary>
    [DataContract]
    public class CreatedMetadata
    {
        [DataMember(Name = "id")]
        public string id { get; set; }

        [DataMember(Name = "folderid")]
        public string folderid { get; set; }
    }

    /// <summary>
    /// 创建、移动、复制、重命名、删除的响应
    /// </summary>
    [DataContract]
    public class CreatedFolder
    {
        [DataMember(Name = "result")]
        public int result { get; set; }

        [DataMember(Name = "metadata")]
        public CreatedMetadata metadata { get; set; }
    }
}
