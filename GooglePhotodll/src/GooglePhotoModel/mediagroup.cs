using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// コンテンツへのリンク
    /// </summary>
    [DataContract]
    public class Mediagroup
    {
        /// <summary>
        /// コンテンツへのリンク
        /// </summary>
        [DataMember(Name = "media$content")]
        public List<MediacontentItem> media_content { get; set; }

        /// <summary>
        /// サムネイル
        /// </summary>
        [DataMember(Name = "media$thumbnail")]
        public List<MediathumbnailItem> media_thumbnail { get; set; }

    }
}
