namespace GoogleTracing {
    /// <summary>
    /// 统计事件的动作
    /// </summary>
    public enum EventAction {
        /// <summary>
        /// The member name itself is sent as the event action through ToString(). Renaming a
        /// member, including the non-ASCII ones, changes what the statistics record.
        /// </summary>
        _Login,
        _AutoLogin,
        _FALogin,
        _Regist,
        _ClickedButton,
        Account_Click,
        cloudaccount,
        addCloudAction,
        deleteCloudAction,
        FileUpload,
        FolderUpload,
        download_file,
        download_folder,
        stop_download,
        ReStarTransfer,
        Starred,
        ShareSave,
        MenuControlFunction,
        iCloud上传文件,
        iCloud文件夹上传,
        /// <summary>
        /// 清除全部
        /// </summary>
        C_ALL,
        /// <summary>
        /// 清除单项
        /// </summary>
        C_ITEM,
        /// <summary>
        /// 暂停全部
        /// </summary>
        PA_ALL,
        /// <summary>
        /// 重试单项
        /// </summary>
        R_ITEM
    }
}
