/*
 * Holds one exported data set in memory: a block-version byte, an export date, identifying
 * strings, six byte blocks that each carry their own UInt16 checksum, a log text with a checksum,
 * and a UInt16 timestamp. The type has no behaviour beyond a ToString override that renders a
 * multi-line diagnostic dump. The dump shows the version, date, timestamp, and for each block its
 * checksum, hex contents and length. It leaves out the identifying strings and the log text
 * itself.
 */
using System;
using System.Linq;
using System.Text;

namespace FlowInspector3
{
    public class DLF2XMLImportExport
    {
        public byte DataBlockVersion;
        public DateTime ExportDate;
        public string FlowInspectorVersion;
        public string MeterNumber;
        public string MeterID;
        public string FirmwareVersion;
        /// <summary>
        /// Each byte block below is paired with the UInt16 field that follows it, which holds that
        /// block's checksum.
        /// </summary>
        public byte[] MeterSettingsData;
        public UInt16 MeterSettingsChecksum;
        public byte[] FirmwareVersionData;
        public UInt16 FirmwareVersionChecksum;
        public byte[] RTCIntervalData;
        public UInt16 RTCIntervalChecksum;
        public byte[] RTCStatusData;
        public UInt16 RTCStatusChecksum;
        public byte[] EventLogData;
        public UInt16 EventLogChecksum;
        public byte[] FlowLogData;
        public UInt16 FlowLogChecksum;
        public string LogText;
        public UInt16 LogTextChecksum;
        public UInt16 BinaryTimestamp;
        /// <summary>
        /// Fills the dump one line at a time in a fixed order, so every value is written before the
        /// next one is attempted.
        /// </summary>
        public override string ToString()
        {
            // The method name is captured only so that a logged error can identify where it came
            // from.
            string ExecutableName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            StringBuilder result = new StringBuilder("=== DLF2XMLImportExport ===" + "\n");
            try
            {
                result.Append("DataBlockVersion: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + "\n");
                result.Append(string.Format("ExportDate: {0}\n", ExportDate));
                result.Append(string.Format("Meter Settings Checksum: {0}\n", MeterSettingsChecksum));
                // Each block line is followed by a Length line that dereferences the array, so a
                // null block throws at that point rather than being shown as empty.
                result.Append("Meter Settings Hex: " + Utilities.ByteArrayToHexForDisplay(MeterSettingsData) + "\n");
                result.Append(string.Format("Meter Settings Length: {0}\n", MeterSettingsData.Length));
                result.Append(string.Format("Firmware Version Checksum: {0}\n", FirmwareVersionChecksum));
                result.Append("Firmware Version Hex: " + Utilities.ByteArrayToHexForDisplay(FirmwareVersionData) + "\n");
                result.Append(string.Format("Firmware Version Length: {0}\n", FirmwareVersionData.Length));
                result.Append(string.Format("RTC Interval Checksum: {0}\n", RTCIntervalChecksum));
                result.Append("RTC Interval Hex: " + Utilities.ByteArrayToHexForDisplay(RTCIntervalData) + "\n");
                result.Append(string.Format("RTC Interval Length: {0}\n", RTCIntervalData.Length));
                result.Append(string.Format("RTC Status Checksum: {0}\n", RTCStatusChecksum));
                result.Append("RTC Status Hex: " + Utilities.ByteArrayToHexForDisplay(RTCStatusData) + "\n");
                result.Append(string.Format("RTC Status Length: {0}\n", RTCStatusData.Length));
                result.Append(string.Format("Event Log Checksum: {0}\n", EventLogChecksum));
                result.Append("Event Log Hex: " + Utilities.ByteArrayToHexForDisplay(EventLogData) + "\n");
                result.Append(string.Format("Event Log Length: {0}\n", EventLogData.Length));
                result.Append(string.Format("Flow Log Checksum: {0}\n", FlowLogChecksum));
                result.Append("Flow Log Hex: " + Utilities.ByteArrayToHexForDisplay(FlowLogData) + "\n");
                result.Append(string.Format("Flow Log Length: {0}\n", FlowLogData.Length));
                result.Append(string.Format("LogText Checksum: {0}\n", LogTextChecksum));
                result.Append(string.Format("Binary Timestamp: {0}\n", BinaryTimestamp));
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a null block gives a partial dump
                // that stops at the failing line instead of failing the caller.
                LogFile.LogError(ExecutableName, ex, false, false, false);
            }
            // Returns whatever has been appended so far, including the header line, even when the
            // try block stopped early.
            return result.ToString();
        }
    }
}
