using System;
using System.IO;
using Newtonsoft.Json;
using ToolHelper.Common;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 软件设置，保存在应用数据目录下的 Setting.json
    /// </summary>
    public class SoftwareConfiguration
    {
        private static readonly object lockObject = new object();
        private static SoftwareConfiguration _instance = null;

        public bool isAutoLogin = false;
        /// <summary>
        /// The defaults apply when the file is missing or lacks a key. For example, the user is
        /// asked for a folder every time unless the file says otherwise.
        /// </summary>
        public bool isAlwaysQuerySavePath = true;
        public string fileSavePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        public bool isShowToolBar = true;
        public string fontFamily = "";
        public bool isThirdAccount = false;
        public string language = "";
        public string languagePath = "";

        public static SoftwareConfiguration GetInstance()
        {
            // The lock keeps two threads that call this for the first time from building two
            // instances.
            lock (lockObject)
            {
                if (_instance == null)
                {
                    _instance = new SoftwareConfiguration();
                    // Loading happens once, inside the lock, before any caller sees the instance.
                    _instance.ReloadConfig();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Recomputed on every read, so it follows whatever GetAPPDATAPath returns.
        /// </summary>
        private static string ConfigPath
        {
            get { return Path.Combine(CommonTools.GetAPPDATAPath(), "Setting.json"); }
        }

        /// <summary>
        /// 从设置文件重新读取
        /// </summary>
        public void ReloadConfig()
        {
            try
            {
                if (File.Exists(ConfigPath))
                {
                    // PopulateObject sets only the keys present in the file, so fields the file
                    // lacks keep their defaults. A missing file leaves all defaults.
                    JsonConvert.PopulateObject(File.ReadAllText(ConfigPath), this);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Read setting file exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 写入设置文件
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                // The whole file is rewritten. A failed write is only logged, and the caller is
                // not told.
                File.WriteAllText(ConfigPath, SerializerHelper.SerializerObject(this));
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Save setting file exception:" + ex.Message);
            }
        }
    }
}
