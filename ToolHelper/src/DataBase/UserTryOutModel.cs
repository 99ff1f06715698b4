using System;
using System.Data.SqlClient;

namespace ToolHelper.DataBase
{
    /// <summary>
    /// 用户试用时间统计Model
    /// </summary>
    public class UserTryOutModel
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 用户Id
        /// </summary>
        public string User_name { get; set; } = "";
        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime? Login_time { get; set; }
        /// <summary>
        /// 上传试用时间
        /// </summary>
        public DateTime? Upload_tryout_time { get; set; }

        /// <summary>
        /// 下载试用时间
        /// </summary>
        public DateTime? Download_tryout_time { get; set; }
        /// <summary>
        /// 上传变化速率
        /// </summary>
        public double Upload_increaserate { get; set; }
        /// <summary>
        /// 下载变化速率
        /// </summary>
        public double Download_increaserate { get; set; }
    }
}
