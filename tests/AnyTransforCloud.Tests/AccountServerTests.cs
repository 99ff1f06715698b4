using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using CloudManagerment;
using CloudManagerment.Model;
using CloudManagerment.Utility;
using CloudObject;
using CloudObject.EventHandler;
using StandIns;
using ToolHelper.AESManager;
using ToolHelper.DataBase;
using Xunit;

namespace AnyTransforCloud.Tests
{
    /// <summary>
    /// The account jobs through CloudManager as the sign-in, activity, invite and feedback screens call it
    /// </summary>
    [Collection(AccountFixture.Name)]
    public class AccountServerTests
    {
        private const string P = AccountFixture.Password;
        private readonly AccountFixture program;

        public AccountServerTests(AccountFixture program)
        {
            this.program = program;
        }

        private AccountServerStandIn Server => program.Server;

        /// <summary>
        /// Values joined by "|", to bring several back from the program's app domain
        /// </summary>
        internal static string Line(params object[] values) => string.Join("|", values);

        /// <summary>
        /// The last error as the screens show it, cleared after as they clear it
        /// </summary>
        internal static string Error()
        {
            string error = Line(CloudManager.LastErrorCode, CloudManager.LastErrorKey, CloudManager.LastErrors);
            CloudManager.CleanLastError();
            return error;
        }

        [Fact]
        public void SignUp_OpensASignedInUnpaidAccount_ATakenEmailGetsTheServersMessage()
        {
            string email = program.SignUp();
            Assert.Equal(Line(email, false, email), program.Run(() =>
                Line(CloudManager.UserRealInfo.email, CloudManager.UserRealInfo.isvipaccount, UserLoginDB.getInstence().CurrentUserLogin.UserName)));

            Assert.Equal(Line(false, "422", "email", "The email has already been taken."), program.Run(email, e => Line(CloudManager.CreateAccount(e, "other1", "other1"), Error())));
        }

        [Fact]
        public void SignIn_AWrongPasswordGetsTheServersMessage_TheRightOneIsRememberedWithTheServersDate()
        {
            string email = program.SignUp();
            Assert.Equal(Line(false, "422", "email", "These credentials do not match our records."), program.Run(email, e => Line(CloudManager.Login(e, "wrong1", true), Error())));

            Assert.Equal(Line(true, P, 0), program.Run(email, e =>
            {
                bool signedIn = CloudManager.Login(e, P, true);
                var remembered = UserLoginDB.getInstence().QueryUserLogin(e);
                return Line(signedIn, AESTool.AES256Decrypt(remembered.UserPass), remembered.RememberMe);
            }));
            DateTime date = Server.Requests.Last(r => r.Path == "/api/login").Date;
            Assert.Equal(date, program.Run(email, e => UserTryOutDB.getInstence().QueryUserTryOut(e).Login_time.Value.ToUniversalTime()));

            string forgotten = program.Run(email, e => CloudManager.Login(e, P, false) ? AESTool.AES256Decrypt(UserLoginDB.getInstence().QueryUserLogin(e).UserPass) : null);
            int seen = Server.Requests.Count;
            Assert.Equal("", forgotten);
            Assert.False(program.Run(email, e => CloudManager.Login(e, "", false)));
            Assert.Equal(seen, Server.Requests.Count);
        }

        [Fact]
        public void SignIn_TwoFactorAsksForTheCode_ThenSignsInWithIt()
        {
            string email = program.SignUp();
            Server[email].TwoFactorCode = "246810";

            Assert.Equal(Line(false, "PaymentRequired", "auth", "Enter the code of your authenticator app."), program.Run(email, e => Line(CloudManager.Login(e, P, false), Error())));
            Assert.Equal(Line(false, "PaymentRequired", "auth", "The code is invalid."), program.Run(email, e => Line(CloudManager.Login(e, P, false, true, "135790"), Error())));
            Assert.Equal(Line(true, true), program.Run(email, e => Line(CloudManager.Login(e, P, false, true, "246810"), CloudManager.UserRealInfo.DetailModel.is_google2fa)));
        }

        [Fact]
        public void AccountState_IsUnpaidUntilTheServerSaysOtherwise()
        {
            string email = program.SignUp();
            Assert.Equal(Line(false, 0, 0, "", AccountServerStandIn.FreeTraffic, 0), program.Run(AccountState));

            Server[email].VipDays = 30;
            Assert.Equal(Line(true, 30, 30, DateTime.UtcNow.Date.AddDays(30).ToString("yyyy-MM-dd"), AccountServerStandIn.FreeTraffic, 0),
                program.Run(email, e => CloudManager.Login(e, P, false) ? AccountState() : null));
        }

        private static string AccountState()
        {
            UserDetailModel user = CloudManager.GetUserInfo();
            VIPLimitModel vip = CloudManager.GetUserVIPLimit();
            TrafficeModel traffic = CloudManager.GetUserFreeTraffic();
            return Line(CloudManager.UserRealInfo.isvipaccount, user.vip_days, vip.vip_days, vip.vip_expires_at?.ToString("yyyy-MM-dd"), traffic.traffic_total, traffic.traffic_used);
        }

