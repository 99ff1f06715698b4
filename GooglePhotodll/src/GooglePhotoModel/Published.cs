using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// 発行日時
    /// </summary>
    [DataContract]
    public class Published
    {
        /// <summary>
        /// 発行日時
        /// </summary>
        [DataMember(Name = "$t")]
        public string createTime { get; set; }
        
    }
}
