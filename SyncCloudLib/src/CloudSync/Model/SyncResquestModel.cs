using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// SyncResquest Model
    /// </summary>
    [DataContract]
    public class SyncResquestModel
    {
        /// <summary>
        /// task name
        /// </summary>
        [DataMember(Name ="name")]
        public string Name { get; set; }

        /// <summary>
        /// task's private config const
        /// </summary>
        [DataMember(Name ="channel")]
        public string Channel { get; set; }

        /// <summary>
        /// source account id
        /// </summary>
        [DataMember(Name = "source_drive_id")]
        public string SourcedriveId { get; set; }

        /// <summary>
        /// target account id
        /// </summary>
        [DataMember(Name = "target_drive_id")]
        public string TargetdriveId { get; set; }

        /// <summary>
        /// source path
        /// </summary>
        [DataMember(Name = "source_path")]
        public List<SourceEntity> SourcePath { get; set; }

        /// <summary>
        /// target path
        /// </summary>
        [DataMember(Name ="target_path")]
        public string TargetPath { get; set; }

        /// <summary>
        /// sync type
        /// </summary>
        [DataMember(Name ="type")]
        public string SyncType { get; set; }

        /// <summary>
        /// sync mode
        /// </summary>
        [DataMember(Name = "mode")]
        public string SyncMode { get; set; }

        /// <summary>
        /// sync conflict
        /// </summary>
        [DataMember(Name = "conflict")]
        public string Conflict { get; set; }

        /// <summary>
        /// sync Frequency
        /// </summary>
        [DataMember(Name = "frequency")]
        public string frequency { get; set; }

        /// <summary>
        /// first occur time
        /// </summary>
        [DataMember(Name = "execute_time")]
        public string FirstTime { get; set; }

        /// <summary>
        /// sync range
        /// </summary>
        [DataMember(Name = "scope")]
        public string scope { get; set; }

        /// <summary>
        /// only edit use.sync task id for update
        /// </summary>
        [DataMember(Name = "id")]
        public string id { get; set; }
        /// <summary>
        /// Notchange notification falg
        /// </summary>
        [DataMember(Name = "notice")]
        public bool Notice { get; set; }
    }

   
}
