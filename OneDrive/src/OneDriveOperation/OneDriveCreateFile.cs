using HttpLib;
using OneDrive.OneDriveUrl;
using OneDrive.OnedriveModel;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace OneDrive.OneDriveOperation
{
    public sealed class OneDriveCreateFile
    {
        /// <summary>
        /// 在上级目录下创建文件夹，成功返回 Created 及文件夹信息
        /// </summary>
        public HttpResponse CreateFolder<T>(T t, string parentId, string folderName)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive create folder token is null");
                return null;
            }
            // Null, "" and "/" all mean the drive root, addressed by the "root" alias.
            if (string.IsNullOrEmpty(parentId) || parentId == "/")
            {
                parentId = "root";
            }
            var helper = new OneDriveUtilities();
            // The empty FolderData is the folder facet, which makes the new child a folder instead
            // of a file.
            var folder = new OneDriveCreateFolderRequest { name = folderName, folder = new FolderData() };
            var request = new HttpReqNetClient(helper.ChildrenUrl(parentId), "POST");
            request.TimeOutSet(10000);
            request.ContentType("application/json");
            request.AddHead("Authorization", string.Format("Bearer {0}", token));
            return request.GetHttpResponse(SerializerHelper.SerializerObject(folder));
        }
    }
}
