/*
 * Parses the 51-byte settings block read from an AG meter datalogger, together with the time it
 * was read. It yields a start date, text fields, cycle period, K-factor, wrap count and log index.
 * From these it derives how many cycles have elapsed since the start and how far that differs from
 * the cycles the meter reports having logged. All parsing happens in the constructor, which sets
 * Valid false and stops on null input, a wrong length, an invalid start date or any exception.
 * ToString formats the results for troubleshooting.
 */
using Serilog;
using System;
using System.Reflection;
using System.Text;

namespace FlowInspector3
{
    public class AGMeterSettingsRead
    {
        /// <summary>
        /// Holds the bytes as received; ToString prints them in hex and treats null as the no-data
        /// case.
        /// </summary>
        public byte[] raw;
        public bool Valid;
        public DateTime StartDateLocal;
        public string DLNText7;
        public string DLIDText17;



        public int PulseCyclePeriod2Bytes;  //2 bytes; cycle duration is this value * 100ms
        public bool StopWhenFull;    //1 bytes 0x00 (0=false, 1=true)
        public string IDType2;   //2 bytes ID_TYPE
        public byte[] IDTypeSourceBytes;
        /// <summary>
        /// Keeps KFactor as parsed, so ToString can show it next to the public, writable KFactor.
        /// </summary>
        private decimal KFactor_Original;
        public decimal KFactor;  //4-byte value read is in Hex Format*10000, e.g. 0x00086A18 = 551960/10000 = .55196
        /// <summary>
        /// Each wrap counts as 65536 logged cycles in CyclesLoggedTotal, and FlowLogIndex adds the
        /// remainder.
        /// </summary>
        public byte WrapCount;
        public ushort FlowLogIndex;
        public ulong TotalNormlizedFlow5;
        public DateTime ReadDateLocal;
        public TimeSpan ElapsedDuration;
        public double SecondsElapsedTotal;
        public ulong CyclesElapsedTotal;
        public TimeSpan ExpectedDuration;
        public double SecondsExpectedTotal;
        public ulong CyclesExpectedTotal;
        public DateTime ExpectedEndDate;
        public ulong CyclesLoggedTotal;

        //Utility added, not from meter:
        public long ExpectedCyclesVariance;
        public bool ReadDateStoredAsLocal;
        public FTCycle CycleObject;
        public DateTime ActualStartDateWhenWrapped;


