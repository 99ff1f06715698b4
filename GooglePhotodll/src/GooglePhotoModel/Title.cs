using System.Runtime.Serialization;

namespace GooglePhotodll.GooglePhotoModel
{
    /// <summary>
    /// タイトル
    /// </summary>
    [DataContract]
    public class Title
    {
        /// <summary>
        /// タイトル
        /// </summary>
        [DataMember(Name = "$t")]
        public string name { get; set; }

        /// <summary>
        /// タイプ
        /// </summary>
        [DataMember(Name ="type")]
        public string type { get; set; }
    }
}
