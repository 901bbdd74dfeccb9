/*
 * Wraps the Uri constructor, which throws when the string is not a valid URI.
 */
using System;

namespace VellaLix.Utils
{
    public class ResourceHelper
    {
        public static Uri CreateUri(string uri)
        {
            return new Uri(uri);
        }
    }
}
