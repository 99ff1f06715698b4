namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// CloudTaskItemModel
    /// </summary>
    public class CloudTaskItemModel
    {
        /// <summary>
        /// id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// source_drive_id
        /// </summary>
        public string source_drive_id { get; set; }

        /// <summary>
        /// target_drive_id
        /// </summary>
        public string target_drive_id { get; set; }

        /// <summary>
        /// source_path
        /// </summary>
        public string source_path { get; set; }

        /// <summary>
        /// target_path
        /// </summary>
        public string target_path { get; set; }

        /// <summary>
        /// type
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// mode
        /// </summary>
        public string mode { get; set; }

        /// <summary>
        /// scope
        /// </summary>
        public string scope { get; set; }

        /// <summary>
        /// conflict
        /// </summary>
        public string conflict { get; set; }

        /// <summary>
        /// channel
        /// </summary>
        public string channel { get; set; }
        

        /// <summary>
        /// frequency
        /// </summary>
        public string frequency { get; set; }

        /// <summary>
        /// execute_time
        /// </summary>
        public string execute_time { get; set; }

        /// <summary>
        /// created_at
        /// </summary>
        public string created_at { get; set; }

        /// <summary>
        /// next_time
        /// </summary>
        public string next_time { get; set; }

        /// <summary>
        /// source_drive
        /// </summary>
        public SourceDrive source_drive { get; set; }

        /// <summary>
        /// target_drive
        /// </summary>
        public TargetDrive target_drive { get; set; }

        /// <summary>
        /// 通知设置
        /// </summary>
        public object notice { get; set; }

    }
}
