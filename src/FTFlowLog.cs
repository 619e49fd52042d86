/*
 * Holds the flow log read from the meter datalogger: one version byte followed by 16-bit values,
 * one per logging cycle. The constructor checks the layout and unpacks the values into a private
 * array. SetStartDateTime then turns that array into FlowValue objects stamped from a start time,
 * a cycle length and a K factor. UpdateMinMaxAverageTotalValuesForFlowLogAfterFinalKFactorUpdate
 * runs after that and computes totals, minimum, maximum and average over the FlowValue figures.
 * Long loops post progress to Globals.StatusAppendText every 500 items and call Utilities.Wait(1).
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FlowInspector3
{
    /// <summary>
    /// Flow Log (all reads).
    /// </summary>
    public class FTFlowLog
    {
        public byte[] raw;
        public byte DataBlockVersion;

        /// <summary>
        /// One entry per logged cycle, in log order. It stays null when the constructor rejects the
        /// block, which is why the finally block in ToString reads its length through ?.
        /// </summary>
        private ushort[] NormalizedValue_Normal;

        public bool Valid;

        //Normal
        public double Average_NormalDividedByKFactor;
        public double Min_NormalDividedByKFactor;
        public double Max_NormalDividedByKFactor;
        public double Total_NormalDividedByKFactor;
        /// <summary>
        /// Set true only after the statistics method finishes its loop and computes the average.
        /// </summary>
        public bool NormalStatisticsValid;

        //Filtered based on Threshold RawFilter
        public int FilterSize;
        public double Average_FilteredDividedByKFactor;
        public double Min_FilteredDividedByKFactor;
        public double Max_FilteredDividedByKFactor;
        public double Total_FilteredDividedByKFactor;
        public bool FilteredStatisticsValid;

        //LastSectionMerging
        public int LastSectionSize;
        public bool LastSectionMerged;

        //Flow Values....
        public List<FlowValue> FlowValues; //Object List

        //Internal Class Work only...
        private DateTime StartDateTime;
        private int CycleDurationSeconds;

        //Data Counts (VERY Helpful when Interpreting/Displaying Data).."So, we updated 90 Start Events, and 115 RTC Changes.."
        public int UpdatedStartEventFlowValuesCount;
        public int UpdatedRTCChangedFlowValuesCount;
        public int UpdatedKFactorChangedFlowValuesCount;
        public int UpdatedMeterBusyFlowValuesCount;

        public FTFlowLog(byte[] b)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            DataBlockVersion = 0;

            raw = Utilities.ByteArrayCopy(b);
            Valid = true;

            Average_NormalDividedByKFactor = 0.0;
            Min_NormalDividedByKFactor = 0.0;
            Max_NormalDividedByKFactor = 0.0;
            Total_NormalDividedByKFactor = 0.0;
            NormalStatisticsValid = false;

            FilterSize = 0;
            Average_FilteredDividedByKFactor = 0.0;
            Min_FilteredDividedByKFactor = 0.0;
            Max_FilteredDividedByKFactor = 0.0;
            Total_FilteredDividedByKFactor = 0.0;
            FilteredStatisticsValid = false;

            LastSectionSize = 0;
            LastSectionMerged = false;

            FlowValues = new List<FlowValue>();

            StartDateTime = new DateTime(0);
            CycleDurationSeconds = 0;


            // Create Populated Data....
            try
            {
                if (b == null)
                {
                    LogFile.LogErrorNoException(MethodName, "Flow Log Invalid, source byte[] = NULL; Cannot Continue..", false, false);
                    Valid = false;
                    return;
                }

                // Reading b[0] before any length check means an empty array throws here and
                // reaches the catch, which marks the log invalid.
                DataBlockVersion = b[0];
                // After the version byte, the rest must split into 2-byte values. A 7-byte block
                // leaves 6 bytes, which is three values, while an 8-byte block leaves 7 and is
                // rejected. The checks are exclusive, so only the first failing one is logged.
                if (((b.Length - 1) % 2) != 0) // # of Bytes Not Divisible by 2 [DBV is 1 byte]
                {
                    LogFile.LogWarning(MethodName, $"Number of bytes (removing DBV) in Meter Datalogger Flow Log is NOT DIVISIBLE by 2 (2bytes/count): {b.Length}!!!", false, false);
                    Valid = false;
                }
                else if (DataBlockVersion != 0x01)
                {
                    LogFile.LogWarning(MethodName, "FT Flow Log has Unsupported Data Block Version: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + ", Cannot Continue..", false, false);
                    Valid = false;
                }
                else if (((b.Length - 1) / 2) <= 0) // # of Elements Not > 0 [DBV is 1 byte]
                {
                    // Reached only for a 1-byte block: the version is accepted, but (1 - 1) / 2
                    // leaves no values.
                    LogFile.LogWarning(MethodName, "FT Flow Log has No (or Insuffucient) Flow Values, Cannot Continue..", false, false);
                    Valid = false;
                }
                else
                {
                    // The array length equals the value count; for a 7-byte block that is 3.
                    NormalizedValue_Normal = new ushort[(b.Length - 1) / 2];

                    // Populate Flow Values new object...
                    DateTime dt0 = DateTime.Now;
                    int numFlowValues = ((b.Length - 1) / 2);
                    for (int i = 0; i < numFlowValues; i++)
                    {
                        // Value i starts at byte 2i+1, just past the version byte. Values 0, 1 and
                        // 2 of a 7-byte block are read from offsets 1, 3 and 5.
                        NormalizedValue_Normal[i] = Utilities.ByteArrayToUShort(b, (i * 2) + 1); //add 1 for the DBV..

                        // Progress is posted at index 0 and at every 500th index after it.
                        if ((i % 500) == 0)
                        {
                            Globals.StatusAppendText = $"; Flow Value {i}/{numFlowValues}";       // App Status
                            Utilities.Wait(1);
                        }
                    }

                    // StatusBox Update...
                    Globals.StatusAppendText = $"; Flow Values complete";                // App Status
                    Utilities.Wait(1);

                    DateTime dt1 = DateTime.Now;
                    LogFile.LogInfo($"Flow Log Initialize: Elapsed: {dt1.Subtract(dt0).TotalMilliseconds} ms", false, false);
                }
            }
            catch (Exception ex)
            {
                string msg = "Parsing Meter Datalogger Flow Log: " + b.Length.ToString() + " bytes";
                LogFile.LogError(MethodName, msg, ex, false, false, false);
                Valid = false;
            }
        }

        public void UpdateMinMaxAverageTotalValuesForFlowLogAfterFinalKFactorUpdate()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // A rejected log returns before the reset below, so any figures from an earlier
                // call are left as they were.
                if (!Valid)
                {
                    LogFile.LogWarning(MethodName, "Unable to update FlowValues object Min/Max/Avg/Total due to Valid=False, cannot continue.", false, false);
                    return;
                }

                //Update Normal Statistics
                Average_NormalDividedByKFactor = 0.0;
                Min_NormalDividedByKFactor = 0.0;
                Max_NormalDividedByKFactor = 0.0;
                Total_NormalDividedByKFactor = 0.0;
                NormalStatisticsValid = false;

                int numFlowValues = FlowValues.Count;
                for (int i = 0; i < numFlowValues; i++)
                {
                    Total_NormalDividedByKFactor += FlowValues[i].NormalizedGallonsPerMinute_NormalDividedByKFactor;
                    // The first value seeds both min and max, so the comparisons need no sentinel
                    // and work for zero or negative figures.
                    if (i == 0)
                    {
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

                    if ((i % 500) == 0)
                    {
                        Globals.StatusAppendText = $"; Statistics {i + 1}/{numFlowValues}";          // App Status
                        Utilities.Wait(1);
                    }
                }

                Globals.StatusAppendText = $"; Statistics complete";                        // App Status
                Utilities.Wait(1);

                // The divisor is the length of the unpacked array, not FlowValues.Count; the two
                // match when SetStartDateTime built one FlowValue per entry. Example: figures 2, 4
                // and 6 give total 12, min 2, max 6 and average 4. If FlowValues is empty, the
                // total stays 0 and the average is 0.
                Average_NormalDividedByKFactor = Total_NormalDividedByKFactor / NormalizedValue_Normal.Length;
                NormalStatisticsValid = true;
            }
            catch (Exception ex)
            {
                // On an exception NormalStatisticsValid stays false, because it was reset before
                // the loop.
                LogFile.LogError(MethodName, ex, false, false, false);
            }
        }

        /// <summary>
        /// Update the Flow Log Start Date/Time per the Meter's Setup
        /// </summary>
        public void SetStartDateTime(DateTime startDateTime, int cycleDurationSeconds, double startKFactor)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // An invalid log only produces a warning here and execution carries on. When the
                // array was never created, the Length read below throws and the catch logs it.
                if (!Valid)
                {
                    LogFile.LogWarning(MethodName, "Unable to create List of FlowValue Objects, raw = NULL, cannot continue.", false, false);
                }

                // The list is replaced rather than appended to, so calling again with a new start
                // time rebuilds every value.
                FlowValues = new List<FlowValue>();

                StartDateTime = startDateTime;
                CycleDurationSeconds = cycleDurationSeconds;
                if (NormalizedValue_Normal.Length == 0)
                {
                    LogFile.LogWarning(MethodName, $"Unable to create List of FlowValue Objects starting at {startDateTime}, there are no Flow Values, cannot continue.", false, false);
                }
                else
                {
                    DateTime dt0 = DateTime.Now;

                    for (int i = 0; i < NormalizedValue_Normal.Length; i++)
                    {
                        // Each FlowValue receives its position, the shared start time and cycle
                        // length, the raw 16-bit value and the starting K factor. FlowValue turns
                        // these into its own timestamp and flow figure.
                        FlowValues.Add(new FlowValue(DeviceTypes.FT_DATA, i, StartDateTime, CycleDurationSeconds, NormalizedValue_Normal[i], startKFactor));

                        if ((i % 500) == 0)
                        {
                            Globals.StatusAppendText = $"; Start DateTime {i}/{NormalizedValue_Normal.Length}"; // App Status
                            Utilities.Wait(1);
                        }
                    }

                    DateTime dt1 = DateTime.Now;
                    LogFile.LogInfo(MethodName, $"List of {FlowValues.Count} FlowValue Objects created starting at {startDateTime}; cycleDurationSeconds: {cycleDurationSeconds}, startKFactor: {startKFactor}.");
                    LogFile.LogInfo(MethodName, $"Elapsed: {dt1.Subtract(dt0).TotalMilliseconds} ms");

                    Globals.StatusAppendText = $"; Start DateTime complete";                           // App Status
                    Utilities.Wait(1);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex, false, false, false);
            }
        }

        public override string ToString()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            StringBuilder ReturnString = new StringBuilder("\n===== Meter Datalogger Flow Log =====\n");

            // Taken before the try so the finally block can log the total duration even after an
            // early return.
            DateTime dtStartOverride = DateTime.Now;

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
                    //Reducing # of lines returned (file has ~50k or more lines)..
                    ReturnString.Append("Data Log (Raw Hex Bytes):\n");

                    DateTime dt0 = DateTime.Now;
                    // Chunks start at 0, 1000, 2000 and so on, for as long as the start offset is
                    // still inside the array. A 2500-byte log gives three lines, starting at
                    // offsets 0, 1000 and 2000.
                    for (int i = 0; (i * 1000) <= raw.Length - 1; i++)
                    {
                        ReturnString.Append(Utilities.ByteArrayToHexForDisplay(Utilities.ByteArraySubarray(raw, i * 1000, 1000)) + Environment.NewLine);

                        // Wait(1) is called on chunk 0 and on every hundredth chunk after it.
                        if ((i % 100) == 0)
                        {
                            Utilities.Wait(1);
                        }
                    }
                    DateTime dt1 = DateTime.Now;
                    LogFile.LogInfo($"Flow Log Raw Data: Elapsed: {dt1.Subtract(dt0).TotalMilliseconds} ms");
                }

                ReturnString.Append($"Valid: {Valid}\n");
                ReturnString.Append("DataBlockVersion: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + "\n");
                ReturnString.Append($"Length of Original Byte[]: {raw.Length}\n");

                // A rejected log may have no unpacked array, so output stops before that array is
                // read.
                if (!Valid)
                {
                    return ReturnString.ToString();
                }

                ReturnString.Append($"Sample Periods: {NormalizedValue_Normal.Length}\n");

                DateTime dt2 = DateTime.Now;
                ReturnString.Append($"Normalized Values:" + "\n");
                // The counter runs from 1 so that i % 1000 breaks the line after every thousandth
                // value rather than before the first.
                for (int i = 1; i <= NormalizedValue_Normal.Length; i++)
                {
                    ReturnString.Append($"{NormalizedValue_Normal[i - 1]} ");

                    if ((i % 100) == 0)
                    {
                        Utilities.Wait(1);
                    }

                    if ((i % 1000) == 0)
                    {
                        ReturnString.Append("\n");
                    }
                }
                DateTime dt3 = DateTime.Now;
                LogFile.LogInfo($"Flow Log Flow Values: Elapsed: {dt3.Subtract(dt2).TotalMilliseconds} ms");
            }
            catch (Exception ex)
            {
                string msg = "Overriding ToString()";
                LogFile.LogError(MethodName, msg, ex, false, false, false);
            }
            finally
            {
                DateTime dtEndOverride = DateTime.Now;
                // The null-conditional covers logs whose array was never created; these report 0
                // values.
                LogFile.LogInfo(MethodName, $"Duration, FlowValues: {NormalizedValue_Normal?.Length ?? 0}: {dtEndOverride.Subtract(dtStartOverride).TotalMilliseconds} ms");
            }

            return ReturnString.ToString();

        }
    }
}
