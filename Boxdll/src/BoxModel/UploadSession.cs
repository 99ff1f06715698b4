namespace Boxdll.BoxModel
{
    using System.Runtime.Serialization;

    #region 大文件分片上传

    /// <summary>
    /// 创建上传会话的响应
    /// </summary>
    [DataContract]
    public class SessionRoot
    {
        /// <summary>
        /// Kept as the raw string from the response and not parsed here.
        /// </summary>
        [DataMember(Name = "session_expires_at")]
        public string session_expires_at { get; set; }
        /// <summary>
        /// Size in bytes that the session expects for each part.
        /// </summary>
        [DataMember(Name = "part_size")]
        public int part_size { get; set; }
        [DataMember(Name = "session_endpoints")]
        public SessionEndpoints session_endpoints { get; set; }
    }

    [DataContract]
    public class SessionEndpoints
    {
        /// <summary>
        /// Both endpoints are full URLs returned by the session and are used as given, not built
        /// locally.
        /// </summary>
        [DataMember(Name = "upload_part")]
        public string upload_part { get; set; }
        [DataMember(Name = "commit")]
        public string commit { get; set; }
    }

    /// <summary>
    /// 已上传的分片，提交时原样回传
    /// </summary>
    [DataContract]
    public class Part
    {
        /// <summary>
        /// Parts are sent back unchanged in the commit body, so these member names must match the
        /// response.
        /// </summary>
        [DataMember(Name = "part_id")]
        public string part_id { get; set; }
        [DataMember(Name = "offset")]
        public long offset { get; set; }
        [DataMember(Name = "size")]
        public long size { get; set; }
        [DataMember(Name = "sha1")]
        public string sha1 { get; set; }
    }

    /// <summary>
    /// 分片上传的响应
    /// </summary>
    [DataContract]
    public class UploadPart
    {
        [DataMember(Name = "part")]
        public Part part { get; set; }
    }

    #endregion
}