        //Initializer / Constructor - takes Raw Modbus Read Bytes and parses the data array
        public AGMeterSettingsRead(byte[] bytes, DateTime ReadDate)
        {
            string methodName = "AGMeterSettingsRead_Constructor";

            // raw is set before validation, and every field then gets a default, so a failed parse
            // still leaves defined values.
            raw = Utilities.ByteArrayCopy(bytes);
            StartDateLocal = new DateTime(0);
            DLNText7 = "";
            DLIDText17 = "";
            PulseCyclePeriod2Bytes = 0;
            StopWhenFull = false;
            IDType2 = "";
            IDTypeSourceBytes = new byte[0];
            KFactor = (0);
            WrapCount = 0;
            FlowLogIndex = 0;
            TotalNormlizedFlow5 = 0;
            ReadDateLocal = new DateTime(0);
            ElapsedDuration = new TimeSpan(0);
            SecondsElapsedTotal = 0;
            CyclesElapsedTotal = 0;
            ExpectedCyclesVariance = 0;
            ReadDateStoredAsLocal = false;
            ExpectedDuration = new TimeSpan(0);
            SecondsExpectedTotal = 0;
            CyclesExpectedTotal = 0;
            ExpectedEndDate = new DateTime(0);
            CyclesLoggedTotal = 0;
            ActualStartDateWhenWrapped = new DateTime(0);

            Valid = true;

            try
            {
                if (bytes == null)
                {
                    LogFile.LogErrorNoException(methodName, "Meter Settings Invalid, source byte[] = NULL; Cannot Continue..", false, false);
                    Valid = false;
                    return;
                }
                // The fields below are read at fixed offsets ending at byte 50, so exactly 51
                // bytes are required.
                if (bytes.Length != 51)
                {
                    LogFile.LogWarning(methodName, String.Format("Meter Settings Invalid # of Bytes: {0}, Expected: 55; Cannot Continue..", bytes.Length), false, false);
                    Valid = false;
                    return;
                }

                // Bytes 0 to 3 hold the start date, and every duration below is measured from it,
                // so an invalid date rejects the block.
                DateTime testDLSDateTime = Utilities.ByteArrayToDataLoggerStartDateTime(Utilities.ByteArraySubarray(bytes, 0, 4));
                if (Utilities.IsDateTimeStartValid(testDLSDateTime) == false)
                {
                    LogFile.LogWarning(methodName, String.Format("Setup Date from Meter Datalogger is not valid: {0}, Cannot Continue..", testDLSDateTime), false, false);
                    Valid = false;
                    return;
                }
                StartDateLocal = testDLSDateTime;

                // Bytes 4 to 10 and 11 to 27 are text with unprintable characters stripped.
                DLNText7 = Utilities.ByteArrayToString_RemoveUnprintableASCIICharacters(Utilities.ByteArraySubarray(bytes, 4, 7));
                DLIDText17 = Utilities.ByteArrayToString_RemoveUnprintableASCIICharacters(Utilities.ByteArraySubarray(bytes, 11, 17));

                // Bytes 28 and 29 also build CycleObject below, whose CycleDurationSeconds drives
                // all the cycle arithmetic.
                PulseCyclePeriod2Bytes = Utilities.ByteArrayToUShort(bytes, 28);

                // Only the exact byte value 1 gives true.
                StopWhenFull = bytes[30] == 1;

                IDTypeSourceBytes = Utilities.ByteArraySubarray(bytes, 31, 2);       //2 Bytes: byte[31], byte[32]
                IDType2 = Utilities.ByteArrayToIDType(IDTypeSourceBytes, 0);

                KFactor = Utilities.ByteArrayToKFactorV2Decimal(bytes, 33);              //convert the 4 bytes to the kfactor
                KFactor_Original = KFactor;

                // KFactor is read from byte 33; WrapCount is byte 43, FlowLogIndex is bytes 44 and
                // 45, and the 5-byte total fills bytes 46 to 50.
                WrapCount = bytes[43];    
                FlowLogIndex = Utilities.ByteArrayToUShort(bytes, 44);    
                TotalNormlizedFlow5 = Utilities.ByteArrayBE5ToULong(bytes, 46);   
                // A non-zero total is only logged and does not affect Valid.
                if(TotalNormlizedFlow5 > 0)
                {
                    LogFile.LogWarning(methodName, String.Format(">0 TotalNormlizedFlow for TotalNormlizedFlow5: {0}" , TotalNormlizedFlow5), false, false);
                }

                CycleObject = new FTCycle(Utilities.ByteArraySubarray(bytes, 28, 2));

                ReadDateLocal = ReadDate;
                ElapsedDuration = ReadDate.Subtract(StartDateLocal);                
                SecondsElapsedTotal = ElapsedDuration.TotalSeconds;

                // The ulong cast drops fractional seconds before the integer division, and a zero
                // cycle duration yields 0; for example, 58,000 s at 60 s per cycle gives 966.
                CyclesElapsedTotal = (CycleObject.CycleDurationSeconds > 0) ? (ulong)SecondsElapsedTotal / CycleObject.CycleDurationSeconds : 0;
                // Example: WrapCount 2 and FlowLogIndex 100 give 2 * 65536 + 100 = 131,172 logged
                // cycles.
                CyclesLoggedTotal = ((ulong)WrapCount * 65536) + FlowLogIndex;

                // When the meter stops when full or has never wrapped, the logged cycles fix an
                // expected end date, and elapsed time past that date is clamped back to it.
                if (StopWhenFull == true || WrapCount == 0)
                {
                    SecondsExpectedTotal = CyclesLoggedTotal * CycleObject.CycleDurationSeconds;
                    ExpectedEndDate = StartDateLocal.AddSeconds(SecondsExpectedTotal);
                    ExpectedDuration = ExpectedEndDate.Subtract(StartDateLocal);
                    double duration = ExpectedDuration.Subtract(ElapsedDuration).TotalSeconds;
                    if (duration < 0)
                    {
                        // If the overshoot in cycles exceeds the slots left below 65536, the
                        // variance is capped at minus those remaining slots.
                        if (Math.Abs(duration) / CycleObject.CycleDurationSeconds > (65536 - CyclesLoggedTotal))
                        {
                            ExpectedCyclesVariance = -1 * (long)(65536 - CyclesLoggedTotal);
                        }
                        else
                        {
                            // Otherwise the variance is the overshoot truncated toward zero. For
                            // example, 1000 logged cycles at 60 s expect 60,000 s, so 70,000 s
                            // elapsed gives -10,000 s, 166.7 cycles, and a variance of -166.
                            // Elapsed then becomes 60,000 s and 1000 cycles.
                            ExpectedCyclesVariance = (long)((CycleObject.CycleDurationSeconds > 0) ? duration / CycleObject.CycleDurationSeconds : 0);
                        }
                        ElapsedDuration = ExpectedDuration;                                                                        //Set Elapsed == Expected since elapsed was too long for meter based on wrap count and cycle count
                        SecondsElapsedTotal = ElapsedDuration.TotalSeconds;
                        CyclesElapsedTotal = (CycleObject.CycleDurationSeconds > 0) ? (ulong)SecondsElapsedTotal / CycleObject.CycleDurationSeconds : 0;
                    }
                    else
                    {
                        // Within the expected time, the variance is logged minus elapsed cycles,
                        // for example 1000 - 966 = 34.
                        ExpectedCyclesVariance = ((long)CyclesLoggedTotal - (long)CyclesElapsedTotal);
                    }
                }         
                else
                {
                    // With a wrapped log and StopWhenFull false there is no expected end date, so
                    // elapsed is left unclamped.
                    ExpectedCyclesVariance = ((long)CyclesLoggedTotal - (long)CyclesElapsedTotal);
                }

                Valid = true;
            }
            catch (Exception ex)
            {
                // An exception marks the block invalid, and fields already parsed keep their
                // values.
                string msg = "Parsing Meter Datalogger Settings: " + bytes.Length + " bytes";
                LogFile.LogError(methodName, msg, ex, false, false, false);
                Valid = false;
            }
        }

