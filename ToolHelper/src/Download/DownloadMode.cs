using System.Collections.Generic;
using System.IO;
using System.Net;

namespace ToolHelper.Download
{
    /// <summary>
    /// 多线程下载中一个线程的分段信息
    /// </summary>
    public class DownloadMode
    {
        /// <summary>
        /// 分段临时文件路径
        /// </summary>
        public string SavePath { get; set; }

        /// <summary>
        /// 分段范围 [起, 止]
        /// </summary>
        public long[] RanRect { get; set; }

        /// <summary>
        /// 分段应读取的大小
        /// </summary>
        public long RectSize { get; set; }

        /// <summary>
        /// 已读取的大小
        /// </summary>
        public long ReadSize { get; set; }

        /// <summary>
        /// 重试次数
        /// </summary>
        public int TryNum { get; set; }

        /// <summary>
        /// 最近几次实际读取的字节数
        /// </summary>
        public List<int> RelBuffer { get; set; } = new List<int>();

        public HttpWebRequest Httprequest { get; set; }

        public HttpWebResponse Httpresponse { get; set; }

        public Stream HttpFileStream { get; set; }

        public FileStream LocalFileStram { get; set; }
    }
}
