namespace SyncCloudLib.CloudSync.Enums
{
    public enum ETSMode
    {
        None ,

        /// <summary>
        ///  source files will move or rename if the source account is same with target account, will delete source files
        /// </summary>
        move ,

        copy ,

        /// <summary>
        /// same with copy, Not support scheduled backups
        /// </summary>
        backup,

        /// <summary>
        /// social share
        /// </summary>
        social ,

        /// <summary>
        /// Merge, InsertOrUpdate and Sync are numbered after social, so adding members above them
        /// shifts their numeric values.
        /// </summary>
        Merge,

        InsertOrUpdate,

        Sync,
    }
}
