using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    /// <summary>
    /// 一条收藏
    /// </summary>
    [DataContract]
    public class FavoriteDataItem
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "user_id")]
        public string user_id { get; set; }
        [DataMember(Name = "drive_id")]
        public string drive_id { get; set; }
        [DataMember(Name = "path_id")]
        public string path_id { get; set; }
        /// <summary>
        /// is_folder and active are strings here, unlike the int is_folder in DataItem, so checks
        /// must compare text.
        /// </summary>
        [DataMember(Name = "is_folder")]
        public string is_folder { get; set; }
        [DataMember(Name = "type")]
        public string type { get; set; }
        [DataMember(Name = "album_id")]
        public string album_id { get; set; }
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "file_extension")]
        public string file_extension { get; set; }
        [DataMember(Name = "size")]
        public string size { get; set; }
        [DataMember(Name = "size_byte")]
        public long size_byte { get; set; }
        [DataMember(Name = "active")]
        public string active { get; set; }
        /// <summary>
        /// deleted_at is kept as raw text, like the other timestamps; nothing here parses or
        /// interprets it.
        /// </summary>
        [DataMember(Name = "deleted_at")]
        public string deleted_at { get; set; }
        [DataMember(Name = "created_at")]
        public string created_at { get; set; }
        [DataMember(Name = "updated_at")]
        public string updated_at { get; set; }
        /// <summary>
        /// Nested objects stay null when the response omits them, so check thumb and drive before
        /// use.
        /// </summary>
        [DataMember(Name = "thumb")]
        public ThumbModel thumb { get; set; }
        [DataMember(Name = "drive")]
        public ShareDrive drive { get; set; }
    }

    /// <summary>
    /// 收藏列表的一页
    /// </summary>
    [DataContract]
    public class FavoriteModel
    {
        /// <summary>
        /// The server's link to the following page; data holds only the items of this page.
        /// </summary>
        [DataMember(Name = "next_page_url")]
        public string next_page_url { get; set; }
        [DataMember(Name = "data")]
        public List<FavoriteDataItem> data { get; set; }
    }
}
