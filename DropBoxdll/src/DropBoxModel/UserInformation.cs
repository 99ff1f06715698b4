namespace DropBoxdll.DropBoxModel
{
    using System;
    using System.Runtime.Serialization.Json;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// 用户信息
    /// </summary>
    [DataContract]
    public class UserInformation
    {
        /// <summary>
        /// 账户信息
        /// </summary>
        [DataMember(Name = "accountInfo")]
        public AccountInfo accountInfo { get; set; }

        /// <summary>
        /// 空间信息
        /// </summary>
        [DataMember(Name = "spaceinfo")]
        public Spaceinfo spaceinfo { get; set; }

    }

    /// <summary>
    /// 空间信息
    /// </summary>
    [DataContract]
    public class Spaceinfo
    {
        /// <summary>
        /// 已使用空间字节
        /// </summary>
        [DataMember(Name = "used")]
        public long? used { get; set; }

        /// <summary>
        /// 详情
        /// </summary>
        [DataMember(Name = "allocation")]
        public Allocation allocation { get; set; }
    }

    /// <summary>
    /// 详情
    /// </summary>
    [DataContract]
    public class Allocation
    {
        /// <summary>
        /// 分配是否为个人专属 此SDK永远是true
        /// </summary>
        [DataMember(Name = "tag")]
        public string tag { get; set; }

        /// <summary>
        /// 分配空间字节
        /// </summary>
        [DataMember(Name = "allocated")]
        public Nullable<long> allocated { get; set; }

    }

    /// <summary>
    /// 账户信息
    /// </summary>
    [DataContract]
    public class AccountInfo
    {
        /// <summary>
        /// 账户唯一id
        /// </summary>
        [DataMember(Name = "account_id")]
        public string account_id { get; set; }

        /// <summary>
        /// 名字
        /// </summary>
        [DataMember(Name = "name")]
        public Name name { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        [DataMember(Name = "email")]
        public string email { get; set; }

        /// <summary>
        /// 是否已验证邮箱 true/false
        /// </summary>
        [DataMember(Name = "email_verified")]
        public string email_verified { get; set; }

        /// <summary>
        /// 账户停用 true/false
        /// </summary>
        [DataMember(Name = "disabled")]
        public string disabled { get; set; }

        /// <summary>
        /// 国家 https://en.wikipedia.org/wiki/ISO_3166-1_alpha-2
        /// </summary>
        [DataMember(Name = "country")]
        public string country { get; set; }

        /// <summary>
        /// 区域 IETF区域
        /// </summary>
        [DataMember(Name = "locale")]
        public string locale { get; set; }

        /// <summary>
        /// 获取分享账户链接
        /// </summary>
        [DataMember(Name = "referral_link")]
        public string referral_link { get; set; }

        /// <summary>
        /// 是否同时绑定个人和商务账户
        /// </summary>
        [DataMember(Name = "is_paired")]
        public string is_paired { get; set; }

        /// <summary>
        /// 账户类型 basic/pro/business
        /// </summary>
        [DataMember(Name = "account_type")]
        public Account_type account_type { get; set; }

        /// <summary>
        /// 根信息 获取账户以及账户成员栈和根版
        /// </summary>
        [DataMember(Name = "root_info")]
        public Root_info root_info { get; set; }
    }

    /// <summary>
    /// 根信息
    /// </summary>
    [DataContract]
    public class Root_info
    {
        /// <summary>
        /// 根信息类型此SDK永远是user_root_info
        /// </summary>
        [DataMember(Name = "tag")]
        public string tag { get; set; }

        /// <summary>
        /// 账户栈所关联的用户根栈id
        /// </summary>
        [DataMember(Name = "root_namespace_id")]
        public string root_namespace_id { get; set; }

        /// <summary>
        /// 用户个人栈id 如果用户有开企业账户则这个值和root_namespace_id不同
        /// </summary>
        [DataMember(Name = "home_namespace_id")]
        public string home_namespace_id { get; set; }
    }

    /// <summary>
    /// 账户类型
    /// </summary>
    [DataContract]
    public class Account_type
    {
        /// <summary>
        /// 账户类型 basic/pro/business
        /// </summary>
        [DataMember(Name = "tag")]
        public string tag { get; set; }
    }

    /// <summary>
    /// 名字
    /// </summary>
    [DataContract]
    public class Name
    {
        /// <summary>
        /// 名字
        /// </summary>
        [DataMember(Name = "given_name")]
        public string given_name { get; set; }

        /// <summary>
        /// 姓
        /// </summary>
        [DataMember(Name = "surname")]
        public string surname { get; set; }

        /// <summary>
        /// Name = here sets DataMemberAttribute.Name, the JSON key, not the enclosing Name class.
        /// </summary>
        [DataMember(Name = "familiar_name")]
        public string familiar_name { get; set; }

        /// <summary>
        /// Each of these strings is left null when the JSON object omits its key, since none is
        /// marked IsRequired.
        /// </summary>
        [DataMember(Name = "display_name")]
        public string display_name { get; set; }

        /// <summary>
        /// The key keeps its underscore, because the serializer matches keys by their exact,
        /// case-sensitive name.
        /// </summary>
        [DataMember(Name = "abbreviated_name")]
        public string abbreviated_name { get; set; }
    }
}
