/*
 * Parses a two-byte data logger cycle word into a custom flag, a cycle count, two control indexes,
 * and cycle and storage durations, all held as public fields that the constructor fills in. The
 * constructor checks the input, splits off the top bit as the custom flag, and derives durations
 * from the remaining count. It then turns those durations into TimeSpans and display strings
 * through Utilities helpers. A failed check or a thrown exception leaves Valid false, and any
 * fields already set keep their values. ToString only reports the stored fields.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace FlowInspector3
{
    public class FTCycle
    {
        /// <summary>
        /// Copy of the constructor's input bytes; ToString reads it for the raw hex line.
        /// </summary>
        public byte[] raw;
        /// <summary>
        /// Cleared when the input is null, is not exactly two bytes long, or parsing throws. Check
        /// it before trusting the derived fields.
        /// </summary>
        public bool Valid;
        public ushort CycleValue;
        public string HexDisplay;
        public Boolean IsCustom;
        /// <summary>
        /// The cycle word with the 0x8000 bit removed, so 0 to 32767 for a parsed value.
        /// </summary>
        public UInt16 CyclesWithoutCustom;
        /// <summary>
        /// Both control indexes stay -1 unless parsing reaches the Utilities index lookups.
        /// </summary>
        public int ControlIndex_Old;
        public int ControlIndex_New;
        public UInt16 CustomCount;
        public UInt32 CycleDurationSeconds;
        public UInt64 StorageDurationSeconds;
        public TimeSpan CycleTimeSpan;
        public TimeSpan StorageTimeSpan;
        public string CycleDuration;
        public string StorageDuration;

        public FTCycle(byte[] b)
        {
            string methodName = "AG/EX/FT_Cycle_Object_Constructor()";

            raw = Utilities.ByteArrayCopy(b);
            Valid = true;
            CycleValue = new UInt16();
            HexDisplay = "";
            IsCustom = false;
            CyclesWithoutCustom = 0;
            ControlIndex_Old = -1;
            ControlIndex_New = -1;
            CustomCount = 0;
            CycleDurationSeconds = 0;
            StorageDurationSeconds = 0;
            CycleTimeSpan = new TimeSpan();
            StorageTimeSpan = new TimeSpan();
            CycleDuration = "";
            StorageDuration = "";

            try
            {
                if (b == null)
                {
                    LogFile.LogWarning(methodName, "Source byte[] is NULL!", false, false);
                    Valid = false;
                }
                else if (b.Length != 2)
                {
                    LogFile.LogWarning(methodName, string.Format("Number of bytes in Cycle is NOT 2: {0}!!!",
                        b.Length), false, false);
                    Valid = false;
                }
                else // Parse the byte array here.
                {
                    CycleValue = Utilities.ByteArrayToUShort(b, 0);
                    HexDisplay = Utilities.ByteArrayToHexForDisplay(b);

                    // Calculate cycle control
                    if (CycleValue == 0x8001) // Special Case, per "UM INST-211-427 Data Logger Access User Manual Appendix D4" return the "hidden cycle" 
                    {                         // ... it is NOT a custom cycle, but does display an odd value.
                        // The generic path below would treat 0x8001 as custom with a count of 1.
                        // This branch instead reports it as non-custom with a count of 15, which
                        // still gives a 15-second cycle.
                        IsCustom = false;
                        CyclesWithoutCustom = 15;
                        ControlIndex_Old = Utilities.CycleSecondsTo_Old_Index(IsCustom, CyclesWithoutCustom);
                        ControlIndex_New = Utilities.CycleSecondsTo_New_Index(IsCustom, CyclesWithoutCustom);
                    }
                    else
                    {
                        // A set top bit marks a custom cycle, and subtracting 2^15 (32768) clears
                        // it. So 0x8004 (32772) gives IsCustom true with a count of 4, while
                        // 0x003C stays non-custom with a count of 60.
                        IsCustom = (CycleValue & 0x8000) > 0;
                        CyclesWithoutCustom = IsCustom ? (ushort)(CycleValue - Math.Pow(2, 15)) : CycleValue;
                        ControlIndex_Old = Utilities.CycleSecondsTo_Old_Index(IsCustom, CyclesWithoutCustom);
                        ControlIndex_New = Utilities.CycleSecondsTo_New_Index(IsCustom, CyclesWithoutCustom);
                    }

                    // Must be done after setting ControlIndex
                    if (ControlIndex_New == 12) // is custom
                    {
                        // CustomCount keeps the count only when the new-style index is 12. Any
                        // other index, including -1, leaves it at 0.
                        CustomCount = CyclesWithoutCustom;
                    }
                    else
                    {
                        CustomCount = 0;
                    }

                    // Custom counts are in 15-second units and others are in seconds. Custom count
                    // 4 gives 60 s and storage 65536 × 4 × 15 = 3,932,160 s; non-custom 60 gives
                    // the same 60 s and 3,932,160 s. The storage product is computed in ulong, so
                    // even a count of 32767 fits.
                    CycleDurationSeconds = IsCustom ? CyclesWithoutCustom * (uint)15 : CyclesWithoutCustom;
                    StorageDurationSeconds = IsCustom ? 65536ul * CyclesWithoutCustom * 15ul : 65536ul * CyclesWithoutCustom;

                    // Cycle seconds go through the uint converter and storage seconds through the
                    // ulong one, matching the widths computed above. Both spans then share one
                    // formatter.
                    CycleTimeSpan = Utilities.SecondsToTimespan(CycleDurationSeconds);
                    StorageTimeSpan = Utilities.SecondsLongToTimespan(StorageDurationSeconds);

                    CycleDuration = Utilities.FormatCycleTimeSpan(CycleTimeSpan);
                    StorageDuration = Utilities.FormatCycleTimeSpan(StorageTimeSpan);
                }
            }
            catch (Exception ex)
            {
                // Logs the input bytes in hex. Fields assigned before the exception keep their
                // values while Valid becomes false.
                string ErrMsg = "Parsing Meter Datalogger Cycle Bytes: " + Utilities.ByteArrayToHexForDisplay(b);
                LogFile.LogError(methodName, ErrMsg, ex, false, false, false);
                Valid = false;
            }
        } /* === End FTCycle === */

        public override string ToString()
        {
            string thisMethodName = MethodBase.GetCurrentMethod().Name;
            StringBuilder strb = new StringBuilder("FT Cycle Data: \n");    // Faster performance

            try
            {
                // This global switch drops only the raw hex line from the dump; every other line
                // is always written.
                if (Globals.SuppressHexRawOutput == false)
                {
                    strb.Append("  Raw Hex Bytes: " + Utilities.ByteArrayToHexForDisplay(raw) + "\n");
                }
                strb.Append(String.Format("  Valid: {0}\n", Valid));
                strb.Append(String.Format("  CycleValue: {0}\n", CycleValue));
                strb.Append("  HexDisplay: " + HexDisplay + "\n");
                strb.Append(String.Format("  IsCustom: {0}\n", IsCustom));
                strb.Append(String.Format("  CyclesWithoutCustom: {0}\n", CyclesWithoutCustom));
                strb.Append(String.Format("  ControlIndex_Old: {0}\n", ControlIndex_Old));
                strb.Append(String.Format("  ControlIndex_New: {0}\n", ControlIndex_New));
                strb.Append(String.Format("  CustomCount: {0}\n", CustomCount));
                strb.Append(String.Format("  CycleDurationSeconds: {0}\n", CycleDurationSeconds));
                strb.Append(String.Format("  StorageDurationSeconds: {0}\n", StorageDurationSeconds));
                strb.Append(String.Format("  CycleTimeSpan: {0}\n", CycleTimeSpan));
                strb.Append(String.Format("  StorageTimeSpan: {0}\n", StorageTimeSpan));
                strb.Append("  CycleDuration: " + CycleDuration + "\n");
                strb.Append("  StorageDuration: " + StorageDuration + "\n");
            }
            catch (Exception ex)
            {
                // On an exception, the text built so far is still returned after logging.
                string ErrMsg = "Overriding ToString()";
                LogFile.LogError(thisMethodName, ErrMsg, ex, false, false, false);
            }

            return strb.ToString();
        }


    } /* === End of FTCycle.cs === */
}
