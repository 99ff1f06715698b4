namespace AnyTrans_for_Cloud.ViewModel.CloudViewModel.CloudUtilityViewModel
{
    /// <summary>
    /// Values follow declaration order: DetailView is 0 and the default, and iCloudPhotoView is 6.
    /// Inserting a member renumbers all that follow.
    /// </summary>
    public enum ViewEnum
    {
        /// <summary>
        /// 浏览详情
        /// </summary>
        DetailView,
        /// <summary>
        /// 历史
        /// </summary>
        HistoryView,
        /// <summary>
        /// 分享
        /// </summary>
        ShareView ,
        /// <summary>
        /// 搜索结果页面
        /// </summary>
        SearchResultView ,
        /// <summary>
        /// 收藏
        /// </summary>
        FavoriteView,
        /// <summary>
        /// icloud相册详情
        /// </summary>
        iCloudDetailView,
        /// <summary>
        /// icloud照片详情
        /// </summary>
        iCloudPhotoView
    }
}
