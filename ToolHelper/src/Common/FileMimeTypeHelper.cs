namespace ToolHelper.Common
{
    /// <summary>
    /// 根据 MimeType 判断文件类型
    /// </summary>
    public class FileMimeTypeHelper
    {
        private static FileMimeTypeHelper _instence;

        /// <summary>
        /// Lazily created shared instance; the class holds no state.
        /// </summary>
        public static FileMimeTypeHelper GetInstence()
        {
            if (_instence == null)
            {
                _instence = new FileMimeTypeHelper();
            }
            return _instence;
        }

        public FileTypeEnum GetFileTypeEnum(string mimeType)
        {
            // Lowercased, so matching ignores case. Null mimeType throws.
            string type = mimeType.ToLower();
            // Prefix checks also accept values with parameters, e.g. "image/png; x=y".
            if (type.StartsWith("image/"))
            {
                return FileTypeEnum.Image;
            }
            if (type.StartsWith("video/"))
            {
                return FileTypeEnum.Video;
            }
            if (type.StartsWith("audio/"))
            {
                return FileTypeEnum.Audio;
            }
            // Exact matches: a type with parameters appended falls through to Other.
            if (type == "application/msword")
            {
                return FileTypeEnum.WORD;
            }
            if (type == "application/vnd.openxmlformats-officedocument.wordprocessingml.document")
            {
                return FileTypeEnum.DOCX;
            }
            if (type == "application/vnd.ms-excel")
            {
                return FileTypeEnum.XLS;
            }
            return FileTypeEnum.Other;
        }
    }
}
