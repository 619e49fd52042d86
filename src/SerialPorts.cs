/*
 * Lists the system's COM port names, then asks WMI for the Plug and Play devices whose names
 * contain "(COM". Each device's name, maker and device ID are copied to the port it names. If the
 * query fails, the failure is logged and the ports are still returned, with empty details.
 * LogCOMPorts writes the count and then one line for each port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace FlowInspector3
{
    /// <summary>
    /// The system's COM ports with what Windows knows of each (its device's name and maker).
    /// </summary>
    public static class SerialPorts
    {
        public class SerialPortInfo
        {
            /// <summary>For example "COM3".</summary>
            public string Name { get; set; }
            /// <summary>For example "USB Serial Port (COM3)"; empty where Windows has no device for the port.</summary>
            public string Description { get; set; } = "";
            public string Manufacturer { get; set; } = "";
            public string DeviceID { get; set; } = "";

            public override string ToString()
            {
                return Name + ": " + Description + ", " + Manufacturer + ", " + DeviceID;
            }
        }

        public static List<SerialPortInfo> GetSerialPortsInfo()
        {
            string ThisFuncName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            List<SerialPortInfo> ports = Utilities.COMPortsGetList().Select(p => new SerialPortInfo { Name = p }).ToList();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Name, Manufacturer, PNPDeviceID FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'"))
                using (ManagementObjectCollection devices = searcher.Get())
                {
                    foreach (ManagementBaseObject device in devices)
                    {
                        // A device may have no name; it then becomes "" and matches no port.
                        string name = device["Name"] as string ?? "";
                        // The parentheses are part of the match, so port COM1 does not pick up the
                        // device named "USB Serial Port (COM10)". Only the first port that matches
                        // is filled in.
                        SerialPortInfo port = ports.FirstOrDefault(p => name.Contains("(" + p.Name + ")"));
                        if (port != null)
                        {
                            port.Description = name;
                            port.Manufacturer = device["Manufacturer"] as string ?? "";
                            port.DeviceID = device["PNPDeviceID"] as string ?? "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogWarning(ThisFuncName, "Describing the COM Ports: " + ex.Message);
            }
            // Ports that no device named keep their empty Description, Manufacturer and DeviceID.
            return ports;
        }

        /// <summary>
        /// Reason is written into the heading line, which makes it clear why the list was logged.
        /// </summary>
        public static void LogCOMPorts(List<SerialPortInfo> Ports, string Reason)
        {
            LogFile.LogInfo("COM Ports (" + Reason + "): " + Ports.Count);
            foreach (SerialPortInfo port in Ports)
            {
                LogFile.LogInfo("    " + port);
            }
        }
    }
}
