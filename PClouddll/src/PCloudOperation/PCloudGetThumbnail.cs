/*
 * Requests a thumbnail for a file id with a GET to getthumb, formatting the width and height as
 * "WxH" (120 and 80 give size=120x80). It returns the result of GetThumbnailResponse rather than
 * the plain response call, or null when the token is empty.
 */
using HttpLib;

namespace PClouddll.PCloudOperation
{
    /// <summary>
    /// 获取缩略图
    /// </summary>
    public class PcloudGetThumbnail
    {
        public HttpResponse GetThumbnails<T>(T t,string fileId,string suffix,int w,int h)
        {
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("Pcloud get Thumbnails token is NullOrEmpty");
                return null;
            }
            string size = string.Format("{0}x{1}",w,h);
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            HttpReqNetClient client = new HttpReqNetClient(p.PcloudGetThumbnail(fileId,size), "GET");
            client.TimeOutSet(10000);
            client.AddHead("Authorization", string.Format("Bearer {0}", token));
            return client.GetThumbnailResponse("");
        }
    }
}
