using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// コンテンツの集合体
    /// </summary>
    [DataContract]
    public class EntryItem
    {
        /// <summary>
        /// 発行日
        /// </summary>
        [DataMember(Name = "published")]
        public Published published { get; set; }

        /// <summary>
        /// 更新日時
        /// </summary>
        [DataMember(Name = "updated")]
        public Updated updated { get; set; }

        /// <summary>
        /// コンテンツへのタイトル
        /// </summary>
        [DataMember(Name = "title")]
        public Title title { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [DataMember(Name = "gphoto$id")]
        public Gphotoid gphoto_id { get; set; }

        /// <summary>
        /// アルバムID
        /// </summary>
        [DataMember(Name = "gphoto$albumid")]
        public Gphotoalbumid gphoto_albumid { get; set; }

        /// <summary>
        /// サイズ
        /// </summary>
        [DataMember(Name = "gphoto$size")]
        public Gphotosize gphoto_size { get; set; }

        /// <summary>
        /// コンテンツへのリンク
        /// </summary>
        [DataMember(Name = "media$group")]
        public Mediagroup media_group { get; set; }
    }
}
