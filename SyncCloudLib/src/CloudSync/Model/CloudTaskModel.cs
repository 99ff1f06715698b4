using System.Collections.Generic;

namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// CloudTaskModel
    /// </summary>
    public class CloudTaskModel
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 任务的状态
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 任务数据大小
        /// </summary>
        public long size { get; set; }

        /// <summary>
        /// 文件数量
        /// </summary>
        public int count { get; set; }

        /// <summary>
        /// 错误代码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 错误关键字
        /// </summary>
        public string code_text { get; set; }

        /// <summary>
        /// 文件数量
        /// </summary>
        public int files_count { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string created_at { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string updated_at { get; set; }

        /// <summary>
        /// 任务报告
        /// </summary>
        public CloudTaskItemModel task { get; set; }

        /// <summary>
        /// files
        /// </summary>
        public List<CloudTaskFialedModel> files { get; set; }

    }
}
