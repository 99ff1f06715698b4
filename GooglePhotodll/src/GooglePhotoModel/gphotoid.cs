using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// ID
    /// </summary>
    [DataContract]
    public class Gphotoid
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember(Name = "$t")]
        public string id { get; set; }
    }
}
