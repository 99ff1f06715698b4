using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using ToolHelper.Common;
using ToolHelper.SysLog;

namespace ToolHelper.DataBase
{
    /// <summary>
    /// Stores each user's operation history in a local SQLite file. All methods share the single
    /// sourceConn field, and each one opens and closes it around its own work. Calls must therefore
    /// not overlap, and no method may start while another holds the connection open.
    /// </summary>
    public class UserHistoryDB
    {

        /// <summary>
        /// 数据库连接对象
        /// </summary>
        SQLiteConnection sourceConn;
        /// <summary>
        /// 连接字符串
        /// </summary>
        string connectionString = "";
        /// <summary>
        /// 数据库名称
        /// </summary>
        string dbName = "Cck5cHnM0PsElHNg";
        /// <summary>
        /// CheckDataBaseExist sets this to the app-data "Configue" folder joined with dbName.
        /// OpenDBConnection reads it only after that call succeeds.
        /// </summary>
        string dbPath;
        static UserHistoryDB _instence;

        public UserHistoryDB() { }

        /// <summary>
        /// Lazily creates the one shared instance on the first call. There is no locking around the
        /// null check.
        /// </summary>
        public static UserHistoryDB getInstence()
        {
            if (_instence == null)
            {
                _instence = new UserHistoryDB();
                return _instence;
            }
            else
                return _instence;
        }

        /// <summary>
        /// Makes sure the folder and the database file exist, and creates an empty SQLite file if
        /// the file is missing. If file creation fails, it logs and returns false. Creating the
        /// folder sits outside the try, so a failure there propagates to the caller, where
        /// OpenDBConnection catches it.
        /// </summary>
        private bool CheckDataBaseExist()
        {
            bool result = false;
            string m_doc = CommonTools.GetAPPDATAPath();
            string dbDir = Path.Combine(m_doc, "Configue");

            if (!Directory.Exists(dbDir))
            {
                Directory.CreateDirectory(dbDir);
            }

            try
            {
                dbPath = Path.Combine(dbDir, dbName);
                if (!File.Exists(dbPath))
                {
                    SQLiteConnection.CreateFile(dbPath);
                }
                result = true;
            }
            catch (Exception exp)
            {
                result = false;
                LogMessager.WriteInfo(exp.StackTrace + "," + exp.Message.ToString());
            }

            return result;
        }

