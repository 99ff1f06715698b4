using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// GooglePhotoの戻り値Feed
    /// </summary>
    [DataContract]
    public class Feed
    {
        /// <summary>
        /// ネームスペース
        /// </summary>
        [DataMember(Name = "xmlns")]
        public string xmlns { get; set; }

        /// <summary>
        /// ネームスペース
        /// </summary>
        [DataMember(Name = "xmlns$gphoto")]
        public string xmlns_gphoto { get; set; }

        /// <summary>
        /// ネームスペース
        /// </summary>
        [DataMember(Name = "xmlns$media")]
        public string xmlns_media { get; set; }

        /// <summary>
        /// 使用者
        /// </summary>
        [DataMember(Name = "gphoto$user")]
        public Gphotouser gphoto_user { get; set; }

        /// <summary>
        /// 呼び名
        /// </summary>
        [DataMember(Name = "gphoto$nickname")]
        public Gphotonickname gphoto_nickname { get; set; }

        /// <summary>
        /// 検索ヒット数
        /// </summary>
        [DataMember(Name = "openSearch$totalResults")]
        public OpenSearchtotalResults openSearch_totalResults { get; set; }

        /// <summary>
        /// 検索開始位置
        /// </summary>
        [DataMember(Name = "openSearch$startIndex")]
        public OpenSearchstartIndex openSearch_startIndex { get; set; }

        /// <summary>
        /// 表示数
        /// </summary>
        [DataMember(Name = "openSearch$itemsPerPage")]
        public OpenSearchitemsPerPage openSearch_itemsPerPage { get; set; }

        /// <summary>
        /// コンテンツの集合体
        /// </summary>
        [DataMember(Name = "entry")]
        public List<EntryItem> entry { get; set; }
        
        /// <summary>
        /// コンテンツへのタイトル
        /// </summary>
        [DataMember(Name = "title")]
        public Title title { get; set; }
        
        /// <summary>
        /// サイズ
        /// </summary>
        [DataMember(Name = "gphoto$size")]
        public Gphotosize gphoto_size { get; set; }
        
        /// <summary>
        /// コンテンツへのリンク
        /// </summary>
        [DataMember(Name = "media$group" )]
        public Mediagroup media_group { get; set; }
    }
}
