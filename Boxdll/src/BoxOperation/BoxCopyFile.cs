/*
 * Sends a Box copy request for one file or folder. The token passed as T is checked, and the
 * destination is mapped to the root id when it is empty or a root alias. BoxUtilities then builds
 * the URL from the source id, and BoxPD builds a JSON body holding the destination parent id. The
 * POST goes out with a bearer header.
 */
using HttpLib;
using ToolHelper.Serializa;
using Boxdll.BoxUrl;
using ToolHelper.SysLog;
using Boxdll.BoxPostData;

namespace Boxdll.BoxOperation
{
    public class BoxCopyFile
    {
        /// <summary>
        /// 发起请求复制文件（夹）
        /// </summary>
        /// <param name="t"></param>
        /// <param name="src"></param>
        /// <param name="des"></param>
        /// <param name="name"></param>
        /// <param name="isFolder"></param>
        /// <returns></returns>
        public HttpResponse CopyFile<T>(T t, string src,string des,string name, bool isFolder)
        {
            // The token is only usable when t is a non-empty string; any other type becomes null
            // after the cast, and the method returns null without sending anything.
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box : token is null.");
                return null;
            }
            // Empty, "root" and "/" all mean the top folder, which Box addresses as id "0".
            if (string.IsNullOrEmpty(des) || des == "root" || des == "/")
            {
                des = "0";
            }
            var bu = new BoxUtilities();
            var copyUrl = bu.CopyfileUrl(src,isFolder);

            var bpd = new BoxPD();
            var postdata = bpd.CopyPostData(des);

            var httpReq = new HttpReqNetClient(copyUrl, "POST");
            httpReq.TimeOutSet(60000);
            httpReq.AddHead("Authorization", $"Bearer {access_token}");
            return httpReq.GetHttpResponse(postdata);
        }

    }
}
