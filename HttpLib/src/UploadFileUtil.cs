using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace HttpLib
{
    /// <summary>
    /// Chunked and multipart file upload
    /// </summary>
    public class UploadFileUtil
    {
        /// <summary>
        /// Upload a file in ChunkSize blocks from offset, one request a block
        /// </summary>
        /// <param name="attach">sets the per-chunk headers; may set NewUrl</param>
        /// <param name="callback">gets each response; Proceed false stops the upload</param>
        public Task<bool> UploadFile(UploadEntity entity, IDictionary<string, string> heads, Action<HttpReqNetClient, UnfixedHeadInfo, byte[]> attach,
            Action<double, long, double, string> progress, long offset, Action<HttpResponse, ProceedInfo> callback)
        {
            // Single file: progress counts from 0 over this file's FileSize.
            return Upload(entity, heads, attach, progress, offset, 0, entity.FileSize, callback);
        }

        /// <summary>
        /// UploadFile for a file of a folder task: progress counts over Totalsize after loadsize bytes
        /// </summary>
        public Task<bool> UploadFilelist(UploadEntity entity, IDictionary<string, string> heads, long loadsize, Action<HttpReqNetClient, UnfixedHeadInfo, byte[]> attach,
            Action<double, long, double, string> progress, long offset, Action<HttpResponse, ProceedInfo> callback)
        {
            // loadsize is added to the done count so the percent covers the whole folder
            // (Totalsize).
            return Upload(entity, heads, attach, progress, offset, loadsize, entity.Totalsize, callback);
        }

        /// <summary>
        /// Upload a file as multipart/form-data with the form fields; result gets the body of the OK response
        /// </summary>
        public Task<bool> FormUploadAsync(string token, IDictionary<string, string> param, UploadEntity entity, Action<double, long, double, string> progress, Action<string> result)
        {
            // Single file: progress counts over this file's FileSize.
            return FormUpload(token, param, entity, 0, entity.FileSize, progress, result);
        }

        /// <summary>
        /// FormUploadAsync for a file of a folder task
        /// </summary>
        public Task<bool> FormUploadAsynclist(string token, IDictionary<string, string> param, UploadEntity entity, long loadsize, Action<double, long, double, string> progress, Action<string> result)
        {
            // loadsize shifts the done count so progress covers the folder's Totalsize.
            return FormUpload(token, param, entity, loadsize, entity.Totalsize, progress, result);
        }

        /// <summary>
        /// Returns false when cancelled or when the callback clears Proceed, true after the last
        /// chunk. Throws if the file is shorter than FileSize.
        /// </summary>
        private Task<bool> Upload(UploadEntity entity, IDictionary<string, string> heads, Action<HttpReqNetClient, UnfixedHeadInfo, byte[]> attach,
            Action<double, long, double, string> progress, long offset, long loadsize, long total, Action<HttpResponse, ProceedInfo> callback)
        {
            return Task.Run(() =>
            {
                // Ceiling division: a 10 MB file in 4 MB chunks gives 3. ChunkSize must be above
                // zero or this throws.
                var info = new UnfixedHeadInfo
                {
                    FileSize = entity.FileSize,
                    NumChunks = (int)((entity.FileSize + entity.ChunkSize - 1) / entity.ChunkSize)
                };
                // Kept per call; each chunk uses the URL in force when it starts.
                string url = entity.Url;
                var watch = Stopwatch.StartNew();
                using (var file = new FileStream(entity.SourcePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Resume: the first offset bytes are skipped. Keep offset a multiple of
                    // ChunkSize so NumChunk lines up with the blocks.
                    file.Seek(offset, SeekOrigin.Begin);
                    // BlockSize is set in the body, so the step is the size of the chunk just
                    // sent.
                    for (long position = offset; position < entity.FileSize; position += info.BlockSize)
                    {
                        // Cancellation is only seen between chunks; a chunk already sent is not
                        // interrupted.
                        if (entity.CancelToken.IsCancellationRequested)
                        {
                            return false;
                        }
                        // The last chunk is the remainder: a 10 MB file in 4 MB chunks, at 8 MB,
                        // gives 2 MB.
                        var bytes = new byte[Math.Min(entity.ChunkSize, entity.FileSize - position)];
                        int read = 0;
                        // Read can return fewer bytes than asked, so it loops until the chunk is
                        // full.
                        while (read < bytes.Length)
                        {
                            int count = file.Read(bytes, read, bytes.Length - read);
                            // The file ended before FileSize bytes were read.
                            if (count == 0)
                            {
                                throw new EndOfStreamException(entity.SourcePath);
                            }
                            read += count;
                        }
                        info.Offset = position;
                        info.BlockSize = bytes.Length;
                        // 1-based: position 8 MB with 4 MB chunks is chunk 3.
                        info.NumChunk = (int)(position / entity.ChunkSize) + 1;
                        var client = new HttpReqNetClient(url, entity.Method);
                        // a chunk's 308 is Google's "resume incomplete", an answer (Mono fails on an unfollowed 308)
                        client.NoRedirect();
                        foreach (var head in heads)
                        {
                            client.AddHead(head.Key, head.Value);
                        }
                        // attach runs after the shared headers are added, so it can add per-chunk
                        // ones.
                        attach?.Invoke(client, info, bytes);
                        // This client already holds the old URL, so a new one only takes effect
                        // from the next chunk.
                        if (!string.IsNullOrEmpty(info.NewUrl))
                        {
                            url = info.NewUrl;
                        }
                        var response = client.GetHttpResponse(bytes);
                        var proceed = new ProceedInfo();
                        // The callback sees every response, failed ones included. The loop does
                        // not check the status itself.
                        callback?.Invoke(response, proceed);
                        if (!proceed.Proceed)
                        {
                            return false;
                        }
                        // loadsize is added for folder tasks; speed counts only bytes sent since
                        // offset.
                        LoadProgress.Report(progress, entity.TaskId, loadsize + position + bytes.Length, total, position + bytes.Length - offset, watch);
                    }
                }
                // Also reached at once when offset is at or past FileSize, with nothing sent.
                return true;
            });
        }

        /// <summary>
        /// One request whose multipart body is streamed from the file. Returns false on cancel or
        /// on any status other than OK.
        /// </summary>
        private Task<bool> FormUpload(string token, IDictionary<string, string> param, UploadEntity entity, long loadsize, long total,
            Action<double, long, double, string> progress, Action<string> result)
        {
            return Task.Run(() =>
            {
                // Hex ticks make a boundary that is unlikely to appear inside the content.
                string boundary = "----" + DateTime.Now.Ticks.ToString("x");
                var head = new StringBuilder();
                foreach (var item in param)
                {
                    // Names and values go in without escaping, so they must not contain quotes or
                    // the boundary.
                    head.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, item.Key, item.Value);
                }
                head.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n", boundary, entity.SourceName);
                byte[] headBytes = Encoding.UTF8.GetBytes(head.ToString());
                // Closing delimiter; its leading CRLF ends the file part.
                byte[] tailBytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                var client = new HttpReqNetClient(entity.Url, entity.Method);
                client.AddHead("Authorization", string.Format("Bearer {0}", token));
                client.ContentType("multipart/form-data; boundary=" + boundary);
                var watch = Stopwatch.StartNew();
                HttpResponse response;
                // An exception thrown while cancellation is requested becomes false; any other
                // exception faults the task.
                try
                {
                    using (var file = new FileStream(entity.SourcePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // The declared length must equal the bytes written: header, file and tail.
                        response = client.Send(headBytes.Length + file.Length + tailBytes.Length, stream =>
                        {
                            stream.Write(headBytes, 0, headBytes.Length);
                            // ChunkSize sets how much is written and reported at a time.
                            var buffer = new byte[entity.ChunkSize];
                            long sent = 0;
                            int read;
                            while ((read = file.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                // Abort first so the pending request ends, then throw to leave
                                // Send.
                                if (entity.CancelToken.IsCancellationRequested)
                                {
                                    client.Abort();
                                    entity.CancelToken.ThrowIfCancellationRequested();
                                }
                                stream.Write(buffer, 0, read);
                                sent += read;
                                LoadProgress.Report(progress, entity.TaskId, loadsize + sent, total, sent, watch);
                            }
                            stream.Write(tailBytes, 0, tailBytes.Length);
                        });
                    }
                }
                catch (Exception) when (entity.CancelToken.IsCancellationRequested)
                {
                    return false;
                }
                if (response.ResponseCode != "OK")
                {
                    return false;
                }
                // Only an OK body reaches result.
                result?.Invoke(response.ResponseBody);
                return true;
            });
        }
    }
}
