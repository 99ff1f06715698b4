namespace PClouddll.PCloudUrl
{
    /// <summary>
    /// Builds request URLs only, all over https to the one API host; callers add the Authorization
    /// header themselves.
    /// </summary>
    public sealed class PCloudUtilities
    {
        private string HOST = "api.pcloud.com";



        /// <summary>
        /// 获取用户信息（容量）
        /// </summary>
        /// <returns></returns>
        public string UserInfoUrl()
        {
            return string.Format("https://{0}/userinfo", HOST);
        }
        #region file operation
        /// <summary>
        /// 文件、文件夹 搜索 
        /// </summary>
        /// <returns></returns>
        public string SearchUrl()
        {
            // No folder parameter is attached here; the caller supplies it.
            return string.Format("https://{0}/listfolder", HOST);
        }
        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <returns></returns>
        public string CreateUrl()
        {
            return string.Format("https://{0}/createfolder", HOST);
        }
        /// <summary>
        /// 重命名文件夹
        /// </summary>
        /// <param name="folderid"></param>
        /// <param name="toname"></param>
        /// <returns></returns>
        public string RenameFolderUrl(string folderid, string toname)
        {
            // Only the new name is escaped, since it can hold spaces or reserved characters; the
            // id is inserted as given.
            return string.Format("https://{0}/renamefolder?folderid={1}&toname={2}", HOST, folderid, System.Uri.EscapeDataString(toname));
        }
        /// <summary>
        /// 重命名文件
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="toname"></param>
        /// <returns></returns>
        public string RenameFileUrl(string fileid, string toname)
        {
            return string.Format("https://{0}/renamefile?fileid={1}&toname={2}", HOST, fileid, System.Uri.EscapeDataString(toname));
        }
        /// <summary>
        /// 移动文件夹
        /// </summary>
        /// <param name="folderid"></param>
        /// <param name="desid"></param>
        /// <returns></returns>
        public string MoveFolderUrl(string folderid, string desid)
        {
            // A folder move reuses renamefolder, passing tofolderid in place of toname.
            return string.Format("https://{0}/renamefolder?folderid={1}&tofolderid={2}", HOST, folderid, desid);
        }
        /// <summary>
        /// 移动文件
        /// </summary>
        /// <param name="fileid"></param>
        /// <param name="desid"></param>
        /// <returns></returns>
        public string MoveFileUrl(string fileid, string desid)
        {
            // A file move is likewise a renamefile call with tofolderid.
            return string.Format("https://{0}/renamefile?fileid={1}&tofolderid={2}", HOST, fileid, desid);
        }
        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <returns></returns>
        public string DeleteFolderUrl()
        {
            // Returns the bare endpoint; the caller must append the id query. This endpoint also
            // removes the folder's contents.
            return string.Format("https://{0}/deletefolderrecursive", HOST);
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <returns></returns>
        public string DeleteFileUrl()
        {
            return string.Format("https://{0}/deletefile", HOST);
        }
        /// <summary>
        ///  下载
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        public string DownloadFileUrl(string fileid)
        {
            // The response to this call is read into GetDownUrlModel.
            return string.Format("https://{0}/getfilelink?fileid={1}&forcedownload=1", HOST, fileid);
        }
        /// <summary>
        /// 上传
        /// </summary>
        /// <returns></returns>
        public string UploadUrl()
        {
            // renameifexists=1 gives a clashing upload a new name instead of replacing the
            // existing file.
            return string.Format("https://{0}/uploadfile?renameifexists=1", HOST);
        }
        /// <summary>
        /// copy文件或文件夹
        /// </summary>
        /// <param name="src">要拷贝文件ID</param>
        /// <param name="des">要拷贝到的文件夹ID</param>
        /// <param name="is_folder">是否文件夹</param>
        /// <returns></returns>
        public string CopyFile(string src, string des, bool is_folder)
        {
            string url = "";
            // The flag picks both the endpoint and the source parameter name: folderid for
            // copyfolder, fileid for copyfile.
            if (is_folder)
            {
                url = string.Format("https://{0}/copyfolder?folderid={1}&tofolderid={2}", HOST, src, des);
            }
            else
            {
                url = string.Format("https://{0}/copyfile?fileid={1}&tofolderid={2}", HOST, src, des);
            }
            return url;
        }
        #endregion
        /// <summary>
        /// 获取缩略图
        /// </summary>
        /// <param name="fileid">文件ID</param>
        /// <param name="size">尺寸</param>
        /// <returns></returns>
        public string PcloudGetThumbnail(string fileid, string size)
        {
            // size is passed as given, in the "WxH" form built by the caller, such as "120x90".
            return string.Format("https://{0}/getthumb?fileid={1}&size={2}", HOST, fileid, size);
        }
    }
}
