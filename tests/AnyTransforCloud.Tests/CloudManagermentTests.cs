using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using CloudManagerment;
using CloudObject.EventHandler;
using CloudObject.Model;
using StandIns;
using ToolHelper.DataBase;
using Xunit;

namespace AnyTransforCloud.Tests
{
    /// <summary>
    /// The account server's and the sync server's stand-ins, and one app domain whose config names their addresses (URLManager
    /// reads the settings "AccountServer" and "SyncProgressServer" once an app domain) and a closed loopback port for the
    /// analytics ("AnalyticsServer"), where CloudManager runs as the program calls it. Shared by the collection Name.
    /// </summary>
    public sealed class AccountFixture : IDisposable
    {
        public const string Name = "Account server";
        public const string Password = "secret1";
        public readonly AccountServerStandIn Server = new AccountServerStandIn();
        public readonly SyncServerStandIn SyncServer = new SyncServerStandIn();
        private readonly AppDomain domain;
        private readonly ProgramDomain program;
        private int accounts;

        public AccountFixture()
        {
            string temp = Directory.CreateDirectory(TempAppData.Ensure()).FullName;
            Server.Start();
            SyncServer.Start();
            string config = Path.Combine(temp, "account-server.config");
            // The config is written before the domain is created, because the domain reads its
            // ConfigurationFile and URLManager reads the settings only once.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"AccountServer\" value=\"" + Server.Url + "\" /><add key=\"SyncProgressServer\" value=\"" + SyncServer.ProgressUrl
                + "\" /><add key=\"AnalyticsServer\" value=\"http://127.0.0.1:" + StandInServer.FreePort() + "/\" /></appSettings></configuration>");
            string bin = Path.GetDirectoryName(typeof(ProgramDomain).Assembly.Location);
            domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = config });
            program = (ProgramDomain)domain.CreateInstanceAndUnwrap(typeof(ProgramDomain).Assembly.FullName, typeof(ProgramDomain).FullName);
        }

        /// <summary>
        /// Runs job in the program's app domain: it may capture nothing, values go in as arg and come back serializable
        /// </summary>
        public T Run<T>(Func<T> job) => (T)program.Invoke(job);

        public T Run<TArg, T>(TArg arg, Func<TArg, T> job) => (T)program.Invoke(job, arg);

        /// <summary>
        /// Sends the program's requests for https://host/ to the stand-in at url
        /// </summary>
        public void Redirect(string host, string url) => program.Redirect(host, url);

        /// <summary>
        /// Each call gives a new address, so every test gets a fresh account on the shared server.
        /// </summary>
        public string NewEmail() => "user" + Interlocked.Increment(ref accounts) + "@example.com";

        /// <summary>
        /// Signs a new account up through CloudManager (signed in after), binds drives of the services at the stand-in and
        /// loads the drive list as the sign-in screen does; returns the account's email
        /// </summary>
        public string SignUp(params string[] services)
        {
            string email = NewEmail();
            // The account must exist before the account server can bind drives to it.
            Assert.True(Run(email, e => CloudManager.CreateAccount(e, Password, Password)));
            // Drives are bound in the order given, and tests index Drives by that order; for
            // example, Drives[1] is the second service.
            foreach (string service in services)
            {
                Server.AddDrive(email, service);
            }
            Assert.True(Run(email, e =>
            {
                UserLoginDB userLoginDB = UserLoginDB.getInstence();
                // CurrentUserLogin is set before the drive list loads, as the sign-in screen does.
                userLoginDB.CurrentUserLogin = userLoginDB.QueryUserLogin(e);
                return CloudManager.GetCouldListPHP();
            }));
            return email;
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            Server.Dispose();
            SyncServer.Dispose();
        }
    }

    /// <summary>
    /// The program's side of AccountFixture, in its app domain
    /// </summary>
    public sealed class ProgramDomain : MarshalByRefObject, IWebRequestCreate
    {
        /// <summary>
        /// Static, so the map lives in the program's app domain, where this object is created.
        /// </summary>
        private static readonly Dictionary<string, string> hosts = new Dictionary<string, string>();

        /// <summary>
        /// Delegates and arguments cross the domain boundary by serialization. An exception from
        /// the job comes back wrapped in TargetInvocationException.
        /// </summary>
        public object Invoke(Delegate job, params object[] args) => job.DynamicInvoke(args);

        public void Redirect(string host, string url)
        {
            lock (hosts)
            {
                if (!hosts.ContainsKey(host))
                {
                    // The prefix is registered once per host, and later calls only swap the url,
                    // so a later test class can point a host at another server. This object lives
                    // in the program's domain, so only that domain's requests are rerouted.
                    WebRequest.RegisterPrefix("https://" + host + "/", this);
                }
                hosts[host] = url;
            }
        }

        public WebRequest Create(Uri uri)
        {
            // The url must end with "/", because the request's path and query are appended without
            // their leading slash, e.g. "2.0/files?x=1". A host never passed to Redirect throws
            // KeyNotFoundException.
            lock (hosts) return WebRequest.CreateDefault(new Uri(hosts[uri.Host] + uri.PathAndQuery.TrimStart('/')));
        }

        /// <summary>
        /// Returning null keeps the object alive for the domain's lifetime. With a lease it would
        /// expire when idle, and later calls through the proxy would fail.
        /// </summary>
        public override object InitializeLifetimeService() => null;
    }

    [CollectionDefinition(AccountFixture.Name)]
    public class AccountServerCollection : ICollectionFixture<AccountFixture>
    {
    }

    [Collection(AccountFixture.Name)]
    public class CloudManagermentTests
    {
        private readonly AccountFixture program;

        public CloudManagermentTests(AccountFixture program)
        {
            this.program = program;
        }

        [Fact]
        public void Login_SendsTheClientHeadersAndTheHashedPassword_ThenUsesTheSessionToken()
        {
            string email = program.SignUp();
            // Only requests made after sign-up are compared: the login POST without authorization
            // and with the password's SHA-1 hex, then GET /api/user with the token Login stored.
            int seen = program.Server.Requests.Count;
            string token = program.Run(email, e => CloudManager.Login(e, AccountFixture.Password, false) ? CloudManager.UserRealInfo.token : null);

            string sha1 = "00926622605a2d6b8fe6156abba59d26700f49f8"; // SHA-1 of "secret1", the password
            Assert.Equal(new[]
            {
                "POST /api/login auth= client=Cloud Drive/1.0.0 accept=application/json lang=en-US;en;q=0.9 {\"email\":\"" + email + "\",\"password\":\"" + sha1 + "\"}",
                "GET /api/user auth=Bearer " + token + " client=Cloud Drive/1.0.0 accept=application/json lang=en-US;en;q=0.9 ",
            }, program.Server.Requests.Skip(seen).Select(r => string.Format("{0} {1} auth={2} client={3} accept={4} lang={5} {6}", r.Method, r.Path,
                r.Headers["Authorization"], r.Headers["Client"], r.Headers["Accept"], r.Headers["Accept-Language"], r.Text)));
        }

        [Fact]
        public void UnauthorizedAnswer_ReachesTheSignOutBranchAs401()
        {
            program.SignUp();
            Assert.Equal("401 Unauthenticated.", program.Run(() =>
            {
                string raised = null;
                Action<string, string, string, string> handler = (code, message, cloudId, service) => raised = code + " " + message;
                CloudManager.DriveException += handler;
                // An expired token makes the server answer 401, and DriveException carries the
                // code and message as text.
                CloudManager.UserRealInfo.token = "expired";
                CloudManager.GetUserInfo();
                CloudManager.DriveException -= handler;
                return raised;
            }));
        }

        /// <summary>
        /// A folder listing (Search) and a keyword search's first and next pages (SearchText, SearchCloudText, each on its
        /// own thread) answer the search page with the drive's id and an error: drive | error | next page | the waiting folder
        /// (listing) or from a keyword search
        /// </summary>
        [Fact]
        public void FolderListingAndKeywordSearch_OfADriveNotInTheAccount_AnswerTheDriveWithAnError()
        {
            program.SignUp("pcloud");
            // Each of the three calls answers once with the drive's id, an error and no next page,
            // though the request asked for one. The listing gets back the same SearchFolder
            // object, and the keyword searches set FromSearchText.
            Assert.Equal("gone|True|False|True;gone|True|False|True;gone|True|False|True", program.Run("gone", drive =>
            {
                var search = new SearchCloudDrive { CloudId = drive, SearchText = "root", Limit = 100, SearchFolder = new object(), IsNextPage = true };
                var answers = new List<string>();
                Action<SearchEventHandler> callback = e =>
                {
                    lock (answers) answers.Add(AccountServerTests.Line(e.CouldId, e.IsError, e.IsNextPage, e.FromSearchText || e.SearchFolder == search.SearchFolder));
                };
                CloudManager.SearchCallback += callback;
                CloudManager.Search(search);
                CloudManager.SearchText(new SearchCloudModel { SearchClouds = new List<SearchCloudDrive> { search } });
                CloudManager.SearchCloudText(search);
                // Polls for up to 100 × 100 ms = 10 seconds for all three answers. The keyword
                // searches answer from other threads, hence the lock.
                for (int i = 0; i < 100 && answers.Count < 3; i++) Thread.Sleep(100);
                CloudManager.SearchCallback -= callback;
                lock (answers) return string.Join(";", answers);
            }));
        }
    }
}
