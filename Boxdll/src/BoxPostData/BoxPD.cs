/*
 * Serialises the JSON request bodies used by the Box operations: a parent reference for create,
 * copy, move and upload, and a name for create, rename and upload. Each method fills a model
 * object from Boxdll.BoxModel and turns it into a string. Create uses JavaScriptSerializer
 * directly; the others use SerializerHelper.
 */
using System.Web.Script.Serialization;
using Boxdll.BoxModel;
using ToolHelper.Serializa;

namespace Boxdll.BoxPostData
{
    public sealed class BoxPD
    {
        public string CreatePostData(string fileId, string folderName )
        {
            var father = new CreateParent();
            father.id = fileId;
            var postData = new PostData();
            postData.name = folderName;
            postData.parent = father;
            var jsonpostData = new JavaScriptSerializer();
            return jsonpostData.Serialize(postData);
        }
        /// <summary>
        /// Copy sets only the parent, leaving name at its default value in the model.
        /// </summary>
        public string CopyPostData(string des)
        {
            var postData = new PostData();
            var father = new CreateParent();
            father.id = des;
            postData.parent = father;
            return SerializerHelper.SerializerObject(postData);
        }

        public string MoveDataPostData(string newParent)
        {
            MoveToParent parent = new MoveToParent();
            parent.id = newParent;
            BoxMoveFiles move = new BoxMoveFiles();
            move.parent = parent;
            return SerializerHelper.SerializerObject(move);
        }

        /// <summary>
        /// 修改文件名称的post 数据
        /// </summary>
        /// <param name="newName"></param>
        /// <returns></returns>
        public string RenamePostData(string newName)
        {
            BoxNewname tnew = new BoxNewname();
            tnew.name = newName;
            return SerializerHelper.SerializerObject(tnew);
        }
        /// <summary>
        /// Builds the JSON describing an upload, naming the file and the id of the folder it goes
        /// into.
        /// </summary>
        public string UploadSmallFile(string parentId,string fileName)
        {
            var fileRequest = new BoxFormFileRequst();
            fileRequest.parent = new BoxParent();
            fileRequest.parent.id = parentId;
            fileRequest.name = fileName;
            return SerializerHelper.SerializerObject(fileRequest);
        }
    }
}
