/*
 * Opens a password-protected SQLite database file kept in a Configue folder under the
 * application-data path, creating the folder and the file on first use. OpenDBConnection runs the
 * existence check and then opens sourceConn with the stored password. CloseDBConnection closes,
 * disposes and clears that connection. Failures are logged and reported as false, or passed over
 * without a result, rather than thrown.
 */
using System;
using ToolHelper.SysLog;
using ToolHelper.Common;
using System.Data.SQLite;
using System.IO;

namespace ToolHelper.DataBase
{
    /// <summary>
    /// 数据库帮助类
    /// </summary>
    public class DataBaseDB
    {
        /// <summary>
        /// Shared connection set by OpenDBConnection; it is null before that call, after a failed
        /// open and after CloseDBConnection.
        /// </summary>
        internal SQLiteConnection sourceConn;

        internal string connectionString = "";

        internal string dbPath = "";

        //加密密码
        internal string dbNumber = "YOUR_DB_PASSWORD";

        //数据库名称
        internal string dbName = "mOXprtJLnG8hY823";

        /// <summary>
        /// 检查是否存在数据库
        /// </summary>
        private Boolean CheckDataBaseExist()
        {
            bool isexist = false;
           string AppDataDir = Path.Combine(ToolHelper.Common.CommonTools.GetAPPDATAPath(), "Configue");
            if (!Directory.Exists(AppDataDir))
            {
                Directory.CreateDirectory(AppDataDir);
            }

            try
            {
                // dbPath is assigned here and read by OpenDBConnection, so that method relies on
                // this check running first.
                this.dbPath = Path.Combine(AppDataDir, this.dbName);
                if (!File.Exists(dbPath))
                {
                    // A brand-new file is first opened without a password so that ChangePassword
                    // can encrypt it. Every later open must supply the same password in its
                    // connection string.
                    SQLiteConnection.CreateFile(dbPath);
                    
                    using (var conn = new SQLiteConnection(string.Format("Data Source={0}", this.dbPath)))
                    {
                        conn.Open();
                        //设置密码
                        conn.ChangePassword(dbNumber);
                        conn.Close();
                    }
                }

                // True means the file already existed or was just created; it says nothing about
                // whether the stored password matches the file.
                isexist = true;
            }
            catch (Exception ex)
            {
                isexist = false;
                LogMessager.WriteInfo(ex.StackTrace + "," + ex.Message.ToString());
            }
           
            return isexist ;
        }

        /// <summary>
        /// 打开数据库
        /// </summary>
        public Boolean OpenDBConnection()
        {
            Boolean isOpenDB= false;
            try
            {
                if (CheckDataBaseExist())
                {
                    connectionString = string.Format("Data Source={0};password={1}", this.dbPath, this.dbNumber);
                    sourceConn = new SQLiteConnection(connectionString);
                    sourceConn.Open();
                    isOpenDB = true;
                }
            }
            catch (Exception ex)
            {
                    isOpenDB = false;
                // Cleared so that a failed open leaves no connection object behind for callers.
                sourceConn = null;
                LogMessager.WriteInfo("Open database exception:"+ ex.Message);
            }

            return isOpenDB;
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public void CloseDBConnection()
        {
            if (sourceConn != null)
            {
                try
                {
                    sourceConn.Close();
                    sourceConn.Dispose();
                    sourceConn = null;
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Close database exception:" + ex.Message);
                }

            }
        }
    }
}
