using System.Runtime.Serialization;

namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// Sync Source
    /// </summary>
    [DataContract]
    public class SourceEntity
    {
        /// <summary>
        /// source id
        /// </summary>
        [DataMember(Name ="id")]
        public string Id { get; set; }

        /// <summary>
        /// an bool, default is true
        /// </summary>
        [DataMember(Name = "folder")]
        public bool Folder { get; set; } = true;

        /// <summary>
        /// file type, like video audio img and other. default is all
        /// </summary>
        [DataMember(Name = "type")]
        public string Type { get; set; } = "all";

        /// <summary>
        ///  parent folder id, default is ""
        /// </summary>
        [DataMember(Name = "album")]
        public string ParentFolderId { get; set; } = "";
    }
}
