using System.Configuration;

namespace CloudManagerment.Utility
{
    /// <summary>
    /// 账户服务器的地址：主机取自配置 appSettings "AccountServer"（只读一次），路径都在这里
    /// </summary>
    public static class URLManager
    {
        /// <summary>
        /// 请求头 Client
        /// </summary>
        public const string ServiceClient = "Cloud Drive/1.0.0";

        /// <summary>
        /// Trailing slashes are trimmed so every path below joins with exactly one slash; a missing
        /// setting leaves Host empty and every URL relative.
        /// </summary>
        public static readonly string Host = (ConfigurationManager.AppSettings["AccountServer"] ?? "").TrimEnd('/');

        #region 账户
        /// <summary>
        /// Static fields initialise in text order, so Host must stay above every field built from
        /// it, or those fields would start with an empty host.
        /// </summary>
        public static readonly string URL_Register = Host + "/api/register";
        public static readonly string URL_Login = Host + "/api/login";
        /// <summary>
        /// Entries with {0} or {1} are string.Format templates and must be filled before a request
        /// is sent.
        /// </summary>
        public static readonly string URL_ThirdLogin = Host + "/oauth/{0}";
        public static readonly string URL_ThirdCodeLogin = Host + "/api/oauth/login";
        public static readonly string URL_User = Host + "/api/user";
        public static readonly string URL_UserStatus = Host + "/api/user/status";
        public static readonly string URL_ActiveEmail = Host + "/api/user/activate";
        public static readonly string URL_VerifyEmail = Host + "/api/user/verify";
        public static readonly string URL_Traffic = Host + "/api/user/traffic";
        public static readonly string URL_VIPLimit = Host + "/api/user/vip";
        public static readonly string URL_InviteUsers = Host + "/api/invite/users?status={0}&limit={1}";
        public static readonly string URL_InviteEmail = Host + "/api/invite/email";
        public static readonly string URL_PromotionActivateEmail = Host + "/api/promotion/activate-email";
        public static readonly string URL_PromotionInstall = Host + "/api/promotion/install";
        public static readonly string URL_PromotionAddCloud = Host + "/api/promotion/add-cloud";
        #endregion

        #region 云盘
        public static readonly string URL_Drives = Host + "/api/drives";
        public static readonly string URL_DriveCategories = Host + "/api/drives/categories";
        public static readonly string URL_DriveBind = Host + "/api/drives/bind/{0}";
        public static readonly string URL_AutoLogin = Host + "/api/drives/auto-login";
        public static readonly string URL_Drive = Host + "/api/drives/{0}";
        public static readonly string URL_DriveTop = Host + "/api/drives/{0}/top";
        public static readonly string URL_DriveToken = Host + "/api/drives/{0}/token";
        public static readonly string URL_DriveCheck = Host + "/api/drives/{0}/check";
        public static readonly string URL_DriveSync = Host + "/api/drives/{0}/sync";
        #endregion

        #region 历史、收藏、分享
        /// <summary>
        /// Here {0} is the limit; in the per-drive lists below, {0} is the drive id.
        /// </summary>
        public static readonly string URL_Histories = Host + "/api/histories?limit={0}";
        public static readonly string URL_DriveHistories = Host + "/api/drives/{0}/histories";
        public static readonly string URL_History = Host + "/api/histories/{0}";
        public static readonly string URL_Favorites = Host + "/api/favorites?limit={0}";
        public static readonly string URL_DriveFavorites = Host + "/api/drives/{0}/favorites";
        public static readonly string URL_Favorite = Host + "/api/favorites/{0}";
        public static readonly string URL_Shares = Host + "/api/shares?limit={0}";
        public static readonly string URL_DriveShares = Host + "/api/drives/{0}/shares";
        public static readonly string URL_Share = Host + "/api/shares/{0}";
        public static readonly string URL_ShareEmail = Host + "/api/shares/{0}/email";
        /// <summary>
        /// The url value goes into a query string, so it must be URL-encoded before it is formatted
        /// in.
        /// </summary>
        public static readonly string URL_ShareTwitter = Host + "/api/shares/twitter?url={0}";
        public static readonly string URL_FavoriteShares = Host + "/api/favorite-shares?limit={0}";
        public static readonly string URL_FavoriteShare = Host + "/api/favorite-shares/{0}";
        #endregion

        #region 同步任务
        public static readonly string URL_SyncTasks = Host + "/api/sync-tasks";
        public static readonly string URL_SyncTasksRunning = Host + "/api/sync-tasks/running";
        public static readonly string URL_SyncTasksWaiting = Host + "/api/sync-tasks/waiting";
        public static readonly string URL_SyncTasksCompleted = Host + "/api/sync-tasks/completed";
        public static readonly string URL_SyncTask = Host + "/api/sync-tasks/{0}";
        public static readonly string URL_SyncTaskWaiting = Host + "/api/sync-tasks/waiting/{0}";
        public static readonly string URL_SyncTaskCancel = Host + "/api/sync-tasks/running/{0}/cancel";
        public static readonly string URL_SyncTaskCompleted = Host + "/api/sync-tasks/completed/{0}";
        public static readonly string URL_SyncTaskRetry = Host + "/api/sync-tasks/completed/{0}/retry";
        /// <summary>
        /// 同步进度 websocket：地址取自配置 appSettings "SyncProgressServer"（ws 或 wss）
        /// </summary>
        public static readonly string URL_SyncProgress = ConfigurationManager.AppSettings["SyncProgressServer"] ?? "";
        #endregion

        #region 反馈
        public static readonly string URL_Feedback = Host + "/api/feedback";
        public static readonly string URL_Feedbackupload = Host + "/api/feedback/upload";
        #endregion
    }
}
