// Stand-in for WMI (System.Management), which this machine lacks: Mono's throws
// NotImplementedException. It holds only the members the program calls, and reads what Windows
// keeps in WMI from where Linux keeps it: the firmware data from the DMI files under
// /sys/class/dmi/id, the domain from /proc/sys/kernel/domainname. The environment variable
// WMI_STUB_ROOT names a folder that stands for "/" in those paths, so a run can give its own files.
// A missing file gives no value.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObject[] GetInstances()
        {
            return new[] { new ManagementObject(Wmi.Read(className)) };
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> values;

        /// <summary>
        /// An object path such as "Win32_ComputerSystem.Name='HOST'": the class before the dot.
        /// </summary>
        public ManagementObject(string path) : this(Wmi.Read(path.Split('.')[0]))
        {
        }

        internal ManagementObject(Dictionary<string, object> values)
        {
            this.values = values;
        }

        public object this[string propertyName] => values[propertyName];

        public IEnumerable<PropertyData> Properties => values.Select(value => new PropertyData(value.Key, value.Value));
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    internal static class Wmi
    {
        internal static Dictionary<string, object> Read(string className)
        {
            switch (className)
            {
                case "Win32_BIOS":
                    return new Dictionary<string, object>
                    {
                        { "Manufacturer", Dmi("bios_vendor") },
                        { "SMBIOSBIOSVersion", Dmi("bios_version") },
                        { "Version", Dmi("bios_version") },
                        { "ReleaseDate", Dmi("bios_date") },
                        { "SerialNumber", Dmi("product_serial") }
                    };
                case "Win32_BaseBoard":
                    return new Dictionary<string, object>
                    {
                        { "Manufacturer", Dmi("board_vendor") },
                        { "Product", Dmi("board_name") },
                        { "SerialNumber", Dmi("board_serial") },
                        { "Version", Dmi("board_version") }
                    };
                case "Win32_ComputerSystemProduct":
                    return new Dictionary<string, object>
                    {
                        { "IdentifyingNumber", Dmi("product_serial") },
                        { "Name", Dmi("product_name") },
                        { "UUID", Dmi("product_uuid") },
                        { "Vendor", Dmi("sys_vendor") }
                    };
                case "Win32_ComputerSystem":
                    var domain = ReadFile("proc/sys/kernel/domainname");
                    return new Dictionary<string, object>
                    {
                        { "Name", Environment.MachineName },
                        { "Domain", string.IsNullOrEmpty(domain) || domain == "(none)" ? null : domain }
                    };
                default:
                    throw new NotSupportedException("No such WMI class here: " + className);
            }
        }

        private static string Dmi(string name)
        {
            return ReadFile("sys/class/dmi/id/" + name);
        }

        private static string ReadFile(string path)
        {
            var file = Path.Combine(Environment.GetEnvironmentVariable("WMI_STUB_ROOT") ?? "/", path);
            return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
        }
    }
}
