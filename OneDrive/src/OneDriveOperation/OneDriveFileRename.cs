using HttpLib;
using OneDrive.OneDriveUrl;
using OneDrive.OnedriveModel;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace OneDrive.OneDriveOperation
{
    public sealed class OneDriveFileRename
    {
        /// <summary>
        /// 重命名文件（夹），成功返回 OK 及新的文件信息
        /// </summary>
        public HttpResponse ReNameFile<T>(T t, string fileId, string newName)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive rename file token is null");
                return null;
            }
            var helper = new OneDriveUtilities();
            // Only name is sent, so the parent and other properties stay as they are.
            var postData = SerializerHelper.SerializerObject(new OneDriveRenameFile { name = newName });
            var request = new HttpReqNetClient(helper.ItemUrl(fileId), "PATCH");
            request.TimeOutSet(10000);
            request.ContentType("application/json");
            request.AddHead("Authorization", string.Format("Bearer {0}", token));
            return request.GetHttpResponse(postData);
        }
    }
}
