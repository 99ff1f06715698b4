using System;
using System.IO;
using System.Net;
using System.Text;
using ToolHelper.SysLog;

namespace HttpLib
{
    /// <summary>
    /// One HTTP request over HttpWebRequest
    /// </summary>
    public class HttpReqNetClient
    {
        private readonly HttpWebRequest request;

        /// <summary>
        /// The method is upper-cased because Send compares it with "GET" and "HEAD".
        /// </summary>
        public HttpReqNetClient(string url, string method = "GET")
        {
            request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method.ToUpperInvariant();
        }

        /// <summary>
        /// Set a header; restricted headers go to their properties
        /// </summary>
        public void AddHead(string name, string value)
        {
            // These headers make the Headers collection throw ArgumentException, so they are set
            // through properties. Names are matched case-insensitively.
            switch (name.ToLowerInvariant())
            {
                case "accept": request.Accept = value; break;
                case "content-type": request.ContentType = value; break;
                case "content-length": request.ContentLength = long.Parse(value); break;
                case "user-agent": request.UserAgent = value; break;
                case "referer": request.Referer = value; break;
                case "host": request.Host = value; break;
                default: request.Headers[name] = value; break;
            }
        }

        /// <summary>
        /// Timeout in milliseconds
        /// </summary>
        public void TimeOutSet(int timeout)
        {
            request.Timeout = timeout;
        }

        public void ContentType(string contentType)
        {
            request.ContentType = contentType;
        }

        public void ContentLength(long length)
        {
            request.ContentLength = length;
        }

        public void UserAgentSet(string userAgent)
        {
            request.UserAgent = userAgent;
        }

        public void AcceptSet(string accept)
        {
            request.Accept = accept;
        }

        /// <summary>
        /// Send the text body (UTF-8), read the body as text
        /// </summary>
        public HttpResponse GetHttpResponse(string data)
        {
            return GetHttpResponse(Encoding.UTF8.GetBytes(data ?? ""));
        }

        /// <summary>
        /// Send the bytes, read the body as text
        /// </summary>
        public HttpResponse GetHttpResponse(byte[] data)
        {
            return Send(data, false, null);
        }

        /// <summary>
        /// Send the text body, read the body as bytes (ResponseByte)
        /// </summary>
        public HttpResponse GetThumbnailResponse(string data)
        {
            return Send(Encoding.UTF8.GetBytes(data ?? ""), true, null);
        }

        /// <summary>
        /// Send the text body; on success ResponseBody is the value of the response header headName
        /// </summary>
        public HttpResponse GetHttpResponseHead(string headName, string data)
        {
            return Send(Encoding.UTF8.GetBytes(data ?? ""), false, headName);
        }

        internal void Range(long from, long to)
        {
            // Both ends are inclusive, so to is the index of the last wanted byte.
            request.AddRange(from, to);
        }

        internal void NoRedirect()
        {
            request.AllowAutoRedirect = false;
        }

        internal void Abort()
        {
            request.Abort();
        }

        private HttpResponse Send(byte[] data, bool binary, string headName)
        {
            Action<Stream> write = null;
            // An empty body has no writer, so no request stream is opened.
            if (data.Length > 0)
            {
                write = stream => stream.Write(data, 0, data.Length);
            }
            return Send(data.Length, write, binary, headName);
        }

        /// <summary>
        /// Send a body of the given length written by write (none when null) and read the response
        /// </summary>
        internal HttpResponse Send(long length, Action<Stream> write, bool binary = false, string headName = null)
        {
            var result = new HttpResponse();
            try
            {
                // Any method other than GET or HEAD gets ContentLength even without a body. An
                // empty POST sends Content-Length: 0.
                if (write != null || (request.Method != "GET" && request.Method != "HEAD"))
                {
                    request.ContentLength = length;
                }
                if (write != null)
                {
                    // The request stream is closed before GetResponse is called.
                    using (var stream = request.GetRequestStream())
                    {
                        write(stream);
                    }
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Read(result, response, binary, headName);
                }
            }
            catch (WebException ex)
            {
                // An error status arrives as a WebException that carries a Response. It is read
                // like a success, but always as text and without the header lookup.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    using (response)
                    {
                        Read(result, response, false, null);
                    }
                }
                else
                {
                    // No HTTP response was received. ResponseCode holds the WebExceptionStatus
                    // name, such as "Timeout", and ResponseBody holds the message.
                    LogMessager.WriteInfo("HttpLib request got no response : " + ex.Status + " " + request.RequestUri);
                    result.ResponseCode = ex.Status.ToString();
                    result.ResponseBody = ex.Message;
                }
            }
            return result;
        }

        private static void Read(HttpResponse result, HttpWebResponse response, bool binary, string headName)
        {
            result.ResponseCode = StatusName((int)response.StatusCode);
            result.ResponseDateTime = response.Headers["Date"];
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                // The whole body is buffered in memory, so one response is limited by available
                // memory.
                stream.CopyTo(memory);
                result.ResponseByte = memory.ToArray();
            }
            if (headName != null)
            {
                // The body is still read into ResponseByte. ResponseBody gets only the header
                // value, or null when the header is absent.
                result.ResponseBody = response.Headers[headName];
            }
            else if (!binary)
            {
                result.ResponseBody = Encoding.UTF8.GetString(result.ResponseByte);
            }
        }

        /// <summary>
        /// The status name as .NET Framework prints it; digits for codes it has no name for (Mono names more, e.g. 308, 422)
        /// </summary>
        private static string StatusName(int code)
        {
            // Callers compare against names such as "OK" and "PartialContent". For example, 206
            // gives "PartialContent" and 308 gives "308" on every runtime.
            bool named = code == 100 || code == 101 || (code >= 200 && code <= 206) || (code >= 300 && code <= 307)
                || (code >= 400 && code <= 417) || code == 426 || (code >= 500 && code <= 505);
            return named ? ((HttpStatusCode)code).ToString() : code.ToString();
        }
    }
}
