using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// GooglePhotoの戻り値ルート
    /// </summary>
    [DataContract]
    public class SearchRoot
    {
        /// <summary>
        /// バージョン番号
        /// </summary>
        [DataMember(Name = "version")]
        public string version { get; set; }

        /// <summary>
        /// エンコード
        /// </summary>
        [DataMember(Name = "encoding")]
        public string encoding { get; set; }

        /// <summary>
        /// フィード
        /// </summary>
        [DataMember(Name = "feed")]
        public Feed feed { get; set; }

    }
}
