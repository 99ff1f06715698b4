namespace AnyTrans_for_Cloud.Converts
{
    /// <summary>
    /// 时间格式
    /// </summary>
    public static class ConvertParameters
    {
        public const string timeFormat = "yyyy-MM-dd HH:mm:ss";
        public const string timeInviteFriendFormat = "yyyy-MM-dd";
        /// <summary>
        /// Fixed width with no separators, 14 digits, so such strings sort in time order.
        /// </summary>
        public const string syncTaskFormat = "yyyyMMddHHmmss";
    }
}
