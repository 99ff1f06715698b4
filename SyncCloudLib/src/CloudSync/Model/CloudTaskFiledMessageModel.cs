/*
 * Holds a file's id, name, and size, with size left untyped as object.
 */
namespace SyncCloudLib.CloudSync.Model
{
    /// <summary>
    /// CloudTaskFiledMessageModel
    /// </summary>
    public class CloudTaskFiledMessageModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public object size { get; set; }
    }
}
