using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    /// <summary>
    /// 一条操作历史
    /// </summary>
    [DataContract]
    public class DataItem
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "drive_id")]
        public string drive_id { get; set; }
        [DataMember(Name = "path_id")]
        public string path_id { get; set; }
        [DataMember(Name = "name")]
        public string name { get; set; }
        /// <summary>
        /// is_folder is read as a number here, while FavoriteDataItem reads it as a string, so the
        /// two cannot be compared directly.
        /// </summary>
        [DataMember(Name = "is_folder")]
        public int is_folder { get; set; }
        [DataMember(Name = "path")]
        public string path { get; set; }
        /// <summary>
        /// size is a string and size_byte a long; any arithmetic or sorting by size should use
        /// size_byte.
        /// </summary>
        [DataMember(Name = "size")]
        public string size { get; set; }
        [DataMember(Name = "size_byte")]
        public long size_byte { get; set; }
        [DataMember(Name = "album_id")]
        public string album_id { get; set; }
        /// <summary>
        /// Timestamps stay the strings the server sends; nothing in this type parses them.
        /// </summary>
        [DataMember(Name = "created_at")]
        public string created_at { get; set; }
        [DataMember(Name = "updated_at")]
        public string updated_at { get; set; }
        [DataMember(Name = "drive")]
        public ShareDrive drive { get; set; }
    }
}
