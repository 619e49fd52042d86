/*
 * Reads a saved data file from XML into a DLF2XMLImportExport or DLF1XMLImportExport object and
 * hands it back only if it passes the checks. Both paths read the file through Read. Each listed
 * block is then hashed with Utilities.GetDLFBlockChecksum and compared with the checksum stored
 * beside it. The DLF2 path also checks its data block version through DLFHeader_Create_DBV1 before
 * any checksum. Every refusal goes through Refuse, which appends one message to the shared
 * Globals.FileOpen_Errors list, logs that same entry as a warning and returns false.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace FlowInspector3
{
    /// <summary>
    /// Reads a .dlf1 or .dlf2 file into its class. A file that doesn't read as that class, has an
    /// unsupported data block version, or holds a block that differs from the checksum stored with
    /// it is refused: the class passed in is then left as it was, and the reason is added to
    /// Globals.FileOpen_Errors.
    /// </summary>
    public class XMLImporter
    {
        /// <summary>
        /// The result is built in a local and assigned to Importer only as the last step, so after
        /// a refused file the caller's object is untouched; the refusal test relies on its
        /// FlowLogData still being null.
        /// </summary>
        public bool ImportDLF2FileToClassObject(string FilePath, ref DLF2XMLImportExport Importer)
        {
            DLF2XMLImportExport imported = Read<DLF2XMLImportExport>(FilePath);
            // Read has already recorded the reason before returning null, so nothing more is added
            // here.
            if (imported == null)
            {
                return false;
            }
            // The version is checked before the checksums, so a file with an unsupported version
            // is reported for that alone, even if its blocks would also mismatch.
            if (!new DLFHeader_Create_DBV1(imported.DataBlockVersion).Valid)
            {
                return Refuse(FilePath, "its Data Block Version " + Utilities.ByteToHexForDisplay(imported.DataBlockVersion) + " is not supported");
            }
            // The first mismatch ends the check, so a refusal names one block only, the earliest
            // in this order. LogText is stored as a string; Utilities.StringToByteArray turns it
            // into bytes before its checksum is taken, and a null text is treated as empty.
            if (!ChecksumsMatch(FilePath,
                                ("Meter Settings", imported.MeterSettingsData, imported.MeterSettingsChecksum),
                                ("Firmware Version", imported.FirmwareVersionData, imported.FirmwareVersionChecksum),
                                ("RTC Interval", imported.RTCIntervalData, imported.RTCIntervalChecksum),
                                ("RTC Status", imported.RTCStatusData, imported.RTCStatusChecksum),
                                ("Event Log", imported.EventLogData, imported.EventLogChecksum),
                                ("Flow Log", imported.FlowLogData, imported.FlowLogChecksum),
                                ("Log Text", Utilities.StringToByteArray(imported.LogText ?? ""), imported.LogTextChecksum)))
            {
                return false;
            }
            Importer = imported;
            return true;
        }

        public bool ImportDLF1FileToClassObject(string FilePath, ref DLF1XMLImportExport Importer)
        {
            DLF1XMLImportExport imported = Read<DLF1XMLImportExport>(FilePath);
            // The || short-circuits, so ChecksumsMatch is never called with a null object. Only
            // the Meter Settings and Flow Log blocks are compared on this path, and no version
            // check is made.
            if (imported == null || !ChecksumsMatch(FilePath,
                                                    ("Meter Settings", imported.MeterSettingsData, imported.MeterSettingsChecksum),
                                                    ("Flow Log", imported.FlowLogData, imported.FlowLogChecksum)))
            {
                return false;
            }
            Importer = imported;
            return true;
        }

        /// <summary>
        /// Any exception from opening or deserializing is caught. XmlSerializer wraps parse errors
        /// in an InvalidOperationException whose InnerException carries the specific message, so
        /// that message is preferred when present.
        /// </summary>
        private static T Read<T>(string FilePath) where T : class
        {
            try
            {
                using (FileStream stream = File.OpenRead(FilePath))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Refuse(FilePath, "it cannot be read as " + typeof(T).Name + ": " + (ex.InnerException ?? ex).Message);
                return null;
            }
        }

        /// <summary>
        /// Example: raising a .dlf2 file's stored Flow Log checksum by one gives a message naming
        /// the Flow Log block with both values. An empty Blocks array returns true.
        /// </summary>
        private static bool ChecksumsMatch(string FilePath, params (string Name, byte[] Data, ushort Checksum)[] Blocks)
        {
            foreach (var block in Blocks)
            {
                ushort actual = Utilities.GetDLFBlockChecksum(block.Data);
                if (actual != block.Checksum)
                {
                    return Refuse(FilePath, string.Format("its {0} block has the checksum {1}, but {2} is stored with it", block.Name, actual, block.Checksum));
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false in every case, so callers can end with return Refuse(...). The warning
        /// reads back the list's last entry, so it repeats exactly what was just added.
        /// </summary>
        private static bool Refuse(string FilePath, string Reason)
        {
            Globals.FileOpen_Errors.Add("Unable to import " + FilePath + ": " + Reason + ".");
            LogFile.LogWarning(nameof(XMLImporter), Globals.FileOpen_Errors[Globals.FileOpen_Errors.Count - 1]);
            return false;
        }
    }
}
