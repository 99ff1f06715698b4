/*
 * Finds thumbnails for cloud file entries. It first checks a local image cache that is indexed in
 * a database. If nothing usable is cached, it either asks the cloud service for a ready-made
 * thumbnail or downloads the file and shrinks it. Cached images sit in a per-account, per-cloud
 * folder and are named by a stored image name plus "_" and the size enum name; a database row maps
 * a lookup ID to that image name. Supported clouds get thumbnails straight from
 * CloudManager.GetThumbnails. Image and video files on other clouds are downloaded through
 * CloudManager.Start, and a CloudFinish handler turns each one into three cached sizes. A
 * lock-guarded counter keeps that handler subscribed only while such downloads are pending.
 */
using System;
using System.Linq;
using ToolHelper.Common;
using System.IO;
using CloudManagerment;
using Clouder;
using ToolHelper.SysLog;
using System.Windows;
using ToolHelper.DataBase;
using AnyTrans_for_Cloud.iCloud;
using AnyTrans_for_Cloud.iCloud.Tools;
using CloudObject;
using ToolHelper.FileNameTools;
using AnyTrans_for_Cloud.Model.CloudDetail;
using CloudObject.EventHandler;
using AnyTrans_for_Cloud.ViewModel;

namespace AnyTrans_for_Cloud.Utilities.Caches
{
    /// <summary>
    /// Callers normally share one instance through getInstence, so the pending-download counter and
    /// the event subscription are tracked in one place.
    /// </summary>
    public class CloudImageHelp
    {
        /// <summary>
        /// Signature of the notification raised after a background thumbnail download has updated
        /// an entity.
        /// </summary>
        public delegate void OnUpdateImageHandler(CloudDetailEntityModel cloudEntity);
        /// <summary>
        /// Raised inside the lock in CloudManager_DownLoadCloudFinish, after the entity's images
        /// are set and its cache row is written.
        /// </summary>
        public event OnUpdateImageHandler OnUpdateImageEvent;

        /// <summary>
        /// Static lock that guards the pending counter, the CloudFinish subscribe and unsubscribe,
        /// and the cache write in the finish handler.
        /// </summary>
        private static Object lockObject = new Object();
        /// <summary>
        /// Created lazily by getInstence on the first call.
        /// </summary>
        private static CloudImageHelp _instence = null;
        /// <summary>
        /// Set once in the constructor and left empty when no user info exists; the other methods
        /// read CloudManager.UserRealInfo.loginName directly.
        /// </summary>
        private string _accountName = "";
        /// <summary>
        /// Number of thumbnail downloads started by GetFileDetailInfo whose finish has not yet been
        /// handled. Going from 0 to 1 subscribes the finish handler, and dropping back to 0
        /// unsubscribes it.
        /// </summary>
        private int _pendingThumbnailCount = 0;

        public CloudImageHelp()
        {
            // Falls back to an empty name when no logged-in user info is present.
            _accountName = CloudManager.UserRealInfo != null ? CloudManager.UserRealInfo.loginName : "";
        }

