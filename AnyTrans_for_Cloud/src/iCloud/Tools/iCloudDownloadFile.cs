using AnyTrans_for_Cloud.Model.CloudDetail;
using AnyTrans_for_Cloud.Utilities;
using AnyTrans_for_Cloud.Utilities.Caches;
using CloudObject;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using ToolHelper.FileNameTools;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.iCloud.Tools
{
    /// <summary>
    /// 从 iCloud Drive 的下载地址把文件(夹)下载到本地
    /// </summary>
    public class iCloudDownloadFile
    {
        public delegate void ProgressTransferHadle(long totalByte, long transferedByte, string downloadId);
        /// <summary>
        /// Reports (total, loaded, downloadId) for every download made by this instance, alongside
        /// any per-call callback.
        /// </summary>
        public event ProgressTransferHadle ProgressTransferEvent;

        /// <summary>
        /// 下载 item.TransferSourcePath(下载地址) 到 item.TargetToPCPath 目录；复制时 TargetToPCPath 改为下载后的文件
        /// </summary>
        public Task<bool> DownloadToPC(CloudDetailEntityModel item, CookieContainer cookieContainer, bool isCopy)
        {
            // Runs on a thread-pool thread, so item's progress properties are set from that
            // thread.
            return Task.Run(() =>
            {
                // The extension is added when FileName lacks it, and the result goes through
                // GetValidFileName.
                string savePath = Path.Combine(item.TargetToPCPath, FileNameTool.GetValidFileName(GetFullName(item)));
                item.IsCompelete = DownloadFile(item.TransferSourcePath, savePath, cookieContainer, "", item.TransferID, (total, loaded) =>
                {
                    item.TransferSize = loaded;
                    if (total > 0)
                    {
                        item.TransferProgress = Math.Round(loaded * 100.0 / total, 2);
                    }
                });
                // For a copy, the caller continues with the downloaded file, so TargetToPCPath
                // points at it and finishing is left to the caller.
                if (isCopy)
                {
                    item.TargetToPCPath = savePath;
                }
                else
                {
                    Finish(item);
                }
                return item.IsCompelete;
            });
        }

        /// <summary>
        /// 下载文件夹：folderList 为其下所有项，文件带下载地址(TransferSourcePath)，TargetToPCPath 为其所在的本地目录
        /// </summary>
        public Task<bool> DownloadFolderToPC(CloudDetailEntityModel item, List<CloudDetailEntityModel> folderList, CookieContainer cookieContainer, bool isCopy)
        {
            return Task.Run(() =>
            {
                // Starts as true and becomes false when any file fails. The remaining files still
                // download.
                item.IsCompelete = true;
                foreach (CloudDetailEntityModel model in folderList)
                {
                    // The entry's local directory is created first; CreateDirectory does nothing
                    // if it already exists. Folder entries get only their directory, so empty
                    // folders are kept too.
                    Directory.CreateDirectory(model.TargetToPCPath);
                    if (model.IsFolder)
                    {
                        Directory.CreateDirectory(Path.Combine(model.TargetToPCPath, FileNameTool.GetValidFileName(model.FileName)));
                        continue;
                    }
                    item.TransferTotalCount += 1;
                    // Bytes from earlier files, captured per file so the callback adds this file's
                    // progress on top. For example, 3 MB already done plus 512 KB of this file
                    // gives 3.5 MB.
                    long loadedSize = item.TransferSize;
                    string savePath = Path.Combine(model.TargetToPCPath, FileNameTool.GetValidFileName(GetFullName(model)));
                    if (DownloadFile(model.TransferSourcePath, savePath, cookieContainer, "", item.TransferID, (total, loaded) =>
                    {
                        item.TransferSize = loadedSize + loaded;
                        // TransferTotalSize is set by the caller. While it is 0, only the byte
                        // count advances.
                        if (item.TransferTotalSize > 0)
                        {
                            item.TransferProgress = Math.Round(item.TransferSize * 100.0 / item.TransferTotalSize, 2);
                        }
                    }))
                    {
                        item.TransferCount += 1;
                    }
                    else
                    {
                        item.IsCompelete = false;
                    }
                }
                if (!isCopy)
                {
                    Finish(item);
                }
                return item.IsCompelete;
            });
        }

        /// <summary>
        /// 同步时下载：info.path 为下载地址，下载到 info.FilePath 目录，成功后 FilePath、TargetFilePath 为该文件
        /// </summary>
        public bool DownloadSyncFileToPC(FileInformation info, CookieContainer cookieContainer)
        {
            // info.path is a download url here, not a local path. On success, FilePath changes
            // from the target folder to the full path of the saved file.
            string fileName = info.FileName;
            if (!string.IsNullOrEmpty(info.data_file_extension))
            {
                // The extension is lower-cased and always appended.
                fileName += "." + info.data_file_extension.ToLower();
            }
            string savePath = Path.Combine(info.FilePath, FileNameTool.GetValidFileName(fileName));
            if (!DownloadFile(info.path, savePath, cookieContainer, "", info.share_id, null))
            {
                return false;
            }
            info.FilePath = savePath;
            info.TargetFilePath = savePath;
            return true;
        }

        /// <summary>
        /// 下载预览(缩略图)用的文件到 destFilePath
        /// </summary>
        public bool DownloadPreviewFileToPC(string downloadId, string url, long fileSize, string destFilePath, iCloudClient icloudClient)
        {
            // The raw cookie is sent only when the client's CookieContainerData is null.
            return DownloadFile(url, destFilePath, icloudClient.CookieContainerData, icloudClient.cookie, downloadId, null);
        }

        private static string GetFullName(CloudDetailEntityModel model)
        {
            // Prevents a doubled extension: "a.JPG" with extension "jpg" stays "a.JPG", while "a"
            // becomes "a.jpg".
            if (string.IsNullOrEmpty(model.FileExtension) || model.FileName.EndsWith("." + model.FileExtension, StringComparison.OrdinalIgnoreCase))
            {
                return model.FileName;
            }
            return model.FileName + "." + model.FileExtension;
        }

        private static void Finish(CloudDetailEntityModel item)
        {
            if (!item.IsCompelete)
            {
                item.StatusText = LanguageResManager.GetResourceValue("Transfer_Failed_NoReson");
            }
            // Runs on success and on failure; only the status text differs.
            CloudTransferManager.getInstence().TransferFinishedCommand(item);
        }

        private bool DownloadFile(string url, string savePath, CookieContainer cookieContainer, string cookieStr, string downloadId, Action<long, long> progress)
        {
            // A missing url counts as a failed download and sends no request.
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "GET";
                request.UserAgent = iCloudClient.UserAgent;
                request.Headers.Add("Origin", "https://www.icloud.com");
                if (cookieContainer == null)
                {
                    request.Headers.Add("Cookie", cookieStr);
                }
                else
                {
                    request.CookieContainer = cookieContainer;
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (FileStream file = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                {
                    // ContentLength is -1 when the server does not send it. The DownloadToPC
                    // callback then skips the percentage, because total is not above 0.
                    long total = response.ContentLength;
                    long loaded = 0;
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        file.Write(buffer, 0, read);
                        loaded += read;
                        progress?.Invoke(total, loaded);
                        ProgressTransferEvent?.Invoke(total, loaded, downloadId);
                    }
                }
                return true;
            }
            catch (Exception exp)
            {
                // Every error, including a non-2xx status thrown by GetResponse, is logged and
                // returned as false.
                LogMessager.WriteInfo("iCloud download exception:" + exp.Message);
                return false;
            }
        }
    }
}
