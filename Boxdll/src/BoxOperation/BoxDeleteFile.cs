/*
 * Deletes a file or folder on Box by id with a DELETE request. It returns null without a request
 * when the token is not a non-empty string, when the id is null, or when the id is "0", the root
 * folder.
 */
using HttpLib;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using Boxdll.BoxUrl;

namespace Boxdll.BoxOperation
{
    public sealed class BoxDeleteFile
    {
        /// <summary>
        /// 发起删除文件或者文件夹请求
        /// </summary>
        /// <param name="t"></param>
        /// <param name="fileInfo"></param>
        /// <param name="isFolder"></param>
        /// <returns></returns>
        public HttpResponse DeleteFileOrFolder<T>(T t,string fileInfo,bool isFolder)
        {
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box delete file token is null.");
                return null;
            }
            if (fileInfo == null)
            {
                LogMessager.WriteInfo("Box delete file token is null.");
                return null;
            }
            // Only the literal "0" is blocked; "root" and "/" are not mapped here and reach the
            // URL unchanged.
            if (fileInfo == "0")
            {
                LogMessager.WriteInfo("Box delete file id is root.");
                return null;
            }
            var bu = new BoxUtilities();
            var url = "";
            // Folders and files have separate endpoints, so isFolder must match the item or Box
            // will not find it under that id.
            if (isFolder)
            {
                url = bu.DeleteFolderUrl(fileInfo);
            }
            else
            {
                url = bu.DeleteFileUrl(fileInfo);
            }
           var httpReq = new HttpReqNetClient(url, "DELETE");
            httpReq.TimeOutSet(10000);
            httpReq.AddHead("Authorization", $"Bearer {access_token}");
            // A DELETE carries no body, so an empty string is passed as the payload.
            return httpReq.GetHttpResponse("");
        }

        
    }
}
