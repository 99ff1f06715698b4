namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// CloudTaskFialedModel
    /// </summary>
    public class CloudTaskFialedModel
    {
        /// <summary>
        /// 文件ID
        /// </summary>
        public string id { get; set; }


        /// <summary>
        /// Like id, log_id is kept as text; size is a string here, unlike the long size on
        /// CloudTaskModel.
        /// </summary>
        public string log_id { get; set; }

        /// <summary>
        /// 文件名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 大小
        /// </summary>
        public string size { get; set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        public string code_text { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string message { get; set; }
    }
}
