/*
 * Copies one file or folder into a destination folder by sending a POST to the copyfile or
 * copyfolder URL built by PCloudUtilities. It returns the raw response, or null when the token is
 * empty.
 */
using HttpLib;

namespace PClouddll.PCloudOperation
{
    /// <summary>
    /// pCloud 文件夹或文件复制
    /// </summary>
    public class PcloudFileCopy
    {
        /// <summary>
        /// pCloud 文件夹或文件复制
        /// </summary>
        /// <param name="src">源文件id</param>
        /// <param name="des">目标文件夹id</param>
        /// <param name="isFolder">true表示文件夹，false表示文件</param>
        /// <returns></returns>
        public HttpResponse CopyFile<T>(T t, string src, string des, bool isFolder)
        {
            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                ToolHelper.SysLog.LogMessager.WriteInfo("pcloud : token is null.");
                return null;
            }
            // Empty, "root" and "/" destinations become folder id "0"; src goes into the URL
            // exactly as given.
            if (string.IsNullOrEmpty(des) || des == "root" || des == "/")
            {
                des = "0";
            }
            PCloudUrl.PCloudUtilities p = new PCloudUrl.PCloudUtilities();
            HttpReqNetClient client = new HttpReqNetClient(p.CopyFile(src, des, isFolder), "POST");
            client.TimeOutSet(10000);
            client.AddHead("Authorization", string.Format("Bearer {0}", token));
            return client.GetHttpResponse("");
        }
    }
}
