namespace Boxdll.BoxModel
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Box 用户信息 (users/me)
    /// </summary>
    [DataContract]
    public class UserInformation
    {
        [DataMember(Name = "name")]
        public string name { get; set; }
        /// <summary>
        /// Byte counts use long because quotas pass the int range: 10 GB is 10,737,418,240 bytes.
        /// </summary>
        [DataMember(Name = "space_amount")]
        public long space_amount { get; set; }
        [DataMember(Name = "space_used")]
        public long space_used { get; set; }
    }
}
