using System.Collections.Generic;

namespace AnyTrans_for_Cloud.iCloud.Model
{
    /// <summary>
    /// iCloud Drive 文件
    /// </summary>
    public class IMBiCloudDriveFileEntity
    {
        /// <summary>
        /// Same fields as iCloudDriveItem, without serializer attributes. Drivewsid is the id used
        /// by drivews calls such as createFolders, and Docwsid is used as the parent id in docws
        /// updates.
        /// </summary>
        public string Drivewsid { get; set; }
        public string Docwsid { get; set; }
        public string Zone { get; set; }
        public string Name { get; set; }
        public string Etag { get; set; }
        public string ParentId { get; set; }
        public string DateModified { get; set; }
        public long Size { get; set; }
        public string Extension { get; set; }
        /// <summary>
        /// 小写的类型: file, folder, app_library
        /// </summary>
        public string Type { get; set; }
    }

    /// <summary>
    /// iCloud Drive 文件夹及其子项
    /// </summary>
    public class IMBiCloudDriveFolderEntity : IMBiCloudDriveFileEntity
    {
        /// <summary>
        /// Kept as the raw string the service returns, matching iCloudDriveItem.maxDepth.
        /// </summary>
        public string MaxDepth { get; set; }
        public int NumberOfItems { get; set; }
        public List<IMBiCloudDriveFileEntity> FileItemsList { get; set; }
    }
}
