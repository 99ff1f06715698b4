using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// 更新日時
    /// </summary>
    [DataContract]
    public class Updated
    {
        /// <summary>
        /// 更新日時
        /// </summary>
        [DataMember(Name = "$t")]
        public string updateTime { get; set; }
    }
}
