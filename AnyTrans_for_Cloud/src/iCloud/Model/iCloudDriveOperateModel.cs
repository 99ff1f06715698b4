using System.Collections.Generic;
using System.Runtime.Serialization;

namespace AnyTrans_for_Cloud.iCloud.Model
{
    /// <summary>
    /// drivews createFolders 的返回
    /// </summary>
    [DataContract]
    public class iCloudCreatFolderGetData
    {
        /// <summary>
        /// Each request from iCloudCreateFolderManager creates one folder, so callers read only
        /// folders[0].
        /// </summary>
        [DataMember(Name = "folders")]
        public List<iCloudCreatFolderInfo> folders { get; set; }
    }

    [DataContract]
    public class iCloudCreatFolderInfo
    {
        [DataMember(Name = "drivewsid")]
        public string drivewsid { get; set; }

        [DataMember(Name = "docwsid")]
        public string docwsid { get; set; }

        [DataMember(Name = "etag")]
        public string etag { get; set; }
    }

    /// <summary>
    /// 删除、移动、复制、重命名每一项的结果
    /// </summary>
    [DataContract]
    public class iCloudRenameGetItemsData
    {
        [DataMember(Name = "items")]
        public List<iCloudRenameGetData> items { get; set; }
    }

    [DataContract]
    public class iCloudRenameGetData
    {
        /// <summary>
        /// There is one entry per item in the request. Callers read status to decide whether that
        /// item succeeded.
        /// </summary>
        [DataMember(Name = "drivewsid")]
        public string drivewsid { get; set; }

        [DataMember(Name = "status")]
        public string status { get; set; }
    }

    /// <summary>
    /// 删除、移动请求中的一项
    /// </summary>
    [DataContract]
    public class moveItemModel
    {
        /// <summary>
        /// Each item is identified by its drivewsid together with its current etag.
        /// </summary>
        [DataMember(Name = "drivewsid")]
        public string drivewsid { get; set; }

        [DataMember(Name = "etag")]
        public string etag { get; set; }

        [DataMember(Name = "clientId")]
        public string clientId { get; set; }
    }

    /// <summary>
    /// moveItemsToTrash 的请求
    /// </summary>
    [DataContract]
    public class iCloudDeletePostData
    {
        [DataMember(Name = "items")]
        public List<moveItemModel> items { get; set; }
    }

    /// <summary>
    /// moveItems 的请求
    /// </summary>
    [DataContract]
    public class iCloudMovePostData
    {
        /// <summary>
        /// This takes the drivewsid of the target folder, not its docwsid.
        /// </summary>
        [DataMember(Name = "destinationDrivewsId")]
        public string destinationDrivewsId { get; set; }

        [DataMember(Name = "items")]
        public List<moveItemModel> items { get; set; }
    }
}
