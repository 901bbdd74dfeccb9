using System;
using System.Linq;

namespace VellaLix.Utils
{
    public class URLUtil
    {
        public static Uri httpUri(string host, string path, string query)
        {
            string url = string.Empty;
            if (host.IndexOf("//") == -1)
            {
                url = @"https://" + host + path;
            }
            else
            {
                url = host + path;
            }

            // A null or empty query adds nothing; otherwise it is joined with & if the URL already
            // holds ?, else with ?.
            if (query != null && query != "")
            {
                if (url.Contains("?"))
                {
                    url = url + "&" + query;
                }
                else
                {
                    url = url + "?" + query;
                }

            }

            return ResourceHelper.CreateUri(url);
        }
    }
}
