using System.Threading;

namespace HttpLib
{
    /// <summary>
    /// A local file to upload
    /// </summary>
    public class UploadEntity
    {
        /// <summary>
        /// Target of the first chunk; UnfixedHeadInfo.NewUrl can replace it for later chunks.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// HTTP verb used for every chunk and for the form post.
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// Local file, opened for reading while others may still read it.
        /// </summary>
        public string SourcePath { get; set; }

        /// <summary>
        /// Filename sent in the multipart file part.
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// File size in bytes
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// Bytes sent in one request
        /// </summary>
        public long ChunkSize { get; set; }

        /// <summary>
        /// Handed back with every progress report.
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// Checked before each chunk and before each buffer of a form upload.
        /// </summary>
        public CancellationToken CancelToken { get; set; }

        /// <summary>
        /// Size of the whole folder task (list uploads)
        /// </summary>
        public long Totalsize { get; set; }
    }

    /// <summary>
    /// The chunk about to be sent; NewUrl set here is used from the next chunk on
    /// </summary>
    public class UnfixedHeadInfo
    {
        /// <summary>
        /// Offset of the chunk in the file
        /// </summary>
        public long Offset { get; set; }

        /// <summary>
        /// Length of this chunk; only the last one can be shorter than ChunkSize.
        /// </summary>
        public long BlockSize { get; set; }

        public long FileSize { get; set; }

        /// <summary>
        /// Number of the chunk, from 1
        /// </summary>
        public int NumChunk { get; set; }

        /// <summary>
        /// FileSize over ChunkSize, rounded up.
        /// </summary>
        public int NumChunks { get; set; }

        /// <summary>
        /// Null or empty keeps the current URL.
        /// </summary>
        public string NewUrl { get; set; }
    }

    /// <summary>
    /// Set Proceed to false in a response callback to stop the transfer
    /// </summary>
    public class ProceedInfo
    {
        /// <summary>
        /// Starts true, so a callback that sets nothing lets the transfer go on.
        /// </summary>
        public bool Proceed { get; set; } = true;
    }
}
