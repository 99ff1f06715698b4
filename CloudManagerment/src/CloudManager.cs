using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using ToolHelper.Download;
using ToolHelper.FileNameTools;
using ToolHelper.SysLog;
using Clouder;
using CloudObject;
using CloudObject.Model;
using Clouder.CloudModel;
using CloudObject.EventHandler;
using ToolHelper.AESManager;
using CloudManagerment.Model;
using CloudManagerment.Connec2Server;
using System.Net.Http;
using HttpLib;
using System.Security;
using CloudManagerment.Feedback;
using Boxdll;
using Facebookdll;
using DropBoxdll;
using GooglePhotodll;
using GoogleDrivedll;
using OneDrive;
using ToolHelper.DataBase;
using ToolHelper.Common;
using ToolHelper.Config;
using PClouddll;
using GoogleTracing;
using DownloadFile = ToolHelper.Download.DownloadFile;
using SearchEventHandler = CloudObject.EventHandler.SearchEventHandler;
using ToolHelper.Serializa;

namespace CloudManagerment
{
    public static class CloudManager
    {

        public static readonly List<Cloudbase> Clouds = new List<Cloudbase>();

        /// <summary>
        /// user info
        /// </summary>
        public static DTO.UserInfo UserRealInfo = new DTO.UserInfo();

        private static string _lastErrors = "";

        public static string LastErrorKey = "";

        public static string LastErrorCode = "";

        public static string LastErrors
        {
            get => _lastErrors;
            set => _lastErrors = value;
        }

        private static HttpListener http = null;

        private static bool isStopAll = false;

        public static event Action<SearchEventHandler> SearchCallback;

        public static event Action<SearchEventHandler> FavoriteCallback;

        public static event Action<SearchEventHandler> ShareCallback;

        public static event Action<SearchEventHandler> FavoriteShareCallback;

        /// <summary>
        /// 操作结束之后返回的内容
        /// </summary>
        public static event Action<FinishEventhandler> CloudFinish;

        /// <summary>
        /// 异常反馈
        /// </summary>
        public static event Action<ExceptionEventHandler> CloudException;

        public static event Action<ProgressEventhandler> CloudProgress;

        public static Dictionary<string, string> TaskDictionary = new Dictionary<string, string>();

        /// <summary>
        /// 删除文件夹回传
        /// </summary>
        public static event Action<FileInformation> DeleteListEvent;


        private static void OnCloudException(ExceptionEventHandler obj)
        {
            var handler = CloudException;
            handler?.Invoke(obj);
        }

        private static void OnCloudProgress(ProgressEventhandler obj)
        {
            var handler = CloudProgress;
            handler?.Invoke(obj);
        }

        private static void OnDeleteListEvent(FileInformation obj)
        {
            var handler = DeleteListEvent;
            handler?.Invoke(obj);
        }

        private static void OnCloudFinish(FinishEventhandler obj)
        {
            var handler = CloudFinish;
            handler?.Invoke(obj);
        }

        private static void OnSearchCallback(SearchEventHandler obj)
        {
            var handler = SearchCallback;
            handler?.Invoke(obj);
        }

        public static event Action<CloudLostEventHandler> CloudLostException;

        public static event Action<string, string, string, string> DriveException;

        private static void OnCloudLostException(CloudLostEventHandler obj)
        {
            var handler = CloudLostException;
            handler?.Invoke(obj);
        }

        // 捕获错误码
        private static void OnDriveException(string errorCode, string errorMsg, string cloudId = "", string cloudservice = "")
        {
            Action<string, string, string, string> handler = DriveException;
            handler?.Invoke(errorCode, errorMsg, cloudId, cloudservice);
        }

