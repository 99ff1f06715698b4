using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CloudManagerment;
using Xunit;

namespace AnyTransforCloud.Tests
{
    /// <summary>
    /// CloudManager as the program calls it, run in an app domain whose config carries the appSettings key
    /// "AccountServer" (CloudManagerment reads it once).
    /// </summary>
    public sealed class AccountClient : MarshalByRefObject
    {
        public string[] Login(string user, string password)
        {
            bool signedIn = CloudManager.Login(user, password, false);
            return new[] { signedIn.ToString(), CloudManager.UserRealInfo.token, CloudManager.UserRealInfo.isvipaccount.ToString() };
        }

        public string DriveExceptionOfExpiredSession()
        {
            string code = null;
            CloudManager.UserRealInfo.token = "expired";
            CloudManager.DriveException += (errorCode, message, cloudId, service) => code = errorCode;
            CloudManager.GetUserInfo();
            return code;
        }
    }

    /// <summary>
    /// A loopback HttpListener at a free port plays the account server; the app domain's config points at it.
    /// </summary>
    public sealed class LoopbackAccountServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly AppDomain domain;
        public readonly List<string> Requests = new List<string>();
        public Func<string, (int, string)> Answer;
        public readonly AccountClient Client;

        public LoopbackAccountServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();

            string temp = Path.Combine(Path.GetTempPath(), "cm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(temp);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", temp);
            string config = Path.Combine(temp, "app.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"AccountServer\" value=\"" + url + "\" /></appSettings></configuration>");
            string bin = Path.GetDirectoryName(typeof(AccountClient).Assembly.Location);
            domain = AppDomain.CreateDomain("account", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = config });
            Client = (AccountClient)domain.CreateInstanceAndUnwrap(typeof(AccountClient).Assembly.FullName, typeof(AccountClient).FullName);
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                var request = context.Request;
                string body = new StreamReader(request.InputStream).ReadToEnd();
                lock (Requests)
                {
                    Requests.Add(string.Format("{0} {1} auth={2} client={3} accept={4} lang={5} {6}", request.HttpMethod, request.Url.AbsolutePath,
                        request.Headers["Authorization"], request.Headers["Client"], request.Headers["Accept"], request.Headers["Accept-Language"], body));
                }
                var (status, json) = Answer(request.Url.AbsolutePath);
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            listener.Close();
        }
    }

    public class CloudManagermentTests : IClassFixture<LoopbackAccountServer>
    {
        private readonly LoopbackAccountServer server;

        public CloudManagermentTests(LoopbackAccountServer server)
        {
            this.server = server;
            lock (server.Requests) server.Requests.Clear();
        }

        [Fact]
        public void Login_SignsInAtTheConfiguredAccountServer()
        {
            server.Answer = path => path == "/api/login"
                ? (200, "{\"email\":\"ann@example.com\",\"nickname\":\"Ann\",\"token\":\"tok-1\"}")
                : (200, "{\"email\":\"ann@example.com\",\"vip_days\":0}");

            Assert.Equal(new[] { "True", "tok-1", "False" }, server.Client.Login("ann@example.com", "secret1"));

            string sha1 = CloudManager.ConvertToSHA1Lower("secret1", Encoding.Default);
            Assert.Equal(new[]
            {
                "POST /api/login auth= client=Cloud Drive/1.0.0 accept=application/json lang=en-US;en;q=0.9 {\"email\":\"ann@example.com\",\"password\":\"" + sha1 + "\"}",
                "GET /api/user auth=Bearer tok-1 client=Cloud Drive/1.0.0 accept=application/json lang=en-US;en;q=0.9 ",
            }, server.Requests);
        }

        [Fact]
        public void UnauthorizedAnswer_ReachesTheSignOutBranchAs401()
        {
            server.Answer = path => (401, "{\"message\":\"Unauthenticated.\"}");

            Assert.Equal("401", server.Client.DriveExceptionOfExpiredSession());
        }
    }
}
