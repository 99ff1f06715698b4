using System.Runtime.Serialization;

namespace Clouder.CloudModel
{
    /// <summary>
    /// A drive of the account, as the account server lists it
    /// </summary>
    [DataContract]
    public class DriveList
    {
        /// <summary>
        /// Property names are PascalCase, but the JSON keys come from the DataMember names, so
        /// renaming a property leaves the wire format unchanged.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "service")]
        public string Service { get; set; }

        /// <summary>
        /// Total and Used arrive as strings; parse them before comparing or computing free space.
        /// </summary>
        [DataMember(Name = "total")]
        public string Total { get; set; }

        [DataMember(Name = "used")]
        public string Used { get; set; }

        [DataMember(Name = "token")]
        public string Token { get; set; }

        /// <summary>
        /// The expiry fields are kept as raw strings; nothing in this type converts or checks them.
        /// </summary>
        [DataMember(Name = "expires_at")]
        public string ExpiresAt { get; set; }

        [DataMember(Name = "expires_in")]
        public string ExpiresIn { get; set; }

        [DataMember(Name = "sorted_at")]
        public string SortedAt { get; set; }

        [DataMember(Name = "expires_timestamp")]
        public string ExpiresTimestamp { get; set; }

        [DataMember(Name = "created_at")]
        public string created_at { get; set; }
    }
}
