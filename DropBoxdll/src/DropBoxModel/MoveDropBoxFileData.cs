namespace DropBoxdll.DropBoxModel
{
    using System.Runtime.Serialization.Json;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// 移动文档数据
    /// </summary>
    [DataContract]
    public class MoveDropBoxFileData
    {
        /// <summary>
        /// 源文件相对路径
        /// </summary>
        [DataMember(Name = "from_path")]
        public string from_path { get; set; }

        /// <summary>
        /// 目的文件相对路径
        /// </summary>
        [DataMember(Name = "to_path")]
        public string to_path { get; set; }

        /// <summary>
        /// 用于只读共享文件和文件夹间移动 默认false
        /// </summary>
        [DataMember(Name = "allow_shared_folder")]
        public bool allow_shared_folder { get; set; }

        /// <summary>
        ///是否自动改名 默认false
        /// </summary>
        [DataMember(Name = "autorename")]
        public bool autorename { get; set; }

        /// <summary>
        /// 允许文件共享转交所有权 默认false
        /// </summary>
        [DataMember(Name = "allow_ownership_transfer")]
        public bool allow_ownership_transfer { get; set; }

    }
}
