using CloudObject;
using HttpLib;
using OneDrive.OneDriveUrl;
using OneDrive.OnedriveModel;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace OneDrive.OneDriveOperation
{
    public sealed class OneDriveFileMove
    {
        /// <summary>
        /// 移动文件（夹）到目标文件夹，成功返回 OK 及移动后的文件信息
        /// </summary>
        public HttpResponse MovingFile<T>(T t, FileInformation source, string des)
        {
            var token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Onedrive move file token is null");
                return null;
            }
            var helper = new OneDriveUtilities();
            // The new parentReference.id moves the item. The current name is sent back, so it
            // keeps its name in the target folder.
            var move = new OneDriveMoveFile { parentReference = new MoveFileParentName { id = des }, name = source.FileName };
            var request = new HttpReqNetClient(helper.ItemUrl(source.FileId), "PATCH");
            request.TimeOutSet(10000);
            request.ContentType("application/json");
            request.AddHead("Authorization", string.Format("Bearer {0}", token));
            return request.GetHttpResponse(SerializerHelper.SerializerObject(move));
        }
    }
}
