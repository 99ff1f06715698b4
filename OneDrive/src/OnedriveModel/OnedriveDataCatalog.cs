/*
 * Data contracts mirroring the JSON of OneDrive (Microsoft Graph) items, requests and responses.
 * Each DataMember Name gives the JSON key, so a property such as datacontext reads the key
 * "@odata.context". ValueItem describes one drive item and is what the upload code deserializes
 * from a finished upload. The other types cover listing pages, bodies for folder creation, rename,
 * move and copy, copy status, drive owner and quota, and thumbnail sets.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OneDrive.OnedriveModel
{
    [DataContract]
    public class OneDriveSearchCatalogData
    {
        [DataMember(Name = "@odata.context")]
        public string datacontext { get; set; }

        [DataMember(Name = "@odata.nextLink")]
        public string datanextlink { get; set; }

        [DataMember(Name = "value")]
        public List<ValueItem> value { get; set; }
    }

    [DataContract]
    public class ValueItem
    {
        /// <summary>
        /// Timestamps stay as the raw JSON strings; the upload code copies them as-is into
        /// FileInformation.
        /// </summary>
        [DataMember(Name = "createdDateTime")]
        public string createdDateTime { get; set; }

        [DataMember(Name = "cTag")]
        public string cTag { get; set; }

        [DataMember(Name = "eTag")]
        public string eTag { get; set; }

        [DataMember(Name = "id")]
        public string id { get; set; }
       
        [DataMember(Name = "lastModifiedDateTime")]
        public string lastModifiedDateTime { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }

        [DataMember(Name = "parentReference")]
        public ParentReference parentReference { get; set; }

        /// <summary>
        /// A long, so sizes above int.MaxValue bytes fit.
        /// </summary>
        [DataMember(Name = "size")]
        public long size { get; set; }

        [DataMember(Name = "webUrl")]
        public string webUrl { get; set; }

        [DataMember(Name = "folder")]
        public FolderDate folder { get; set; }

        [DataMember(Name = "file")]
        public FileDate file { get; set; }
    }

    [DataContract]
    public class ParentReference
    {
        [DataMember(Name = "driveId")]
        public string driveId { get; set; }

        [DataMember(Name = "id")]
        public string id { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }

        [DataMember(Name = "path")]
        public string path { get; set; }
    }

    [DataContract]
    public class FolderDate
    {
        [DataMember(Name = "childCount")]
        public int childCount { get; set; }

        [DataMember(Name = "view")]
        public View view { get; set; }

        [DataMember(Name = "mimeType")]
        public string mimeType { get; set; }
    }

    [DataContract]
    public class FileDate
    {
        [DataMember(Name = "hashes")]
        public Hashes hashes { get; set; }

        [DataMember(Name = "mimeType")]
        public string mimeType { get; set; }
    }

    [DataContract]
    public class Hashes
    {
        [DataMember(Name = "sha1Hash")]
        public string sha1Hash { get; set; }
    }

    [DataContract]
    public class View
    {
        [DataMember(Name = "viewType")]
        public string viewType { get; set; }

        [DataMember(Name = "sortBy")]
        public string sortBy { get; set; }

        [DataMember(Name = "sortOrder")]
        public string sortOrder { get; set; }
    }

    [DataContract]
    public class OneDriveCreateFolderRequest
    {
        [DataMember(Name = "folder")]
        public FolderData folder { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }
    }

    [DataContract]
    public class FolderData
    {
    }

    [DataContract]
    public class OneDriveRenameFile
    {
        [DataMember(Name = "name")]
        public string name { get; set; }
    }

    [DataContract]
    public class OneDriveMoveFile
    {
        [DataMember(Name = "parentReference")]
        public MoveFileParentName parentReference { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }
    }

    [DataContract]
    public class MoveFileParentName
    {
        [DataMember(Name = "id")]
        public string id { get; set; }
    }

    [DataContract]
    public class CopyPostData
    {
        [DataMember(Name = "parentReference")]
        public ParentReference parentReference { get; set; }

        [DataMember(Name = "name")]
        public string name { get; set; }
    }

    [DataContract]
    public class CopyResponseData
    {
        [DataMember(Name = "operation")]
        public string operation { get; set; }

        [DataMember(Name = "percentageComplete")]
        public double percentageComplete { get; set; }

        [DataMember(Name = "resourceId")]
        public string resourceId { get; set; }

        [DataMember(Name = "status")]
        public string status { get; set; }

        [DataMember(Name = "statusDescription")]
        public string statusDescription { get; set; }
    }

    [DataContract]
    public class OneDriverUserInfo
    {
        [DataMember(Name = "context")]
        public string context { get; set; }

        [DataMember(Name = "id")]
        public string id { get; set; }

        [DataMember(Name = "driveType")]
        public string driveType { get; set; }

        [DataMember(Name = "owner")]
        public Owner owner { get; set; }

        [DataMember(Name = "quota")]
        public Quota quota { get; set; }
    }

    [DataContract]
    public class Owner
    {
        [DataMember(Name = "user")]
        public User user { get; set; }
    }

    [DataContract]
    public class User
    {
        [DataMember(Name = "displayName")]
        public string displayName { get; set; }

        [DataMember(Name = "id")]
        public string id { get; set; }
    }

    [DataContract]
    public class Quota
    {
        [DataMember(Name = "deleted")]
        public long? deleted { get; set; }

        [DataMember(Name = "remaining")]
        public long? remaining { get; set; }

        [DataMember(Name = "state")]
        public string state { get; set; }

        [DataMember(Name = "total")]
        public long? total { get; set; }

        [DataMember(Name = "used")]
        public long? used { get; set; }
    }


    [DataContract]
    public class TaskModel
    {
        [DataMember(Name = "cancellationTokenSource")]
        public System.Threading.CancellationTokenSource cancellationTokenSource { get; set; }
        [DataMember(Name = "task")]
        public System.Threading.Tasks.Task<System.Threading.Tasks.Task<bool>> task { get; set; }
    }

    [DataContract]
    public class C180x180_Crop
    {
        [DataMember(Name = "@odata.type")]
        public string type { get; set; }

        [DataMember(Name = "height")]
        public int height { get; set; }

        [DataMember(Name = "url")]
        public string url { get; set; }

        [DataMember(Name = "width")]
        public int width { get; set; }
    }

    [DataContract]
    public class ThumbnailValueItem
    {
        [DataMember(Name = "c64x64_Crop")]
        public C180x180_Crop c64x64_Crop { get; set; }
    }

    public class ThumbnailValueItemMedium
    {
        [DataMember(Name = "c128x128_Crop")]
        public C180x180_Crop c128x128_Crop { get; set; }
    }

    public class ThumbnailValueItemLarge
    {
        [DataMember(Name = "c256x256_Crop")]
        public C180x180_Crop c256x256_Crop { get; set; }
    }

    [DataContract]
    public class ThumbnailSamll
    {
        [DataMember(Name = "@odata.context")]
        public string context { get; set; }

        [DataMember(Name = "value")]
        public List<ThumbnailValueItem> value { get; set; }
    }

    public class ThumbnailMedium
    {
        [DataMember(Name = "@odata.context")]
        public string context { get; set; }

        [DataMember(Name = "value")]
        public List<ThumbnailValueItemMedium> value { get; set; }
    }

    public class ThumbnailLarge
    {
        [DataMember(Name = "@odata.context")]
        public string context { get; set; }

        [DataMember(Name = "value")]
        public List<ThumbnailValueItemLarge> value { get; set; }
    }
}
