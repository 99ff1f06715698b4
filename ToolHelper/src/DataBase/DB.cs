using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ToolHelper.DataBase;

namespace ToolHelper.DataBase
{
    public class iCloudDB : DataBaseDB
    {
        private static iCloudDB _instence = null;
        public iCloudDB()
        {
        }

        public static iCloudDB getInstence()
        {
            if (_instence == null)
            {
                _instence = new iCloudDB();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        /// <summary>
        /// 检测并创建 数据表
        /// </summary>
        /// <returns></returns>
        bool CheckTableIsExist()
        {
            bool isExist = false;
            if (sourceConn == null || sourceConn.State != System.Data.ConnectionState.Open)
            {
                return isExist;
            }
            try
            {
                using (SQLiteCommand command = new SQLiteCommand(sourceConn))
                {
                    string cmdStr = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='iCloudData'";
                    command.CommandText = cmdStr;
                    object objExist = command.ExecuteScalar();
                    int exist = objExist != DBNull.Value && objExist != null ? Convert.ToInt32(objExist) : 0;
                    if (exist == 0)
                    {
                        command.CommandText = "CREATE TABLE iCloudData (id INTEGER primary key autoincrement,user_name varchar(500),cookie BLOB,create_time DATETIME, last_time DATETIME,drive_id varchar(200),email varchar(200),drive_total DOUBLE,drive_used DOUBLE,account_name varchar(200))";

                        command.ExecuteNonQuery();
                    }
                    isExist = true;
                }
            }
            catch (Exception ex)
            {
                isExist = false;
                SysLog.LogMessager.WriteInfo(ex.StackTrace + "," + ex.Message.ToString());
            }
            return isExist;
        }

        /// <summary>
        /// 插入iCloud帐号
        /// </summary>
        /// <param name="icloudModel"></param>
        public int InsertiCloudData(iCloudModel icloudModel)
        {
            if (icloudModel == null)
            {
                return -1;
            }

            if (string.IsNullOrEmpty(icloudModel.UserName) || icloudModel.Cookie == null)
            {
                return -1;
            }

            if (string.IsNullOrEmpty(icloudModel.Account_name))
            {
                return -2;
            }

            int rows = -1;
            string user_name = icloudModel.UserName.Trim().ToLower();
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    string acountName = icloudModel.Account_name.Trim().ToLower();
                    using (SQLiteCommand command = new SQLiteCommand(sourceConn))
                    {
                        string commandText = "INSERT INTO iCloudData(user_name,cookie,create_time,last_time,drive_id,email,drive_total,drive_used,account_name) VALUES (@user_name,@cookie,@create_time,@last_time,@drive_id,@email,@drive_total,@drive_used,@account_name)";
                        command.CommandText = commandText;
                        command.Parameters.AddWithValue("@user_name", user_name);
                        command.Parameters.AddWithValue("@cookie", icloudModel.Cookie);
                        command.Parameters.AddWithValue("@create_time", DateTime.Now);
                        command.Parameters.AddWithValue("@last_time", DateTime.Now);
                        command.Parameters.AddWithValue("@drive_id", icloudModel.DriveId);
                        command.Parameters.AddWithValue("@email", icloudModel.CloudEmail);
                        command.Parameters.AddWithValue("@drive_total", icloudModel.CloudTotal);
                        command.Parameters.AddWithValue("@drive_used", icloudModel.CloudUsed);
                        command.Parameters.AddWithValue("@account_name", acountName);
                        rows = command.ExecuteNonQuery();
                        if (rows > 0)
                        {
                            using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                            {
                                cmd.CommandText = "select last_insert_rowid() as last_id from iCloudData";
                                using (SQLiteDataReader dataReader = cmd.ExecuteReader())
                                {
                                    while (dataReader.Read())
                                    {
                                        rows = dataReader["last_id"] != DBNull.Value ? Convert.ToInt32(dataReader["last_id"]) : 0;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    rows = -1;
                    SysLog.LogMessager.WriteInfo("Add icloud data exception:" + ex.Message);
                }
            }
            CloseDBConnection();
            return rows;
        }

        public void UpdateiCloudLoginCookie(iCloudModel icloudModel)
        {
            if (OpenDBConnection())
            {
                try
                {
                    using (SQLiteCommand command = new SQLiteCommand(sourceConn))
                    {
                        string commandText = "UPDATE iCloudData set cookie=@cookie where drive_id=@drive_id";
                        command.CommandText = commandText;
                        command.Parameters.AddWithValue("@cookie", icloudModel.Cookie);
                        command.Parameters.AddWithValue("@drive_id", icloudModel.DriveId);
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    SysLog.LogMessager.WriteDebug(ex.StackTrace + "," + ex.Message.ToString());
                }
            }
            CloseDBConnection();
        }
        /// <summary>
        /// 查询所有iCloud帐号
        /// </summary>
        /// <returns></returns>
        public List<iCloudModel> QueryiCloudData(string accountName)
        {
            if (string.IsNullOrEmpty(accountName))
            {
                return null;
            }
            string account_name = accountName.Trim().ToLower();
            List<iCloudModel> recordList = null;
            if (OpenDBConnection() && CheckTableIsExist())
            {
                recordList = new List<iCloudModel>();
                try
                {
                    using (SQLiteCommand command = new SQLiteCommand(sourceConn))
                    {
                        command.CommandText = "select id,user_name,cookie,create_time,last_time,drive_id,email,drive_total,drive_used,account_name from iCloudData where account_name=@account_name ORDER BY last_time DESC";
                        command.Parameters.AddWithValue("@account_name", account_name);
                        using (SQLiteDataReader dataReader = command.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                iCloudModel iClouds = new iCloudModel();
                                iClouds.Id = dataReader["id"] != DBNull.Value ? Convert.ToInt32(dataReader["id"]) : 0;
                                iClouds.UserName = dataReader["user_name"] != DBNull.Value ? dataReader["user_name"].ToString() : "";
                                iClouds.Cookie = dataReader["cookie"] != DBNull.Value ? (byte[])(dataReader["cookie"]) : null;
                                iClouds.CreateTime = dataReader["create_time"] != DBNull.Value ? dataReader.GetDateTime(3) : DateTime.Now;
                                iClouds.LastTime = dataReader["last_time"] != DBNull.Value ? dataReader.GetDateTime(4) : DateTime.Now;
                                iClouds.DriveId = dataReader["drive_id"] != DBNull.Value ? dataReader["drive_id"].ToString() : "";
                                iClouds.CloudEmail = dataReader["email"] != DBNull.Value ? dataReader["email"].ToString() : "";
                                double cTotal = dataReader["drive_total"] != DBNull.Value ? Convert.ToDouble(dataReader["drive_total"]) : 0.0f;
                                double cUsed = dataReader["drive_used"] != DBNull.Value ? Convert.ToDouble(dataReader["drive_used"]) : 0.0f;
                                iClouds.Account_name = dataReader["account_name"] != DBNull.Value ? dataReader["account_name"].ToString() : "";

                                iClouds.CloudTotal = (long)cTotal;
                                iClouds.CloudUsed = (long)cUsed;
                                recordList.Add(iClouds);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    SysLog.LogMessager.WriteInfo("Query all icloud data exception:" + ex.Message);
                }
            }
            CloseDBConnection();
            return recordList;
        }

        /// <summary>
        /// 根据用户名查询iCloud帐号
        /// </summary>
        /// <returns></returns>
        public iCloudModel QueryiCloudUserName(string user_name, string accountName)
        {
            if (string.IsNullOrEmpty(user_name))
            {
                return null;
            }
            string userName = user_name.Trim().ToLower();
            if (string.IsNullOrEmpty(accountName))
            {
                return null;
            }
            string account_name = accountName.Trim().ToLower();

            iCloudModel iClouds = null;
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand command = new SQLiteCommand(sourceConn))
                    {
                        command.CommandText = "select id,user_name,cookie,create_time,last_time,drive_id,email,drive_total,drive_used,account_name from iCloudData WHERE user_name=@user_name and account_name=@account_name";
                        command.Parameters.AddWithValue("@user_name", userName);
                        command.Parameters.AddWithValue("@account_name", account_name);
                        using (SQLiteDataReader dataReader = command.ExecuteReader())
                        {
                            while (dataReader.Read())
                            {
                                iClouds = new iCloudModel();
                                iClouds.Id = dataReader["id"] != DBNull.Value ? Convert.ToInt32(dataReader["id"]) : 0;
                                iClouds.UserName = dataReader["user_name"] != DBNull.Value ? dataReader["user_name"].ToString() : "";
                                iClouds.Cookie = dataReader["cookie"] != DBNull.Value ? (byte[])(dataReader["cookie"]) : null;
                                iClouds.CreateTime = dataReader["create_time"] != DBNull.Value ? dataReader.GetDateTime(3) : DateTime.Now;
                                iClouds.LastTime = dataReader["last_time"] != DBNull.Value ? dataReader.GetDateTime(4) : DateTime.Now;
                                iClouds.DriveId = dataReader["drive_id"] != DBNull.Value ? dataReader["drive_id"].ToString() : "";
                                iClouds.CloudEmail = dataReader["email"] != DBNull.Value ? dataReader["email"].ToString() : "";
                                double cTotal = dataReader["drive_total"] != DBNull.Value ? Convert.ToDouble(dataReader["drive_total"]) : 0.0f;
                                double cUsed = dataReader["drive_used"] != DBNull.Value ? Convert.ToDouble(dataReader["drive_used"]) : 0.0f;
                                iClouds.Account_name = dataReader["account_name"] != DBNull.Value ? dataReader["account_name"].ToString() : "";
                                iClouds.CloudTotal = (long)cTotal;
                                iClouds.CloudUsed = (long)cUsed;
                                break;
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    SysLog.LogMessager.WriteInfo("Query icloud data exception:" + ex.Message);
                }
            }
            CloseDBConnection();
            return iClouds;
        }

        /// <summary>
        /// 根据id删除一条iCloud帐号
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeleteiCloudData(int id)
        {
            int line = 0;
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand command = new SQLiteCommand(sourceConn))
                    {
                        string commandText = "Delete from iCloudData where id=@id";
                        command.CommandText = commandText;
                        command.Parameters.AddWithValue("@id", id);
                        line = command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    SysLog.LogMessager.WriteInfo("Delete icloud data exception:" + ex.Message);
                }
            }
            CloseDBConnection();
            if (line <= 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// iCloud帐号模型
    /// </summary>
    public class iCloudModel
    {
        private int _id;
        private byte[] _cookie;
        private DateTime _createTime;
        private DateTime _lastTime;
        private string _userName = "";
        private string _driveId = "";
        private string _cloudEmail = "";
        private long _cloudTotal;
        private long _cloudUsed;
        private string _account_name = "";

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
            }

        }

        public byte[] Cookie
        {
            get { return _cookie; }
            set
            {
                _cookie = value;
            }
        }

        public DateTime CreateTime
        {
            get { return _createTime; }
            set
            {
                _createTime = value;
            }
        }

        public DateTime LastTime
        {
            get { return _lastTime; }
            set
            {
                _lastTime = value;
            }
        }

        public string DriveId
        {
            get { return _driveId; }
            set
            {
                _driveId = value;
            }
        }

        public string CloudEmail
        {
            get { return _cloudEmail; }
            set
            {
                _cloudEmail = value;
            }
        }

        public long CloudTotal
        {
            get { return _cloudTotal; }
            set
            {
                _cloudTotal = value;
            }
        }

        public long CloudUsed
        {
            get { return _cloudUsed; }
            set
            {
                _cloudUsed = value;
            }

        }
        public string Account_name
        {
            get { return _account_name; }
            set
            {
                _account_name = value;
            }
        }

    }
}
