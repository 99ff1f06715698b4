using System.IO;

namespace ToolHelper.FileNameTools
{
    /// <summary>
    /// 文件名处理
    /// </summary>
    public static class FileNameTool
    {
        /// <summary>
        /// Both separators are accepted, so Windows paths and URL-style paths split the same way.
        /// </summary>
        private static readonly char[] separators = { '\\', '/' };

        /// <summary>
        /// 把文件名中的非法字符替换为下划线
        /// </summary>
        public static string GetValidFileName(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                // Null and empty input are returned unchanged, so null passes through.
                return fileName;
            }
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c, '_');
            }
            return fileName;
        }

        /// <summary>
        /// 获取扩展名（不带点，小写）
        /// </summary>
        public static string GetFileExtension(string fileName)
        {
            string name = GetPathInFileName(fileName);
            int index = name.LastIndexOf('.');
            // 'a.tar.gz' gives 'gz'. A name without a dot, or a path ending in a separator, gives
            // an empty string.
            return index < 0 ? "" : name.Substring(index + 1).ToLower();
        }

        /// <summary>
        /// 从路径中取出文件名
        /// </summary>
        public static string GetPathInFileName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            // LastIndexOfAny returns -1 when there is no separator, so the +1 keeps the whole
            // string.
            return path.Substring(path.LastIndexOfAny(separators) + 1);
        }
    }
}
