/*
 * Uploads local files to a pCloud folder through UploadFileUtil as a form POST to
 * uploadfile?renameifexists=1, using a 5 MB chunk size and the caller's cancellation token.
 * Progress is forwarded through ProgressEvent. A callback parses the string it receives as
 * UploadRoot and writes the new file id back onto the source FileInformation. UpLoadFile handles
 * one file and raises FinishedEvent with it. UpLoadFilelists handles one entry of a folder batch,
 * adds it to the caller's list, and raises FinishedEvent with the list once the entry flagged
 * LastFile finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HttpLib;
using ToolHelper.Serializa;
using CloudObject;
using ToolHelper.SysLog;
using ToolHelper.NodeTypeTools;

namespace PClouddll.PCloudOperation
{
    /// <summary>
    /// FinishedEvent follows the download class's layout: task id, "Upload", a single file or null,
    /// and a list or null.
    /// </summary>
    public sealed class PCloudFileUpload
    {
        public event Action<double, long, double, string> ProgressEvent;
        public event Action<string, string, FileInformation, List<FileInformation>> FinishedEvent;
        /// <summary>
        /// 本地文件上传
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="taskId"></param>
        /// <param name="ct"></param>
        /// <returns></returns>
        public async Task<Boolean> UpLoadFile<T>(T t, FileInformation source, string target, string taskId, CancellationToken ct)
        {
            // For a non-string or empty token, the file is marked failed with code "token" before
            // any request is made.
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Pcloud upload file : token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                FinishedEvent.Invoke(taskId, "Upload", source, null);
                return false;
            }
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            string url = p.UploadUrl();
            // ChunkSize is 5 * 1024 * 1024 = 5,242,880 bytes; SourcePath and SourceName tell the
            // helper which local file to read.
            UploadEntity fileInfs = new UploadEntity()
            {
                FileSize = source.FileSize,
                SourcePath = source.FilePath,
                SourceName = source.FileName,
                Method = "POST",
                ChunkSize = Convert.ToInt32(5 * 1024 * 1024),
                TaskId = taskId,
                Url = url,
                CancelToken = ct,
            };
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // The destination folder goes to the helper in dic rather than in the URL; empty, "/"
            // and "root" become "0".
            if (string.IsNullOrEmpty(target) || target == "/"|| target=="root")
            {
                dic.Add("folderid", "0");
            }
            else
            {
                dic.Add("folderid", target);
            }
            
            UploadFileUtil ut = new UploadFileUtil();
            try
            {
                // The progress lambda passes all four values through unchanged and copes with
                // having no subscribers. The second lambda parses the string it receives as
                // UploadRoot.
                if (await ut.FormUploadAsync(token, dic, fileInfs, (progress, total, speed, id) => ProgressEvent?.Invoke(progress, total, speed, id), (str) =>
                   {
                       PCloudModel.UploadRoot upload = SerializerHelper.DeserializeObject<PCloudModel.UploadRoot>(str);
                       if (upload.metadata != null && upload.metadata.Count > 0)
                       {
                           // Overwrites id, name and size from the first metadata entry, so the
                           // name the server reports replaces the local name.
                           source.FileId = upload.metadata[0].fileid;
                           source.FileName = upload.metadata[0].name;
                           source.FileSize = upload.metadata[0].size;
                       }
                   }))
                {
                    source.LoadStatus = true;
                    // TargetAddr keeps the target exactly as passed in, before the root mapping,
                    // so it holds "root" rather than "0".
                    source.TargetAddr = target;
                    FinishedEvent?.Invoke(taskId, "Upload", source, null);
                    return true;
                }
                else
                {
                    source.LoadStatus = false;
                    // A false result carries no server detail here; only the fixed code "Unknow"
                    // and body "result is false" are stored.
                    source.ErrorCode = "Unknow";
                    source.ErrorBody = "result is false";
                    FinishedEvent?.Invoke(taskId, "Upload", source, null);
                }
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo("pcloud upfile exception : " + e.StackTrace);
                source.LoadStatus = false;
                source.ErrorCode = "exception";
                source.ErrorBody = e.Message;
                FinishedEvent.Invoke(taskId, "Upload", source, null);
            }
            return false;

        }

        #region  文件夹单文件上传
        /// <summary>
        /// 上传文件列表
        /// </summary>
        /// <param name="source">本地文件信息</param>
        /// <param name="uploadList">已上传文件列表</param>
        /// <param name="taskId">事件id</param>
        /// <param name="ct">异步上传取消指令</param>
        /// <returns></returns>
        public async Task<Boolean> UpLoadFilelists<T>(T t, FileInformation source, List<FileInformation> uploadList, long totalsize, long loadsize, string taskId, CancellationToken ct)
        {
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("DropBox UpLoad token is null");
                source.LoadStatus = false;
                source.ErrorCode = "token";
                source.ErrorBody = "IsNullOrEmpty";
                // Even on a token failure the entry is added to uploadList, so every file of the
                // batch appears in the final list.
                uploadList.Add(source);
                if (source.LastFile)
                {
                    FinishedEvent.Invoke(taskId, "Upload", null, uploadList);
                }
                return false;
            }
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            string url = p.UploadUrl();
            UploadEntity fileInfs = new UploadEntity()
            {
                FileSize = source.FileSize,
                SourcePath = source.FilePath,
                SourceName = source.FileName,
                Method = "POST",
                ChunkSize = Convert.ToInt32(5 * 1024 * 1024),
                TaskId = taskId,
                CancelToken = ct,
                Url = url,
                Totalsize = totalsize
            };
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // The destination comes from source.ParentId rather than from a parameter, so each
            // entry of a batch can target its own folder.
            if (string.IsNullOrEmpty(source.ParentId)|| source.ParentId == "/"|| source.ParentId=="root")
            {
                dic.Add("folderid", "0");
            }
            else
            {
                dic.Add("folderid", source.ParentId);
            }
            UploadFileUtil ut = new UploadFileUtil();
            try
            {
                // loadsize, the bytes finished before this file, goes to FormUploadAsynclist along
                // with Totalsize set above. Only fileid is copied back from the reply, so name and
                // size stay as they were.
                if (await ut.FormUploadAsynclist(token, dic, fileInfs, loadsize, (progress, total, speed, id) => ProgressEvent?.Invoke(progress, total, speed, id), (str) =>
                  {
                      PCloudModel.UploadRoot upload = SerializerHelper.DeserializeObject<PCloudModel.UploadRoot>(str);
                      if(upload.metadata!=null && upload.metadata.Count>0)
                      {
                          source.FileId = upload.metadata[0].fileid;
                      }
                  }))
                {
                    source.LoadStatus = true;
                    uploadList.Add(source);
                    // The list event fires once per batch, for the LastFile entry, and always
                    // after that entry has been added.
                    if (source.LastFile)
                    {
                        FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                    }
                    return true;
                }
                else
                {
                    source.LoadStatus = false;
                    source.ErrorCode = "upLoadresult";
                    source.ErrorBody = "false";
                    uploadList.Add(source);
                    if (source.LastFile)
                    {
                        FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                    }
                }
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo("pcloud upfile exception : " + e.StackTrace);
                source.LoadStatus = false;
                source.ErrorCode = "exception";
                source.ErrorBody = e.Message;
                uploadList.Add(source);
                if (source.LastFile)
                {
                    FinishedEvent?.Invoke(taskId, "Upload", null, uploadList);
                }
            }
            return false;
        }
        #endregion
    }
}
