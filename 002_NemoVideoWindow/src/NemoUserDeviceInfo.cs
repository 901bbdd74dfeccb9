using System.Collections.Generic;

namespace NemoVideoWindow
{
    /// <summary>
    /// The machine and its media devices, written to the log at start.
    /// </summary>
    public class NemoUserDeviceInfo
    {
        public string osVersion;
        public string machineName;
        public int processorCount;
        public List<string> cameras = new List<string>();
        public List<string> microphones = new List<string>();
        public List<string> speakers = new List<string>();
    }
}
