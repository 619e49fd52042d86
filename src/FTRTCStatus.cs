using System;
using System.Reflection;
using System.Text;

namespace FlowInspector3
{
    /// <summary>
    /// Parsed clock status reply from the meter's data logger; invalid replies still build an
    /// object so callers can read Valid and RTCRequiresSetup instead of catching exceptions.
    /// </summary>
    public class FTRTCStatus
    {
        public byte[] raw;
        // To be safe, not assuming RTC values are in UTC or the current PC timezone; assuming the provided values were PC time, then PC UTC time
        public byte DataBlockVersion;
        public bool RTCRequiresSetup;
        public DateTime RTCStatusRequestedAtLocal;
        public DateTime RTCStatusRequestedAtUTC;
        public FTRTCUTCStatus RTCStatus;
        public DateTime RTCUTCConverted; // Assumption RTC value is UTC
        public DateTime RTCLocalFromUTC; // Assumption RTC value is UTC with the PC UTC TimeSpan offset added to it, making it "Local"
        public TimeSpan RTC_UTC_Difference; // Difference between when the Request Status time was called, and the RTC value, should be very small but not zero due to call dispatching, etc.
        public FTRTCBatteryStatus RTCBatteryStatus;
        public TimeSpan PCUTCDifference;
        public bool Valid;

