/*
 * Moves a Box file or folder under a new parent by sending PUT to the item's own URL with a JSON
 * body that names the parent id. src supplies both the item id and, through IsFolder, which
 * endpoint is used.
 */
using HttpLib;
using CloudObject;
using Boxdll.BoxUrl;
using ToolHelper.Serializa;
using ToolHelper.SysLog;
using Boxdll.BoxPostData;
using ToolHelper.FileNameTools;

namespace Boxdll.BoxOperation
{
    public sealed class BoxMoveFile
    {
        #region 移动文件

        /// <summary>
        /// 发起文件移动请求
        /// </summary>
        /// <param name="t"></param>
        /// <param name="src"></param>
        /// <param name="desId"></param>
        /// <returns></returns>
        public HttpResponse MovingFile<T>(T t,FileInformation src,string desId)
        {
            var access_token = t as string;
            if (string.IsNullOrEmpty(access_token))
            {
                LogMessager.WriteInfo("Box move file token is empty");
                return null;
            }
            if(src== null)
            {
                LogMessager.WriteInfo("Box move file src is empty");
                return null;
            }
            // desId is used as given: unlike the copy and create paths, "root" and "/" are not
            // mapped to "0" here, so the caller must pass a Box id.
            string parent = desId;
            var bu = new BoxUtilities();
            var url = "";
            if (src.IsFolder)
            {
                url = bu.MoveFoldderUrl(src.FileId);
            }
            else
            {
                url = bu.MoveFileUrl(src.FileId);
            }
            var bpd = new BoxPD();
            var postdata = bpd.MoveDataPostData(parent);

            // Box moves an item by updating its parent field, hence a PUT on the item URL rather
            // than a separate move endpoint.
            var httpReq = new HttpReqNetClient(url, "PUT");
            httpReq.TimeOutSet(10000);
            httpReq.AddHead("Authorization", $"Bearer {access_token}");
            return httpReq.GetHttpResponse(postdata);
        }
        #endregion
    }
}
