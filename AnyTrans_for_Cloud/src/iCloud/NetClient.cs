using System;
using System.IO;
using System.Net;
using System.Text;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.iCloud
{
    /// <summary>
    /// 带 iCloud 网页登录 cookie 的 POST 请求
    /// </summary>
    public class NetClient
    {
        private string _cookie;
        private CookieContainer _cookieContainer;
        private string _origin;
        private string _referer;
        private string _accept;
        private string _contentType;
        private string _userAgent;

        /// <summary>
        /// This is the raw-cookie variant. It chains to the other constructor with a null
        /// container, so POST sends _cookie as a Cookie header.
        /// </summary>
        public NetClient(string cookie, string origin, string referer, string accept, string contentType, string userAgent)
            : this((CookieContainer)null, origin, referer, accept, contentType, userAgent)
        {
            _cookie = cookie;
        }

        /// <summary>
        /// When a container is given, it holds the cookies, and cookies set by replies are stored
        /// back into it. _cookie stays null.
        /// </summary>
        public NetClient(CookieContainer cookieContainer, string origin, string referer, string accept, string contentType, string userAgent)
        {
            _cookieContainer = cookieContainer;
            _origin = origin;
            _referer = referer;
            _accept = accept;
            _contentType = contentType;
            _userAgent = userAgent;
        }

        /// <summary>
        /// POST content 到 host + path，返回 200 的内容，否则返回 ""
        /// </summary>
        public string POST(string content, string host, string path, bool https, bool keepAlive)
        {
            string result = "";
            // host must have no scheme. path must start with "/" and already include its query
            // string, because the parts are simply concatenated.
            HttpWebRequest request = WebRequest.Create((https ? "https://" : "http://") + host + path) as HttpWebRequest;
            request.Method = "POST";
            request.Accept = _accept;
            request.ContentType = _contentType;
            request.UserAgent = _userAgent;
            request.Referer = _referer;
            request.KeepAlive = keepAlive;
            // Origin can go through Headers. Accept, UserAgent and Referer are restricted headers
            // in HttpWebRequest, so they must be set through their properties.
            request.Headers.Add("Origin", _origin);
            if (_cookieContainer == null)
            {
                request.Headers.Add("Cookie", _cookie);
            }
            else
            {
                request.CookieContainer = _cookieContainer;
            }
            // A null content is sent as an empty body with Content-Length 0.
            byte[] data = Encoding.UTF8.GetBytes(content ?? "");
            request.ContentLength = data.Length;
            // Writing the body is outside the try. Errors while connecting or writing reach the
            // caller as exceptions instead of "".
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch (WebException exp)
            {
                // A non-2xx status throws WebException. It is logged with the status code and ""
                // is returned, which callers treat as failure.
                HttpWebResponse response = exp.Response as HttpWebResponse;
                LogMessager.WriteInfo(string.Format("NetClient POST {0} failed:{1}", path, response != null ? response.StatusCode.ToString() : exp.Message));
            }
            return result;
        }
    }
}
