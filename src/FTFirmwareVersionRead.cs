/*
 * Parses a byte block read from the meter datalogger into a firmware version string and an
 * optional three-byte IDType2 string. The constructor copies the input and checks it in order:
 * null, empty, block version 0x01, at least three bytes, and at least one 0x00 byte. It stops with
 * Valid false at the first check that fails. The 0x00 positions then split the block into fields.
 * ToString prints whatever fields were filled, so on an invalid object it shows the empty
 * defaults.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FlowInspector3
{
    /// <summary>
    /// Firmware Version pulled into our app.
    /// </summary>
    public class FTFirmwareVersionRead
    {
        /// <summary>
        /// Copy of the bytes passed to the constructor. ToString treats a null here as no data and
        /// prints only the header and Valid.
        /// </summary>
        public byte[] raw;
        /// <summary>
        /// Starts true and is cleared by the first check or parse step that fails. Callers read it
        /// to decide whether the parsed strings mean anything.
        /// </summary>
        public bool Valid;
        public byte DataBlockVersion;

        private byte[] FirmwareVersionAllBytes;
        public string FirmwareVersionASCII;

        public byte[] IDType2AllBytes;
        public string IDType2;

        public FTFirmwareVersionRead(byte[] bytes)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            // Create Initial Declaration....

            raw = Utilities.ByteArrayCopy(bytes);
            Valid = true;

            DataBlockVersion = 0;

            // These defaults stay in place when parsing stops early, so ToString prints empty
            // strings rather than nulls.
            FirmwareVersionAllBytes = new byte[0];
            FirmwareVersionASCII = "";

            IDType2AllBytes = new byte[0];
            IDType2 = "";

            // Create Populated Data....
            try
            {
                // Check Inputs....
                if (raw == null)
                {
                    LogFile.LogErrorNoException(MethodName, "Firmware Version byte[] = NULL, cannot continue.", false, false);
                    Valid = false;
                    return;
                }
                else if (raw.Length == 0)
                {
                    LogFile.LogErrorNoException(MethodName, "Firmware Version byte[] is empty, cannot continue.", false, false);
                    Valid = false;
                    return;
                }

                // Read Bytes...
                DataBlockVersion = bytes[0];
                // The version byte is checked before the length, because a block with another
                // version is rejected whatever its size.
                if (DataBlockVersion != 0x01)
                {
                    LogFile.LogWarning(MethodName, "FT Firmware Version has Unsupported Data Block Version: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + ", Cannot Continue..", false, false);
                    Valid = false;
                    return; //After this, no more bytes are required to be present..
                }
                else if (bytes.Length < (1 + 2))
                {
                    // One version byte plus two more is the minimum this parser accepts.
                    LogFile.LogWarning(MethodName, $"FT Firmware Version has Invalid # of Bytes: {bytes.Length}, Expected: at least 3..; Cannot Continue..", false, false);
                    Valid = false;
                    return; //After this, no more bytes are required to be present..
                }

                // Get 0x00 Indexes
                int NumberOfNulls = Utilities.ByteArrayCountOfNulls(bytes, out List<int> IndexesOfNulls);
                // The first 0x00 ends the firmware text, so a block without any 0x00 has no field
                // boundary to split on.
                if (NumberOfNulls == 0)
                {
                    LogFile.LogWarning(MethodName, $"FT Firmware Version has Invalid # of Nulls: {NumberOfNulls}, Expected: at least 1..; Cannot Continue..", false, false);
                    Valid = false;
                    return; //After this, no more bytes are required to be present..
                }


                // Firware Version
                if (NumberOfNulls >= 1) //Some Firmware Versions may be blank?
                {
                    // The firmware text runs from index 1 up to, but not including, the first
                    // 0x00. For 01 41 42 00 58 59 5A 00 the first null is at index 3, which gives
                    // the two bytes at indexes 1 and 2. Index 0 holds 0x01, so the first null is
                    // at index 1 or later, and a null at index 1 gives an empty version.
                    FirmwareVersionAllBytes = Utilities.ByteArraySubarray(bytes, 1, IndexesOfNulls[0] - 1);
                    FirmwareVersionASCII = Utilities.ByteArrayToString_RemoveUnprintableASCIICharacters(FirmwareVersionAllBytes);
                }

                if (NumberOfNulls >= 2) //Some FW Versions may not have any IDType2 bytes
                {
                    // When a second 0x00 exists, the three bytes right after the first null become
                    // IDType2. In the example above that is 58 59 5A.
                    IDType2AllBytes = Utilities.ByteArraySubarray(bytes, IndexesOfNulls[0] + 1, 3);
                    IDType2 = Utilities.ByteArrayToString_RemoveUnprintableASCIICharacters(IDType2AllBytes);
                }


            }
            catch (Exception ex)
            {
                // Any exception raised while slicing or converting is logged with the block length
                // and leaves Valid false.
                string msg = "Parsing Meter Datalogger Firmware Version: " + bytes.Length.ToString() + " bytes";
                LogFile.LogError(MethodName, msg, ex, false, false, false);
                Valid = false;
            }
        }


        public override string ToString()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            StringBuilder ReturnString = new StringBuilder("===== Meter Datalogger Firmware Version =====\n");

            try
            {
                if (raw == null)
                {
                    ReturnString.Append("byte[] = NULL, cannot continue\n");
                    ReturnString.Append($"Valid: {Valid}\n");
                    return ReturnString.ToString();
                }

                // The hex dump can be switched off globally; the decoded fields are still printed.
                if (Globals.SuppressHexRawOutput == false)
                {
                    ReturnString.Append("Firmware Version (Raw Hex Bytes): " + Utilities.ByteArrayToHexForDisplay(raw) + "\n");
                }

                ReturnString.Append($"Valid: {Valid}\n");
                ReturnString.Append("DataBlockVersion: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + "\n");
                ReturnString.Append($"Length of Original Byte[]: {raw.Length}\n");

                ReturnString.Append("Firmware Version (ASCII-only): " + FirmwareVersionASCII + "\n");

                ReturnString.Append("IDType2 (ASCII-only): " + IDType2 + "\n");

            }
            catch (Exception ex)
            {
                string msg = "Overriding ToString()";
                LogFile.LogError(MethodName, msg, ex, false, false, false);
            }

            return ReturnString.ToString();
        }
    }
}
