/*
 * Data contracts for a paged list response: SearchRoot holds a list of DataItem entries plus a
 * Paging object, whose cursors and next link point to further pages. Each DataMember Name matches
 * the JSON key, so a property can be renamed safely only if its Name argument is kept.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;

namespace Facebookdll.FacebookModel
{
    [DataContract]
    public class ImagesItem
    {
        [DataMember(Name = "height")]
        public int height { get; set; }

        [DataMember(Name = "source")]
        public string source { get; set; }

        [DataMember(Name = "width")]
        public int width { get; set; }
    }

    [DataContract]
    public class Cover_photo
    {
        [DataMember(Name = "created_time")]
        public string created_time { get; set; }

        [DataMember(Name = "id")]
        public string id { get; set; }
    }

    /// <summary>
    /// One entry type serves album, video and photo lists alike. Members whose key is missing from
    /// an entry's JSON stay null, so callers should check for null before using cover_photo or
    /// images.
    /// </summary>
    [DataContract]
    public class DataItem
    {
        [DataMember(Name = "id")]
        public string id { get; set; }

        [DataMember(Name = "count")]
        public string count { get; set; }

        [DataMember(Name = "cover_photo")]
        public Cover_photo cover_photo { get; set; }

        [DataMember(Name = "created_time")]
        public string created_time { get; set; }

        [DataMember(Name = "type")]
        public string type { get; set; }

        [DataMember(Name = "updated_time")]
        public string updated_time { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }

        [DataMember(Name = "source")]
        public string source { get; set; }

        [DataMember(Name = "images")]
        public List<ImagesItem> images { get; set; }
    }

    [DataContract]
    public class Cursors
    {
        [DataMember(Name = "before")]
        public string before { get; set; }

        [DataMember(Name = "after")]
        public string after { get; set; }
    }

    [DataContract]
    public class Paging
    {
        [DataMember(Name = "cursors")]
        public Cursors cursors { get; set; }

        /// <summary>
        /// Link to the following page, a value that SearchFile can take as next_page_token;
        /// SearchFile then requests it verbatim.
        /// </summary>
        [DataMember(Name = "next")]
        public string next { get; set; }
    }

    [DataContract]
    public class SearchRoot
    {
        [DataMember(Name = "data")]
        public List<DataItem> data { get; set; } 

        [DataMember(Name = "paging")]
        public Paging paging { get; set; }
    }
}
