using System.Collections.Generic;

namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// CloudTaskSyningModel
    /// </summary>
    public class CloudTaskSyningModel
    {
        /// <summary>
        /// 当前页
        /// </summary>
        public int current_page { get; set; }

        /// <summary>
        /// data
        /// </summary>
        public List<CloudTaskModel> data { get; set; }

        /// <summary>
        /// first_page_url
        /// </summary>
        public string first_page_url { get; set; }

        /// <summary>
        /// from
        /// </summary>
        public int from { get; set; }

        /// <summary>
        /// last_page
        /// </summary>
        public int last_page { get; set; }

        /// <summary>
        /// last_page_url
        /// </summary>
        public string last_page_url { get; set; }
        /// <summary>
        /// next_page_url
        /// </summary>
        public string next_page_url { get; set; }

        /// <summary>
        /// path
        /// </summary>
        public string path { get; set; }

        /// <summary>
        /// per_page
        /// </summary>
        public int per_page { get; set; }

        /// <summary>
        /// prev_page_url
        /// </summary>
        public string prev_page_url { get; set; }

        /// <summary>
        /// to
        /// </summary>
        public int to { get; set; }

        /// <summary>
        /// total
        /// </summary>
        public int total { get; set; }

    }
}
