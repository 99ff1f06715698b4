/*
 * Plain data for one language's release notes: the detail lines, the language and a URL.
 */
using System.Collections.Generic;

namespace AnyTrans_for_Cloud.Model.UpdateModel
{
    public class ReleaseLog
    {
        public List<string> Details { get; set; }
        public string Language { get; set; }
        public string Url { get; set; }
    }
}
