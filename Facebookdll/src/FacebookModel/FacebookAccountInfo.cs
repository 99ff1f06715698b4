/*
 * Data contract that maps a JSON object's "name" and "id" keys onto two string properties.
 */
using System.Runtime.Serialization;

namespace Facebookdll.FacebookModel
{
    [DataContract]
    public class FacebookAccountInfo
    {
        [DataMember(Name = "name")]
        public string name { get; set; }

        [DataMember(Name = "id")]
        public string id { get; set; }
    }
}