        /// <summary>
        /// Opens a fresh connection into sourceConn. On an exception sourceConn is set to null.
        /// When CheckDataBaseExist returns false, the field keeps its previous, already closed
        /// connection, which CheckTableIsExist then rejects.
        /// </summary>
        private bool OpenDBConnection()
        {
            bool result = false;
            try
            {
                if (CheckDataBaseExist())
                {
                    connectionString = string.Format("Data Source={0};", dbPath);
                    sourceConn = new SQLiteConnection(connectionString);
                    sourceConn.Open();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
                sourceConn = null;
                LogMessager.WriteInfo("Open database exception:" + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Closes and disposes the connection but leaves the field set, so later checks see a
        /// non-open State. The null check lets every caller run this unconditionally, even after a
        /// failed open.
        /// </summary>
        private void CloseDBConnection()
        {
            if (sourceConn != null)
            {
                try
                {
                    sourceConn.Close();
                    sourceConn.Dispose();
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Close database exception:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 获得历史记录列表的Item
        /// </summary>
        /// <param name="cloudId">网盘ID</param>
        /// <param name="cloudName">网盘昵称</param>
        /// <param name="itemName">操作对象Item名称</param>
        /// <param name="isFolder">是否为文件夹,默认为false</param>
        /// <returns></returns>
        public OperationHistory GetOperationHistoryItem(string cloudId, string cloudName, string pathId, string itemName, bool isFolder = false)
        {
            return GetOperationHistoryItemCommon(cloudId, cloudName, pathId, itemName, isFolder: isFolder, fileSize: null, albumId: null);
        }

        /// <summary>
        /// Overload for files: is_folder is always false here, and size and album id are passed
        /// through as given.
        /// </summary>
        public OperationHistory GetOperationHistoryItem(string cloudId, string cloudName, string pathId, string itemName, string fileSize, string albumId = null)
        {
            return GetOperationHistoryItemCommon(cloudId, cloudName, pathId, itemName, isFolder: false, fileSize: fileSize, albumId: albumId);
        }

        /// <summary>
        /// path and path_id both get pathId, and server_name and cloud_type both get cloudName. On
        /// insert, only cloud_id, path_id, name, is_folder, server_name, path, size and album_id
        /// reach the database.
        /// </summary>
        private OperationHistory GetOperationHistoryItemCommon(string cloudId, string cloudName, string pathId, string itemName, bool isFolder, string fileSize = null, string albumId = null)
        {
            OperationHistory history = new OperationHistory()
            {
                path_id = pathId,
                name = itemName,
                is_folder = isFolder,
                server_name = cloudName,
                path = pathId,
                size = fileSize,
                album_id = albumId,
                cloud_id = cloudId,
                cloud_type = cloudName
            };
            return history;
        }

        /// <summary>
        /// Returns true when the UserHistory table exists or was just created. Returns false if the
        /// connection is not open or a statement fails. Must run after OpenDBConnection.
        /// </summary>
        private bool CheckTableIsExist()
        {
            bool result = false;

            if (sourceConn == null || sourceConn.State != System.Data.ConnectionState.Open)
                return result;

            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                {
                    string strCmdText = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='UserHistory'";
                    cmd.CommandText = strCmdText;

                    object scalar = cmd.ExecuteScalar();
                    int count = scalar != DBNull.Value && scalar != null ? Convert.ToInt32(scalar) : 0;
                    // The table is created on first use, so callers need no separate setup step.
                    if (count == 0)
                    {
                        cmd.CommandText = "CREATE TABLE UserHistory (id INTEGER primary key autoincrement,cloud_id varchar(200),path_id varchar(200), " +
                                            "item_name varchar(200), is_folder INTEGER, server_name varchar(100),path varchar(800)," +
                                            "size varchar(200),album_id varchar(200),create_time DATETIME,user_id INTEGER,is_sync INTEGER)";
                        cmd.ExecuteNonQuery();
                    }

                    result = true;
                }
            }
            catch (Exception exp)
            {
                result = false;
                LogMessager.WriteInfo(exp.StackTrace + "," + exp.Message.ToString());
            }

            return result;
        }

        /// <summary>
        /// Rows without cloud_id or path_id are dropped silently, and so is any row when no user is
        /// logged in. Each stored row is tagged with the current user id and is_sync = 1, which
        /// every query in this class filters on.
        /// </summary>
        public void InsertUserHistory(OperationHistory historyModel)
        {
            if (historyModel == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(historyModel.cloud_id) || string.IsNullOrEmpty(historyModel.path_id))
            {
                return;
            }

            UserLoginDB db = UserLoginDB.getInstence();
            if (db.CurrentUserLogin == null)
            {
                LogMessager.WriteInfo("Insert cloud history failed. because user account not found.");
                return;
            }

            // Trim before opening. QueryHistoryCount and DeleteHistoryFirstItem each open and
            // close sourceConn themselves, so calling them after OpenDBConnection would replace
            // and close this method's connection. Only one row is removed per insert, so a count
            // of 100 stays at 100: delete the oldest to reach 99, then insert back to 100.
            if (QueryHistoryCount() >= 100)
            {
                DeleteHistoryFirstItem();
            }

            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        cmd.CommandText = "INSERT INTO UserHistory(cloud_id,path_id,item_name,is_folder,server_name,path,size,album_id,create_time,user_id,is_sync)" +
                            " VALUES (@cloud_id,@path_id,@item_name,@is_folder,@server_name,@path,@size,@album_id,@create_time,@user_id,@is_sync)";

                        cmd.Parameters.AddWithValue("@cloud_id", historyModel.cloud_id);
                        cmd.Parameters.AddWithValue("@path_id", historyModel.path_id);
                        cmd.Parameters.AddWithValue("@item_name", historyModel.name);
                        // is_folder is stored inverted: true is written as 0 and false as 1.
                        // QueryUserHistoryList reads 0 back as true, so both sides must change
                        // together.
                        cmd.Parameters.AddWithValue("@is_folder", historyModel.is_folder ? 0 : 1);
                        cmd.Parameters.AddWithValue("@server_name", historyModel.server_name);
                        cmd.Parameters.AddWithValue("@path", historyModel.path);
                        cmd.Parameters.AddWithValue("@size", historyModel.size);
                        cmd.Parameters.AddWithValue("@album_id", historyModel.album_id);
                        // Local time. DeleteHistoryFirstItem and QueryUserHistoryList both order
                        // by this column.
                        cmd.Parameters.AddWithValue("@create_time", DateTime.Now);
                        cmd.Parameters.AddWithValue("@user_id", db.CurrentUserLogin.UserId);
                        cmd.Parameters.AddWithValue("@is_sync", 1);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Add userhabit exception:" + ex.Message);
                }
            }
            CloseDBConnection();
        }

        /// <summary>
        /// 从数据库删除一个历史操作记录,从较早时间开段删除
        /// </summary>
        public void DeleteHistoryFirstItem()
        {
            // firstId stays 0 when no row matches or the query fails. Autoincrement ids start at
            // 1, so 0 never names a real row and the delete is skipped.
            int firstId = 0;
            UserLoginDB _userLoginDB = UserLoginDB.getInstence();
            if (_userLoginDB.CurrentUserLogin == null)
            {
                LogMessager.WriteInfo("Query cloud history failed. because user account not found.");
                return;
            }

            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        // Picks the oldest synced row of the current user by create_time. The
                        // select and the delete are separate statements with no transaction.
                        cmd.CommandText = "select id" +
                            " from UserHistory" +
                            " where user_id=@user_id" +
                            " and is_sync = 1" +
                            " order by create_time limit 1";
                        cmd.Parameters.AddWithValue("@user_id", _userLoginDB.CurrentUserLogin.UserId);

                        using (SQLiteDataReader rdCloudHistory = cmd.ExecuteReader())
                        {
                            while (rdCloudHistory.Read())
                            {
                                firstId = rdCloudHistory["id"] != DBNull.Value ? Convert.ToInt32(rdCloudHistory["id"]) : 0;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    firstId = 0;
                    LogMessager.WriteInfo("Query History First Item Exception:" + ex.Message);
                }

                if (firstId > 0)
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                        {
                            cmd.CommandText = "delete from UserHistory where id=@id";
                            cmd.Parameters.AddWithValue("@id", firstId);
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Delete History First Item Exception:" + ex.Message);
                    }
                }
            }

            CloseDBConnection();
        }

        /// <summary>
        /// Deletes by id only, with no user check, so a row with that id is removed whichever user
        /// it belongs to.
        /// </summary>
        public void DeleteHistoryItem(int historyId)
        {
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        cmd.CommandText = "delete from UserHistory where id=@id";
                        cmd.Parameters.AddWithValue("@id", historyId);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Delete History First Item Exception:" + ex.Message);
                }
            }

            CloseDBConnection();
        }

        /// <summary>
        /// Returns the number of synced rows for the current user. Returns 0 when no user is logged
        /// in, the database cannot be opened, or the query fails.
        /// </summary>
        public int QueryHistoryCount()
        {
            int firstId = 0;
            UserLoginDB db = UserLoginDB.getInstence();
            if (db.CurrentUserLogin == null)
            {
                LogMessager.WriteInfo("Query cloud history failed. because user account not found.");
                return 0;
            }

            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        // COUNT yields a single row, so LIMIT 100 and ORDER BY neither cap nor
                        // change the count: 150 rows returns 150.
                        cmd.CommandText = "select Count(id) as ItemCount" +
                            " from UserHistory" +
                            " where user_id=@user_id" +
                            " and is_sync = 1" +
                            " order by create_time limit 100";
                        cmd.Parameters.AddWithValue("@user_id", db.CurrentUserLogin.UserId);

                        using (SQLiteDataReader rdCloudHistory = cmd.ExecuteReader())
                        {
                            while (rdCloudHistory.Read())
                            {
                                firstId = rdCloudHistory["ItemCount"] != DBNull.Value ? Convert.ToInt32(rdCloudHistory["ItemCount"]) : 0;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    firstId = 0;
                    LogMessager.WriteInfo("Query History Count Exception:" + ex.Message);
                }
            }

            CloseDBConnection();
            return firstId;
        }

        /// <summary>
        /// Returns up to 100 rows of the current user, newest first. null means no user, an open
        /// failure or a read error; an empty list means there are no rows.
        /// </summary>
        public List<OperationHistory> QueryUserHistoryList()
        {
            List<OperationHistory> result = null;

            UserLoginDB db = UserLoginDB.getInstence();
            if (db.CurrentUserLogin == null)
            {
                LogMessager.WriteInfo("Query cloud history failed. because user account not found.");
                return null;
            }

            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        cmd.CommandText = "select * from UserHistory" +
                            " where user_id=@user_id" +
                            " and is_sync = 1" +
                            " order by create_time DESC limit 100";
                        cmd.Parameters.AddWithValue("@user_id", db.CurrentUserLogin.UserId);

                        using (SQLiteDataReader rdCloudHistory = cmd.ExecuteReader())
                        {
                            result = new List<OperationHistory>();
                            while (rdCloudHistory.Read())
                            {
                                OperationHistory history = new OperationHistory();
                                history.id = rdCloudHistory["id"] != DBNull.Value ? rdCloudHistory["id"].ToString() : "0";
                                history.cloud_id = rdCloudHistory["cloud_id"] != DBNull.Value ? rdCloudHistory["cloud_id"].ToString() : "";
                                // There is no cloud_type column, so it is filled from server_name,
                                // matching how GetOperationHistoryItemCommon sets both from
                                // cloudName.
                                history.cloud_type = rdCloudHistory["server_name"] != DBNull.Value ? rdCloudHistory["server_name"].ToString() : "";
                                history.path_id = rdCloudHistory["path_id"] != DBNull.Value ? rdCloudHistory["path_id"].ToString() : "";
                                history.name = rdCloudHistory["item_name"] != DBNull.Value ? rdCloudHistory["item_name"].ToString() : "";
                                // A NULL is_folder reads as 0, which the inverted encoding turns
                                // into true.
                                int __isFolder = rdCloudHistory["is_folder"] != DBNull.Value ? Convert.ToInt32(rdCloudHistory["is_folder"]) : 0;
                                history.is_folder = __isFolder == 0 ? true : false;

                                history.server_name = rdCloudHistory["server_name"] != DBNull.Value ? rdCloudHistory["server_name"].ToString() : "";
                                history.path = rdCloudHistory["path"] != DBNull.Value ? rdCloudHistory["path"].ToString() : "";
                                string fileSize = rdCloudHistory["size"] != DBNull.Value ? rdCloudHistory["size"].ToString() : "";
                                history.size = fileSize;
                                // size is free text and size_byte gets its numeric value. For
                                // example, "2048" gives 2048, non-numeric text gives 0, and an
                                // empty size leaves the default 0.
                                if (!string.IsNullOrEmpty(fileSize))
                                {
                                    try
                                    {
                                        history.size_byte = long.Parse(fileSize);
                                    }
                                    catch { history.size_byte = 0; }
                                }
                                history.album_id = rdCloudHistory["album_id"] != DBNull.Value ? rdCloudHistory["album_id"].ToString() : "";

                                // A NULL create_time is replaced by the current time.
                                history.create_time = rdCloudHistory["create_time"] != DBNull.Value ? Convert.ToDateTime(rdCloudHistory["create_time"]) : DateTime.Now;
                                // Marks rows as read from the local database rather than fetched
                                // from a server.
                                history.from_web = false;
                                result.Add(history);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    result = null;
                    LogMessager.WriteInfo("QueryUserHistoryList exception:" + ex.Message);
                }
            }

            CloseDBConnection();
            return result;
        }
    }

