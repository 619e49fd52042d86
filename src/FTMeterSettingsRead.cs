/*
 * Decodes the 56-byte settings block read from the meter datalogger and relates it to the moment
 * it was read. The constructor checks version and size, then slices fixed offsets into the
 * following fields: start date, two text fields, cycle period, stop flag, IDType2, K factor, wrap
 * count, flow log index, five-byte total and event log index. It builds an FTCycle from the same
 * two cycle bytes. From that cycle length and the read time passed in, it counts how many cycles
 * should have elapsed and compares that count with the flow log index, with extra handling near
 * the 16-bit index limit. Each failure logs, sets Valid false and leaves the later fields at their
 * defaults.
 */
using OxyPlot.Wpf;
using Serilog;
using Serilog.Exceptions;
using System;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using static FlowInspector3.Utilities;

namespace FlowInspector3
{
    /// <summary>
    /// Meter Datalogger Settings (Pulled into our app).
    /// Reference: "IP64_-_Datasheet_-_v1.09"
    /// </summary>
    public class FTMeterSettingsRead
    {
        public byte[] raw;
        public bool Valid;
        public byte DataBlockVersion;

        public DateTime StartDateUTC;
        public DateTime StartDateLocal;
        public string DLNText7;
        public string DLIDText17;

        public int PulseCyclePeriod2Bytes;
        public bool StopWhenFull;

        public string IDType2;
        public decimal KFactor;

        public byte WrapCount;
        public ushort FlowLogIndex;

        public ulong TotalNormlizedFlow5;

        public ushort EventLogIndex;

        public DateTime ReadDateUTC;
        public DateTime ReadDateLocal;
        public TimeSpan ElapsedDuration;
        public double SecondsElapsedTotal;

        public int CyclesElapsedTotal;

        public int ExpectedCyclesVariance;

        public FTCycle CycleObject;

        /// <summary>
        /// ReadDateArgUTC is subtracted directly from the decoded start date, which is treated as
        /// UTC, so the read time must be UTC too.
        /// </summary>
        public FTMeterSettingsRead(byte[] bytes, DateTime ReadDateArgUTC)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            // Create Initial Declaration....
            raw = Utilities.ByteArrayCopy(bytes);
            Valid = true;

            DataBlockVersion = 0;

            StartDateUTC = new DateTime(0);
            StartDateLocal = new DateTime(0);
            DLNText7 = "";
            DLIDText17 = "";

            PulseCyclePeriod2Bytes = 0;
            StopWhenFull = false;

            IDType2 = "";
            KFactor = 0.0M;

            WrapCount = 0;
            FlowLogIndex = 0;

            TotalNormlizedFlow5 = 0;

            EventLogIndex = 0;

            ReadDateUTC = new DateTime(0);
            ReadDateLocal = new DateTime(0);
            ElapsedDuration = new TimeSpan(0);
            SecondsElapsedTotal = 0;

            CyclesElapsedTotal = 0;

            ExpectedCyclesVariance = 0;


