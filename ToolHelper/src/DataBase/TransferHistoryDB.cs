using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ToolHelper.Common;
using ToolHelper.Model;
using ToolHelper.SysLog;

namespace ToolHelper.DataBase
{
    /// <summary>
    /// 传输历史记录
    /// </summary>
    public class TransferHistoryDB : DataBaseDB
    {
        private static TransferHistoryDB _instence = null;

        /// <summary>
        /// Lazily created shared instance; each method opens and closes the connection itself.
        /// </summary>
        public static TransferHistoryDB getInstance()
        {
            if (_instence == null)
            {
                _instence = new TransferHistoryDB();
            }
            return _instence;
        }

        /// <summary>
        /// Returns false unless the connection is open; creates TransferHistory on first use.
        /// Column names must match the SQL in the methods below.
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
                    cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='TransferHistory'";
                    object scalar = cmd.ExecuteScalar();
                    int count = scalar != DBNull.Value && scalar != null ? Convert.ToInt32(scalar) : 0;
                    if (count == 0)
                    {
                        cmd.CommandText = "CREATE TABLE TransferHistory (id INTEGER primary key autoincrement,history_name varchar(500)," +
                                          "history_path varchar(800),is_folder INTEGER,is_compelete INTEGER,file_type INTEGER,file_mime_type varchar(200)," +
                                          "cloud_type INTEGER,cloud_identify_id varchar(200),target_file_id varchar(500),source_file_id varchar(500)," +
                                          "transfer_type INTEGER,transfer_status INTEGER,transfer_size INTEGER,transfer_total_size INTEGER," +
                                          "failed_reson varchar(500),account_name varchar(200),create_time DATETIME)";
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
        /// 记录一条新的传输，写回 HistoryID
        /// </summary>
        public void RecordHistoryInfo(HistoryModel history)
        {
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        // last_insert_rowid() runs in the same command on the same connection, so
                        // ExecuteScalar returns this row's id.
                        cmd.CommandText = "INSERT INTO TransferHistory(history_name,history_path,is_folder,is_compelete,file_type,file_mime_type,cloud_type," +
                            "cloud_identify_id,target_file_id,source_file_id,transfer_type,transfer_status,transfer_size,transfer_total_size,failed_reson,account_name,create_time)" +
                            " VALUES (@history_name,@history_path,@is_folder,@is_compelete,@file_type,@file_mime_type,@cloud_type,@cloud_identify_id,@target_file_id," +
                            "@source_file_id,@transfer_type,@transfer_status,@transfer_size,@transfer_total_size,@failed_reson,@account_name,@create_time);" +
                            " select last_insert_rowid()";
                        cmd.Parameters.AddWithValue("@history_name", history.HistoryName);
                        cmd.Parameters.AddWithValue("@is_folder", history.IsFolder ? 1 : 0);
                        cmd.Parameters.AddWithValue("@file_type", (int)history.FileType);
                        cmd.Parameters.AddWithValue("@file_mime_type", history.FileMimyType);
                        cmd.Parameters.AddWithValue("@cloud_type", (int)history.CloudType);
                        cmd.Parameters.AddWithValue("@cloud_identify_id", history.CloudIdentifyId);
                        cmd.Parameters.AddWithValue("@target_file_id", history.TargetFileId);
                        cmd.Parameters.AddWithValue("@source_file_id", history.SourceFileId);
                        cmd.Parameters.AddWithValue("@transfer_type", (int)history.TransferEnumType);
                        cmd.Parameters.AddWithValue("@account_name", history.BelongAccountName);
                        cmd.Parameters.AddWithValue("@create_time", DateTime.Now);
                        // Adds the six status parameters that the INSERT and UPDATE share; any of
                        // their names left unbound would fail the command.
                        AddStatusParameters(cmd, history);
                        // HistoryID is written only on success; after an error it keeps its
                        // previous value.
                        history.HistoryID = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Record transfer history exception:" + ex.Message);
                }
            }
            CloseDBConnection();
        }

