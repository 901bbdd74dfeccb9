/*
 * Fills in the processor name, clock speed and core count from /proc/cpuinfo when that file
 * exists. Otherwise, or after any exception, the fields keep their defaults: an empty name, a
 * clock of 0, and both counts equal to Environment.ProcessorCount.
 */
using System;
using System.IO;
using System.Linq;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The processor of this machine, read from /proc/cpuinfo where it exists.
    /// </summary>
    public class CPUSpec
    {
        public string CPU_Name = string.Empty;
        public int CPU_MaxClockSpeed = 0;
        public int CPU_NumberOfCores = Environment.ProcessorCount;
        /// <summary>
        /// The "cpu cores" line replaces only CPU_NumberOfCores; this logical count is never
        /// overwritten.
        /// </summary>
        public int CPU_NumberOfLogicalProcessors = Environment.ProcessorCount;

        public CPUSpec()
        {
            try
            {
                if (!File.Exists("/proc/cpuinfo"))
                {
                    return;
                }
                var lines = File.ReadAllLines("/proc/cpuinfo");
                CPU_Name = Value(lines, "model name") ?? string.Empty;
                double mhz;
                // Invariant culture makes "2400.000" parse as 2400.0 whatever the machine's
                // locale; the cast then truncates, so 2399.998 becomes 2399.
                if (double.TryParse(Value(lines, "cpu MHz"), System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out mhz))
                {
                    CPU_MaxClockSpeed = (int)mhz;
                }
                int cores;
                if (int.TryParse(Value(lines, "cpu cores"), out cores))
                {
                    CPU_NumberOfCores = cores;
                }
            }
            catch (Exception)
            {
            }
        }

        private static string Value(string[] lines, string key)
        {
            // Only the first matching line counts, so on a machine with several processors the
            // first processor's values win; StartsWith also matches longer keys that begin with
            // key.
            string line = lines.FirstOrDefault(l => l.StartsWith(key));
            // On a line with no colon, IndexOf gives -1, plus 1 gives 0, so the whole line comes
            // back trimmed.
            return line == null ? null : line.Substring(line.IndexOf(':') + 1).Trim();
        }
    }
}
