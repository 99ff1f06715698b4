/*
 * Pairs a response's HTTP status code with its raw body text.
 */
using System.Net;

namespace SyncCloudLib.CloudSync.Model.Common
{
    public class HttpResponseModel
    {
        public HttpStatusCode code;
        public string body;
    }
}
