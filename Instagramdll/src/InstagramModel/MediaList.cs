using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Instagramdll.InstagramModel
{
    /// <summary>
    /// next_url is absent on the last page, which ends paging.
    /// </summary>
    [DataContract]
    public class Pagination
    {
        [DataMember(Name = "next_url")]
        public string next_url { get; set; }
    }

    [DataContract]
    public class Caption
    {
        [DataMember(Name = "text")]
        public string text { get; set; }
    }

    [DataContract]
    public class ResolutionItem
    {
        [DataMember(Name = "url")]
        public string url { get; set; }
    }

    [DataContract]
    public class Resolutions
    {
        [DataMember(Name = "thumbnail")]
        public ResolutionItem thumbnail { get; set; }
        [DataMember(Name = "standard_resolution")]
        public ResolutionItem standard_resolution { get; set; }
    }

    /// <summary>
    /// type video selects the videos renditions; any other type is treated as an image.
    /// </summary>
    [DataContract]
    public class MediaItem
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "type")]
        public string type { get; set; }
        /// <summary>
        /// Unix seconds as text; long.Parse throws on anything other than digits.
        /// </summary>
        [DataMember(Name = "created_time")]
        public string created_time { get; set; }
        /// <summary>
        /// Null for a post without a caption; such posts never match a keyword.
        /// </summary>
        [DataMember(Name = "caption")]
        public Caption caption { get; set; }
        [DataMember(Name = "images")]
        public Resolutions images { get; set; }
        /// <summary>
        /// Null for photos.
        /// </summary>
        [DataMember(Name = "videos")]
        public Resolutions videos { get; set; }
    }

    /// <summary>
    /// 用户的照片和视频（一页）
    /// </summary>
    [DataContract]
    public class InstagramMediaList
    {
        [DataMember(Name = "data")]
        public List<MediaItem> data { get; set; }
        [DataMember(Name = "pagination")]
        public Pagination pagination { get; set; }
    }
}
