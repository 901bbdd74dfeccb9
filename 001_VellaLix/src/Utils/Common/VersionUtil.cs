using System.Reflection;

namespace VellaLix.Utils.Common
{
    public class VersionUtil
    {
        /// <summary>
        /// The customer key of a customised build; empty for the standard build.
        /// </summary>
        public static string CustomerizedKey = string.Empty;

        /// <summary>
        /// The library's version, from its assembly (for example "1.0.0.0").
        /// </summary>
        public static string getSoftwareVersion()
        {
            return typeof(VersionUtil).Assembly.GetName().Version.ToString();
        }
    }
}
