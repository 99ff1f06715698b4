/*
 * Fetches a thumbnail for one Dropbox file. The path, after passing through
 * CommonTools.ZHToUnicode, is written as JSON into the Dropbox-API-Arg header together with image
 * format, size and mode. The request goes out with an empty body through GetThumbnailResponse
 * rather than GetHttpResponse, and that response is returned, or null when the token is missing.
 */
using CloudObject;
using HttpLib;
using System.Collections.Generic;
using System.Text;
using ToolHelper.Common;
using ToolHelper.FileNameTools;
using ToolHelper.SysLog;
using DropBoxdll.DropboxUrl;

namespace DropBoxdll.DropBoxOperation
{
    /// <summary>
    /// Thumbnail
    /// </summary>
    public class DropboxGetThumb
    {
        /// <summary>
        /// Inquiries for Thumbnails
        /// </summary>
        /// <param name="t"></param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public HttpResponse DropboxThumb<T>(T t, string fileId, string suffix, int w, int h)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("Onedrive get Thumbnails token is NullOrEmpty");                
                return null;
            }
            DropboxUtilities utilities = new DropboxUtilities();
            var url = utilities.ThumbUrl();

            // Width 64 and height 64 give the size token "w64h64".
            var wh = string.Format("w{0}h{1}", w, h);
            // Only "jpg" and "jpeg" ask for JPEG; every other suffix, including null and
            // upper-case variants such as "JPG", asks for PNG.
            if (suffix == "jpg" || suffix == "jpeg")
            {
                suffix = "jpeg";
            }
            else
            {
                suffix = "png";
            }

            StringBuilder dropboxUp_pathUnicode = new StringBuilder();
            if (!string.IsNullOrEmpty(fileId))
            {
                dropboxUp_pathUnicode.Append(CommonTools.ZHToUnicode(fileId));
            }


            Dictionary<string, object> param1 = new Dictionary<string, object>();
            param1.Add("path", dropboxUp_pathUnicode.ToString());
            param1.Add("format", suffix);
            param1.Add("size", wh);
            param1.Add("mode", "strict");

            // The header JSON is built by string concatenation with "mode" fixed at "strict"; a
            // null or empty fileId leaves the path as an empty string.
            string json_param = "{\"path\":\"" + dropboxUp_pathUnicode.ToString() + "\",\"format\":\"" + suffix + "\",\"size\":\"" + wh + "\",\"mode\":\"strict\"}";


            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.TimeOutSet(10000);
            http.AddHead("Dropbox-API-Arg", json_param);
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));

            return http.GetThumbnailResponse("");

        }
    }
}
