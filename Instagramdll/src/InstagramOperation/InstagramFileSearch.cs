/*
 * Fetches one page of the user's recent media and turns each item into a FileInformation. The
 * caller passes the previous page's next URL by ref; null requests the first page, and on return
 * it holds pagination.next_url or null. An optional keyword keeps only items whose caption
 * contains it, ignoring case.
 */
using HttpLib;
using ToolHelper.SysLog;
using ToolHelper.Serializa;
using CloudObject;
using Instagramdll.InstagramModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Instagramdll.InstagramOperation
{
    public sealed class InstagramFileSearch
    {
        /// <summary>
        /// 获取用户的照片和视频（一页），有关键字时只返回说明含关键字的
        /// </summary>
        /// <param name="t">Token</param>
        /// <param name="count">每页数量</param>
        /// <param name="keyword">关键字，null 为全部</param>
        /// <param name="next_url">下一页的地址（第一页为 null），返回时为 pagination.next_url</param>
        /// <returns></returns>
        public List<FileInformation> SearchFile<T>(T t, int count, string keyword, ref string next_url)
        {
            LogMessager.WriteInfo("Instagram search file start");

            string token = t as string;
            if (string.IsNullOrEmpty(token))
            {
                LogMessager.WriteInfo("Instagram : token is empty");
                return null;
            }
            // A non-null next_url is a full URL and is used unchanged; otherwise the token and
            // count go into the query string of the recent-media URL.
            Uri url = new Uri(next_url ?? string.Format("https://api.instagram.com/v1/users/self/media/recent/?access_token={0}&count={1}", token, count));
            string response;
            using (NetClient client = new NetClient())
            {
                // NetClient takes the host and path separately, so the Uri is split, and HTTPS is
                // chosen from its scheme.
                response = client.GET(url.Authority, url.PathAndQuery, url.Scheme == Uri.UriSchemeHttps);
            }
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            var result = SerializerHelper.DeserializeObject<InstagramMediaList>(response);
            next_url = result.pagination?.next_url;
            // With a keyword, an item without caption text is dropped, because the lifted
            // comparison of null with 0 is false; an empty keyword keeps every item that has
            // caption text, since IndexOf of an empty string is 0.
            return (result.data ?? new List<MediaItem>()).Where(m => keyword == null || m.caption?.text?.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0).Select(ToFile).ToList();
        }

        /// <summary>
        /// 照片或视频转为文件
        /// </summary>
        private static FileInformation ToFile(MediaItem item)
        {
            bool isVideo = item.type == "video";
            // created_time is Unix seconds as a string, turned into a round-trip UTC string; for
            // example, "0" gives 1970-01-01T00:00:00.0000000Z. A missing or non-numeric value
            // makes long.Parse throw.
            string created = DateTimeOffset.FromUnixTimeSeconds(long.Parse(item.created_time)).UtcDateTime.ToString("o");
            // Each item becomes a file under "root". Only type "video" counts as video and becomes
            // an mp4 using the videos URL; any other type becomes a jpg using the images URL, both
            // at standard resolution.
            return new FileInformation
            {
                FileId = item.id,
                FileName = item.id + (isVideo ? ".mp4" : ".jpg"),
                IsFolder = false,
                ParentId = "root",
                fileExtension = isVideo ? "mp4" : "jpg",
                MimeType = isVideo ? "video/mp4" : "image/jpeg",
                CreatedDateTime = created,
                LastModifiedDateTime = created,
                file_url = (isVideo ? item.videos : item.images)?.standard_resolution?.url,
                thumbnailLink = item.images?.thumbnail?.url,
                thumbnailLinkSmall = item.images?.thumbnail?.url
            };
        }
    }
}
