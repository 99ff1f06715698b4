using System.Collections.Generic;

namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// TaskError
    /// </summary>
    public class TaskError
    {
        /// <summary>
        /// task
        /// </summary>
        public List<string> task { get; set; }
    }
}