    public class OperationHistory
    {
        ///   
        /// 历史记录ID 
        ///    
        public string id { get; set; }

        ///   
        /// 网盘ID  
        ///    
        public string cloud_id { get; set; }

        ///    
        /// 网盘名称  
        ///     
        public string cloud_type { get; set; }

        ///    
        /// 操作对象ID 
        ///     
        public string path_id { get; set; }

        ///    
        /// 操作对象名称 
        ///    
        public string name { get; set; }

        ///    
        /// 是否为文件夹 
        ///     
        public bool is_folder { get; set; }

        ///     
        /// 网盘账号昵称 
        ///     
        public string server_name { get; set; }

        ///     
        /// 操作对象所在的网盘目录,最多800字符
        ///     
        public string path { get; set; }

        ///     
        /// 大小信息 
        ///     
        public string size { get; set; }

        /// <summary>
        /// Numeric form of size, filled by QueryUserHistoryList; it is not written to the database.
        /// </summary>
        public long size_byte { get; set; }


        /// <summary>
        /// 相册id
        /// </summary>
        public string album_id { get; set; }

        ///    
        /// 操作账户ID 
        ///     
        public string account_name { get; set; }

        ///     
        /// 创建时间 
        ///     
        public DateTime create_time { get; set; }

        ///     
        /// 更新时间 
        ///     
        public DateTime updated_time { get; set; }

        //是否从服务器获取的数据
        public bool from_web { get; set; }
    }
}
