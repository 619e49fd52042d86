/*
 * Turns an AG datalogger flow log, a byte array of two-byte pulse counts, into a ushort array and
 * then into a list of FlowValue objects. The constructor parses the bytes and sets Valid, and the
 * SetStart and statistics methods return early while Valid is false. SetStartDateTime or
 * SetStartWrappedDateTime must run next to build FlowValues from the counts; the wrapped one
 * reorders a circular log so that the slot at FlowLogIndex comes last.
 * UpdateMinMaxAverageTotalValuesForFlowLogAfterFinalKFactorUpdate then reads FlowValues to fill
 * the Normal statistics, and each method catches and logs its own exceptions.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace FlowInspector3
{
    public class AGFlowLog
    {
        /// <summary>
        /// Holds the bytes given to the constructor, including input that later fails validation;
        /// ToString treats null here as the no-data case.
        /// </summary>
        public byte[] raw;
        /// <summary>
        /// Holds one parsed count per two input bytes and is assigned only in the constructor. It
        /// stays null when the input was null, odd-length or empty, which is why readers check
        /// Valid before touching it.
        /// </summary>
        private readonly ushort[] NormalizedValue_Normal;

        /// <summary>
        /// The constructor sets this false on any failure, and the SetStart and statistics methods
        /// then return without changing anything.
        /// </summary>
        public bool Valid;
        /// <summary>
        /// Filled by the statistics method from FlowValues; NormalStatisticsValid tells whether the
        /// values were computed or are still the zero defaults.
        /// </summary>
        public double Average_NormalDividedByKFactor;
        public double Min_NormalDividedByKFactor;
        public double Max_NormalDividedByKFactor;
        public double Total_NormalDividedByKFactor;
        public bool NormalStatisticsValid;
        public int FilterSize;
        public double Average_FilteredDividedByKFactor;
        public double Min_FilteredDividedByKFactor;
        public double Max_FilteredDividedByKFactor;
        public double Total_FilteredDividedByKFactor;
        public bool FilteredStatisticsValid;
        public int LastSectionSize;
        public bool LastSectionMerged;
        /// <summary>
        /// Each SetStart call replaces this list rather than appending to it.
        /// </summary>
        public List<FlowValue> FlowValues;
        /// <summary>
        /// Recorded by the SetStart methods and passed to every FlowValue they create; the wrapped
        /// variant stores a shifted start, not the one it was given.
        /// </summary>
        private DateTime StartDateTime;
        private int CycleDurationSeconds;

        /// <summary>
        /// Splits b into two-byte counts; for example, 6 bytes give three values read at offsets 0,
        /// 2 and 4. Null, odd-length or empty input logs a message and sets Valid false.
        /// </summary>
        public AGFlowLog(byte[] b)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            // raw is set before any check so that ToString can show what was received even when
            // parsing fails.
            raw = Utilities.ByteArrayCopy(b);

            // Valid starts true and each failing check below turns it false, while every result
            // starts at zero or empty so a rejected log still has defined values.
            Valid = true;
            Average_NormalDividedByKFactor = 0;
            Min_NormalDividedByKFactor = 0;
            Max_NormalDividedByKFactor = 0;
            Total_NormalDividedByKFactor = 0;
            NormalStatisticsValid = false;

            FilterSize = 0;
            Average_FilteredDividedByKFactor = 0;
            Min_FilteredDividedByKFactor = 0;
            Max_FilteredDividedByKFactor = 0;
            Total_FilteredDividedByKFactor = 0;
            FilteredStatisticsValid = false;
            LastSectionSize = 0;
            LastSectionMerged = false;
            FlowValues = new List<FlowValue>();
            StartDateTime = new DateTime(0);
            CycleDurationSeconds = 0;

            try
            {
                if (b == null)
                {
                    LogFile.LogErrorNoException(MethodName, "AG Flow Log Invalid, source byte[] = NULL; Cannot Continue..", false, false);
                    Valid = false;
                    return;
                }

                // An odd count would leave one byte without a partner, so the whole log is
                // rejected instead of parsing a partial value.
                if ((b.Length % 2) != 0)
                {
                    LogFile.LogWarning(MethodName, String.Format("Number of bytes (removing DBV) in AG Datalogger Flow Log is NOT DIVISIBLE by 2 (2bytes/count): {0}!!!", b.Length), false, false);
                    Valid = false;
                    return;
                }
                else
                {
                    // This is reached only with an even length, so here it catches the zero-byte
                    // array.
                    if ((b.Length / 2) <= 0)
                    {
                        LogFile.LogWarning(MethodName, "AG Flow Log has No (or Insuffucient) Flow Values, Cannot Continue..", false, false);
                        Valid = false;
                        return;
                    }

                    NormalizedValue_Normal = new ushort[((b.Length) / 2)];

                    //Convert the normalized pulse counts from Hex to number; cycle period but do NOT divide by the KFactor as part of conversions
                    for (int i = 0; (i * 2) < b.Length; i++)
                    {
                        // Because the length is known to be even, the bound i*2 < b.Length reads
                        // every pair exactly once.
                        NormalizedValue_Normal[i] = Utilities.ByteArrayToUShort(b, (i * 2));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception marks the log invalid even though part of the array may already be
                // filled.
                string msg = string.Format("Parsing AG Meter Datalogger Flow Log: {0} bytes", b.Length);
                LogFile.LogError(MethodName, msg, ex, false, false, false);
                Valid = false;
            }
        }

        /// <summary>
        /// Recomputes the total, minimum, maximum and average of each FlowValue's
        /// NormalizedGallonsPerMinute_NormalDividedByKFactor, so a SetStart method must have filled
        /// FlowValues first; with an empty list all four stay zero. Example: values 2.0, 5.0 and
        /// 3.5 give total 10.5, min 2.0, max 5.0 and average 3.5.
        /// </summary>
        public void UpdateMinMaxAverageTotalValuesForFlowLogAfterFinalKFactorUpdate()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                if (Valid == false)
                {
                    LogFile.LogWarning(MethodName, "Unable to update FlowValues object Min/Max/Avg/Total due to Valid=False, cannot continue.", false, false);
                    return;
                }

                // Results are reset and the flag is cleared first, so an exception part way
                // through leaves NormalStatisticsValid false.
                Average_NormalDividedByKFactor = 0;
                Min_NormalDividedByKFactor = 0;
                Max_NormalDividedByKFactor = 0;
                Total_NormalDividedByKFactor = 0;
                NormalStatisticsValid = false;

                var numFlowValues = FlowValues.Count;
                for (var i = 0; i < numFlowValues; i++)
                {
                    Total_NormalDividedByKFactor += FlowValues[i].NormalizedGallonsPerMinute_NormalDividedByKFactor;
                    if (i == 0)
                    {
                        // Min and Max are seeded from the first element instead of a sentinel
                        // value.
                        Min_NormalDividedByKFactor = FlowValues[i].NormalizedGallonsPerMinute_NormalDividedByKFactor;
                        Max_NormalDividedByKFactor = FlowValues[i].NormalizedGallonsPerMinute_NormalDividedByKFactor;
                    }
                    else
                    {
                        if (Min_NormalDividedByKFactor > FlowValues[i].NormalizedGallonsPerMinute_NormalDividedByKFactor)
                        {
                            Min_NormalDividedByKFactor = FlowValues[i].NormalizedGallonsPerMinute_NormalDividedByKFactor;
                        }

                        if (Max_NormalDividedByKFactor < FlowValues[i].NormalizedGallonsPerMinute_NormalDividedByKFactor)
                        {
                            Max_NormalDividedByKFactor = FlowValues[i].NormalizedGallonsPerMinute_NormalDividedByKFactor;
                        }
                    }

                    // Progress is posted at i = 0, 500, 1000 and so on, showing i + 1.
                    if ((i % 500) == 0)
                    {
                        Globals.StatusAppendText = string.Format("; Statistics {0}/{1}", i + 1, numFlowValues);
                        Utilities.Wait(1);
                    }
                }

                Globals.StatusAppendText = "; Statistics complete";
                Utilities.Wait(1);
                // The divisor is the number of parsed counts, not FlowValues.Count; the two match
                // once a SetStart method has built one FlowValue per count. Valid guarantees at
                // least one count, so the divisor is never zero.
                Average_NormalDividedByKFactor = Total_NormalDividedByKFactor / NormalizedValue_Normal.Length;
                NormalStatisticsValid = true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex, false, false, false);
            }
        }

        //The raw AG Datalogger files contain only cycle counts (pulse counts). Therefore, a "full flow log"
        //additionally requires the following: 
        //1. A Start Date per Flow Value (determined by Startdate and CycleDurationSeconds from Meter Datalogger Settings and then
        //increment every CycleDurationSeconds)
        //2. Convert cycle counts to Sump-based Units (Gallons, etc)
        public void SetStartDateTime(DateTime startDateTime, int cycleDurationSeconds, double startKFactor)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                if (Valid == false)
                {
                    LogFile.LogWarning(MethodName, "Unable to create List of FlowValue Objects, raw = NULL, cannot continue.", false, false);
                    return;
                }

                // The list is replaced before the empty check, so even an early return clears any
                // earlier list.
                FlowValues = new List<FlowValue>();
                StartDateTime = startDateTime;
                CycleDurationSeconds = cycleDurationSeconds;

                if (NormalizedValue_Normal.Length == 0)
                {
                    LogFile.LogWarning(MethodName, String.Format("Unable to create List of FlowValue Objects starting at {0}, there are no Flow Values, cannot continue.", startDateTime), false, false);
                    return;
                }

                // Makes one FlowValue per count in stored order, passing its position i, the
                // shared start, the cycle duration and startKFactor; no per-value timestamp is
                // computed here.
                for (var i = 0; i < NormalizedValue_Normal.Length; i++)
                {
                    FlowValues.Add(new FlowValue(DeviceTypes.AG_V2_DATA, i, StartDateTime, CycleDurationSeconds, NormalizedValue_Normal[i], startKFactor));

                    if (((i) % 500) == 0)
                    {
                        Globals.StatusAppendText = string.Format("; Start DateTime {0}/{1}", i, NormalizedValue_Normal.Length);
                        Utilities.Wait(1);
                    }
                }

                LogFile.LogInfo(MethodName, String.Format("List of {0} FlowValue Objects created starting at {1}; cycleDurationSeconds: {2}, startKFactor: {3}.", FlowValues.Count, startDateTime, cycleDurationSeconds, startKFactor), false, false);

                Globals.StatusAppendText = "; Start DateTime complete";
                Utilities.Wait(1);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex, false, false, false);
            }
        }

        /// <summary>
        /// Builds FlowValues from the slots after FlowLogIndex first, then slots 0 through
        /// FlowLogIndex, numbering them 0 upward in that order. Example: five counts with
        /// FlowLogIndex 2 come out as slots 3, 4, 0, 1, 2 with positions 0 to 4. FlowLogIndex must
        /// be below the count length, or the second loop throws and the exception is logged.
        /// </summary>
        public void SetStartWrappedDateTime(DateTime startDateTime, int cycleDurationSeconds, double startKFactor, int WrapCount, int FlowLogIndex)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                if (Valid == false)
                {
                    LogFile.LogWarning(MethodName, "Unable to create List of Wrapped FlowValue Objects, raw = NULL, cannot continue.", false, false);
                    return;
                }

                FlowValues = new List<FlowValue>();
                LogFile.LogInfo(String.Format("StartDateTime, Original: {0}", startDateTime), false, false);
                LogFile.LogInfo(String.Format("FlowLogIndex: {0}", FlowLogIndex), false, false);
                LogFile.LogInfo(String.Format("WrapCount: {0}", WrapCount), false, false);

                // Shifts the start by (WrapCount - 1) laps of 65536 cycles plus FlowLogIndex
                // cycles; for example, WrapCount 2, FlowLogIndex 100 and 60-second cycles add
                // (65536 + 100) * 60 = 3,938,160 seconds.
                StartDateTime = startDateTime.AddSeconds(((((WrapCount - 1) * 65536) + FlowLogIndex) * cycleDurationSeconds));
                LogFile.LogInfo(String.Format("StartDateTime, New: {0}", StartDateTime), false, false);
                CycleDurationSeconds = cycleDurationSeconds;

                // fvIndex is the chronological position handed to FlowValue, separate from the
                // physical slot i.
                int fvIndex = 0;
                if (NormalizedValue_Normal.Length == 0)
                {
                    LogFile.LogWarning(MethodName, String.Format("Unable to create List of Wrapped FlowValue Objects starting at {0}, there are no Flow Values, cannot continue.", startDateTime), false, false);
                    return;
                }

                // When FlowLogIndex is the final slot, this loop adds nothing and the second loop
                // covers the whole array in order.
                for (var i = FlowLogIndex + 1; i < NormalizedValue_Normal.Length; i++)
                {
                    FlowValues.Add(new FlowValue(DeviceTypes.AG_V2_DATA, fvIndex, StartDateTime, CycleDurationSeconds, NormalizedValue_Normal[i], startKFactor));
                    fvIndex++;
                    if (((i) % 500) == 0)
                    {
                        Globals.StatusAppendText = string.Format("; Start DateTime {0}/{1}", i, NormalizedValue_Normal.Length);
                        Utilities.Wait(1);
                    }
                }
                //Then Do from beginning to FLowLogIndex index
                for (var i = 0; i <= FlowLogIndex; i++)
                {
                    FlowValues.Add(new FlowValue(DeviceTypes.AG_V2_DATA, fvIndex, StartDateTime, CycleDurationSeconds, NormalizedValue_Normal[i], startKFactor));
                    fvIndex++;
                    if (((i) % 500) == 0)
                    {
                        Globals.StatusAppendText = string.Format("; Start DateTime {0}/{1}", i, NormalizedValue_Normal.Length);
                        Utilities.Wait(1);
                    }
                }
                LogFile.LogInfo(MethodName, String.Format("List of {0} FlowValue Objects created starting at {1}; cycleDurationSeconds: {2}, startKFactor: {3}.", FlowValues.Count, startDateTime, cycleDurationSeconds, startKFactor), false, false);

                Globals.StatusAppendText = "; Start DateTime complete";
                Utilities.Wait(1);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex, false, false, false);
            }
        }

        public override string ToString()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            // Builds a diagnostic dump: the raw bytes as hex, Valid and the byte count, and every
            // parsed count, which is printed only for a valid log.
            var sb = new StringBuilder("\n===== AG Meter Datalogger Flow Log =====\n");
            try
            {
                if (raw == null)
                {
                    sb.Append(String.Format("byte[] = NULL, cannot continue\n"));
                    sb.Append(String.Format("Valid: {0}\n", Valid));
                    return sb.ToString();
                }

                sb.Append("Data Log (Raw Hex Bytes):\n");
                // Hex dump in 1000-byte chunks from offset 0, one chunk per line.
                for (int i = 0; (i * 1000) <= (raw.Length - 1); i++)
                {
                    // For 2500 bytes the condition i*1000 <= 2499 holds for i = 0, 1 and 2, and an
                    // empty array yields no lines.
                    sb.Append(Utilities.ByteArrayToHexForDisplay(Utilities.ByteArraySubarray(raw, i * 1000, 1000)) + Environment.NewLine);
                }
                sb.Append(String.Format("Valid: {0}\n", Valid));
                sb.Append(String.Format("Length of Original Byte[]: {0}\n", raw.Length));

                if (Valid == false)
                {
                    return sb.ToString();
                }

                sb.Append(String.Format("Sample Periods: {0}\n", NormalizedValue_Normal.Length));
                sb.Append("Normalized Values:\n");
                // The loop is one-based so that i % 1000 breaks the line after the 1000th, 2000th
                // and later values.
                for (var i = 1; i <= NormalizedValue_Normal.Length; i++)
                {
                    sb.Append(String.Format("{0} ", NormalizedValue_Normal[i - 1]));
                    if (((i) % 1000) == 0)
                    {
                        sb.Append("\n");
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = "Overriding ToString()";
                LogFile.LogError(MethodName, msg, ex, false, false, false);
            }

            return sb.ToString();
        }


    }
}
