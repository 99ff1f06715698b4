using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AnyTrans_for_Cloud.iCloud.Model
{
    /// <summary>
    /// docws upload/web 的返回：新文档 id 和上传地址
    /// </summary>
    [DataContract]
    public class DriveUploadPrepareModel
    {
        /// <summary>
        /// The DataMember names are the JSON keys. Properties may be renamed, but changing Name
        /// stops them from binding.
        /// </summary>
        [DataMember(Name = "document_id")]
        public string Docid { get; set; }

        [DataMember(Name = "url")]
        public string Url { get; set; }
    }

    /// <summary>
    /// 文件内容上传后的返回
    /// </summary>
    [DataContract]
    public class DriveUploadCompleteModel
    {
        /// <summary>
        /// Holds the checksums, wrapping key, receipt and size returned for the uploaded content.
        /// </summary>
        [DataMember(Name = "singleFile")]
        public DriveUploadSingleFile singleFile { get; set; }
    }

    [DataContract]
    public class DriveUploadSingleFile
    {
        [DataMember(Name = "referenceChecksum")]
        public string referenceChecksum { get; set; }

        [DataMember(Name = "fileChecksum")]
        public string fileChecksum { get; set; }

        [DataMember(Name = "wrappingKey")]
        public string wrappingKey { get; set; }

        [DataMember(Name = "receipt")]
        public string receipt { get; set; }

        /// <summary>
        /// long holds sizes above 2 GB.
        /// </summary>
        [DataMember(Name = "size")]
        public long size { get; set; }
    }

    /// <summary>
    /// docws update/documents 的返回
    /// </summary>
    [DataContract]
    public class DriveUploadFileResults
    {
        /// <summary>
        /// There is one result per updated document.
        /// </summary>
        [DataMember(Name = "results")]
        public List<DriveUploadResultInfo> ResultsInfo { get; set; }
    }

    [DataContract]
    public class DriveUploadResultInfo
    {
        [DataMember(Name = "document")]
        public DriveUploadDocument document { get; set; }
    }

    [DataContract]
    public class DriveUploadDocument
    {
        [DataMember(Name = "document_id")]
        public string Docid { get; set; }

        [DataMember(Name = "etag")]
        public string etag { get; set; }

        [DataMember(Name = "size")]
        public long Size { get; set; }
    }

    /// <summary>
    /// docws download/by_id 的返回
    /// </summary>
    [DataContract]
    public class DriveDownloadModel
    {
        /// <summary>
        /// Both tokens bind to the same shape; either may be absent from the reply and stay null.
        /// </summary>
        [DataMember(Name = "data_token")]
        public DriveDownloadToken data_token { get; set; }

        [DataMember(Name = "package_token")]
        public DriveDownloadToken package_token { get; set; }
    }

    [DataContract]
    public class DriveDownloadToken
    {
        [DataMember(Name = "url")]
        public string url { get; set; }
    }
}
