/*
 * Copies iCloud Drive files and folders into a target iCloud Drive folder by passing each one
 * through a local temporary directory. Each selected item is first downloaded to the PC and then
 * uploaded under targetModel through iCloudUploadFile. A file gets a download URL from the
 * account's client and is fetched by iCloudDownloadFile. A folder is first expanded by the view
 * model's RecurveGetiCloudData, which fills a flat list and a total size before the folder
 * download. Each item yields one status entry, "ok" or "failed", in the order of copyItems, and
 * the temporary directory is deleted after the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ToolHelper.SysLog;
using AnyTrans_for_Cloud.iCloud.Model;
using ToolHelper.Serializa;
using AnyTrans_for_Cloud.Model.CloudDetail;
using ToolHelper.FileNameTools;
using GoogleTracing;
using AnyTrans_for_Cloud.Utilities.Caches;
using AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel;
using AnyTrans_for_Cloud.iCloud.Tools;
using ToolHelper.Common;

namespace AnyTrans_for_Cloud.iCloud.Operation
{
    public class iCloudCopyManager
    {
        /// <summary>
        /// A failure on one item does not stop the loop or throw; it only produces a "failed"
        /// entry. icloudDetailVM supplies the account client used for both the download and the
        /// upload.
        /// </summary>
        public static iCloudRenameGetItemsData CopyiCloudDriveFile(List<CloudDetailEntityModel> copyItems,CloudDetailEntityModel targetModel,iCLoudDriveDetailViewModel icloudDetailVM)
        {
            iCloudRenameGetItemsData resultData = new iCloudRenameGetItemsData();
            // Every item is downloaded under this one temporary root, so local copies pile up
            // there until the whole loop has finished.
            string downloadTempPath = CommonTools.GetDownlaodTempDataPath();
            List<iCloudRenameGetData> itemsData = new List<iCloudRenameGetData>();
            foreach (CloudDetailEntityModel copyModel in copyItems)
            {
                // Preset to the reported size so a file transfer has a total; for folders this is
                // replaced below by the recursively summed size.
                copyModel.TransferTotalSize = copyModel.FileSize;
                iCloudRenameGetData item = null;
                bool isDownlaod = false;
                if (!copyModel.IsFolder)
                {
                    string downloadurl = "";
                    try
                    {
                        // Any exception while getting the URL is swallowed and treated as an empty
                        // URL, which leaves isDownlaod false and records the item as failed.
                        downloadurl = icloudDetailVM.icloudAccount.ICloudClient.DownloadiCloudDrive(copyModel.Docwsid, copyModel.Zone);
                        copyModel.TransferSourcePath = downloadurl;
                    }
                    catch (Exception)
                    {
                        downloadurl = "";
                    }
                    if (!string.IsNullOrEmpty(downloadurl))
                    {
                        // Files are downloaded straight into the temporary root, while each folder
                        // gets its own subdirectory named through FileNameTool.GetValidFileName.
                        copyModel.TargetToPCPath = downloadTempPath;
                        iCloudDownloadFile download = new iCloudDownloadFile();
                        // .Result blocks this thread until the asynchronous download completes, so
                        // the upload below only begins once the local copy exists.
                        isDownlaod = download.DownloadToPC(copyModel, icloudDetailVM.icloudAccount.ICloudClient.CookieContainerData, true).Result;
                    }
                }
                else
                {
                    // With no view model the folder cannot be expanded, so it is skipped and
                    // reported as failed.
                    if (icloudDetailVM != null)
                    {
                        //get icloud all folder data
                        string tempPath = Path.Combine(downloadTempPath, FileNameTool.GetValidFileName(copyModel.FileName));
                        copyModel.TargetToPCPath = tempPath;
                        List<CloudDetailEntityModel> folderList = new List<CloudDetailEntityModel>();
                        long folderSize = 0;
                        // Fills folderList with the folder's descendants mapped under tempPath and
                        // adds their sizes into folderSize through the ref argument; for example,
                        // children of 10 and 20 bytes give a total of 30.
                        icloudDetailVM.RecurveGetiCloudData(copyModel, folderList, tempPath, ref folderSize);
                        copyModel.TransferTotalSize = folderSize;
                        iCloudDownloadFile download = new iCloudDownloadFile();
                        isDownlaod = download.DownloadFolderToPC(copyModel, folderList, icloudDetailVM.icloudAccount.ICloudClient.CookieContainerData, true).Result;
                    }
                }
                if (isDownlaod)
                {
                    bool isUpload = false;
                    copyModel.TargetiCloudDriveModel = targetModel;
                    // The uploader reads TransferSourcePath, so it is repointed here from the
                    // download URL to the local copy.
                    copyModel.TransferSourcePath = copyModel.TargetToPCPath;
                    if (!copyModel.IsFolder)
                    {
                        //upload file
                        iCloudUploadFile uploadFile = new iCloudUploadFile(icloudDetailVM.icloudAccount.ICloudClient);
                        // Passing true makes the uploader attach the result under
                        // TargetiCloudDriveModel and leave status text, analytics and finished
                        // notices to this caller.
                        isUpload = uploadFile.UploadFileToiCloudDrive(copyModel, true);
                    }
                    else
                    {
                        //upload folder
                        iCloudUploadFile uploadFile = new iCloudUploadFile(icloudDetailVM.icloudAccount.ICloudClient);
                        isUpload = uploadFile.UploadFolderToiCloudDrive(copyModel, true);
                    }
                    if (isUpload)
                    {
                        item = CrateCopyItemResult(true);
                    }
                    else
                    {
                        item = CrateCopyItemResult(false);
                    }
                }
                else
                {
                    item = CrateCopyItemResult(false);
                }
                itemsData.Add(item);
            }
            resultData.items = itemsData;
            // Removes all local copies at once after every item has been handled, whether or not
            // it succeeded.
            CommonTools.DeleteFolder(downloadTempPath);
            return resultData;
        }

        /// <summary>
        /// The default argument makes a call without a flag produce a "failed" entry.
        /// </summary>
        private static iCloudRenameGetData CrateCopyItemResult(bool isSuccess = false)
        {
            iCloudRenameGetData resultData = new iCloudRenameGetData();
            if (isSuccess)
            {
                resultData.status = "ok";
            }
            else
            {
                resultData.status = "failed";
            }
            return resultData;
        }
   
    }
}
