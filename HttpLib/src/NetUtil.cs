using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace HttpLib
{
    /// <summary>
    /// Download to a file path (Instagram)
    /// </summary>
    public class NetUtil
    {
        /// <summary>
        /// Ranged download of entity.Url to localPath; a failed response stops it
        /// </summary>
        public Task<bool> LoadAsync(LoadEntity entity, string localPath, IDictionary<string, string> heads, Action<double, long, double, string> progress)
        {
            // Starts at offset 0, with progress measured against this file's FileSize alone.
            return new DownloadUtil().Load(entity, localPath, heads, progress, 0, entity.FileSize, response => false);
        }
    }
}
