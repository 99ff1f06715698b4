// Stand-in for the Google Photos feed as GooglePhotodll reads it: the Picasa Web Albums data API
// (GData 2, alt=json) at picasaweb.google.com/data/feed/api/user/default: the user's album feed (with max-results=0 for
// the user's names), the kind=photo query over all albums (q), an album's photo feed and a photo's own feed, paged by
// start-index and max-results. The media$content and media$thumbnail links it hands out (s72, s144, s288) are served at
// media/{id} (ranges too; a thumbnail is the image itself here). A user is reached by their bearer token; an expired one
// is answered 401.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace StandIns
{
    public sealed class GooglePhotoStandIn : StandInServer
    {
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        private long lastId = 6000000000000000000;

        public User AddUser(string token, string nickname)
        {
            lock (Gate)
            {
                return users[token] = new User { Id = (++lastId).ToString(), Nickname = nickname };
            }
        }

        public Item AddAlbum(User user, string title) => Add(new Item { Title = title, Photos = new List<Item>() }, user.Albums);

        public Item AddPhoto(Item album, string title, byte[] bytes, string mime = "image/jpeg") => Add(new Item { Title = title, Bytes = bytes, Mime = mime, Album = album }, album.Photos);

        private Item Add(Item item, List<Item> list)
        {
            lock (Gate)
            {
                item.Id = (++lastId).ToString();
                item.Published = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
                list.Add(item);
                return items[item.Id] = item;
            }
        }

        protected override (int status, object body) Answer(StandInRequest r, Dictionary<string, object> json)
        {
            Match media = Regex.Match(r.Path, @"^/media/(\d+)(/s\d+)?$");
            if (media.Success)
            {
                return items.TryGetValue(media.Groups[1].Value, out Item file) && file.Bytes != null ? Ranged(r, file.Bytes, (416, new byte[0])) : Text(404, "Not found");
            }
            if (!users.TryGetValue((r.Headers["Authorization"] ?? "").Replace("Bearer ", ""), out User user) || user.Expired)
            {
                return Text(401, "Token invalid - Invalid token: Token expired.");
            }
            Match feed = Regex.Match(r.Path, @"^/data/feed/api/user/default(?:/albumid/(\d+))?(?:/photoid/(\d+))?$");
            Item album = user.Albums.Find(a => a.Id == feed.Groups[1].Value);
            if (!feed.Success || (feed.Groups[1].Success && album == null))
            {
                return Text(404, "No album found.");
            }
            if (feed.Groups[2].Success)
            {
                Item photo = album.Photos.Find(p => p.Id == feed.Groups[2].Value);
                return photo == null ? Text(404, "Photo not found.") : (200, Obj("version", "1.0", "encoding", "UTF-8", "feed", photo.Entry(Url)));
            }
            string q = r.Query["q"];
            List<Item> entries = album != null ? album.Photos
                : r.Query["kind"] != "photo" ? user.Albums
                : user.Albums.SelectMany(a => a.Photos).Where(p => q == null || p.Title.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            int start = int.TryParse(r.Query["start-index"], out int s) && s > 0 ? s : 1;
            int max = int.TryParse(r.Query["max-results"], out int m) && m >= 0 ? m : 1000;
            return (200, Obj("version", "1.0", "encoding", "UTF-8", "feed", Obj("gphoto$user", T(user.Id), "gphoto$nickname", T(user.Nickname),
                "openSearch$totalResults", T(entries.Count), "openSearch$startIndex", T(start), "openSearch$itemsPerPage", T(max),
                "entry", entries.Skip(start - 1).Take(max).Select(e => e.Entry(Url)).ToList())));
        }

        private static Dictionary<string, object> T(object value) => Obj("$t", value);

        private static (int, object) Text(int status, string message) => (status, Encoding.UTF8.GetBytes(message));

        public sealed class User
        {
            public string Id, Nickname;
            public bool Expired;
            public readonly List<Item> Albums = new List<Item>();
        }

        /// <summary>
        /// An album (it has Photos), or a photo or video in Album
        /// </summary>
        public sealed class Item
        {
            public string Id, Title, Published, Mime;
            public byte[] Bytes;
            public Item Album;
            public List<Item> Photos;

            internal Dictionary<string, object> Entry(string url)
            {
                var entry = Obj("gphoto$id", T(Id), "title", Obj("$t", Title, "type", "text"), "published", T(Published), "updated", T(Published));
                if (Photos != null)
                {
                    entry["gphoto$numphotos"] = T(Photos.Count);
                    return entry;
                }
                string link = url + "media/" + Id;
                entry["gphoto$albumid"] = T(Album.Id);
                entry["gphoto$size"] = T(Bytes.Length);
                // Every photo and video is given as 1024 by 768, and each thumbnail as a 4:3 box
                // of its size, whatever the bytes hold. The real feed gives each item's own
                // dimensions.
                entry["media$group"] = Obj("media$content", new[] { Obj("url", link, "type", Mime, "medium", Mime.Split('/')[0], "width", 1024, "height", 768) },
                    "media$thumbnail", new[] { 72, 144, 288 }.Select(size => Obj("url", link + "/s" + size, "width", size, "height", size * 3 / 4)).ToList());
                return entry;
            }
        }
    }
}
