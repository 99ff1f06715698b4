/*
 * Renames a file or folder by id with a POST to renamefile or renamefolder. PCloudUtilities
 * percent-encodes the new name into the toname query parameter. It returns the raw response, or
 * null when the token, the id or the new name is missing.
 */
using HttpLib;

namespace PClouddll.PCloudOperation
{
    /// <summary>
    /// pcloud 重命名 文件夹 或 文件
    /// </summary>
    public sealed class PCloudFileRename
    {
        /// <summary>
        /// 文件或文件夹重命名
        /// </summary>
        /// <param name="fileInfo">文件名或文件id</param>
        /// <param name="newName">新文件名</param>
        /// <param name="isFolder">true表示文件夹</param>
        /// <returns></returns>
        public HttpResponse ReNameFile<T>(T t,string fileInfo, string newName,bool isFolder )
        {
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("Pcloud rename : token is empty");
                return null;
            }
            // Unlike create and search, "root" and "/" are not mapped to "0" here, so they pass
            // this check and are sent as the id.
            if (string.IsNullOrEmpty(fileInfo) || fileInfo=="0")
            {
                //根目录
                ToolHelper.SysLog.LogMessager.WriteInfo("pCloud rename : fileInfo is null");
                return null;
            }
            if (string.IsNullOrEmpty(newName))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("pcloud rename : newname is empty");
                return null;
            }
            string url = "";
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            // isFolder must match the id, because it picks the folderid or fileid parameter and
            // the matching endpoint.
            if (isFolder)
            {
                //文件夹
                url = p.RenameFolderUrl(fileInfo, newName);
            }
            else
            {
                //文件
                url = p.RenameFileUrl(fileInfo, newName);
            }
            HttpReqNetClient client = new HttpReqNetClient(url, "POST");
            client.TimeOutSet(10000);
            client.ContentType("application/json");
            // The scheme word is the lower-case "bearer" here, while the other operations send
            // "Bearer".
            client.AddHead("Authorization", string.Format("bearer {0}", token));
            return client.GetHttpResponse("");
        }
    }
}
