/*
 * Maps one page of a paginated server response through DataContract serialization: the DataItem
 * list plus the page numbers, item range and neighbouring page URLs. from, last_page, to and total
 * are nullable, so a JSON null maps to null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ToolHelper.SysLog;

namespace CloudManagerment.Model
{
    [DataContract]
    public class HistoryData
    {
        [DataMember(Name = "current_page")]
        public int current_page { get; set; }
        [DataMember(Name = "data")]
        public List<DataItem> data { get; set; }
        [DataMember(Name = "first_page_url")]
        public string first_page_url { get; set; }
        [DataMember(Name = "from")]
        public int? from { get; set; }
        [DataMember(Name = "last_page")]
        public int? last_page { get; set; }
        [DataMember(Name = "last_page_url")]
        public string last_page_url { get; set; }
        [DataMember(Name = "next_page_url")]
        public string next_page_url { get; set; }
        [DataMember(Name = "path")]
        public string path { get; set; }
        /// <summary>
        /// per_page is typed as a string here, while the other counts are numeric.
        /// </summary>
        [DataMember(Name = "per_page")]
        public string per_page { get; set; }
        [DataMember(Name = "prev_page_url")]
        public string prev_page_url { get; set; }
        [DataMember(Name = "to")]
        public int? to { get; set; }
        [DataMember(Name = "total")]
        public int? total { get; set; }
    }
}
