/*
 * Carries the options for a share as plain properties with defaults. The drive, path, expiry and
 * album ids start as empty strings, Public starts as true, Is_folder as false, and Max_download as
 * -1.
 */
namespace CloudManagerment.Model
{
    public class ShareEntity
    {
        /// <summary>
        /// The string fields start empty rather than null, so they read as empty unless a caller
        /// assigns null.
        /// </summary>
        private string _drive_id = "";
        public string Drive_id
        {
            get { return _drive_id; }
            set { _drive_id = value; }
        }
        private string _path_id = "";
        public string Path_id
        {
            get { return _path_id; }
            set { _path_id = value; }
        }
        private bool _is_folder;
        public bool Is_folder
        {
            get { return _is_folder; }
            set { _is_folder = value; }
        }
        /// <summary>
        /// Max_download starts at -1, so an entity left unchanged carries -1 rather than 0.
        /// </summary>
        private int _max_download = -1;
        public int Max_download
        {
            get { return _max_download; }
            set { _max_download = value; }
        }
        private string _expire_at = "";
        public string Expire_at
        {
            get { return _expire_at; }
            set { _expire_at = value; }
        }
        private bool _public = true;
        public bool Public
        {
            get { return _public; }
            set { _public = value; }
        }
        private string _album_id = "";
        public string Album_id
        {
            get { return _album_id; }
            set { _album_id = value; }
        }
    }
}
