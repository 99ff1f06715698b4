using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    /// <summary>
    /// 自动登录云盘的跳转地址
    /// </summary>
    [DataContract]
    public class AutoLoginSerbice
    {
        /// <summary>
        /// The property and its JSON key are both "url"; the key is set on DataMember, so renaming
        /// the property keeps the wire name.
        /// </summary>
        [DataMember(Name = "url")]
        public string url { get; set; }
    }
}
