using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace CloudObject
{
    /// <summary>
    /// 云盘任务
    /// </summary>
    [DataContract]
    public sealed class CloudTask
    {
        /// <summary>
        /// The task id is a Guid. CloudId below is also a Guid, whereas CloudInfo keeps
        /// CloudDriveId as a string, so matching a task to a drive needs a conversion.
        /// </summary>
        [DataMember(Name = "TaskId")]
        public Guid TaskId { get; set; }

        [DataMember(Name = "TaskId")]
        public Task Task { get; set; }

        /// <summary>
        /// Task and CancelSignal hold live objects for the running work, not plain values.
        /// CancellationTokenSource is IDisposable, so whoever replaces or drops it should dispose
        /// it.
        /// </summary>
        [DataMember(Name = "CancelSignal")]
        public CancellationTokenSource CancelSignal { get; set; }

        [DataMember(Name = "Source")]
        public string Source { get; set; }

        [DataMember(Name = "Target")]
        public string Target { get; set; }

        /// <summary>
        /// This is a long, like FileSize, so values above int.MaxValue (2,147,483,647) still fit.
        /// </summary>
        [DataMember(Name = "Position")]
        public long Position { get; set; }

        [DataMember(Name = "CloudId")]
        public Guid CloudId { get; set; }
    }

    /// <summary>
    /// 文件信息
    /// </summary>
    public class FileInformation
    {
        /// <summary>
        /// 文件名（不技术扩展名）
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// onedrive,dropbox,google drive文件Id
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 文件大小（Bytes）
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSizeText { get; set; }

        /// <summary>
        /// 是否文件夹
        /// </summary>
        public bool IsFolder { get; set; }

        /// <summary>
        /// 是否iCloud
        /// </summary>
        public bool IsiCloud { get; set; }

        /// <summary>
        /// 父文件夹Id
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// 文件创建时间
        /// </summary>
        public string CreatedDateTime { get; set; }

        /// <summary>
        /// 文件最后修改时间
        /// </summary>
        public string LastModifiedDateTime { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 图片类型
        /// </summary>
        public string MimeType { get; set; }

        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string fileExtension { get; set; }

        /// <summary>
        /// 文件缩略图
        /// </summary>
        public string thumbnailLink { get; set; }
        public string file_url { get; set; }


        #region targetFile

        /// <summary>
        /// 是否传输任务完成
        /// </summary>
        public bool? LoadStatus { get; set; }

        /// <summary>
        /// 是否最后一个文件
        /// </summary>
        public bool LastFile { get; set; }

        /// <summary>
        /// 上传地址
        /// </summary>
        public string TargetAddr { get; set; }

        /// <summary>
        /// 错误码
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// 错误内容
        /// </summary>
        public string ErrorBody { get; set; }

        /// <summary>
        /// 文件Id
        /// </summary>
        public string DropboxId { get; set; }
        #endregion


        /// <summary>
        /// 删除状态
        /// </summary>
        public string delStatus { get; set; }

        /// <summary>
        /// 当前页数
        /// </summary>
        public string current_page { get; set; }

        /// <summary>
        /// The paging fields from here down are all strings, even page numbers and counts. Parse
        /// them before doing arithmetic, for example int.Parse(last_page) + 1.
        /// </summary>
        public string first_page_url { get; set; }

        /// <summary>
        /// from
        /// </summary>
        public string from { get; set; }

        /// <summary>
        /// 总页数
        /// </summary>
        public string last_page { get; set; }

        /// <summary>
        /// last_page_url
        /// </summary>
        public string last_page_url { get; set; }

        public string next_page_url { get; set; }

        /// <summary>
        /// 每页显示
        /// </summary>
        public string per_page { get; set; }

        public string prev_page_url { get; set; }

        public string to { get; set; }

        /// <summary>
        /// 当前页总数
        /// </summary>
        public string total { get; set; }

        // data

        /// <summary>
        /// 用户id
        /// </summary>
        public string data_user_id { get; set; }

        /// <summary>
        /// 云盘id
        /// </summary>
        public string data_drive_id { get; set; }

        /// <summary>
        /// 文件路径id
        /// </summary>
        public string data_path_id { get; set; }

        /// <summary>
        /// 相片类型
        /// </summary>
        public string data_file_extension { get; set; }

        /// <summary>
        /// 文件是否有效
        /// </summary>
        public string data_active { get; set; }

        /// <summary>
        /// 删除日期
        /// </summary>
        public string data_deleted_at { get; set; }

        /// <summary>
        /// 相簿Id
        /// </summary>
        public string data_album_id { get; set; }

        /// <summary>
        /// 缩略图
        /// </summary>
        public ThumbDataURL data_thumb { get; set; }

        /// <summary>
        /// 云盘服务
        /// </summary>
        public string data_drive_service { get; set; }

        /// <summary>
        /// 云盘名字
        /// </summary>
        public string data_drive_name { get; set; }

        /// <summary>
        /// 云盘API过期时间
        /// </summary>
        public string data_drive_expires_in { get; set; }

        /// <summary>
        /// 云盘API过期时间戳
        /// </summary>
        public string data_drive_expires_timestamp { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string path { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public string data_size { get; set; }

        /// <summary>
        /// <para>
        /// 本地创建目录时所用到的inode
        /// <para></para>
        /// 本地直接映射到/
        /// </summary>
        public string syncParentid { get; set; }

        /// <summary>
        /// 本地组装文件名
        /// </summary>
        public string syncFileName { get; set; }

        public string share_favorite_id { get; set; }

        public string share_id { get; set; }

        public string data_password { get; set; }

        public string data_expire_at { get; set; }

        public string data_link { get; set; }

        public string data_download_number { get; set; }

        public string data_max_download { get; set; }

        public string data_visit { get; set; }

        /// <summary>
        /// ChildCount is set separately from Childrens, so it need not equal Childrens.Count.
        /// </summary>
        public int ChildCount { get; set; }

        /// <summary>
        /// This has no initializer and stays null until assigned. Check it before adding items or
        /// iterating.
        /// </summary>
        public List<FileInformation> Childrens { get; set; }

        public string CloudUserName { get; set; }

        /// <summary>
        /// This is typed as object, so readers must cast it back to the type that was stored. A
        /// wrong cast throws InvalidCastException.
        /// </summary>
        public Object CloudEntity { get; set; }

        public string TargetFilePath { get; set; }

        #region googledrive
        public string ParentDriveId { get; set; }

        /// <summary>
        /// parentdocwsid
        /// </summary>
        public string parentdocwsid { get; set; }
        public string currentdriveid { get; set; }
        public string type { get; set; }
        /// <summary>
        /// This count is a string, like the paging fields, so parse it before comparing
        /// numerically.
        /// </summary>
        public string count { get; set; }

        public string cover_photo_id { get; set; }

        public string link { get; set; }

        public string thumbnailLinkSmall { get; set; }

        public string thumbnailLinklarge { get; set; }
        #endregion
    }

    /// <summary>
    /// 文件缩略图链接
    /// </summary>
    public class ThumbDataURL
    {
        /// <summary>
        /// Each thumbnail link has no default value and stays null until it is set.
        /// </summary>
        public string large { get; set; }

        public string middle { get; set; }

        public string small { get; set; }
    }
}
