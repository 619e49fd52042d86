/*
 * Parses the two-byte RTC interval block from the meter datalogger: a version byte that must be
 * 0x01, followed by one interval byte. The constructor copies the input and rejects a null array,
 * a wrong version or a wrong length with a log entry and Valid false. Otherwise it stores the
 * second byte. ToString prints the copy and the decoded value.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Text;

namespace FlowInspector3
{
    /// <summary>
    /// RTC update interval read from the meter datalogger.
    /// </summary>
    public class FTRTCInterval
    {
        public byte[] raw;
        public byte DataBlockVersion;

        public int RTCInterval;

        public bool Valid;

        public FTRTCInterval(byte[] bytes)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            // Create Initial Declaration....
            raw = Utilities.ByteArrayCopy(bytes);
            // Starts true; each rejected input clears it.
            Valid = true;

            DataBlockVersion = 0;

            // Stays 0 on every failure path, and ToString prints it as is.
            RTCInterval = 0;

            // Create Populated Data....
            try
            {
                // Check Inputs....
                if (bytes == null)
                {
                    LogFile.LogErrorNoException(MethodName, "RTC Interval Invalid, source byte[] = NULL; Cannot Continue..", false, false);
                    Valid = false;
                    return;
                }

                // Read Bytes...
                DataBlockVersion = bytes[0];
                // The version is checked before the length, so an empty array throws on bytes[0]
                // and is handled by the catch. A three-byte block with version 0x01 fails the
                // length test instead.
                if (DataBlockVersion != 0x01)
                {
                    LogFile.LogWarning(MethodName, "FT RTC Interval has Unsupported Data Block Version: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + ", Cannot Continue..", false, false);
                    Valid = false;
                    return; //After this, no more bytes are required to be present..
                }
                else if (bytes.Length != 0x02)
                {
                    LogFile.LogWarning(MethodName, $"FT RTC Interval Invalid # of Bytes: {bytes.Length}, Expected: 2; Cannot Continue..", false, false);
                    Valid = false;
                    return; //After this, no more bytes are required to be present..
                }

                // The interval is the single unsigned byte at index 1, so it ranges from 0 to 255.
                RTCInterval = bytes[1];
            }
            catch (Exception ex)
            {
                // Logs the input length along with the exception and marks the object invalid.
                string msg = "Parsing Meter Datalogger RTC Interval: " + bytes.Length.ToString() + " bytes";
                LogFile.LogError(MethodName, msg, ex, false, false, false);
                Valid = false;
            }
        }

        public override string ToString()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            StringBuilder ReturnString = new StringBuilder("\n===== Meter Datalogger RTC Interval =====\n");

            try
            {
                if (raw == null)
                {
                    ReturnString.Append("byte[] = NULL, cannot continue\n");
                    ReturnString.Append($"Valid: {Valid}\n");
                    return ReturnString.ToString();
                }

                if (Globals.SuppressHexRawOutput == false)
                {
                    ReturnString.Append("RTC Interval (Raw Hex Bytes): " + Utilities.ByteArrayToHexForDisplay(raw) + "\n");
                }

                // The decoded value is printed whether or not the object is valid, so Valid has to
                // be read alongside RTCInterval.
                ReturnString.Append($"Valid: {Valid}\n");
                ReturnString.Append("DataBlockVersion: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + "\n");
                ReturnString.Append($"Length of Original Byte[]: {raw.Length}\n");

                ReturnString.Append($"RTCInterval: {RTCInterval}\n");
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
