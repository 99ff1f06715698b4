namespace GoogleTracing {
    /// <summary>
    /// 统计事件的类别
    /// </summary>
    public enum CategoryEnum {
        /// <summary>
        /// The member name is sent as the event category via ToString(), so renaming a member
        /// changes what is reported.
        /// </summary>
        _ToolBar,
        _Regist,
        _Forgot,
        login,
        Account,
        Action,
        AnytransCloud,
        Clouds,
        DriveOpe,
        manageCloud,
        SyncCloudContent,
        iCloud,
        /// <summary>
        /// 上传列表
        /// </summary>
        U,
        /// <summary>
        /// 下载列表
        /// </summary>
        D
    }
}
