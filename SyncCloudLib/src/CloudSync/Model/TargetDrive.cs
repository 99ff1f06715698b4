namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// TargetDrive
    /// </summary>
    public class TargetDrive
    {
        /// <summary>
        /// 账户id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 邮箱名称
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 网盘类型
        /// </summary>
        public string service { get; set; }

        /// <summary>
        /// 总大小
        /// </summary>
        public string total { get; set; }

        /// <summary>
        /// 使用大小
        /// </summary>
        public string used { get; set; }

        /// <summary>
        ///token
        /// </summary>
        public string token { get; set; }

        /// <summary>
        /// 登录日期
        /// </summary>
        public string expires_at { get; set; }

        /// <summary>
        ///排序日期
        /// </summary>
        public string sorted_at { get; set; }

        /// <summary>
        /// created_at
        /// </summary>
        public string created_at { get; set; }

        /// <summary>
        /// expires_in
        /// </summary>
        public int expires_in { get; set; }

        /// <summary>
        /// expires_timestamp
        /// </summary>
        public int expires_timestamp { get; set; }
    }
}
