using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// Facts about this machine. Each value is read from the system files where they exist, and is
    /// an empty string (never null) when it cannot be read.
    /// </summary>
    public class SysInfoUtil
    {
        private static string mSerial = null;

        /// <summary>
        /// The machine's own id (/etc/machine-id, else the DMI product uuid, else the host name).
        /// </summary>
        public static string getSystemSerial()
        {
            if (mSerial == null)
            {
                string serial = ReadFirstLine("/etc/machine-id");
                if (string.IsNullOrEmpty(serial))
                {
                    serial = ReadFirstLine("/sys/class/dmi/id/product_uuid");
                }
                mSerial = string.IsNullOrEmpty(serial) ? Environment.MachineName : serial;
            }
            return mSerial;
        }

        public static string getManufacturer()
        {
            return ReadFirstLine("/sys/class/dmi/id/sys_vendor");
        }

        public static string getModel()
        {
            return ReadFirstLine("/sys/class/dmi/id/product_name");
        }

        public static string getModelName()
        {
            return getModel();
        }

        public static string GetOsCaption()
        {
            return RuntimeInformation.OSDescription;
        }

        public static string GetOsVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// The total and available memory lines of /proc/meminfo.
        /// </summary>
        public static string GetMemoryInfo()
        {
            try
            {
                return string.Join("\n", File.ReadLines("/proc/meminfo")
                    .Where(l => l.StartsWith("MemTotal") || l.StartsWith("MemAvailable")));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                return File.Exists(path) ? (File.ReadLines(path).FirstOrDefault() ?? string.Empty).Trim() : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
