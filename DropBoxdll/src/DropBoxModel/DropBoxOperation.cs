/*
 * Data contracts for the JSON that the Dropbox HTTP API sends and receives. They cover request
 * bodies for listing, continuing, text search, create or upload paths and deletes, and reply
 * shapes for listings, metadata, folder creation and batch deletion. Each DataMember name is the
 * key on the wire, so a lowercase property can be renamed only if that name stays. The JSON key
 * ".tag" is not a valid C# identifier, so it is mapped onto properties named tag. The upload code
 * deserializes EntriesItem from upload replies and compares its tag with "folder" and "file".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ToolHelper.Serializa;

namespace DropBoxdll.DropBoxModel
{
    /// <summary>
    /// search file lists  再去搜索文件列表文件
    /// </summary>
    [DataContract]
    public class DropboxSearchParm
    {
        /// <summary>
        /// 路径  为空时為根目录
        /// </summary>
        [DataMember(Name = "path")]
        public string path { get; set; }

        /// <summary>
        /// 搜索範圍  默認false
        /// </summary>
        [DataMember(Name = "recursive")]
        public bool recursive { get; set; }

        /// <summary>
        /// media文件文件類型  默認false
        /// </summary>
        [DataMember(Name = "include_media_info")]
        public bool include_media_info { get; set; }

        /// <summary>
        /// 刪除文件  默認false
        /// </summary>
        [DataMember(Name = "include_deleted")]
        public bool include_deleted { get; set; }

        /// <summary>
        /// 包含分享 默認false
        /// </summary>
        [DataMember(Name = "include_has_explicit_shared_members")]
        public bool include_has_explicit_shared_members { get; set; }

        /// <summary>
        /// 默認false
        /// </summary>
        [DataMember(Name = "include_mounted_folders")]
        public bool include_mounted_folders { get; set; }

        /// <summary>
        /// limit is an int with no default set here, so an unset value is 0.
        /// </summary>
        [DataMember(Name = "limit")]
        public int limit { get; set; }
    }

    /// <summary>
    /// Same options as DropboxSearchParm but without limit, for requests that send no page size.
    /// </summary>
    [DataContract]
    public class DropboxSearchTraverse
    {
        /// <summary>
        /// 路径  为空时為根目录
        /// </summary>
        [DataMember(Name = "path")]
        public string path { get; set; }

        /// <summary>
        /// 搜索範圍
        /// </summary>
        [DataMember(Name = "recursive")]
        public bool recursive { get; set; }

        /// <summary>
        /// media文件文件類型  默認false
        /// </summary>
        [DataMember(Name = "include_media_info")]
        public bool include_media_info { get; set; }

        /// <summary>
        /// 刪除文件  默認false
        /// </summary>
        [DataMember(Name = "include_deleted")]
        public bool include_deleted { get; set; }

        /// <summary>
        /// 包含分享 默認false
        /// </summary>
        [DataMember(Name = "include_has_explicit_shared_members")]
        public bool include_has_explicit_shared_members { get; set; }

        /// <summary>
        /// 默認false
        /// </summary>
        [DataMember(Name = "include_mounted_folders")]
        public bool include_mounted_folders { get; set; }
    }

    /// <summary>
    /// Carries only a cursor, such as the one kept in EntriesRoot.cursor, to resume a listing from
    /// where the previous reply stopped.
    /// </summary>
    [DataContract]
    public class DropboxSearchParmContinue
    {
        /// <summary>
        /// 搜索光标
        /// </summary>
        [DataMember(Name = "cursor")]
        public string cursor { get; set; }
    }

    /// <summary>
    /// Holds a text query with paging by a start offset and a max_results cap, not a cursor; both
    /// counts are 64-bit.
    /// </summary>
    [DataContract]
    public class DropboxSearchTextParmContinue
    {
        /// <summary>
        /// 文件路径
        /// </summary>
        [DataMember(Name = "path")]
        public string path { get; set; }

        /// <summary>
        /// 查询字符
        /// </summary>
        [DataMember(Name = "query")]
        public string query { get; set; }

        /// <summary>
        /// 开始位置
        /// </summary>
        [DataMember(Name = "start")]
        public long start { get; set; }

        /// <summary>
        /// 最大搜索结果
        /// </summary>
        [DataMember(Name = "max_results")]
        public long max_results { get; set; }
    }


    /// <summary>
    /// 文件夹列表
    /// </summary>
    [DataContract]
    public class EntriesRoot
    {
        /// <summary>
        /// One page of listing results; cursor is kept so the next page can be requested through
        /// DropboxSearchParmContinue.
        /// </summary>
        [DataMember(Name = "entries")]
        public List<EntriesItem> entries { get; set; }

        [DataMember(Name = "cursor")]
        public string cursor { get; set; }

        /// <summary>
        /// has_more is typed as string, so callers compare its text rather than test a bool.
        /// </summary>
        [DataMember(Name = "has_more")]
        public string has_more { get; set; }
    }

    [DataContract]
    public class EntriesItem
    {
        /// <summary>
        /// ".tag" names the entry kind; the upload code sets IsFolder from it by checking for
        /// "folder" and "file".
        /// </summary>
        [DataMember(Name = ".tag")]
        public string tag { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }

        [DataMember(Name = "path_lower")]
        public string path_lower { get; set; }

        [DataMember(Name = "path_display")]
        public string path_display { get; set; }

        [DataMember(Name = "id")]
        public string id { get; set; }

        [DataMember(Name = "client_modified")]
        public string client_modified { get; set; }

        /// <summary>
        /// server_modified is kept as raw text, and the upload code copies it unparsed into
        /// FileInformation.LastModifiedDateTime.
        /// </summary>
        [DataMember(Name = "server_modified")]
        public string server_modified { get; set; }

        [DataMember(Name = "rev")]
        public string rev { get; set; }

        /// <summary>
        /// size is a 64-bit byte count and becomes FileSize on the record built after an upload.
        /// </summary>
        [DataMember(Name = "size")]
        public long size { get; set; }

        [DataMember(Name = "content_hash")]
        public string content_hash { get; set; }
    }

    /// <summary>
    /// MatchRoot, MatchesItem and Match_type declare no DataContract or DataMember attributes, so
    /// unlike the types around them they give no explicit key names.
    /// </summary>
    public class MatchRoot
    {
        public List<MatchesItem> matches { get; set; }
        public string more { get; set; }
        public int start { get; set; }
    }

    public class MatchesItem
    {
        public Match_type match_type { get; set; }
        public Metadata metadata { get; set; }
    }

    public class Match_type
    {
        /// <summary>
        /// This tag has no mapping to the ".tag" key, unlike EntriesItem.tag and Metadata.tag.
        /// </summary>
        public string tag { get; set; }

    }

    /// <summary>
    /// create folder and upload file path
    /// </summary>
    [DataContract]
    public class DropBoxPath
    {
        [DataMember(Name = "path")]
        public string path { get; set; }

        [DataMember(Name = "autorename")]
        public bool autorename { get; set; }
    }


    /// <summary>
    /// 元数据
    /// </summary>
    [DataContract]
    public class Metadata
    {
        [DataMember(Name = "name")]
        public string name { get; set; }

        [DataMember(Name = "path_lower")]
        public string path_lower { get; set; }

        [DataMember(Name = "path_display")]
        public string path_display { get; set; }

        [DataMember(Name = "id")]
        public string id { get; set; }

        [DataMember(Name = ".tag")]
        public string tag { get; set; }

        [DataMember(Name = "size")]
        public long size { get; set; }

        [DataMember(Name = "server_modified")]
        public string server_modified { get; set; }
    }

    //创建文件夹返回
    [DataContract]
    public class CreateModel
    {
        /// <summary>
        /// Wraps a single Metadata object under the "metadata" key.
        /// </summary>
        [DataMember(Name = "metadata")]
        public Metadata metadata { get; set; }
    }


    /// <summary>
    /// delete file path
    /// </summary>
    [DataContract]
    public class DropBoxDeletepath
    {
        [DataMember(Name = "path")]
        public string path { get; set; }
    }


    #region 批量删除文件JsonModel
    /// <summary>
    /// Batch-delete request: each DeleteItems holds one path inside Deletelist.entries; neither
    /// type carries DataContract attributes.
    /// </summary>
    public class DeleteItems
    {
        public string path { get; set; }
    }
    public class Deletelist
    {
        public List<DeleteItems> entries { get; set; }
    }
    
    [DataContract]
    public class DeletelistResponse
    {
        [DataMember(Name = ".tag")]
        public string tag { get; set; }
        /// <summary>
        /// async_job_id is read from the batch-delete reply alongside its .tag.
        /// </summary>
        [DataMember(Name = "async_job_id")]
        public string async_job_id { get; set; }

    }
    #endregion
}
