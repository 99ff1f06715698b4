/*
 * Creates a folder on Box by POSTing a JSON body with the new folder's name and parent id to the
 * folders endpoint, authorised with the token passed as T.
 */
using HttpLib;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using Boxdll.BoxUrl;
using Boxdll.BoxPostData;

namespace Boxdll.BoxOperation
{
    public sealed class BoxCreateFile
    {

        public HttpResponse CreateFolder<T>(T t, string fileInfo, string folderName)
        {
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box Create Folder token is null");
                return null;
            }

            var creteParentFolderId = "";
            // Only null, "root" and "/" are mapped to "0" here; an empty string is sent as the
            // parent id unchanged.
            if (fileInfo == null || fileInfo == "root" || fileInfo == "/")
            {
                creteParentFolderId = "0";
            }
            else
            {
                creteParentFolderId = fileInfo;
            }
            var bu = new BoxUtilities();
            var url = bu.CreateUrl();
            var bpd = new BoxPD();
            var postdata = bpd.CreatePostData(creteParentFolderId, folderName);

            var httpReq = new HttpReqNetClient(url, "POST");
            httpReq.TimeOutSet(60000);
            httpReq.AddHead("Authorization", $"Bearer {access_token}");
            return httpReq.GetHttpResponse(postdata);
        }
    }
}
