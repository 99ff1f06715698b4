namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// ResquesProgress
    /// </summary>
    public class ResquesProgress
    {
        /// <summary>
        /// id
        /// </summary>
        public string id;
    }
}
