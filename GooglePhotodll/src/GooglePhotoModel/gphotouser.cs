using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// 使用者
    /// </summary>
    [DataContract]
    public class Gphotouser
    {
        /// <summary>
        /// 使用者
        /// </summary>
        [DataMember(Name = "$t")]
        public string user { get; set; }
    }
}
