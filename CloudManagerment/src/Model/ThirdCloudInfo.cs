/*
 * Maps a user profile in this contract: names, language, avatar, contact and location fields, plus
 * action and code strings. The activation, disable, two-factor and password flags are bools.
 */
using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    [DataContract]
    public class ThirdCloudInfo
    {
        [DataMember(Name = "nickname")]
        public string nickname { get; set; }
        [DataMember(Name = "firstname")]
        public string firstname { get; set; }
        [DataMember(Name = "lastname")]
        public string lastname { get; set; }
        [DataMember(Name = "lang")]
        public string lang { get; set; }
        [DataMember(Name = "avatar")]
        public string avatar { get; set; }
        [DataMember(Name = "email")]
        public string email { get; set; }
        [DataMember(Name = "phone")]
        public string phone { get; set; }
        /// <summary>
        /// active and disable deserialize as bool here, whereas UserInfo stores the same fields as
        /// strings.
        /// </summary>
        [DataMember(Name = "active")]
        public bool active { get; set; }
        [DataMember(Name = "disable")]
        public bool disable { get; set; }
        [DataMember(Name = "country")]
        public string country { get; set; }
        [DataMember(Name = "region")]
        public string region { get; set; }
        [DataMember(Name = "city")]
        public string city { get; set; }
        [DataMember(Name = "post")]
        public string post { get; set; }
        /// <summary>
        /// action and code are carried as plain strings alongside the profile, and nothing in this
        /// class interprets them.
        /// </summary>
        [DataMember(Name = "action")]
        public string action { get; set; }
        [DataMember(Name = "code")]
        public string code { get; set; }
        [DataMember(Name = "is_google2fa")]
        public bool is_google2fa { get; set; }
        [DataMember(Name = "is_password")]
        public bool is_password { get; set; }
    }
}
