using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using ToolHelper.FileNameTools;
using ToolHelper.SysLog;

namespace HttpLib
{
    /// <summary>
    /// Ranged file download
    /// </summary>
    public class DownloadUtil
    {
        /// <summary>
        /// Download into targetPath/(valid fileName) in ChunkSize ranges
        /// </summary>
        /// <param name="callback">gets a failed response; Proceed false stops, else the range is asked again</param>
        public Task<bool> DownloadFile(LoadEntity entity, string targetPath, string fileName, IDictionary<string, string> heads,
            Action<double, long, double, string> progress, Action<HttpResponse, ProceedInfo> callback)
        {
            // Only the file name is made valid. targetPath is used as given.
            string savePath = Path.Combine(targetPath, FileNameTool.GetValidFileName(fileName));
            return Load(entity, savePath, heads, progress, 0, entity.FileSize, response =>
            {
                // A fresh ProceedInfo is created for each failure. The value the callback leaves
                // in Proceed decides whether the same range is asked for again.
                var proceed = new ProceedInfo();
                callback?.Invoke(response, proceed);
                return proceed.Proceed;
            });
        }

        /// <summary>
        /// Download a file of a folder task to savePath: progress counts over Totalsize after loadsize bytes; a failed response stops it
        /// </summary>
        public Task<bool> DownLoadList(LoadEntity entity, string savePath, long loadsize, IDictionary<string, string> heads,
            Action<double, long, double, string> progress, Action<HttpResponse, bool> callback)
        {
            // Failures are never retried here. The callback is told false and the download stops.
            return Load(entity, savePath, heads, progress, loadsize, entity.Totalsize, response =>
            {
                callback?.Invoke(response, false);
                return false;
            });
        }

        internal Task<bool> Load(LoadEntity entity, string savePath, IDictionary<string, string> heads,
            Action<double, long, double, string> progress, long loadsize, long total, Func<HttpResponse, bool> failed)
        {
            return Task.Run(() =>
            {
                var watch = Stopwatch.StartNew();
                // FileMode.Create truncates an existing file, so a stopped download starts again
                // from byte 0.
                using (var file = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                {
                    long position = 0;
                    while (true)
                    {
                        if (entity.CancelToken.IsCancellationRequested)
                        {
                            return false;
                        }
                        // A new request is created for each range, because an HttpWebRequest can
                        // be sent only once.
                        var client = new HttpReqNetClient(entity.Url, "GET");
                        if (heads != null)
                        {
                            foreach (var head in heads)
                            {
                                client.AddHead(head.Key, head.Value);
                            }
                        }
                        // With FileSize 0, no Range is set and the whole body is expected in one
                        // OK response. For example, ChunkSize 100 and FileSize 250 ask for 0-99,
                        // 100-199 and 200-249.
                        if (entity.FileSize > 0)
                        {
                            client.Range(position, Math.Min(position + entity.ChunkSize, entity.FileSize) - 1);
                        }
                        var response = client.GetThumbnailResponse("");
                        if (response.ResponseCode != "OK" && response.ResponseCode != "PartialContent")
                        {
                            LogMessager.WriteInfo("HttpLib download range failed : " + response.ResponseCode);
                            if (!failed(response))
                            {
                                return false;
                            }
                            // position is unchanged, so the same range is requested again
                            // immediately.
                            continue;
                        }
                        file.Write(response.ResponseByte, 0, response.ResponseByte.Length);
                        position += response.ResponseByte.Length;
                        LoadProgress.Report(progress, entity.TaskId, loadsize + position, total, position, watch);
                        // OK means the whole file came in one piece. An empty body also ends the
                        // loop, so it cannot spin without progress.
                        if (response.ResponseCode == "OK" || response.ResponseByte.Length == 0 || position >= entity.FileSize)
                        {
                            break;
                        }
                    }
                }
                return true;
            });
        }
    }
}
