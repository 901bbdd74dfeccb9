using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VellaLix.Utils.Common
{
    public class PasswordProtection
    {
        /// <summary>
        /// A password meets the enhanced rule when it has at least 8 characters and holds both
        /// letters and digits.
        /// </summary>
        public static bool IsEnhancePassword(string password)
        {
            return !string.IsNullOrEmpty(password) && password.Length >= 8
                && password.Any(char.IsLetter) && password.Any(char.IsDigit);
        }

        /// <summary>
        /// Format: RSA with the server's public key as it sends it (Base64 X.509 SubjectPublicKeyInfo,
        /// PEM header lines allowed), PKCS#1 v1.5 padding over the UTF-8 password, Base64 output.
        /// </summary>
        public static string GetEncryptPwd(string password, string pubKey)
        {
            string base64Key = string.Concat(pubKey.Split('\n')
                .Select(l => l.Trim())
                .Where(l => !l.StartsWith("-----")));
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(base64Key), out _);
                byte[] cipher = rsa.Encrypt(Encoding.UTF8.GetBytes(password ?? string.Empty), RSAEncryptionPadding.Pkcs1);
                return Convert.ToBase64String(cipher);
            }
        }
    }
}
