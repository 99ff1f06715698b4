/*
 * Holds a share's id, password, expiry, item name, folder flag, download limit and link URL, all
 * as strings mapped by DataMember name.
 */
using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    [DataContract]
    public class ShareCreate
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "password")]
        public string password { get; set; }
        [DataMember(Name = "expire_at")]
        public string expire_at { get; set; }
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "is_folder")]
        public string is_folder { get; set; }
        [DataMember(Name = "max_download")]
        public string max_download { get; set; }
        [DataMember(Name = "url")]
        public string url { get; set; }
    }
}
