using System;
using System.Security.Cryptography;
using System.Text;

namespace VellaLix.Service.Utils
{
    public class AesEncryption
    {
        /// <summary>
        /// Mode: AES-ECB with PKCS#7 padding; the key is the UTF-8 bytes of the given string (a
        /// 32-character MD5 hex string gives AES-256); the cipher text is Base64; the result is UTF-8.
        /// </summary>
        public static string Decrypt(string cipherText, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                byte[] plain = aes.DecryptEcb(Convert.FromBase64String(cipherText), PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