        /// <summary>
        /// Returns the shared instance, constructing it on the first call.
        /// </summary>
        public static CloudImageHelp getInstence()
        {
            if (_instence == null)
            {
                _instence = new CloudImageHelp();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        /// <summary>
        /// 查询数据库，是否快速缩略图
        /// </summary>
        /// <param name="cloudDetail"></param>
        public CacheImageMode QueryCacheImage(CloudDetailEntityModel cloudDetail)
        {
            // A null entity gives null, the same result as "no cache row", so callers handle both
            // alike.
            if (cloudDetail == null)
            {
                return null;
            }
            string cloudID = cloudDetail.CloudIdentifyId;
            string fileID = cloudDetail.FileId;
            string cloudAccountName = CloudManager.UserRealInfo.loginName;
            // The key goes through GetQueryFileID so that HiDrive IDs match the hashed form stored
            // when the row was inserted.
            string queryFileIDBaseType = GetQueryFileID(cloudID, fileID);
            string cachePath = CommonTools.GetCacheCloudImagePath(cloudAccountName, cloudID);
            // A cache row is identified by the lookup ID, the account login name and the cloud ID
            // together.
            return CacheImageDB.getInstence().QueryCacheImage(queryFileIDBaseType, cloudAccountName, cloudID);
        }

        /// <summary>
        /// 获取文件缩略图
        /// </summary>
        /// <param name="cloudDetail"></param>
        /// <param name="thumbnailSize"></param>
        /// <param name="thumbnialData"></param>
        public int GetFileThumbnial(CloudDetailEntityModel cloudDetail, ThumbnailSize thumbnailSize, out byte[] thumbnialData)
        {
            // Return codes are 0 when data was found in the cache or fetched, -1 for a null entity
            // or a failed fetch, and -2 when the cloud type has no fast-thumbnail path.
            // thumbnialData is null unless 0 is returned.
            thumbnialData = null;
            if (cloudDetail == null)
            {
                return -1;
            }
            string cloudID = cloudDetail.CloudIdentifyId;
            string fileID = cloudDetail.FileId;
            string cloudAccountName = CloudManager.UserRealInfo.loginName;
            string cachePath = CommonTools.GetCacheCloudImagePath(cloudAccountName, cloudID);
            CacheImageMode tempCacheImage = QueryCacheImage(cloudDetail);
            if (tempCacheImage != null)
            {
                // Prefers the size-specific file, for example "<ImageName>_Medium", and falls back
                // to the unsuffixed full image that GetAppleDriveDetailInfo writes.
                string cacheImagePath = Path.Combine(cachePath, tempCacheImage.ImageName + "_" + thumbnailSize);
                if (!File.Exists(cacheImagePath))
                {
                    cacheImagePath = Path.Combine(cachePath, tempCacheImage.ImageName);
                }
                if (File.Exists(cacheImagePath))
                {
                    thumbnialData = ImageHelper.LocalImgByte(cacheImagePath);
                    return 0;
                }
            }

            // An existing image name is reused so the new file still matches the database row. A
            // new GUID in "N" format is 32 hex digits with no hyphens, which makes it safe as a
            // file name.
            string fileName = "";
            if (tempCacheImage != null)
            {
                fileName = tempCacheImage.ImageName;
            }
            else
            {
                fileName = Guid.NewGuid().ToString("N");
            }

            string suffix = GetFileSuffix(cloudDetail.FileExtension);
            //判断是否可以获取快速缩略图
            bool isCanFastThumbnail = false;
            // The same list of fast-thumbnail clouds appears in GetFileDetailInfo; if one is
            // changed, change the other to match.
            switch (cloudDetail.CloudType)
            {
                case CloudEnum.iCloud:
                case CloudEnum.Amazon:
                case CloudEnum.BaiduYun:
                case CloudEnum.Dropbox:
                case CloudEnum.GoogleDrive:
                case CloudEnum.OneDrive:
                case CloudEnum.HiDrive:
                case CloudEnum.Box:
                    {
                        isCanFastThumbnail = true;
                    }
                    break;
                default:
                    {
                        isCanFastThumbnail = false;
                    }
                    break;
            }

            if (isCanFastThumbnail)
            {
                // iCloud thumbnails are requested by ThumbnailURL instead of FileId. The database
                // key below still uses cloudDetail.FileId, so lookups stay tied to the file.
                if (cloudDetail.CloudType == CloudEnum.iCloud)
                {
                    fileID = cloudDetail.ThumbnailURL;
                }
                thumbnialData = CloudManager.GetThumbnails(cloudID, fileID, suffix, thumbnailSize);
                if (thumbnialData != null)
                {
                    string fileFullName = Path.Combine(cachePath, fileName + "_" + thumbnailSize);
                    ImageHelper.WriterImgByteToLocal(thumbnialData, fileFullName);
                    // A row is inserted only when none existed; an existing row already points at
                    // fileName. The format is always recorded as "JPEG", whatever the file suffix.
                    if (tempCacheImage == null)
                    {
                        string _queryFileID = GetQueryFileID(cloudID, cloudDetail.FileId);
                        CacheImageDB.getInstence().InsertCacheImage(fileName, _queryFileID, "JPEG", cloudAccountName, cloudID);
                    }
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -2;
            }
        }

        /// <summary>
        /// 获取文件的缩略图
        /// </summary>
        /// <param name="cloudDetail"></param>
        /// <param name="thumbnailSize"></param>
        public void GetFileDetailInfo(CloudDetailEntityModel cloudDetail, ThumbnailSize thumbnailSize)
        {
            // Null entities and folders get no thumbnail work at all.
            if (cloudDetail == null)
            {
                return;
            }
            if (cloudDetail.IsFolder)
            {
                return;
            }

            // Stays true unless a cached image was loaded successfully; when it stays true, the
            // fetch branch below runs.
            bool isReload = true;
            string cloudID = cloudDetail.CloudIdentifyId;
            string fileID = cloudDetail.FileId;
            string cloudAccountName = CloudManager.UserRealInfo.loginName;
            string queryFileID = GetQueryFileID(cloudID, fileID);
            string cachePath = CommonTools.GetCacheCloudImagePath(cloudAccountName, cloudID);

            // The cache lookup here is done directly rather than through QueryCacheImage.
            CacheImageMode tempCacheImage = CacheImageDB.getInstence().QueryCacheImage(queryFileID, cloudAccountName, cloudID);
            if (tempCacheImage != null)
            {
                // Only the size-suffixed file is checked here, so a cache that holds just the
                // unsuffixed full image counts as a miss and the thumbnail is fetched again.
                bool ret = CommonLoadedCacheImage(cloudDetail, cachePath, tempCacheImage.ImageName, thumbnailSize);
                if (ret)
                {
                    // CommonLoadedCacheImage sets LoadingThumb to true on success; it is reset to
                    // false here so the entity shows a completed load.
                    cloudDetail.LoadingThumb = false;
                    cloudDetail.LoadedThumbCompleted = true;
                    isReload = false; //加载成功不需要重新加载
                }
            }

            if (isReload)
            {
                bool isCanFastThumbnail = false;
                switch (cloudDetail.CloudType)
                {
                    case CloudEnum.iCloud:
                    case CloudEnum.Amazon:
                    case CloudEnum.BaiduYun:
                    case CloudEnum.Dropbox:
                    case CloudEnum.GoogleDrive:
                    case CloudEnum.OneDrive:
                    case CloudEnum.HiDrive:
                    case CloudEnum.Box:
                        {
                            isCanFastThumbnail = true;
                        }
                        break;
                    default:
                        {
                            isCanFastThumbnail = false;
                        }
                        break;
                }

                string fileName = "";
                if (tempCacheImage == null)
                {
                    fileName = Guid.NewGuid().ToString("N");
                }
                else
                {
                    fileName = tempCacheImage.ImageName;
                }
                if (isCanFastThumbnail)
                {
                    string suffix = GetFileSuffix(cloudDetail.FileExtension);

                    if (cloudDetail.CloudType == CloudEnum.iCloud)
                    {
                        fileID = cloudDetail.ThumbnailURL;
                    }

                    // suffix is the lower-case extension without its dot, as produced by
                    // GetFileSuffix.
                    byte[] thumData = CloudManager.GetThumbnails(cloudID, fileID, suffix, thumbnailSize);
                    if (thumData != null)
                    {
                        // The entity's icons are updated on the UI thread before the bytes are
                        // written to disk.
                        ConvertByteToThumImage(cloudDetail, thumData);

                        string fileFullName = Path.Combine(cachePath, fileName + "_" + thumbnailSize);
                        //保存文件图片
                        ImageHelper.WriterImgByteToLocal(thumData, fileFullName);
                        if (tempCacheImage == null)
                        {
                            CacheImageDB.getInstence().InsertCacheImage(fileName, queryFileID, "JPEG", cloudAccountName, cloudID);
                        }

                        cloudDetail.LoadedThumbCompleted = true;
                    }
                    // LoadingThumb is cleared even when the fetch returned null, in which case
                    // LoadedThumbCompleted is left unchanged.
                    cloudDetail.LoadingThumb = false;
                }
                else
                {
                    // On clouds without fast thumbnails, only image and video files are
                    // downloaded; other file types get no thumbnail.
                    if (cloudDetail.FileType == FileTypeEnum.Image || cloudDetail.FileType == FileTypeEnum.Video)
                    {
                        FileInformation fileInfor = new FileInformation();
                        // The download is named with the cache image name. The finish handler
                        // takes the name back from FileItem.FilePath and uses it as the cache key.
                        fileInfor.FileName = fileName;
                        fileInfor.FileSize = cloudDetail.FileSize;
                        fileInfor.FilePath = cloudDetail.TransferSourcePath;
                        fileInfor.ParentId = cloudDetail.ParentID;
                        fileInfor.IsFolder = cloudDetail.IsFolder;
                        fileInfor.FileId = cloudDetail.FileId;
                        fileInfor.CloudUserName = cloudDetail.CloudIdentifyId;
                        // The entity travels with the request so the finish handler can update its
                        // images and flags.
                        fileInfor.CloudEntity = cloudDetail;
                        // The counter is post-incremented, so the handler is subscribed only when
                        // the count was 0 beforehand. For example, three calls in a row give one
                        // subscription and a count of 3.
                        lock (lockObject)
                        {
                            if (_pendingThumbnailCount++ == 0)
                            {
                                CloudManager.CloudFinish += CloudManager_DownLoadCloudFinish;
                            }
                        }
                        // Each request gets a fresh GUID string as its last argument.
                        CloudManager.Start(cloudDetail.CloudIdentifyId,
                                                            fileInfor,
                                                            cachePath,
                                                            OperaType.getThumbnail,
                                                            Guid.NewGuid().ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when a cached thumbnail loaded or the preview download succeeded. Returns
        /// false for null arguments, files that are not images or videos, a missing download URL,
        /// or a failed download.
        /// </summary>
        public bool GetAppleDriveDetailInfo(CloudDetailEntityModel cloudDetail, iCloudClient cloudClient, ThumbnailSize thumbnailSize = ThumbnailSize.Small)
        {
            if (cloudDetail == null || cloudClient == null)
            {
                return false;
            }
            if (cloudDetail.FileType != (FileTypeEnum.Image) && cloudDetail.FileType != (FileTypeEnum.Video))
            {
                return false;
            }
            string cloudID = cloudDetail.CloudIdentifyId;
            string fileID = cloudDetail.FileId;
            // Uses a null-conditional read, so a missing user passes a null account name on to the
            // path and database calls.
            string cloudAccountName = CloudManager.UserRealInfo?.loginName;
            string queryFileID = GetQueryFileID(cloudID, fileID);
            string cachePath = CommonTools.GetCacheCloudImagePath(cloudAccountName, cloudID);

            CacheImageMode tempCacheImage = CacheImageDB.getInstence().QueryCacheImage(queryFileID, cloudAccountName, cloudID);
            if (tempCacheImage != null)
            {
                // If the cached file is missing, empty or cannot be decoded, execution falls
                // through and the file is downloaded again under the same image name.
                bool ret = CommonLoadedCacheImage(cloudDetail, cachePath, tempCacheImage.ImageName, thumbnailSize);
                if (ret)  //不需要重新加载
                {
                    return true;
                }
            }

            string previewFileUrl = "";
            try
            {
                // Exceptions are logged and treated as "no URL", which leads to a false return.
                previewFileUrl = cloudClient.DownloadiCloudDrive(cloudDetail.Docwsid, cloudDetail.Zone);
            }
            catch (Exception ex)
            {
                previewFileUrl = "";
                LogMessager.WriteInfo("Get Apple icloud download url exception:" + ex.Message);
            }
            if (!string.IsNullOrEmpty(previewFileUrl))
            {
                string fileName = "";
                if (tempCacheImage == null)
                {
                    fileName = Guid.NewGuid().ToString("N");
                }
                else
                {
                    fileName = tempCacheImage.ImageName;
                }
                // The full preview is saved without a size suffix. GetFileThumbnial and
                // GetLocalCacheImage use that file as their fallback.
                string destFilePath = Path.Combine(cachePath, fileName);
                iCloudDownloadFile webCloud = new iCloudDownloadFile();
                if (webCloud.DownloadPreviewFileToPC("", previewFileUrl, cloudDetail.FileSize, destFilePath, cloudClient))
                {
                    // Writes Small, Medium and Big files next to the full preview and sets the
                    // entity's icons.
                    CreateThumbnailImageSaveLocal(cloudDetail, destFilePath, fileName);
                    if (tempCacheImage == null)
                    {
                        CacheImageDB.getInstence().InsertCacheImage(fileName, queryFileID, "JPEG", cloudAccountName, cloudID);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 加载当前文件已经缓存的缩略图
        /// </summary>
        /// <param name="cloudDetail">文件实体</param>
        /// <param name="cachePath">缓存地址</param>
        /// <param name="fileName">文件名</param>
        /// <param name="thumbnailSize">缩略图大小</param>
        /// <returns></returns>
        private bool CommonLoadedCacheImage(CloudDetailEntityModel cloudDetail, string cachePath, string fileName, ThumbnailSize thumbnailSize)
        {
            bool ret = false;
            // Only the file for the requested size is considered, with no fallback to the
            // unsuffixed image.
            string cacheImagePath = Path.Combine(cachePath, fileName + "_" + thumbnailSize);
            if (File.Exists(cacheImagePath))
            {
                var fi = new FileInfo(cacheImagePath);                             
                // A zero-length file is treated as a miss, so the caller fetches the thumbnail
                // again instead of showing an empty image.
                if (fi.Length > 0) //容错，如果文件大小为0
                {
                    byte[] dataCache = ImageHelper.LocalImgByte(cacheImagePath);
                    try
                    {
                        // Small bytes go straight to the list icons. Any other size is first
                        // shrunk with 170 as the size argument and shown as the detail icon.
                        if (thumbnailSize == ThumbnailSize.Small)
                        {
                            ConvertByteToThumImage(cloudDetail, dataCache);
                        }
                        else
                        {
                            dataCache = ImageHelper.GetThumbnailDataFromStream(dataCache, 170);
                            cloudDetail.DetailIconImage = ImageHelper.ConvertBytesToBitmapSource(dataCache);
                        }
                        // Marks success here; GetFileDetailInfo later resets this flag, while
                        // GetAppleDriveDetailInfo leaves it as set.
                        cloudDetail.LoadingThumb = true;
                        ret = true;
                    }
                    catch (System.Exception ex)
                    {
                        // A decode failure is logged and returns false, so callers treat it as a
                        // cache miss and reload.
                        LogMessager.WriteInfo("Load local thumbnial image exception:" + ex.Message);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取本地缓存图片
        /// </summary>
        /// <param name="cloudEntity"></param>
        /// <param name="thumbnailSize"></param>
        /// <param name="filePathId"></param>
        public void GetLocalCacheImage(CloudDetailEntityModel cloudEntity, ThumbnailSize thumbnailSize, string filePathId)
        {
            // The key is built from filePathId, not from the entity's own FileId.
            string fileId = GetQueryFileID(cloudEntity.CloudIdentifyId, filePathId);
            string cloudName = GetQueryCloudName(cloudEntity.CloudIdentifyId);
            string cloudAccountName = CloudManager.UserRealInfo.loginName;
            // Nothing happens when no CloudEmail can be resolved for the cloud, or when the lookup
            // ID is empty.
            if (String.IsNullOrEmpty(cloudName) || String.IsNullOrEmpty(fileId))
            {
                return;
            }
            string cachePath = CommonTools.GetCacheCloudImagePath(cloudAccountName, cloudEntity.CloudIdentifyId);
            CacheImageMode cacheMode = CacheImageDB.getInstence().QueryCacheImage(fileId, cloudAccountName, cloudEntity.CloudIdentifyId);
            if (cacheMode != null)
            {
                // Same lookup order as GetFileThumbnial: the size-specific file first, then the
                // unsuffixed full image.
                string cacheImagePath = Path.Combine(cachePath, cacheMode.ImageName + "_" + thumbnailSize);
                if (!File.Exists(cacheImagePath))
                {
                    cacheImagePath = Path.Combine(cachePath, cacheMode.ImageName);
                }
                if (File.Exists(cacheImagePath))
                {
                    CreateFileImage(cloudEntity, cacheImagePath);
                }
            }
        }

        /// <summary>
        /// Every exit path calls ReleaseThumbnailFinish once, so each finish event lowers the
        /// pending count by one.
        /// </summary>
        private void CloudManager_DownLoadCloudFinish(FinishEventhandler obj)
        {
            if (obj == null || obj.FileItem == null)
            {
                ReleaseThumbnailFinish();
                return;
            }
            FileInformation fInfor = obj.FileItem;
            if (!(fInfor.CloudEntity is CloudDetailEntityModel))
            {
                ReleaseThumbnailFinish();
                return;
            }
            CloudDetailEntityModel cloudEntity = fInfor.CloudEntity as CloudDetailEntityModel;
            // Cleared even when the downloaded file is missing, in which case the entity keeps no
            // new image.
            cloudEntity.LoadingThumb = false;
            if (File.Exists(obj.FileItem.FilePath))
            {
                // The lock keeps concurrent finish events from interleaving image creation, cache
                // inserts and event raising.
                lock (lockObject)
                {
                    string fileID = obj.FileItem.FileId;
                    // The downloaded file's name is the GUID or image name chosen in
                    // GetFileDetailInfo, and it becomes the cache image name.
                    string fileName = FileNameTool.GetPathInFileName(obj.FileItem.FilePath);
                    CreateThumbnailImageSaveLocal(cloudEntity, obj.FileItem.FilePath, fileName);
                    string queryFileID = GetQueryFileID(cloudEntity.CloudIdentifyId, cloudEntity.FileId);
                    // Links the lookup ID to the image name so later queries for this file find
                    // the cached sizes.
                    CacheImageDB.getInstence().InsertCacheImage(fileName, queryFileID, "JPEG", CloudManager.UserRealInfo.loginName, cloudEntity.CloudIdentifyId);
                    cloudEntity.LoadedThumbCompleted = true;
                    if (OnUpdateImageEvent != null)
                    {
                        OnUpdateImageEvent(cloudEntity);
                    }
                }
            }
            ReleaseThumbnailFinish();
        }

        /// <summary>
        /// Decrements without going below zero and unsubscribes the finish handler once the count
        /// reaches zero. For example, a count of 1 becomes 0 and triggers removal.
        /// </summary>
        private void ReleaseThumbnailFinish()
        {
            lock (lockObject)
            {
                if (_pendingThumbnailCount > 0)
                {
                    _pendingThumbnailCount--;
                }
                if (_pendingThumbnailCount == 0)
                {
                    CloudManager.CloudFinish -= CloudManager_DownLoadCloudFinish;
                }
            }
        }

        /// <summary>
        /// 将文件转换成图片数据，并保存到本地
        /// </summary>
        /// <param name="detailEntityItem"></param>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private string CreateThumbnailImageSaveLocal(CloudDetailEntityModel detailEntityItem, string filePath, string fileName)
        {
            // Returns an empty string for empty arguments, when no WPF Application exists, or when
            // the source file yields no bytes. Otherwise it returns the unsuffixed cache path.
            if (String.IsNullOrEmpty(fileName) || String.IsNullOrEmpty(filePath))
            {
                return "";
            }
            if (Application.Current == null)
            {
                return "";
            }
            byte[] originalImgdata = ImageHelper.LocalImgByte(filePath);
            if (originalImgdata != null && originalImgdata.Count() > 0)
            {
                // The size arguments 80, 160 and 540 produce the data saved as Small, Medium and
                // Big below.
                byte[] smallImgdata = ImageHelper.GetThumbnailDataFromStream(originalImgdata, 80);
                byte[] mediumImgdata = ImageHelper.GetThumbnailDataFromStream(originalImgdata, 160);
                byte[] bigImgdata = ImageHelper.GetThumbnailDataFromStream(originalImgdata, 540);
                // Invoke blocks until the UI thread has built the BitmapSources. Medium data feeds
                // both DetailIconImage and IconImage, and small data feeds IconImage32.
                Application.Current.Dispatcher.Invoke((Action)delegate
                {
                    detailEntityItem.DetailIconImage = ImageHelper.ConvertBytesToBitmapSource(mediumImgdata);
                    detailEntityItem.IconImage = ImageHelper.ConvertBytesToBitmapSource(mediumImgdata);
                    detailEntityItem.IconImage32 = ImageHelper.ConvertBytesToBitmapSource(smallImgdata);
                });
                string cachePath = CommonTools.GetCacheCloudImagePath(CloudManager.UserRealInfo.loginName, detailEntityItem.CloudIdentifyId);
                if (smallImgdata != null)
                {
                    string fileFullName1 = Path.Combine(cachePath, fileName + "_" + ThumbnailSize.Small);
                    // Size files that already exist are kept as they are; only missing ones are
                    // written.
                    if (!File.Exists(fileFullName1))
                    {
                        ImageHelper.WriterImgByteToLocal(smallImgdata, fileFullName1);
                    }
                }
                if (mediumImgdata != null)
                {
                    string fileFullName2 = Path.Combine(cachePath, fileName + "_" + ThumbnailSize.Medium);
                    if (!File.Exists(fileFullName2))
                    {
                        ImageHelper.WriterImgByteToLocal(mediumImgdata, fileFullName2);
                    }
                }
                if (bigImgdata != null)
                {
                    string fileFullName3 = Path.Combine(cachePath, fileName + "_" + ThumbnailSize.Big);
                    if (!File.Exists(fileFullName3))
                    {
                        ImageHelper.WriterImgByteToLocal(bigImgdata, fileFullName3);
                    }
                }
                // Path of the full, unsuffixed image; the callers in this class ignore the return
                // value.
                return Path.Combine(cachePath, fileName);
            }
            return "";
        }

        /// <summary>
        /// Returns the file's bytes after setting the icons, or null when the file does not exist.
        /// </summary>
        private byte[] CreateFileImage(CloudDetailEntityModel cloudDetailEntity, string filePath)
        {
            byte[] returnData = null;
            if (File.Exists(filePath))
            {
                returnData = ImageHelper.LocalImgByte(filePath);
                ConvertByteToThumImage(cloudDetailEntity, returnData);
            }
            return returnData;
        }

        private void ConvertByteToThumImage(CloudDetailEntityModel cloudDetailEntity, byte[] dataImg)
        {
            // Null or empty data, or having no WPF Application, leaves the entity's images
            // untouched.
            if (dataImg != null && dataImg.Count() > 0)
            {
                if (Application.Current == null)
                {
                    return;
                }
                Application.Current.Dispatcher.Invoke((Action)delegate
                {
                    // One BitmapSource is built and shared by both icon properties.
                    var ImgSource = ImageHelper.ConvertBytesToBitmapSource(dataImg);
                    cloudDetailEntity.IconImage = ImgSource;
                    cloudDetailEntity.IconImage32 = ImgSource;
                });
            }
        }

        /// <summary>
        /// 获取FileId
        /// </summary>
        /// <param name="cloudID"></param>
        /// <param name="fileID"></param>
        /// <returns></returns>
        public string GetQueryFileID(string cloudID, string fileID)
        {
            // Returns fileID unchanged when the menu view model or the cloud entry is unavailable.
            // The insert and query paths both go through here, so their keys match.
            string _fileID = "";
            ProgramCaches caches = ProgramCaches.getInstence();
            if (caches.MenuControlVM == null)
            {
                return fileID;
            }
            var modeMenuItem = caches.MenuControlVM.GetCloudBaseData(cloudID);
            if (modeMenuItem != null)
            {
                if (modeMenuItem.CloudType == CloudEnum.HiDrive)
                {//HiDrive为MD5加密
                    // HiDrive IDs are stored and looked up as their MD5 hash; all other clouds use
                    // the raw ID.
                    _fileID = CommonTools.GetMd5Hash(fileID);
                }
                else
                {
                    _fileID = fileID;
                }
                return _fileID;
            }
            return fileID;
        }

        /// <summary>
        /// Returns the cloud account's CloudEmail, or null at any missing link. GetLocalCacheImage
        /// uses it only as a guard.
        /// </summary>
        private string GetQueryCloudName(string cloudID)
        {
            ProgramCaches caches = ProgramCaches.getInstence();
            if (caches.MenuControlVM == null)
            {
                return null;
            }
            var modeMenuItem = caches.MenuControlVM.GetCloudBaseData(cloudID);
            if (modeMenuItem != null && modeMenuItem.WebCloudBaseModel != null)
            {
                var cloudbase = modeMenuItem.WebCloudBaseModel;
                if (cloudbase.Cloud == null)
                {
                    return null;
                }
                return cloudbase.Cloud.CloudEmail;
            }
            return null;
        }

        /// <summary>
        /// 根据获取文件名的后缀
        /// </summary>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        private string GetFileSuffix(string fileExtension)
        {
            // Strips one leading dot and lower-cases the rest, so ".JPG" becomes "jpg" and "Png"
            // becomes "png". Null or empty input gives an empty string.
            string suffix = "";
            if (!String.IsNullOrEmpty(fileExtension))
            {
                if (fileExtension.StartsWith("."))
                {
                    suffix = fileExtension.Substring(1);  //去掉.之前
                }
                else
                {
                    suffix = fileExtension;
                }
                suffix = suffix.ToLower();
            }
            return suffix;
        }
    }
}
