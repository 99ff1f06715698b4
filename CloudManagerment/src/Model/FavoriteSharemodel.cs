using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    /// <summary>
    /// 收藏的分享列表的一页
    /// </summary>
    [DataContract]
    public class FavoriteSharemodel
    {
        /// <summary>
        /// The server's link to the following page; data holds only the items of this page.
        /// </summary>
        [DataMember(Name = "next_page_url")]
        public string next_page_url { get; set; }
        [DataMember(Name = "data")]
        public List<FavoriteShareDataItem> data { get; set; }
    }

    [DataContract]
    public class FavoriteShareDataItem
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "user_id")]
        public string user_id { get; set; }
        [DataMember(Name = "deleted_at")]
        public string deleted_at { get; set; }
        [DataMember(Name = "created_at")]
        public string created_at { get; set; }
        [DataMember(Name = "updated_at")]
        public string updated_at { get; set; }
        /// <summary>
        /// The shared file is a nested object and stays null if the response omits it.
        /// </summary>
        [DataMember(Name = "share_file")]
        public FavoriteShareFile share_file { get; set; }
    }

    /// <summary>
    /// 被收藏的分享
    /// </summary>
    [DataContract]
    public class FavoriteShareFile
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "type")]
        public string type { get; set; }
        [DataMember(Name = "file_extension")]
        public string file_extension { get; set; }
        [DataMember(Name = "service")]
        public string service { get; set; }
        [DataMember(Name = "url")]
        public string url { get; set; }
        /// <summary>
        /// visit, max_download and expire_at arrive as strings; numeric or date use needs parsing
        /// by the caller.
        /// </summary>
        [DataMember(Name = "visit")]
        public string visit { get; set; }
        [DataMember(Name = "max_download")]
        public string max_download { get; set; }
        [DataMember(Name = "expire_at")]
        public string expire_at { get; set; }
    }
}
