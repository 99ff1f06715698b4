namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// SyncProgress Model
    /// </summary>
    public class SyncProgressModel
    {
        /// <summary>
        /// Task Id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// task status message
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// Total file number of tasks
        /// </summary>
        public string count { get; set; }

        /// <summary>
        /// Current number of completed task files
        /// </summary>
        public string current_count { get; set; }

        /// <summary>
        /// Total file size of tasks
        /// </summary>
        public string size { get; set; }

        /// <summary>
        /// 当前完成的任务文件大小
        /// </summary>
        public string current_size { get; set; }

        /// <summary>
        /// 任务的错误代码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// success_files  已成功处理的文件数量
        /// </summary>
        public string files_count { get; set; }
    }
}
