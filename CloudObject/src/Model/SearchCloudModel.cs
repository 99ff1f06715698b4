using System.Collections.Generic;

namespace CloudObject.Model
{
    /// <summary>
    /// 搜索模型
    /// </summary>
    public class SearchCloudModel
    {
        /// <summary>
        /// This defaults to false, so a new model does not stop a search until a caller sets it.
        /// </summary>
        public bool StopSearch { get; set; }

        public List<SearchCloudDrive> SearchClouds { get; set; }

    }

    /// <summary>
    /// 搜索条件
    /// </summary>
    public class SearchCloudDrive
    {
        /// <summary>
        /// Cloud Id
        /// </summary>
        public string CloudId { get; set; }

        /// <summary>
        /// NextLink
        /// </summary>
        public string NextLink { get; set; }

        /// <summary>
        /// 返回是否翻页
        /// </summary>
        public bool IsNextPage
        {
            get { return _isNextPage; }
            set { _isNextPage = value; }
        }

        /// <summary>
        /// 每页返回数量
        /// </summary>
        public int Limit { get; set; }

        /// <summary>
        /// 关键字
        /// </summary>
        public string SearchText { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public SearchTypeEnum SearchType { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public SearchTimeEnum SearchTime { get; set; }

        /// <summary>
        /// 搜索指定文件夹
        /// </summary>
        public object SearchFolder { get; set; }

        /// <summary>
        /// This starts as true, so a new SearchCloudDrive reports IsNextPage until a caller sets it
        /// to false. multiLoad below also defaults to true, while Limit defaults to 0.
        /// </summary>
        private bool _isNextPage = true;

        /// <summary>
        /// onedrive,googledrive 关键字搜索支持多线程
        /// </summary>
        public bool multiLoad = true;
    }
}
