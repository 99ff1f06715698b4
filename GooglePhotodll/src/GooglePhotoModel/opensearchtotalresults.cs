using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// 検索ヒット数
    /// </summary>
    [DataContract]
    public class OpenSearchtotalResults
    {
        /// <summary>
        /// 検索ヒット数
        /// </summary>
        [DataMember(Name = "$t")]
        public string totalResults { get; set; }
    }
}
