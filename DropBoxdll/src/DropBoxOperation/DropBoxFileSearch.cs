/*
 * Lists and searches Dropbox content, with each method returning the raw HttpResponse, or null
 * when the token is missing. SearchFile lists one folder a page at a time, switching from
 * list_folder to list_folder/continue once a cursor is supplied. SearchFileText runs a keyword
 * search paged by a numeric start offset. SearchList lists a folder with no limit and with media
 * and sharing details, and SearchInfo sends that same body to get_metadata for one item. URLs come
 * from DropboxUtilities and JSON bodies from DropboxPD.
 */
using HttpLib;
using ToolHelper.SysLog;
using DropBoxdll.DropboxUrl;
using DropBoxdll.DropboxPostData;

namespace DropBoxdll.DropBoxOperation
{
    /// <summary>
    /// Get a list of files under the specified file ID
    /// </summary>
    public sealed class DropBoxFileSearch
    {
        public HttpResponse SearchFile<T>(T t, string fileId, int limit = 10, string next_page_token = null)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("DropBox Search text folder token is null.");
                return null;
            }
            // The aliases "root", "/" and "0" become the empty path, which the listing calls use
            // for the top folder.
            if (fileId == "root" || fileId == "/" || fileId == "0")
            {
                fileId = "";
            }
            DropboxUtilities utilities = new DropboxUtilities();
            string url = "";

            DropboxPD pd = new DropboxPD();
            string post_data = "";
            // A first call sends path and limit; a later call sends only the cursor, so fileId and
            // limit are ignored once next_page_token is set.
            if (string.IsNullOrEmpty(next_page_token))
            {
                url = utilities.SearchUrl();
                post_data = pd.SearchPostData(fileId, limit);
            }
            else
            {
                url = utilities.SearchUrlContinue();
                post_data = pd.SearchPostDataContinue(next_page_token);
            }
            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            // These requests declare charset=utf-8, unlike the other operations, which send plain
            // application/json.
            http.ContentType("application/json; charset=utf-8");
            http.TimeOutSet(10000);
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));

            return http.GetHttpResponse(post_data);
        }
        /// <summary>
        /// Search search by file keyword
        /// </summary>
        /// <param name="t"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public HttpResponse SearchFileText<T>(T t, string text, int limit = 10, string next_page_token = null)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("DropBox Search folder token is null.");
                return null;
            }

            DropboxUtilities utilities = new DropboxUtilities();
            // Text search does not map root aliases; DropboxPD always searches from the empty
            // path.
            var url = utilities.SearchTextUrl();
            DropboxPD pd = new DropboxPD();
            // The page token here is a numeric offset: it defaults to "0" and is parsed with
            // Int64.Parse in SearchTextPostDataContinue, so a non-numeric value throws
            // FormatException.
            if (string.IsNullOrEmpty(next_page_token))
            {
                next_page_token = "0";
            }
            var post_data = pd.SearchTextPostDataContinue(text, limit, next_page_token);
            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.ContentType("application/json; charset=utf-8");
            http.TimeOutSet(10000);
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));

            return http.GetHttpResponse(post_data);
        }
        /// <summary>
        /// Query folder file list
        /// </summary>
        /// <param name="t"></param>
        /// <param name="folderid"></param>
        /// <returns></returns>
        public HttpResponse SearchList<T>( T t, string folderid)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("DropBox Search Traverse token is null.");
                return null;
            }
            if (folderid == "root" || folderid == "/" || folderid == "0")
            {
                folderid = "";
            }
            DropboxUtilities utilities = new DropboxUtilities();
            var url = utilities.SearchUrl();

            DropboxPD pd = new DropboxPD();
            // SearchTraverse has no limit field, so page size is left to the server.
            var post_data = pd.SearchTraverse(folderid);
            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.ContentType("application/json; charset=utf-8");
            http.TimeOutSet(10000);
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));

            return http.GetHttpResponse(post_data);
        }

        /// <summary>
        /// Query the FILEID file details
        /// </summary>
        /// <returns></returns>
        public HttpResponse SearchInfo<T>(T t, string folderid)
        {
            string accessToken = t as string;
            if (string.IsNullOrEmpty(accessToken))
            {
                LogMessager.WriteInfo("DropBox Search Traverse token is null.");
                return null;
            }
            // get_metadata receives the same traversal body as SearchList, with the root aliases
            // mapped to an empty path here as well.
            if (folderid == "root" || folderid == "/" || folderid == "0")
            {
                folderid = "";
            }
            DropboxUtilities utilities = new DropboxUtilities();
            var url = utilities.SearchFileInfo();

            DropboxPD pd = new DropboxPD();
            var post_data = pd.SearchTraverse(folderid);
            HttpReqNetClient http = new HttpReqNetClient(url, "POST");
            http.ContentType("application/json; charset=utf-8");
            http.TimeOutSet(10000);
            http.AddHead("Authorization", string.Format("Bearer {0}", accessToken));

            return http.GetHttpResponse(post_data);
        }
    }
}
