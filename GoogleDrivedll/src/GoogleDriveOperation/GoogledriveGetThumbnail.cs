using HttpLib;
using ToolHelper.SysLog;

namespace GoogleDrivedll.GoogleDriveOperation
{
    /// <summary>
    /// google drive 缩略图
    /// </summary>
    public class GoogledriveGetThumbnail
    {
        /// <summary>
        /// 下载文件信息里的缩略图地址
        /// </summary>
        /// <param name="t"></param>
        /// <param name="thumbnailLink"></param>
        /// <returns></returns>
        public HttpResponse GetThumbnails<T>(T t, string thumbnailLink)
        {
            // Returns null and sends no request when the token is not a non-empty string.
            string access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("google drive get Thumbnails token is NullOrEmpty");
                return null;
            }
            // thumbnailLink is used as given, with the Bearer header, and the response is read as
            // bytes through GetThumbnailResponse.
            HttpReqNetClient netClient = new HttpReqNetClient(thumbnailLink, "GET");
            netClient.TimeOutSet(10000);
            netClient.AddHead("Authorization", string.Format("Bearer {0}", access_token));
            return netClient.GetThumbnailResponse("");
        }
    }
}
