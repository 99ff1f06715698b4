// Stand-in for the Instagram API v1 as 008_Instagramdll calls it: api.instagram.com/v1/users/self/?access_token= (the
// user's profile with its counts), and the user's photos and videos at media/{id} (ranges too), the CDN links (file_url)
// the library downloads. A user is reached by their access_token; another token is answered 400
// OAuthAccessTokenException, as the API does.
using System.Collections.Generic;

namespace StandIns
{
    public sealed class InstagramStandIn : StandInServer
    {
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, byte[]> media = new Dictionary<string, byte[]>();
        private int lastId = 1700000000;

        public User AddUser(string token, string username)
        {
            lock (Gate)
            {
                return users[token] = new User { Id = (++lastId).ToString(), Username = username };
            }
        }

        /// <summary>
        /// A photo or video of the user; returns its link
        /// </summary>
        public string AddMedia(User user, byte[] bytes)
        {
            lock (Gate)
            {
                string id = (++lastId).ToString();
                media[id] = bytes;
                user.Media.Add(id);
                return Url + "media/" + id;
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            if (r.Path.StartsWith("/media/"))
            {
                return media.TryGetValue(r.Path.Substring(7), out byte[] bytes) ? Ranged(r, bytes, (416, new byte[0])) : (404, new byte[0]);
            }
            if (!users.TryGetValue(r.Query["access_token"] ?? "", out User user))
            {
                return (400, Obj("meta", Obj("error_type", "OAuthAccessTokenException", "code", 400, "error_message", "The access_token provided is invalid.")));
            }
            if (r.Path != "/v1/users/self/")
            {
                return (404, Obj("meta", Obj("error_type", "APINotFoundError", "code", 404, "error_message", "this request does not exist")));
            }
            return (200, Obj("data", Obj("id", user.Id, "username", user.Username, "full_name", user.Username, "profile_picture", "", "bio", "", "website", "",
                "is_business", false, "counts", Obj("media", user.Media.Count, "follows", 0, "followed_by", 0)), "meta", Obj("code", 200)));
        }

        public sealed class User
        {
            public string Id, Username;
            public readonly List<string> Media = new List<string>();
        }
    }
}
