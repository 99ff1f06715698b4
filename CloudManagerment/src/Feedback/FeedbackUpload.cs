using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CloudManagerment.Connec2Server;
using CloudManagerment.Model;
using ToolHelper.SysLog;

namespace CloudManagerment.Feedback
{
    public class FeedbackUpload
    {
        private HttpWebRequest request;

        public async Task<bool> UpLoadFile(string token, FBUploadModel fbfile,string taskid,  Action<double, long, string> ProgressEvent, Action<string> response = null )
        {
            bool success = false;
            int chunkSize = 1024 * 512;
            request = (HttpWebRequest)WebRequest.Create(Utility.URLManager.URL_Feedbackupload);
            try
            {

                #region 组包
                FileInfo fileInfo = new FileInfo(fbfile.FilePath);
                string boundary = Guid.NewGuid().ToString();
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("--{0}\r\n", boundary));
                sb.Append("Content-Disposition: form-data; name=\"type\"\r\n\r\n");
                sb.Append("feedback\r\n");

                sb.Append(string.Format("--{0}\r\n", boundary));
                sb.Append("Content-Disposition: form-data; name=\"file\"; filename=\"" + fileInfo.Name + "\"\r\n");
                sb.Append("Content-Type: text/plain\r\n\r\n");

                string startTemplate = sb.ToString();
                byte[] startBytes = Encoding.UTF8.GetBytes(startTemplate);

                string endTemplate =string.Format("\r\n--{0}--\r\n", boundary);
                byte[] endBytes = Encoding.UTF8.GetBytes(endTemplate);
                double pageCount = Math.Ceiling(1.0 * fileInfo.Length / chunkSize);
                long offset = 0;//记录上次断点续传的位置
                long contentLength = startBytes.Length + fileInfo.Length + endBytes.Length;
                #endregion
                using (FileStream fs = new FileStream(fbfile.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using(Stream sendStream = await TryConnect(boundary, contentLength, "POST", token))
                {
                   // 先把开始分隔串
                    await sendStream.WriteAsync(startBytes, 0, startBytes.Length);
                    byte[] bytes = new byte[chunkSize];
                    int size = 0;
                    while ((size = fs.Read(bytes, 0, chunkSize)) > 0)
                    {
                        success = true;

                        if (fbfile.CancelToken.IsCancellationRequested)
                        {
                            break;
                        }

                        byte[] sendBytes;
                        if (size != chunkSize)
                        {
                            sendBytes = new byte[size];
                            Array.Copy(bytes, sendBytes, size);
                        }
                        else
                        {
                            sendBytes = bytes;
                        }

                        System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                        watch.Start();
                        await sendStream.WriteAsync(sendBytes, 0, sendBytes.Length);
                        watch.Stop();

                        offset += (long)(sendBytes.Length);
                        long elapsedSeconds = watch.ElapsedMilliseconds / 1000;
                        double progress = (Convert.ToDouble(offset) / fileInfo.Length) * 100;
                        int speed = 0;
                        if (elapsedSeconds > 0)
                        {
                            speed = size / 1024 / (int)elapsedSeconds;
                        }
                        if (ProgressEvent != null)
                        {
                            ProgressEvent(progress, fileInfo.Length, taskid);
                        }
                    }
                    await sendStream.WriteAsync(endBytes, 0, endBytes.Length);
                }
            }
            catch (Exception ex)
            { 
                success = false;
                LogMessager.WriteInfo("form upload exception : " + ex.StackTrace);
            }
            bool re = await Task.FromResult(success);
            if (re && request != null)
            {
                try
                {
                    var result = await request.GetResponseAsync();
                    using (Stream reader = result.GetResponseStream())
                    {

                        byte[] bytes = new byte[1024 * 1024 * 16];
                        int read = await reader.ReadAsync(bytes, 0, bytes.Length);
                        string rs = Encoding.Default.GetString(bytes, 0, read);
                        if (response != null)
                        {
                            response(rs);
                        }
                    }
                }
                catch (Exception ex)
                {
                    re = false;
                    LogMessager.WriteInfo("form upload response exception : " + ex.StackTrace);
                }
            }
            return re;
        }
        
        
        private async Task<Stream> TryConnect(string boundary, long contentLength, string method, string accessToken)
        {
            Stream sendStream = null;
            var tryCount = 3;
            for (int i = 0; i < tryCount; i++)//多试几次
            {
                try
                {
                    sendStream = await ReallyConnect(boundary, contentLength, method, request, accessToken);
                    if (sendStream != null)
                    {
                        return sendStream;
                    }
                }
                catch (WebException)//如果是网络还原引起的请求失败会接收到WebException异常
                {
                    if (sendStream != null)
                    {
                        sendStream.Dispose();
                        sendStream = null;
                    }
                    request = (HttpWebRequest)WebRequest.Create(Utility.URLManager.URL_Feedbackupload);//失败的请求不能再用
                    Thread.Sleep(1000 * tryCount);
                }
                catch (Exception ex)
                {
                    if (sendStream != null)
                    {
                        sendStream.Dispose();
                        sendStream = null;
                    }
                    LogMessager.WriteInfo("upload TryConnect exception : " + ex.StackTrace);
                    request = (HttpWebRequest)WebRequest.Create(Utility.URLManager.URL_Feedbackupload);//失败的请求不能再用
                    Thread.Sleep(1000 * tryCount);
                }
            }
            if (sendStream == null)
            {
                sendStream = await ReallyConnect(boundary, contentLength, method, request, accessToken);//如果三次都失败那么就真实抛一次异常出来
            }
            return sendStream;
        }

        private async Task<Stream> ReallyConnect(string boundary, long contentLength, string method, HttpWebRequest request,string accessToken)
        {
            request.Method = method;
            request.ContentLength = contentLength;

            request.Headers.Add("Authorization", string.Format("Bearer {0}", accessToken));
            request.Accept = "application/json, text/plain, */*";
            request.Headers.Add("Accept-Encoding", "gzip, deflate, br");
            request.Headers.Add("Client", Utility.URLManager.ServiceClient);
            request.Headers.Add("Accept-Language", Connec2Server.ConnectServer.Instence().Language);
            request.ContentType = string.Format("multipart/form-data; boundary=\"{0}\"", boundary);
            return await (request.GetRequestStreamAsync());
        }
    }

}
