namespace ToolHelper.Common
{
    /// <summary>
    /// 列表数据来源及传输状态
    /// </summary>
    public enum ListViewSourceTypeEnum
    {
        ListView_DetailViewValue,
        ListView_iCloudDetailValue,
        iCloudPhotoView,
        HistoryView,
        Favorite,
        Favorites,
        ShareCloud,
        SearchDataFromNoCloudDrive,
        Upload,
        uploading,
        downloading,
        downloadComplete,
        TransferStart,
        TransferIng,
        Transfering,
        TransferStop,
        transferStop,
        TransferComplete,
        TransferFailed,
        TransforWaiting,
        TransforPause,
        TransforRestart,
        TransforFail,
        Syncing,
        SyncComplete
    }
}
