using System;

namespace FlowInspector3
{
    /// <summary>
    /// An AG logger's data blocks as a .dlf1 file holds them (serialized as XML), each block
    /// paired with its own 16-bit checksum. ExportDate is the UTC time the settings were read.
    /// </summary>
    public class DLF1XMLImportExport
    {
        public DateTime ExportDate;
        public string FlowInspectorVersion;
        public byte[] MeterSettingsData;
        public UInt16 MeterSettingsChecksum;
        public byte[] FlowLogData;
        public UInt16 FlowLogChecksum;
    }
}
