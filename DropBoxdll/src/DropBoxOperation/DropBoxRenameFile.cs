/*
 * Renames a Dropbox item in place by asking move_v2 to move it to a sibling path (RenameUrl points
 * to the same endpoint as MoveUrl). The sibling path keeps the parent folder and swaps the last
 * segment for the new name. Returns null for a missing token, an empty or "/" source, or an empty
 * new name.
 */
using CloudObject;
using HttpLib;
using System;
using System.Collections.Generic;
using ToolHelper.SysLog;
using DropBoxdll.DropboxUrl;
using DropBoxdll.DropboxPostData;


namespace DropBoxdll.DropBoxOperation
{
    /// <summary>
    /// Change file name
    /// </summary>
    public sealed class DropBoxRenameFile
    {
        public HttpResponse RenameFile<T>(T t, string fileInfo, string newName)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("DropBox rename token is null");
                return null;
            }
            if (string.IsNullOrEmpty(fileInfo) || fileInfo.Equals("/"))
            {
                LogMessager.WriteInfo("DropBox rename folder source file is null or root.");
                return null;
            }
            if (string.IsNullOrEmpty(newName))
            {
                LogMessager.WriteInfo("DropBox rename folder new name is null.");
                return null;
            }
            // Example: "/docs/old.txt" with "new.txt" gives oldName "old.txt" and count 6.
            // fileInfo.Remove(6) leaves "/docs/", so the target becomes "/docs/new.txt". newName
            // is reused to hold that full target path.
            var oldName = fileInfo.Substring(fileInfo.LastIndexOf('/') + 1);
            var count = fileInfo.LastIndexOf(oldName);
            newName = fileInfo.Remove(count) + newName;

            DropboxUtilities utilities = new DropboxUtilities();
            var url = utilities.RenameUrl();

            DropboxPD pd = new DropboxPD();
            var post_data = pd.RenamePostData(fileInfo, newName);
            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.ContentType("application/json");
            http.TimeOutSet(10000);
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));

            return http.GetHttpResponse(post_data);
        }
    }
}
