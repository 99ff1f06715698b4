using System;
using System.IO;
using System.IO.Compression;
using ToolHelper.Common;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 反馈：把日志目录打成 zip 包
    /// </summary>
    public class SendFeedBackManager
    {
        /// <summary>
        /// 打包应用数据目录下的 Log 文件夹，返回 zip 路径，失败时为空
        /// </summary>
        public string CreateZipPackage()
        {
            string logDir = Path.Combine(CommonTools.GetAPPDATAPath(), "Log");
            // With no log folder the method returns "" before the FeedBack folder is created.
            if (!Directory.Exists(logDir))
            {
                return "";
            }
            string tempDir = Path.Combine(CommonTools.GetAPPDATAPath(), "FeedBack");
            string copyDir = Path.Combine(tempDir, "Log");
            // The name is stamped to the second. Two packages made in the same second share a
            // name, so the zip step throws and "" is returned.
            string zipPath = Path.Combine(tempDir, "Log_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
            try
            {
                // A copy left over from an earlier run is removed, because File.Copy without
                // overwrite throws on a name that already exists.
                if (Directory.Exists(copyDir))
                {
                    Directory.Delete(copyDir, true);
                }
                Directory.CreateDirectory(copyDir);
                // Only top-level files are copied; subfolders of Log are not packed.
                foreach (string file in Directory.GetFiles(logDir))
                {
                    File.Copy(file, Path.Combine(copyDir, Path.GetFileName(file)));
                }
                ZipFile.CreateFromDirectory(copyDir, zipPath);
                // The zip stays in FeedBack; only the temporary copy is removed.
                Directory.Delete(copyDir, true);
                return zipPath;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Create log zip package exception:" + ex.Message);
                return "";
            }
        }
    }
}
