using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using HttpLib;
using StandIns;
using Xunit;

namespace AnyTransforCloud.Tests
{
    public class HttpLibTests
    {
        /// <summary>A stand-in on a free loopback port that records each request and gives it the answer passed in.</summary>
        private sealed class Loopback : StandInServer
        {
            private readonly Func<StandInRequest, (int, object)> answer;

            public Loopback(Func<StandInRequest, (int, object)> answer)
            {
                this.answer = answer;
                // The server starts in the constructor, so Url and the request log can be used
                // straight away.
                Start();
            }

            /// <summary>A stand-in answering Content in the range each request asks for.</summary>
            public static Loopback RangeServer() => new Loopback(r => Ranged(r, Content, (416, new byte[0])));

            protected override (int status, object body) Answer(StandInRequest request, Dictionary<string, object> json) => answer(request);
        }

        private static readonly byte[] Content = Encoding.ASCII.GetBytes("0123456789");

        [Fact]
        public void ResponseCodeIsTheStatusName_WithTheBody()
        {
            using (var server = new Loopback(r => (201, Encoding.UTF8.GetBytes("body 201"))))
            {
                var response = new HttpReqNetClient(server.Url + "x", "POST").GetHttpResponse("{}");
                // ResponseCode is the HttpStatusCode name, so 201 gives "Created".
                Assert.Equal("Created", response.ResponseCode);
                Assert.Equal("body 201", response.ResponseBody);
                Assert.False(string.IsNullOrEmpty(response.ResponseDateTime));
            }
        }

        [Fact]
        public void ResponseCodeIsTheWebExceptionStatusWhenNoResponseCame()
        {
            using (var server = new Loopback(r => { Thread.Sleep(10000); return (200, new byte[0]); }))
            {
                var client = new HttpReqNetClient(server.Url + "slow");
                // With a 500 ms limit against a 10 s sleep, the WebException status name "Timeout"
                // becomes the ResponseCode.
                client.TimeOutSet(500);
                Assert.Equal("Timeout", client.GetHttpResponse("").ResponseCode);
            }
        }

        private static UploadEntity UploadOf(string url, CancellationToken ct)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, Content);
            // 10 bytes in chunks of 4 are sent as 4, 4 and 2.
            return new UploadEntity { Url = url + "start", Method = "PUT", SourcePath = path, SourceName = "f.txt", FileSize = Content.Length, ChunkSize = 4, TaskId = "t", CancelToken = ct };
        }

        [Fact]
        public async Task ChunkedUploadSendsEveryChunkAndFollowsNewUrl()
        {
            using (var server = new Loopback(r => (308, new byte[0])))
            {
                var ranges = new List<string>();
                var codes = new List<string>();
                double percent = 0;
                bool result = await new UploadFileUtil().UploadFile(UploadOf(server.Url, CancellationToken.None), new Dictionary<string, string> { { "Authorization", "Bearer k" } },
                    (client, info, bytes) =>
                    {
                        ranges.Add(info.NumChunk + "/" + info.NumChunks + ":" + info.Offset + "+" + info.BlockSize);
                        // Setting NewUrl in the per-chunk callback sends every later chunk to that
                        // address. The first chunk still goes to "start".
                        info.NewUrl = server.Url + "next";
                    },
                    (p, total, speed, id) => percent = p, 0, (response, proceed) => codes.Add(response.ResponseCode));
                Assert.True(result);
                Assert.Equal(new[] { "1/3:0+4", "2/3:4+4", "3/3:8+2" }, ranges);
                Assert.Equal(new[] { "/start", "/next", "/next" }, server.Requests.Select(r => r.Path));
                Assert.Equal(Content, server.Requests.SelectMany(r => r.Body));
                // Every chunk is answered 308, and all three are still sent.
                Assert.Equal(new[] { "308", "308", "308" }, codes);
                Assert.Equal(100, percent);
            }
        }

        [Fact]
        public async Task ChunkedUploadStopsWhenProceedIsFalse()
        {
            using (var server = new Loopback(r => (500, new byte[0])))
            {
                bool result = await new UploadFileUtil().UploadFile(UploadOf(server.Url, CancellationToken.None), new Dictionary<string, string>(), null, null, 0,
                    (response, proceed) => proceed.Proceed = response.ResponseCode == "OK");
                Assert.False(result);
                Assert.Single(server.Requests);
            }
        }

        [Fact]
        public async Task ChunkedUploadStopsWhenCancelled()
        {
            using (var server = new Loopback(r => (200, new byte[0])))
            using (var cts = new CancellationTokenSource())
            {
                // Cancelling after the first answer stops the upload before the second chunk.
                bool result = await new UploadFileUtil().UploadFile(UploadOf(server.Url, cts.Token), new Dictionary<string, string>(), null, null, 0, (response, proceed) => cts.Cancel());
                Assert.False(result);
                Assert.Single(server.Requests);
            }
        }

        [Fact]
        public async Task RangedDownloadWritesTheFileInTheTargetFolder()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            using (var server = Loopback.RangeServer())
            {
                var progress = new List<double>();
                var entity = new LoadEntity { Url = server.Url + "file", FileSize = Content.Length, ChunkSize = 4, TaskId = "t" };
                // ":" cannot appear in a Windows file name, so the file is saved under the name
                // GetValidFileName gives.
                bool result = await new DownloadUtil().DownloadFile(entity, folder, "a:b.txt", null, (p, total, speed, id) => progress.Add(p), null);
                Assert.True(result);
                Assert.Equal(new[] { "bytes=0-3", "bytes=4-7", "bytes=8-9" }, server.Requests.Select(r => r.Headers["Range"]));
                Assert.Equal(Content, File.ReadAllBytes(Path.Combine(folder, ToolHelper.FileNameTools.FileNameTool.GetValidFileName("a:b.txt"))));
                // Progress follows the bytes written: 4/10 = 40, 8/10 = 80, 10/10 = 100.
                Assert.Equal(new[] { 40.0, 80, 100 }, progress);
            }
        }

        [Fact]
        public async Task RangedDownloadStopsWhenCancelled()
        {
            using (var server = Loopback.RangeServer())
            using (var cts = new CancellationTokenSource())
            {
                var entity = new LoadEntity { Url = server.Url + "file", FileSize = Content.Length, ChunkSize = 4, TaskId = "t", CancelToken = cts.Token };
                // Cancelling at the first progress stops before the second range is asked for.
                bool result = await new DownloadUtil().DownloadFile(entity, Path.GetTempPath(), Guid.NewGuid() + ".bin", null, (p, total, speed, id) => cts.Cancel(), null);
                Assert.False(result);
                Assert.Single(server.Requests);
            }
        }
    }
}
