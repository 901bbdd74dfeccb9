/*
 * Hashes text with MD5 over its UTF-8 bytes and returns hex.
 */
using System.Security.Cryptography;
using System.Text;

namespace VellaLix.Service.Utils
{
    public class SignatureUtilsV2
    {
        /// <summary>
        /// MD5 of the UTF-8 text, as 32 lower-case hex characters.
        /// </summary>
        public static string GenerateStringMD5(string text)
        {
            // Null is hashed as empty text instead of throwing.
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
