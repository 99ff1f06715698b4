using System.Collections.Generic;

namespace AnyTrans_for_Cloud.Utilities
{
    /// <summary>
    /// 统计上报的自定义维度
    /// </summary>
    public static class DimensionsHelper
    {
        /// <summary>
        /// 维度 cd1：网盘类型
        /// </summary>
        public static Dictionary<string, string> GetDimensionsDict(string cloudType)
        {
            // Null becomes "", so cd1 is always present.
            return new Dictionary<string, string> { { "cd1", cloudType ?? "" } };
        }
    }
}
