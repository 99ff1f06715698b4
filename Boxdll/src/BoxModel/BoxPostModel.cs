namespace Boxdll.BoxModel
{
    using System.Runtime.Serialization;

    #region 移动、重命名、上传的post数据

    /// <summary>
    /// Identifies the destination folder; it is wrapped in BoxMoveFiles.
    /// </summary>
    [DataContract]
    public class MoveToParent
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
    }

    /// <summary>
    /// Move request body, serialized as {"parent":{"id":"..."}}; the JSON names come from
    /// DataMember.
    /// </summary>
    [DataContract]
    public class BoxMoveFiles
    {
        [DataMember(Name = "parent")]
        public MoveToParent parent { get; set; }
    }

    [DataContract]
    public class BoxNewname
    {
        [DataMember(Name = "name")]
        public string name { get; set; }
    }

    [DataContract]
    public class BoxParent
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
    }

    /// <summary>
    /// 小文件上传的 attributes
    /// </summary>
    [DataContract]
    public class BoxFormFileRequst
    {
        /// <summary>
        /// name is the uploaded file's name and parent.id its target folder.
        /// </summary>
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "parent")]
        public BoxParent parent { get; set; }
    }

    #endregion
}
