using System;

namespace DropBoxdll.DropboxUrl
{
    /// <summary>
    /// URL session tool class
    /// </summary>
    public sealed class DropboxUtilities
    {
        private string HOST = "api.dropboxapi.com";
        private string PATH = "/2";
        /// <summary>
        /// File list query - the standard way
        /// </summary>
        /// <returns></returns>
        public string SearchUrl()
        {
            return string.Format("https://{0}{1}/files/list_folder", this.HOST, this.PATH);
        }
        /// <summary>
        /// Continue querying the file list
        /// </summary>
        /// <returns></returns>
        public string SearchUrlContinue()
        {
            return string.Format("https://{0}{1}/files/list_folder/continue", this.HOST, this.PATH);
        }
        /// <summary>
        /// File keyword query
        /// </summary>
        /// <returns></returns>
        public string SearchTextUrl()
        {
            return string.Format("https://{0}{1}/files/search", this.HOST, this.PATH);
        }

        /// <summary>
        /// File details query
        /// </summary>
        /// <returns></returns>
        public string SearchFileInfo()
        {
            return string.Format("https://{0}{1}/files/get_metadata", this.HOST, this.PATH);
        }
        /// <summary>
        /// Create a folder
        /// </summary>
        /// <returns></returns>
        public string CreateUrl()
        {
            return string.Format("https://{0}{1}/files/create_folder_v2", this.HOST, this.PATH);
        }
        /// <summary>
        /// Copy documents and folders
        /// </summary>
        /// <returns></returns>
        public string CopyUrl()
        {
            return string.Format("https://{0}{1}/files/copy_v2", this.HOST, this.PATH);
        }
        /// <summary>
        /// Delete folder
        /// </summary>
        /// <returns></returns>
        public string DeleteUrl()
        {
            return string.Format("https://{0}{1}/files/delete_v2", this.HOST, this.PATH);
        }
        /// <summary>
        /// Move folder
        /// </summary>
        /// <returns></returns>
        public string MoveUrl()
        {
            return string.Format("https://{0}{1}/files/move_v2", this.HOST, this.PATH);
        }
        /// <summary>
        /// Rename Folder
        /// </summary>
        /// <returns></returns>
        public string RenameUrl()
        {
            // Same endpoint as MoveUrl, because a rename is a move to a new path.
            return string.Format("https://{0}{1}/files/move_v2", this.HOST, this.PATH);
        }
        /// <summary>
        /// Query user space
        /// </summary>
        /// <returns></returns>
        public string UserSpaceUrl()
        {
            return string.Format("https://{0}{1}/users/get_space_usage", this.HOST, this.PATH);
        }
        /// <summary>
        /// Query user information
        /// </summary>
        /// <returns></returns>
        public string UserAccountUrl()
        {
            return string.Format("https://{0}{1}/users/get_current_account", this.HOST, this.PATH);
        }
        /// <summary>
        /// Download document path
        /// </summary>
        /// <returns></returns>
        public string DownloadUrl()
        {
            // This is fixed to the content host and does not use HOST.
            return "https://content.dropboxapi.com/2/files/download";
        }
        /// <summary>
        /// Uploading large files
        /// </summary>
        /// <returns></returns>
        public string UploadUrl()
        {
            string h = "content.dropboxapi.com";
            return String.Format("https://{0}{1}/files/upload_session", h, PATH);
        }
        /// <summary>
        /// Uploading small files
        /// </summary>
        /// <returns></returns>
        public string UploaSmalldUrl()
        {
            string h = "content.dropboxapi.com";
            // Single-request upload, used instead of the session endpoints.
            return String.Format("https://{0}{1}/files/upload", h, PATH);
        }
        /// <summary>
        /// Thumbnail resources
        /// </summary>
        /// <returns></returns>
        public string ThumbUrl()
        {
            return string.Format("https://content.dropboxapi.com/2/files/get_thumbnail");
        }
        /// <summary>
        /// Preview resources
        /// </summary>
        /// <returns></returns>
        public string GetPriview()
        {
            return string.Format("https://content.dropboxapi.com/2/files/get_preview");
        }
    }
}
