/*
 * Maps the drive attached to a share record: its id, service, name and expiry. expires_in and
 * expires_timestamp are both kept as strings, so callers must parse them before comparing times.
 */
using System.Runtime.Serialization;

namespace CloudManagerment.Model
{
    [DataContract]
    public class ShareDrive
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "service")]
        public string service { get; set; }
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "expires_in")]
        public string expires_in { get; set; }
        [DataMember(Name = "expires_timestamp")]
        public string expires_timestamp { get; set; }
    }
}
