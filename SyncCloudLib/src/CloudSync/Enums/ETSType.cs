namespace SyncCloudLib.CloudSync.Enums
{
    /// <summary>
    /// None is the zero value, so a default ETSType is None.
    /// </summary>
    public enum ETSType
    {
        None,

        /// <summary>
        ///   One way ,same with set up two way sync task，type value is 'two way'
        /// </summary>
        oneway,

        /// <summary>
        ///   two way
        /// </summary>
        twoway,
    }
}
