using Microsoft.Win32;
using System.Net;

namespace FlowInspector3
{
    /// <summary>
    /// Facts about this computer for the state snapshot in the log.
    /// </summary>
    public static class ComputerInfo
    {
        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// Windows 10 and later keep the version numbers as DWORDs; earlier ones only as "6.3".
        /// </summary>
        public static uint WinMajorVersion
        {
            get
            {
                object major = GetLocalMachineValue(CurrentVersionKey, "CurrentMajorVersionNumber");
                return major is int ? (uint)(int)major : VersionPart(0);
            }
        }

        public static uint WinMinorVersion
        {
            get
            {
                object minor = GetLocalMachineValue(CurrentVersionKey, "CurrentMinorVersionNumber");
                return minor is int ? (uint)(int)minor : VersionPart(1);
            }
        }

        /// <summary>
        /// 1 on a server edition (ProductType ServerNT or LanmanNT), 0 on a workstation.
        /// </summary>
        public static uint IsServer
        {
            get
            {
                string productType = GetLocalMachineValue(@"SYSTEM\CurrentControlSet\Control\ProductOptions", "ProductType") as string;
                return (productType == "ServerNT" || productType == "LanmanNT") ? 1U : 0U;
            }
        }

        /// <summary>
        /// The IPv4 and IPv6 addresses of this host.
        /// </summary>
        public static IPAddress[] GetIPAddresses()
        {
            return Dns.GetHostAddresses(Dns.GetHostName());
        }

        private static uint VersionPart(int Part)
        {
            string[] parts = (GetLocalMachineValue(CurrentVersionKey, "CurrentVersion") as string ?? "").Split('.');
            return (parts.Length > Part && uint.TryParse(parts[Part], out uint value)) ? value : 0U;
        }

        private static object GetLocalMachineValue(string KeyName, string ValueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyName))
            {
                return key?.GetValue(ValueName);
            }
        }
    }
}
