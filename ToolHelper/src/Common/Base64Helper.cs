using System;
using System.Text;

namespace ToolHelper.Common
{
    public class Base64Helper
    {
        /// <summary>
        /// Base64加密字符串，默认编码为UTF8
        /// </summary>
        /// <param name="source">待加密的字符串</param>
        /// <returns>加密以后的字符串</returns>
        public static string Base64Encode(string source)
        {
            return Base64Encode(Encoding.UTF8, source);
        }

        /// <summary>
        /// Base64加密字符串
        /// </summary>
        /// <param name="encodeType">编码方式</param>
        /// <param name="source">待加密的字符串</param>
        /// <returns>加密以后的字符串</returns>
        public static string Base64Encode(Encoding encodeType, string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return "";
            }
            string encode = string.Empty;
            byte[] bytes = encodeType.GetBytes(source);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = source;
            }
            return encode;
        }

        /// <summary>
        /// Base64解密字符串，默认编码为UTF8
        /// </summary>
        /// <param name="result">待解密的字符串</param>
        /// <returns>解密之后的结果</returns>
        public static string Base64Decode(string result)
        {
            return Base64Decode(Encoding.UTF8, result);
        }

        /// <summary>
        /// Base64解密字符串
        /// </summary>
        /// <param name="encodeType">编码方式</param>
        /// <param name="result">待解密的字符串</param>
        /// <returns>解密之后的结果</returns>
        public static string Base64Decode(Encoding encodeType, string result)
        {
            if (string.IsNullOrEmpty(result))
            {
                return "";
            }
            string decode = string.Empty;
            try
            {
                byte[] bytes = Convert.FromBase64String(result);
                decode = encodeType.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }
    }
}
