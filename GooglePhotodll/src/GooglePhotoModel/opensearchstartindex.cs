using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// 検索開始位置
    /// </summary>
    [DataContract]
    public class OpenSearchstartIndex
    {
        /// <summary>
        /// 検索開始位置
        /// </summary>
        [DataMember(Name = "$t")]
        public string startIndex { get; set; }
    }
}