        /// <summary>
        /// 传输结束后更新状态、大小和路径
        /// </summary>
        public void UpdateRecordHistoryInfo(HistoryModel history)
        {
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        // Keyed on HistoryID, so RecordHistoryInfo must have stored the row and
                        // set the id first. Name, type and cloud fields are not updated.
                        cmd.CommandText = "UPDATE TransferHistory SET history_path=@history_path,is_compelete=@is_compelete,transfer_status=@transfer_status," +
                            "transfer_size=@transfer_size,transfer_total_size=@transfer_total_size,failed_reson=@failed_reson where id=@id";
                        cmd.Parameters.AddWithValue("@id", history.HistoryID);
                        AddStatusParameters(cmd, history);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Update transfer history exception:" + ex.Message);
                }
            }
            CloseDBConnection();
        }

        /// <summary>
        /// 已结束（完成或失败）的传输记录
        /// </summary>
        public List<HistoryModel> GetRecordHistoryDatas(string accountName)
        {
            // Rows whose status is TransferComplete or TransferFailed, newest first.
            return QueryHistory(accountName, "in");
        }

        /// <summary>
        /// 未结束的传输记录
        /// </summary>
        public List<HistoryModel> GetINGRecordHistoryDatas(string accountName)
        {
            // Every other status, including stopped and waiting transfers, newest first.
            return QueryHistory(accountName, "not in");
        }

        public void ClearItemByHistoryID(int historyId)
        {
            // historyId is an int, so only its digits reach the SQL text.
            Execute("delete from TransferHistory where id=" + historyId);
        }

        public void ClearAllHistoryInfo()
        {
            Execute("delete from TransferHistory");
        }

        /// <summary>
        /// Shared by insert and update so both write the same status columns from the same model
        /// fields.
        /// </summary>
        private void AddStatusParameters(SQLiteCommand cmd, HistoryModel history)
        {
            cmd.Parameters.AddWithValue("@history_path", history.HistoryPath);
            cmd.Parameters.AddWithValue("@is_compelete", history.IsCompelete ? 1 : 0);
            cmd.Parameters.AddWithValue("@transfer_status", (int)history.TransferStatusEnumType);
            cmd.Parameters.AddWithValue("@transfer_size", history.TransferSize);
            cmd.Parameters.AddWithValue("@transfer_total_size", history.TransferTotalSize);
            cmd.Parameters.AddWithValue("@failed_reson", history.FailedResonText);
        }

        /// <summary>
        /// statusIn is placed directly into the SQL text; the only callers pass "in" or "not in".
        /// </summary>
        private List<HistoryModel> QueryHistory(string accountName, string statusIn)
        {
            List<HistoryModel> result = new List<HistoryModel>();
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        // The status list comes from the enum's integer values, so stored statuses
                        // depend on the enum order.
                        cmd.CommandText = string.Format("select * from TransferHistory where account_name=@account_name and transfer_status {0} ({1},{2}) order by id DESC",
                            statusIn, (int)ListViewSourceTypeEnum.TransferComplete, (int)ListViewSourceTypeEnum.TransferFailed);
                        cmd.Parameters.AddWithValue("@account_name", accountName);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                HistoryModel history = new HistoryModel();
                                history.HistoryID = Convert.ToInt32(reader["id"]);
                                // "as string" turns NULL text columns into null rather than "".
                                history.HistoryName = reader["history_name"] as string;
                                history.HistoryPath = reader["history_path"] as string;
                                // A NULL in a numeric column throws; the catch then returns the
                                // rows read so far.
                                history.IsFolder = Convert.ToInt32(reader["is_folder"]) == 1;
                                history.IsCompelete = Convert.ToInt32(reader["is_compelete"]) == 1;
                                history.FileType = (FileTypeEnum)Convert.ToInt32(reader["file_type"]);
                                history.FileMimyType = reader["file_mime_type"] as string;
                                history.CloudType = (CloudEnum)Convert.ToInt32(reader["cloud_type"]);
                                history.CloudIdentifyId = reader["cloud_identify_id"] as string;
                                history.TargetFileId = reader["target_file_id"] as string;
                                history.SourceFileId = reader["source_file_id"] as string;
                                history.TransferEnumType = (TransferTypeEnum)Convert.ToInt32(reader["transfer_type"]);
                                history.TransferStatusEnumType = (ListViewSourceTypeEnum)Convert.ToInt32(reader["transfer_status"]);
                                history.TransferSize = Convert.ToInt64(reader["transfer_size"]);
                                history.TransferTotalSize = Convert.ToInt64(reader["transfer_total_size"]);
                                history.FailedResonText = reader["failed_reson"] as string;
                                history.BelongAccountName = reader["account_name"] as string;
                                result.Add(history);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On error the list may be partial, not empty.
                    LogMessager.WriteInfo("Query transfer history exception:" + ex.Message);
                }
            }
            CloseDBConnection();
            return result;
        }

        /// <summary>
        /// Shared by both deletes, so the log text says "Clear" for either one.
        /// </summary>
        private void Execute(string sql)
        {
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sql, sourceConn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Clear transfer history exception:" + ex.Message);
                }
            }
            CloseDBConnection();
        }
    }
}
