using System.IO;
using Claunia.PropertyList;

namespace ToolHelper.Plist
{
    /// <summary>
    /// plist 文件读写
    /// </summary>
    public static class PListReadWrite
    {
        /// <summary>
        /// 读取 plist（XML 或二进制），字典返回 Dictionary&lt;string, object&gt;
        /// </summary>
        public static object readPlist(string filePath)
        {
            // Parse detects the file format itself. ToObject turns NS types into plain .NET values
            // such as strings, arrays and dictionaries.
            return PropertyListParser.Parse(new FileInfo(filePath)).ToObject();
        }

        /// <summary>
        /// 以二进制 plist 写入文件
        /// </summary>
        public static void writeBinary(object value, string filePath)
        {
            // Always writes binary format, whatever format the file was read in.
            PropertyListParser.SaveAsBinary(NSObject.Wrap(value), new FileInfo(filePath));
        }
    }
}
