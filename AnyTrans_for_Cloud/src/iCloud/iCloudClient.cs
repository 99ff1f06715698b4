using AnyTrans_for_Cloud.iCloud.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.iCloud
{
    /// <summary>
    /// iCloud 网页服务客户端：登录(含双重认证)、iCloud Drive 列表与下载地址；服务地址取自登录返回
    /// </summary>
    public partial class iCloudClient
    {
        internal const string UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/40.0.2214.93 Safari/537.36";
        private const string SetupUrl = "https://setup.icloud.com/setup/ws/1";
        private const string AuthUrl = "https://idmsa.apple.com/appleauth/auth";
        private const string WidgetKey = "d39ba9916b7251055b22c7f910e2ea796ee65e98b2ddecea8f5dde8d9d1a815d";
        internal const string ClientBuild = "clientBuildNumber=18BProject92&clientMasteringNumber=18B55";
        private const string RootDrivewsid = "FOLDER::com.apple.CloudDocs::root";

        private string _userName;
        private string _password;
        private string _cookie;
        private string _sessionId;
        private string _scnt;
        private string _accountCountry;

        public iCloudClient()
        {
            // One upper-case GUID per instance serves as both the clientId query value and the
            // OAuth state.
            clientId = Guid.NewGuid().ToString().ToUpper();
            timeZone = TimeZoneInfo.Local.Id;
        }

        public iCloudClient(string userName, string password) : this()
        {
            _userName = userName;
            _password = password;
        }

        /// <summary>
        /// accountLogin / validate 的返回，登录成功后才有
        /// </summary>
        public iCloudLoginResponse LoginTwoResponse { get; private set; }
        public iCloudStorageResponse StorageResponse { get; private set; }
        /// <summary>
        /// 帐号密码登录时用的 cookie 容器；用保存的 cookie 登录时为 null，请求带 cookie 字符串
        /// </summary>
        public CookieContainer CookieContainerData { get; private set; }
        public string webservicesdocwsurl { get; private set; }
        public string webservicesdrivewsurl { get; private set; }
        public string clientId { get; private set; }
        public string currentdsid { get; private set; }
        public string timeZone { get; private set; }

        /// <summary>
        /// 请求 icloud.com 用的 cookie 字符串（保存到 iCloudDB）
        /// </summary>
        public string cookie
        {
            get
            {
                if (CookieContainerData == null)
                {
                    return _cookie;
                }
                List<string> cookies = new List<string>();
                foreach (Cookie item in CookieContainerData.GetCookies(new Uri("https://www.icloud.com")))
                {
                    cookies.Add(item.Name + "=" + item.Value);
                }
                return string.Join("; ", cookies);
            }
        }

        /// <summary>
        /// 用保存的 cookie 登录(validate)，0 成功，否则为 HTTP 状态码(421 为 cookie 失效)，-1 网络失败
        /// </summary>
        public int CookieCloudLogin(string cookie)
        {
            _cookie = cookie;
            CookieContainerData = null;
            string result;
            // The empty body makes Send write a zero-length POST body. Clearing the container
            // makes requests carry this cookie string as a raw Cookie header.
            int code = Send(SetupUrl + "/validate?" + ClientBuild + "&clientId=" + clientId, "POST", "", false, out result, out _);
            // A 200 reply without dsInfo or webservices becomes -1, the same code as a network
            // failure.
            return code == 200 ? LoginSucceed(result) : code;
        }

        /// <summary>
        /// 帐号密码登录(已用 cookie 登录则直接成功)。0 成功，409 需要双重认证码，403 帐号被锁，420 帐号或密码错误，
        /// 其它为 HTTP 状态码，-1 网络失败
        /// </summary>
        public int SecurityCheckLogin()
        {
            // A cookie or earlier login already set LoginTwoResponse, so this returns 0 without
            // sending anything.
            if (LoginTwoResponse != null)
            {
                return 0;
            }
            // The container is kept across calls so cookies from signin also reach verify, trust
            // and accountLogin.
            if (CookieContainerData == null)
            {
                CookieContainerData = new CookieContainer();
            }
            string body = SerializerHelper.SerializerObject(new { accountName = _userName, password = _password, rememberMe = true, trustTokens = new string[0] });
            string result;
            WebHeaderCollection headers;
            int code = Send(AuthUrl + "/signin?isRememberMeEnabled=true", "POST", body, true, out result, out headers);
            if (headers != null)
            {
                // Missing headers keep the earlier values. Send returns session id and scnt on
                // later auth requests, and the code step needs them.
                _sessionId = headers["X-Apple-ID-Session-Id"] ?? _sessionId;
                _scnt = headers["scnt"] ?? _scnt;
                _accountCountry = headers["X-Apple-ID-Account-Country"] ?? _accountCountry;
            }
            LogMessager.WriteInfo("iCloud signin result:" + code);
            if (code == 200)
            {
                // On 200 headers is never null. No trust token is passed because no second factor
                // was used.
                return AccountLogin(headers["X-Apple-Session-Token"], null);
            }
            // 401 becomes 420 so callers can tell bad credentials apart. 409 (two-factor needed)
            // passes through unchanged.
            return code == 401 ? 420 : code;
        }

        /// <summary>
        /// 提交双重认证码并登录。0 成功，-3 未输入，-4 认证码错误，-5 认证已过期，其它为 HTTP 状态码，-1 网络失败
        /// </summary>
        public int iCloudSecurityLogin(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return -3;
            }
            // Without a session id from signin, the code cannot be tied to a sign-in, so it counts
            // as expired.
            if (string.IsNullOrEmpty(_sessionId))
            {
                return -5;
            }
            string result;
            WebHeaderCollection headers;
            string body = SerializerHelper.SerializerObject(new { securityCode = new { code = code } });
            int status = Send(AuthUrl + "/verify/trusteddevice/securitycode", "POST", body, true, out result, out headers);
            LogMessager.WriteInfo("iCloud verify code result:" + status);
            if (status == 400)
            {
                return -4;
            }
            if (status == 401)
            {
                return -5;
            }
            // Both 200 and 204 count as an accepted code.
            if (status != 200 && status != 204)
            {
                return status;
            }
            // The trust call returns the session token and trust token that accountLogin needs. It
            // runs only after the code is accepted.
            status = Send(AuthUrl + "/2sv/trust", "GET", null, true, out result, out headers);
            if (status != 200 && status != 204)
            {
                return status;
            }
            return AccountLogin(headers["X-Apple-Session-Token"], headers["X-Apple-TwoSV-Trust-Token"]);
        }

        /// <summary>
        /// 取文件的下载地址
        /// </summary>
        public string DownloadiCloudDrive(string docwsid, string zone)
        {
            // The docwsid is escaped because it is a query value. The zone goes into the path.
            // Before login the docws url is null.
            string url = string.Format("{0}/ws/{1}/download/by_id?document_id={2}&{3}&clientId={4}&dsid={5}",
                webservicesdocwsurl, zone, Uri.EscapeDataString(docwsid), ClientBuild, clientId, currentdsid);
            string result;
            if (Send(url, "GET", null, false, out result, out _) != 200)
            {
                return "";
            }
            DriveDownloadModel model = SerializerHelper.DeserializeObject<DriveDownloadModel>(result);
            // data_token is preferred and package_token is the fallback. Any failure yields ""
            // rather than null.
            DriveDownloadToken token = model?.data_token ?? model?.package_token;
            return token?.url ?? "";
        }

        /// <summary>
        /// POST drivews 的 parameters(如 /retrieveItemDetails)，查 drivewsid(空为根目录)，返回 JSON；失败时 errorCode 为状态码
        /// </summary>
        public string GetiCloudDriveContent(string parameters, string drivewsid, bool partialData, ref int errorCode)
        {
            return PostDrivews(parameters, SerializerHelper.SerializerObject(new
            {
                items = new[] { new { drivewsid = string.IsNullOrEmpty(drivewsid) ? RootDrivewsid : drivewsid, partialData = partialData } }
            }), ref errorCode);
        }

        /// <summary>
        /// 取文件夹及其子项(retrieveItemDetailsInFolders)
        /// </summary>
        public IMBiCloudDriveFolderEntity GetDriveChild(string drivewsid, ref int errorCode)
        {
            // This endpoint takes a bare array, unlike the items wrapper in GetiCloudDriveContent.
            // Only the first returned folder is used.
            string json = PostDrivews("/retrieveItemDetailsInFolders", SerializerHelper.SerializerObject(new[] { new { drivewsid = drivewsid, partialData = false } }), ref errorCode);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            List<iCloudDriveItem> folders = SerializerHelper.DeserializeObject<List<iCloudDriveItem>>(json);
            // An empty or unreadable reply returns null while errorCode stays untouched.
            if (folders == null || folders.Count == 0)
            {
                return null;
            }
            iCloudDriveItem item = folders[0];
            IMBiCloudDriveFolderEntity folder = new IMBiCloudDriveFolderEntity();
            SetEntity(folder, item);
            folder.MaxDepth = item.maxDepth;
            folder.NumberOfItems = item.numberOfItems;
            // The list is always non-null, and empty when the folder has no children.
            folder.FileItemsList = new List<IMBiCloudDriveFileEntity>();
            if (item.items != null)
            {
                foreach (iCloudDriveItem child in item.items)
                {
                    IMBiCloudDriveFileEntity file = new IMBiCloudDriveFileEntity();
                    SetEntity(file, child);
                    folder.FileItemsList.Add(file);
                }
            }
            return folder;
        }

        private string PostDrivews(string parameters, string body, ref int errorCode)
        {
            string result;
            int code = Send(string.Format("{0}{1}?{2}&clientId={3}&dsid={4}", webservicesdrivewsurl, parameters, ClientBuild, clientId, currentdsid),
                "POST", body, false, out result, out _);
            if (code != 200)
            {
                // errorCode is written only on failure, so the caller must preset it. A network
                // failure gives -1.
                errorCode = code;
                return "";
            }
            return result;
        }

        private static void SetEntity(IMBiCloudDriveFileEntity entity, iCloudDriveItem item)
        {
            entity.Drivewsid = item.Drivewsid;
            entity.Docwsid = item.docwsid;
            entity.Zone = item.zone;
            entity.Name = item.name;
            entity.Etag = item.etag;
            entity.ParentId = item.parentId;
            entity.DateModified = item.dateModified;
            entity.Size = item.size;
            entity.Extension = item.extension;
            // Type is lower-cased so callers can compare it in one case. A null type stays null.
            entity.Type = item.type?.ToLower();
        }

        private int AccountLogin(string sessionToken, string trustToken)
        {
            string body = SerializerHelper.SerializerObject(new
            {
                dsWebAuthToken = sessionToken,
                accountCountryCode = _accountCountry,
                extended_login = true,
                trustToken = trustToken
            });
            string result;
            int code = Send(SetupUrl + "/accountLogin?" + ClientBuild + "&clientId=" + clientId, "POST", body, false, out result, out _);
            return code == 200 ? LoginSucceed(result) : code;
        }

        /// <summary>
        /// 记下登录返回的 dsid 和 drivews/docws 服务地址，取空间用量
        /// </summary>
        private int LoginSucceed(string json)
        {
            iCloudLoginResponse response = SerializerHelper.DeserializeObject<iCloudLoginResponse>(json);
            if (response?.dsInfoModel == null || response.webservices == null)
            {
                return -1;
            }
            // The login is recorded before the storage call, so a failed storage request still
            // returns 0 and StorageResponse keeps its earlier value.
            LoginTwoResponse = response;
            currentdsid = response.dsInfoModel.dsid;
            // Either service url stays null if the reply lacks that service. Later drive calls
            // then build bad urls.
            webservicesdrivewsurl = response.webservices.drivews?.url;
            webservicesdocwsurl = response.webservices.docws?.url;
            string result;
            if (Send(SetupUrl + "/storageUsageInfo?" + ClientBuild + "&clientId=" + clientId + "&dsid=" + currentdsid, "POST", "", false, out result, out _) == 200)
            {
                StorageResponse = SerializerHelper.DeserializeObject<iCloudStorageResponse>(result);
            }
            return 0;
        }

        /// <summary>
        /// 发送请求，返回 HTTP 状态码(-1 为网络失败)，result 为返回内容
        /// </summary>
        private int Send(string url, string method, string body, bool isAuth, out string result, out WebHeaderCollection headers)
        {
            // The outputs are set first so every return path, including -1, leaves defined values.
            result = "";
            headers = null;
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = method;
            request.UserAgent = UserAgent;
            if (isAuth)
            {
                request.Accept = "application/json";
                request.ContentType = "application/json";
                request.Headers.Add("Origin", "https://idmsa.apple.com");
                request.Headers.Add("X-Apple-Widget-Key", WidgetKey);
                request.Headers.Add("X-Apple-OAuth-Client-Id", WidgetKey);
                request.Headers.Add("X-Apple-OAuth-Client-Type", "firstPartyAuth");
                request.Headers.Add("X-Apple-OAuth-Redirect-URI", "https://www.icloud.com");
                request.Headers.Add("X-Apple-OAuth-Require-Grant-Code", "true");
                request.Headers.Add("X-Apple-OAuth-Response-Mode", "web_message");
                request.Headers.Add("X-Apple-OAuth-Response-Type", "code");
                request.Headers.Add("X-Apple-OAuth-State", clientId);
                // scnt is sent only together with a session id, which exists only after a signin
                // reply provided one.
                if (!string.IsNullOrEmpty(_sessionId))
                {
                    request.Headers.Add("X-Apple-ID-Session-Id", _sessionId);
                    request.Headers.Add("scnt", _scnt);
                }
            }
            else
            {
                request.Accept = "*/*";
                request.ContentType = "text/plain";
                request.Headers.Add("Origin", "https://www.icloud.com");
                request.Referer = "https://www.icloud.com/";
            }
            // With a container, cookies come from it. Otherwise the saved cookie string is sent
            // as-is.
            if (CookieContainerData == null)
            {
                request.Headers.Add("Cookie", _cookie);
            }
            else
            {
                request.CookieContainer = CookieContainerData;
            }
            HttpWebResponse response = null;
            try
            {
                // A null body sends no content, which the GET calls use. "" still sets
                // ContentLength to 0.
                if (body != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(body);
                    request.ContentLength = data.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException exp)
            {
                // HttpWebRequest throws on non-2xx statuses, so the response is taken from the
                // exception to keep its status and body. Only a missing response maps to -1.
                response = exp.Response as HttpWebResponse;
                if (response == null)
                {
                    LogMessager.WriteInfo("iCloud request exception:" + exp.Message);
                    return -1;
                }
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                result = reader.ReadToEnd();
                headers = response.Headers;
                return (int)response.StatusCode;
            }
        }
    }
}
