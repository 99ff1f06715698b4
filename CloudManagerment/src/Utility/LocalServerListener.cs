using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using ToolHelper.SysLog;

namespace CloudManagerment.Utility
{
    /// <summary>
    /// 监听浏览器授权后回传到本机的消息
    /// </summary>
    public sealed class LocalServerListener
    {
        /// <summary>
        /// Fixed loopback port the browser posts back to; HttpListener requires the prefix to end
        /// with a slash.
        /// </summary>
        public const string ListenUrl = "http://127.0.0.1:58335/";

        private static LocalServerListener _instence;

        private HttpListener _listener;

        /// <summary>
        /// 收到回传的内容（失败时为空）
        /// </summary>
        public event Action<string> callBackTaskEvent;

        public static LocalServerListener Instence()
        {
            if (_instence == null)
            {
                _instence = new LocalServerListener();
            }
            return _instence;
        }

        /// <summary>
        /// 开始监听，等待授权页面 url 的回传
        /// </summary>
        public void StartMonitorMsg(string url)
        {
            LogMessager.WriteInfo("Wait for the authorization of " + url);
            // One listener at a time: closing the old one makes its blocked GetContext throw,
            // which ends its thread through the catch.
            if (_listener != null)
            {
                _listener.Close();
            }
            HttpListener listener = new HttpListener();
            _listener = listener;
            listener.Prefixes.Add(ListenUrl);
            listener.Start();
            new Thread(() => MonitorMsg(listener)) { Name = "LocalServerListener", IsBackground = true }.Start();
        }

        private void MonitorMsg(HttpListener listener)
        {
            string message = "";
            try
            {
                bool posted = false;
                while (!posted)
                {
                    // Requests other than POST are answered OK, and the loop keeps waiting for the
                    // POST.
                    HttpListenerContext context = listener.GetContext();
                    posted = context.Request.HttpMethod == "POST";
                    if (posted)
                    {
                        using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        {
                            message = reader.ReadToEnd();
                        }
                    }
                    byte[] answer = Encoding.UTF8.GetBytes("OK");
                    context.Response.StatusCode = 200;
                    context.Response.ContentLength64 = answer.Length;
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Local server listener exception:" + ex.Message);
            }
            finally
            {
                // The listener closes after the first POST or any error, so each StartMonitorMsg
                // serves one callback.
                listener.Close();
            }
            // Only the listener still current raises the event, with an empty message if an
            // exception ended the wait.
            if (listener == _listener)
            {
                callBackTaskEvent?.Invoke(message);
            }
        }
    }
}
