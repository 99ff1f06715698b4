namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// SubmitTaskErrorMode
    /// </summary>
    public class SubmitTaskErrorMode
    {
        /// <summary>
        /// Message
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// TaskError
        /// </summary>
        public TaskError errors { get; set; }
    }
}
