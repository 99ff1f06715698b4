using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    /// <summary>
    /// 查询激活状态
    /// </summary>
    [DataContract]
    public class ActivateEmailStatus
    {
        /// <summary>
        /// 是否激活邮箱true:激活
        /// </summary>
        [DataMember(Name = "is_active")]
        public string is_active { get; set; }
    }
    /// <summary>
    /// 增加上云通道时间
    /// </summary>
    [DataContract]
    public class AddCloudAward
    {
        /// <summary>
        /// 增加时间
        /// </summary>
        [DataMember(Name = "days")]
        public int days { get; set; }
    }
}
