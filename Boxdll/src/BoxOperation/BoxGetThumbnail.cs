/*
 * Requests a thumbnail image of a Box file at a minimum width and height, sending a GET with the
 * bearer token and returning what GetThumbnailResponse yields.
 */
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using HttpLib;
using Boxdll.BoxUrl;

namespace Boxdll.BoxOperation
{
    public class BoxGetThumbnail
    {
        public HttpResponse GetThumbnails<T>(T t, string fileId,string suffix,int w, int h)
        {
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box get Thumbnails token is NullOrEmpty");
                return null;
            }
            var bu = new BoxUtilities();
            // Any suffix other than "png", including null, becomes "jpg", so the URL asks for one
            // of only those two formats.
            if(suffix!="png")
            {
                suffix = "jpg";
            }
            var httpReq = new HttpReqNetClient(bu.ThumbnailUrl(fileId,suffix,w,h), "GET");
            httpReq.TimeOutSet(10000);
            httpReq.AddHead("Authorization", $"Bearer {access_token}");
            return httpReq.GetThumbnailResponse("");
        }
    }
}
