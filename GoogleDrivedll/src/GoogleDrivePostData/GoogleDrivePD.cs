using System.Collections.Generic;
using GoogleDrivedll.GoogleDriveModel;
using ToolHelper.Serializa;

namespace GoogleDrivedll.GoogleDrivePostData
{
    /// <summary>
    /// google drive 请求的 json 数据
    /// </summary>
    public sealed class GoogleDrivePD
    {
        /// <summary>
        /// 获取上传url的数据：文件名和父文件夹
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string UploadData(string parentId, string fileName)
        {
            // The body is a name plus a one-element parents list; CopyData reuses this shape for
            // copies.
            GoogleDriveRequsetUploadUrlBean bean = new GoogleDriveRequsetUploadUrlBean();
            bean.parents = this.Parents(parentId);
            bean.Name = fileName;
            return SerializerHelper.SerializerObject(bean);
        }

        /// <summary>
        /// 创建文件夹的数据
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="folderName"></param>
        /// <returns></returns>
        public string CreateFolderData(string parentId, string folderName)
        {
            GoogleDriveRequesetFolder folder = new GoogleDriveRequesetFolder();
            // The folder mimeType is what makes this request create a folder rather than an empty
            // file.
            folder.mimeType = GoogleDriveUrl.GoogleDriveUtilities.FolderMimeType;
            folder.parents = this.Parents(parentId);
            folder.name = folderName;
            return SerializerHelper.SerializerObject(folder);
        }

        /// <summary>
        /// 复制文件的数据：新名称和目标文件夹
        /// </summary>
        /// <param name="des"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public string CopyData(string des, string name)
        {
            // A copy body has the same fields as an upload request, so it is built the same way.
            return this.UploadData(des, name);
        }

        /// <summary>
        /// 重命名的数据
        /// </summary>
        /// <param name="newName"></param>
        /// <returns></returns>
        public string RenameData(string newName)
        {
            RenameFileModel rename = new RenameFileModel();
            rename.name = newName;
            return SerializerHelper.SerializerObject(rename);
        }

        /// <summary>
        /// 根目录为 root
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        private List<string> Parents(string parentId)
        {
            // An empty or "/" parent means the drive root, sent as "root". Example: "/" becomes
            // ["root"], "abc" becomes ["abc"].
            if (string.IsNullOrEmpty(parentId) || parentId == "/")
            {
                parentId = "root";
            }
            return new List<string> { parentId };
        }
    }
}
