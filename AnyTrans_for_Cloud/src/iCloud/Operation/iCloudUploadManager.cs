using AnyTrans_for_Cloud.iCloud.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using ToolHelper.FileNameTools;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.iCloud.Operation
{
    /// <summary>
    /// iCloud Drive 上传：准备(docws upload/web)、上传内容、更新文档(docws update/documents)
    /// </summary>
    public static class iCloudUploadManager
    {
        public delegate void ProgressTransferHadle(long totalByte, long transferedByte);
        /// <summary>
        /// This event is static, so every subscriber sees progress from every UploadFilesToDrive
        /// call. Callers subscribe only around their own upload.
        /// </summary>
        public static event ProgressTransferHadle ProgressTransferEvent;

        /// <summary>
        /// 申请上传：返回新文档 id 和上传地址
        /// </summary>
        public static DriveUploadPrepareModel UploadFilePrepare(string fileName, long fileSize, NetClient netClient, string docwsUrl, string clientId, string dsid)
        {
            DriveUploadPrepareModel model = null;
            try
            {
                // Only the host and scheme of docwsUrl are used; any path in it is ignored.
                Uri uri = new Uri(docwsUrl);
                // ClientBuild is inserted between '&' separators, so it must already be in
                // key=value form.
                string path = string.Format("/ws/com.apple.CloudDocs/upload/web?token=NONE&{0}&clientId={1}&dsid={2}", iCloudClient.ClientBuild, clientId, dsid);
                // content_type is derived from the extension. An unknown extension maps to
                // application/octet-stream.
                string content = SerializerHelper.SerializerObject(new
                {
                    filename = fileName,
                    type = "FILE",
                    content_type = MimeMapping.GetMimeMapping(fileName),
                    size = fileSize
                });
                string result = netClient.POST(content, uri.Authority, path, uri.Scheme == Uri.UriSchemeHttps, true);
                if (!string.IsNullOrEmpty(result))
                {
                    // The reply is a JSON array and only its first element is used. An empty array
                    // gives null.
                    List<DriveUploadPrepareModel> list = SerializerHelper.DeserializeObject<List<DriveUploadPrepareModel>>(result);
                    if (list != null && list.Count > 0)
                    {
                        model = list[0];
                    }
                }
            }
            catch (Exception exp)
            {
                LogMessager.WriteInfo("UploadFilePrepare exception:" + exp.Message);
            }
            return model;
        }

        /// <summary>
        /// 把文件内容以 multipart 上传到准备时拿到的地址
        /// </summary>
        public static DriveUploadCompleteModel UploadFilesToDrive(string url, string filePath, CookieContainer cookieContainer, string cookieStr, string fileName, Action<long, long> progress = null)
        {
            // Sends filePath as one multipart part named "files" to the url from the prepare step.
            // Returns the parsed reply, or null on any error, including a non-2xx status.
            DriveUploadCompleteModel model = null;
            try
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    // An empty fileName falls back to the file name of filePath.
                    fileName = FileNameTool.GetPathInFileName(filePath);
                }
                // The boundary is made unique with a GUID. The file bytes are not scanned for it.
                string boundary = "----WebKitFormBoundary" + Guid.NewGuid().ToString("N");
                byte[] head = Encoding.UTF8.GetBytes(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"files\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n",
                    boundary, fileName, MimeMapping.GetMimeMapping(fileName)));
                byte[] tail = Encoding.UTF8.GetBytes(string.Format("\r\n--{0}--\r\n", boundary));
                // FileShare.ReadWrite lets the upload read a file that another process still has
                // open for writing.
                using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    long total = file.Length;
                    HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                    request.Method = "POST";
                    request.Accept = "*/*";
                    request.ContentType = "multipart/form-data; boundary=" + boundary;
                    request.UserAgent = iCloudClient.UserAgent;
                    request.Headers.Add("Origin", "https://www.icloud.com");
                    if (cookieContainer == null)
                    {
                        request.Headers.Add("Cookie", cookieStr);
                    }
                    else
                    {
                        request.CookieContainer = cookieContainer;
                    }
                    // With buffering off, ContentLength must be exact before writing. The tail is
                    // 62 bytes (a 54-char boundary plus 8), so for example a 200-byte head, a
                    // 1,000,000-byte file and the tail give 1,000,262.
                    request.AllowWriteStreamBuffering = false;
                    request.ContentLength = head.Length + total + tail.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(head, 0, head.Length);
                        // The file is sent in 81,920-byte chunks. Progress fires once per chunk as
                        // (file length, file bytes sent); head and tail are not counted.
                        byte[] buffer = new byte[81920];
                        long sent = 0;
                        int read;
                        while ((read = file.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            stream.Write(buffer, 0, read);
                            sent += read;
                            ProgressTransferEvent?.Invoke(total, sent);
                            progress?.Invoke(total, sent);
                        }
                        stream.Write(tail, 0, tail.Length);
                    }
                    // The response is read only after the whole body is written. A 0-byte file
                    // still sends the head and tail.
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        model = SerializerHelper.DeserializeObject<DriveUploadCompleteModel>(reader.ReadToEnd());
                    }
                }
            }
            catch (Exception exp)
            {
                LogMessager.WriteInfo("UploadFilesToDrive exception:" + exp.Message);
            }
            return model;
        }

        /// <summary>
        /// 上传完成后在父文件夹(parentDocwsId)下加入文档
        /// </summary>
        public static DriveUploadFileResults UpdateUploadFileStatus(DriveUploadCompleteModel uploadComplete, string documentId, string parentDocwsId, string fileName, string timeZone, string docwsUrl, NetClient netClient)
        {
            // Adds the uploaded content as a new document named fileName under parentDocwsId.
            DriveUploadFileResults model = null;
            try
            {
                Uri uri = new Uri(docwsUrl);
                // A null timeZone becomes an empty usertz. The value is escaped because zone names
                // such as Europe/Paris contain '/'.
                string path = string.Format("/ws/com.apple.CloudDocs/update/documents?{0}&usertz={1}", iCloudClient.ClientBuild, Uri.EscapeDataString(timeZone ?? ""));
                // Milliseconds since the Unix epoch, used for both mtime and btime. For example, 2
                // s after the epoch gives 2000.
                long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                // uploadComplete must not be null. If singleFile is missing, null checksums and
                // size 0 are sent.
                DriveUploadSingleFile file = uploadComplete.singleFile;
                string content = SerializerHelper.SerializerObject(new
                {
                    data = new
                    {
                        signature = file?.fileChecksum,
                        wrapping_key = file?.wrappingKey,
                        reference_signature = file?.referenceChecksum,
                        receipt = file?.receipt,
                        size = file?.size ?? 0
                    },
                    command = "add_file",
                    create_short_guid = true,
                    document_id = documentId,
                    path = new { starting_document_id = parentDocwsId, path = fileName },
                    allow_conflict = true,
                    file_flags = new { is_writable = true, is_executable = false, is_hidden = false },
                    mtime = now,
                    btime = now
                });
                string result = netClient.POST(content, uri.Authority, path, uri.Scheme == Uri.UriSchemeHttps, true);
                if (!string.IsNullOrEmpty(result))
                {
                    model = SerializerHelper.DeserializeObject<DriveUploadFileResults>(result);
                    // A reply that parses but has no document counts as failure. A non-null result
                    // therefore always has ResultsInfo[0].document.
                    if (model?.ResultsInfo == null || model.ResultsInfo.Count == 0 || model.ResultsInfo[0].document == null)
                    {
                        model = null;
                    }
                }
            }
            catch (Exception exp)
            {
                LogMessager.WriteInfo("UpdateUploadFileStatus exception:" + exp.Message);
            }
            return model;
        }
    }
}
