using System;
using System.Collections.Generic;
using System.Threading;
using CloudObject;
using CloudObject.EventHandler;
using CloudObject.Model;

namespace Clouder
{
    /// <summary>
    /// Base of every cloud drive manager
    /// </summary>
    public abstract class Cloudbase
    {
        /// <summary>
        /// Every manager must implement all five events; the base declares them but never raises
        /// them.
        /// </summary>
        public abstract event Action<ExceptionEventHandler> Exception;
        public abstract event Action<ProgressEventhandler> Progress;
        public abstract event Action<FinishEventhandler> FinishEvent;
        public abstract event Action<SearchEventHandler> SearchCallback;
        public abstract event Action<FileInformation> DeletelistCallback;

        /// <summary>
        /// User cloud id
        /// </summary>
        public abstract string CloudId { get; set; }

        /// <summary>
        /// Cloud information
        /// </summary>
        public abstract CloudInfo Cloud { get; set; }

        /// <summary>
        /// Cloud drive information
        /// </summary>
        public abstract DriverInformation DriverInfo { get; set; }

        /// <summary>
        /// Search by text
        /// </summary>
        public virtual void SearchText(SearchCloudDrive searchCloud) { }

        /// <summary>
        /// Search a folder
        /// </summary>
        public virtual void Search(SearchCloudDrive searchCloud) { }

        /// <summary>
        /// List a folder for traversal
        /// </summary>
        public virtual List<FileInformation> SearchforTraverse(string folderId) { return null; }

        /// <summary>
        /// Information of a file or folder
        /// </summary>
        public virtual FileInformation SearchInfo(string fileId) { return null; }

        /// <summary>
        /// Information of a file in an album (Google Photos)
        /// </summary>
        public virtual FileInformation SearchInfo(string fileId, string albumId) { return null; }

        /// <summary>
        /// Thumbnail bytes
        /// </summary>
        public virtual byte[] GetThumbnails(string fileId, string suffix, ThumbnailSize thumbnailSize) { return null; }

        /// <summary>
        /// Create a folder, returns its id
        /// </summary>
        public virtual string CreateFolder(string fileInfo, string foldername) { return null; }

        /// <summary>
        /// The base operations do nothing and return false or null, so a drive that does not
        /// override one reports failure; callers must treat false or null as failed or unsupported.
        /// </summary>
        public virtual bool Delete(string fileInfo) { return false; }

        public virtual bool DivDelete(string fileId, bool isFolder) { return false; }

        /// <summary>
        /// The base ignores both arguments and never raises DeletelistCallback; only an override
        /// reports deletions.
        /// </summary>
        public virtual void DeleteList(List<FileInformation> fileList, Action<string> RefreshcloudToken) { }

        public virtual string MoveFile(FileInformation source, string des) { return null; }

        public virtual string CopyFile(string src, string des, string name) { return null; }

        public virtual string DivCopy(string src, string des, string name, bool isFolder) { return null; }

        public virtual string ReNameFile(string fileInfo, string newName) { return null; }

        public virtual string DivRename(string fileId, string newName, bool isFolder) { return null; }

        /// <summary>
        /// Load the drive information into DriverInfo
        /// </summary>
        public virtual void GetUserInfo() { }

        /// <summary>
        /// Upload or download one file
        /// </summary>
        public virtual bool Start(FileInformation source, string target, OperaType operaType, string taskId) { return false; }

        /// <summary>
        /// The base ignores the sizes and the token source and returns false; the caller keeps
        /// ownership of cts.
        /// </summary>
        public virtual bool UploadFolder(FileInformation uploaditem, List<FileInformation> uploadList, long totalSize, long loadsize, string taskId, CancellationTokenSource cts) { return false; }

        public virtual bool DownLoadFolder(FileInformation downloaditem, List<FileInformation> downloadList, long totalSize, long loadsize, string taskId, CancellationTokenSource cts) { return false; }

        public virtual bool Cancel(string taskid, OperaType operaType) { return false; }

        public virtual bool Pause(string taskid, OperaType operaType) { return false; }

        /// <summary>
        /// SyncCloud returns false in the base, so only a subclass that overrides it can sync.
        /// </summary>
        public virtual bool SyncCloud(string sourceCloud, string targetCloud, string sourceFile, string targetFile) { return false; }
    }
}
