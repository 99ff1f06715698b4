using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// アルバムID
    /// </summary>
    [DataContract]
    public class Gphotoalbumid
    {
        /// <summary>
        /// アルバムID
        /// </summary>
        [DataMember(Name = "$t")]
        public string parentid { get; set; }
    }
}
