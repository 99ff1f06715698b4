/*
 * Moves one Dropbox item into another folder under its current name. The source's FileId and a
 * destination path built from desId and FileName go through DropboxPD into a move_v2 request.
 * Returns the raw response, or null when the token is missing or the source is null or a root
 * alias.
 */
using CloudObject;
using HttpLib;
using ToolHelper.SysLog;
using DropBoxdll.DropboxUrl;
using DropBoxdll.DropboxPostData;

namespace DropBoxdll.DropBoxOperation
{
    /// <summary>
    /// 移动文件
    /// </summary>
    public sealed class DropBoxMoveFile
    {
        public HttpResponse MovingFile<T>(T t, FileInformation src, string desId)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("DropBox move file token is empty");
                return null;
            }
            if (src == null || src.FileId == "/" || src.FileId == "root" || src.FileId == "0")
            {
                LogMessager.WriteInfo("DropBox move file src is empty");
                return null;
            }

            string targetPath = "";

            // Root aliases give "/a.txt" for FileName "a.txt", and "/docs" gives "/docs/a.txt". An
            // empty desId also ends as "/a.txt" through the else branch.
            if (desId == "root" || desId == "/" || desId == "0")
            {
                targetPath = "/" + src.FileName;
            }
            else
            {
                targetPath = desId + "/" + src.FileName;
            }

            DropboxUtilities utilities = new DropboxUtilities();
            var url = utilities.MoveUrl();

            DropboxPD pd = new DropboxPD();
            var post_data = pd.MovePostData(src.FileId, targetPath);

            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.ContentType("application/json");
            http.TimeOutSet(10000);
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));

            return http.GetHttpResponse(post_data);
        }
    }
}
