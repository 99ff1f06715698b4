namespace SyncCloudLib.CloudSync.Enums
{
    public enum ETSConflict
    {
        None,

        /// <summary>
        /// overwrite the target
        /// </summary>
        overwrite,

        /// <summary>
        /// rename the new file, add a suffix in file name
        /// </summary>
        rename,

        /// <summary>
        /// skip the source 
        /// </summary>
        skip,

        /// <summary>
        /// left2right and right2left are numbered after skip; reordering members changes their
        /// stored numeric values.
        /// </summary>
        left2right,

        right2left,
    }
}
