/*
 * Holds the source and destination paths of a copy, serialized as JSON through data contracts.
 */
namespace DropBoxdll.DropBoxModel
{
    using System.Runtime.Serialization.Json;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// 复制数据模型
    /// </summary>
    [DataContract]
    public class DropBoxCopyModel
    {
        
        /// <summary>
        /// The DataMember Name fixes the JSON key, so renaming this property leaves the wire format
        /// unchanged.
        /// </summary>
        [DataMember(Name = "from_path")]
        public string from_path { get; set; }

      
        /// <summary>
        /// Destination path, the counterpart of from_path.
        /// </summary>
        [DataMember(Name = "to_path")]
        public string to_path { get; set; }       

    }
}
