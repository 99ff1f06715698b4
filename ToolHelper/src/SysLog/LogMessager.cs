using System;
using System.IO;
using ToolHelper.Common;

namespace ToolHelper.SysLog
{
    /// <summary>
    /// 日志记录，按天写入应用数据目录下的 Log 文件夹
    /// </summary>
    public static class LogMessager
    {
        public enum LogMessageType
        {
            INFO,
            DEBUG,
            ERROR
        }

        private static readonly object locker = new object();

        public static void WriteInfo(string message)
        {
            Write(message, LogMessageType.INFO);
        }

        public static void WriteDebug(string message)
        {
            Write(message, LogMessageType.DEBUG);
        }

        /// <summary>
        /// 写入一条日志
        /// </summary>
        public static void Write(string message, LogMessageType type)
        {
            // Every failure is swallowed, so a log call never throws into its caller, and a line
            // that cannot be written is lost.
            try
            {
                string logDir = Path.Combine(CommonTools.GetAPPDATAPath(), "Log");
                // The lock keeps lines written from several threads of this process from
                // interleaving in the day's file.
                lock (locker)
                {
                    Directory.CreateDirectory(logDir);
                    File.AppendAllText(Path.Combine(logDir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                        string.Format("{0:HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, type, message, Environment.NewLine));
                }
            }
            catch
            {
            }
        }
    }
}
