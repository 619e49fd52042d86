using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;

namespace FlowInspector3
{
    /// <summary>
    /// The COM ports, and the bytes of the commands sent on them to the data loggers.
    /// </summary>
    public static partial class Utilities
    {
        #region COM Ports
        /// <summary>
        /// The system's COM ports by name, each once, COM2 before COM10.
        /// </summary>
        public static string[] COMPortsGetStringArray()
        {
            return SerialPort.GetPortNames().Distinct().OrderBy(p => p.Length).ThenBy(p => p).ToArray();
        }

        public static List<string> COMPortsGetList()
        {
            return COMPortsGetStringArray().ToList();
        }

        public static bool IsCOMPortValid(string COMPort)
        {
            return StringArrayInvariantContainsStringInvariant(COMPort, COMPortsGetStringArray(), out int _);
        }

        /// <summary>
        /// Opens the port (8 data bits, no parity, one stop bit: SerialPort's defaults).
        /// ErrorAccessingPort tells a port that exists but can't be had (in use, or failing) from
        /// one that isn't there.
        /// </summary>
        public static bool COMPortOpen(string COMPort, int BaudRate, ref SerialPort Port, out bool ErrorAccessingPort)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            ErrorAccessingPort = false;
            try
            {
                Port.PortName = COMPort;
                Port.BaudRate = BaudRate;
                Port.Open();
                return true;
            }
            catch (Exception ex)
            {
                ErrorAccessingPort = ex is UnauthorizedAccessException || ex is IOException;
                LogFile.LogWarning(ThisFuncName, "Opening " + COMPort + ": " + ex.Message);
                return false;
            }
        }

