namespace SyncCloudLib.CloudSync.Enums
{
    public enum ETSChannel
    {
        None,

        /// <summary>
        /// task's private config const
        /// </summary>
        local,

        /// <summary>
        ///  默认
        /// </summary>
        @default,

        /// <summary>
        ///  快速
        /// </summary>
        fast,

        /// <summary>
        /// Numeric values follow declaration order, so inserting a member earlier renumbers every
        /// later one.
        /// </summary>
        Timer,

        FileSave,

        CloudChannel,

        sticky,

        Amazon_Cloud,
    }
}
