using System;
using System.Security.Cryptography;
using System.Text;
using ToolHelper.SysLog;

namespace ToolHelper.AESManager
{
    /// <summary>
    /// AES-256 加解密（产品固定密钥，CBC/PKCS7，Base64 密文）
    /// </summary>
    public static class AESTool
    {
        /// <summary>
        /// Key must be exactly 32 bytes and IV exactly 16 bytes after UTF-8 encoding, or setting
        /// them in Create throws. Changing either makes all earlier ciphertext undecryptable.
        /// </summary>
        private static readonly byte[] key = Encoding.UTF8.GetBytes("iMobie@AnyTrans#ForCloud$2019Key");
        private static readonly byte[] iv = Encoding.UTF8.GetBytes("ATC@iMobie#IV016");

        /// <summary>
        /// 加密
        /// </summary>
        public static string AES256Encrypt(string plainText)
        {
            // Null plainText throws here; only decryption catches errors.
            using (Aes aes = Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 解密，失败返回空字符串
        /// </summary>
        public static string AES256Decrypt(string cipherText)
        {
            // Bad Base64, a wrong key or bad padding all end in the catch, so "" can mean either
            // failure or an empty plaintext.
            try
            {
                using (Aes aes = Create())
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] data = Convert.FromBase64String(cipherText);
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("AES256Decrypt exception:" + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Each call builds a new Aes object with the same key and IV, so equal plaintexts always
        /// give equal ciphertexts.
        /// </summary>
        private static Aes Create()
        {
            Aes aes = Aes.Create();
            aes.KeySize = 256;
            aes.Key = key;
            aes.IV = iv;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }
    }
}
