using AnyTrans_for_Cloud.iCloud.Model;
using AnyTrans_for_Cloud.Model.CloudDetail;
using System.Collections.Generic;

namespace AnyTrans_for_Cloud.iCloud
{
    /// <summary>
    /// 交给 iCloudClient.iCloudDriverOperationManager 的一次操作
    /// </summary>
    public class iCloudOperationInfo
    {
        public iCloudOperatType operateType { get; set; }
        /// <summary>
        /// Folder name for CreateFolder; file name for UploadPrepare and UploadUpdate.
        /// </summary>
        public string operatename { get; set; }
        /// <summary>
        /// Read only by UploadPrepare.
        /// </summary>
        public long operatefilesize { get; set; }
        /// <summary>
        /// 新建文件夹的父文件夹 drivewsid
        /// </summary>
        public string drivewsid { get; set; }
        /// <summary>
        /// Read only by UploadStart, as the upload target.
        /// </summary>
        public string prepareurl { get; set; }
        /// <summary>
        /// 上传的文件(夹)；移动时为目标文件夹
        /// </summary>
        public CloudDetailEntityModel operateEntity { get; set; }
        /// <summary>
        /// 上传文件夹时当前文件的本地路径
        /// </summary>
        public string uploadfoldertemppath { get; set; }
        /// <summary>
        /// Read, together with documentid and parentid, only by UploadUpdate.
        /// </summary>
        public DriveUploadCompleteModel uploadresult { get; set; }
        public string documentid { get; set; }
        /// <summary>
        /// 上传到的父文件夹 docwsid
        /// </summary>
        public string parentid { get; set; }
        /// <summary>
        /// 删除、移动的项
        /// </summary>
        public List<CloudDetailEntityModel> operateItems { get; set; }
    }
}
