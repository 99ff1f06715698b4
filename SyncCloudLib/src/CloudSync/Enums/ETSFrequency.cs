namespace SyncCloudLib.CloudSync.Enums
{
    public enum ETSFrequency
    {
        None,

        /// <summary>
        ///  一次性任务
        /// </summary>
        once,
        /// <summary>
        /// 每天执行
        /// </summary>
        day,
        /// <summary>
        /// 每周执行
        /// </summary>
        week,
        /// <summary>
        /// 每月执行
        /// </summary>
        month,

        /// <summary>
        /// Once differs from once only by letter case; they are separate members with different
        /// numeric values.
        /// </summary>
        Once,

        Now,

        Monthly,
    }
}
