using System;
using System.Collections.Generic;
using System.Text;
using VellaLix.Module.RestAPI;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// HTTP请求。The verb is given by the subclass (HttpGet, HttpPost, HttpPut); the body is UTF-8 text.
    /// </summary>
    public abstract class HttpRequest : Request
    {
        public const string HEADER_CONTENT_TYPE = "Content-Type";
        public const string CONTENT_TYPE_JSON = "application/json";

        /// <summary>
        /// Gateway client credentials, set through RestAPI.SetAuthInfo.
        /// </summary>
        public static string ClientID { get; set; }
        public static string ClientSecret { get; set; }

        /// <summary>
        /// True when the server's ability answer turns the API gateway on.
        /// </summary>
        public static bool api_gateway = false;

        /// <summary>
        /// The token of the current login.
        /// </summary>
        public static Token TOKEN { get; set; }

        private byte[] mData = null;

        protected HttpRequest(Uri uri, string method)
        {
            Uri = uri;
            Method = method;
            Headers = new Dictionary<string, string>();
        }

        public Uri Uri { get; }

        public string Method { get; }

        public Dictionary<string, string> Headers { get; }

        public void setData(string data)
        {
            mData = data == null ? null : Encoding.UTF8.GetBytes(data);
        }

        public byte[] getData()
        {
            return mData;
        }

        public bool hasData()
        {
            return mData != null && mData.Length > 0;
        }
    }
}
