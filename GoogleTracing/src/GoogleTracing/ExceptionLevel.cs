namespace GoogleTracing {
    /// <summary>
    /// Only Crash and severity are reported as fatal. The member name is prefixed to the exception
    /// description that is sent.
    /// </summary>
    public enum ExceptionLevel {
        /// <summary>
        /// 常规
        /// </summary>
        general,
        /// <summary>
        /// 严重的
        /// </summary>
        severity,
        /// <summary>
        /// 中等
        /// </summary>
        Medium,
        /// <summary>
        /// 信息
        /// </summary>
        INFO,
        /// <summary>
        /// 错误
        /// </summary>
        Error,
        /// <summary>
        /// 错误
        /// </summary>
        ERROR,
        /// <summary>
        /// 异常
        /// </summary>
        Exception,
        /// <summary>
        /// 崩溃
        /// </summary>
        Crash
    }
}
