/*
 * Builds the 31-byte settings block that is written to a meter datalogger. The block holds a
 * four-byte start date, a 7-byte meter number, a 17-byte meter ID, a two-byte cycle period and a
 * one-byte stop flag, with no version byte. The constructor trims the text, adjusts the cycle for
 * AG_V2_DATA devices and copies each piece to its offset. It sets Valid only when every copy
 * succeeds. UpdateDateTime can later rewrite only the first four bytes.
 */
using System;
using System.Reflection;
using System.Text;

namespace FlowInspector3
{
    /// <summary>
    /// Meter Datalogger Settings (Builder for Writing to Meter)
    /// </summary>

    public class FTMeterSettingsWrite
    {
        public byte[] BytesFromData;
        public bool Valid;

        public byte DataBlockVersion = 0x01;

        public DateTime StartDateUTC;
        public DateTime AGOnly_StartDateLocal;

        public string DLNText7;
        public string DLIDText17;

        public ushort PulseCyclePeriod2Bytes;
        public bool StopWhenFull;

        private DeviceTypes DeviceType;

        public FTMeterSettingsWrite(DeviceTypes DeviceType, DateTime _StartDateUTC, string MeterNumber7, string MeterID17, ushort Cycle, bool StopWhenFull)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            // Create Initial Declaration....
            this.DeviceType = DeviceType;
            // Fixed layout: date 0-3, meter number 4-10, meter ID 11-27, cycle 28-29, flag 30.
            BytesFromData = new byte[31];
            // Stays false until the last byte has been placed.
            Valid = false;

            StartDateUTC = _StartDateUTC;
            AGOnly_StartDateLocal = _StartDateUTC.ToLocalTime();

            // Text is cut to one character less than its field (6 of 7, 16 of 17) before it is
            // padded to the field width below.
            DLNText7 = MeterNumber7.Length > 6 ? MeterNumber7.Substring(0, 6) : MeterNumber7;
            DLIDText17 = MeterID17.Length > 16 ? MeterID17.Substring(0, 16) : MeterID17;

            PulseCyclePeriod2Bytes = Cycle;
            this.StopWhenFull = StopWhenFull;

            if (DeviceType == DeviceTypes.AG_V2_DATA) //Convert high-bit cycle values to seconds
            {
                // Values above 32768 drop the high bit and count 15-second units, so 32772 becomes
                // (32772 - 32768) * 15 = 60. The value 32768 itself and anything lower pass
                // through unchanged.
                PulseCyclePeriod2Bytes = PulseCyclePeriod2Bytes > 32768 ? (ushort)((PulseCyclePeriod2Bytes - 32768) * 15) : PulseCyclePeriod2Bytes;
            }

            else if (DeviceType != DeviceTypes.FT_DATA && DeviceType != DeviceTypes.AG_NEW_DATA)
            {
                // Other unsupported types get a message, but the block is still built with the
                // values as given.
                Messages.ShowAndLogMessageFunctionDeviceNotImplemented(MethodName, DeviceType);
            }

            // Populate Data....
            try
            {
                // AG_V2_DATA devices take the local start time; every other type takes the UTC
                // time.
                byte[] dtAsBytes = Utilities.DateTimeToDLByteArray(DeviceType == DeviceTypes.AG_V2_DATA ? AGOnly_StartDateLocal : StartDateUTC);
                byte[] MeterNumberAsBytes = Utilities.ByteArrayPadNullsWithTrim(Utilities.StringToByteArray(DLNText7), 7);
                byte[] MeterIDAsBytes = Utilities.ByteArrayPadNullsWithTrim(Utilities.StringToByteArray(DLIDText17), 17);
                byte[] CycleAsBytes = Utilities.UShortToByteArray(PulseCyclePeriod2Bytes);

                Utilities.ByteArrayCopyToPosition(dtAsBytes, ref BytesFromData, 0);
                Utilities.ByteArrayCopyToPosition(MeterNumberAsBytes, ref BytesFromData, 4);
                Utilities.ByteArrayCopyToPosition(MeterIDAsBytes, ref BytesFromData, 11);
                Utilities.ByteArrayCopyToPosition(CycleAsBytes, ref BytesFromData, 28);

                // Flags - CopyToPosition is superfluous here..
                BytesFromData[30] = StopWhenFull ? (byte)0x01 : (byte)00;

                Valid = true;

            }
            catch (Exception ex)
            {
                string msg = "Building Meter Datalogger Settings to Write: " + BytesFromData.Length.ToString() + " bytes";
                LogFile.LogError(MethodName, msg, ex, false, false, false);
                Valid = false;
            }
        }

        public void UpdateDateTime(DeviceTypes DeviceType, DateTime dt)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            if (!Valid)
            {
                LogFile.LogWarning(MethodName, $"The existing object is not valid, this DateTime update may not make it valid..", false, false);
            }
            try
            {
                // Both stored times are updated, even though only one of them is encoded below.
                StartDateUTC = dt;
                AGOnly_StartDateLocal = dt.ToLocalTime();
                byte[] dtAsBytes = new byte[4];

                if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                {
                    dtAsBytes = Utilities.DateTimeToDLByteArray(StartDateUTC);
                    LogFile.LogInfo(MethodName, $"Updating {DeviceType} MeterSettings DateTime: {StartDateUTC}");
                }
                else if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    dtAsBytes = Utilities.DateTimeToDLByteArray(AGOnly_StartDateLocal);
                    LogFile.LogInfo(MethodName, $"Updating {DeviceType} MeterSettings DateTime: {AGOnly_StartDateLocal}");
                }
                else
                {
                    // For any other device type dtAsBytes stays four zero bytes, and those zeros
                    // still overwrite the date field.
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(MethodName, DeviceType);
                }

                // Only bytes 0-3 change. Valid is never set to true here, so an object that was
                // invalid stays invalid.
                Utilities.ByteArrayCopyToPosition(dtAsBytes, ref BytesFromData, 0);
            }
            catch (Exception ex)
            {
                string msg = "Building Meter Datalogger Settings to Write: " + BytesFromData.Length.ToString() + " bytes";
                LogFile.LogError(MethodName, msg, ex, false, false, false);
                Valid = false;
            }
        }

        public override string ToString()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            StringBuilder ReturnString = new StringBuilder("\n===== Meter Datalogger Settings to Write =====\n");

            try
            {
                ReturnString.Append("Settings (Raw Hex Bytes):\n");
                ReturnString.Append(Utilities.ByteArrayToHexForDisplay(BytesFromData) + Environment.NewLine);

                ReturnString.Append($"Valid: {Valid}\n");
                ReturnString.Append($"StartDateUTC: {StartDateUTC}\n");
                ReturnString.Append($"AGOnly_StartDateLocal: {AGOnly_StartDateLocal}\n");
                ReturnString.Append("DLNText7: " + DLNText7 + "\n");
                ReturnString.Append("DLIDText17: " + DLIDText17 + "\n");
                ReturnString.Append($"PulseCyclePeriod2Bytes: {PulseCyclePeriod2Bytes}\n");
                ReturnString.Append($"StopWhenFull: {StopWhenFull}\n");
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
