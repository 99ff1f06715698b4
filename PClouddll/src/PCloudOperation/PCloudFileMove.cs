/*
 * Moves a file or folder into another folder by sending a GET to the renamefile or renamefolder
 * URL with a tofolderid parameter. src.IsFolder decides which URL is used. It returns the raw
 * response, or null when the token is empty or src is null.
 */
using HttpLib;
using CloudObject;

namespace PClouddll.PCloudOperation
{
    public sealed class PCloudFileMove
    {
        public HttpResponse MovingFile<T>(T t, FileInformation src, string des)
        {
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("Pcloud move file : token is empty");
                return null;
            }
            if (src == null)
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("Pcloud move file : src error");
                return null;
            }
            // "", "root" and "/" all mean the top folder, id "0".
            if (des == "" || des == "root" || des=="/")
            {
                des = "0";
            }
            string url = "";
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            if (src.IsFolder)
            {
                //文件夹
                url = p.MoveFolderUrl(src.FileId, des);
            }
            else
            {
                //文件
                url = p.MoveFileUrl(src.FileId, des);
            }
            HttpReqNetClient client = new HttpReqNetClient(url, "GET");
            client.TimeOutSet(10000);
            client.AddHead("Authorization", string.Format("Bearer {0}", token));
            return client.GetHttpResponse("");
        }
    }
}