        /// <summary>
        /// The two request times are expected to describe the same moment, taken from the PC just
        /// before the request; their difference becomes the PC's UTC offset.
        /// </summary>
        public FTRTCStatus(DateTime RTCRequestedAtLocal, DateTime RTCRequestedAtUTC, byte[] bytes)
        {
            String methodName = "FTRTCStatus.Constructor";

            // Copying first means raw keeps the reply even when parsing stops early, so ToString
            // can still show it.
            raw = Utilities.ByteArrayCopy(bytes);
            Valid = true;  // Initially assume this is valid but check below
            RTCRequiresSetup = false;  // Assume this isn't set unless we detect that it is below
            DataBlockVersion = 0;  // Unless we detect otherwise, initially assume this is 0 and unknown

            try
            {
                if (bytes == null)  // Can't continue normally but still have an object if the reader wants to check it rather than exceptioning
                {
                    LogFile.LogErrorNoException(methodName, "RTC Status Invalid, source byte[] = NULL; Cannot Continue..");
                    Valid = false;
                    return;
                }
                
                if(bytes.Length != 8)  // Can't continue normally but still have an object if the reader wants to check it rather than exceptioning
                {
                    LogFile.LogWarning(methodName, String.Format("FT RTC Status Invalid # of Bytes: {0}, Expected: 8; Cannot Continue..", bytes.Length));
                    Valid = false;

                    // RTC Requires Setup check, a 4 byte reply carries the setup code in the 3rd position:
                    // 23 = Battery Failure detected during power on self test - requires new battery and setup after
                    // 22 = Expired RTC detected during power on self test
                    if (bytes.Length == 4)
                    {
                        // A 4 byte reply is only read as a setup code when it starts with STX and
                        // ends with ETX; any other 4 byte reply leaves RTCRequiresSetup false.
                        if (bytes[0] == SerialStateMachine.STX && bytes[3] == SerialStateMachine.ETX)
                        {
                            if (bytes[2] == 22 || bytes[2] == 23)
                            {
                                RTCRequiresSetup = true;
                            }
                        }
                    }
                    
                    // Fields after this point stay at their defaults, so the request times and RTC
                    // values are meaningless when Valid is false.
                    return;
                }

                DataBlockVersion = bytes[0];
                if (DataBlockVersion != 1)  // Can't continue normally but still have an object if the reader wants to check it rather than exceptioning
                {
                    LogFile.LogWarning(methodName, "FT RTC Status has Unsupported Data Block Version: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + ", Cannot Continue..");
                    Valid = false;
                    return;
                }

                RTCStatusRequestedAtLocal = RTCRequestedAtLocal;
                RTCStatusRequestedAtUTC = RTCRequestedAtUTC;
                // UTC minus local, so a PC at UTC-5 gives +5 hours and a PC at UTC+2 gives -2
                // hours.
                PCUTCDifference = RTCStatusRequestedAtUTC.Subtract(RTCStatusRequestedAtLocal);

                // Bytes 1 to 7 hold the clock reading and the battery byte; the version byte at 0
                // is skipped.
                RTCStatus = Utilities.ByteArrayToStructure<FTRTCUTCStatus>(Utilities.ByteArraySubarray(raw, 1, 7));
                // Six bytes from offset 1 make the date, with 2000 added to the year byte, so a
                // year byte of 24 gives 2024.
                RTCUTCConverted = Utilities.SixBytesToDateTime_Add2000ToYear(raw, 1);
                // Subtracting the UTC-minus-local offset turns UTC into PC local time, e.g. 15:00
                // UTC with a +5 hour offset gives 10:00.
                RTCLocalFromUTC = RTCUTCConverted.Subtract(PCUTCDifference);  // Probably shouldn't use this, but just in case

                switch (raw[7])  // 8th byte only is parsed for the battery status in the returned data block
                {
                    case 0x00:
                        RTCBatteryStatus = FTRTCBatteryStatus.RTC_BATTERY_OK;
                        break;
                    case 0x01:
                        RTCBatteryStatus = FTRTCBatteryStatus.RTC_BATTERY_LOW;
                        break;
                    default:
                        RTCBatteryStatus = FTRTCBatteryStatus.RTC_BATTERY_UNKNOWN;
                        LogFile.LogWarning(methodName, String.Format("Unknown/Invalid RTC Battery Status: {0}", raw[7]));
                        break;
                }

                // Positive when the meter clock is ahead of the PC's UTC time; a small nonzero
                // value is expected from the time taken by the request.
                RTC_UTC_Difference = RTCUTCConverted.Subtract(RTCRequestedAtUTC);
            }
            catch (Exception ex)
            {
                // bytes is known not to be null here, since the null case returned before any step
                // that could throw.
                string msg = "Parsing Meter Datalogger Settings: " + bytes.Length + " bytes";
                LogFile.LogError(methodName, msg, ex);

                Valid = false;
            }
        }

        /// <summary>
        /// Builds a multi-line diagnostic summary; any error is logged and the text gathered so far
        /// is returned.
        /// </summary>
        public override String ToString()
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            StringBuilder sb = new StringBuilder("\n===== Meter Datalogger RTC UTC Status =====\n");

            try
            {
                if(raw == null)
                {
                    sb.Append("byte[] = NULL, cannot continue\n");
                    sb.Append(String.Format("Valid: {0}\n", Valid));
                    return sb.ToString();
                }

                if(!Globals.SuppressHexRawOutput)
                {
                    sb.Append("RTC Status (Raw Hex Bytes): " + Utilities.ByteArrayToHexForDisplay(raw) + "\n");
                }

                sb.Append(String.Format("Valid: {0}\n", Valid));
                sb.Append(String.Format("RTCRequiresSetup: {0}\n", RTCRequiresSetup));

                // A 4 byte reply only carries the setup code, so the parsed clock fields are not
                // shown.
                if (raw.Length == 4)
                {
                    return sb.ToString();
                }

                sb.Append("DataBlockVersion: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + "\n");
                sb.Append(String.Format("Length of Original Byte[]: {0}\n", raw.Length));
                sb.Append(String.Format("Requested at, Local: {0}\n", RTCStatusRequestedAtLocal));
                sb.Append(String.Format("Requested at, UTC: {0}\n", RTCStatusRequestedAtUTC));
                sb.Append(String.Format("PC UTC TimeSpan Difference: {0}\n", PCUTCDifference));
                sb.Append(String.Format("RTC UTC: {0}\n", RTCUTCConverted));
                sb.Append(String.Format("RTC Local: {0}\n", RTCLocalFromUTC));
                sb.Append(String.Format("RTC UTC Variance from PC UTC: {0}\n", RTC_UTC_Difference));
                sb.Append(String.Format("RTC Battery Status: {0}\n", RTCBatteryStatus));
            }
            catch (Exception ex)
            {
                String msg = "Overriding ToString()";
                LogFile.LogError(methodName, msg, ex);
            }

            return sb.ToString();
        }
    }
}
