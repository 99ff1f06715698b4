namespace Clouder.CloudModel
{
    /// <summary>
    /// Result of binding a drive
    /// </summary>
    public class AddCloudResponseModel
    {
        /// <summary>
        /// The drive was bound already
        /// </summary>
        public bool IsAlreadyExist { get; set; }

        /// <summary>
        /// The manager created for the drive
        /// </summary>
        public Cloudbase addCloudResult { get; set; }
    }
}
