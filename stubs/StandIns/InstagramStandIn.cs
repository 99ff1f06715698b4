// Stand-in for the Instagram API v1 as Instagramdll calls it: api.instagram.com/v1/users/self/?access_token= (the
// user's profile with its counts), users/self/media/recent/ (the user's photos and videos, newest first, paged by count
// and max_id with pagination.next_url), and the photos and videos at media/{id} (ranges too), the CDN links (file_url)
// the library downloads. A user is reached by their access_token; another token is answered 400
// OAuthAccessTokenException, as the API does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StandIns
{
    public sealed class InstagramStandIn : StandInServer
    {
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, Media> media = new Dictionary<string, Media>();
        private int lastId = 1700000000;

        public User AddUser(string token, string username)
        {
            lock (Gate)
            {
                return users[token] = new User { Id = (++lastId).ToString(), Username = username };
            }
        }

        /// <summary>
        /// A photo (or video) of the user, with its caption if any; returns its link
        /// </summary>
        public string AddMedia(User user, byte[] bytes, string caption = null, bool video = false)
        {
            lock (Gate)
            {
                var item = new Media { Id = (++lastId).ToString(), Bytes = bytes, Caption = caption, IsVideo = video, Created = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                user.Media.Add(media[item.Id] = item);
                return Url + "media/" + item.Id;
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            if (r.Path.StartsWith("/media/"))
            {
                return media.TryGetValue(r.Path.Substring(7), out Media item) ? Ranged(r, item.Bytes, (416, new byte[0])) : (404, new byte[0]);
            }
            if (!users.TryGetValue(r.Query["access_token"] ?? "", out User user))
            {
                return (400, Obj("meta", Obj("error_type", "OAuthAccessTokenException", "code", 400, "error_message", "The access_token provided is invalid.")));
            }
            if (r.Path == "/v1/users/self/media/recent/")
            {
                return Recent(user, r);
            }
            if (r.Path != "/v1/users/self/")
            {
                return (404, Obj("meta", Obj("error_type", "APINotFoundError", "code", 404, "error_message", "this request does not exist")));
            }
            // The follow counts are always 0 here, whereas Instagram gives the account's real
            // numbers.
            return (200, Obj("data", Obj("id", user.Id, "username", user.Username, "full_name", user.Username, "profile_picture", "", "bio", "", "website", "",
                "is_business", false, "counts", Obj("media", user.Media.Count, "follows", 0, "followed_by", 0)), "meta", Obj("code", 200)));
        }

        /// <summary>
        /// The user's media after max_id (newest first), count of them, with the next page's link while there is one
        /// </summary>
        private (int, object) Recent(User user, StandInRequest r)
        {
            List<Media> recent = Enumerable.Reverse(user.Media).ToList();
            int count = int.TryParse(r.Query["count"], out int c) && c > 0 ? c : 20;
            int from = recent.FindIndex(m => m.Id == r.Query["max_id"]) + 1;
            List<Media> page = recent.Skip(from).Take(count).ToList();
            var pagination = Obj();
            if (from + count < recent.Count)
            {
                pagination["next_max_id"] = page.Last().Id;
                pagination["next_url"] = Url + "v1/users/self/media/recent/?access_token=" + Uri.EscapeDataString(r.Query["access_token"]) + "&count=" + count + "&max_id=" + page.Last().Id;
            }
            return (200, Obj("pagination", pagination, "data", page.Select(m => m.Json(Url)).ToList(), "meta", Obj("code", 200)));
        }

        public sealed class User
        {
            public string Id, Username;
            public readonly List<Media> Media = new List<Media>();
        }

        public sealed class Media
        {
            public string Id, Caption;
            public long Created;
            public byte[] Bytes;
            public bool IsVideo;

            internal Dictionary<string, object> Json(string url)
            {
                string link = url + "media/" + Id;
                // Both renditions link to the same unscaled bytes with fixed sizes, whereas
                // Instagram serves images scaled to those sizes.
                var json = Obj("id", Id, "type", IsVideo ? "video" : "image", "created_time", Created.ToString(), "caption", Caption == null ? null : Obj("text", Caption),
                    "images", Obj("thumbnail", Obj("url", link, "width", 150, "height", 150), "standard_resolution", Obj("url", link, "width", 640, "height", 640)));
                if (IsVideo)
                {
                    json["videos"] = Obj("standard_resolution", Obj("url", link, "width", 640, "height", 640));
                }
                return json;
            }
        }
    }
}
