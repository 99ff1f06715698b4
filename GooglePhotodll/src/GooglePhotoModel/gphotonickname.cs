using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// 呼び名
    /// </summary>
    [DataContract]
    public class Gphotonickname
    {
        /// <summary>
        /// 呼び名
        /// </summary>
        [DataMember(Name = "$t")]
        public string nickname { get; set; }
    }
}
