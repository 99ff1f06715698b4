namespace Facebookdll.FacebookUrl
{
    /// <summary>
    /// Facebook Graph API 的 URL 工具类
    /// </summary>
    public sealed class FacebookUtilities
    {
        private string HOST = "graph.facebook.com";
        private string PATH = "/v3.0";

        /// <summary>
        /// 列表：root 为相簿（me/albums），facebook_videos 为上传的视频，其它为相簿中的照片
        /// </summary>
        /// <param name="fileInfo">albums、facebook_videos 或相簿 ID</param>
        /// <returns></returns>
        public string ListUrl(string fileInfo)
        {
            // Only the literal "albums" selects the album list.
            if (fileInfo == "albums")
            {
                return string.Format("https://{0}{1}/me/albums", HOST, PATH);
            }
            if (fileInfo == "facebook_videos")
            {
                return string.Format("https://{0}{1}/me/videos/uploaded", HOST, PATH);
            }
            return string.Format("https://{0}{1}/{2}/photos", HOST, PATH, fileInfo);
        }

        /// <summary>
        /// 照片信息
        /// </summary>
        /// <param name="photoId">照片 ID</param>
        /// <returns></returns>
        public string PhotoinfoUrl(string photoId)
        {
            return string.Format("https://{0}{1}/{2}", HOST, PATH, photoId);
        }

        /// <summary>
        /// 用户信息（me）
        /// </summary>
        /// <param name="token">Token</param>
        /// <returns></returns>
        public string GetUserinfoUrl(string token)
        {
            // The token goes into the query string as given; string.Format does no URL escaping.
            return string.Format("https://{0}{1}/me?fields=id,name&access_token={2}", HOST, PATH, token);
        }
    }
}
