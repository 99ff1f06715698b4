using System;
using System.Configuration;
using AnyTrans_for_Cloud.Model.UpdateModel;
using AnyTrans_for_Cloud.Utilities;
using HttpLib;
using ToolHelper.Serializa;
using ToolHelper.SysLog;

namespace AnyTrans_for_Cloud.ViewModel.ChildWindowViewModel.AboutUpdateViewModel
{
    /// <summary>
    /// Software update: asks the update server (appSettings "UpdateServer", read once) for the latest version
    /// </summary>
    public class UpdateViewModel : ViewModelBase
    {
        /// <summary>
        /// Read once per process. The trailing slash is dropped so the path joins with one slash:
        /// "host/" plus "/api/update" gives "host/api/update". A missing key gives an empty host.
        /// </summary>
        private static readonly string Host = (ConfigurationManager.AppSettings["UpdateServer"] ?? "").TrimEnd('/');
        private static readonly string URL_Update = Host + "/api/update";

        /// <summary>
        /// Raised when the check ends: true when a newer version is offered
        /// </summary>
        public event Action<bool> UpdateCompleteEvent;

        /// <summary>
        /// The newer version offered, null when there is none
        /// </summary>
        public UpdateInfo UpdateInfo { get; private set; }

        public bool MustUpdate
        {
            get { return UpdateInfo != null && UpdateInfo.MustUpdate; }
        }

        /// <summary>
        /// Asks the update server and compares its version with Product_Version; no answer means no update
        /// </summary>
        public void AutoGetSoftwareUpdateInfo()
        {
            bool hasUpdate = false;
            try
            {
                // With no server set, no request is made and the event still reports no update.
                if (string.IsNullOrEmpty(Host))
                {
                    LogMessager.WriteInfo("Get software update info: no update server set.");
                }
                else
                {
                    HttpResponse response = new HttpReqNetClient(URL_Update).GetHttpResponse("");
                    if (response.ResponseCode == "OK" && !string.IsNullOrEmpty(response.ResponseBody))
                    {
                        UpdateInfo info = SerializerHelper.DeserializeObject<UpdateInfo>(response.ResponseBody);
                        // Product_Version must parse as a Version, or the exception is logged and
                        // no update is reported. Versions compare field by field, so 1.10.0 is
                        // newer than 1.9.5.
                        Version current = new Version(LanguageResManager.GetResourceValue("Product_Version"));
                        if (info != null && info.AppVersion != null && info.AppVersion > current)
                        {
                            UpdateInfo = info;
                            hasUpdate = true;
                        }
                    }
                    else
                    {
                        LogMessager.WriteInfo("Get software update info failed,code: " + response.ResponseCode);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Get software update info exception:" + ex.Message);
            }
            // Raised exactly once on every path: update, no update, failure or exception.
            UpdateCompleteEvent?.Invoke(hasUpdate);
        }
    }
}
