using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PClouddll.PCloudModel
{
    [DataContract]
    public class UploadMetadata
    {
        [DataMember(Name = "fileid")]
        public string fileid { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }

        [DataMember(Name = "size")]
        public long size { get; set; }
    }

    /// <summary>
    /// uploadfile 的响应
    /// </summary>
    [DataContract]
    public class UploadRoot
    {
        /// <summary>
        /// A list because one upload response can describe several files; each entry carries its
        /// new fileid.
        /// </summary>
        [DataMember(Name = "metadata")]
        public List<UploadMetadata> metadata { get; set; }
    }
}
