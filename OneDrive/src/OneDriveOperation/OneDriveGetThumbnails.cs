/*
 * Fetches OneDrive thumbnails. GetThumbnails requests the thumbnail set of fileId at the given
 * width and height, authorized by the bearer token. GetThumbnailByteurl downloads from a plain URL
 * with no Authorization header, using GetThumbnailResponse instead of GetHttpResponse.
 */
using CloudObject;
using OneDrive.OneDriveUrl;
using HttpLib;
using OneDrive.OnedriveModel;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace OneDrive.OneDriveOperation
{
    public class OneDriveGetThumbnails
    {
        /// <summary>
        /// Returns null without sending a request when the token is null or empty, or when T is not
        /// a string.
        /// </summary>
        public HttpResponse GetThumbnails<T>(T t, string fileId, int w, int h)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive get Thumbnails token is NullOrEmpty");
                return null;
            }
            var helper = new OneDriveUtilities();
            var request = new HttpReqNetClient(helper.ThumbUrl(fileId,w,h), "GET");
            request.TimeOutSet(10000);
            request.AddHead("SdkVersion", "Graph-dotnet-1.6.2");
            request.AddHead("Authorization", string.Format("bearer {0}", token));
            return request.GetHttpResponse("");
        }

        public HttpResponse GetThumbnailByteurl(string url)
        {
            var netClient = new HttpReqNetClient(url, "Get");
            netClient.TimeOutSet(10000);
            return netClient.GetThumbnailResponse("");
        }
    }
}
