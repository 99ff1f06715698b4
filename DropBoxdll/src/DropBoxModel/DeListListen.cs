namespace DropBoxdll.DropBoxModel
{
    using System.Collections.Generic;
    using System.Runtime.Serialization.Json;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters;
    using System.Runtime.Serialization.Formatters.Binary;

   
    /// <summary>
    /// 文件详细
    /// </summary>
    [DataContract]
    public class DelMetadata
    {
        /// <summary>
        /// 类型时文件元素据是"文件" 时文件元素据是"文件夹"
        /// </summary>
        [DataMember(Name = ".tag")]
        public string tag { get; set; }

        /// <summary>
        /// 名
        /// </summary>
        [DataMember(Name = "name")]
        public string name { get; set; }

        /// <summary>
        /// 相对路径
        /// </summary>
        [DataMember(Name = "path_lower")]
        public string path_lower { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        [DataMember(Name = "path_display")]
        public string path_display { get; set; }

        /// <summary>
        /// 文件ID
        /// </summary>
        [DataMember(Name = "id")]
        public string id { get; set; }

        /// <summary>
        /// 客户端修改时间
        /// </summary>
        [DataMember(Name = "client_modified")]
        public string client_modified { get; set; }

        /// <summary>
        /// 服务器上的修改时间
        /// </summary>
        [DataMember(Name = "server_modified")]
        public string server_modified { get; set; }

        /// <summary>
        /// 版本唯一标识 用于检查文件修改
        /// </summary>
        [DataMember(Name = "rev")]
        public string rev { get; set; }

        /// <summary>
        /// 大小
        /// </summary>
        [DataMember(Name = "size")]
        public long size { get; set; }

        /// <summary>
        /// 文件内容的散列值
        /// </summary>
        [DataMember(Name = "content_hash")]
        public string content_hash { get; set; }
    }

    /// <summary>
    /// 实体列表
    /// </summary>
    [DataContract]
    public class DelEntriesItem
    {
        /// <summary>
        /// 文件元素据类型 文件：file 文件夹：folder 已经删除的文件：deleted
        /// </summary>
        [DataMember(Name = ".tag")]
        public string tag { get; set; }

        [DataMember(Name = "metadata")]
        public DelMetadata metadata { get; set; }
    }

    /// <summary>
    /// 监听列表
    /// </summary>
    [DataContract]
    public class DeListListen
    {
        [DataMember(Name = ".tag")]
        public string tag { get; set; }

        [DataMember(Name = "entries")]
        public List<DelEntriesItem> entries { get; set; }
    }
}
