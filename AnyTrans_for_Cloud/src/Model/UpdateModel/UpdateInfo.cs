/*
 * Plain data for an available update: version, release details, per-language notes and limit
 * settings. It has no validation and no change notification.
 */
using System.Collections.Generic;

namespace AnyTrans_for_Cloud.Model.UpdateModel
{
    public class UpdateInfo
    {
        public System.Version AppVersion { get; set; }
        public string ReleaseTime { get; set; }
        public string ProductName { get; set; }
        public string MinTime { get; set; }
        public bool MustUpdate { get; set; }
        public List<ReleaseLog> ReleaseLogList { get; set; }

        public bool IsTimeLimit { get; set; }
        public int LimitDays { get; set; }
        public int LimitItems { get; set; }
    }
}
