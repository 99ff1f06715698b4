namespace GoogleTracing {
    public enum ExceptionLevel {
        /// <summary>
        /// 常规
        /// </summary>
        general,
        /// <summary>
        /// 严重的
        /// </summary>
        severity
    }
}
