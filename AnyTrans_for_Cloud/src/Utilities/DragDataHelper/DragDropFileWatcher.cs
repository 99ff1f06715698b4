using System;
using System.Collections.Generic;
using System.IO;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.Utilities.DragDataHelper
{
    /// <summary>
    /// 拖出文件时找放下的位置：监视各固定磁盘，出现拖放标记文件时记下其所在文件夹并删除标记
    /// </summary>
    public class DragDropFileWatcher
    {
        /// <summary>
        /// 拖放标记文件名的前缀
        /// </summary>
        public const string DragFilePrefix = "ATC_DragDrop_";

        private static readonly DragDropFileWatcher _instance = new DragDropFileWatcher();
        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();

        /// <summary>
        /// 最近一次放下的文件夹
        /// </summary>
        public string DropFolder { get; private set; }

        public static DragDropFileWatcher GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 开始监视（已开始时不重复）
        /// </summary>
        public void FileWatcher()
        {
            lock (watchers)
            {
                // Already watching. A call made after every drive failed scans the drives again.
                if (watchers.Count > 0)
                {
                    return;
                }
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    // Only fixed, ready drives are watched, so drops onto removable or network
                    // drives are not seen here.
                    if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                    {
                        continue;
                    }
                    try
                    {
                        FileSystemWatcher watcher = new FileSystemWatcher(drive.RootDirectory.FullName, DragFilePrefix + "*");
                        watcher.IncludeSubdirectories = true;
                        watcher.Created += Watcher_Created;
                        watcher.EnableRaisingEvents = true;
                        watchers.Add(watcher);
                    }
                    catch (Exception ex)
                    {
                        // A failing drive is logged, and the other drives are still watched.
                        LogMessager.WriteInfo("Watch drive exception:" + drive.Name + " " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// FileSystemWatcher raises this on a thread-pool thread, so DropFolder can change at any
        /// time from another thread.
        /// </summary>
        private void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            // A marker under the temp folder is not taken as the drop location.
            if (e.FullPath.StartsWith(Path.GetTempPath(), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            DropFolder = Path.GetDirectoryName(e.FullPath);
            try
            {
                // DropFolder is already set, so a failed delete only leaves the marker behind.
                File.Delete(e.FullPath);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete drag file exception:" + ex.Message);
            }
        }
    }
}
