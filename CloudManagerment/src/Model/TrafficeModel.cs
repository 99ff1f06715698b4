/*
 * VIPLimitModel maps a VIP expiry and day count from the JSON members expires_at and days.
 * TrafficeModel maps total and used traffic from total and used. The property names differ from
 * the JSON names they bind to.
 */
using System;
using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    [DataContract]
    public class VIPLimitModel
    {
        [DataMember(Name = "expires_at")]
        public DateTime?vip_expires_at { get; set; }

        [DataMember(Name = "days")]
        public int vip_days { get; set; }

    }

    [DataContract]
    public class TrafficeModel
    {
        /// <summary>
        /// 获得总流量
        /// </summary>
        [DataMember(Name = "total")]
        public long traffic_total { get; set; }

        /// <summary>
        /// 已经使用的总流量
        /// </summary>
        [DataMember(Name = "used")]
        public long traffic_used { get; set; }
    }
}
