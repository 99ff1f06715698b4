/*
 * Maps the signed-in user's details from JSON: profile and email state, two-factor and password
 * flags, the first-login flag, traffic totals, VIP expiry and day count, and an invite URL. The
 * traffic and VIP properties share names with those in TrafficeModel and VIPLimitModel, but here
 * they bind to the JSON members traffic_total, traffic_used, vip_expires_at and vip_days.
 */
using System;
using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    /// <summary>
    /// 获取登录的用户信息
    /// </summary>
    [DataContract]
    public class UserDetailModel
    {
        /// <summary>
        /// 昵称
        /// </summary>
        [DataMember(Name = "nickname")]
        public string nickname { get; set; }
        /// <summary>
        /// 语言
        /// </summary>
        [DataMember(Name = "lang")]
        public string lang { get; set; }
        /// <summary>
        /// 用户头像
        /// </summary>
        [DataMember(Name = "avatar")]
        public string avatar { get; set; }
        /// <summary>
        /// 电子邮箱
        /// </summary>
        [DataMember(Name = "email")]
        public string email { get; set; }
        /// <summary>
        /// 是否激活邮箱true:激活
        /// </summary>
        [DataMember(Name = "active")]
        public bool active { get; set; }
        /// <summary>
        /// 邮箱是否被禁用
        /// </summary>
        [DataMember(Name = "disable")]
        public bool disable { get; set; }
        /// <summary>
        /// 账号
        /// </summary>
        [DataMember(Name = "uid")]
        public string uid { get; set; }
        /// <summary>
        /// 是否是谷歌二次验证，true:是，false:否
        /// </summary>
        [DataMember(Name = "is_google2fa")]
        public bool is_google2fa { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        [DataMember(Name = "is_password")]
        public bool is_password { get; set; }

        /// <summary>
        /// 是否是第一次登录
        /// </summary>
        [DataMember(Name = "is_first")]
        public bool is_first { get; set; }


        /// <summary>
        /// 获得总流量
        /// </summary>
        [DataMember(Name = "traffic_total")]
        public long traffic_total { get; set; }

        /// <summary>
        /// 已经使用的总流量
        /// </summary>
        [DataMember(Name = "traffic_used")]
        public long traffic_used { get; set; }

        /// <summary>
        /// Nullable, so an absent or null expiry gives no date instead of a default DateTime.
        /// </summary>
        [DataMember(Name = "vip_expires_at")]
        public DateTime? vip_expires_at { get; set; }

        /// <summary>
        /// vip_days stays 0 when the member is absent from the JSON.
        /// </summary>
        [DataMember(Name = "vip_days")]
        public int vip_days { get; set; }

        /// <summary>
        /// url
        /// </summary>
        [DataMember(Name = "invite_url")]
        public string invite_url { get; set; }

        
    }
}
