using System;
using System.Data.SQLite;
using ToolHelper.SysLog;

namespace ToolHelper.DataBase
{
    /// <summary>
    /// 网盘缩略图缓存记录
    /// </summary>
    public class CacheImageDB : DataBaseDB
    {
        private static CacheImageDB _instence = null;

        /// <summary>
        /// Lazily created shared instance; each call below opens and closes the connection itself.
        /// </summary>
        public static CacheImageDB getInstence()
        {
            if (_instence == null)
            {
                _instence = new CacheImageDB();
            }
            return _instence;
        }

        /// <summary>
        /// Returns false unless the connection is open; creates the CacheImage table on first use,
        /// so callers skip work when this fails.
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
                    cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='CacheImage'";
                    object scalar = cmd.ExecuteScalar();
                    // COUNT(*) should always return a value; the null check treats anything else
                    // as "no table".
                    int count = scalar != DBNull.Value && scalar != null ? Convert.ToInt32(scalar) : 0;
                    if (count == 0)
                    {
                        cmd.CommandText = "CREATE TABLE CacheImage (id INTEGER primary key autoincrement,image_name varchar(500)," +
                                          "file_id varchar(500),type varchar(50),account_name varchar(200),cloud_id varchar(200))";
                        cmd.ExecuteNonQuery();
                    }
                    result = true;
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(ex.StackTrace + "," + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 查询文件的缓存图片
        /// </summary>
        public CacheImageMode QueryCacheImage(string fileId, string accountName, string cloudId)
        {
            CacheImageMode result = null;
            // CloseDBConnection runs below even when opening failed or the table check returned
            // false.
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        // There is no uniqueness on file_id, account_name and cloud_id, so only
                        // the first row the reader returns is used.
                        cmd.CommandText = "select id,image_name,file_id,type from CacheImage where file_id=@file_id and account_name=@account_name and cloud_id=@cloud_id";
                        cmd.Parameters.AddWithValue("@file_id", fileId);
                        cmd.Parameters.AddWithValue("@account_name", accountName);
                        cmd.Parameters.AddWithValue("@cloud_id", cloudId);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            // No match or an error leaves result null.
                            if (reader.Read())
                            {
                                result = new CacheImageMode();
                                result.CacheId = Convert.ToInt32(reader["id"]);
                                result.ImageName = reader["image_name"] != DBNull.Value ? reader["image_name"].ToString() : "";
                                result.FileId = reader["file_id"] != DBNull.Value ? reader["file_id"].ToString() : "";
                                // Missing text columns become "" rather than null.
                                result.Type = reader["type"] != DBNull.Value ? reader["type"].ToString() : "";
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Query cache image exception:" + ex.Message);
                }
            }
            CloseDBConnection();
            return result;
        }

        /// <summary>
        /// 记录文件的缓存图片
        /// </summary>
        public void InsertCacheImage(string imageName, string fileId, string type, string accountName, string cloudId)
        {
            // Always inserts a new row; existing rows for the same file are left in place.
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        cmd.CommandText = "INSERT INTO CacheImage(image_name,file_id,type,account_name,cloud_id) VALUES (@image_name,@file_id,@type,@account_name,@cloud_id)";
                        cmd.Parameters.AddWithValue("@image_name", imageName);
                        cmd.Parameters.AddWithValue("@file_id", fileId);
                        cmd.Parameters.AddWithValue("@type", type);
                        cmd.Parameters.AddWithValue("@account_name", accountName);
                        cmd.Parameters.AddWithValue("@cloud_id", cloudId);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Add cache image exception:" + ex.Message);
                }
            }
            CloseDBConnection();
        }
    }
}
