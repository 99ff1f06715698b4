/*
 * Holds one process-wide flag for account rate limiting, on by default, which any code can read or
 * change through AccountRateLimit.
 */
namespace ToolHelper.Config
{
    public static class GlobalInfo
    {
        /// <summary>
        /// 帐号限速开关
        /// </summary>
        private static bool _accountRateLimit = true;

        public static bool AccountRateLimit
        {
            get
            {
                return _accountRateLimit;
            }
            set
            {
                _accountRateLimit = value;
            }
        }
    }
}
