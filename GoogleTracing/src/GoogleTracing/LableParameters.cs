namespace GoogleTracing {
    /// <summary>
    /// 统计事件的标签
    /// </summary>
    public static class LableParameters {
        /// <summary>
        /// These are composite format strings. Supplying fewer arguments than the highest
        /// placeholder needs makes string.Format throw FormatException.
        /// </summary>
        public const string SuccessLable = "Success";
        /// <summary>
        /// {0}: 参数
        /// </summary>
        public const string SuccessParametLable = "Success---{0}";
        public const string SigninSuccessLable = "Success---RememberMe";
        /// <summary>
        /// {0}: 收藏数, {1}: 操作数
        /// </summary>
        public const string StarredSuccessLable = "Success---{0}/{1}";
        /// <summary>
        /// {0}: 错误码, {1}: 错误内容
        /// </summary>
        public const string FailedLable = "Failed---{0}---{1}";
        public const string iCloud_2FASuccessLable = "Success---2FA";
        public const string iCloud_2FAFailedLable = "Failed---2FA";
    }
}