        [Fact]
        public void Promotions_ReadTheActivatedEmailAndTheAddCloudDays()
        {
            string email = program.SignUp("box");
            Server[email].Active = true;
            Assert.Equal(Line("true", 3), program.Run(() => Line(CloudManager.GetPromotionActivateEmail().is_active, CloudManager.GetPromotionAddCloud().days)));
        }

        [Fact]
        public void Activation_SendsTheMail_TheStatusFollowsTheAccount()
        {
            string email = program.SignUp();
            Assert.Equal(Line(true, "false"), program.Run(() =>
            {
                bool sent = CloudManager.VerifyAccount();
                CloudManager.RefreshUserInfo();
                return Line(sent, CloudManager.UserRealInfo.active);
            }));
            Assert.Equal(1, Server[email].VerifyMails);

            Server[email].Active = true;
            Assert.Equal("true", program.Run(() =>
            {
                CloudManager.RefreshUserInfo();
                return CloudManager.UserRealInfo.active;
            }));
        }

        [Fact]
        public void Invites_ListTheInvitedFriendsWhoJoinedAndActivated()
        {
            string inviter = program.SignUp(), friend = program.NewEmail(), idle = program.NewEmail();
            Assert.Equal(Line(true, ""), program.Run(new[] { friend, idle }, e => Line(CloudManager.InviteFriendsSendEmail(e.ToList(), out string message), message)));
            Assert.Equal(Line(false, inviter + " has already registered."), program.Run(inviter, e => Line(CloudManager.InviteFriendsSendEmail(new List<string> { e }, out string message), message)));

            Assert.True(program.Run(friend, e => CloudManager.CreateAccount(e, P, P)));
            Assert.True(program.Run(idle, e => CloudManager.CreateAccount(e, P, P)));
            Server[friend].Active = true;
            Assert.Equal(Line(friend, "1"), program.Run(inviter, e =>
                CloudManager.Login(e, P, false) ? string.Join(",", CloudManager.GetInviteRegisterList().Select(u => Line(u.email, u.active))) : null));
        }

        [Fact]
        public void Feedback_UploadsTheFile_ThenSendsItsUrl()
        {
            string email = program.SignUp();
            string file = Path.Combine(TempAppData.Ensure(), "feedback.log");
            File.WriteAllText(file, "log lines");

            string url = program.Run(file, f => Upload(f, false));
            Assert.Equal("log lines", Encoding.UTF8.GetString(Server[email].Uploads[url]));
            Assert.True(program.Run(url, u => CloudManager.FeedBackMethod("Slow upload", "It stops at 50%.", new List<string> { u }) != null));
            var sent = Server[email].Feedback.Single();
            Assert.Equal(Line("Slow upload", "It stops at 50%.", url), Line(sent["title"], sent["description"], string.Join(",", (List<string>)sent["file"])));

            string retried = program.Run(file, f => WebRequest.RegisterPrefix(URLManager.URL_Feedbackupload, new RefusedOnce()) ? Upload(f, false) : null);
            Assert.Equal("log lines", Encoding.UTF8.GetString(Server[email].Uploads[retried]));
        }

        /// <summary>
        /// The first request goes to a closed port (a network that fails once), the next ones where they were meant
        /// </summary>
        private sealed class RefusedOnce : IWebRequestCreate
        {
            private bool refused;

            public WebRequest Create(Uri uri)
            {
                if (refused)
                {
                    return WebRequest.CreateDefault(uri);
                }
                refused = true;
                return WebRequest.CreateDefault(new Uri("http://127.0.0.1:" + StandInServer.FreePort() + "/"));
            }
        }

        [Fact]
        public void Feedback_ACancelledUploadStopsAndLeavesNothing()
        {
            string email = program.SignUp();
            string file = Path.Combine(TempAppData.Ensure(), "feedback.zip");
            File.WriteAllBytes(file, new byte[3 * 512 * 1024]);

            Assert.Equal(Line(false, false), program.Run(file, f => Upload(f, true)));
            Assert.Empty(Server[email].Uploads);
        }

        /// <summary>
        /// Uploads as SendFeedBackViewModel does (cancelling at the first progress when cancel); the url CloudFinish
        /// brought, or the result and the finish status when it failed
        /// </summary>
        private static string Upload(string path, bool cancel)
        {
            var upload = new FBUploadModel(path, new CancellationTokenSource());
            FileInformation finished = null;
            Action<FinishEventhandler> finish = e => finished = e.FileItem;
            Action<ProgressEventhandler> progress = e => { if (cancel) CloudManager.CancelFB(upload); };
            CloudManager.CloudFinish += finish;
            CloudManager.CloudProgress += progress;
            bool uploaded = CloudManager.FeedBackUploadFile(upload, "feedback-task");
            CloudManager.CloudFinish -= finish;
            CloudManager.CloudProgress -= progress;
            return uploaded ? finished.file_url : Line(uploaded, finished.LoadStatus);
        }
    }
}
