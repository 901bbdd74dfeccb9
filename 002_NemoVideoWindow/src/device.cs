/*
 * Small holder types for device and display data. Two wrappers around SDK media-device and monitor
 * records override ToString to return the record's name, so list controls show that name. Two
 * plain classes carry monitor size, primary-screen flag and DPI, and a CPU name with core and
 * logical-processor counts kept as strings.
 */
using System.Windows.Forms;
using System.Windows;
using NemoSDK;
using log4net;
using System.Security.Cryptography;
using System.Windows.Controls;

namespace NemoVideoWindow{
    class DevListItem
    {
        public SDKMediaDevInfo devinfo;
        public DevListItem(SDKMediaDevInfo di)
        {
            devinfo = di;
        }
        public override string ToString()
        {
            return devinfo.devName;
        }
    }
    class MonitorListItem
    {
        public SDKMonitorInfo devinfo;
        public MonitorListItem(SDKMonitorInfo di)
        {
            devinfo = di;
        }
        public override string ToString()
        {
            return devinfo.monitorName;
        }
    }
    class NemoMonitorInfo
    {
        public int width;
        public int height;
        public bool isPrimaryScreen;
        public uint dpi;
    }
    //在显示设备中获取cpu信息时使用
    class NemoCpuInfo
    {
        public string CPUName;
        public string NumberOfCores;
        public string NumberOfLogicalProcessors;
    }
}
