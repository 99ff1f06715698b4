using AnyTrans_for_Cloud.iCloud.Operation;
using AnyTrans_for_Cloud.Model.CloudDetail;
using System;

namespace AnyTrans_for_Cloud.iCloud
{
    public partial class iCloudClient
    {
        /// <summary>
        /// 按操作类型执行 iCloud Drive 操作，返回该操作的结果模型，失败为 null
        /// </summary>
        public object iCloudDriverOperationManager(iCloudOperationInfo operateInfo)
        {
            // Each case reads only the fields of operateInfo that its manager needs. Any operation
            // type not listed here returns null, just like a failed operation.
            switch (operateInfo.operateType)
            {
                case iCloudOperatType.CreateFolder:
                    return iCloudCreateFolderManager.CreateDriverFolderInfo(operateInfo.operatename, operateInfo.drivewsid, CreateNetClient(), currentdsid);
                case iCloudOperatType.Delete:
                    return iCloudDeleteManager.DeleteDriverItemsInfo(operateInfo.operateItems, webservicesdrivewsurl, clientId, currentdsid, CookieContainerData, cookie);
                case iCloudOperatType.Move:
                    return iCloudMoveManager.MoveFile(operateInfo.operateItems, operateInfo.operateEntity, webservicesdrivewsurl, clientId, currentdsid, CookieContainerData, cookie);
                case iCloudOperatType.UploadPrepare:
                    return iCloudUploadManager.UploadFilePrepare(operateInfo.operatename, operateInfo.operatefilesize, CreateNetClient(), webservicesdocwsurl, clientId, currentdsid);
                case iCloudOperatType.UploadStart:
                    return UploadStart(operateInfo);
                case iCloudOperatType.UploadUpdate:
                    return iCloudUploadManager.UpdateUploadFileStatus(operateInfo.uploadresult, operateInfo.documentid, operateInfo.parentid, operateInfo.operatename, timeZone, webservicesdocwsurl, CreateNetClient());
            }
            return null;
        }

        private object UploadStart(iCloudOperationInfo operateInfo)
        {
            CloudDetailEntityModel entity = operateInfo.operateEntity;
            // A non-empty uploadfoldertemppath marks a file that belongs to a folder upload. That
            // local path is uploaded instead of the entity's TransferSourcePath.
            bool isFolder = !string.IsNullOrEmpty(operateInfo.uploadfoldertemppath);
            // For a single file, TransferSize follows the bytes sent and progress is sent/total.
            // For a folder, TransferSize is left alone here and holds the bytes of earlier files,
            // so 400 done, 100 sent and a 1000 total gives 50.
            Action<long, long> progress = (total, sent) =>
            {
                if (!isFolder)
                {
                    entity.TransferSize = sent;
                }
                long totalSize = isFolder ? entity.TransferTotalSize : total;
                // A zero total skips the update, so the percentage never becomes infinite or NaN.
                if (totalSize > 0)
                {
                    entity.TransferProgress = Math.Round((isFolder ? entity.TransferSize + sent : sent) * 100.0 / totalSize, 2);
                }
            };
            return iCloudUploadManager.UploadFilesToDrive(operateInfo.prepareurl, isFolder ? operateInfo.uploadfoldertemppath : entity.TransferSourcePath, CookieContainerData, cookie, "", progress);
        }

        /// <summary>
        /// The cookie container is used when one exists; otherwise the plain cookie is used.
        /// </summary>
        private NetClient CreateNetClient()
        {
            if (CookieContainerData == null)
            {
                return new NetClient(cookie, "https://www.icloud.com", "https://www.icloud.com", "*/*", "text/plain", UserAgent);
            }
            return new NetClient(CookieContainerData, "https://www.icloud.com", "https://www.icloud.com", "*/*", "text/plain", UserAgent);
        }
    }
}
