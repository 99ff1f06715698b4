using System;
using System.Collections.Generic;
using CloudObject.Model;
using CloudManagerment.Utility;
using HttpLib;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace CloudManagerment.Connec2Server
{
    /// <summary>
    /// 账户服务器的接口：每个方法一次请求，返回服务器的应答
    /// </summary>
    public sealed class ConnectServer
    {
        /// <summary>
        /// One shared instance, created lazily on the first call to Instence(); every caller sees
        /// the same Language value.
        /// </summary>
        private static ConnectServer _instence;

        /// <summary>
        /// 请求头 Accept-Language
        /// </summary>
        public string Language { get; set; } = "en-US;en;q=0.9";

        /// <summary>
        /// FeedbackUpload also reads Language through this accessor, so changing it affects the
        /// feedback upload as well.
        /// </summary>
        public static ConnectServer Instence()
        {
            if (_instence == null)
            {
                _instence = new ConnectServer();
            }
            return _instence;
        }

        #region 账户
        /// <summary>
        /// Registration sends no token; the dictionary is serialized to JSON as the request body.
        /// </summary>
        public HttpResponse CreateUser(Dictionary<string, string> user) => Send("POST", URLManager.URL_Register, null, Json(user));

        /// <summary>
        /// 登录（email、password，二次验证时带 code）
        /// </summary>
        public HttpResponse GetUserInfo(Dictionary<string, string> login) => Send("POST", URLManager.URL_Login, null, Json(login));

        /// <summary>
        /// This overload takes the token instead of credentials and sends a GET with no body.
        /// </summary>
        public HttpResponse GetUserInfo(string token) => Send("GET", URLManager.URL_User, token);

        /// <summary>
        /// 第三方登录页面的地址
        /// </summary>
        public string ThirdLogin(string cloudtype) => string.Format(URLManager.URL_ThirdLogin, cloudtype);

        public HttpResponse ThirdCodeLogin(string codeJson) => Send("POST", URLManager.URL_ThirdCodeLogin, null, codeJson);

        public HttpResponse RefreshUserInfo(string token) => Send("GET", URLManager.URL_UserStatus, token);

        public HttpResponse ActiveEmail(string token) => Send("POST", URLManager.URL_ActiveEmail, token);

        public HttpResponse SendEmailToVerify(string token) => Send("POST", URLManager.URL_VerifyEmail, token);

        public HttpResponse GetUserFreeTraffic(string token) => Send("GET", URLManager.URL_Traffic, token);

        public HttpResponse GetUserVIPLimit(string token) => Send("GET", URLManager.URL_VIPLimit, token);

        /// <summary>
        /// status and limit fill the URL template's placeholders in that order.
        /// </summary>
        public HttpResponse GetInviteRegisterList(string token, string status, int limit) => Send("GET", string.Format(URLManager.URL_InviteUsers, status, limit), token);

        public HttpResponse InviteFriendsSendEmail(string token, string emailsJson) => Send("POST", URLManager.URL_InviteEmail, token, emailsJson);

        public HttpResponse PromotionActivateEmail(string token) => Send("GET", URLManager.URL_PromotionActivateEmail, token);

        public HttpResponse PromotionInstallSoftware(string token) => Send("POST", URLManager.URL_PromotionInstall, token);

        public HttpResponse PromotionAddCloud(string token) => Send("POST", URLManager.URL_PromotionAddCloud, token);
        #endregion

        #region 云盘
        public HttpResponse GetCloudList(string token) => Send("GET", URLManager.URL_Drives, token);

        public HttpResponse GetCategoryCloudList(string token) => Send("GET", URLManager.URL_DriveCategories, token);

        /// <summary>
        /// 绑定云盘，应答带授权页面的 url
        /// </summary>
        public HttpResponse BindCloudPHP(string cloudType, string token) => Send("GET", string.Format(URLManager.URL_DriveBind, cloudType), token);

        public HttpResponse AutoLoginService(string token, string urlJson) => Send("POST", URLManager.URL_AutoLogin, token, urlJson);

        public HttpResponse DeleteCloudPHP(string driveId, string token) => Send("DELETE", string.Format(URLManager.URL_Drive, driveId), token);

        /// <summary>
        /// The body is a single-field JSON object, {"name": newName}.
        /// </summary>
        public HttpResponse RenameCloudSerive(string driveId, string newName, string token) =>
            Send("PATCH", string.Format(URLManager.URL_Drive, driveId), token, Json(new Dictionary<string, string> { { "name", newName } }));

        public HttpResponse SetTopMenu(string driveId, string token) => Send("PATCH", string.Format(URLManager.URL_DriveTop, driveId), token);

        public HttpResponse RefreToken(string driveId, string token) => Send("POST", string.Format(URLManager.URL_DriveToken, driveId), token);

        public HttpResponse CheckFiles(string driveId, string token, string fileJson) => Send("POST", string.Format(URLManager.URL_DriveCheck, driveId), token, fileJson);

        public HttpResponse AasyncFiles(string driveId, string token, string fileJson) => Send("POST", string.Format(URLManager.URL_DriveSync, driveId), token, fileJson);
        #endregion

        #region 历史、收藏、分享、反馈
        public HttpResponse GetHistoryList(string token, int limit) => Send("GET", string.Format(URLManager.URL_Histories, limit), token);

        public HttpResponse AddHistoryItem(string driveId, string token, string historyJson) => Send("POST", string.Format(URLManager.URL_DriveHistories, driveId), token, historyJson);

        public HttpResponse DeleteHistoryItem(string historyId, string token) => Send("DELETE", string.Format(URLManager.URL_History, historyId), token);

        public HttpResponse GetFavoriteList(string token, SearchCloudDrive search) => Send("GET", PageUrl(URLManager.URL_Favorites, search), token);

        public HttpResponse AddFavoriteItem(string driveId, string token, string favoriteJson) => Send("POST", string.Format(URLManager.URL_DriveFavorites, driveId), token, favoriteJson);

        public HttpResponse DeleteFavoriteItem(string token, string favoriteId) => Send("DELETE", string.Format(URLManager.URL_Favorite, favoriteId), token);

        public HttpResponse ShareList(string token, SearchCloudDrive search) => Send("GET", PageUrl(URLManager.URL_Shares, search), token);

        public HttpResponse ShareCreate(string token, string driveId, string shareJson) => Send("POST", string.Format(URLManager.URL_DriveShares, driveId), token, shareJson);

        public HttpResponse ShareModify(string token, string shareId, string shareJson) => Send("PATCH", string.Format(URLManager.URL_Share, shareId), token, shareJson);

        public HttpResponse ShareDeleteItem(string token, string shareId) => Send("DELETE", string.Format(URLManager.URL_Share, shareId), token);

        public HttpResponse ShareSendEmail(string token, string shareId, string emailJson) => Send("POST", string.Format(URLManager.URL_ShareEmail, shareId), token, emailJson);

        /// <summary>
        /// 分享到 twitter 的文字
        /// </summary>
        public HttpResponse ShareTwitterModify(string shareUrl) => Send("GET", string.Format(URLManager.URL_ShareTwitter, Uri.EscapeDataString(shareUrl)), null);

        public HttpResponse FavoriteShareAdd(string token, string shareId) => Send("POST", string.Format(URLManager.URL_FavoriteShare, shareId), token);

        public HttpResponse FavoriteShareList(string token, SearchCloudDrive search) => Send("GET", PageUrl(URLManager.URL_FavoriteShares, search), token);

        public HttpResponse FavoriteShareDelete(string token, string favoriteShareId) => Send("DELETE", string.Format(URLManager.URL_FavoriteShare, favoriteShareId), token);

        public HttpResponse FeedbackMethod(string token, string feedbackJson) => Send("POST", URLManager.URL_Feedback, token, feedbackJson);
        #endregion

        /// <summary>
        /// 分页列表：有下一页时取服务器给的 next_page_url
        /// </summary>
        private static string PageUrl(string url, SearchCloudDrive search)
        {
            // Once the server has given a next page link it is used as it stands and Limit is
            // ignored; an empty link means the first page, sized by Limit.
            return !string.IsNullOrEmpty(search.NextLink) ? search.NextLink : string.Format(url, search.Limit);
        }

        private static string Json(object data) => SerializerHelper.SerializerObject(data);

        /// <summary>
        /// jsonBody defaults to "", so calls without a body send no Content-Type header.
        /// </summary>
        private HttpResponse Send(string method, string url, string token, string jsonBody = "")
        {
            HttpReqNetClient reqclient = new HttpReqNetClient(url, method);
            // 20000 ms is a 20 second timeout.
            reqclient.TimeOutSet(20000);
            reqclient.AcceptSet("application/json");
            reqclient.AddHead("Client", URLManager.ServiceClient);
            reqclient.AddHead("Accept-Language", Language);
            // A null or empty token sends no Authorization header, which is how register and login
            // are called.
            if (!string.IsNullOrEmpty(token))
            {
                reqclient.AddHead("Authorization", $"Bearer {token}");
            }
            if (!string.IsNullOrEmpty(jsonBody))
            {
                reqclient.ContentType("application/json; charset=utf-8");
            }
            HttpResponse response = reqclient.GetHttpResponse(jsonBody);
            // "Unauthorized" is rewritten to "401" before logging, so callers test one code for an
            // expired login and the log shows "401".
            if (response != null && response.ResponseCode == "Unauthorized")
            {
                response.ResponseCode = "401";//登录失效
            }
            // A null response is neither logged nor replaced; it goes back to the caller as null.
            if (response != null && response.ResponseCode != "OK")
            {
                LogMessager.WriteInfo(string.Format("{0} {1} answered {2}", method, url, response.ResponseCode));
            }
            return response;
        }
    }
}
