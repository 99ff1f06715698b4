using System.Threading;

namespace HttpLib
{
    /// <summary>
    /// A file to download
    /// </summary>
    public class LoadEntity
    {
        /// <summary>
        /// Target of the ranged requests for this file.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// File size in bytes
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// Bytes asked for in one ranged request
        /// </summary>
        public long ChunkSize { get; set; }

        /// <summary>
        /// Handed back as the last argument of every progress report.
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// Lets the caller stop the transfer.
        /// </summary>
        public CancellationToken CancelToken { get; set; }

        /// <summary>
        /// Size of the whole folder task (list downloads)
        /// </summary>
        public long Totalsize { get; set; }
    }
}
