/*
 * Requests a preview of one Dropbox file. The path is serialized into the Dropbox-API-Arg header,
 * the body is left empty, and the raw HttpResponse is returned, or null when the token is missing.
 */
using CloudObject;
using HttpLib;
using System.Collections.Generic;
using ToolHelper.Common;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using DropBoxdll.DropboxUrl;

namespace DropBoxdll.DropBoxOperation
{
    /// <summary>
    /// Preview
    /// </summary>
    public class DropBoxPreview
    {
        /// <summary>
        /// Get the highest inquiry for the file
        /// </summary>
        /// <param name="t"></param>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public HttpResponse DropboxPreview<T>(T t, string fileId)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("Onedrive get Priview token is NullOrEmpty");
                return null;
            }
            DropboxUtilities utilities = new DropboxUtilities();
            var url = utilities.GetPriview();

            // fileId is sent as given, with no mapping of root aliases; the dictionary's single
            // "path" key becomes the header JSON through SerializerHelper.
            var param1 = new Dictionary<string, string> { { "path", fileId } };
            string post_data = SerializerHelper.SerializerObject(param1);
            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.TimeOutSet(10000);
            http.AddHead("Dropbox-API-Arg", post_data);
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));
            // All parameters travel in headers, so an empty body is posted.
            return http.GetHttpResponse("");
        }
    }
}
