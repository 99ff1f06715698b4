namespace ToolHelper.Common
{
    /// <summary>
    /// 列表数据来源及传输状态
    /// </summary>
    public enum ListViewSourceTypeEnum
    {
        /// <summary>
        /// Stored as integers in TransferHistory.transfer_status; reordering would change which
        /// rows count as finished.
        /// </summary>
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
        TransferIng,
        TransferStop,
        TransferComplete,
        TransferFailed,
        TransforWaiting,
        TransforRestart,
        Syncing,
        SyncComplete,
        /// <summary>
        /// The aliases share values with their targets, so TransforFail rows match TransferFailed
        /// in queries.
        /// </summary>
        TransferStart = TransferIng,
        Transfering = TransferIng,
        transferStop = TransferStop,
        TransforPause = TransferStop,
        TransforFail = TransferFailed
    }
}
