namespace AnyTrans_for_Cloud.Enumeration
{
    /// <summary>
    /// Business is 0 and the default. All is 3, so it sits among the specific classes, not first or
    /// last.
    /// </summary>
    public enum ClassifyEnum
    {
        /// <summary>
        /// Business
        /// </summary>
        Business,
        /// <summary>
        /// Social
        /// </summary>
        Social,
        /// <summary>
        /// Free
        /// </summary>
        Free,
        /// <summary>
        /// All
        /// </summary>
        All,
        /// <summary>
        /// MyCloud
        /// </summary>
        MyCloud,
        /// <summary>
        /// Other
        /// </summary>
        Other
    }
}
