using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    /// <summary>
    /// 缩略图地址
    /// </summary>
    [DataContract]
    public class ThumbModel
    {
        /// <summary>
        /// Three sizes of one thumbnail; any of them stays null when the response omits it.
        /// </summary>
        [DataMember(Name = "large")]
        public string large { get; set; }
        [DataMember(Name = "middle")]
        public string middle { get; set; }
        [DataMember(Name = "small")]
        public string small { get; set; }
    }
}