        /// <summary>
        /// 创建一个账户
        /// </summary>
        /// <param name="userEmail"></param>
        /// <param name="password"></param>
        /// <param name="password_confirmation"></param>
        /// <returns></returns>
        public static bool CreateAccount(string userEmail, string password, string password_confirmation)
        {
            bool result = false;
            try
            {
                string pass = CloudManager.ConvertToSHA1Lower(password, Encoding.Default);
                string pass_confirmation = CloudManager.ConvertToSHA1Lower(password_confirmation, Encoding.Default);
                var postOperator = new Dictionary<string, string>()
                {
                    {"email", userEmail },
                    {"password", pass },
                    {"password_confirmation", pass_confirmation },
                };
                var createresponse = ConnectServer.Instence().CreateUser(postOperator);
                if (createresponse != null)
                {
                    Dictionary<string, string> responseData = null;

                    if (createresponse.ResponseCode == "OK")
                    {
                        if (UserRealInfo == null)
                        {
                            UserRealInfo = new DTO.UserInfo();
                        }
                        responseData = SerializerHelper.DeserializeObject<Dictionary<string, string>>(createresponse.ResponseBody);
                        UserRealInfo.nickname = responseData.ContainsKey("nickname") ? responseData["nickname"] : "";
                        UserRealInfo.firstname = responseData.ContainsKey("firstname") ? responseData["firstname"] : "";
                        UserRealInfo.lastname = responseData.ContainsKey("lastname") ? responseData["lastname"] : "";
                        UserRealInfo.lang = responseData.ContainsKey("lang") ? responseData["lang"] : "";
                        UserRealInfo.avatar = responseData.ContainsKey("avatar") ? responseData["avatar"] : "";
                        UserRealInfo.email = responseData.ContainsKey("email") ? responseData["email"] : "";
                        UserRealInfo.phone = responseData.ContainsKey("phone") ? responseData["phone"] : "";
                        UserRealInfo.active = responseData.ContainsKey("active") ? responseData["active"] : "";
                        UserRealInfo.disable = responseData.ContainsKey("disable") ? responseData["disable"] : "";
                        UserRealInfo.country = responseData.ContainsKey("country") ? responseData["country"] : "";
                        UserRealInfo.region = responseData.ContainsKey("region") ? responseData["region"] : "";
                        UserRealInfo.city = responseData.ContainsKey("city") ? responseData["city"] : "";
                        UserRealInfo.post = responseData.ContainsKey("post") ? responseData["post"] : "";
                        UserRealInfo.token = responseData.ContainsKey("token") ? responseData["token"] : "";
                        UserRealInfo.loginName = UserRealInfo.email;
                        UserRealInfo.isFirst = responseData.ContainsKey("is_first") ? responseData["is_first"] : "";

                        //获取UserVip信息
                        UserRealInfo.DetailModel =GetUserInfo();
                        if (UserRealInfo.DetailModel != null)
                        {
                            UserRealInfo.isvipaccount = UserRealInfo.DetailModel.vip_days > 0 ? true : false;
                            UserRealInfo.avatar = CheckAvatarHost(UserRealInfo.DetailModel.avatar);
                            GlobalInfo.AccountRateLimit = UserRealInfo.isvipaccount ? false : true;//vip账户不限速
                        }
                        else
                        {
                            UserRealInfo.avatar = CheckAvatarHost(UserRealInfo.avatar);
                        }
                        var pwdEncrypt = AESTool.AES256Encrypt(password);//AES-256加密 
                        UserRealInfo.Password = pwdEncrypt;
                        var userLoginDB = UserLoginDB.getInstence();
                        var loginDBResult = userLoginDB.RecordUserLogin(UserRealInfo.email, pwdEncrypt, false);
                        if (loginDBResult == 0)
                        {
                            var imageName = userLoginDB.GetUserImage(UserRealInfo.loginName);
                            UserRealInfo.image = ImageHelper.LocalImgByte(imageName, 140);
                        }
                        result = true;
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("LogMessagerin error:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: CreateAccount(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 激活邮箱
        /// </summary>
        public static void ActiveEmail()
        {
            var createresponse = ConnectServer.Instence().ActiveEmail(UserRealInfo.token);
            if (createresponse != null)
            {
                if (createresponse.ResponseCode == "OK")
                {

                }
                else
                {
                    GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                }
            }
        }

        /// <summary>
        /// 获取用户VIP信息
        /// </summary>
        public static CloudManagerment.Model.UserDetailModel GetUserInfo()
        {
            CloudManagerment.Model.UserDetailModel result = null;
            try
            {
                var createresponse = ConnectServer.Instence().GetUserInfo(UserRealInfo.token);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        result = SerializerHelper.DeserializeObject<CloudManagerment.Model.UserDetailModel>(createresponse.ResponseBody);
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
            }
            catch (Exception ex)
            {
                result = null;
                LogMessager.WriteInfo("Get User Free Traffice Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetUserFreeTraffic(); Exception:" + ex.Message);
            }
            return result;
        }



        /// <summary>
        /// 获取用户免费流量
        /// </summary>
        public static CloudManagerment.Model.TrafficeModel GetUserFreeTraffic()
        {
            CloudManagerment.Model.TrafficeModel result = null;
            try
            {
                var createresponse = ConnectServer.Instence().GetUserFreeTraffic(UserRealInfo.token);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        result = SerializerHelper.DeserializeObject<CloudManagerment.Model.TrafficeModel>(createresponse.ResponseBody);
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get User Free Traffice Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetUserFreeTraffic(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 获取用户VIP限制
        /// </summary>
        public static CloudManagerment.Model.VIPLimitModel GetUserVIPLimit()
        {
            CloudManagerment.Model.VIPLimitModel result = null;
            try
            {
                var createresponse = ConnectServer.Instence().GetUserVIPLimit(UserRealInfo.token);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        result = SerializerHelper.DeserializeObject<CloudManagerment.Model.VIPLimitModel>(createresponse.ResponseBody);
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get User Free Traffice Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetUserFreeTraffic(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 获取邀请注册列表
        /// </summary>
        public static List<DTO.UserInfo> GetInviteRegisterList()
        {
            try
            {
                var createresponse = ConnectServer.Instence().GetInviteRegisterList(UserRealInfo.token, "active", 200);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        InviteRegisterDataItemRoot itemData = SerializerHelper.DeserializeObject<CloudManagerment.Model.InviteRegisterDataItemRoot>(createresponse.ResponseBody);
                        if (itemData.data != null && itemData.data.Count != 0)
                        {
                            List<DTO.UserInfo> userList = new List<DTO.UserInfo>();
                            foreach (InviteRegisterDataItem item in itemData.data)
                            {
                                DTO.UserInfo userInfo = new DTO.UserInfo();
                                userInfo.id = item.id;
                                userInfo.email = item.email;
                                userInfo.nickname = item.nickname;
                                userInfo.active = item.active;
                                userInfo.avatar = item.avatar;
                                userInfo.create_at = item.created_at;
                                userList.Add(userInfo);
                            }
                            return userList;
                        }
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }

                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get User Free Traffice Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetUserFreeTraffic(); Exception:" + ex.Message);
            }
            return null;
        }


        /// <summary>
        /// 邀请好友
        /// </summary>
        /// <param name="emails"></param>
        public static bool InviteFriendsSendEmail(List<string> emails, out string message)
        {
            bool result = false;
            message = "";
            try
            {
                var dic = new Dictionary<string, object>();
                dic.Add("email", emails);
                var postJsonStr = ToolHelper.Serializa.SerializerHelper.SerializerObject(dic);
                var httpResponse = ConnectServer.Instence().InviteFriendsSendEmail(UserRealInfo.token, postJsonStr);
                if (httpResponse != null)
                {
                    if (httpResponse.ResponseCode == "OK")
                    {
                        result = true;
                    }
                    else if (httpResponse.ResponseCode == "401" || httpResponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(httpResponse.ResponseBody);
                        OnDriveException(httpResponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        message = GetErrorMsg(httpResponse.ResponseBody);
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                message = "-1";
                result = false;
                LogMessager.WriteInfo("Get User Free Traffice Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetUserFreeTraffic(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 获取服务器时间
        /// </summary>
        /// <returns></returns>
        public static DateTime GetSerivceTime()
        {
            string serviceDateTimeStr = "";
            DateTime dateTime = DateTime.Now;
            try
            {
                var createresponse = ConnectServer.Instence().GetUserVIPLimit(UserRealInfo.token);
                if (createresponse != null && createresponse.ResponseCode == "OK")
                {
                    serviceDateTimeStr = createresponse.ResponseDateTime;
                }
            }
            catch (Exception ex)
            {
                serviceDateTimeStr = "";
                LogMessager.WriteInfo("Get calriVio Service Time One Exception:" + ex.Message);
            }
            if (string.IsNullOrEmpty(serviceDateTimeStr))
            {
                try
                {
                    var createresponse = ConnectServer.Instence().GetUserFreeTraffic(UserRealInfo.token);
                    if (createresponse != null && createresponse.ResponseCode == "OK")
                    {
                        serviceDateTimeStr = createresponse.ResponseDateTime;
                    }
                }
                catch (Exception ex)
                {
                    serviceDateTimeStr = "";
                    LogMessager.WriteInfo("Get calriVio Service Time Two Exception:" + ex.Message);
                }
            }
            if (!string.IsNullOrEmpty(serviceDateTimeStr))
            {
                DateTime.TryParse(serviceDateTimeStr, out dateTime);
            }
            else
            {
                dateTime = DateTime.Now;
            }
            return dateTime;
        }

        /// <summary>
        /// vista系统
        /// </summary>
        public  static bool IsWindowsVista
        {
            get
            {
                OperatingSystem osInfo = System.Environment.OSVersion;
                return (osInfo.Platform == PlatformID.Win32NT
                    && osInfo.Version.Major == 6
                    && osInfo.Version.Minor == 0);
            }
        }

        /// <summary>
        /// 检查头像url host是否发生变化
        /// </summary>
        private static string CheckAvatarHost(string avatarUrl)
        {
            if (IsWindowsVista)
            {
                string requestURL = "";
                if (string.IsNullOrEmpty(avatarUrl))
                {
                    requestURL = "http://s3-us-west-2.amazonaws.com/calrivio-user/static/avatar/avatar1.png";
                }
                else
                {
                    requestURL = avatarUrl.Replace("https://avatars.example/", "http://s3-us-west-2.amazonaws.com/calrivio-user/");
                }

                LogMessager.WriteInfo("Vista requestURL:" + requestURL);
                return requestURL;
            }
            if (string.IsNullOrEmpty(avatarUrl))
            {
                return "https://avatars.example/static/avatar/avatar1.png";
            }
            if (avatarUrl.StartsWith("http://") || avatarUrl.StartsWith("https://"))
            {
                return avatarUrl;
            }
            else
            {
                return "https://avatars.example/static/avatar/avatar1.png";

            }
        }


        /// <summary>
        /// SHA加密
        /// </summary>
        /// <param name="content"></param>
        /// <param name="encode"></param>
        /// <returns></returns>
        public static String ConvertToSHA1Lower(String content, Encoding encode)
        {
            String result = "";
            try
            {
                SHA1 sha1 = new SHA1CryptoServiceProvider();
                Byte[] bytes_sha1_in = encode.GetBytes(content);
                Byte[] bytes_sha1_out = sha1.ComputeHash(bytes_sha1_in);
                sha1.Dispose();
                result = System.BitConverter.ToString(bytes_sha1_out);
                result = result.Replace("-", "").ToLower();
            }
            catch (Exception ex)
            {
                result = "";
                LogMessager.WriteInfo("SHA1 exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: ConvertToSHA1Lower(); Exception:" + ex.Message);

            }
            return result;
        }
       
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool Login(string username, string password, bool remember_me, bool isFAAuth = false, string authCode = "")
        {
            LogMessager.WriteInfo("LogMessagerin start");
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                LogMessager.WriteInfo("username or password is null");
                return false;
            }
            bool result = false;
            try
            {
                string pass = CloudManager.ConvertToSHA1Lower(password, Encoding.Default);
                var postOperator = new Dictionary<string, string>()
                {
                    {"email", username },
                    {"password", pass },
                };
                if (isFAAuth)
                {
                    postOperator.Add("code", authCode);
                }
                var createresponse = ConnectServer.Instence().GetUserInfo(postOperator);
                if (createresponse != null)
                {
                    Dictionary<string, string> responseData = null;
                    if (createresponse.ResponseCode == "OK")
                    {
                        if (UserRealInfo == null)
                        {
                            UserRealInfo = new DTO.UserInfo();
                        }

                        responseData = SerializerHelper.DeserializeObject<Dictionary<string, string>>(createresponse.ResponseBody);
                        UserRealInfo.nickname = responseData.ContainsKey("nickname") ? responseData["nickname"] : "";
                        UserRealInfo.firstname = responseData.ContainsKey("firstname") ? responseData["firstname"] : "";
                        UserRealInfo.lastname = responseData.ContainsKey("lastname") ? responseData["lastname"] : "";
                        UserRealInfo.lang = responseData.ContainsKey("lang") ? responseData["lang"] : "";
                        UserRealInfo.avatar = responseData.ContainsKey("avatar") ? responseData["avatar"] : "";
                        UserRealInfo.email = responseData.ContainsKey("email") ? responseData["email"] : "";
                        UserRealInfo.phone = responseData.ContainsKey("phone") ? responseData["phone"] : "";
                        UserRealInfo.active = responseData.ContainsKey("active") ? responseData["active"] : "";
                        UserRealInfo.disable = responseData.ContainsKey("disable") ? responseData["disable"] : "";
                        UserRealInfo.country = responseData.ContainsKey("country") ? responseData["country"] : "";
                        UserRealInfo.region = responseData.ContainsKey("region") ? responseData["region"] : "";
                        UserRealInfo.city = responseData.ContainsKey("city") ? responseData["city"] : "";
                        UserRealInfo.post = responseData.ContainsKey("post") ? responseData["post"] : "";
                        UserRealInfo.token = responseData.ContainsKey("token") ? responseData["token"] : "";
                        UserRealInfo.loginName = username;
                        UserRealInfo.isFirst = responseData.ContainsKey("is_first") ? responseData["is_first"] : "";

                        //获取UserVip信息
                        UserRealInfo.DetailModel =GetUserInfo();
                        if (UserRealInfo.DetailModel != null)
                        {
                            UserRealInfo.isvipaccount = UserRealInfo.DetailModel.vip_days > 0 ? true : false;
                            UserRealInfo.avatar = CheckAvatarHost(UserRealInfo.DetailModel.avatar);
                            GlobalInfo.AccountRateLimit = UserRealInfo.isvipaccount ? false : true;//vip账户不限速
                        }
                        else
                        {
                            UserRealInfo.avatar = CheckAvatarHost(UserRealInfo.avatar);
                        }
                        var pwdEncrypt = AESTool.AES256Encrypt(password);//AES-256加密
                        UserRealInfo.Password = pwdEncrypt;
                        var userLoginDB = UserLoginDB.getInstence();
                        var loginDBResult = userLoginDB.RecordUserLogin(username, pwdEncrypt, remember_me);
                        if (loginDBResult == 0)
                        {
                            var imageName = userLoginDB.GetUserImage(username);
                            if (!string.IsNullOrEmpty(imageName))
                            {
                                UserRealInfo.image = ImageHelper.LocalImgByte(imageName, 140);
                            }
                        }

                        if (!string.IsNullOrEmpty(createresponse.ResponseDateTime))
                        {
                            DateTime createDateTime;
                            DateTime.TryParse(createresponse.ResponseDateTime, out createDateTime);

                            UserTryOutDB.getInstence().RecordUserLoginTime(username, createDateTime);
                        }
                        result = true;
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("LogMessagerin error:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: Login(); Exception:" + ex.Message);
            }
            return result;
        }

        public static bool UpdateUserImage()
        {
            bool result = false;
            if (UserRealInfo == null)
            {
                return result;
            }
            if (string.IsNullOrEmpty(UserRealInfo.avatar))
            {
                return result;
            }
            string userImage = "";
            string cacheDir = ToolHelper.Common.CommonTools.GetCacheUserPath(UserRealInfo.loginName, "HeadImages");
            var userLoginDB = UserLoginDB.getInstence();
            LocalLoginData userData = userLoginDB.QueryUserLogin(UserRealInfo.loginName);
            bool isUpdateImg = false;
            DownloadFile downloadfile = new DownloadFile();
            if (userData == null || string.IsNullOrEmpty(userData.ImageName))
            {
                if (downloadfile.RequestHttpsFileSize(UserRealInfo.avatar) > 0)
                {
                    isUpdateImg = true;
                }
            }
            else
            {
                long serverfilesize = downloadfile.RequestHttpsFileSize(UserRealInfo.avatar);
                userImage = Path.Combine(cacheDir, FileNameTool.GetValidFileName(userData.ImageName));
                if (File.Exists(userImage))
                {
                    var fileInfo = new FileInfo(userImage);
                    downloadfile = new DownloadFile();
                    if (serverfilesize > 0 && fileInfo.Length != serverfilesize)
                    {
                        isUpdateImg = true;
                    }
                }
                else
                {
                    if (serverfilesize > 0)
                    {
                        isUpdateImg = true;
                    }
                }
            }
            if (isUpdateImg)
            {
                string fileName = Guid.NewGuid().ToString("N").ToLower() + ".png";
                var filePath = Path.Combine(cacheDir, fileName);
                if (downloadfile.DownlodToPC(filePath, UserRealInfo.avatar))
                {
                    if (File.Exists(filePath))
                    {
                        UserRealInfo.image = ImageHelper.LocalImgByte(filePath, 140);
                    }
                    userLoginDB.UpdateUserImage(UserRealInfo.loginName, fileName);
                    CommonTools.TryDeleteFile(userImage);
                    result = true;
                }
            }
            return result;
        }


        /// <summary>
        /// 第三方登录
        /// </summary>
        /// <param name="cloudtype"></param>
        /// <returns></returns>
        public static void ThirdpartyLogin(string cloudtype, bool isListen = true)
        {
            LogMessager.WriteInfo("ThirdpartyLogin start");
            try
            {
                string cloudUrl = ConnectServer.Instence().ThirdLogin(cloudtype);
                if (isListen && !PortInUse(58335))
                {
                    Utility.LocalServerListener.Instence().StartMonitorMsg(cloudUrl);
                }
                Process.Start(cloudUrl);
            }
            catch (Exception ex)
            {
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: ThirdpartyLogin(); Exception:" + ex.Message);
            }
        }

        public static bool LoginThirdCloudCallBack(string thirdCloudInfo)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(thirdCloudInfo))
            {
                if (UserRealInfo == null)
                {
                    UserRealInfo = new DTO.UserInfo();
                }
                string code = "";
                try
                {
                    if (!string.IsNullOrEmpty(thirdCloudInfo))
                    {
                        var deResult = SerializerHelper.DeserializeObject<Dictionary<string, string>>(thirdCloudInfo);
                        code = deResult.ContainsKey("code") ? deResult["code"] : "";
                    }


                    var param = new Dictionary<string, object>();
                    param.Add("code", code);
                    var codeJsonData = SerializerHelper.SerializerObject(param);
                    var createresponse = ConnectServer.Instence().ThirdCodeLogin(codeJsonData);
                    if (createresponse.ResponseCode == "OK")
                    {

                        var responseData = SerializerHelper.DeserializeObject<Dictionary<string, string>>(createresponse.ResponseBody);

                        UserRealInfo.nickname = responseData.ContainsKey("nickname") ? responseData["nickname"] : "";
                        UserRealInfo.firstname = responseData.ContainsKey("firstname") ? responseData["firstname"] : "";
                        UserRealInfo.lastname = responseData.ContainsKey("lastname") ? responseData["lastname"] : "";
                        UserRealInfo.lang = responseData.ContainsKey("lang") ? responseData["lang"] : "";
                        UserRealInfo.avatar = responseData.ContainsKey("avatar") ? responseData["avatar"] : "";
                        UserRealInfo.email = responseData.ContainsKey("email") ? responseData["email"] : "";
                        UserRealInfo.phone = responseData.ContainsKey("phone") ? responseData["phone"] : "";
                        UserRealInfo.active = responseData.ContainsKey("active") ? responseData["active"] : "";
                        UserRealInfo.disable = responseData.ContainsKey("disable") ? responseData["disable"] : "";
                        UserRealInfo.country = responseData.ContainsKey("country") ? responseData["country"] : "";
                        UserRealInfo.region = responseData.ContainsKey("region") ? responseData["region"] : "";
                        UserRealInfo.city = responseData.ContainsKey("city") ? responseData["city"] : "";
                        UserRealInfo.post = responseData.ContainsKey("post") ? responseData["post"] : "";
                        UserRealInfo.is_google2fa = responseData.ContainsKey("is_google2fa") ? responseData["is_google2fa"] : "";
                        UserRealInfo.is_password = responseData.ContainsKey("is_password") ? responseData["is_password"] : "";

                        UserRealInfo.token = responseData.ContainsKey("token") ? responseData["token"] : "";
                        UserRealInfo.loginName = UserRealInfo.email;
                        UserRealInfo.isFirst = responseData.ContainsKey("is_first") ? responseData["is_first"] : "";

                        //获取UserVip信息
                        UserRealInfo.DetailModel =GetUserInfo();
                        if (UserRealInfo.DetailModel != null)
                        {
                            UserRealInfo.isvipaccount = UserRealInfo.DetailModel.vip_days > 0 ? true : false;
                            UserRealInfo.avatar = CheckAvatarHost(UserRealInfo.DetailModel.avatar);
                            GlobalInfo.AccountRateLimit = UserRealInfo.isvipaccount ? false : true;//vip账户不限速
                        }
                        else
                        {
                            UserRealInfo.avatar = CheckAvatarHost(UserRealInfo.avatar);
                        }

                        result = true;
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: LoginThirdCloudCallBack(); Exception:" + ex.Message);
                }
            }

            return result;
        }

        private async static Task<string> StartListenCloudCode(string url)
        {
            string code = "";
            try
            {
                Process.Start(url);
                if (http == null)
                {
                    http = new HttpListener();
                }
                if (PortInUse(58335) == false)
                {
                    http.Prefixes.Add("http://127.0.0.1:58335/");
                    http.Start();
                }
                var one = await http.GetContextAsync();
                var response = one.Response;
                var responseStream = one.Request;
                if (response.StatusCode == 200)
                {
                    string responseStr = "";
                    using (Stream stream = responseStream.InputStream)
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        responseStr = reader.ReadToEnd();
                    }
                    if (!string.IsNullOrEmpty(responseStr))
                    {
                        var addCloudResult = SerializerHelper.DeserializeObject<Dictionary<string, string>>(responseStr);
                        code = addCloudResult.ContainsKey("code") ? addCloudResult["code"] : "";
                    }

                }
            }
            catch (WebException exc)
            {
                LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", exc.Message, exc.StackTrace));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: StartListenCloudCode(); WebException:" + exc.Message);
            }
            catch (Exception exc)
            {
                LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", exc.Message, exc.StackTrace));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: StartListenCloudCode(); Exception:" + exc.Message);
            }

            return code;
        }

        /// <summary>
        /// 推广账户激活邮箱
        /// </summary>  
        public static CloudManagerment.Model.ActivateEmailStatus GetPromotionActivateEmail()
        {
            CloudManagerment.Model.ActivateEmailStatus result = null;
            try
            {
                var createresponse = ConnectServer.Instence().PromotionActivateEmail(UserRealInfo.token);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        result = SerializerHelper.DeserializeObject<CloudManagerment.Model.ActivateEmailStatus>(createresponse.ResponseBody);
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
            }
            catch (Exception ex)
            {
                result = null;
                LogMessager.WriteInfo("Get Promotion Activate Email Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetPromotionActivateEmail(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 推广账户安装软件
        /// </summary>
        public static void GetPromotionInstallSoftware()
        {
            try
            {
                var createresponse = ConnectServer.Instence().PromotionInstallSoftware(UserRealInfo.token);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get User Free Traffice Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetUserFreeTraffic(); Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 推广账户绑定云盘
        /// </summary>
        public static CloudManagerment.Model.AddCloudAward GetPromotionAddCloud()
        {
            CloudManagerment.Model.AddCloudAward result = null;
            try
            {
                var createresponse = ConnectServer.Instence().PromotionAddCloud(UserRealInfo.token);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        result = SerializerHelper.DeserializeObject<CloudManagerment.Model.AddCloudAward>(createresponse.ResponseBody);
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
            }
            catch (Exception ex)
            {
                result = null;
                LogMessager.WriteInfo("Get Promotion Add Cloud Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetPromotionAddCloud(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 获取服务器返回的错误消息
        /// </summary>
        /// <param name="statusCode"></param>
        /// <param name="responseBody"></param>
        private static void GetErrorMsg(string statusCode, string responseBody)
        {
            if (string.IsNullOrEmpty(responseBody) && string.IsNullOrEmpty(statusCode))
            {

                return;
            }
            LastErrorCode = !string.IsNullOrEmpty(statusCode) ? statusCode : "-1";
            string msg = "";
            Dictionary<string, object> errorRs = null;
            try
            {
                if (!string.IsNullOrEmpty(responseBody))
                {
                    errorRs = SerializerHelper.DeserializeObject<Dictionary<string, object>>(responseBody);
                }
            }
            catch
            {
                errorRs = null;
            }

            if (errorRs != null && errorRs.Count > 0)
            {
                if (errorRs.ContainsKey("errors"))
                {
                    msg = errorRs["errors"] != null ? errorRs["errors"].ToString() : "";

                    //获取key值
                    try
                    {
                        Dictionary<string, object> errorKeyMsg = SerializerHelper.DeserializeObject<Dictionary<string, object>>(msg);
                        if (errorKeyMsg != null && errorKeyMsg.Count > 0)
                        {
                            //取集合最后一个
                            LastErrorKey = errorKeyMsg.Last().Key;
                        }
                    }
                    catch
                    {
                        LastErrorKey = "";
                    }
                }
                else if (errorRs.ContainsKey("message"))
                {
                    msg = errorRs["message"] != null ? errorRs["message"].ToString() : "";
                }
            }
            else
            {
                msg = responseBody;
            }
            if (!string.IsNullOrEmpty(msg))
            {
                //[\"验证码错误\"]
                Regex pattern = new Regex(@"\[([^\}]*)\]");
                MatchCollection matchCollection = null;
                //得到处理后的错误提示
                try
                {
                    matchCollection = pattern.Matches(msg);
                }
                catch
                {
                    matchCollection = null;
                }

                List<string> infoList = new List<string>();
                if (matchCollection != null && matchCollection.Count > 0)
                {
                    foreach (Match item in matchCollection)
                    {
                        var info = item.Groups[1].Value;
                        if (!string.IsNullOrEmpty(info))
                        {
                            info = info.Replace("\"", "").Replace("\r\n", "").Replace("[", "").Replace("]", "").Trim();
                        }
                        if (!string.IsNullOrEmpty(info))
                        {
                            infoList.Add(info);
                        }
                    }
                }
                else
                {
                    msg = msg.Replace("\"", "").Replace("\r\n", "").Replace("[", "").Replace("]", "").Trim();
                    if (!string.IsNullOrEmpty(msg))
                    {
                        infoList.Add(msg);
                    }
                }
                if (infoList != null && infoList.Count() > 0)
                {
                    //取数组的最后一个值
                    LastErrors = infoList.Last();
                }
            }
        }

        /// <summary>
        /// 获取服务器返回的错误消息
        /// </summary>
        /// <param name="responseBody"></param> 
        /// <returns></returns>
        private static string GetErrorMsg(string responseBody)
        {
            if (string.IsNullOrEmpty(responseBody))
            {

                return "";
            }
            string resultMsg = "";
            string msg = "";
            Dictionary<string, object> errorRs = null;
            try
            {
                if (!string.IsNullOrEmpty(responseBody))
                {
                    errorRs = SerializerHelper.DeserializeObject<Dictionary<string, object>>(responseBody);
                }
            }
            catch
            {
                errorRs = null;
            }

            if (errorRs != null && errorRs.Count > 0)
            {
                if (errorRs.ContainsKey("errors"))
                {
                    msg = errorRs["errors"] != null ? errorRs["errors"].ToString() : "";
                }
                else if (errorRs.ContainsKey("message"))
                {
                    msg = errorRs["message"] != null ? errorRs["message"].ToString() : "";
                }
            }
            else
            {
                msg = responseBody;
            }
            List<string> infoList = new List<string>();
            if (!string.IsNullOrEmpty(msg))
            {
                //[\"验证码错误\"]
                Regex pattern = new Regex(@"\[([^\}]*)\]");
                MatchCollection matchCollection = null;
                //得到处理后的错误提示
                try
                {
                    matchCollection = pattern.Matches(msg);
                }
                catch
                {
                    matchCollection = null;
                }
                if (matchCollection != null && matchCollection.Count > 0)
                {

                    foreach (Match item in matchCollection)
                    {
                        var info = item.Groups[1].Value;
                        if (!string.IsNullOrEmpty(info))
                        {
                            info = info.Replace("\"", "").Replace("\r\n", "").Replace("[", "").Replace("]", "").Trim();
                        }
                        if (!string.IsNullOrEmpty(info))
                        {
                            infoList.Add(info);
                        }
                    }
                }
                else
                {
                    infoList.Add(msg.Replace("\"", "").Replace("\r\n", "").Replace("[", "").Replace("]", "").Trim());
                }
            }

            if (infoList != null && infoList.Count() > 0)
            {
                resultMsg = infoList.Last();
            }
            return resultMsg;
        }

        /// <summary>
        /// 绑定云盘
        /// </summary>
        /// <param name="cloudType">Google,Facebook,Twitter,Microsoft,Aliyun,Dropbox,AmazonS3,Box,CloudMe,OneDrive,Hubic,Yandex,Drive,Owncloud</param>
        public static void BindCloud(string cloudType)
        {
            if (UserRealInfo == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(UserRealInfo.token))
            {
                return;
            }

            LogMessager.WriteInfo("binCloud start");
            try
            {
                var createresponse = ConnectServer.Instence().BindCloudPHP(cloudType, UserRealInfo.token);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        var addCloudResult = SerializerHelper.DeserializeObject<Dictionary<string, string>>(createresponse.ResponseBody);
                        var serbiceUrl = addCloudResult["url"];

                        var AutomaticUrl = AutomaticJump(serbiceUrl);//检查是否支持锚点跳转的云盘
                        serbiceUrl = string.IsNullOrEmpty(AutomaticUrl) ? serbiceUrl : AutomaticUrl;

                        if (!PortInUse(58335))
                        {
                            Utility.LocalServerListener.Instence().StartMonitorMsg(serbiceUrl);
                        }
                        Process.Start(serbiceUrl);
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Bind cloud error:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: BindCloud(); Exception:" + ex.Message);
            }
        }
        /// <summary>
        /// 监听第三方授权通知
        /// </summary>
        /// <param name="bindCloud"></param>
        private async static Task<AddCloudResponseModel> StartListenCloudBinding(string bindCloud)
        {
            AddCloudResponseModel cloudclass = null;

            try
            {
                Process.Start(bindCloud);
                if (http == null)
                {
                    http = new HttpListener();
                }
                if (PortInUse(58335) == false)
                {
                    http.Prefixes.Add("http://127.0.0.1:58335/");
                    http.Start();
                }
                var one = await http.GetContextAsync();
                var response = one.Response;
                var responseStream = one.Request;

                if (cloudclass == null)
                {
                    cloudclass = new AddCloudResponseModel();
                }
                cloudclass.IsAlreadyExist = false;
                //返回http.liste的状态码
                if (response.StatusCode == 200)
                {
                    string responseStr = "";
                    using (Stream stream = responseStream.InputStream)
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        responseStr = reader.ReadToEnd();
                    }
                    Cloudbase cloudbase = null;
                    CloudListenCallBack(responseStr, out cloudbase);
                }
                else
                {
                    cloudclass.IsAlreadyExist = false;
                    cloudclass.addCloudResult = null;
                }
                http.Stop();
            }
            catch (WebException exc)
            {
                LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", exc.Message, exc.StackTrace));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: StartListenCloudBinding(); WebException:" + exc.Message);
            }
            catch (Exception exc)
            {
                LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", exc.Message, exc.StackTrace));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: StartListenCloudBinding(); Exception:" + exc.Message);
            }

            return cloudclass;
        }

        public static bool CloudListenCallBack(string authorCloudInfo, out Cloudbase cloudbase)
        {
            cloudbase = null;
            bool pushResult = true;
            if (!string.IsNullOrEmpty(authorCloudInfo))
            {
                var createResult = new AddCloudResponseModel();

                var cloudInfo = SerializerHelper.DeserializeObject<DriveList>(authorCloudInfo);
                try
                {
                    if (cloudInfo != null)
                    {
                        bool igNorePush = true;
                        foreach (var item in Clouds)
                        {
                            if (item.Cloud.CloudDriveId == cloudInfo.Id)
                            {
                                createResult.IsAlreadyExist = true;
                                igNorePush = false;
                                break;
                            }
                        }
                        if (igNorePush)
                        {
                            Cloudbase cloudclass = CreateCloud(cloudInfo);
                            createResult.IsAlreadyExist = false;
                            createResult.addCloudResult = cloudclass;
                            if (cloudclass != null)
                            {
                                Clouds.Add(cloudclass);
                            }
                            cloudbase = cloudclass;
                        }
                    }
                    else
                    {
                        pushResult = false;
                    }
                }
                catch (Exception ex)
                {
                    cloudbase = null;
                    pushResult = false;
                    LogMessager.WriteInfo("Get Clouds error: " + ex.Message);
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: CloudListenCallBack(); Exception:" + ex.Message);
                }
            }
            else
            {
                pushResult = false;
            }
            return pushResult;
        }

        /// <summary>
        /// 删除云盘
        /// </summary>
        /// <param name="driver_id"></param>
        public static bool DeleteCloud(string driver_id)
        {
            bool result = false;
            if (UserRealInfo == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(UserRealInfo.token))
            {
                return false;
            }
            Cloudbase cloudModel = null;
            if (Clouds != null)
            {
                cloudModel = Clouds.ToList().Find(c => c.Cloud.CloudDriveId == driver_id);
            }
            if (cloudModel != null)
            {
                try
                {
                    var createresponse = ConnectServer.Instence().DeleteCloudPHP(cloudModel.Cloud.CloudDriveId, UserRealInfo.token);
                    if (createresponse != null)
                    {
                        if (createresponse.ResponseCode == "OK")
                        {
                            result = true;
                            Clouds.Remove(cloudModel);
                        }
                        else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                        {
                            var errorStr = GetErrorMsg(createresponse.ResponseBody);
                            OnDriveException(createresponse.ResponseCode, errorStr);
                        }
                        else
                        {
                            GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                            result = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Bind cloud error:" + ex.Message);
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: DeleteCloud(); Exception:" + ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// 云盘的置顶
        /// </summary>
        /// <param name="driver_id"></param>
        public static Cloudbase SetCloudTopMenu(string driver_id)
        {
            if (UserRealInfo == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(UserRealInfo.token))
            {
                return null;
            }
            Cloudbase cloudModel = null;
            if (Clouds != null)
            {
                cloudModel = Clouds.ToList().Find(c => c.Cloud.CloudDriveId == driver_id);
            }
            if (cloudModel != null)
            {
                try
                {
                    var createresponse = ConnectServer.Instence().SetTopMenu(cloudModel.Cloud.CloudDriveId, UserRealInfo.token);
                    if (createresponse != null)
                    {
                        if (createresponse.ResponseCode == "OK")
                        {
                            var addCloudResult = SerializerHelper.DeserializeObject<DriveList>(createresponse.ResponseBody);
                            return CreateCloud(addCloudResult);
                        }
                        else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                        {
                            var errorStr = GetErrorMsg(createresponse.ResponseBody);
                            OnDriveException(createresponse.ResponseCode, errorStr);
                        }
                        else
                        {
                            GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Bind cloud error:" + ex.Message);
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: SetCloudTopMenu(); Exception:" + ex.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// 云盘重命名
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="newName"></param>
        public static bool RenameCloud(string cloudid, string newName)
        {
            bool result = false;
            if (UserRealInfo == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(UserRealInfo.token))
            {
                return false;
            }
            var cloud = GetCloud(cloudid);
            if (cloud != null)
            {
                try
                {
                    var createresponse = ConnectServer.Instence().RenameCloudSerive(cloud.Cloud.CloudDriveId, newName, UserRealInfo.token);
                    if (createresponse != null)
                    {
                        if (createresponse.ResponseCode == "OK")
                        {
                            result = true;
                        }
                        else
                        {
                            GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                            result = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Bind cloud error:" + ex.Message);
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: RenameCloud(); Exception:" + ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// 获取云盘列表包括拼接
        /// </summary>
        public static bool GetCouldListPHP()
        {
            bool result = false;
            if (UserRealInfo == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(UserRealInfo.token))
            {
                return false;
            }

            try
            {
                var createresponse = ConnectServer.Instence().GetCloudList(UserRealInfo.token);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        GetClouds(SerializerHelper.DeserializeObject<List<DriveList>>(createresponse.ResponseBody));
                        result = true;
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Create Clouds list error: " + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetCouldListPHP(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 初始化cloud列表
        /// </summary>
        /// <param name="allCoudList"></param>
        private static void GetClouds(List<DriveList> allCoudList)
        {
            if (allCoudList != null)
            {
                if (Clouds != null && Clouds.Count > 0)
                {
                    Clouds.Clear();
                }
                try
                {
                    foreach (var item in allCoudList)
                    {
                        Cloudbase cloudclass = CreateCloud(item);
                        if (cloudclass != null)
                        {
                            Clouds.Add(cloudclass);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Get Clouds error: " + ex.Message);
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetClouds(); Exception:" + ex.Message);
                }
            }
        }

        public static CloudManagerment.Model.CategoryCloudData GetCategoryCloudList()
        {
            CloudManagerment.Model.CategoryCloudData result = null;
            if (UserRealInfo == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(UserRealInfo.token))
            {
                return null;
            }

            try
            {
                var createresponse = ConnectServer.Instence().GetCategoryCloudList(UserRealInfo.token);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        result = SerializerHelper.DeserializeObject<CloudManagerment.Model.CategoryCloudData>(createresponse.ResponseBody);
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Create Clouds list error: " + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetCategoryCloudList(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 根据云盘类型创建云盘对象
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static Cloudbase CreateCloud(DriveList item)
        {
            Cloudbase cloudclass = null;
            switch (item.Service)
            {
                case "onedrive":
                    cloudclass = new OneDriveManager();
                    break;
                case "dropbox":
                    cloudclass = new DropBoxManager();
                    break;
                case "box":
                    cloudclass = new BoxManager();
                    break;
                case "google":
                    cloudclass = new GoogleDriveManager();
                    break;
                case "facebook":
                    cloudclass = new FacebookManager();
                    break;
                case "pcloud":
                    cloudclass = new PCloudManager();
                    break;
                case "googlephoto":
                    cloudclass = new GooglePhotoManager();
                    break;
                case "instagram":
                    cloudclass = new Instagramdll.InstagramManager();
                    break;
            }

            if (cloudclass != null)
            {
                cloudclass.CloudId = item.Id;
                cloudclass.Exception += CloudOnException;
                cloudclass.FinishEvent += CloudOnFinishEvent;
                cloudclass.Progress += CloudOnProgress;
                cloudclass.DeletelistCallback += DeleteList;
                cloudclass.SearchCallback += Cloudclass_SearchCallback;
                cloudclass.Cloud = new CloudInfo()
                {
                    CloudDriveId = item.Id,
                    CloudEmail = item.Email,
                    CloudName = item.Name,
                    CloudService = item.Service,
                    CloudTotal = item.Total,
                    CloudUsed = item.Used,
                    CloudToken = item.Token,
                    CloudExpiresAt = item.ExpiresAt,
                    CloudExpiresIn = item.ExpiresIn,
                    CloudSortedAt = item.SortedAt,
                    CloudExpiresTimestamp = item.ExpiresTimestamp,
                    CloudCreateTime = item.created_at,
                };
            }
            return cloudclass;
        }

        /// <summary>
        /// 获取cloudclass 
        /// </summary>
        /// <returns></returns>
        public static Cloudbase GetCloud(string cloudid, bool notification = true)
        {
            Cloudbase cloudclass = null;
            if (Clouds != null)
            {
                cloudclass = Clouds.FirstOrDefault(c => c.CloudId.Equals(cloudid));
            }
            if (cloudclass == null)
            {
                if (notification)
                {
                    OnCloudLostException(new CloudLostEventHandler(cloudid));
                }
            }
            return cloudclass;
        }

        /// <summary>
        /// refresh cloud token
        /// </summary>
        /// <param name="cloudid"></param>
        /// <returns></returns>
        private static bool RefreshCloudToken(string cloudid)
        {
            bool result = false;
            if (UserRealInfo == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(UserRealInfo.token))
            {
                return false;
            }
            var cloudModel = GetCloud(cloudid, false);
            if (cloudModel != null)
            {
                try
                {
                    DateTime dtNow = DateTime.UtcNow;
                    TimeSpan toNow = dtNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0));
                    long timeStampStr = Convert.ToInt64(toNow.TotalSeconds);
                    if (string.IsNullOrEmpty(cloudModel.Cloud.CloudExpiresTimestamp))
                    {
                        return false;
                    }
                    if (long.Parse(cloudModel.Cloud.CloudExpiresTimestamp) - timeStampStr < 60)
                    {
                        var createresponse = ConnectServer.Instence().RefreToken(cloudModel.Cloud.CloudDriveId, UserRealInfo.token);
                        if (createresponse != null)
                        {
                            if (createresponse.ResponseCode == "OK")
                            {
                                var createData = SerializerHelper.DeserializeObject<Dictionary<string, string>>(createresponse.ResponseBody);
                                if (createData != null)
                                {
                                    cloudModel.Cloud.CloudToken = createData["token"].ToString();
                                    cloudModel.Cloud.CloudExpiresTimestamp = createData["expires_timestamp"] != null ? createData["expires_timestamp"].ToString() : "";
                                    cloudModel.Cloud.CloudExpiresIn = createData["expires_in"] != null ? createData["expires_in"].ToString() : "";
                                    cloudModel.Cloud.CloudExpiresAt = createData["expires_at"] != null ? createData["expires_at"].ToString() : "";
                                }
                                result = true;
                            }
                            else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                            {
                                var errorStr = GetErrorMsg(createresponse.ResponseBody);

                                var cloudId = cloudModel.CloudId;
                                var cloudservice = cloudModel.Cloud.CloudService;
                                OnDriveException(createresponse.ResponseCode, errorStr, cloudId, cloudservice);

                            }
                            else
                            {
                                GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                                result = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("reflush token Exception:" + ex.StackTrace);
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Error, "Method Name: RefreshCloudToken(); Exception:" + ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// 获取云盘列表
        /// </summary>
        /// <returns></returns>
        public static List<Cloudbase> GetCloudList()
        {
            List<Cloudbase> result = new List<Cloudbase>();
            foreach (var item in Clouds)
            {
                if (item != null)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// 获取用户历史列表
        /// </summary>
        /// <returns></returns>
        public static HistoryData GetUserHistoryList()
        {
            if (UserRealInfo == null || string.IsNullOrEmpty(UserRealInfo.token))
            {
                return null;
            }
            HistoryData result = null;
            try
            {
                var createresponse = ConnectServer.Instence().GetHistoryList(UserRealInfo.token, 100);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "Timeout")
                    {
                        createresponse = ConnectServer.Instence().GetHistoryList(UserRealInfo.token, 100);
                    }
                    if (createresponse.ResponseCode == "OK")
                    {
                        result = SerializerHelper.DeserializeObject<CloudManagerment.Model.HistoryData>(createresponse.ResponseBody);
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        result = null;
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get User History List Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetUserHistoryList(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 添加用户历史
        /// </summary>
        /// <param name="historyData"></param>
        /// <returns></returns>
        public static CloudManagerment.Model.DataItem AddUserHistory(ToolHelper.DataBase.OperationHistory historyData)
        {
            if (UserRealInfo == null || string.IsNullOrEmpty(UserRealInfo.token))
            {
                return null;
            }
            if (historyData == null || string.IsNullOrEmpty(historyData.cloud_id))
            {
                return null;
            }
            CloudManagerment.Model.DataItem result = null;
            try
            {
                Dictionary<string, object> historyParam = new Dictionary<string, object>();
                historyParam.Add("path_id", historyData.path_id);
                historyParam.Add("name", historyData.name);
                historyParam.Add("is_folder", historyData.is_folder ? 1 : 0);
                historyParam.Add("server_name", historyData.server_name);
                if (!string.IsNullOrEmpty(historyData.path))
                {
                    historyParam.Add("path", historyData.path);
                }
                if (!string.IsNullOrEmpty(historyData.size))
                {
                    historyParam.Add("size", historyData.size);
                }
                if (!string.IsNullOrEmpty(historyData.album_id))
                {
                    historyParam.Add("album_id", historyData.album_id);
                }
                var paramJsonData = SerializerHelper.SerializerObject(historyParam);
                var createresponse = ConnectServer.Instence().AddHistoryItem(historyData.cloud_id, UserRealInfo.token, paramJsonData);
                if (createresponse.ResponseCode == "OK")
                {
                    try
                    {
                        result = SerializerHelper.DeserializeObject<CloudManagerment.Model.DataItem>(createresponse.ResponseBody);
                    }
                    catch (Exception ex)
                    {
                        result = null;
                        LogMessager.WriteInfo("Deserialize history exception:" + ex.Message);
                    }
                }
                else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                {
                    var errorStr = GetErrorMsg(createresponse.ResponseBody);
                    OnDriveException(createresponse.ResponseCode, errorStr);
                }
                else
                {
                    GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get User History List Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: AddUserHistory(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 删除历史
        /// </summary>
        /// <param name="collection_id"></param>
        /// <returns></returns>
        public static bool DeleteUserHistory(string collection_id)
        {
            bool result = false;
            if (UserRealInfo == null || string.IsNullOrEmpty(UserRealInfo.token))
            {
                return false;
            }
            try
            {
                var createresponse = ConnectServer.Instence().DeleteHistoryItem(collection_id, UserRealInfo.token);
                if (createresponse.ResponseCode == "OK")
                {
                    result = true;
                }
                else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                {
                    var errorStr = GetErrorMsg(createresponse.ResponseBody);
                    OnDriveException(createresponse.ResponseCode, errorStr);
                }
                else
                {
                    result = false;
                    GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete User History List Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: DeleteUserHistory(); Exception:" + ex.Message);
            }
            return result;
        }


        /// <summary>
        /// 添加收藏
        /// </summary>
        /// <param name="driveId"></param>
        /// <param name="fileId"></param>
        /// <param name="isFolder"></param>
        /// <returns></returns>
        public static CloudObject.FileInformation AddFavoriteFile(string driveId, string fileId, bool isFolder, out string resultMsg, string albumId = null)
        {
            CloudObject.FileInformation result = null;
            resultMsg = "";
            if (string.IsNullOrEmpty(driveId) || string.IsNullOrEmpty(fileId))
            {
                return null;
            }
            try
            {
                Dictionary<string, string> favoriteParam = new Dictionary<string, string>();
                favoriteParam.Add("path_id", fileId);
                favoriteParam.Add("is_folder", isFolder ? "1" : "0");
                if (albumId != null)
                {
                    favoriteParam.Add("album_id", albumId);
                }
                var paramJsonData = SerializerHelper.SerializerObject(favoriteParam);

                var createresponse = ConnectServer.Instence().AddFavoriteItem(driveId, UserRealInfo.token, paramJsonData);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        var bodyStr = createresponse.ResponseBody;
                        FavoriteDataItem favoriteItem = null;
                        try
                        {
                            favoriteItem = SerializerHelper.DeserializeObject<FavoriteDataItem>(bodyStr);
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo("Deserialize favorite exception:" + ex.Message);
                        }
                        if (favoriteItem != null)
                        {
                            result = new FileInformation();
                            result.FileId = favoriteItem.id;
                            result.data_user_id = favoriteItem.user_id;
                            result.data_drive_id = favoriteItem.drive_id;
                            result.data_path_id = favoriteItem.path_id;
                            result.data_file_extension = favoriteItem.file_extension;
                            result.data_size = favoriteItem.size;
                            result.FileSize = favoriteItem.size_byte;
                            result.data_active = favoriteItem.active;
                            result.data_deleted_at = favoriteItem.deleted_at;
                            result.CreatedDateTime = favoriteItem.created_at;
                            result.LastModifiedDateTime = favoriteItem.updated_at;
                            result.FileName = favoriteItem.name;
                            result.data_album_id = favoriteItem.album_id;
                            if (!string.IsNullOrEmpty(favoriteItem.is_folder))
                            {
                                result.IsFolder = favoriteItem.is_folder == "1" ? true : false;
                            }
                            else
                            {
                                if (favoriteItem.type == "folder")
                                {
                                    result.IsFolder = true;
                                }
                                else
                                {
                                    result.IsFolder = false;
                                }
                            }
                            if (favoriteItem.drive != null)
                            {
                                result.data_drive_service = favoriteItem.drive.service;
                                result.data_drive_name = favoriteItem.drive.name;
                                result.data_drive_expires_in = favoriteItem.drive.expires_in;
                                result.data_drive_expires_timestamp = favoriteItem.drive.expires_timestamp;
                            }

                        }
                        else
                        {
                            result = new FileInformation();
                            result.data_path_id = fileId;
                            result.data_drive_id = driveId;
                            result.IsFolder = isFolder;
                        }

                        return result;
                    }
                    else if (createresponse.ResponseCode == "422")
                    {
                        Dictionary<string, object> errorRs = null;
                        try
                        {
                            if (!string.IsNullOrEmpty(createresponse.ResponseBody))
                            {
                                errorRs = SerializerHelper.DeserializeObject<Dictionary<string, object>>(createresponse.ResponseBody);
                            }
                        }
                        catch
                        {
                            errorRs = null;
                        }
                        if (errorRs != null && errorRs.Count > 0)
                        {
                            if (errorRs.ContainsKey("errors"))
                            {
                                try
                                {
                                    var errors = errorRs["errors"] != null ? errorRs["errors"].ToString() : "";
                                    Dictionary<string, object> errorRs1 = SerializerHelper.DeserializeObject<Dictionary<string, object>>(errors);
                                    if (errorRs1 != null && errorRs1.Count > 0)
                                    {
                                        LastErrorKey = errorRs1.Last().Key;
                                        if (errorRs1.ContainsKey(LastErrorKey))
                                        {
                                            resultMsg = errorRs1[LastErrorKey] != null ? errorRs1[LastErrorKey].ToString() : "";
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogMessager.WriteInfo("Get favorite files exception:" + ex.Message);
                                }
                            }
                            if (string.IsNullOrEmpty(resultMsg))
                            {
                                resultMsg = errorRs["message"] != null ? errorRs["message"].ToString() : "";

                            }
                            if (!string.IsNullOrEmpty(resultMsg))
                            {
                                resultMsg = resultMsg.Replace("\"", "").Replace("\r\n", "").Replace("[", "").Replace("]", "").Trim();
                            }
                        }
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Add User favorite List Exception:" + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: AddFavoriteFile(); Exception:" + ex.Message);
            }

            return result;
        }

        public static void GetFavoriteFilelist(SearchCloudDrive searchCloudDrive)
        {
            if (searchCloudDrive == null || searchCloudDrive.Limit <= 0 || searchCloudDrive.IsNextPage == false)
            {
                FavoriteCallback?.Invoke(new SearchEventHandler(false, null, searchCloudDrive?.SearchFolder) { IsError = true });
                return;
            }
            var result = new List<CloudObject.FileInformation>();
            try
            {
                var createresponse = ConnectServer.Instence().GetFavoriteList(UserRealInfo.token, searchCloudDrive);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        var searchResult = SerializerHelper.DeserializeObject<FavoriteModel>(createresponse.ResponseBody);
                        if (!string.IsNullOrEmpty(searchResult.next_page_url))
                        {
                            searchCloudDrive.NextLink = searchResult.next_page_url;
                            searchCloudDrive.IsNextPage = true;
                        }
                        else
                        {
                            searchCloudDrive.IsNextPage = false;
                        }

                        if (searchResult != null && searchResult.data != null && searchResult.data.Count > 0)
                        {
                            foreach (var item in searchResult.data)
                            {
                                CloudObject.FileInformation itemFile = new CloudObject.FileInformation();
                                itemFile.FileId = item.id;
                                itemFile.data_user_id = item.user_id;
                                itemFile.data_drive_id = item.drive_id;
                                itemFile.data_path_id = item.path_id;
                                itemFile.data_file_extension = item.file_extension;
                                itemFile.data_size = item.size;
                                itemFile.FileSize = item.size_byte;
                                itemFile.data_active = item.active;
                                itemFile.data_deleted_at = item.deleted_at;
                                itemFile.CreatedDateTime = item.created_at;
                                itemFile.LastModifiedDateTime = item.updated_at;
                                itemFile.FileName = item.name;
                                itemFile.data_album_id = item.album_id;
                                if (!string.IsNullOrEmpty(item.is_folder))
                                {
                                    itemFile.IsFolder = item.is_folder == "1" ? true : false;
                                }
                                else
                                {
                                    if (item.type == "folder")
                                    {
                                        itemFile.IsFolder = true;
                                    }
                                    else
                                    {
                                        itemFile.IsFolder = false;
                                    }
                                }
                                if (item.drive != null)
                                {
                                    itemFile.data_drive_service = item.drive.service;
                                    itemFile.data_drive_name = item.drive.name;
                                    itemFile.data_drive_expires_in = item.drive.expires_in;
                                    itemFile.data_drive_expires_timestamp = item.drive.expires_timestamp;
                                }
                                if (item.thumb != null)
                                {
                                    itemFile.data_thumb = new CloudObject.ThumbDataURL();
                                    itemFile.data_thumb.large = item.thumb.large;
                                    itemFile.data_thumb.middle = item.thumb.middle;
                                    itemFile.data_thumb.small = item.thumb.small;

                                }
                                result.Add(itemFile);
                            }
                        }
                        else
                        {
                            searchCloudDrive.IsNextPage = false;
                        }

                        FavoriteCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, result, searchCloudDrive.SearchFolder));
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                        FavoriteCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, null, searchCloudDrive.SearchFolder) { IsError = true });
                    }
                }
                else
                {
                    FavoriteCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, null, searchCloudDrive.SearchFolder) { IsError = true });
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get User favorite List Exception:" + ex.StackTrace);
                FavoriteCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, null, searchCloudDrive.SearchFolder) { IsError = true });
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetFavoriteFilelist(); Exception:" + ex.Message);
            }
        }

        public static bool DeleteFavorite(string collection_id)
        {
            try
            {
                var createresponse = ConnectServer.Instence().DeleteFavoriteItem(UserRealInfo.token, collection_id);
                if (createresponse.ResponseCode == "OK")
                {
                    return true;
                }
                else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                {
                    var errorStr = GetErrorMsg(createresponse.ResponseBody);
                    OnDriveException(createresponse.ResponseCode, errorStr);
                }
                else
                {
                    GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete User favorite Exception:" + ex.StackTrace);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: DeleteFavorite(); Exception:" + ex.Message);
            }
            return false;
        }

        #region share和favorite-share

        public static CloudObject.FileInformation ShareCreate(ShareEntity shareEntity)
        {
            if (string.IsNullOrEmpty(shareEntity.Drive_id) || string.IsNullOrEmpty(shareEntity.Path_id))
            {
                return null;
            }
            try
            {
                Dictionary<string, object> paramDic = new Dictionary<string, object>();
                paramDic.Add("path_id", shareEntity.Path_id);
                paramDic.Add("is_folder", shareEntity.Is_folder ? 1 : 0);
                if (shareEntity.Max_download > 0)
                {
                    paramDic.Add("max_download", shareEntity.Max_download);
                }
                if (!string.IsNullOrEmpty(shareEntity.Expire_at))
                {
                    paramDic.Add("expire_at", shareEntity.Expire_at);
                }
                paramDic.Add("public", shareEntity.Public ? 1 : 0);
                if (!string.IsNullOrEmpty(shareEntity.Album_id))
                {
                    paramDic.Add("album_id", shareEntity.Album_id);
                }
                var paramJsonData = SerializerHelper.SerializerObject(paramDic);
                var createresponse = ConnectServer.Instence().ShareCreate(UserRealInfo.token, shareEntity.Drive_id, paramJsonData);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        var result = new CloudObject.FileInformation();
                        var shareResult = SerializerHelper.DeserializeObject<ShareCreate>(createresponse.ResponseBody);
                        if (shareResult != null)
                        {
                            result.share_id = shareResult.id;
                            result.data_link = shareResult.url;
                            result.data_password = shareResult.password;
                            result.FileName = shareResult.name;
                            result.IsFolder = shareResult.is_folder == "1" ? true : false;
                            result.data_max_download = shareResult.max_download;
                            result.data_expire_at = shareResult.expire_at;
                        }
                        return result;
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                LastErrorCode = "-1";
                LastErrors = ex.Message;
                LogMessager.WriteInfo("share Create User favorite file : " + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: ShareCreate(); Exception:" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// 转发邮件
        /// </summary>
        /// <param name="share_id"></param>
        /// <param name="emails"></param>
        /// <returns></returns>
        public static bool ShareEmail(string share_id, string emails, out string message)
        {
            message = "";
            if (string.IsNullOrEmpty(share_id))
            {
                message = "-1";
                return false;
            }
            try
            {
                var param = new Dictionary<string, object>();
                param.Add("email", emails);
                var postJsonStr = ToolHelper.Serializa.SerializerHelper.SerializerObject(param);

                var createresponse = ConnectServer.Instence().ShareSendEmail(UserRealInfo.token, share_id, postJsonStr);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        return true;
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        message = GetErrorMsg(createresponse.ResponseBody);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                message = "-1";
                LogMessager.WriteInfo("Delete User send Exception:" + ex.StackTrace);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: ShareEmail(); Exception:" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 分享第三方 google facebook twitter
        /// </summary>
        /// <param name="cloudtype"></param>
        /// <param name="shareUrl"></param>
        public static void ShareThirdparty(string cloudtype, string shareUrl)
        {
            if (!string.IsNullOrEmpty(shareUrl))
            {
                string url = "";
                switch (cloudtype)
                {
                    case "google":
                        url = string.Format("https://plus.google.com/share?url={0}", shareUrl);
                        Process.Start(url);
                        break;
                    case "facebook":
                        url = string.Format("https://www.facebook.com/sharer.php?u={0}", shareUrl);
                        Process.Start(url);
                        break;
                    case "twitter":
                        new Thread(() =>
                        {
                            var twitterShare = TwitterShare(shareUrl);
                            if (!string.IsNullOrEmpty(twitterShare))
                            {
                                url = string.Format("https://twitter.com/intent/tweet?url={0}&text={1}", shareUrl, twitterShare);
                            }
                            else
                            {
                                url = string.Format("https://twitter.com/intent/tweet?url={0}", shareUrl);
                            }
                            Process.Start(url);
                        })
                        { Name = "ThreadShareTwitter", IsBackground = true }.Start();

                        break;
                }
            }
        }

        private static string TwitterShare(string shareUrl)
        {
            var createresponse = ConnectServer.Instence().ShareTwitterModify(shareUrl);
            string result = "";
            if (createresponse != null)
            {
                if (createresponse.ResponseCode == "OK")
                {
                    try
                    {
                        var deserializeDic = SerializerHelper.DeserializeObject<Dictionary<string, string>>(createresponse.ResponseBody);
                        result = deserializeDic.ContainsKey("text") ? deserializeDic["text"] : "";
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        public static void ShareGetList(SearchCloudDrive searchCloudDrive)
        {
            if (searchCloudDrive == null || searchCloudDrive.Limit <= 0 || searchCloudDrive.IsNextPage == false)
            {
                ShareCallback?.Invoke(null);
                return;
            }
            var result = new List<CloudObject.FileInformation>();
            try
            {
                var createresponse = ConnectServer.Instence().ShareList(UserRealInfo.token, searchCloudDrive);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        var shareResult = SerializerHelper.DeserializeObject<SharelistModel>(createresponse.ResponseBody);
                        if (!string.IsNullOrEmpty(shareResult.next_page_url))
                        {
                            searchCloudDrive.NextLink = shareResult.next_page_url;
                        }
                        else
                        {
                            searchCloudDrive.IsNextPage = false;
                        }
                        if (shareResult.data != null && shareResult.data.Count > 0)
                        {
                            foreach (var item in shareResult.data)
                            {
                                CloudObject.FileInformation itemFile = new CloudObject.FileInformation();
                                itemFile.share_id = item.id;
                                itemFile.data_user_id = item.user_id;
                                itemFile.data_drive_id = item.drive_id;
                                itemFile.FileId = item.path_id;
                                itemFile.data_file_extension = item.file_extension;
                                itemFile.data_active = item.active;
                                itemFile.data_deleted_at = item.deleted_at;
                                itemFile.CreatedDateTime = item.created_at;
                                itemFile.LastModifiedDateTime = item.updated_at;
                                itemFile.FileName = item.name;
                                itemFile.data_album_id = item.album_id;
                                itemFile.IsFolder = item.is_folder == "1" ? true : false;
                                itemFile.data_link = item.link;
                                itemFile.data_password = item.password;
                                itemFile.data_download_number = item.download_number;
                                itemFile.data_max_download = item.max_download;
                                itemFile.data_expire_at = item.expire_at;
                                itemFile.data_visit = item.visit;
                                if (item.drive != null)
                                {
                                    itemFile.data_drive_service = item.drive.service;
                                    itemFile.data_drive_name = item.drive.name;
                                    itemFile.data_drive_expires_in = item.drive.expires_in;
                                    itemFile.data_drive_expires_timestamp = item.drive.expires_timestamp;
                                }
                                if (item.thumb != null)
                                {
                                    itemFile.data_thumb = new CloudObject.ThumbDataURL();
                                    itemFile.data_thumb.large = item.thumb.large;
                                    itemFile.data_thumb.middle = item.thumb.middle;
                                    itemFile.data_thumb.small = item.thumb.small;
                                }
                                result.Add(itemFile);
                            }
                            ShareCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, result, searchCloudDrive.SearchFolder));
                        }
                        else
                        {
                            searchCloudDrive.IsNextPage = false;
                            ShareCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, result, searchCloudDrive.SearchFolder));
                        }
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                        ShareCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, result, searchCloudDrive.SearchFolder) { IsError = true });
                    }
                }
                else
                {
                    ShareCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, result, searchCloudDrive.SearchFolder) { IsError = true });
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get User Share List Exception:" + ex.StackTrace);
                ShareCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, null, searchCloudDrive.SearchFolder) { IsError = true });
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: ShareGetList(); Exception:" + ex.Message);
            }
        }

        public static CloudObject.FileInformation ShareModify(string collection_id, string max_download, string expire_at, bool reset_password, bool _public)
        {
            Dictionary<string, object> paramDic = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(collection_id))
            {
                return null;
            }
            paramDic.Add("collection_id", collection_id);
            if (!string.IsNullOrEmpty(max_download) && max_download != "-1")
            {
                paramDic.Add("max_download", max_download);
            }
            if (!string.IsNullOrEmpty(expire_at))
            {
                paramDic.Add("expire_at", expire_at);
            }
            paramDic.Add("public", _public ? 1 : 0);
            if (reset_password)
            {
                paramDic.Add("reset_password", 1);
            }
            var paramJsonData = SerializerHelper.SerializerObject(paramDic);
            try
            {
                var createresponse = ConnectServer.Instence().ShareModify(UserRealInfo.token, collection_id, paramJsonData);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        var result = new CloudObject.FileInformation();
                        var shareResult = SerializerHelper.DeserializeObject<ShareCreate>(createresponse.ResponseBody);
                        if (shareResult != null)
                        {
                            result.share_id = shareResult.id;
                            result.data_link = shareResult.url;
                            result.data_password = shareResult.password;
                            result.FileName = shareResult.name;
                            result.IsFolder = shareResult.is_folder == "1" ? true : false;
                            result.data_max_download = shareResult.max_download;
                            result.data_expire_at = shareResult.expire_at;
                        }
                        return result;
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Modify User Exception:" + ex.StackTrace);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: ShareModify(); Exception:" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// 删除share历史
        /// </summary>
        /// <param name="collection_id"></param>
        /// <returns></returns>
        public static bool ShareDelete(string collection_id)
        {
            if (string.IsNullOrEmpty(collection_id))
            {
                return false;
            }
            try
            {
                var createresponse = ConnectServer.Instence().ShareDeleteItem(UserRealInfo.token, collection_id);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        return true;
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete User Share Exception:" + ex.StackTrace);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: ShareDelete(); Exception:" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// FeedBack Upload
        /// </summary>
        /// <param name="fbmodel"></param>
        /// <param name="taskid"></param>
        /// <returns></returns>
        public static bool FeedBackUploadFile(FBUploadModel fbmodel, string taskid, string type = "feedback")
        {
            if (fbmodel == null)
            {
                OnCloudFinish(new FinishEventhandler("", taskid, null, null, false));
                return false;
            }
            if (string.IsNullOrEmpty(fbmodel.FilePath) || !File.Exists(fbmodel.FilePath))
            {
                FileInformation fi = new FileInformation() { LoadStatus = false, ErrorBody = "FilePath is error" };
                OnCloudFinish(new FinishEventhandler("", taskid, fi, null, false));
                return false;
            }
            if (fbmodel.CancelToken == null)
            {
                FileInformation fi = new FileInformation() { LoadStatus = false, ErrorBody = "CancelToken is error" };
                OnCloudFinish(new FinishEventhandler("", taskid, fi, null, false));
                return false;
            }
            try
            {
                var cancalToken = fbmodel.CancelToken.Token;
                FeedbackUpload feedbackUpload = new FeedbackUpload();
                var uploadTask = new Task<Task<bool>>(async () =>
                   {
                       var result = await feedbackUpload.UpLoadFile(UserRealInfo.token, fbmodel, taskid, (progress, filesize, taskId) =>
                       {
                           OnCloudProgress(new ProgressEventhandler("", taskId, progress, filesize, 0));
                       }, (response) =>
                       {
                           var responseModel = SerializerHelper.DeserializeObject<Feedbackfile>(response);
                           FileInformation fi = new FileInformation() { LoadStatus = true, FileName = responseModel.name, file_url = responseModel.url };
                           OnCloudFinish(new FinishEventhandler("", taskid, fi, null, false));
                       });
                       return result;
                   }, cancalToken);
                uploadTask.Start();
                var uploadResult = uploadTask.Result.Result;
                if (!uploadResult)
                {
                    FileInformation fi = new FileInformation() { LoadStatus = false };
                    OnCloudFinish(new FinishEventhandler("", taskid, fi, null, false));
                }
                return uploadResult;
            }
            catch (Exception ex)
            {
                FileInformation fi = new FileInformation() { LoadStatus = false, ErrorBody = ex.Message };
                OnCloudFinish(new FinishEventhandler("", taskid, fi, null, false));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: FeedBackUploadFile(); Exception:" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 取消上传
        /// </summary>
        /// <param name="fbfile"></param>
        public static void CancelFB(FBUploadModel fbfile)
        {
            if (fbfile != null && fbfile.CancelToken != null)
            {
                fbfile.CancelToken.Cancel();
            }
        }
        /// <summary>
        /// 提交反馈
        /// </summary>
        public static FeedbackModel FeedBackMethod(string title, string description, List<string> fileArray)
        {
            Dictionary<string, object> paramDic = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(title))
            {
                paramDic.Add("title", title);
            }
            if (!string.IsNullOrEmpty(description))
            {
                paramDic.Add("description", description);
            }
            if (fileArray != null && fileArray.Count > 0)
            {
                paramDic.Add("file", fileArray);
            }
            var paramJsonData = SerializerHelper.SerializerObject(paramDic);
            if (!string.IsNullOrEmpty(paramJsonData))
            {
                var createresponse = ConnectServer.Instence().FeedbackMethod(UserRealInfo.token, paramJsonData);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        return SerializerHelper.DeserializeObject<FeedbackModel>(createresponse.ResponseBody);
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 检查是否在线
        /// </summary>
        /// <param name="drive_id"></param>
        /// <param name="file_id"></param>
        /// <param name="is_folder"></param>
        /// <returns></returns>
        public static bool CheckFile(string drive_id, string file_id, bool is_folder)
        {
            if (string.IsNullOrEmpty(file_id) || string.IsNullOrEmpty(drive_id))
            {
                return false;
            }
            var checkData = SerializerHelper.SerializerObject(new Dictionary<string, object>
            {
                {"path_id",file_id },
                {"is_folder", is_folder},
            });
            try
            {
                var createresponse = ConnectServer.Instence().CheckFiles(drive_id, UserRealInfo.token, checkData);
                if (createresponse.ResponseCode == "OK")
                {
                    return true;
                }
                else
                {
                    GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Check file Exception:" + ex.StackTrace);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: CheckFile(); Exception:" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 数据同步
        /// </summary>
        /// <param name="drive_id"></param>
        /// <param name="file_id"></param>
        /// <param name="is_folder"></param>
        /// <returns></returns>
        public static bool AsyncFile(string drive_id, string file_id, bool is_folder)
        {
            if (string.IsNullOrEmpty(file_id) || string.IsNullOrEmpty(drive_id))
            {
                return false;
            }
            var checkData = SerializerHelper.SerializerObject(new Dictionary<string, object> {
                {"path_id",file_id },
                {"is_folder", is_folder},
            });
            try
            {
                var createresponse = ConnectServer.Instence().AasyncFiles(drive_id, UserRealInfo.token, checkData);
                if (createresponse.ResponseCode == "OK")
                {
                    return true;
                }
                else
                {
                    GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("async file Exception:" + ex.StackTrace);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: AsyncFile(); Exception:" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 分享收藏接口
        /// </summary>
        /// <param name="collection_id"></param>
        /// <returns></returns>
        public static bool FavoriteShareAdd(string collection_id)
        {
            try
            {
                var createresponse = ConnectServer.Instence().FavoriteShareAdd(UserRealInfo.token, collection_id);
                if (createresponse.ResponseCode == "OK")
                {
                    return true;
                }
                else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                {
                    var errorStr = GetErrorMsg(createresponse.ResponseBody);
                    OnDriveException(createresponse.ResponseCode, errorStr);
                }
                else
                {
                    GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete User favorite Exception:" + ex.StackTrace);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: FavoriteShareAdd(); Exception:" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// 获取分享收藏列表
        /// </summary>
        public static void FavoriteShareList(SearchCloudDrive searchCloudDrive)
        {
            if (searchCloudDrive == null || searchCloudDrive.Limit <= 0 || searchCloudDrive.IsNextPage == false)
            {
                FavoriteShareCallback?.Invoke(null);
                return;
            }
            var result = new List<CloudObject.FileInformation>();
            try
            {
                var createresponse = ConnectServer.Instence().FavoriteShareList(UserRealInfo.token, searchCloudDrive);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                       var favResult = SerializerHelper.DeserializeObject<FavoriteSharemodel>(createresponse.ResponseBody);
                        if (!string.IsNullOrEmpty(favResult.next_page_url))
                        {
                            searchCloudDrive.NextLink = favResult.next_page_url;
                        }
                        else
                        {
                            searchCloudDrive.IsNextPage = false;
                        }
                        if (favResult != null && favResult.data != null && favResult.data.Count > 0)
                        {
                            foreach (var item in favResult.data)
                            {
                                if (item.share_file != null)
                                {
                                    CloudObject.FileInformation itemFile = new CloudObject.FileInformation();
                                    itemFile.CreatedDateTime = item.created_at;
                                    itemFile.data_deleted_at = item.deleted_at;
                                    itemFile.share_favorite_id = item.id;
                                    itemFile.LastModifiedDateTime = item.updated_at;
                                    itemFile.data_user_id = item.user_id;
                                    itemFile.share_id = item.share_file.id;
                                    itemFile.data_expire_at = item.share_file.expire_at;
                                    itemFile.data_file_extension = item.share_file.file_extension;
                                    itemFile.data_max_download = item.share_file.max_download;
                                    itemFile.FileName = item.share_file.name;
                                    itemFile.MimeType = item.share_file.type;
                                    if (itemFile.MimeType == "folder")
                                    {
                                        itemFile.IsFolder = true;
                                    }
                                    else
                                    {
                                        itemFile.IsFolder = false;
                                    }
                                    itemFile.data_link = item.share_file.url;
                                    itemFile.data_visit = item.share_file.visit;
                                    itemFile.data_drive_service = item.share_file.service;
                                    itemFile.data_drive_name = item.share_file.service;
                                    result.Add(itemFile);
                                }
                            }
                        }
                        FavoriteShareCallback?.Invoke(new SearchEventHandler("", searchCloudDrive.IsNextPage, result, searchCloudDrive.SearchFolder));
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                        FavoriteShareCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, result, searchCloudDrive.SearchFolder) { IsError = true });
                    }
                }
                else
                {
                    FavoriteShareCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, result, searchCloudDrive.SearchFolder) { IsError = true });
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get User favorite List Exception:" + ex.StackTrace);
                FavoriteShareCallback?.Invoke(new SearchEventHandler(searchCloudDrive.IsNextPage, result, searchCloudDrive.SearchFolder) { IsError = true });
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: FavoriteShareList(); Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 删除share历史
        /// </summary>
        /// <param name="collection_id"></param>
        /// <returns></returns>
        public static bool FavoriteShareDelete(string collection_id)
        {
            if (string.IsNullOrEmpty(collection_id))
            {
                return false;
            }
            try
            {
                var createresponse = ConnectServer.Instence().FavoriteShareDelete(UserRealInfo.token, collection_id);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        return true;
                    }
                    else if (createresponse.ResponseCode == "401" || createresponse.ResponseCode == "462")
                    {
                        var errorStr = GetErrorMsg(createresponse.ResponseBody);
                        OnDriveException(createresponse.ResponseCode, errorStr);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Delete User favorite_share Exception:" + ex.StackTrace);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: FavoriteShareDelete(); Exception:" + ex.Message);
            }
            return false;
        }
        #endregion

        #region 云盘的操作


        public static void CleanLastError()
        {
            _lastErrors = "";
            LastErrors = "";
            LastErrorKey = "";
            LastErrorCode = "";
        }

        public static bool PortInUse(int port)
        {
            bool inUse = false;
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            var tcpConnInfoArray = ipGlobalProperties.GetActiveTcpListeners();
            foreach (var endPoint in tcpConnInfoArray)
            {
                if (endPoint.Port == port)
                {
                    inUse = true;
                    break;
                }
            }
            return inUse;
        }

        /// <summary>
        /// 搜索所有云
        /// </summary>
        /// <returns></returns>
        public static void SearchText(SearchCloudModel searchCloud)
        {
            if (SearchCallback == null)
            {
                throw (new Exception("Search Callback is null."));
            }
            if (searchCloud.SearchClouds == null || searchCloud.SearchClouds.Count == 0)
            {
                throw (new Exception("Search cloud is null"));
            }
            for (int i = 0; i < searchCloud.SearchClouds.Count; i++)
            {
                if (searchCloud.StopSearch)
                {
                    break;
                }
                SearchCloudDrive searchDrive = searchCloud.SearchClouds[i];
                if (searchDrive.IsNextPage)
                {
                    Thread thread = new Thread(() =>
                    {
                        var cloudId = searchDrive.CloudId;
                        try
                        {
                            var cloudclass = GetCloud(cloudId);
                            if (cloudclass != null)
                            {
                                RefreshCloudToken(cloudId);
                                cloudclass.SearchText(searchDrive);
                            }
                            else
                            {
                                OnSearchCallback(new SearchEventHandler(cloudId, false, null, searchDrive, true) { IsError = true });
                            }
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo(string.Format("SearchText Cloud {0} Search error : {1}", cloudId, ex.Message));
                            OnSearchCallback(new SearchEventHandler(cloudId, false, null, searchDrive, true) { IsError = true });
                            TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: SearchText(); Exception:" + ex.Message);
                        }
                    })
                    {
                        Name = "search_" + searchDrive.CloudId
                    };
                    thread.Start();
                }
            }
        }

        /// <summary>
        /// 搜索单个云的文本
        /// </summary>
        /// <param name="searchCloudDrive"></param>
        public static void SearchCloudText(SearchCloudDrive searchCloudDrive)
        {
            if (SearchCallback == null)
            {
                throw (new Exception("Search Callback is null."));
            }
            if (searchCloudDrive == null)
            {
                throw (new Exception("Search cloud drive is null"));
            }
            Thread thread = new Thread(() =>
            {
                var cloudId = searchCloudDrive.CloudId;
                try
                {
                    var cloudclass = GetCloud(cloudId);
                    if (cloudclass != null)
                    {
                        RefreshCloudToken(cloudId);
                        cloudclass.SearchText(searchCloudDrive);
                    }
                    else
                    {
                        OnSearchCallback(new SearchEventHandler(cloudId, false, null, searchCloudDrive, true) { IsError = true });
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(string.Format("SearchCloudText Cloud {0} Search error : {1}", cloudId, ex.Message));
                    OnSearchCallback(new SearchEventHandler(cloudId, false, null, searchCloudDrive, true) { IsError = true });
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: SearchCloudText(); Exception:" + ex.Message);
                }
            })
            {
                Name = "search_" + searchCloudDrive.CloudId
            };
            thread.Start();
        }

        /// <summary>
        /// 搜索单个云
        /// </summary>
        /// <param name="searchCloudDrive"></param>
        /// <returns></returns>
        public static bool Search(SearchCloudDrive searchCloudDrive)
        {
            bool result = false;
            if (SearchCallback == null)
            {
                throw (new Exception("Search Callback is null."));
            }

            var cloudId = searchCloudDrive.CloudId;
            try
            {
                var cloudclass = GetCloud(cloudId);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudId);
                    cloudclass.Search(searchCloudDrive);
                }
                else
                {
                    result = false;
                    OnSearchCallback(new SearchEventHandler(cloudId, false, null, searchCloudDrive.SearchFolder) { IsError = true });
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogMessager.WriteInfo(string.Format("Search Cloud {0} Search error : {1}", cloudId.ToString(), ex.StackTrace));
                OnSearchCallback(new SearchEventHandler(cloudId, false, null, searchCloudDrive.SearchFolder) { IsError = true });
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: Search(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 查询单个文件
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public static CloudObject.FileInformation SearchInfo(string cloudid, string folderId, string albumid = "")
        {
            bool webexceptionResult = true;
            CloudObject.FileInformation result = null;
            Cloudbase cloudclass = null;
            try
            {
                cloudclass = GetCloud(cloudid);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudid);
                    if (cloudclass.Cloud.CloudService == "googlephoto") 
                    {
                        result = cloudclass.SearchInfo(folderId, albumid);
                    }
                    else{
                        result = cloudclass.SearchInfo(folderId);
                    }
                }
                webexceptionResult = false;
            }
            catch (WebException webEx)
            {
                webexceptionResult = true;
                LogMessager.WriteInfo(string.Format("Cloud {0} Search WebException : {1}", cloudid, webEx.Message));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: SearchInfo(); WebException:" + webEx.Message);
            }
            catch (Exception ex)
            {
                webexceptionResult = false;
                LogMessager.WriteInfo(string.Format("Cloud {0} Search Exception : {1}", cloudid, ex.Message));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: SearchInfo(); Exception:" + ex.Message);
            }
            finally
            {
                //try RefreshToken
                if (webexceptionResult)
                {
                    if (cloudclass != null)
                    {
                        try
                        {
                            result = cloudclass.SearchInfo(folderId);
                        }
                        catch (WebException webEx)
                        {
                            LogMessager.WriteInfo(string.Format("Cloud {0} Retry Search WebException : {1}", cloudid, webEx.Message));
                        }
                        catch (Exception ex)
                        {
                            LogMessager.WriteInfo(string.Format("Cloud {0} Retry Search WebException : {1}", cloudid, ex.Message));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 查询文件夹下的文件
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        private static List<CloudObject.FileInformation> SearchforTraverse(string cloudid, string folderId)
        {
            List<CloudObject.FileInformation> result = null;
            try
            {
                var cloudclass = GetCloud(cloudid, false);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudid);
                    result = cloudclass.SearchforTraverse(folderId);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("SearchforTraverse Cloud {0} Search error : {1}", cloudid.ToString(), ex.StackTrace));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: SearchforTraverse(); Exception:" + ex.Message);
            }
            return result;
        }

        private static void Cloudclass_SearchCallback(SearchEventHandler obj)
        {
            OnSearchCallback(obj);
        }

        /// <summary>
        /// 获取文件缩略图
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="Suffix"></param>
        /// <returns></returns>
        public static byte[] GetThumbnails(string cloudid, string fileId, string Suffix, ThumbnailSize thumbnailSize)
        {
            if (string.IsNullOrEmpty(fileId))
            {
                return null;
            }
            byte[] result = null;
            try
            {
                var cloudclass = GetCloud(cloudid, false);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudid);
                    result = cloudclass.GetThumbnails(fileId, Suffix, thumbnailSize);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Cloud {0} Thumbnails error : {1}", cloudid.ToString(), ex.Message));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetThumbnails(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 新建文件夹
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="fileInfo"></param>
        /// <param name="foldername"></param>
        /// <returns></returns>
        public static string CreateFolder(string cloudid, string fileInfo, string foldername)
        {
            if (string.IsNullOrEmpty(foldername))
            {
                return null;
            }
            string result = "";
            try
            {
                var cloudclass = GetCloud(cloudid);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudid);
                    foldername = foldername.Trim();
                    result = cloudclass.CreateFolder(fileInfo, foldername);
                }
            }
            catch (WebException webException)
            {
                LogMessager.WriteInfo(string.Format("Cloud {0} create folder webexception : {1}", cloudid, webException.Message));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: CreateFolder(); WebException:" + webException.Message);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Cloud {0} create folder exception : {1}", cloudid, ex.Message));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: CreateFolder(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        public static bool Delete(string cloudid, string fileInfo, bool isFolder = false)
        {
            bool result = false;
            try
            {
                var cloudclass = GetCloud(cloudid, false);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudid);
                    if (cloudclass.Cloud.CloudService == "box" ||
                        cloudclass.Cloud.CloudService == "pcloud")
                    {
                        result = cloudclass.DivDelete(fileInfo, isFolder);
                    }
                    else
                    {
                        result = cloudclass.Delete(fileInfo);

                    }
                }
                if (result)
                {
                    AsyncFile(cloudid, fileInfo, isFolder);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Cloud {0} DeleteFile error : {1}", cloudid.ToString(), ex.Message));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: Delete(); WebException:" + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// 批量删除文件
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="fileList"></param>
        public static void Deletelist(string cloudid, List<FileInformation> fileList)
        {
            var cloudclass = GetCloud(cloudid, false);
            if (cloudclass != null)
            {
                try
                {
                    cloudclass.DeleteList(fileList, (refreshcloudid) =>
                    {
                        RefreshCloudToken(refreshcloudid);
                    });
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo(string.Format("Cloud {0} DeleteFile error : {1}", cloudid.ToString(), ex.StackTrace));
                    OnDeleteListEvent(null);
                    TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: Deletelist(); WebException:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="fileInfo"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public static string ReNameFile(string cloudid, string fileInfo, string newName, bool isFolder = false)
        {
            if (string.IsNullOrEmpty(newName))
            {
                return null;
            }
            newName = newName.Trim();
            string result = "";
            try
            {
                var cloudclass = GetCloud(cloudid);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudid);
                    if (cloudclass.Cloud.CloudService == "box" ||
                        cloudclass.Cloud.CloudService == "pcloud")
                    {
                        result = cloudclass.DivRename(fileInfo, newName, isFolder);

                    }
                    else
                    {
                        result = cloudclass.ReNameFile(fileInfo, newName);
                    }

                    if (string.IsNullOrEmpty(result))
                    {
                        AsyncFile(cloudid, fileInfo, isFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Cloud {0} rename error : {1}", cloudid.ToString(), ex.Message));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: ReNameFile(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 云盘内移动
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="source"></param>
        /// <param name="des"></param>
        /// <param name="isFolder"></param>
        /// <returns></returns>
        public static string MoveFile(string cloudid, FileInformation source, string des, bool isFolder = false)
        {
            string result = "";
            try
            {
                var cloudclass = GetCloud(cloudid, false);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudid);
                    result = cloudclass.MoveFile(source, des);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Cloud {0} move error : {1}", cloudid.ToString(), ex.Message));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: MoveFile(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 云盘内拷贝
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="source"></param>
        /// <param name="des"></param>
        /// <returns></returns>
        public static string CopyFile(string cloudid, FileInformation source, string des)
        {
            string result = "";
            try
            {
                var cloudclass = GetCloud(cloudid, false);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudid);
                    var source_Id = source.FileId;
                    var source_name = source.FileName;

                    if (cloudclass.Cloud.CloudService == "box" ||
                        cloudclass.Cloud.CloudService == "pcloud" ||
                        cloudclass.Cloud.CloudService == "google")
                    {

                        var isFolder = source.IsFolder;
                        result = cloudclass.DivCopy(source_Id, des, source_name, isFolder);

                    }
                    else
                    {
                        result = cloudclass.CopyFile(source_Id, des, source_name);

                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Cloud {0} rename error : {1}", cloudid.ToString(), ex.Message));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: CopyFile(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 获取用户存储量
        /// </summary>
        /// <param name="cloudid"></param>
        public static void GetUserInfo(string cloudid)
        {
            try
            {
                var cloudclass = GetCloud(cloudid);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudid);
                    cloudclass.GetUserInfo();
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("GetUserInfo method,Cloud {0} get userInfo error : {1}", cloudid.ToString(), ex.Message));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Crash, "Method Name: GetUserInfo(); Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 启动上传或下载任务
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="operaType"></param>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public static bool Start(string cloudid, FileInformation source, string target, OperaType operaType, string taskId)
        {
            bool result = false;

            try
            {
                var cloudclass = GetCloud(cloudid, false);
                if (cloudclass != null)
                {
                    RefreshCloudToken(cloudid);
                    result = cloudclass.Start(source, target, operaType, taskId);
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogMessager.WriteInfo(string.Format("Start method, Cloud {0} get userInfo error :{1}, Exception StackTrace:{2}", cloudid.ToString(), ex.Message, ex.StackTrace));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Error, "Method Name: Start(); Exception:" + ex.Message);
            }
            finally
            {
                if (!result)
                {
                    OnCloudFinish(new FinishEventhandler(cloudid, taskId, null, null, false));
                }
            }
            return result;
        }

        public static bool UploadFolder(string cloudid, string source, string target, string taskId)
        {
            var cloudclass = GetCloud(cloudid, false);
            if (cloudclass != null)
            {
                DirectoryInfo folder = new DirectoryInfo(source);
                if (!folder.Exists)
                {
                    return false;
                }
                List<FileInformation> UpfileList = new List<FileInformation>();
                long total = 0;
                CancellationTokenSource cts = new CancellationTokenSource();
                var targetAddr = TraverseDir(cloudid, folder, target, total, UpfileList, cts, true);
                if (string.IsNullOrEmpty(targetAddr))
                {
                    OnCloudFinish(new FinishEventhandler(cloudid, taskId, null, null, false));
                    return false;
                }
                if (UpfileList.Count <= 0)
                {
                    OnCloudFinish(new FinishEventhandler(cloudid, taskId, null, null, true));
                    return true;
                }
                if (total <= 0)
                {
                    foreach (var it in UpfileList)
                    {
                        total += it.FileSize;
                    }
                }
                long current = 0;
                List<FileInformation> fileList = new List<FileInformation>();
                for (int i = 0; i < UpfileList.Count; i++)
                {
                    try
                    {
                        FileInformation fileInfo = UpfileList[i];
                        fileInfo.TargetAddr = targetAddr;
                        if (i == UpfileList.Count - 1)
                        {
                            fileInfo.LastFile = true;
                        }
                        else
                        {
                            fileInfo.LastFile = false;
                        }
                        if (cts.Token.IsCancellationRequested)
                        {
                            fileInfo.LoadStatus = false;
                            fileInfo.ErrorCode = "taskCancel";
                            fileList.Add(fileInfo);
                            if (fileInfo.LastFile)
                            {
                                OnCloudFinish(new FinishEventhandler(cloudid, taskId, null, fileList, false));
                                return false;
                            }
                            continue;
                        }
                        RefreshCloudToken(cloudid);
                        if (cloudclass.UploadFolder(fileInfo, fileList, total, current, taskId, cts))
                        {
                            fileInfo.LoadStatus = true;
                            current += fileInfo.FileSize;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo(string.Format("UploadFolder method,Cloud {0} get userInfo error : {1}", cloudid.ToString(), ex.Message));
                        TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Error, "Method Name: UploadFolder(); Exception:" + ex.Message);
                    }
                }
                return UpfileList.All(f => f.LoadStatus == true);
            }
            OnCloudFinish(new FinishEventhandler("", taskId, null, null, false));
            return false;
        }

        private static string TraverseDir(string cloudid, DirectoryInfo dirInfo, string desFileId,
            long total, List<FileInformation> UpfileList, CancellationTokenSource cts, bool is_first)
        {
            string desPath = "";
            if (cts.Token.IsCancellationRequested)
            {
                return desPath;
            }
            var desFolderAddr = CreateFolder(cloudid, desFileId, dirInfo.Name);
            if (string.IsNullOrEmpty(desFolderAddr))
            {
                return desPath;
            }
            if (is_first)
            {
                desPath = desFolderAddr;
            }
            try
            {
                foreach (var item in dirInfo.GetFileSystemInfos())
                {
                    FileInfo file = item as FileInfo;
                    if (file != null)
                    {
                        FileInformation fileInfo = new FileInformation();
                        fileInfo.FileName = file.Name;
                        fileInfo.ParentId = desFolderAddr;
                        fileInfo.FileSize = file.Length;
                        fileInfo.FilePath = file.FullName;
                        UpfileList.Add(fileInfo);
                        total += fileInfo.FileSize;
                    }
                    else
                    {
                        TraverseDir(cloudid, item as DirectoryInfo, desFolderAddr, total, UpfileList, cts, false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Error, "Method Name: TraverseDir(); Exception:" + ex.Message);
            }
            return desPath;
        }

        /// <summary>
        /// 文件夹下载
        /// </summary>
        /// <param name="cloudid"></param>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public static bool DownloadFolder(string cloudid, FileInformation source, string target, string taskId)
        {
            var cloudclass = GetCloud(cloudid, false);
            if (cloudclass != null)
            {
                List<FileInformation> DownloadList = new List<FileInformation>();
                long total = 0;
                CancellationTokenSource cts = new CancellationTokenSource();
                TraverseFolder(cloudid, source, target, total, DownloadList, cts);
                if (isStopAll) return false;
                if (DownloadList.Count <= 0 && source.Childrens == null)
                {
                    OnCloudFinish(new FinishEventhandler(cloudid, taskId, null, null, false));
                    return false;
                }
                if (DownloadList.Count <= 0)
                {
                    OnCloudFinish(new FinishEventhandler(cloudid, taskId, null, null, true));
                    return true;
                }
                if (total <= 0)
                {
                    foreach (var it in DownloadList)
                    {
                        total += it.FileSize;
                        it.TargetAddr = target;
                    }
                }
                long current = 0;
                string targetPath = Path.Combine(target, FileNameTool.GetValidFileName(source.FileName));
                List<FileInformation> fileList = new List<FileInformation>();
                for (int i = 0; i < DownloadList.Count; i++)
                {
                    try
                    {
                        FileInformation fileInfo = DownloadList[i];
                        fileInfo.TargetAddr = targetPath;
                        if (i == DownloadList.Count - 1)
                        {
                            fileInfo.LastFile = true;
                        }
                        else
                        {
                            fileInfo.LastFile = false;
                        }
                        if (cts.Token.IsCancellationRequested)
                        {
                            fileInfo.LoadStatus = false;
                            fileInfo.ErrorCode = "taskcancal";
                            fileList.Add(fileInfo);
                            if (fileInfo.LastFile)
                            {
                                OnCloudFinish(new FinishEventhandler(cloudid, taskId, null, fileList, false));
                                return false;
                            }
                            continue;
                        }
                        RefreshCloudToken(cloudid);
                        if (cloudclass.DownLoadFolder(fileInfo, fileList, total, current, taskId, cts))
                        {
                            fileInfo.LoadStatus = true;
                            current += fileInfo.FileSize;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo(string.Format("DownloadFolder method,Cloud {0} get userInfo error : {1}", cloudid.ToString(), ex.Message));
                        TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Error, "Method Name: DownloadFolder(); Exception:" + ex.Message);
                    }
                }
                return DownloadList.All(f => f.LoadStatus == true);
            }
            return false;
        }

        public static void TraverseFolder(string cloudid, FileInformation folder, string target,
            long total, List<FileInformation> Downloadlist, CancellationTokenSource cts)
        {
            if (cts.Token.IsCancellationRequested)
            {
                return;
            }
            try
            {
                string targetPath = string.Format("{0}/{1}", target, folder.FileName);
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                folder.Childrens = SearchforTraverse(cloudid, folder.FileId);//查询该文件夹下所有的文件

                if (folder.Childrens != null && folder.Childrens.Count > 0)
                {
                    foreach (var item in folder.Childrens)
                    {
                        if (isStopAll) break;
                        if (item.IsFolder)
                        {
                            TraverseFolder(cloudid, item, targetPath, total, Downloadlist, cts);
                        }
                        else
                        {
                            item.FilePath = targetPath;
                            total += item.FileSize;
                            Downloadlist.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("TraverseFolder method failed,Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Error, "Method Name: TraverseFolder(); Exception:" + ex.Message);
            }
        }

        public static void StopAll()
        {
            isStopAll = true;
        }

        public static void SetStopAllStatus()
        {
            isStopAll = false;
        }

        public static void Cancel(string cloudid, string taskid, OperaType operaType)
        {
            var cloudclass = GetCloud(cloudid);
            if (cloudclass != null && !string.IsNullOrEmpty(taskid))
            {
                cloudclass.Cancel(taskid, operaType);
            }
        }

        public static void Cancel(string cloudid, List<string> taskid, OperaType operaType)
        {
            var cloudclass = GetCloud(cloudid);
            if (cloudclass != null)
            {
                for (int i = 0; i < taskid.Count; i++)
                {
                    cloudclass.Cancel(taskid[i], operaType);
                }
            }
        }
        public static void Pause(string cloudid, string taskid, OperaType operaType)
        {
            var cloudclass = GetCloud(cloudid);
            if (cloudclass != null)
            {
                cloudclass.Pause(taskid, operaType);
            }
        }
        private static void CloudOnProgress(ProgressEventhandler progressEventhandler)
        {
            OnCloudProgress(progressEventhandler);
        }
        private static void DeleteList(FileInformation file)
        {
            OnDeleteListEvent(file);
        }
        private static void CloudOnFinishEvent(FinishEventhandler finishEventhandler)
        {
            OnCloudFinish(finishEventhandler);
        }
        private static void CloudOnException(ExceptionEventHandler exceptionEventHandler)
        {
            OnCloudException(exceptionEventHandler);
        }

        #endregion

        /// <summary>
        /// 云盘下载上传
        /// </summary>
        /// <param name="sourceCloud"></param>
        /// <param name="targetCloud"></param>
        /// <param name="sourceFile"></param>
        /// <param name="targetFile"></param>
        /// <returns></returns>
        public static int Sync2Cloud(string sourceCloud, string targetCloud, FileInformation sourceFile, string targetFile, string syncTaskId)
        {
            int result = -1;
            var srcCloudObj = GetCloud(sourceCloud);
            var tarCloudObj = GetCloud(targetCloud);
            try
            {
                string taskId = syncTaskId;
                if (srcCloudObj == tarCloudObj)
                {
                    LogMessager.WriteInfo("tar and src Cloud is equal");
                    return 1;
                }
                if (srcCloudObj == null)
                {
                    LogMessager.WriteInfo("sync2Cloud src Cloud is null");
                    return 2;
                }
                if (tarCloudObj == null)
                {
                    LogMessager.WriteInfo("sync2Cloud src Cloud is null");
                    return 3;
                }
                string tmpFile = Path.Combine(Application.StartupPath, "TMP");

                RefreshCloudToken(sourceCloud);
                CancellationTokenSource cts = new CancellationTokenSource();
                var pt = cts.Token;
                if (sourceFile.IsFolder) //文件夹
                {
                    if (srcCloudObj != null && DownloadFolder(sourceCloud, sourceFile, tmpFile, taskId))
                    {
                        var ps = tmpFile + "/" + sourceFile.FileName;

                        RefreshCloudToken(targetCloud);
                        CancellationTokenSource ctst = new CancellationTokenSource();
                        var vpt = ctst.Token;
                        if (UploadFolder(targetCloud, ps, targetFile, syncTaskId))
                        {
                            result = 0;
                        }
                    }

                }
                else
                {
                    if (srcCloudObj != null && srcCloudObj.Start(sourceFile, tmpFile, OperaType.DownLoad, taskId))
                    {
                        var ps = tmpFile + "/" + sourceFile.FileName;
                        FileInfo fi = new FileInfo(ps);
                        FileInformation fileInfo = new FileInformation()
                        {
                            FileName = fi.Name,
                            FileSize = fi.Length,
                            FilePath = ps,
                            ParentId = targetFile
                        };

                        RefreshCloudToken(targetCloud);
                        CancellationTokenSource ctst = new CancellationTokenSource();
                        var vpt = ctst.Token;
                        if (tarCloudObj.Start(fileInfo, targetFile, OperaType.Upload, taskId))
                        {
                            result = 0;
                        }
                    }
                    else
                    {
                        result = 4;
                    }
                }
            }
            catch (Exception ex)
            {
                result = 5;
                LogMessager.WriteInfo("Get Clouds error: " + ex.Message);
                TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Error, "Method Name: Sync2Cloud(); Exception:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 激活账户
        /// </summary>
        /// <returns></returns>
        public static bool VerifyAccount()
        {
            bool result = false;
            var createresponse = ConnectServer.Instence().SendEmailToVerify(UserRealInfo.token);
            if (createresponse.ResponseCode == "OK")
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 刷新账户状态
        /// </summary>
        public static void RefreshUserInfo()
        {
            var createresponse = ConnectServer.Instence().RefreshUserInfo(UserRealInfo.token);
            if (createresponse != null)
            {
                if (createresponse.ResponseCode == "OK")
                {
                    try
                    {
                        var resultData = SerializerHelper.DeserializeObject<Dictionary<string, string>>(createresponse.ResponseBody);
                        if (resultData != null && resultData.Count > 0)
                        {
                            UserRealInfo.active = resultData.ContainsKey("active") ? resultData["active"] : "";
                        }
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo("Refresh userinfo exception:" + ex.Message);
                        TracingUserAction.getInstence().CreateExceptionToAnayticsLibrary(ExceptionLevel.Error, "Method Name: RefreshUserInfo(); Exception:" + ex.Message);

                    }                   
                }
            }
        }

        /// <summary>
        /// 动态设置Lanaguage
        /// </summary>
        /// <param name="accept_language"></param>
        public static void ServerAcceptLanguage(string accept_language)
        {
            string curAcceptLanguage = "";
            if (!string.IsNullOrEmpty(accept_language))
            {
                curAcceptLanguage = accept_language;
            }
            else
            {
                curAcceptLanguage = "en-US;en;q=0.9";
            }
            ConnectServer.Instence().Language = curAcceptLanguage;
        }

        /// <summary>
        /// 自动登录用户的云盘
        /// </summary>
        /// <param name="url"></param>
        public static string AutomaticJump(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                var posDic = new Dictionary<string, object>();
                posDic.Add("url", url);
                var postStr = SerializerHelper.SerializerObject(posDic);
                var createresponse = ConnectServer.Instence().AutoLoginService(UserRealInfo.token, postStr);
                if (createresponse != null)
                {
                    if (createresponse.ResponseCode == "OK")
                    {
                        var Serbice = SerializerHelper.DeserializeObject<AutoLoginSerbice>(createresponse.ResponseBody);
                        if (Serbice != null)
                        {
                            return Serbice.url;
                        }
                    }
                    else
                    {
                        GetErrorMsg(createresponse.ResponseCode, createresponse.ResponseBody);
                        return "";
                    }
                }
            }
            return "";
        }
    }
}
