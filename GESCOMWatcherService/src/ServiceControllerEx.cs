using System;
using System.ServiceProcess;
using Microsoft.Win32;

namespace ServiceControllerExtended
{
    /// <summary>
    /// A ServiceController that can also change the start type of the installed service (the Start
    /// value of its key under HKLM\SYSTEM\CurrentControlSet\Services), which ServiceController cannot.
    /// </summary>
    public class ServiceControllerEx : ServiceController
    {
        public ServiceControllerEx(string serviceName) : base(serviceName)
        {
        }

        /// <summary>A ServiceStartMode name: "Automatic", "Manual" or "Disabled".</summary>
        public string StartupType
        {
            set
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + ServiceName, true))
                    key.SetValue("Start", (int)Enum.Parse(typeof(ServiceStartMode), value), RegistryValueKind.DWord);
            }
        }
    }
}
