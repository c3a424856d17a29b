// Stand-in for Windows Management Instrumentation (WMI), the Windows management service that
// no package registry serves for Linux and that Mono's System.Management does not implement.
// It answers "SELECT <properties or *> FROM <class> [WHERE <property> = <value>]" for the WMI
// classes the licensing library queries, with instances read from this Linux machine each time
// they are queried. Only the members that the library calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ObjectQuery
    {
        private string _queryString;

        public ObjectQuery(string queryString)
        {
            _queryString = queryString;
        }

        public string QueryString
        {
            get { return _queryString; }
        }
    }

    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string queryString)
            : base(queryString)
        {
        }
    }

    public class ManagementClass : IDisposable
    {
        private string _className;

        public ManagementClass(string className)
        {
            _className = className;
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(MachineInstances.Read(_className));
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher
    {
        private static readonly Regex QueryPattern = new Regex(
            @"^\s*SELECT\s+.+?\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*['""]?(.*?)['""]?)?\s*$",
            RegexOptions.IgnoreCase);

        private ObjectQuery _query;

        public ManagementObjectSearcher(string queryString)
            : this(new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(ObjectQuery query)
        {
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            Match match = QueryPattern.Match(_query.QueryString);
            // A query that does not match this pattern throws ArgumentException in this stub,
            // where WMI throws ManagementException. The property list after SELECT is ignored
            // here, so every property stays readable; WMI throws when code reads a property that
            // was not selected.
            if (!match.Success)
                throw new ArgumentException("Invalid query: " + _query.QueryString);

            string property = match.Groups[2].Value;
            List<ManagementObject> found = new List<ManagementObject>();
            foreach (ManagementObject mo in MachineInstances.Read(match.Groups[1].Value))
            {
                object value = mo[property];
                if (property.Length == 0 || (value != null &&
                    string.Equals(value.ToString(), match.Groups[3].Value, StringComparison.OrdinalIgnoreCase)))
                {
                    found.Add(mo);
                }
            }
            return new ManagementObjectCollection(found);
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private PropertyDataCollection _properties = new PropertyDataCollection();

        public object this[string propertyName]
        {
            get { return _properties[propertyName].Value; }
            internal set { _properties.Values[propertyName] = value; }
        }

        public PropertyDataCollection Properties
        {
            get { return _properties; }
        }
    }

    public class PropertyDataCollection
    {
        internal Dictionary<string, object> Values =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A property with nothing behind it on this machine has a null value.
        /// </summary>
        public PropertyData this[string propertyName]
        {
            get
            {
                object value;
                // Any name missing from the dictionary yields a null value here, even a name the
                // class never has. Real WMI throws ManagementException for a property name that is
                // not on the class.
                Values.TryGetValue(propertyName, out value);
                return new PropertyData(value);
            }
        }
    }

    public class PropertyData
    {
        private object _value;

        internal PropertyData(object value)
        {
            _value = value;
        }

        public object Value
        {
            get { return _value; }
        }
    }

    public sealed class ManagementDateTimeConverter
    {
        private const string DmtfFormat = "yyyyMMddHHmmss.ffffff";

        private ManagementDateTimeConverter()
        {
        }

        /// <summary>
        /// Parses DMTF text, yyyymmddHHMMSS.mmmmmm+UUU with the offset from UTC in minutes,
        /// into local time.
        /// </summary>
        public static DateTime ToDateTime(string dmtfDate)
        {
            DateTime time = DateTime.ParseExact(dmtfDate.Substring(0, 21), DmtfFormat, CultureInfo.InvariantCulture);
            int offset = int.Parse(dmtfDate.Substring(21), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            return DateTime.SpecifyKind(time.AddMinutes(-offset), DateTimeKind.Utc).ToLocalTime();
        }

        internal static string ToDmtfDateTime(DateTime localTime)
        {
            int offset = (int)TimeZone.CurrentTimeZone.GetUtcOffset(localTime).TotalMinutes;
            return localTime.ToString(DmtfFormat, CultureInfo.InvariantCulture) +
                (offset < 0 ? "-" : "+") + Math.Abs(offset).ToString("000", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Reads the instances of a WMI class from this machine.
    /// </summary>
    internal static class MachineInstances
    {
        private const string MachineIdFile = "/etc/machine-id";

        public static List<ManagementObject> Read(string className)
        {
            List<ManagementObject> instances = new List<ManagementObject>();
            ManagementObject mo;
            // A class name not listed below gives an empty list in this stub. WMI instead throws
            // ManagementException for an invalid class.
            switch (className)
            {
                case "Win32_ComputerSystem":
                    mo = new ManagementObject();
                    mo["Domain"] = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                    mo["Manufacturer"] = ReadText("/sys/class/dmi/id/sys_vendor");
                    mo["Model"] = ReadText("/sys/class/dmi/id/product_name");
                    mo["SystemType"] = Environment.Is64BitOperatingSystem ? "x64-based PC" : "X86-based PC";
                    instances.Add(mo);
                    break;
                case "Win32_OperatingSystem":
                    mo = new ManagementObject();
                    mo["OSLanguage"] = CultureInfo.InstalledUICulture.LCID;
                    if (File.Exists(MachineIdFile))
                        mo["InstallDate"] = ManagementDateTimeConverter.ToDmtfDateTime(File.GetLastWriteTime(MachineIdFile));
                    mo["SerialNumber"] = ReadText(MachineIdFile);
                    mo["SystemDevice"] = GetRootDevice();
                    mo["WindowsDirectory"] = null;
                    instances.Add(mo);
                    break;
                case "Win32_NetworkAdapterConfiguration":
                    foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                            continue;
                        mo = new ManagementObject();
                        mo["MACAddress"] = FormatMacAddress(nic.GetPhysicalAddress().GetAddressBytes());
                        mo["IPEnabled"] = nic.GetIPProperties().UnicastAddresses.Count > 0;
                        instances.Add(mo);
                    }
                    break;
                case "Win32_PhysicalMedia":
                    foreach (string disk in Directory.GetDirectories("/sys/block"))
                    {
                        string name = Path.GetFileName(disk);
                        if (name.StartsWith("loop") || name.StartsWith("ram"))
                            continue;
                        mo = new ManagementObject();
                        mo["SerialNumber"] = ReadText(disk + "/device/serial");
                        instances.Add(mo);
                    }
                    break;
            }
            return instances;
        }

        private static string ReadText(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
        }

        /// <summary>
        /// The device of the last mount on "/" in /proc/mounts, the one in effect.
        /// </summary>
        private static string GetRootDevice()
        {
            string device = null;
            foreach (string line in File.ReadAllLines("/proc/mounts"))
            {
                string[] fields = line.Split(' ');
                if (fields.Length > 1 && fields[1] == "/")
                    device = fields[0];
            }
            return device;
        }

        /// <summary>
        /// Writes a MAC address as WMI does, "00:1A:2B:3C:4D:5E"; null where there is none.
        /// </summary>
        private static string FormatMacAddress(byte[] address)
        {
            if (address.Length == 0)
                return null;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in address)
            {
                if (sb.Length > 0)
                    sb.Append(':');
                sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }
    }
}