            // Create Populated Data....
            try
            {
                // Check for Invalid Result
                if (bytes == null)
                {
                    LogFile.LogErrorNoException(MethodName, "Meter Settings Invalid, source byte[] = NULL; Cannot Continue..", false, false);
                    Valid = false;
                    return; //After this, no more bytes are required to be present..
                }

                // Read Bytes
                DataBlockVersion = bytes[0];
                // The version is checked first, so an empty array throws on bytes[0] and lands in
                // the catch.
                if (DataBlockVersion != 0x01)
                {
                    LogFile.LogWarning(MethodName, "FT Settings has Unsupported Data Block Version: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + ", Cannot Continue..", false, false);
                    Valid = false;
                    return; //After this, no more bytes are required to be present..
                }
                else if (bytes.Length != 56)
                {
                    // Only a block of exactly 56 bytes is decoded, because every later read uses a
                    // fixed offset up to index 55.
                    LogFile.LogWarning(MethodName, $"FT Settings Invalid # of Bytes: {bytes.Length}, Expected: 56; Cannot Continue..", false, false);
                    Valid = false;
                    return; //After this, no more bytes are required to be present..
                }

                DateTime TempDT = ByteArrayToDataLoggerStartDateTime(Utilities.ByteArraySubarray(bytes, 1, 4));
                // A start date rejected by IsDateTimeStartValid stops parsing before any text
                // field or counter is set.
                if (!Utilities.IsDateTimeStartValid(TempDT))
                {
                    LogFile.LogWarning(MethodName, $"Setup Date from Meter Datalogger is not valid: {TempDT}, Cannot Continue..", false, false);
                    Valid = false;
                    return; //After this, no more bytes are required to be present..
                }
                StartDateUTC = TempDT;
                StartDateLocal = StartDateUTC.ToLocalTime();
                // Byte layout: 1-4 start date, 5-11 and 12-28 text, 29-30 cycle period, 31 stop
                // flag, 32-33 IDType2, 34 onwards K factor, 46 wrap count, 47-48 flow log index,
                // 49-53 total, 54-55 event log index.
                DLNText7 = ByteArrayToString_RemoveUnprintableASCIICharacters(Utilities.ByteArraySubarray(bytes, 5, 7));
                DLIDText17 = ByteArrayToString_RemoveUnprintableASCIICharacters(Utilities.ByteArraySubarray(bytes, 12, 17));

                PulseCyclePeriod2Bytes = Utilities.ByteArrayToUShort(bytes, 29);
                // Only 0x01 counts as true; any other byte reads as false.
                StopWhenFull = (bytes[31] == 0x01);

                IDType2 = Utilities.ByteArrayToIDType(Utilities.ByteArraySubarray(bytes, 32, 2), 0);
                KFactor = Utilities.ByteArrayToKFactorFTDecimal(bytes, 34);

                WrapCount = bytes[46];
                FlowLogIndex = ByteArrayToUShort(bytes, 47);

                TotalNormlizedFlow5 = Utilities.ByteArrayBE5ToULong(bytes, 49);
                // A non-zero total is logged as a warning but still kept.
                if (TotalNormlizedFlow5>0) LogFile.LogWarning(MethodName, $">0 TotalNormlizedFlow for TotalNormlizedFlow5: {TotalNormlizedFlow5}", false, false);

                EventLogIndex = ByteArrayToUShort(bytes, 54);


                // Cycle Object - make up here and use below...
                CycleObject = new FTCycle(Utilities.ByteArraySubarray(bytes, 29, 2));

                ReadDateUTC = ReadDateArgUTC;
                ReadDateLocal = ReadDateArgUTC.ToLocalTime();
                // The duration is negative if the read time is earlier than the decoded start, and
                // then the cycle count below is zero or negative.
                ElapsedDuration = ReadDateUTC.Subtract(StartDateUTC);
                SecondsElapsedTotal = ElapsedDuration.TotalSeconds;

                // Both operands are truncated to int before dividing, so partial cycles are
                // dropped: 3600.7 seconds at a 900-second cycle gives 4. A zero cycle length gives
                // 0 instead of dividing by zero.
                CyclesElapsedTotal = (CycleObject.CycleDurationSeconds > 0) ? ((int)SecondsElapsedTotal / (int)CycleObject.CycleDurationSeconds) : 0;
                // Variance = Flow Log Index - Cycles Elapsed Total
                ExpectedCyclesVariance = FlowLogIndex - CyclesElapsedTotal;

                //IMPORTANT! Addressing common instance where # is high and wraps back around..i.e. 65000 vs 65536.. %-diff is small, but provides for a Negative Variance..
                if (FlowLogIndex < ushort.MaxValue)
                {
                    // Provide for Wrapping of # due to ushort..
                    if ((Math.Abs(ExpectedCyclesVariance) + FlowLogIndex) > (ushort.MaxValue + 1))
                    {
                        // The adjustment applies only when the absolute variance plus the index
                        // exceeds 65536. For a positive variance that means twice the index minus
                        // the cycles is over 65536. For example, index 40000 with 10000 cycles
                        // gives variance 30000, and 30000 + 40000 = 70000, so the variance becomes
                        // 0.
                        if (ExpectedCyclesVariance > 0)
                        {
                            ExpectedCyclesVariance = 0; //If under max, #'s shouldn't wrap..
                        }
                        else
                        {
                            // For a negative variance, the test reduces to more than 65536 cycles
                            // having elapsed. For example, index 1000 with 70000 cycles gives
                            // -69000; 69000 + 1000 = 70000, so the variance becomes 65536 - 1000 -
                            // 1 = 64535.
                            ExpectedCyclesVariance = ushort.MaxValue + 1 - FlowLogIndex - 1;//So, if we're at 62534 and +1 moves to 62535, some things still wrap..
                        }
                    }
                }
                else
                {
                    // An index of 65535, the top of the ushort range, always reports zero
                    // variance.
                    ExpectedCyclesVariance = 0;

                }
            }
            catch (Exception ex)
            {
                string msg = "Parsing Meter Datalogger Settings: " + bytes.Length.ToString() + " bytes";
                LogFile.LogError(MethodName, msg, ex, false, false, false);
                Valid = false;
            }
        }

