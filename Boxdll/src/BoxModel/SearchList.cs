namespace Boxdll.BoxModel
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    #region searcj

    [DataContract]
    public class Parent
    {
        [DataMember(Name = "type")]
        public string type { get; set; }
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "sequence_id")]
        public string sequence_id { get; set; }
        [DataMember(Name = "etag")]
        public string etag { get; set; }
        [DataMember(Name = "name")]
        public string name { get; set; }
    }

    [DataContract]
    public class EntriesItem
    {
        [DataMember(Name = "type")]
        public string type { get; set; }
        [DataMember(Name = "id")]
        public string id { get; set; }
        [DataMember(Name = "etag")]
        public string etag { get; set; }
        [DataMember(Name = "size")]
        public long size { get; set; }
        [DataMember(Name = "name")]
        public string name { get; set; }
        [DataMember(Name = "parent")]
        public Parent parent { get; set; }
        [DataMember(Name = "created_at")]
        public string created_at { get; set; }
        [DataMember(Name = "modified_at")]
        public string modified_at { get; set; }
    }

    [DataContract]
    public class OrderItem
    {
        [DataMember(Name = "by")]
        public string by { get; set; }
        [DataMember(Name = "direction")]
        public string direction { get; set; }
    }

    [DataContract]
    public class SearchList
    {
        [DataMember(Name = "total_count")]
        public int total_count { get; set; }
        [DataMember(Name = "entries")]
        public List<EntriesItem> entries { get; set; }
        [DataMember(Name = "offset")]
        public int offset { get; set; }
        [DataMember(Name = "limit")]
        public int limit { get; set; }
        [DataMember(Name = "order")]
        public List<OrderItem> order { get; set; }
    }

    #endregion

    #region Creat folder;

    public class PostData
    {
        public string name { get; set; }
        public CreateParent parent { get; set; }
    }

    public class CreateParent
    {
        public string id { get; set; }
    }

    public class CreateFolder
    {
        public string id { get; set; }
    }

    #endregion
}
