/*
 * Carries one session identifier exchanged as JSON.
 */
namespace DropBoxdll.DropBoxModel
{
    using System.Runtime.Serialization.Json;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Serialization.Formatters.Binary;

    [DataContract]
    public class SessionId
    {
        /// <summary>
        /// Stays null until it is set or deserialized from a "session_id" key.
        /// </summary>
        [DataMember(Name = "session_id")]
        public string session_id { get; set; }
    }

   
}