        //Used primarily for troubleshooting; outputs the bytes read and hex into a string
        public override string ToString()
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            var sb = new StringBuilder("\n===== AG Meter Datalogger Settings =====\n");
            try
            {
                if (raw == null)
                {
                    sb.Append(String.Format("byte[] = NULL, cannot continue\n"));
                    sb.Append(String.Format("Valid: {0}\n", Valid));
                    return sb.ToString();
                }

                // This flag turns off only the hex line; the parsed values still print.
                if (!Globals.SuppressHexRawOutput)
                {
                    sb.Append("Settings (Raw Hex Bytes): " + Utilities.ByteArrayToHexForDisplay(raw) + "\n");
                }
                sb.Append(String.Format("Valid: {0}\n", Valid));
                sb.Append(String.Format("Length of Original Byte[]: {0}\n", raw.Length));

                // Parsed fields print only for a valid block, because a failed parse leaves
                // defaults.
                if (Valid == false)
                {
                    return sb.ToString();
                }

                sb.Append(String.Format("StartDateLocal: {0}\n", StartDateLocal));
                sb.Append("DLNText7: " + DLNText7 + "\n");
                sb.Append("DLIDText17: " + DLIDText17 + "\n");

                sb.Append(String.Format("PulseCyclePeriod2Bytes: {0}\n", PulseCyclePeriod2Bytes));
                sb.Append(String.Format("Cycle Data: {0}\n", CycleObject));
                sb.Append(String.Format("StopWhenFull: {0}\n", StopWhenFull));
                sb.Append("IDTypeSourceBytes: " + Utilities.ByteArrayToHexForDisplay(IDTypeSourceBytes) + "\n");
                sb.Append("IDType2: " + IDType2 + "\n");
                sb.Append(String.Format("KFactor: {0}\n", KFactor));
                sb.Append(String.Format("KFactor_Original: {0}\n", KFactor_Original));
                sb.Append(String.Format("WrapCount: {0}\n", WrapCount));
                // The percentage uses integer arithmetic: FlowLogIndex 32768 prints 50, and
                // anything below 656 prints 0.
                sb.Append(String.Format("FlowLogIndex: {0}/{1} {2}% (Written)\n", FlowLogIndex, 65536, (FlowLogIndex * 100 / 65536)));
                sb.Append(String.Format("TotalNormalizedFlow5: {0}\n", TotalNormlizedFlow5));
                sb.Append(String.Format("ReadDateLocal: {0}\n", ReadDateLocal));
                sb.Append(String.Format("ElapsedDuration: {0}\n", ElapsedDuration));
                sb.Append(String.Format("SecondsElapsedTotal: {0}\n", SecondsElapsedTotal));
                sb.Append(String.Format("CyclesElapsedTotal: {0}\n", CyclesElapsedTotal));
                sb.Append(String.Format("ExpectedCyclesVariance: {0}\n", ExpectedCyclesVariance)); 
            }
            catch (Exception ex)
            {
                string msg = "Overriding ToString()";
                LogFile.LogError(methodName, msg, ex, false, false, false);
            }

            return sb.ToString();
        }
    }
}
