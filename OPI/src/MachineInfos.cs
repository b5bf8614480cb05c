using System;
using System.IO;
using System.Linq;
using System.Management;
using Microsoft.Win32;

namespace OPI
{
    /// <summary>
    /// Machine identifiers for licence activation (CPU + disk, or Windows product id + machine name).
    /// Windows answers through the registry and WMI; elsewhere the nearest Linux equivalents are read
    /// (/proc/cpuinfo, /etc/machine-id), so the IDs differ from the Windows ones.
    /// </summary>
    public static class MachineInfos
    {
        private static bool IsWindows { get { return Environment.OSVersion.Platform == PlatformID.Win32NT; } }

        public static string GetMachineName() { return Environment.MachineName; }

        public static string GetProductId()
        {
            if (IsWindows)
                return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductId", "") as string;
            return MachineId();
        }

        public static string GetCPUId()
        {
            if (IsWindows) return Wmi("select ProcessorId from Win32_Processor", "ProcessorId");
            var keys = new[] { "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU variant", "CPU part", "CPU revision" };
            var lines = File.ReadAllLines("/proc/cpuinfo").TakeWhile(l => l.Trim() != "");
            return string.Join("-", lines.Where(l => keys.Contains(l.Split(':')[0].Trim())).Select(l => l.Split(':')[1].Trim()));
        }

        public static string GetVolumeSerial()
        {
            if (IsWindows) return Wmi("select VolumeSerialNumber from Win32_LogicalDisk where DeviceID='C:'", "VolumeSerialNumber");
            return MachineId().Substring(0, 8).ToUpperInvariant();
        }

        private static string MachineId() { return File.ReadAllText("/etc/machine-id").Trim(); }

        private static string Wmi(string query, string property)
        {
            using (var searcher = new ManagementObjectSearcher(query))
                foreach (ManagementObject item in searcher.Get())
                    return Convert.ToString(item[property]);
            return "";
        }
    }
}
