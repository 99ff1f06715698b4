namespace Clouder
{
    /// <summary>
    /// Thumbnail size; the lower-case names and Big are aliases
    /// </summary>
    public enum ThumbnailSize
    {
        Small,
        Medium,
        Large,
        /// <summary>
        /// No width or height constant matches this value; GetThumbnails passes zero for both.
        /// </summary>
        c512x384,
        small = Small,
        medium = Medium,
        large = Large,
        Big = Large
    }

    /// <summary>
    /// Thumbnail width and height in pixels
    /// </summary>
    public static class ThumbnaiSizeWH
    {
        public const int Small = 64;
        public const int Medium = 128;
        public const int Large = 256;
    }
}
