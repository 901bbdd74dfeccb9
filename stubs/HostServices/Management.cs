// Stand-in for WMI (System.Management: ManagementClass, ManagementObjectCollection, ManagementObject),
// which works on Windows only. It answers the class Win32_NetworkAdapterConfiguration from this machine's
// real network adapters (System.Net.NetworkInformation), with the keys IPEnabled, IPAddress and MacAddress.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class ManagementClass : IDisposable
    {
        private readonly string mClassName;

        public ManagementClass(string className)
        {
            mClassName = className;
        }

        public ManagementObjectCollection GetInstances()
        {
            var objects = new List<ManagementObject>();
            // Any other class name gives an empty collection in this stub, where WMI returns the
            // instances of that class.
            if (mClassName == "Win32_NetworkAdapterConfiguration")
            {
                // The loopback interface is no network adapter, as on Windows.
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    string[] addresses = nic.GetIPProperties().UnicastAddresses
                        .Select(a => a.Address.ToString()).ToArray();
                    var values = new Dictionary<string, object>();
                    values["IPEnabled"] = nic.OperationalStatus == OperationalStatus.Up && addresses.Length > 0;
                    values["IPAddress"] = addresses;
                    values["MacAddress"] = string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
                    objects.Add(new ManagementObject(values));
                }
            }
            return new ManagementObjectCollection(objects);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> mObjects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            mObjects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return mObjects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : IDisposable
    {
        private readonly Dictionary<string, object> mValues;

        internal ManagementObject(Dictionary<string, object> values)
        {
            mValues = values;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                // A property name that is not set gives null in this stub, unlike WMI, which
                // throws a ManagementException for a property the class does not have.
                return mValues.TryGetValue(propertyName, out value) ? value : null;
            }
        }

        public void Dispose()
        {
        }
    }
}
