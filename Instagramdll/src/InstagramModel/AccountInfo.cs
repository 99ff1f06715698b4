/*
 * Data contracts for the JSON of the current-user endpoint: a data object with profile fields and
 * counts, and a meta object with a status code. Each DataMember name matches a JSON key,
 * InstagramUserInfo deserializes responses into InstagramAccountInfo, and InstagramManager reads
 * only data.username.
 */
using System.Runtime.Serialization;

namespace Instagramdll.InstagramModel
{
    /// <summary>
    /// Media, follows and follower totals, nested under data.counts.
    /// </summary>
    [DataContract]
    public class Counts
    {
        [DataMember(Name = "media")]
        public int media { get; set; }
        [DataMember(Name = "follows")]
        public int follows { get; set; }
        [DataMember(Name = "followed_by")]
        public int followed_by { get; set; }
    }

    [DataContract]
    public class Data
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "username")]
        public string username { get; set; }
        [DataMember(Name = "profile_picture")]
        public string profile_picture { get; set; }
        [DataMember(Name = "full_name")]
        public string full_name { get; set; }
        [DataMember(Name = "bio")]
        public string bio { get; set; }
        [DataMember(Name = "website")]
        public string website { get; set; }
        [DataMember(Name = "is_business")]
        public string is_business { get; set; }
        [DataMember(Name = "counts")]
        public Counts counts { get; set; }
    }

    /// <summary>
    /// Carries the status code that the API returns in the meta object.
    /// </summary>
    [DataContract]
    public class Meta
    {
        [DataMember(Name = "code")]
        public int code { get; set; }
    }

    /// <summary>
    /// 获取用户信息
    /// </summary>
    [DataContract]
    public class InstagramAccountInfo
    {
        [DataMember(Name = "data")]
        public Data data { get; set; }
        [DataMember(Name = "meta")]
        public Meta meta { get; set; }
    }
}
