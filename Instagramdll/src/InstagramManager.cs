/*
 * Connects the Cloudbase contract to Instagram. It covers user info, paged media listing, caption
 * keyword search and download, and uses Cloud.CloudToken as the access token for each request, so
 * Cloud must be set before any call. Search and SearchText both go through the private Search.
 * That method stores the next page address in the caller's SearchCloudDrive, so repeated calls
 * with the same model walk the pages, and it reports every outcome through SearchCallback rather
 * than a return value. Start branches on the operation type, and only download does work, through
 * InstagramFileDownload with its events wired to this class's handlers.
 */
using CloudObject;
using Instagramdll.InstagramModel;
using Instagramdll.InstagramOperation;
using System;
using EventHandler = CloudObject.EventHandler;

namespace Instagramdll
{
    /// <summary>
    /// Instagram 网盘实现类
    /// </summary>
    public sealed partial class InstagramManager : Clouder.Cloudbase
    {
        #region ===实现抽象类中的抽象属性=====
        /// <summary>
        /// Passed as the first argument of every SearchEventHandler, so subscribers can tell which
        /// cloud a result came from.
        /// </summary>
        public override string CloudId { get; set; }
        public override CloudInfo Cloud { get; set; }
        public override event Action<EventHandler.ExceptionEventHandler> Exception;
        public override DriverInformation DriverInfo { get; set; }

        public override event Action<EventHandler.ProgressEventhandler> Progress;
        public override event Action<EventHandler.FinishEventhandler> FinishEvent;
        public override event Action<EventHandler.SearchEventHandler> SearchCallback;
        public override event Action<FileInformation> DeletelistCallback;
        #endregion

        #region ==抽象类中定义的事件执行触发事件==
        /// <summary>
        /// Each On* helper checks for subscribers first, so raising an event that has no handlers
        /// does nothing instead of throwing.
        /// </summary>
        private void OnProgress(EventHandler.ProgressEventhandler obj)
        {
            if (this.Progress != null)
            {
                this.Progress(obj);
            }
        }

        private void OnException(EventHandler.ExceptionEventHandler obj)
        {
            if (this.Exception != null)
            {
                this.Exception(obj);
            }
        }

        private void OnFinish(EventHandler.FinishEventhandler obj)
        {
            if (this.FinishEvent != null)
            {
                this.FinishEvent(obj);
            }
        }
        #endregion  

        #region ==抽象类中定义的回调函数触发事件==
        private void OnSearchCallBack(EventHandler.SearchEventHandler obj)
        {
            if (SearchCallback != null)
            {
                SearchCallback(obj);
            }
        }

        private void OnDeletelistCallback(FileInformation obj)
        {
            if (DeletelistCallback != null)
            {
                DeletelistCallback(obj);
            }
        }
        #endregion

        #region ==实现抽象类中的抽象方法==
        /// <summary>
        ///  得到用户信息
        /// </summary>
        public override void GetUserInfo()
        {
            InstagramUserInfo op = new InstagramUserInfo();
            // The token goes to InstagramUserInfo, which returns null when the token is empty or
            // the response is empty.
            InstagramAccountInfo userInfo = op.GetUserInfo<String>(Cloud.CloudToken );
            // On a null result DriverInfo keeps its previous value; otherwise it is replaced by a
            // new object carrying only the username.
            if (userInfo != null)
            {
                CloudObject.DriverInformation driverInformation = new CloudObject.DriverInformation();
                driverInformation.userDisplayName =userInfo.data .username ;
                this.DriverInfo = driverInformation;
            }
        }

        /// <summary>
        /// 按页列出照片和视频
        /// </summary>
        /// <param name="searchCloud"></param>
        public override void Search(CloudObject.Model.SearchCloudDrive searchCloud)
        {
            Search(searchCloud, false);
        }

        /// <summary>
        /// 搜索所有字符匹配文件
        /// </summary>
        /// <param name="search_text"></param>
        public override void SearchText(CloudObject.Model.SearchCloudDrive search_text)
        {
            Search(search_text, true);
        }

        /// <summary>
        /// 按页取照片和视频（text 时只留说明含关键字的），IsNextPage 跟随 pagination.next_url
        /// </summary>
        private void Search(CloudObject.Model.SearchCloudDrive searchModel, bool text)
        {
            // Once IsNextPage is false, the callback reports no more pages and an empty list
            // without making any request.
            if (!searchModel.IsNextPage)
            {
                OnSearchCallBack(new EventHandler.SearchEventHandler(CloudId, false, null, searchModel.SearchFolder, text));
                return;
            }
            // An empty NextLink becomes null, which makes SearchFile build the first-page URL
            // itself.
            string nextUrl = string.IsNullOrEmpty(searchModel.NextLink) ? null : searchModel.NextLink;
            // Only SearchText passes a keyword; a null keyword keeps every media item in the page.
            var list = new InstagramFileSearch().SearchFile<String>(Cloud.CloudToken, searchModel.Limit, text ? searchModel.SearchText : null, ref nextUrl);
            if (list == null)
            {
                // NextLink and IsNextPage are left unchanged here, so a later call with the same
                // model asks for the same page again.
                OnSearchCallBack(new EventHandler.SearchEventHandler(CloudId, searchModel.IsNextPage, null, searchModel.SearchFolder, text) { IsError = true });
                return;
            }
            searchModel.NextLink = nextUrl;
            // For example, the first call starts with NextLink empty; if the response has a
            // pagination.next_url, NextLink takes that URL and IsNextPage becomes true, and when a
            // page has none, the next call ends at the IsNextPage check.
            searchModel.IsNextPage = !string.IsNullOrEmpty(nextUrl);
            OnSearchCallBack(new EventHandler.SearchEventHandler(CloudId, searchModel.IsNextPage, list, searchModel.SearchFolder, text));
        }

        /// <summary>
        /// 开始任务
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="operaType"></param>
        /// <param name="taskId"></param> 
        /// <returns></returns>
        public override bool Start(FileInformation source, string target, Clouder.OperaType operaType, string taskId)
        {
            bool result = false;

            if (source == null)
            {
                return false;
            }
            switch (operaType)
            {
                // Upload does nothing, so Start returns false.
                case Clouder.OperaType.upload:
                    break;
                case Clouder.OperaType.download:
                    InstagramFileDownload downLoad = new InstagramFileDownload();
                    downLoad.ProgressEvent += new Action<double,long , double, string>(InstagramDownload_ProgressEvent);
                    downLoad.FinishedEvent += new Action<string>(InstagramDownload_FinishedEvent);
                    downLoad.FailedEvent += new Action<string,string>(InstagramDownload_FailedEvent);
                    // Result blocks until the download finishes; an exception from DownloadFile
                    // reaches the caller wrapped in an AggregateException.
                    result = downLoad.DownloadFile<string>(Cloud.CloudToken, source, target, taskId, System.Threading.CancellationToken.None).Result;
                    break;
                default:
                    break;
            }

            return result;
        }
        #endregion
    }
}
