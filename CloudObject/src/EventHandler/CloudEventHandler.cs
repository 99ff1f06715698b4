using System;
using System.Collections.Generic;

namespace CloudObject.EventHandler
{
    /// <summary>
    /// 云盘删除
    /// </summary>
    public sealed class CloudLostEventHandler
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="couldId"></param>
        public CloudLostEventHandler(string couldId)
        {
            CouldId = couldId;
        }

        /// <summary>
        /// 云盘Id
        /// </summary>
        public string CouldId { get; set; }
    }

    /// <summary>
    /// 共通异常代理
    /// </summary>
    public sealed class CommonExceptionEventHandler
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="innerMsg">返回内容</param>
        /// <param name="innerId">返回code</param>   
        public CommonExceptionEventHandler(string innerMsg, string innerId)
        {
            // Both values are stored as given, including null; InnerId holds the server's code as
            // text.
            InnerMsg = innerMsg;
            InnerId = innerId;
        }

        /// <summary>
        /// 返回的错误内容
        /// </summary>
        public string InnerMsg { get; set; }

        /// <summary>
        /// 返回的错误码
        /// </summary>
        public string InnerId { get; set; }
    }


    /// <summary>
    /// 传输任务异常
    /// </summary>
    public sealed class ExceptionEventHandler
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="cloudId">云盘Id</param>
        /// <param name="taskId">任务Id</param>
        /// <param name="responseCode">返回code</param>
        /// <param name="responseBody">返回内容</param>
        public ExceptionEventHandler(string cloudId, string taskId, string responseCode, string responseBody)
        {
            // ResponseCode stays a string, so codes that are not numbers pass through unchanged;
            // ResponseBody is the raw reply.
            CloudId = cloudId;
            TaskId = taskId;
            ResponseCode = responseCode;
            ResponseBody = responseBody;
        }

        /// <summary>
        /// 云盘Id
        /// </summary>
        public string CloudId { get; set; }

        /// <summary>
        /// 任务Id
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 返回的错误码
        /// </summary>
        public string ResponseCode { get; set; }

        /// <summary>
        /// 返回的错误内容
        /// </summary>
        public string ResponseBody { get; set; }
    }

    /// <summary>
    /// 传输任务完成
    /// </summary>
    public sealed class FinishEventhandler
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="cloudId">云盘Id</param>
        /// <param name="taskId">任务Id</param>
        /// <param name="fileItem">当前进度文件</param>
        /// <param name="fileItemlist">当前进度文件集合</param>
        /// <param name="folderempty">是否文件夹</param>
        public FinishEventhandler(string cloudId, string taskId, FileInformation fileItem = null, List<FileInformation> fileItemlist = null, bool folderempty = false)
        {
            // The optional arguments default to null and false, so a finish raised with only the
            // two ids carries no file data; handlers must check FileItem and FileItemlist for
            // null.
            CloudId = cloudId;
            TaskId = taskId;
            FileItem = fileItem;
            FileItemlist = fileItemlist;
            Folderempty = folderempty;
        }

        /// <summary>
        /// 云盘Id
        /// </summary>
        public string CloudId { get; set; }

        /// <summary>
        /// 任务Id
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 当前进度文件
        /// </summary>
        public FileInformation FileItem { get; set; }

        /// <summary>
        /// 当前进度文件集合
        /// </summary>
        public List<FileInformation> FileItemlist { get; set; }

        /// <summary>
        /// 是否文件夹
        /// </summary>
        public bool Folderempty { get; set; }
    }

    /// <summary>
    /// 传输当前进度
    /// </summary>
    public sealed class ProgressEventhandler
    {
        /// <summary>
        ///  初始化
        /// </summary>
        /// <param name="couldId">云盘Id</param>
        /// <param name="taskId">任务Id</param>
        /// <param name="progress">完成进度</param>
        /// <param name="totalSize">总文件大小（Bytes）</param>
        /// <param name="speed">传输速度（KB/s）</param>
        public ProgressEventhandler(string couldId, string taskId, double progress, long totalSize, double speed)
        {
            // Units differ: TotalSize is in bytes and Speed in KB/s. For example, a Speed of 512
            // means 524288 bytes per second, so convert before combining them.
            CouldId = couldId;
            TaskId = taskId;
            Progress = progress;
            TotalSize = totalSize;
            Speed = speed;
        }

        /// <summary>
        /// 云盘Id
        /// </summary>
        public string CouldId { get; set; }

        /// <summary>
        /// 任务Id
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 完成进度
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// 总文件大小（Bytes）
        /// </summary>
        public long TotalSize { get; set; }

        /// <summary>
        /// 传输速度（KB/s）
        /// </summary>
        public double Speed { get; set; }
    }

    /// <summary>
    /// 搜索时
    /// </summary>
    public sealed class SearchEventHandler
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="isNextPage">是否存在下一页</param>
        /// <param name="filelist">文件列表</param>
        /// <param name="searchFolder">指定文件夹搜索</param>
        public SearchEventHandler(bool isNextPage, List<FileInformation> filelist, object searchFolder, bool fromSearchText = false)
        {
            // This overload leaves CouldId null; handlers that route results by drive need the
            // overload that takes the id.
            FileList = filelist;
            IsNextPage = isNextPage;
            // SearchFolder is typed as object; receivers cast it back to whatever the sender
            // passed, and it may be null.
            SearchFolder = searchFolder;
            FromSearchText = fromSearchText;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="couldId">云盘Id</param>
        /// <param name="isNextPage">是否存在下一页</param>
        /// <param name="filelist">文件列表</param>
        /// <param name="searchFolder">指定文件夹搜索</param>
        public SearchEventHandler(string couldId, bool isNextPage, List<FileInformation> filelist, object searchFolder, bool fromSearchText = false)
        {
            CouldId = couldId;
            FileList = filelist;
            IsNextPage = isNextPage;
            SearchFolder = searchFolder;
            // Neither constructor sets IsError; it starts false, and an error result must set it
            // after construction.
            FromSearchText = fromSearchText;
        }

        /// <summary>
        /// 云盘Id
        /// </summary>
        public string CouldId { get; set; }

        /// <summary>
        /// 是否存在后续页
        /// </summary>
        public bool IsNextPage { get; set; }

        /// <summary>
        /// 文件对象集合
        /// </summary>
        public List<FileInformation> FileList { get; set; }

        /// <summary>
        /// 父文件夹
        /// </summary>
        public Object SearchFolder { get; set; }

        /// <summary>
        /// 如果是FromSearchText传true
        /// </summary>
        public bool FromSearchText { get; set; }

        /// <summary>
        /// 是否异常处理
        /// </summary>
        public bool IsError { get; set; }
    }
}
