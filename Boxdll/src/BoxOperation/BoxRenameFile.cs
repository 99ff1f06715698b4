/*
 * Renames a Box file or folder by sending PUT to the item's URL with a JSON body holding only the
 * new name. The token, the id and the new name are checked first, and the root id "0" is rejected.
 */
using Boxdll.BoxUrl;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using HttpLib;
using ToolHelper.FileNameTools;
using Boxdll.BoxPostData;

namespace Boxdll.BoxOperation
{
    public sealed class BoxRenameFile
    {
        /// <summary>
        /// 发起重命名请求
        /// </summary>
        /// <param name="t"></param>
        /// <param name="fileInfo"></param>
        /// <param name="newName"></param>
        /// <param name="isFolder"></param>
        /// <returns></returns>
        public HttpResponse RenameFile<T>(T t, string fileInfo, string newName,bool isFolder)
        {
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("BoxDll rename folder token is null.");
                return null;
            }
            if (string.IsNullOrEmpty(fileInfo) || fileInfo == "0")
            {
                LogMessager.WriteInfo("rename BoxDll folder source file is null or root.");
                return null;
            }
            if (string.IsNullOrEmpty(newName))
            {
                LogMessager.WriteInfo("rename Box folder new name is null");
                return null;
            }
            // The name goes through GetValidFileName before it is serialised, so Box receives that
            // result rather than the raw newName.
            newName = FileNameTool.GetValidFileName(newName);
            var bu = new BoxUtilities();
            var url = "";
            // The move URLs are reused, since the same item URL serves both moves and renames;
            // RenameFolderUrl and RenameFileUrl build identical strings.
            if (isFolder)
            {
                url = bu.MoveFoldderUrl(fileInfo);
            }
            else
            {
                url = bu.MoveFileUrl(fileInfo);
            }
            var bpd = new BoxPD();
            var postdata  = bpd.RenamePostData(newName);

            var httpReq = new HttpReqNetClient(url, "PUT");
            httpReq.TimeOutSet(10000);
            httpReq.AddHead("Authorization", $"Bearer {access_token}");
            return httpReq.GetHttpResponse(postdata);

        }
    }
}
