/*
 * Data contracts that map the JSON account reply onto objects: UserInfoModel holds the account
 * fields, and Journey nests one Steps object. Each property is bound to the JSON key given in its
 * DataMember Name. Deserialization matches on those Name values, so changing a Name breaks the
 * mapping, while renaming a C# property does not.
 */
using System;
using System.Runtime.Serialization;

namespace PClouddll.PCloudModel
{
    [DataContract]
    public class Steps
    {
        [DataMember(Name = "verifymail")]
        public string verifymail { get; set; }

        [DataMember(Name = "uploadfile")]
        public string uploadfile { get; set; }

        [DataMember(Name = "autoupload")]

        public string autoupload { get; set; }

        [DataMember(Name = "downloadapp")]

        public string downloadapp { get; set; }

        [DataMember(Name = "downloaddrive")]

        public string downloaddrive { get; set; }
    }
    [DataContract]
    public class Journey
    {
        [DataMember(Name = "claimed")]

        public string claimed { get; set; }

        [DataMember(Name = "steps")]

        public Steps steps { get; set; }
    }
    [DataContract]

    public class UserInfoModel
    {
        [DataMember(Name = "language")]
        public string language { get; set; }

        [DataMember(Name = "email")]
        public string email { get; set; }

        [DataMember(Name = "emailverified")]

        public bool emailverified { get; set; }

        [DataMember(Name = "registered")]

        public DateTime registered { get; set; }

        [DataMember(Name = "premium")]

        public bool premium { get; set; }

        [DataMember(Name = "premiumexpires")]

        public DateTime premiumexpires { get; set; }

        /// <summary>
        /// quota and usedquota are nullable, so a missing key leaves null rather than zero.
        /// </summary>
        [DataMember(Name = "quota")]

        public long? quota { get; set; }

        [DataMember(Name = "usedquota")]

        public long? usedquota { get; set; }
    }
}
