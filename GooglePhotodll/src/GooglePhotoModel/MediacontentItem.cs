/*
 * Data contract for one media$content element in a Mediagroup list, mapping the JSON keys url,
 * height, width, type and medium. A missing height or width stays 0.
 */
using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// グッグルフォトのメディアコンテンツ
    /// </summary>
    [DataContract]
    public class MediacontentItem
    {
        /// <summary>
        /// URL
        /// </summary>
        [DataMember(Name = "url")]
        public string url { get; set; }

        /// <summary>
        /// サイズ縦
        /// </summary>
        [DataMember(Name = "height")]
        public int height { get; set; }

        /// <summary>
        /// サイズ横
        /// </summary>
        [DataMember(Name = "width")]
        public int width { get; set; }

        /// <summary>
        /// 表示タイプ
        /// </summary>
        [DataMember(Name = "type")]
        public string type { get; set; }

        /// <summary>
        /// Medium has no summary; it takes the JSON medium value as a raw string.
        /// </summary>
        [DataMember(Name ="medium")]
        public string medium { get; set; }
    }
}
