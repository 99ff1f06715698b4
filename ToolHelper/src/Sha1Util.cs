using System;
using System.IO;
using System.Security.Cryptography;

namespace ToolHelper
{
    /// <summary>
    /// 文件 SHA1 摘要
    /// </summary>
    public static class Sha1Util
    {
        /// <summary>
        /// 文件的 SHA1，Base64 编码（用于 Digest: sha=...）
        /// </summary>
        public static string ComputeFileSha1Md5(string filePath)
        {
            using (SHA1 sha1 = SHA1.Create())
            using (FileStream stream = File.OpenRead(filePath))
            {
                // Returns the Base64 form of the 20-byte digest, 28 characters long. The hash
                // reads the stream in pieces, so the file is not loaded whole.
                return Convert.ToBase64String(sha1.ComputeHash(stream));
            }
        }
    }
}