        public override string ToString()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            StringBuilder ReturnString = new StringBuilder("\n===== Meter Datalogger Settings =====\n");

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
                    ReturnString.Append("Settings (Raw Hex Bytes): " + Utilities.ByteArrayToHexForDisplay(raw) + "\n");
                }

                ReturnString.Append($"Valid: {Valid}\n");
                ReturnString.Append("DataBlockVersion: " + Utilities.ByteToHexForDisplay(DataBlockVersion) + "\n");
                ReturnString.Append($"Length of Original Byte[]: {raw.Length}\n");

                // An invalid object stops after the header lines, because its later fields may
                // still hold defaults.
                if (!Valid)
                {
                    return ReturnString.ToString();
                }

                ReturnString.Append($"StartDateUTC: {StartDateUTC}\n");
                ReturnString.Append($"StartDateLocal: {StartDateLocal}\n");
                ReturnString.Append("DLNText7: " + DLNText7 + "\n");
                ReturnString.Append("DLIDText17: " + DLIDText17 + "\n");

                ReturnString.Append($"PulseCyclePeriod2Bytes: {PulseCyclePeriod2Bytes}\n");
                ReturnString.Append($"Cycle Data: {CycleObject}\n");
                ReturnString.Append($"StopWhenFull: {StopWhenFull}\n");

                ReturnString.Append("IDType2: " + IDType2 + "\n");
                ReturnString.Append($"KFactor: {KFactor}\n");

                ReturnString.Append($"WrapCount: {WrapCount}\n");
                // Uses integer arithmetic: index 32768 shows 32768 * 100 / 65536 = 50%.
                ReturnString.Append($"FlowLogIndex: {FlowLogIndex}/{ushort.MaxValue + 1} {FlowLogIndex * 100 / (ushort.MaxValue + 1)}%\n");

                ReturnString.Append($"TotalNormalizedFlow5: {TotalNormlizedFlow5}\n");

                // The event log index is shown against 4095, also with integer division, so 2047
                // shows 49%.
                ReturnString.Append($"EventLogIndex: {EventLogIndex}/{4095} {EventLogIndex * 100 / (4095)}%\n");

                ReturnString.Append($"ReadDateUTC: {ReadDateUTC}\n");
                ReturnString.Append($"ReadDateLocal: {ReadDateLocal}\n");
                ReturnString.Append($"ElapsedDuration: {ElapsedDuration}\n");
                ReturnString.Append($"SecondsElapsedTotal: {SecondsElapsedTotal}\n");

                ReturnString.Append($"CyclesElapsedTotal: {CyclesElapsedTotal}\n");
                ReturnString.Append($"ExpectedCyclesVariance: {ExpectedCyclesVariance}\n");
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
