namespace SyncCloudLib.CloudSync.Enums
{
    /// <summary>
    /// None is the zero value, so a default ETSScope is None, not folder.
    /// </summary>
    public enum ETSScope
    {
        None,
        
        /// <summary>
        ///  folder（default）
        /// </summary>
        folder,

        /// <summary>
        /// file
        /// </summary>
        file,
    }
}
