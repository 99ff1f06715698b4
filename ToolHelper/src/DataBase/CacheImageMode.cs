/*
 * Holds one image-cache record: a numeric cache id plus image name, file id and type strings,
 * which start as empty strings rather than null. It only carries values and has no behaviour of
 * its own.
 */
using System;

namespace ToolHelper.DataBase
{
    public class CacheImageMode
    {
        private int _cacheId;
        private string _imageName = "";
        private string _fileId = "";
        private string _type = "";
        public CacheImageMode()
        {

        }
        /// <summary>
        /// Numeric key of the record; it stays 0 until a caller sets it.
        /// </summary>
        public int CacheId
        {
            get { return _cacheId; }
            set { _cacheId = value; }
        }

        /// <summary>
        /// 图片的缓存名称
        /// </summary>
        public String ImageName
        {
            get { return _imageName; }
            set { _imageName = value; }
        }

        /// <summary>
        /// 文件ID
        /// </summary>
        public String FileId
        {
            get { return _fileId; }
            set { _fileId = value; }
        }

        /// <summary>
        /// 类型
        /// </summary>
        public String Type
        {
            get { return _type; }
            set { _type = value; }
        }
    }
}
