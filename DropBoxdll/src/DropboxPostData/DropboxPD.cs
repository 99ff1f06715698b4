/*
 * Builds the JSON request bodies for the Dropbox operations. Each method fills one DropBoxModel
 * object with the caller's paths or paging values plus fixed flags, then returns it serialized by
 * SerializerHelper. No HTTP happens here; the operation classes post these strings to the matching
 * DropboxUtilities URLs. Move and rename share one model and produce identical bodies, with the
 * rename's target path computed by the caller.
 */
using System;

namespace DropBoxdll.DropboxPostData
{
    /// <summary>
    /// HTTP Post request assembly
    /// </summary>
    public sealed class DropboxPD
    {
        /// <summary>
        /// File list query
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        public string SearchPostData(string fileId, int num)
        {
            // A single-level listing page: recursion, deleted items, media info and shared-member
            // flags are off, mounted folders are on, and limit caps the page size.
            var pmar = new DropBoxModel.DropboxSearchParm()
            {
                path = fileId,
                include_mounted_folders = true,
                include_deleted = false,
                include_media_info = false,
                recursive = false,
                include_has_explicit_shared_members = false,
                limit = num
            };
            return ToolHelper.Serializa.SerializerHelper.SerializerObject(pmar);
        }

        /// <summary>
        /// File traversal search
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string SearchTraverse(string fileId)
        {
            // The same single-level listing, but with media info and explicit shared-member flags
            // turned on and no limit; it serves both folder listing and get_metadata.
            var pmar = new DropBoxModel.DropboxSearchTraverse()
            {
                path = fileId,
                include_media_info = true,
                include_deleted = false,
                recursive = false,
                include_mounted_folders = true,
                include_has_explicit_shared_members = true,
            };
            return ToolHelper.Serializa.SerializerHelper.SerializerObject(pmar);
        }


        public string SearchPostDataContinue(string next_page_token)
        {
            // The continuation body holds only the cursor, so path and limit from the first call
            // are not resent.
            var pmar = new DropBoxModel.DropboxSearchParmContinue()
            {
                cursor = next_page_token
            };
            return ToolHelper.Serializa.SerializerHelper.SerializerObject(pmar);
        }
        /// <summary>
        /// Continuation of keyword query
        /// </summary>
        /// <param name="next_page_token"></param>
        /// <returns></returns>
        public string SearchTextPostDataContinue(string text, int limit, string next_page_token)
        {
            // path is always empty, so keyword search starts from the top folder. The page token
            // is parsed as the start offset, so "20" becomes 20, and a non-numeric token throws
            // FormatException.
            var pmar = new DropBoxModel.DropboxSearchTextParmContinue()
            {
                path = "",
                query = text,
                start = Int64.Parse(next_page_token),
                max_results = limit
            };
            return ToolHelper.Serializa.SerializerHelper.SerializerObject(pmar);
        }
        /// <summary>
        /// Created Folder Information
        /// </summary>
        /// <param name="newFilePath"></param>
        /// <returns></returns>
        public string CreatePostData(string newFilePath)
        {
            // autorename is false, so the request does not ask the server to rename the new folder
            // when its path is taken.
            var data = new DropBoxModel.DropBoxPath()
            {
                path = newFilePath,
                autorename = false,
            };
            return ToolHelper.Serializa.SerializerHelper.SerializerObject(data);
        }
        /// <summary>
        /// Copy folder post information
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public string CopyPostData(string from, string to)
        {
            // Source and destination are full paths; the caller has already joined the destination
            // folder and the name.
            var data = new DropBoxModel.DropBoxCopyModel()
            {
                from_path = from,
                to_path = to,
            };
            return ToolHelper.Serializa.SerializerHelper.SerializerObject(data);
        }
        /// <summary>
        /// Delete folder post information
        /// </summary>
        /// <param name="fileId"></param>
        /// <returns></returns>
        public string DeletePostData(string fileId)
        {
            var data = new DropBoxModel.DropBoxDeletepath()
            {
                path = fileId
            };
            // Only the path is sent; no other option is set for a single delete.
            return ToolHelper.Serializa.SerializerHelper.SerializerObject(data);
        }
        /// <summary>
        /// Move a folder and Post information
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="newParent"></param>
        /// <returns></returns>
        public string MovePostData(string fileId, string newParent)
        {
            // Ownership transfer, shared-folder moves and autorename are all false, so a move onto
            // an existing name does not ask the server to rename it.
            var data = new DropBoxModel.MoveDropBoxFileData()
            {
                from_path = fileId,
                to_path = newParent,
                allow_ownership_transfer = false,
                autorename = false,
                allow_shared_folder = false,
            };
            return ToolHelper.Serializa.SerializerHelper.SerializerObject(data);
        }
        /// <summary>
        /// Post rename information
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="newParent"></param>
        /// <returns></returns>
        public string RenamePostData(string fileId, string newParent)
        {
            // Identical to MovePostData; newParent here already holds the full renamed path, not a
            // parent folder.
            var data = new DropBoxModel.MoveDropBoxFileData()
            {
                from_path = fileId,
                to_path = newParent,
                allow_ownership_transfer = false,
                autorename = false,
                allow_shared_folder = false,
            };
            return ToolHelper.Serializa.SerializerHelper.SerializerObject(data);
        }
    }
}
