/*
 * Stores per-user trial records in the SQLite table UserTryOut: last login time, upload and
 * download trial times, and two rate values, all matched by user name. Apart from early returns on
 * an empty name, each data method opens the connection it inherits from DataBaseDB and calls
 * CheckTableIsExist, which creates the table on first use. It then runs one parameterized
 * statement and calls CloseDBConnection, even when opening failed. RecordUserLoginTime first calls
 * QueryUserTryOut to choose between UPDATE and INSERT, so that query opens and closes the
 * connection before the write opens it again. Statement errors are logged through LogMessager and
 * become null or false results.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using ToolHelper.SysLog;

namespace ToolHelper.DataBase
{
    /// <summary>
    /// 用户试用版本试用时间统计表
    /// </summary>
    public class UserTryOutDB : DataBaseDB
    { 
        /// <summary>
        /// Shared instance handed out by getInstence; it stays null until the first call.
        /// </summary>
        private static UserTryOutDB _instence = null;
        public UserTryOutDB()
        { }

        #region 创建本地数据库

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call;
        /// the public constructor still lets callers build separate instances.
        /// </summary>
        public static UserTryOutDB getInstence()
        {
            if (_instence == null)
            {
                _instence = new UserTryOutDB();
                return _instence;
            }
            else
            {
                return _instence;
            }
        }

        /// <summary>
        /// 判断表是否存在，如果不存在则进行创建
        /// </summary>
        /// <returns></returns>
        private bool CheckTableIsExist()
        {
            // Does nothing and returns false unless sourceConn is non-null and already open, so
            // callers must open the connection first.
            var result = false;
            if (((this.sourceConn != null) && (this.sourceConn.State == System.Data.ConnectionState.Open)))
            {
                try
                {
                    using (SQLiteCommand sqliteCmd = new SQLiteCommand(sourceConn))
                    {
                        // sqlite_master lists the schema objects, so a count of 0 means the
                        // UserTryOut table has not been created yet.
                        string sql = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='UserTryOut'";

                        sqliteCmd.CommandText = sql;
                        object m_rcnt = sqliteCmd.ExecuteScalar();
                        // A null or DBNull scalar is treated as a count of 0, which leads to a
                        // create attempt.
                        int cnt = (m_rcnt != DBNull.Value && m_rcnt != null) ? Convert.ToInt32(m_rcnt) : 0;
                        if (cnt == 0)
                        {
                            // The trial-time and rate columns have no defaults, so a new row
                            // leaves them NULL until the Update methods fill them.
                            sqliteCmd.CommandText = "CREATE TABLE UserTryOut (id INTEGER primary key autoincrement,"
                                                                                + "user_name varchar(50),"
                                                                                + "login_time DATETIME,"
                                                                                + "upload_tryout_time DATETIME,"
                                                                                + "download_tryout_time DATETIME,"
                                                                                + "upload_increaserate REAL,"
                                                                                + "download_increaserate REAL)";
                            sqliteCmd.ExecuteNonQuery();
                        }
                        // True both when the table already existed and when it was just created.
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failed check or create makes every calling method skip its statement.
                    result = false;
                    LogMessager.WriteInfo(ex.StackTrace + "," + ex.Message.ToString());
                }
            }
            return result;
        }
        #endregion

        #region 增加用户登录系统时间

        /// <summary>
        /// 在系统中添加用户登录时间
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="serviceTime"></param>
        public void RecordUserLoginTime(string userName, DateTime serviceTime)
        {
            //容错处理,防止空格的存在
            if (string.IsNullOrEmpty(userName))
            {
                // Null or empty names are ignored without touching the database.
                return;
            }

            // Trimming makes " bob " and "bob" address the same row; QueryUserTryOut trims the
            // name again on its own.
            userName = userName.Trim();
            // QueryUserTryOut returns null both when no row matches and when the open, table check
            // or read fails, so any of those cases leads to the INSERT branch.
            if (this.QueryUserTryOut(userName) != null)
            {
                //当前用户已经存在，那么修改登录信息时间
                if (OpenDBConnection())
                {
                    if (CheckTableIsExist())
                    {
                        try
                        {
                            using (SQLiteCommand sCmd = new SQLiteCommand(this.sourceConn))
                            {
                                // Updates every row carrying this name, not only the first one
                                // QueryUserTryOut returned.
                                sCmd.CommandText = "UPDATE UserTryOut SET login_time=@login_time WHERE user_name=@user_name";
                                sCmd.Parameters.AddWithValue("@login_time", serviceTime);
                                sCmd.Parameters.AddWithValue("@user_name", userName);
                                sCmd.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo("Add UserTryOut Login Time Exception:" + ex.Message);
                        }
                    }
                }
                // Called whether or not OpenDBConnection succeeded.
                this.CloseDBConnection();
            }
            else
            {
                //当前用户不存在,那么增加
                if (this.OpenDBConnection())
                {
                    if (CheckTableIsExist())
                    {
                        try
                        {
                            using (SQLiteCommand sCmd = new SQLiteCommand(this.sourceConn))
                            {
                                // Only the name and login time are set; QueryUserTryOut reads the
                                // still-NULL trial times back as null and the NULL rates as 0.
                                sCmd.CommandText = "INSERT INTO UserTryOut(user_name,login_time) VALUES (@user_name,@login_time)";
                                sCmd.Parameters.AddWithValue("@user_name", userName);
                                sCmd.Parameters.AddWithValue("@login_time", serviceTime);
                                sCmd.ExecuteNonQuery();
                            }
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo("Add UserTryOut Login Time Exception:" + ex.Message);
                        }
                    }
                }
                this.CloseDBConnection();
            }
        }
        #endregion

        #region 查询指定用户的试用时间

        /// <summary>
        /// 根据用户名查询用户的试用记录
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public UserTryOutModel QueryUserTryOut(string userName)
        {
            //容错处理,防止空格的存在
            if (string.IsNullOrEmpty(userName))
            {
                // Null or empty input returns null before any database work, the same result as an
                // unknown user.
                return null;
            }

            UserTryOutModel model = null;
            // Trimmed so lookups match names stored by RecordUserLoginTime, which trims before
            // inserting.
            userName = userName.Trim();

            if (OpenDBConnection())
            {
                if (this.CheckTableIsExist())
                {
                    try
                    {

                        // The name is passed as a parameter, so quotes or other SQL characters in
                        // it are matched literally.
                        string sql = "select id,user_name,login_time,upload_tryout_time,download_tryout_time,upload_increaserate,download_increaserate from UserTryOut where user_name=@user_name";
                        using (SQLiteCommand sCmd = new SQLiteCommand(this.sourceConn))
                        {
                            sCmd.CommandText = sql;
                            sCmd.Parameters.AddWithValue("@user_name", userName);
                            using (SQLiteDataReader sreader = sCmd.ExecuteReader())
                            {
                                // The break at the end of the body means only the first matching
                                // row is mapped, even if several rows share the name.
                                while (sreader.Read())
                                {
                                    model = new UserTryOutModel();
                                    // A NULL id maps to 0.
                                    model.Id = sreader["id"] != DBNull.Value ? Convert.ToInt32(sreader["id"]) : 0;
                                    model.User_name = sreader["user_name"] != DBNull.Value ? sreader["user_name"].ToString() : "";

                                    // A NULL column leaves the nullable property null; a non-empty
                                    // value is reparsed from its text form.
                                    var login_time = sreader["login_time"] != DBNull.Value ? sreader["login_time"].ToString() : null;
                                    if (!string.IsNullOrEmpty(login_time))
                                    {
                                        DateTime datetime;
                                        // The TryParse result is ignored, so unparseable text
                                        // stores DateTime.MinValue rather than leaving the
                                        // property null.
                                        DateTime.TryParse(login_time, out datetime);
                                        model.Login_time = datetime;
                                    }

                                    var upload_tryout_time = sreader["upload_tryout_time"] != DBNull.Value ? sreader["upload_tryout_time"].ToString() : null;
                                    if (!string.IsNullOrEmpty(upload_tryout_time))
                                    {
                                        DateTime datetime;
                                        DateTime.TryParse(upload_tryout_time, out datetime);
                                        model.Upload_tryout_time = datetime;
                                    }

                                    var download_tryout_time = sreader["download_tryout_time"] != DBNull.Value ? sreader["download_tryout_time"].ToString() : null;
                                    if (!string.IsNullOrEmpty(download_tryout_time))
                                    {
                                        DateTime datetime;
                                        DateTime.TryParse(download_tryout_time, out datetime);
                                        model.Download_tryout_time = datetime;
                                    }

                                    // NULL rates become 0, so an unset rate cannot be told apart
                                    // from a stored 0.
                                    model.Upload_increaserate = sreader["upload_increaserate"] != DBNull.Value ? Convert.ToDouble(sreader["upload_increaserate"]) : 0;
                                    model.Download_increaserate = sreader["download_increaserate"] != DBNull.Value ? Convert.ToDouble(sreader["download_increaserate"]) : 0;
                                    break;
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception during the read discards a partly filled model, and the
                        // caller gets null.
                        model = null;
                        LogMessager.WriteInfo("QueryUserLogin exception:" + ex.Message);
                    }
                }
            }
            // Closes the connection even when OpenDBConnection returned false.
            this.CloseDBConnection();
            return model;
        }
        #endregion

        #region 更新用户的试用时间
        /// <summary>
        /// 更新用户试用时间
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="serviceTime"></param>
        /// <param name="updateType">更新类型：上传或下载</param>
        public bool UpdateTryoutTime(string userName, DateTime serviceTime, TryOutEnum updateType)
        {
            // Stays false when the open, table check or statement fails. userName is used exactly
            // as given, without trimming, so it must equal the stored trimmed name.
            var isSuccess = false;
            if (OpenDBConnection())
            {
                if (CheckTableIsExist())
                {
                    try
                    {
                        using (SQLiteCommand sqliteCmd = new SQLiteCommand(this.sourceConn))
                        {
                            // Any TryOutEnum value other than Upload writes the download column.
                            if (updateType == TryOutEnum.Upload)
                            {
                                sqliteCmd.CommandText = "UPDATE UserTryOut SET upload_tryout_time=@upload_tryout_time WHERE user_name=@user_name";
                                sqliteCmd.Parameters.AddWithValue("@upload_tryout_time", serviceTime);
                            }
                            else
                            {
                                sqliteCmd.CommandText = "UPDATE UserTryOut SET download_tryout_time=@download_tryout_time WHERE user_name=@user_name";
                                sqliteCmd.Parameters.AddWithValue("@download_tryout_time", serviceTime);
                            }
                            sqliteCmd.Parameters.AddWithValue("@user_name", userName);

                            var count = sqliteCmd.ExecuteNonQuery();
                            // UPDATE creates no row, so this is false for a user with no record;
                            // RecordUserLoginTime must have inserted the row first. Duplicate name
                            // rows all receive the time and give a count above 1.
                            isSuccess = (count > 0);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Add UserTryOut Login Time Exception:" + ex.Message);
                    }
                }
            }
            // Runs on every path, including after a failed open or a logged exception.
            this.CloseDBConnection();

            return isSuccess;
        }

        /// <summary>
        /// 更新用户的速率变化
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="increaserate"></param>
        /// <param name="updateType">更新类型：上传或下载</param>
        public bool UpdateTryoutIncreaserate(string userName, double increaserate, TryOutEnum updateType)
        {
            // Same flow as UpdateTryoutTime, but it writes a rate instead of a time; userName is
            // not trimmed here either.
            var isSuccess = false;
            if (OpenDBConnection())
            {
                if (CheckTableIsExist())
                {
                    try
                    {
                        using (SQLiteCommand sqliteCmd = new SQLiteCommand(this.sourceConn))
                        {
                            // Non-Upload values select the download_increaserate column.
                            if (updateType == TryOutEnum.Upload)
                            {
                                sqliteCmd.CommandText = "UPDATE UserTryOut SET upload_increaserate=@upload_increaserate WHERE user_name=@user_name";
                                sqliteCmd.Parameters.AddWithValue("@upload_increaserate", increaserate);
                            }
                            else
                            {
                                sqliteCmd.CommandText = "UPDATE UserTryOut SET download_increaserate=@download_increaserate WHERE user_name=@user_name";
                                sqliteCmd.Parameters.AddWithValue("@download_increaserate", increaserate);
                            }
                            sqliteCmd.Parameters.AddWithValue("@user_name", userName);

                            var count = sqliteCmd.ExecuteNonQuery();
                            // For example, one matching row gives count 1 and true, while an
                            // unknown name gives 0 and false.
                            isSuccess = (count > 0);
                        }

                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Add UserTryOut Login Time Exception:" + ex.Message);
                    }
                }
            }
            // Closes the connection regardless of the outcome above.
            this.CloseDBConnection();

            // False covers both failure and a missing user row; the caller cannot tell them apart.
            return isSuccess;
        }
        #endregion
    }
}
