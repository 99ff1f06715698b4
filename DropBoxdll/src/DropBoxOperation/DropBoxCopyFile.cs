/*
 * Copies a Dropbox item to a new location. The token arrives as the generic argument, and the
 * destination folder and name are joined into one path. DropboxPD builds the JSON body, which is
 * posted with a bearer header to the copy URL from DropboxUtilities. The raw HttpResponse is
 * returned, or null when the token is missing.
 */
using CloudObject;
using HttpLib;
using ToolHelper.SysLog;
using DropBoxdll.DropboxUrl;
using DropBoxdll.DropboxPostData;

namespace DropBoxdll.DropBoxOperation
{
    /// <summary>
    /// Copy a folder
    /// </summary>
    public class DropBoxCopyFile
    {
        public HttpResponse CopyFile<T>(T t, string src, string des, string name)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("Dropbox Copy file token is null.");
                return null;
            }
            // Root aliases collapse to "/", so name "a.txt" gives "/a.txt"; any other folder such
            // as "/docs" gives "/docs/a.txt".
            if (des == "root" || des == "")
            {
                des = "/";
            }
            if (des == "/")
            {
                des = string.Format("{0}{1}", des, name);
            }
            else
            {
                des = string.Format("{0}/{1}", des, name);
            }
            DropboxUtilities  dropboxUtilities = new DropboxUtilities ();
            var url = dropboxUtilities.CopyUrl();

            DropboxPD pd = new DropboxPD();
            var post_data = pd.CopyPostData(src, des);
            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.TimeOutSet(10000);
            http.ContentType("application/json");
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));
            return http.GetHttpResponse(post_data);
        }
    }
}
