using System;
using System.IO;
using System.Net;
using ToolHelper.SysLog;

namespace ToolHelper.Download
{
    /// <summary>
    /// 单个文件的 HTTP(S) 下载
    /// </summary>
    public class DownloadFile
    {
        /// <summary>
        /// 请求服务器上的文件大小，失败返回 -1
        /// </summary>
        public long RequestHttpsFileSize(string url)
        {
            // Any failure, such as a malformed URL, a network error or an HTTP error status, is
            // logged and returned as -1.
            try
            {
                WebRequest request = WebRequest.Create(url);
                // HEAD asks only for headers, so the body is not transferred just to read its
                // length.
                request.Method = "HEAD";
                using (WebResponse response = request.GetResponse())
                {
                    // ContentLength is -1 when the server sends no length, the same value callers
                    // get on failure.
                    return response.ContentLength;
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("RequestHttpsFileSize exception:" + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// 下载文件到本地路径
        /// </summary>
        public bool DownlodToPC(string savePath, string url)
        {
            try
            {
                WebRequest request = WebRequest.Create(url);
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (FileStream file = new FileStream(savePath, FileMode.Create))
                {
                    // FileMode.Create truncates an existing file at savePath, so the content is
                    // replaced, not appended.
                    stream.CopyTo(file);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("DownlodToPC exception:" + ex.Message);
                return false;
            }
        }
    }
}
