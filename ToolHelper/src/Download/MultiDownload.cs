using ToolHelper.SysLog;
using System;

using System.Net;

using System.Threading;

using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace ToolHelper.Download
{
    /// <summary>
    /// 多线程下载
    /// </summary>
    public class MultiDownload
    {
        //线程数
        private int _threadNum;
        public delegate void ProgressHandle(double progressVal, int responseByte);

        public delegate void ErrorHandle( DownloadMsgEnum downloadMsg);

        public delegate void CompleteHandle(string savePath);

        /// <summary>
        /// 文件大小
        /// </summary>
        private long _fileSize;

        /// <summary>
        /// 下载URL地址
        /// </summary>
        private string _fileUrl;

        /// <summary>
        /// 文件名
        /// </summary>
        private string _fileName;

        /// <summary>
        /// 保存路径
        /// </summary>
        private string _savePath;
      
        /// <summary>
        /// 下载线程完成数量
        /// </summary>
        private short _threadCompleteNum;

        /// <summary>
        /// 是否失败
        /// </summary>
        private bool _isError;

        /// <summary>
        /// 下载总数
        /// </summary>
        private volatile int _downloadSize;
        public bool IsError
        {
            get { return _isError; }
            set { _isError = value; }
        }


        /// <summary>
        /// 获取或设置文件名
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// 获取文件大小
        /// </summary>
        public long FileSize
        {
            get { return _fileSize; }
        }

        /// <summary>
        /// 获取下载大小
        /// </summary>
        public int DownloadSize
        {
            get { return _downloadSize; }
        }

        /// <summary>
        /// 获取线程数
        /// </summary>
        public int ThreadNum
        {
            get { return _threadNum; }
        }

        /// <summary>
        /// 下载到本地的文件地址
        /// </summary>
        public string SavePath
        {
            get { return _savePath; }
            set { _savePath = value; }
        }

        /// <summary>
        /// 当前进度
        /// </summary>
        public event ProgressHandle ProgressEvent;
        /// <summary>
        /// 失败
        /// </summary>
        public event ErrorHandle ErrorEvent;
        /// <summary>
        /// 完成事件
        /// </summary>
        public event CompleteHandle CompleteEvent;
        private void OnErrorMessage( DownloadMsgEnum downloadMsg)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(downloadMsg );
            }
        }

        private void OnProgressMessage(double progressVal, int responseByte)
        {
            if (ProgressEvent != null)
            {
                ProgressEvent(progressVal, responseByte);
            }
        }

        private void OnCompleteMessage(string savePath)
        {
            if (CompleteEvent != null)
            {
                CompleteEvent(savePath);
            }
        }


        /// <summary>
        /// 线程数组
        /// </summary>
        private Thread[] _thread;

        /// <summary>
        /// 文件临时分段文件
        /// </summary>
        private List<string > _tempFiles = new List<string>();

        private string _dirPath = "";
        private object locker = new object();

        private List<DownloadMode> _downloadList = new List<DownloadMode>();

        DateTime sdateTime = DateTime.Now;
      
        int last_buffer  =0;
        /// <summary>
        /// 构造函数
        /// <param name="threahNum">线程数量</param> 
        /// </summary>
        public MultiDownload(int threahNum, string fileUrl, string savePath)
        {
            _threadNum = threahNum;
            _thread = new Thread[threahNum];
            _fileUrl = fileUrl;
            _savePath = savePath;
            _dirPath = Path.GetDirectoryName(savePath);
        }

        /// <summary>
        /// 请求下载文件总大小
        /// </summary>
        private bool requestFileSize()
        {
            bool status = false;
            HttpWebRequest httpRequest=null;
            HttpWebResponse httpResponse=null;

            try
            {
                httpRequest = (HttpWebRequest)HttpWebRequest.Create(_fileUrl);
                httpResponse = (HttpWebResponse)httpRequest.GetResponse();
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("requestFileSize exception:" + ex.Message);
                httpRequest = null;
                httpResponse = null;
            }
         
            if (httpResponse!=null)
            {
                _fileSize = httpResponse.ContentLength;
                httpResponse.Close();
                status = true;
            }
            if (httpRequest!=null)
            {
                httpRequest.Abort();
            }
            return status;

        }

        /// <summary>
        /// 开始下载
        /// </summary>
        public void Start()
        {
            sdateTime = DateTime.Now;
            //防止重复下载引起的错误
            if (File.Exists(_savePath))
            {
                File.Delete(_savePath);
            }
            //如果不能获取文件大小时
            if (!requestFileSize())
            {
                OnErrorMessage (DownloadMsgEnum .RequestError );
                return;
            }

            string savename = "";
            try
            {
                savename = Path.GetFileNameWithoutExtension(_fileUrl);
            }
            catch
            {
                savename = "";
            }
            finally
            {
                if (string.IsNullOrEmpty(savename))
                {
                    savename = DateTime.Now.ToString("yyyyMMddHHMMssffff");
                }
            }

            //每个线程下载的文件大小;
            long threadSize = this._fileSize / this._threadNum;

            //最后一个线程要加上这个;
            long lastThreSize = this._fileSize % this._threadNum;
            for (short i = 0; i < this._threadNum; i++)
            {
                List<long> RangeList = new List<long>();
                RangeList.Add(i * threadSize);
                if (lastThreSize != 0 && (this._threadNum - 1 == i))
                {
                    RangeList.Add(i * threadSize + threadSize + lastThreSize - 1);
                }
                else
                {
                    RangeList.Add(i * threadSize + threadSize - 1);
                }



                string filename = savename + "_{0}".Replace("{0}", Convert.ToString(i + 1));
                string tempFile = Path.Combine(_dirPath, filename + ".tmp");
                _tempFiles.Add(tempFile);

                DownloadMode downloadModeObj = new DownloadMode();
                downloadModeObj.SavePath = tempFile;
                downloadModeObj.RanRect = new long[] { RangeList[0], RangeList[1] };
                _downloadList.Add(downloadModeObj);

                this._thread[i] = new Thread(this.Download);
                this._thread[i].Name = filename;
                this._thread[i].Start((object)downloadModeObj);
            }
        }

        /// <summary>
        /// 创建请求流
        /// </summary>
        private void CreateHttpFileStream(DownloadMode download, bool requestError = false)
        {
            try
            {
                long[] range = download.RanRect;
                download.Httprequest = (HttpWebRequest)HttpWebRequest.Create(_fileUrl);
                if (requestError)
                {
                    //15 秒钟超时
                    download.Httprequest.ReadWriteTimeout = 15 * 1000;
                    download.Httprequest.Timeout = 40 * 1000;
                }
                download.Httprequest.AddRange(range[0], range[1]);//设置Range值 这句是关键
                download.Httpresponse = (HttpWebResponse)download.Httprequest.GetResponse();
                download.RectSize = download.Httpresponse.ContentLength;

                download.HttpFileStream = download.Httpresponse.GetResponseStream();


            }
            catch (Exception ex)
            {
                download.HttpFileStream = null;
                LogMessager.WriteInfo("GetResponseStream exception:" + ex.Message);
            }

        }

        private bool PollingResponse(DownloadMode download)
        {
            bool status = false;
            for (int i = 0; i < 3; i++)
            {
                if (IsError)
                {
                    break;
                }

                CreateHttpFileStream(download, true);
                if (download.HttpFileStream != null)
                {
                    status = true;
                    break;
                }
            }

            return status;
        }

        /// <summary>
        /// 利用net自带的断点续传来下载
        /// </summary>
        private void Download(object obj)
        {
            DownloadMode download = obj as DownloadMode;
            long[] range = download.RanRect;
            //当线程重试了3次时，都不能获取网络文件流，才终止运算
            if (download.TryNum == 0)
            {
               
                CreateHttpFileStream(download);
            }
            else
            {
                CreateHttpFileStream(download, true);
            }

            if (download.HttpFileStream != null)
            {
                try
                {
                    string directname = Path.GetDirectoryName(download.SavePath);
                    if (!Directory.Exists(directname))
                    {
                        Directory.CreateDirectory(directname);
                    }

                    download.LocalFileStram = new FileStream(download.SavePath, FileMode.Create);
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Create file stream exception:" + ex.Message);
                    this.IsError = true;
                }

                // 缓存  1M  

                int buffer = 1024 * 1024;

                byte[] oByteArray = null;
                int tempNum = 0;

                while (true)
                {
                    if (this.IsError)
                        break;
                    //线程同步
                    lock (locker)
                    {
                        try
                        {
                            oByteArray = new byte[buffer];
                            tempNum = download.HttpFileStream.Read(oByteArray, 0, oByteArray.Length);
                            //记录读流的值，根据实际读取的平均值重新分配 buffer
                            if (tempNum < buffer)
                            {
                                if (download.RelBuffer.Count() == 6)
                                {
                                    int m= Convert.ToInt32(download.RelBuffer.Sum() / 6);
                                    buffer = DistributionBuffer(m);
                                  
                                    download.RelBuffer.Clear();
                                }
                                else
                                {
                                    download.RelBuffer.Add(tempNum);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            tempNum = -22;
                            LogMessager.WriteInfo("httpFileStream read exception:" + ex.Message);
                        }

                   

                        if (tempNum == -22)
                        {
                            download.RanRect[0] = download.RanRect[0] + download.ReadSize;
                            download.ReadSize = 0;
                            if (PollingResponse(download))
                            {
                                continue;
                            }
                        }

                        if (tempNum <= 0 && download.ReadSize >= download.RectSize)
                        {
                            this._threadCompleteNum++;
                            break;
                        }

                        if (tempNum <= 0)
                        {
                            this.IsError = true;
                            break;
                        }

                        download.ReadSize = download.ReadSize + tempNum;


                        this._downloadSize = this._downloadSize + tempNum;//记录每次读取的总数
                        double progressVal = (Math.Round(Convert.ToDouble(this._downloadSize) / Convert.ToDouble(this._fileSize), 2) * 100);
                        OnProgressMessage (progressVal, tempNum);

                        //写入本地文件
                        if (download.LocalFileStram != null)
                        {
                            download.LocalFileStram.Write(oByteArray, 0, tempNum);
                        }
                    }

                }

            }
            else
            {
                if (download.TryNum < 3)
                {
                    download.TryNum = download.TryNum + 1;
                    Download(download);
                }
                else
                {
                    this.IsError = true;
                }
            }

            //如果错误,则删除文件
            if (this.IsError)
            {
                //释放资源
                DisposeHttpResource();

                //清空临时文件
                CleanTempFiles();
                OnErrorMessage(DownloadMsgEnum.DonwloadError);

                return;
            }

            //当线程全部执行完成之后，就进行文件的拼接
            bool allComplete = false;
            lock (locker)
            {
                if (this._threadCompleteNum == this._threadNum)
                {
                    this._threadCompleteNum = 0;
                    allComplete = true;
                }
            }
            if (allComplete)
            {

                //释放资源
                DisposeHttpResource();

                //合并文件
                if (!MergeFiles())
                {
                    OnErrorMessage(DownloadMsgEnum.MergeError);
                    return;
                }
              

                OnCompleteMessage(this._savePath);
                
            }
        }

        /// <summary>
        /// 分配buffer
        /// </summary>
        /// <param name="buffer">计算出来的buffer</param>
        /// <returns>分配的buffer</returns>
        int DistributionBuffer(int buffer)
        {
            int outBuffer = 0;
            if (buffer < 1024 * 1024 && buffer > 748676)
            {
                outBuffer = (1024 * 1024);
            }
            else if (buffer < 748676 && buffer > 348676)
            {
                outBuffer = (748676);
            }
            else if (buffer < 348676 && buffer > 84338)
            {
                outBuffer = (348676);
            }
            else if (buffer < 84338 && buffer > 5338)
            {
                outBuffer = (84338);
            }
            else
            {
                if (last_buffer == 0)
                {
                    last_buffer = 54338;
                }
                else
                {
                    last_buffer = last_buffer - 1000;
                    if (last_buffer < 8338)
                    {
                        last_buffer = 54338;
                    }
                }


                outBuffer = last_buffer;
            }

            return outBuffer;
        }

        /// <summary>
        /// 释放Http请求流资源
        /// </summary>
        private void DisposeHttpResource()
        {
            try
            {
                foreach (var item in _downloadList)
                {
                    if (item.LocalFileStram != null)
                    {
                        item.LocalFileStram.Close();
                        item.LocalFileStram = null;
                    }

                    if (item.HttpFileStream != null)
                    {
                        item.HttpFileStream.Close();
                        item.HttpFileStream = null;
                    }

                    if (item.Httpresponse != null)
                    {
                        item.Httpresponse.Close();
                        item.Httpresponse = null;
                    }

                    if (item.Httprequest != null)
                    {
                        item.Httprequest.Abort();
                        item.Httprequest = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Dispose download resource exception:" + ex.Message);
            }


        }

        /// <summary>
        /// 清空临时文件
        /// </summary>
        private void CleanTempFiles()
        {
            try
            {
                foreach (string item in this._tempFiles)
                {
                    if (File.Exists(item))
                    {
                        File.Delete(item);
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Clean Temp file exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 合并分段文件成为一个文件
        /// </summary>
        private bool MergeFiles()
        {
            bool isSuccess = false;
            //进行文件的拼接工作
            try
            {
                if (File.Exists(this._savePath))
                {
                    File.Delete(this._savePath);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Merge files delete exception:" + ex.Message);
            }

            try
            {
                using (Stream oStram = new FileStream(this._savePath, FileMode.Create))
                {
                    using (BinaryWriter oWriter = new BinaryWriter(oStram))
                    {
                        foreach (string item in this._tempFiles)
                        {
                            if (File.Exists(item))
                            {
                                try
                                {
                                    using (FileStream oFileStram = new FileStream(item, FileMode.Open))
                                    {
                                        BinaryReader oReader = new BinaryReader(oFileStram);
                                        oWriter.Write(oReader.ReadBytes((int)oFileStram.Length));
                                        oReader.Close();
                                    }

                                    File.Delete(item);

                                }
                                catch (Exception ex)
                                {
                                    LogMessager.WriteInfo("Merge files exception:" + ex.Message);
                                    return false;
                                }
                            }
                        }

                        oWriter.Close();
                        isSuccess = true;
                    }
                }
            }
            catch (Exception ex)
            {
                isSuccess = false;
                LogMessager.WriteInfo("Merge files writer exception:" + ex.Message);
            }

            return isSuccess;
        }
    }
}
