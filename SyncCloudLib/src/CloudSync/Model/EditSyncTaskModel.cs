namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// EditSyncTaskModel
    /// </summary>
    public class EditSyncTaskModel
    {
        /// <summary>
        /// 任务名称
        /// </summary>
        public string name;

        /// <summary>
        /// 同步类型
        /// </summary>
        public string type;

        /// <summary>
        /// 同步方式
        /// </summary>
        public string mode;

        /// <summary>
        /// 同步范围
        /// </summary>
        public string scope;

        /// <summary>
        /// 同步冲突
        /// </summary>
        public string conflict;

        /// <summary>
        /// 执行频率
        /// </summary>
        public string frequency;

        /// <summary>
        /// 时间
        /// </summary>
        public string execute_time;

        /// <summary>
        /// channel
        /// </summary>
        public string channel;
        /// <summary>
        /// notice
        /// </summary>
        public bool notice;
    }
}
