using System.Runtime.Serialization;

namespace AnyTrans_for_Cloud.iCloud.Model
{
    /// <summary>
    /// setup.icloud.com accountLogin / validate 的返回
    /// </summary>
    [DataContract]
    public class iCloudLoginResponse
    {
        /// <summary>
        /// The C# name differs from the JSON key; the key comes from DataMember.
        /// </summary>
        [DataMember(Name = "dsInfo")]
        public iCloudDsInfo dsInfoModel { get; set; }

        [DataMember(Name = "webservices")]
        public iCloudWebservices webservices { get; set; }
    }

    [DataContract]
    public class iCloudDsInfo
    {
        /// <summary>
        /// dsid is sent as the dsid query parameter of the createFolders and upload requests.
        /// </summary>
        [DataMember(Name = "dsid")]
        public string dsid { get; set; }

        [DataMember(Name = "appleId")]
        public string appleId { get; set; }

        [DataMember(Name = "aDsID")]
        public string aDsID { get; set; }
    }

    /// <summary>
    /// 登录返回的服务地址
    /// </summary>
    [DataContract]
    public class iCloudWebservices
    {
        [DataMember(Name = "drivews")]
        public iCloudServiceUrl drivews { get; set; }

        /// <summary>
        /// Upload calls take a docws base url and split it into host and scheme.
        /// </summary>
        [DataMember(Name = "docws")]
        public iCloudServiceUrl docws { get; set; }
    }

    [DataContract]
    public class iCloudServiceUrl
    {
        [DataMember(Name = "url")]
        public string url { get; set; }
    }
}
