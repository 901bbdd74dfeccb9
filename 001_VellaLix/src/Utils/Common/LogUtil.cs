using System;
using System.Text;

namespace VellaLix.Utils.Common
{
    public class LogUtil
    {
        /// <summary>
        /// Log text that may hold account data is written Base64-encoded (UTF-8), not in plain form.
        /// </summary>
        public static string Base64Log(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
