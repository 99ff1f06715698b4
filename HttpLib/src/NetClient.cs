using System;

namespace HttpLib
{
    /// <summary>
    /// Plain GET of a host's path (Instagram)
    /// </summary>
    public class NetClient : IDisposable
    {
        /// <summary>
        /// Body of an OK response to GET https://hostname/uri (http when https is false), else null
        /// </summary>
        public string GET(string hostname, string uri, bool https)
        {
            // Parts are joined as given, so uri must start with a slash.
            var client = new HttpReqNetClient((https ? "https://" : "http://") + hostname + uri, "GET");
            var response = client.GetHttpResponse("");
            // Every status other than OK, errors included, gives null.
            return response.ResponseCode == "OK" ? response.ResponseBody : null;
        }

        /// <summary>
        /// Holds nothing, so there is nothing to release; it lets callers use a using block.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
