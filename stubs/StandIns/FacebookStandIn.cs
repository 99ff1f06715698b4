// Stand-in for the Facebook Graph API v3.0 as Facebookdll calls it (graph.facebook.com): the user (me), the albums
// (me/albums), an album's photos, the uploaded videos (me/videos/uploaded) and a photo or video by id, paged by limit and
// the after cursor, each answer holding the fields asked for. The images and videos themselves, the CDN links the answers
// hand out, are served at media/{id} (ranges too). A user is reached by their access_token; an expired one is answered
// 401 (OAuthException 190).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace StandIns
{
    public sealed class FacebookStandIn : StandInServer
    {
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        private int lastId = 1000;

        public User AddUser(string token, string name)
        {
            lock (Gate)
            {
                return users[token] = new User { Id = (++lastId).ToString(), Name = name };
            }
        }

        public Item AddAlbum(User user, string name) => Add(new Item { Name = name, Photos = new List<Item>() }, user.Albums);

        public Item AddPhoto(Item album, string caption, byte[] bytes) => Add(new Item { Name = caption, Bytes = bytes }, album.Photos);

        public Item AddVideo(User user, byte[] bytes) => Add(new Item { Bytes = bytes, IsVideo = true }, user.Videos);

        private Item Add(Item item, List<Item> list)
        {
            lock (Gate)
            {
                item.Id = (++lastId).ToString();
                item.Created = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss+0000");
                list.Add(item);
                return items[item.Id] = item;
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            if (r.Path.StartsWith("/media/"))
            {
                return items.TryGetValue(r.Path.Substring(7), out Item media) && media.Bytes != null ? Ranged(r, media.Bytes, (416, new byte[0])) : Error(404, "Not found", "", 0);
            }
            if (!users.TryGetValue(r.Query["access_token"] ?? "", out User user) || user.Expired)
            {
                return Error(401, "Error validating access token: Session has expired.", "OAuthException", 190);
            }
            string[] parts = r.Path.Split('/');
            switch (string.Join("/", parts.Skip(2)))
            {
                case "me": return (200, Select(Obj("id", user.Id, "name", user.Name), r));
                case "me/albums": return Page(user.Albums, r);
                case "me/videos/uploaded": return Page(user.Videos, r);
            }
            Item item = parts.Length > 2 && items.TryGetValue(parts[2], out Item found) ? found : null;
            if (item != null && parts.Length == 3)
            {
                return (200, Select(item.Json(Url), r));
            }
            if (item?.Photos != null && parts.Length == 4 && parts[3] == "photos")
            {
                return Page(item.Photos, r);
            }
            return Error(400, "Unsupported get request. Object with ID '" + (parts.Length > 2 ? parts[2] : "") + "' does not exist.", "GraphMethodException", 100);
        }

        /// <summary>
        /// A page of the list from the after cursor (an index here), with the next page's link while there is one
        /// </summary>
        private (int, object) Page(List<Item> list, StandInRequest r)
        {
            int limit = int.TryParse(r.Query["limit"], out int l) && l > 0 ? l : 25;
            int from = int.TryParse(r.Query["after"], out int a) ? a : 0;
            var paging = Obj("cursors", Obj("before", from.ToString(), "after", (from + limit).ToString()));
            if (from + limit < list.Count)
            {
                paging["next"] = Url + r.Path.TrimStart('/') + "?" + string.Join("&", r.Query.AllKeys.Where(k => k != "after").Select(k => k + "=" + Uri.EscapeDataString(r.Query[k]))) + "&after=" + (from + limit);
            }
            return (200, Obj("data", list.Skip(from).Take(limit).Select(i => Select(i.Json(Url), r)).ToList(), "paging", paging));
        }

        /// <summary>
        /// The node's fields that the request asks for (id and name when it names none)
        /// </summary>
        private static Dictionary<string, object> Select(Dictionary<string, object> node, StandInRequest r)
        {
            string[] fields = (r.Query["fields"] ?? "id,name").Split(',');
            return node.Where(f => fields.Contains(f.Key)).ToDictionary(f => f.Key, f => f.Value);
        }

        private static (int, object) Error(int status, string message, string type, int code)
        {
            return (status, Obj("error", Obj("message", message, "type", type, "code", code)));
        }

        public sealed class User
        {
            public string Id, Name;
            public bool Expired;
            public readonly List<Item> Albums = new List<Item>(), Videos = new List<Item>();
        }

        /// <summary>
        /// An album (it has Photos), a photo or a video
        /// </summary>
        public sealed class Item
        {
            public string Id, Name, Created;
            public byte[] Bytes;
            public bool IsVideo;
            public List<Item> Photos;

            internal Dictionary<string, object> Json(string url)
            {
                var json = Obj("id", Id, "created_time", Created, "updated_time", Created);
                if (Photos != null)
                {
                    json["name"] = Name;
                    json["count"] = Photos.Count;
                    json["type"] = "normal";
                    json["description"] = "";
                    json["cover_photo"] = Photos.Count == 0 ? null : Obj("id", Photos[0].Id, "created_time", Photos[0].Created);
                }
                else if (IsVideo)
                {
                    json["source"] = url + "media/" + Id;
                }
                else
                {
                    json["name"] = Name;
                    json["link"] = "https://www.facebook.com/photo.php?fbid=" + Id;
                    // Every photo is given as one 720 by 480 image whatever its bytes hold. The
                    // Graph API reports each photo's real sizes, in several renditions.
                    json["images"] = new[] { Obj("height", 480, "width", 720, "source", url + "media/" + Id) };
                }
                return json;
            }
        }
    }
}
