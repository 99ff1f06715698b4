/*
 * Defines the contracts for a paged list of invited registrations. InviteRegisterDataItem holds
 * one invited account's id, nickname, email, activation flag, avatar and creation time.
 * InviteRegisterDataItemRoot wraps a page of these items with the same pagination fields as
 * HistoryData.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    /// <summary>
    /// 获取邀请注册的日志
    /// </summary>
    [DataContract]
    public class InviteRegisterDataItem
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "nickname")]
        public string nickname { get; set; }
        [DataMember(Name = "email")]
        public string email { get; set; }
        /// <summary>
        /// active is a string here, while UserDetailModel maps a member of the same name as bool.
        /// </summary>
        [DataMember(Name = "active")]
        public string active { get; set; }
        [DataMember(Name = "avatar")]
        public string avatar { get; set; }
        [DataMember(Name = "created_at")]
        public string created_at { get; set; }
    }


    [DataContract]
    public class InviteRegisterDataItemRoot
    {

        [DataMember(Name = "current_page")]
        public int current_page { get; set; }
        [DataMember(Name = "data")]
        public List<InviteRegisterDataItem> data { get; set; }
        [DataMember(Name = "first_page_url")]
        public string first_page_url { get; set; }
        /// <summary>
        /// Unlike HistoryData, from, last_page, to and total are plain ints here, so a member that
        /// is absent from the JSON leaves its value at 0.
        /// </summary>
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
        /// per_page is a string, unlike the numeric page counts around it.
        /// </summary>
        [DataMember(Name = "per_page")]
        public string per_page { get; set; }
        [DataMember(Name = "prev_page_url")]
        public string prev_page_url { get; set; }
        [DataMember(Name = "to")]
        public int to { get; set; }
        [DataMember(Name = "total")]
        public int total { get; set; }

    }
}
