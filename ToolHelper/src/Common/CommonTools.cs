using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using ToolHelper.SysLog;

namespace ToolHelper.Common
{
    /// <summary>
    /// 公共工具：应用数据目录、缓存目录、文件操作等
    /// </summary>
    public static class CommonTools
    {
        /// <summary>
        /// 应用数据目录 %APPDATA%\AnyTrans for Cloud
        /// </summary>
        public static string GetAPPDATAPath()
        {
            // Every path getter here creates its folder as a side effect, so callers can write
            // into the result at once.
            return CreateDir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AnyTrans for Cloud"));
        }

        /// <summary>
        /// 程序启动目录
        /// </summary>
        public static string GetStartUpPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// 缓存根目录
        /// </summary>
        public static string GetCachePath()
        {
            return CreateDir(Path.Combine(GetAPPDATAPath(), "Cache"));
        }

        /// <summary>
        /// 用户缓存目录下的子目录
        /// </summary>
        public static string GetCacheUserPath(string userName, string folderName)
        {
            // userName and folderName become path segments as given; an empty segment is skipped
            // by Path.Combine.
            return CreateDir(Path.Combine(GetCachePath(), userName, folderName));
        }

        /// <summary>
        /// 网盘缩略图缓存目录
        /// </summary>
        public static string GetCacheCloudImagePath(string userName, string cloudId)
        {
            return CreateDir(Path.Combine(GetCacheUserPath(userName, "CloudImage"), cloudId));
        }

        /// <summary>
        /// 下载临时目录
        /// </summary>
        public static string GetDownlaodTempDataPath()
        {
            return CreateDir(Path.Combine(GetAPPDATAPath(), "Temp", "Download"));
        }

        /// <summary>
        /// 同步到网盘的临时目录
        /// </summary>
        public static string GetToCloudTempDataPath()
        {
            return CreateDir(Path.Combine(GetAPPDATAPath(), "Temp", "ToCloud"));
        }

        /// <summary>
        /// iCloud 登录记录文件
        /// </summary>
        public static string GetiCloudLoginFilePath()
        {
            // Only the Configue folder is created; Login.dat itself may not exist yet.
            return Path.Combine(CreateDir(Path.Combine(GetAPPDATAPath(), "Configue")), "Login.dat");
        }

        /// <summary>
        /// 非 ASCII 字符转为 \uXXXX
        /// </summary>
        public static string ZHToUnicode(string str)
        {
            StringBuilder sb = new StringBuilder();
            // Loops over UTF-16 chars, so a character outside the BMP becomes two escapes, one per
            // surrogate. Null str throws.
            foreach (char c in str)
            {
                if (c > 127)
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 字符串的 MD5（小写十六进制）
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                // Always 32 hex chars (16 bytes); the input is hashed as UTF-8.
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(input)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 删除文件，文件不存在或删除成功返回 true
        /// </summary>
        public static bool TryDeleteFile(string filePath)
        {
            try
            {
                // A missing file counts as success, so true means only that the file is absent
                // afterwards.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete file exception:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 删除文件夹及其内容
        /// </summary>
        public static void DeleteFolder(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath))
                {
                    // Recursive delete; errors are logged and swallowed, so the folder may still
                    // exist after this returns.
                    Directory.Delete(folderPath, true);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete folder exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 文件夹大小及文件数
        /// </summary>
        public static long GetDirectorySize(string folderPath, out int fileCount)
        {
            long size = 0;
            fileCount = 0;
            // Counts files in all subfolders. Throws if folderPath does not exist; nothing here
            // catches it.
            foreach (string file in Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories))
            {
                size += new FileInfo(file).Length;
                fileCount++;
            }
            return size;
        }

        private static string CreateDir(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
