// Base of the stand-ins for the servers the program talks to (README, "Stand-ins"): an
// HttpListener on 127.0.0.1 at a free port, started and stopped by the caller, that records every request and answers
// it from the stand-in's in-memory state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace StandIns
{
    /// <summary>
    /// A request a stand-in got, with the status, Date and body it answered
    /// </summary>
    public sealed class StandInRequest
    {
        public string Method { get; internal set; }
        public string Path { get; internal set; }
        public NameValueCollection Query { get; internal set; }
        public NameValueCollection Headers { get; internal set; }
        public byte[] Body { get; internal set; }
        public string Text => Encoding.UTF8.GetString(Body);
        public int Status { get; internal set; }
        public DateTime Date { get; internal set; }
        public string Answer { get; internal set; }

        /// <summary>
        /// Headers the stand-in adds to its answer (Location, Range...)
        /// </summary>
        public NameValueCollection AnswerHeaders { get; } = new NameValueCollection();
    }

    public abstract class StandInServer : IDisposable
    {
        protected static readonly JavaScriptSerializer Serializer = new JavaScriptSerializer();
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        /// <summary>
        /// Held while a request is answered, and while the caller changes the state
        /// </summary>
        protected readonly object Gate = new object();
        private readonly HttpListener listener = new HttpListener();
        private readonly List<StandInRequest> requests = new List<StandInRequest>();

        /// <summary>
        /// Base address, "http://127.0.0.1:port/"
        /// </summary>
        public string Url { get; private set; }

        public List<StandInRequest> Requests
        {
            get { lock (Gate) return requests.ToList(); }
        }

        /// <summary>
        /// A loopback port no one listens on
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public virtual void Start()
        {
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Prefix);
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = GetType().Name }.Start();
        }

        /// <summary>
        /// The listener's prefix; a stand-in reached through a proxy that keeps the hosts' names listens for any host
        /// </summary>
        protected virtual string Prefix => Url;

        public virtual void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// The status and the body (sent as JSON, or as is when it is a byte[]) of the answer
        /// </summary>
        protected abstract (int status, object body) Answer(StandInRequest request, Dictionary<string, object> json);

        protected internal static Dictionary<string, object> Obj(params object[] pairs)
        {
            var result = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                result[(string)pairs[i]] = pairs[i + 1];
            }
            return result;
        }

        /// <summary>
        /// A file's bytes (200), or the range its Range header asks for (206, with Content-Range); unsatisfiable is the
        /// answer to a range that starts past the end
        /// </summary>
        protected static (int, object) Ranged(StandInRequest r, byte[] bytes, (int, object) unsatisfiable)
        {
            Match range = Regex.Match(r.Headers["Range"] ?? "", @"^bytes=(\d+)-(\d*)$");
            if (!range.Success)
            {
                return (200, bytes);
            }
            long from = long.Parse(range.Groups[1].Value), to = Math.Min(range.Groups[2].Value == "" ? long.MaxValue : long.Parse(range.Groups[2].Value), bytes.LongLength - 1);
            if (from > to)
            {
                return unsatisfiable;
            }
            r.AnswerHeaders["Content-Range"] = "bytes " + from + "-" + to + "/" + bytes.LongLength;
            return (206, bytes.Skip((int)from).Take((int)(to - from + 1)).ToArray());
        }

        /// <summary>
        /// The parts of a multipart/form-data body: each part's name, file name (null for a field) and bytes
        /// </summary>
        protected static List<(string name, string fileName, byte[] bytes)> FormParts(StandInRequest r)
        {
            string boundary = Regex.Match(r.Headers["Content-Type"] ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
            var parts = new List<(string, string, byte[])>();
            foreach (string part in ("\r\n" + Latin1.GetString(r.Body)).Split(new[] { "\r\n--" + boundary }, StringSplitOptions.None).Skip(1))
            {
                int head = part.IndexOf("\r\n\r\n");
                Match field = Regex.Match(head < 0 ? "" : part.Substring(0, head), "name=\"([^\"]*)\"(?:; filename=\"([^\"]*)\")?");
                if (field.Success)
                {
                    string fileName = field.Groups[2].Success ? Encoding.UTF8.GetString(Latin1.GetBytes(field.Groups[2].Value)) : null;
                    parts.Add((field.Groups[1].Value, fileName, Latin1.GetBytes(part.Substring(head + 4))));
                }
            }
            return parts;
        }

        protected static string Str(Dictionary<string, object> json, string key)
        {
            return json.TryGetValue(key, out object value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                var request = new StandInRequest
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath,
                    Query = context.Request.QueryString,
                    Headers = context.Request.Headers,
                    Date = new DateTime(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc),
                };
                (int status, object body) answer;
                try
                {
                    using (var memory = new MemoryStream())
                    {
                        context.Request.InputStream.CopyTo(memory);
                        request.Body = memory.ToArray();
                    }
                    bool json = (context.Request.ContentType ?? "").StartsWith("application/json") && request.Body.Length > 0;
                    lock (Gate)
                    {
                        answer = request.Body.LongLength < context.Request.ContentLength64 ? (400, Obj("message", "The body is incomplete."))
                            : Answer(request, json ? (Dictionary<string, object>)Serializer.DeserializeObject(request.Text) : new Dictionary<string, object>());
                    }
                }
                catch (Exception ex)
                {
                    answer = (400, Obj("message", ex.Message));
                }
                request.Status = answer.status;
                request.Answer = answer.body is byte[] ? "" : Serializer.Serialize(answer.body);
                lock (Gate) requests.Add(request);
                try
                {
                    byte[] bytes = answer.body as byte[] ?? Encoding.UTF8.GetBytes(request.Answer);
                    context.Response.StatusCode = answer.status;
                    context.Response.ContentType = answer.body is byte[] ? "application/octet-stream" : "application/json";
                    context.Response.Headers["Date"] = request.Date.ToString("r", CultureInfo.InvariantCulture);
                    context.Response.Headers.Add(request.AnswerHeaders);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }
    }
}
