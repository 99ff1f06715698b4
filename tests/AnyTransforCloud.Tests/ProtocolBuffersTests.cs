using System.Linq;
using System.Text;
using Cloud.Protocol;
using Google.ProtocolBuffers;
using Xunit;

namespace AnyTransforCloud.Tests
{
    public class ProtocolBuffersTests
    {
        // a sub-message whose field 1 ("Content-Type") NameValuePair keeps as an unknown field
        private static readonly byte[] header = new byte[] { 0x0A, 0x0C }.Concat(Encoding.UTF8.GetBytes("Content-Type")).ToArray();

        private static MethodCompletionInfo Build()
        {
            return MethodCompletionInfo.CreateBuilder()
                .SetUrl("https://p01-content.icloud.com/upload")
                .SetResponseStatusCode(300)
                .AddVendorResponseHeaders(NameValuePair.CreateBuilder().MergeFrom(header))
                .AddVendorResponseHeaders(NameValuePair.DefaultInstance)
                .SetResponseBody(ByteString.CopyFrom(new byte[] { 0, 1, 255 }))
                .SetStorageContainerAuthorizationToken("token")
                .Build();
        }

        [Fact]
        public void MessageIsWrittenAndReadBack()
        {
            MethodCompletionInfo read = MethodCompletionInfo.ParseFrom(Build().ToByteArray());

            Assert.Equal("https://p01-content.icloud.com/upload", read.Url);
            Assert.Equal(300u, read.ResponseStatusCode);
            Assert.Equal(new byte[] { 0, 1, 255 }, read.ResponseBody.ToByteArray());
            Assert.Equal("token", read.StorageContainerAuthorizationToken);
            Assert.Equal(2, read.VendorResponseHeadersCount);
            Assert.Equal(header, read.GetVendorResponseHeaders(0).ToByteArray());
            Assert.False(read.HasError);
        }

        [Fact]
        public void UnknownFieldsAreKeptThroughARoundTrip()
        {
            // field 15 varint 150, field 16 bytes "hi": not fields of MethodCompletionInfo
            byte[] data = Build().ToByteArray().Concat(new byte[] { 0x78, 0x96, 0x01, 0x82, 0x01, 0x02, 0x68, 0x69 }).ToArray();

            MethodCompletionInfo read = MethodCompletionInfo.ParseFrom(data);

            Assert.Equal("token", read.StorageContainerAuthorizationToken);
            Assert.Equal(data, read.ToBuilder().Build().ToByteArray());
        }
    }
}
