using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PClouddll.PCloudModel
{
    /// <summary>
    /// listfolder 中的一个文件或文件夹
    /// </summary>
    [DataContract]
    public class ContentsItem
    {
        [DataMember(Name = "name")]
        public string name { get; set; }

        /// <summary>
        /// created and modified are kept as the raw response strings and are not parsed into dates.
        /// </summary>
        [DataMember(Name = "created")]
        public string created { get; set; }

        [DataMember(Name = "modified")]
        public string modified { get; set; }

        /// <summary>
        /// Held as a string rather than a bool, so callers must compare its text.
        /// </summary>
        [DataMember(Name = "isfolder")]
        public string isfolder { get; set; }

        [DataMember(Name = "parentfolderid")]
        public string parentfolderid { get; set; }

        [DataMember(Name = "folderid")]
        public string folderid { get; set; }

        [DataMember(Name = "fileid")]
        public string fileid { get; set; }

        /// <summary>
        /// A long rather than an int, so sizes above 2 GB still deserialize.
        /// </summary>
        [DataMember(Name = "size")]
        public long size { get; set; }
    }

    [DataContract]
    public class SearchMetadata
    {
        [DataMember(Name = "parentfolderid")]
        public string parentfolderid { get; set; }

        /// <summary>
        /// Stays null when the response has no contents key.
        /// </summary>
        [DataMember(Name = "contents")]
        public List<ContentsItem> contents { get; set; }
    }

    /// <summary>
    /// listfolder 的响应
    /// </summary>
    [DataContract]
    public class PCloudSearchModel
    {
        [DataMember(Name = "result")]
        public string result { get; set; }

        [DataMember(Name = "metadata")]
        public SearchMetadata metadata { get; set; }
    }
}