        public static void COMPortClose(ref SerialPort Port)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (Port != null && Port.IsOpen)
                {
                    Port.Close();
                }
                Port?.Dispose();
            }
            catch (Exception ex)
            {
                LogFile.LogWarning(ThisFuncName, "Closing " + Port.PortName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Moves Element, where the array holds it, to the front; the others keep their order.
        /// </summary>
        public static void MoveStringArrayElementToStartOfArray(ref string[] Array, string Element)
        {
            if (StringArrayInvariantContainsStringInvariant(Element, Array, out int index))
            {
                string found = Array[index];
                Array = new string[] { found }.Concat(Array.Where((s, i) => i != index)).ToArray();
            }
        }

        /// <summary>
        /// Whether ToSearch holds ToFind, compared in the invariant culture, and where.
        /// </summary>
        public static bool StringArrayInvariantContainsStringInvariant(string ToFind, string[] ToSearch, out int Index, bool IgnoreCase = true)
        {
            StringComparison comparison = IgnoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;
            Index = System.Array.FindIndex(ToSearch, s => string.Equals(s, ToFind, comparison));
            return Index >= 0;
        }
        #endregion

        #region Devices
        /// <summary>
        /// A meter type that is none of the known ones means the logger lost its setup: the
        /// operator is told it must be factory reset. A known type of another kind of meter is
        /// only not the one searched for.
        /// </summary>
        public static bool IsMeterTypeValidForTargetDeviceType(DeviceTypes DeviceType, string FoundIDType, byte[] FoundIDTypeBytes, string COMPort)
        {
            if (!StringArrayInvariantContainsStringInvariant(FoundIDType, Globals.MeterTypes_ValidAll, out int index))
            {
                Messages.ShowDeviceRequiresFactoryResetMeterTypeInvalid(DeviceType, FoundIDType, FoundIDTypeBytes, COMPort);
                return false;
            }
            string[] validForDevice = DeviceType == DeviceTypes.FT_DATA ? Globals.MeterTypes_FTValid
                : DeviceType == DeviceTypes.AG_NEW_DATA ? Globals.MeterTypes_AGValidVersion3 : new string[0];
            return StringArrayInvariantContainsStringInvariant(FoundIDType, validForDevice, out index);
        }

        public static void SetStatusTextForCommand(DeviceTypes Device, DeviceCommands Command)
        {
            string action;
            switch (Command)
            {
                case DeviceCommands.FT_DATA_GET_FIRMWARE_VERSION: action = "Reading Firmware Version"; break;
                case DeviceCommands.FT_DATA_GET_METER_SETTINGS:
                case DeviceCommands.AG_V2_DATA_GET_METER_SETTINGS: action = "Reading Meter Settings"; break;
                case DeviceCommands.FT_DATA_SET_METER_SETTINGS:
                case DeviceCommands.AG_V2_DATA_SET_METER_SETTINGS: action = "Writing Meter Settings"; break;
                case DeviceCommands.FT_DATA_GET_FLOWDATA_LOG:
                case DeviceCommands.AG_V2_DATA_GET_FLOWDATA_LOG: action = "Downloading Flow Log"; break;
                case DeviceCommands.FT_DATA_GET_EVENT_LOG: action = "Downloading Event Log"; break;
                case DeviceCommands.FT_DATA_SET_CLEAR_EVENT_LOG: action = "Clearing Event Log"; break;
                case DeviceCommands.FT_DATA_GET_RTC_UTC: action = "Reading Clock"; break;
                case DeviceCommands.FT_DATA_SET_RTC_UTC: action = "Setting Clock"; break;
                case DeviceCommands.FT_DATA_GET_RTC_TIMESTAMP_INTERVAL: action = "Reading Clock Check Interval"; break;
                case DeviceCommands.FT_DATA_SET_RTC_TIMESTAMP_INTERVAL: action = "Setting Clock Check Interval"; break;
                case DeviceCommands.FT_DATA_SET_ERASE_EEPROM: action = "Erasing Data Logger"; break;
                case DeviceCommands.FT_DATA_SET_RESET_PROCESSOR: action = "Restarting Data Logger"; break;
                default: action = Command.ToString(); break;
            }
            Globals.StatusAtomicText = action + ", " + GetLongDescriptionForDevice(Device) + " ..";
        }
        #endregion

        #region Command Bytes
        public static byte[] ByteArrayConcatenate(byte[] First, byte[] Second)
        {
            return First.Concat(Second).ToArray();
        }

        public static string ListBytesToHexForDisplay(List<byte> Source)
        {
            return ByteArrayToHexForDisplay(Source.ToArray());
        }

        /// <summary>
        /// The last two bytes become the Modbus CRC of all bytes before them.
        /// </summary>
        public static void ByteArrayReplaceLast2BytesWithModbusCRC(ref byte[] Bytes)
        {
            ushort crc = ByteArrayModbusCRCAsUShort(ByteArraySubarray(Bytes, 0, Bytes.Length - 2));
            ByteArrayCopyToPosition(UShortToByteArray(crc), ref Bytes, Bytes.Length - 2);
        }

        /// <summary>
        /// The clock is set to this computer's UTC time, in the 6 bytes from offset 5 that
        /// SixBytesToDateTime_Add2000ToYear reads back.
        /// </summary>
        public static void ByteArrayReplaceDataBytesForSettingFTRTC(ref byte[] Bytes)
        {
            DateTime now = DateTime.UtcNow;
            byte[] time = new byte[] { (byte)(now.Year - 2000), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second };
            ByteArrayCopyToPosition(time, ref Bytes, 5);
        }

        /// <summary>
        /// The settings the setup window built (FT and AG with RTC in FTMeterSettingsObject_ToSend,
        /// AG without RTC in AGMeterSettingsObject_ToSend), starting now: after the data block
        /// version for FT, after the length for AG.
        /// </summary>
        public static void ByteArrayReplaceDataBytesForSettingFTMeterSettings(DeviceTypes DeviceType, ref byte[] Bytes)
        {
            FTMeterSettingsWrite settings = DeviceType == DeviceTypes.AG_V2_DATA ? Globals.AGMeterSettingsObject_ToSend : Globals.FTMeterSettingsObject_ToSend;
            settings.UpdateDateTime(DeviceType, DateTime.UtcNow);
            ByteArrayCopyToPosition(settings.BytesFromData, ref Bytes, DeviceType == DeviceTypes.AG_V2_DATA ? 4 : 5);
        }
        #endregion
    }
}
