/*
 * Keeps per-user login records in a SQLite table named UserLogin, through the connection that
 * DataBaseDB supplies as sourceConn, OpenDBConnection and CloseDBConnection. Each operation opens
 * the connection and makes sure the table exists, creating it on first use. It then runs one
 * parameterized command, logs any exception instead of rethrowing it, and closes the connection
 * again. RecordUserLogin looks the name up first to choose between insert and update, and caches
 * the name and password so RecordUserPassword can replay them. Reads map rows into LocalLoginData.
 * The remember_me column holds 0 for "remember" and 1 for "don't remember", and readers force 1
 * whenever the stored password is empty.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using ToolHelper.Common;
using ToolHelper.SysLog;

namespace ToolHelper.DataBase
{
    public class UserLoginDB : DataBaseDB
    {
        private LocalLoginData _currentUserLogin;
        public LocalLoginData CurrentUserLogin
        {
            get { return _currentUserLogin; }
            set { _currentUserLogin = value; }
        }

        /// <summary>
        /// Last name and encrypted password passed to RecordUserLogin, kept so RecordUserPassword
        /// can write them again later with remember-me switched on.
        /// </summary>
        string userName;
        string userPassword;
        static UserLoginDB _instence;

        public UserLoginDB() : base() { }

        /// <summary>
        /// Creates the shared instance on the first call and returns that same object on every
        /// later call. The public constructor still allows separate instances, each with its own
        /// cached fields.
        /// </summary>
        public static UserLoginDB getInstence()
        {
            if (_instence == null)
            {
                _instence = new UserLoginDB();
                return _instence;
            }
            else
                return _instence;
        }

        /// <summary>
        /// Returns false at once if the connection is not open. Callers chain it after
        /// OpenDBConnection with &amp;&amp;, so it runs only when opening succeeded. It returns
        /// true when the table already existed or was just created, and false with a log entry when
        /// either SQL command throws.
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
                    string strCmdText = "SELECT COUNT(*) FROM sqlite_master where type='table' and name='UserLogin'";
                    cmd.CommandText = strCmdText;

                    object scalar = cmd.ExecuteScalar();
                    // A null or DBNull scalar counts as 0, which leads to the CREATE TABLE below
                    // instead of a conversion error.
                    int count = scalar != DBNull.Value && scalar != null ? Convert.ToInt32(scalar) : 0;
                    if (count == 0)
                    {
                        cmd.CommandText = "CREATE TABLE UserLogin (id INTEGER primary key autoincrement,user_name varchar(50)," +
                                            "user_pass varchar(500),image_name varchar(500),create_time DATETIME, " +
                                            "last_time DATETIME,remember_me INTEGER)";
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
        /// 记录用户登录信息只能在用户登录验证通过的情况下才能记录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="encryptPass"></param>
        /// <param name="remember_me">是否记住用户密码</param>
        public int RecordUserLogin(string userName, string encryptPass, bool remember_me)
        {
            // The cache is overwritten before the name is validated, so even an empty name
            // replaces what RecordUserPassword would replay.
            this.userName = userName;
            this.userPassword = encryptPass;
            int result = 0;

            // An empty or null name writes nothing and returns 0.
            if (string.IsNullOrEmpty(userName))
                return result;

            // QueryUserLogin opens and closes the connection itself, so the insert or update that
            // follows opens it a second time. Both helpers swallow their own errors, so the return
            // value only tells which path ran.
            if (QueryUserLogin(userName) == null)
            {
                //添加新用户登录信息
                InsertUserLogin(userName, encryptPass, remember_me);
                // 1 means a new row was attempted, and 0 means an existing row was updated or the
                // name was empty.
                result = 1;
            }
            else
            {
                //更新登录信息
                UpdateUserLogin(userName, encryptPass, remember_me);
            }
            return result;
        }

        /// <summary>
        /// Replays the cached credentials with remember_me true. For example, after
        /// RecordUserLogin("a", "x", false) stored an empty password, this call finds the row and
        /// updates it to password "x" with remember_me 0.
        /// </summary>
        public void RecordUserPassword()
        {
            RecordUserLogin(this.userName, this.userPassword, true);
        }

        private void UpdateUserLogin(string userName, string encryptPass, bool remember_me)
        {
            // CloseDBConnection below runs whether or not opening or the table check succeeded.
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        string strSql = "UPDATE UserLogin SET user_pass=@user_pass,last_time=@last_time,remember_me=@remember_me where user_name=@user_name";
                        cmd.CommandText = strSql;
                        // When the user does not want the password remembered, the stored password
                        // is cleared to "" instead of keeping the old one.
                        cmd.Parameters.AddWithValue("@user_pass", remember_me ? encryptPass : "");
                        cmd.Parameters.AddWithValue("@last_time", DateTime.Now);
                        cmd.Parameters.AddWithValue("@user_name", userName);
                        // The flag is stored inverted: true becomes 0 and false becomes 1, the
                        // same encoding the readers expect.
                        cmd.Parameters.AddWithValue("@remember_me", remember_me ? 0 : 1);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Update userlogin exception:" + ex.Message);
                }
            }

            CloseDBConnection();
        }

        private void InsertUserLogin(string userName, string encryptPass, bool remember_me)
        {
            if (string.IsNullOrEmpty(userName))
                return;
            // The trimmed name is what gets stored. QueryUserLogin(string) trims too, so later
            // lookups of the same name with surrounding spaces still find this row.
            userName = userName.Trim();
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        string strSql = "";
                        // The non-short-circuit & behaves like && here because both operands are
                        // plain bools. The password and flag are written only when a non-empty
                        // password should be remembered. Otherwise both columns stay NULL, which
                        // readers turn into an empty password and RememberMe 1.
                        if (!string.IsNullOrEmpty(encryptPass) & remember_me)
                        {
                            strSql = "INSERT INTO UserLogin(user_name,user_pass,create_time ,last_time,remember_me) \r\n                        VALUES(@user_name,@user_pass,@create_time,@last_time,@remember_me)";
                        }
                        else
                        {
                            strSql = "INSERT INTO UserLogin(user_name,create_time ,last_time) \r\n                        VALUES(@user_name,@create_time,@last_time)";
                        }

                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@user_name", userName);
                        // Repeats the condition above so the parameters added always match the
                        // placeholders in the chosen INSERT text.
                        if (!string.IsNullOrEmpty(encryptPass) & remember_me)
                        {
                            cmd.Parameters.AddWithValue("@user_pass", encryptPass);
                            // Inside this branch remember_me is always true, so this always stores
                            // 0.
                            cmd.Parameters.AddWithValue("@remember_me", remember_me ? 0 : 1);
                        }
                        cmd.Parameters.AddWithValue("@create_time", DateTime.Now);
                        cmd.Parameters.AddWithValue("@last_time", DateTime.Now);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Add userlogin exception:" + ex.Message);
                }
            }

            CloseDBConnection();
        }

        /// <summary>
        /// 根据用户名查询登录信息
        /// </summary>
        /// <param name="userName"></param>
        public LocalLoginData QueryUserLogin(string userName = null)
        {
            // Returns null for an empty name, for no matching row, when the connection or table
            // check fails, or when an exception is logged.
            LocalLoginData result = null;
            if (string.IsNullOrEmpty(userName))
                return null;

            userName = userName.Trim();
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    string strSql = "select id,user_name,user_pass,image_name,remember_me from UserLogin where user_name=@user_name";

                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@user_name", userName);
                        using (SQLiteDataReader accountInfo = cmd.ExecuteReader())
                        {
                            // Both branches break after the first row, so if several rows share a
                            // name, only the first one the reader yields is returned.
                            while (accountInfo.Read())
                            {
                                result = new LocalLoginData();
                                result.UserId = accountInfo["id"] != DBNull.Value ? Convert.ToInt32(accountInfo["id"]) : 0;
                                result.UserName = accountInfo["user_name"] != DBNull.Value ? accountInfo["user_name"].ToString() : "";
                                result.ImageName = accountInfo["image_name"] != DBNull.Value ? accountInfo["image_name"].ToString() : "";
                                result.UserPass = accountInfo["user_pass"] != DBNull.Value ? accountInfo["user_pass"].ToString() : "";
                                result.RememberMe = accountInfo["remember_me"] != DBNull.Value ? Convert.ToInt32(accountInfo["remember_me"]) : 0;
                                // A row with no stored password is reported with RememberMe 1,
                                // whatever the column holds. A NULL column would otherwise read as
                                // 0, meaning "remember".
                                if (!string.IsNullOrEmpty(result.UserPass))
                                    break;
                                else
                                {
                                    result.RememberMe = 1;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    result = null;
                    LogMessager.WriteInfo("QueryUserLogin exception:" + ex.Message);
                }
            }

            CloseDBConnection();
            return result;
        }

        /// <summary>
        /// A call written as QueryUserLogin() with no arguments resolves to this overload, not to
        /// the string version with its optional parameter. The result is null when opening or the
        /// table check fails, and an empty list when there are no rows. If reading throws partway,
        /// the rows added before the exception are still returned.
        /// </summary>
        public List<LocalLoginData> QueryUserLogin()
        {
            List<LocalLoginData> result = null;

            if (OpenDBConnection() && CheckTableIsExist())
            {
                result = new List<LocalLoginData>();
                try
                {
                    string strSql = "select id,user_name,user_pass,image_name,remember_me from UserLogin";

                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        cmd.CommandText = strSql;
                        using (SQLiteDataReader accountInfo = cmd.ExecuteReader())
                        {
                            while (accountInfo.Read())
                            {
                                LocalLoginData temp = new LocalLoginData();
                                temp.UserId = accountInfo["id"] != DBNull.Value ? Convert.ToInt32(accountInfo["id"]) : 0;
                                temp.UserName = accountInfo["user_name"] != DBNull.Value ? accountInfo["user_name"].ToString() : "";
                                temp.ImageName = accountInfo["image_name"] != DBNull.Value ? accountInfo["image_name"].ToString() : "";
                                temp.UserPass = accountInfo["user_pass"] != DBNull.Value ? accountInfo["user_pass"].ToString() : "";
                                temp.RememberMe = accountInfo["remember_me"] != DBNull.Value ? Convert.ToInt32(accountInfo["remember_me"]) : 0;
                                if (string.IsNullOrEmpty(temp.UserPass))
                                {
                                    temp.RememberMe = 1;
                                }
                                result.Add(temp);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Add userlogin exception:" + ex.Message);
                }
            }

            CloseDBConnection();
            return result;
        }

        /// <summary>
        /// 打开密码的记录
        /// </summary>
        /// <returns></returns>
        public List<LocalLoginData> QueryUserLoginRememberPass()
        {
            List<LocalLoginData> result = null;

            if (OpenDBConnection() && CheckTableIsExist())
            {
                result = new List<LocalLoginData>();
                try
                {
                    // Returns every row, including those without a stored password, ordered newest
                    // last_time first. UpdateUserImage and each login update bump last_time, so
                    // they move a user to the front.
                    string strSql = "select id,user_name,user_pass,image_name,remember_me from UserLogin ORDER BY last_time DESC";

                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        cmd.CommandText = strSql;
                        using (SQLiteDataReader accountInfo = cmd.ExecuteReader())
                        {
                            while (accountInfo.Read())
                            {
                                LocalLoginData temp = new LocalLoginData();
                                temp.UserId = accountInfo["id"] != DBNull.Value ? Convert.ToInt32(accountInfo["id"]) : 0;
                                temp.UserName = accountInfo["user_name"] != DBNull.Value ? accountInfo["user_name"].ToString() : "";
                                temp.ImageName = accountInfo["image_name"] != DBNull.Value ? accountInfo["image_name"].ToString() : "";
                                temp.UserPass = accountInfo["user_pass"] != DBNull.Value ? accountInfo["user_pass"].ToString() : "";
                                // Converted as for the single-row lookup, with the same override
                                // below for empty passwords.
                                temp.RememberMe = accountInfo["remember_me"] != DBNull.Value ? Convert.ToInt32(accountInfo["remember_me"]) : 0;//1不记住
                                if (string.IsNullOrEmpty(temp.UserPass))
                                {
                                    temp.RememberMe = 1; //密码为空的时候记住密码选项--不记住
                                }
                                result.Add(temp);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Add userlogin exception:" + ex.Message);
                }
            }

            CloseDBConnection();
            return result;
        }

        /// <summary>
        /// 删除记住网盘帐号的数据
        /// </summary>
        /// <returns></returns>
        public bool DeleteRememberUserLogin(int userid)
        {
            // Stays 0 unless the DELETE runs, so a failed open, a failed table check or an
            // exception all produce false.
            int result = 0;
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        string strSql = "Delete from UserLogin where id=@id";
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@id", userid);
                        result = cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Delete userlogin exception:" + ex.Message);
                }
            }

            CloseDBConnection();

            // True only when at least one row with that id was removed. An unknown id also gives
            // false.
            if (result <= 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 更新用户设置的头像
        /// </summary>
        public void UpdateUserImage(string userName, string imageName)
        {
            // Skips only when both arguments are empty. If just one is empty, the update still
            // runs with that empty value.
            if (string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(imageName))
                return;
            if (OpenDBConnection() && CheckTableIsExist())
            {
                try
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(sourceConn))
                    {
                        // Besides the image, this bumps last_time, which changes the order
                        // QueryUserLoginRememberPass returns.
                        string strSql = "UPDATE UserLogin SET image_name=@image_name,last_time=@last_time where user_name=@user_name";
                        cmd.CommandText = strSql;
                        cmd.Parameters.AddWithValue("@image_name", imageName);
                        cmd.Parameters.AddWithValue("@last_time", DateTime.Now);
                        cmd.Parameters.AddWithValue("@user_name", userName);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Add userlogin exception:" + ex.Message);
                }
            }

            CloseDBConnection();
        }

        /// <summary>
        /// Returns "" when the user is unknown or has no image name. Otherwise it combines the
        /// user's cache folder for "HeadImages", built from the name stored in the row, with the
        /// stored image file name.
        /// </summary>
        public string GetUserImage(string userName)
        {
            string imagePath = "";
            LocalLoginData user = QueryUserLogin(userName);

            if (user != null && !string.IsNullOrEmpty(user.ImageName))
            {
                string userHeadImagePath = CommonTools.GetCacheUserPath(user.UserName, "HeadImages");
                imagePath = Path.Combine(userHeadImagePath, user.ImageName);
            }

            return imagePath;
        }
    }

    /// <summary>
    /// In-memory form of one UserLogin row as the readers above fill it: missing values become 0 or
    /// "". RememberMe uses 0 for "remember" and 1 for "don't remember".
    /// </summary>
    public class LocalLoginData
    {
        private int _userId;
        private string _userName = "";
        private string _imageName = "";
        private string _userPass = "";
        private int _rememberMe;
        public int UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }

        public string ImageName
        {
            get
            {
                return _imageName;
            }
            set
            {
                _imageName = value;
            }
        }

        public string UserPass
        {
            get
            {
                return _userPass;
            }
            set
            {
                _userPass = value;
            }
        }

        public int RememberMe
        {
            get
            {
                return _rememberMe;
            }
            set
            {
                _rememberMe = value;
            }
        }
    }
}
