using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// サイズ
    /// </summary>
    [DataContract]
    public class Gphotosize
    {
        /// <summary>
        /// サイズ
        /// </summary>
        [DataMember(Name = "$t")]
        public string size { get; set; }
    }
}
