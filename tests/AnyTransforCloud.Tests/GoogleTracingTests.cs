using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using GoogleTracing;
using StandIns;
using Xunit;

namespace AnyTransforCloud.Tests
{
    public class GoogleTracingTests
    {
        [Fact]
        public void ActionIsPostedToTheAnalyticsServiceInTheBackground()
        {
            int port = StandInServer.FreePort();
            using (var listener = new HttpListener())
            {
                // The listener takes the place of the analytics endpoint on a loopback port.
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                var tracing = TracingUserAction.getInstence();
                tracing.CollectUrl = "http://127.0.0.1:" + port + "/collect";
                // This path is in a new folder, so no client id file written earlier is found
                // there.
                tracing.ClientIdFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "ga.dat");
                var pending = listener.GetContextAsync();

                // The hit is sent in the background, so the test waits on the listener instead of
                // on this call.
                tracing.CreateActionToAnayticsLibrary(CategoryEnum.manageCloud, EventAction.deleteCloudAction,
                    string.Format(LableParameters.FailedLable, "-1", "Remove error"), new Dictionary<string, string> { { "cd1", "box" } }, false);

                System.Collections.Specialized.NameValueCollection form;
                // Other hits may reach the listener first. They are read and skipped until the
                // manageCloud event arrives.
                do
                {
                    Assert.True(pending.Wait(10000));
                    var context = pending.Result;
                    form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
                    // Each response is closed so the sender is not left waiting.
                    context.Response.Close();
                    pending = listener.GetContextAsync();
                } while (form["ec"] != "manageCloud");
                Assert.Equal("event", form["t"]);
                Assert.Equal("deleteCloudAction", form["ea"]);
                Assert.Equal("Failed----1---Remove error", form["el"]);
                // The false argument yields ni=1, which marks a non-interaction hit.
                Assert.Equal("1", form["ni"]);
                // The dimension passed in is sent under its own key.
                Assert.Equal("box", form["cd1"]);
                Assert.False(string.IsNullOrEmpty(form["cid"]));
            }
        }
    }
}
