/*
 * Holds one cloud drive account's id, email, name, service, quota, token and expiry as strings for
 * DataContract serialization, while DriverInformation carries the display name, id and nullable
 * quota numbers. Only members marked DataMember are written by a data contract serializer, so
 * CloudExpiresTimestamp and CloudCreateTime stay out of serialized output.
 */
using System.Runtime.Serialization;

namespace CloudObject
{
    /// <summary>
    /// 云盘存储空间大小
    /// </summary>
    [DataContract]
    public class CloudInfo
    {
        /// <summary>
        /// The explicit Name keeps the serialized key fixed even if the property is renamed.
        /// </summary>
        [DataMember(Name = "CloudDriveId")]
        public string CloudDriveId { get; set; }

        [DataMember(Name = "CloudEmail")]
        public string CloudEmail { get; set; }

        [DataMember(Name = "CloudName")]
        public string CloudName { get; set; }

        [DataMember(Name = "CloudService")]
        public string CloudService { get; set; }

        /// <summary>
        /// Quota is kept as text here, unlike the long? values in DriverInformation, so callers
        /// must convert between the two.
        /// </summary>
        [DataMember(Name = "CloudTotal")]
        public string CloudTotal { get; set; }

        [DataMember(Name = "CloudUsed")]
        public string CloudUsed { get; set; }

        [DataMember(Name = "CloudToken")]
        public string CloudToken { get; set; }

        [DataMember(Name = "CloudExpiresIn")]
        public string CloudExpiresIn { get; set; }

        [DataMember(Name = "CloudExpiresAt")]
        public string CloudExpiresAt { get; set; }

        /// <summary>
        /// 服务器当前时间
        /// </summary>
        [DataMember(Name = "CloudSortedAt")]
        public string CloudSortedAt { get; set; }

        /// <summary>
        /// 本地时间戳
        /// </summary>
        public string CloudExpiresTimestamp { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CloudCreateTime { get; set; }
    }

    /// <summary>
    /// 云盘信息
    /// </summary>
    public sealed class DriverInformation
    {
        /// <summary>
        /// 云盘登录用户名
        /// </summary>
        public string userDisplayName { get; set; }

        /// <summary>
        /// 云盘容量
        /// </summary>
        public long? quotaTotal { get; set; }

        /// <summary>
        /// 云盘已用容量
        /// </summary>
        public long? quotaUsed { get; set; }

        /// <summary>
        /// 云盘Id
        /// </summary>
        public string id { get; set; }
    }
}
