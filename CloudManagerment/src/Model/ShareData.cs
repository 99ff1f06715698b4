/*
 * ShareDataItem maps one share record: its owner, drive and path ids, password, expiry, download
 * counts, timestamps, thumbnail, link and nested ShareDrive. SharelistModel wraps a page of these
 * records with the pagination fields used by the other list models.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    [DataContract]
    public class ShareDataItem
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
        /// is_folder is a string here, while ShareEntity carries the folder flag as bool.
        /// </summary>
        [DataMember(Name = "is_folder")]
        public string is_folder { get; set; }
        [DataMember(Name = "album_id")]
        public string album_id { get; set; }
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "file_extension")]
        public string file_extension { get; set; }
        [DataMember(Name = "password")]
        public string password { get; set; }
        [DataMember(Name = "expire_at")]
        public string expire_at { get; set; }
        /// <summary>
        /// Both download_number and max_download are strings, so they must be parsed before they
        /// are compared.
        /// </summary>
        [DataMember(Name = "download_number")]
        public string download_number { get; set; }
        [DataMember(Name = "max_download")]
        public string max_download { get; set; }
        [DataMember(Name = "active")]
        public string active { get; set; }
        [DataMember(Name = "deleted_at")]
        public string deleted_at { get; set; }
        [DataMember(Name = "created_at")]
        public string created_at { get; set; }
        [DataMember(Name = "updated_at")]
        public string updated_at { get; set; }
        [DataMember(Name = "thumb")]
        public ThumbModel thumb { get; set; }
        /// <summary>
        /// The JSON member url is exposed as link, whereas ShareCreate exposes the same member as
        /// url.
        /// </summary>
        [DataMember(Name = "url")]
        public string link { get; set; }
        [DataMember(Name = "visit")]
        public string visit { get; set; }
        /// <summary>
        /// The nested drive object is deserialized into ShareDrive and stays null when the member
        /// is absent.
        /// </summary>
        [DataMember(Name = "drive")]
        public ShareDrive drive { get; set; }
    }

    [DataContract]
    public class SharelistModel
    {
        [DataMember(Name = "current_page")]
        public int current_page { get; set; }
        [DataMember(Name = "first_page_url")]
        public string first_page_url { get; set; }
        [DataMember(Name = "from")]
        public int from { get; set; }
        [DataMember(Name = "last_page")]
        public int last_page { get; set; }
        [DataMember(Name = "last_page_url")]
        public string last_page_url { get; set; }
        [DataMember(Name = "next_page_url")]
        public string next_page_url { get; set; }
        [DataMember(Name = "path")]
        public string path { get; set; }
        /// <summary>
        /// per_page is a string while the other page counts are ints.
        /// </summary>
        [DataMember(Name = "per_page")]
        public string per_page { get; set; }
        [DataMember(Name = "prev_page_url")]
        public string prev_page_url { get; set; }
        [DataMember(Name = "to")]
        public int to { get; set; }
        [DataMember(Name = "total")]
        public int total { get; set; }
        [DataMember(Name = "data")]
        public List<ShareDataItem> data { get; set; }
        
    }
}
