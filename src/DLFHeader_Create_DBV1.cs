/*
 * Gates header creation on the data block version. The constructor compares the requested version
 * with the single version this class supports and sets Valid to record the result.
 * InitializeHeader checks that flag before it does anything else.
 */
using System;

namespace FlowInspector3
{
    public class DLFHeader_Create_DBV1
    {
        /// <summary>
        /// Only version 1 is accepted, and any other requested version leaves the instance invalid.
        /// </summary>
        private const byte MyDataBlockVersion = 1;
        public byte DataBlockVersion;
        public bool Valid;
        /// <summary>
        /// The constructor never throws. Any problem is logged and reported through Valid.
        /// </summary>
        public DLFHeader_Create_DBV1(byte _DataBlockVersion)
        {
            string ExecutableName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // Valid starts true and is cleared only by a version mismatch or an exception, so a
            // caller must check it before relying on the instance.
            Valid = true;
            DataBlockVersion = _DataBlockVersion;
            try
            {
                if (DataBlockVersion != MyDataBlockVersion)
                {
                    LogFile.LogWarning(ExecutableName, "This Class only supports Data Block Version " + Utilities.ByteToHexForDisplay(MyDataBlockVersion) + "; Cannot Continue..", false, false);
                    Valid = false;
                }
            }
            catch (Exception ex)
            {
                string DisplayText = "Creating DLF2 Header; Requested DBV: " + Utilities.ByteToHexForDisplay(_DataBlockVersion) + ", Supported DBV: " + Utilities.ByteToHexForDisplay(MyDataBlockVersion);
                LogFile.LogError(ExecutableName, DisplayText, ex, false, false, false);
                Valid = false;
            }
        }
        /// <summary>
        /// Takes the meter settings read and returns false in every path shown.
        /// </summary>
        public bool InitializeHeader(FTMeterSettingsRead FTSettings)
        {
            string ExecutableName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            // An invalid instance stops here with a warning that shows both the requested and the
            // supported version.
            if (!Valid)
            {
                LogFile.LogWarning(ExecutableName, "DLF Header Class Cannot Continue; Requested DBV: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + ", Supported DBV: " + Utilities.ByteToHexForDisplay(MyDataBlockVersion), false, false);
                return false;
            }

            return false;
        }
    }
}
