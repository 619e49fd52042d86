using System;
using System.Linq;

namespace FlowInspector3
{
    /// <summary>
    /// The data loggers' commands, the ports they were last found on and the meter types they may
    /// report.
    /// </summary>
    public static partial class Globals
    {
        #region Serial Commands
        // An FT (and AG with RTC) message is: the command byte, 3 bytes of length (big-endian, the
        // bytes between the length and the CRC), the data block version and data where there are
        // any, and the Modbus CRC of all bytes before it, low byte first. The logger answers with
        // STX, the command, ACK (0x06) and ETX, then either the same message form with its data
        // (a read), the same 4 bytes with COMMAND COMPLETE (0x09) (a write), or nothing more (a
        // reset). Even command bytes write, odd ones read; READ_FLOW_LOG (0x23) and READ_EVENT_LOG
        // (0x25) are the values the logger records in its event log (MeterActionEventIDs). The code
        // fixes only those and the clock's 0x26/0x27: the other command bytes are chosen values.
        public static byte[] ByteArraySetFTMeterSettings = Utilities.ByteArrayConcatenate(new byte[] { 0x20, 0x00, 0x00, 0x20, 0x01 }, new byte[31 + 2]);
        public static byte[] ByteArrayGetFTMeterSettings = new byte[] { 0x21, 0x00, 0x00, 0x00, 0x0A, 0x18 };
        public static byte[] ByteArraySetFTClearEEPROM = new byte[] { 0x22, 0x00, 0x00, 0x00, 0x0A, 0x5C };
        public static byte[] ByteArrayGetFTDataLog = new byte[] { 0x23, 0x00, 0x00, 0x00, 0x0B, 0xA0 };
        public static byte[] ByteArraySetFTClearEventLog = new byte[] { 0x24, 0x00, 0x00, 0x00, 0x0A, 0xD4 };
        public static byte[] ByteArrayGetFTEventLog = new byte[] { 0x25, 0x00, 0x00, 0x00, 0x0B, 0x28 };
        public static byte[] ByteArraySetFTRTCUTC = new byte[] { 0x26, 0x00, 0x00, 0x07, 0x01, 0, 0, 0, 0, 0, 0, 0x00, 0x00 };
        public static byte[] ByteArrayGetFTRTCUTC = new byte[] { 0x27, 0x00, 0x00, 0x00, 0x0A, 0x90 };
        public static byte[] ByteArraySetFTRTCCheckInterval = new byte[] { 0x28, 0x00, 0x00, 0x02, 0x01, 0, 0x00, 0x00 };
        public static byte[] ByteArrayGetFTRTCCheckInterval = new byte[] { 0x29, 0x00, 0x00, 0x00, 0x08, 0x78 };
        public static byte[] ByteArraySetFTResetProcessor = new byte[] { 0x2A, 0x00, 0x00, 0x00, 0x08, 0x3C };
        public static byte[] ByteArrayGetFTFirmwareVersion = new byte[] { 0x2B, 0x00, 0x00, 0x00, 0x09, 0xC0 };

        // An AG (without RTC) message is the command byte, 3 bytes of data length and the data,
        // without a CRC. The logger echoes the command, the length and its data; the flow log ends
        // with the marker 0x5A. The settings it is sent are the 31 bytes of FTMeterSettingsWrite.
        public static byte[] ByteArraySetAGMeterSettings = Utilities.ByteArrayConcatenate(new byte[] { 0x11, 0x00, 0x00, 0x1F }, new byte[31]);
        public static byte[] ByteArrayGetAGMeterSettings = new byte[] { 0x12, 0x00, 0x00, 0x00 };
        public static byte[] ByteArrayGetAGDataLog = new byte[] { 0x13, 0x00, 0x00, 0x00 };

        /// <summary>The wait before a command is sent again after a reply that failed.</summary>
        public static int FTSerialCommandRetryDelayBeforeCommandMilliseconds = 250;

        /// <summary>When the last command's bytes went out; the settings and clock replies are read as of then.</summary>
        public static DateTime SerialCommandSentAtLocal = new DateTime(0);
        public static DateTime SerialCommandSentAtUTC = new DateTime(0);

        /// <summary>Set while the expert check sends every command: a failed command then asks no retry.</summary>
        public static bool TestingAllCommands = false;
        #endregion

        #region COM Ports and Meter Types
        /// <summary>The port each kind of logger was last found on; it is tried first next time.</summary>
        public static string LastCOMPort_FT_Data = "";
        public static string LastCOMPort_AG_V3_Data = "";
        public static string LastCOMPort_AG_V2_Data = "";

        // The two-character meter types the loggers report (IDType2): "IM" for the AG without
        // RTC (the code names it), and for the others values chosen from the model names of
        // MeterTypeFromIDUshort, which a real logger's own types must replace.
        public static string[] MeterTypes_AGValidVersion3 = new string[] { "A9", "A3" };
        public static string[] MeterTypes_FTValid = new string[] { "F3", "F4", "F5" };
        public static string[] MeterTypes_ValidAll = new string[] { "IM" }.Concat(MeterTypes_AGValidVersion3).Concat(MeterTypes_FTValid).ToArray();
        #endregion
    }
}
