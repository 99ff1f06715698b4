using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PClouddll.PCloudModel
{
    /// <summary>
    /// getfilelink 的响应
    /// </summary>
    [DataContract]
    public class GetDownUrlModel
    {
        [DataMember(Name = "result")]
        public string result { get; set; }

        [DataMember(Name = "path")]
        public string path { get; set; }

        /// <summary>
        /// Stays null when the response has no hosts key, so check it before picking a host.
        /// </summary>
        [DataMember(Name = "hosts")]
        public List<string> hosts { get; set; }
    }
}
