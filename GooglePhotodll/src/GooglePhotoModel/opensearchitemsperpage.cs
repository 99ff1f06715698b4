using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// 表示数
    /// </summary>
    [DataContract]
    public class OpenSearchitemsPerPage
    {
        /// <summary>
        /// 表示数
        /// </summary>
        [DataMember(Name = "$t")]
        public string itemsPerPage { get; set; }
    }
}
