namespace CloudObject.Model
{
    /// <summary>
    /// 搜索类型
    /// </summary>
    public enum SearchTypeEnum
    {
        /// <summary>
        /// 无
        /// </summary>
        None,

        /// <summary>
        /// 视频
        /// </summary>
        Video,

        /// <summary>
        /// 文档
        /// </summary>
        Document,

        /// <summary>
        /// 相片
        /// </summary>
        Photo,

        /// <summary>
        /// 文件夹
        /// </summary>
        Folder,

        /// <summary>
        /// 音频
        /// </summary>
        Audio,

        /// <summary>
        /// 相册
        /// </summary>
        Albums,

        /// <summary>
        /// 全部
        /// </summary>
        All,

        /// <summary>
        /// 图片
        /// </summary>
        Picture,

        /// <summary>
        /// 音乐
        /// </summary>
        Music,

        /// <summary>
        /// 办公文档
        /// </summary>
        Offce
    }

    /// <summary>
    /// 搜索时间
    /// </summary>
    public enum SearchTimeEnum
    {
        /// <summary>
        /// 无
        /// </summary>
        None,

        /// <summary>
        /// 今天
        /// </summary>
        Tody,

        /// <summary>
        /// 昨天
        /// </summary>
        Yesterday,

        /// <summary>
        /// 最近7天
        /// </summary>
        Latest7,

        /// <summary>
        /// 最近30天
        /// </summary>
        Latest30,

        /// <summary>
        /// Members take values by position, so All is 5 and Month is 9; inserting or reordering
        /// changes every later value, so any stored or compared number depends on this order.
        /// </summary>
        All,

        ToDay,

        Yestday,

        Week,

        Month
    }
}
