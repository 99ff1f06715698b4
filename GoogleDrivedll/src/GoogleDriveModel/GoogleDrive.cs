/*
 * Data contracts that map Google Drive JSON to and from C# objects through DataMember names: a
 * page of file search results, single file entries, request bodies for creating, copying and
 * renaming items and for opening an upload session, the account's user and storage-quota details,
 * and a pairing of a running task with its cancellation source. The upload code deserializes a
 * finished upload's response into GoogleFilesItem and reads its id, name, times, parents, mimeType
 * and size.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace GoogleDrivedll.GoogleDriveModel
{
    /// <summary>
    /// 搜索
    /// </summary>
    [DataContract]
    public class GoogleSearchRoot
    {
        /// <summary>
        /// Each entry is one file or folder from the search page; the list keeps the order of the
        /// JSON array.
        /// </summary>
        [DataMember(Name = "files")]
        public List<GoogleFilesItem> files { get; set; }

        /// <summary>
        /// Carries the token for requesting the following page of results; it is left null when the
        /// response has no such key.
        /// </summary>
        [DataMember(Name = "nextPageToken")]
        public string nextPageToken { get; set; }
    }

    [DataContract]
    public class GoogleFilesItem
    {
        /// <summary>
        /// Key names match the JSON exactly, so the lower-case property names cannot be renamed
        /// without changing the DataMember Name.
        /// </summary>
        [DataMember(Name = "kind")]
        public string kind { get; set; }

        [DataMember(Name = "id")]
        public string id { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }

        /// <summary>
        /// 是否是文档
        /// </summary>
        [DataMember(Name = "mimeType")]
        public string mimeType { get; set; }

        /// <summary>
        /// 父Id
        /// </summary>
        [DataMember(Name = "parents")]
        public List<string> parents { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        [DataMember(Name = "size")]
        public long size { get; set; }

        /// <summary>
        /// 建立时间
        /// </summary>
        [DataMember(Name = "createdTime")]
        public string createdTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember(Name = "modifiedTime")]
        public string modifiedTime { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        [DataMember(Name = "fileExtension")]
        public string fileExtension { get; set; }

        /// <summary>
        /// 缩略图
        /// </summary>
        [DataMember(Name = "thumbnailLink")]
        public string thumbnailLink { get; set; }


        /// <summary>
        /// Held as text, not bool, so callers compare the string value.
        /// </summary>
        [DataMember(Name = "hasThumbnail")]
        public string hasThumbnail { get; set; }
    }

    [DataContract]
    public class GoogleDriveRequesetFolder
    {
        [DataMember(Name = "mimeType")]
        public string mimeType { get; set; }

        [DataMember(Name = "parents")]
        public List<string> parents { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }
    }

    [DataContract]
    public class GoogleDriveCopyFolder
    {
        [DataMember(Name = "parents")]
        public List<string> parents { get; set; }
    }

    /// <summary>
    /// Only the new item's id is read back from a create call; other fields in the response are
    /// ignored by the contract.
    /// </summary>
    [DataContract]
    public class GoogleDriveCreateResponse
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
    }


    [DataContract]
    public class RenameFileModel
    {
        [DataMember(Name = "name")]
        public string name { get; set; }
    }

    [DataContract]
    public class UserInformation
    {
        [DataMember(Name = "user")]
        public User user { get; set; }

        [DataMember(Name = "storageQuota")]
        public StorageQuota storageQuota { get; set; }
    }

    /// <summary>
    /// 用户信息
    /// </summary>
    [DataContract]
    public class User
    {
        [DataMember(Name = "kind")]
        public string kind { get; set; }

        [DataMember(Name = "displayName")]
        public string displayName { get; set; }

        [DataMember(Name = "photoLink")]
        public string photoLink { get; set; }

        [DataMember(Name = "me")]
        public string me { get; set; }

        [DataMember(Name = "permissionId")]
        public string permissionId { get; set; }

        [DataMember(Name = "emailAddress")]
        public string emailAddress { get; set; }
    }

    /// <summary>
    /// 存储信息
    /// </summary>
    [DataContract]
    public class StorageQuota
    {
        /// <summary>
        /// Quota figures are held as strings, so a caller doing arithmetic on them has to parse
        /// them first.
        /// </summary>
        [DataMember(Name = "limit")]
        public string limit { get; set; }

        [DataMember(Name = "usage")]
        public string usage { get; set; }

        [DataMember(Name = "usageInDrive")]
        public string usageInDrive { get; set; }

        [DataMember(Name = "usageInDriveTrash")]
        public string usageInDriveTrash { get; set; }
    }


    /// <summary>
    /// 获取上传url实体
    /// </summary>
    [DataContract]
    public class GoogleDriveRequsetUploadUrlBean
    {
        [DataMember(Name = "parents")]
        public List<string> parents { get; set; }

        /// <summary>
        /// The C# property is Name but it serializes under the JSON key "name", as the other
        /// contracts do.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }


    /// <summary>
    /// Keeps a task together with the source that can cancel it, so a caller holding this pair can
    /// stop the work later.
    /// </summary>
    [DataContract]
    public class TaskModel
    {
        [DataMember(Name = "cancellationTokenSource")]
        public System.Threading.CancellationTokenSource cancellationTokenSource { get; set; }

        /// <summary>
        /// The outer task yields an inner task, so both must be awaited to reach the bool result.
        /// </summary>
        [DataMember(Name = "task")]
        public Task<Task<bool>> task { get; set; }
    }
}
