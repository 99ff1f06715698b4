/*
 * Creates a Dropbox folder under a parent path and returns the raw response, or null with a log
 * entry when the token is missing. The token comes in as the generic argument, and the folder name
 * passes through FileNameTool.GetValidFileName before being joined under the parent. DropboxPD
 * turns the resulting path into the JSON body that is posted to the create-folder URL.
 */
using CloudObject;
using HttpLib;
using ToolHelper.SysLog;
using DropBoxdll.DropboxUrl;
using DropBoxdll.DropboxPostData;
using ToolHelper.FileNameTools;

namespace DropBoxdll.DropBoxOperation
{
    /// <summary>
    /// Create folders under the specified file ID
    /// </summary>
    public sealed class DropBoxCreateFile
    {
        public HttpResponse CreateFolder<T>(T t, string fileID, string folderName)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("DropBox Create Folder token is null");
                return null;
            }
            string targetPath = "";

            string name = FileNameTool.GetValidFileName(folderName);

            // Parent "root", "" or "/" all give "/Reports" for name "Reports"; a parent such as
            // "/a" gives "/a/Reports".
            if (fileID == "root" || fileID == "" || fileID == "/")
            {
                targetPath = "/" + name;
            }
            else
            {
                targetPath = fileID + "/" + name;
            }

            DropboxUtilities utilities = new DropboxUtilities();
            var url = utilities.CreateUrl();

            DropboxPD pd = new DropboxPD();
            var post_data = pd.CreatePostData(targetPath);
            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.TimeOutSet(10000);
            http.ContentType("application/json");
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));

            return http.GetHttpResponse(post_data);
        }
    }
}
