/*
 * Data contract for one media$thumbnail element in a Mediagroup list, mapping the JSON keys url,
 * height and width.
 */
using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// Only DataMember properties are mapped.
    /// </summary>
    [DataContract]
    public class MediathumbnailItem
    {
        /// <summary>
        /// URL
        /// </summary>
        [DataMember(Name = "url")]
        public string url { get; set; }

        /// <summary>
        /// 縦サイズ
        /// </summary>
        [DataMember(Name = "height")]
        public int height { get; set; }

        /// <summary>
        /// 横サイズ
        /// </summary>
        [DataMember(Name = "width")]
        public int width { get; set; }
    }
}
