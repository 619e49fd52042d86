using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Threading;

namespace FlowInspector3
{
    /// <summary>
    /// Helpers shared by the whole program. Multi-byte numbers from the meters are big-endian: the
    /// first byte is the most significant.
    /// </summary>
    public static partial class Utilities
    {
        #region Byte Arrays
        /// <summary>
        /// A copy of the array; null gives null.
        /// </summary>
        public static byte[] ByteArrayCopy(byte[] Source)
        {
            return (byte[])Source?.Clone();
        }

        /// <summary>
        /// Up to Length bytes from Offset, fewer where the array ends first.
        /// </summary>
        public static byte[] ByteArraySubarray(byte[] Source, int Offset, int Length)
        {
            byte[] result = new byte[Math.Max(0, Math.Min(Length, Source.Length - Offset))];
            Array.Copy(Source, Math.Min(Offset, Source.Length), result, 0, result.Length);
            return result;
        }

        public static void ByteArrayCopyToPosition(byte[] Source, ref byte[] Destination, int Position)
        {
            Array.Copy(Source, 0, Destination, Position, Source.Length);
        }

        /// <summary>
        /// Exactly Length bytes: the source cut to Length, or filled out with 0x00.
        /// </summary>
        public static byte[] ByteArrayPadNullsWithTrim(byte[] Source, int Length)
        {
            byte[] result = new byte[Length];
            Array.Copy(Source, result, Math.Min(Source.Length, Length));
            return result;
        }

        public static int ByteArrayCountOfNulls(byte[] Source, out List<int> IndexesOfNulls)
        {
            IndexesOfNulls = new List<int>();
            for (int i = 0; i < Source.Length; i++)
            {
                if (Source[i] == 0x00)
                {
                    IndexesOfNulls.Add(i);
                }
            }
            return IndexesOfNulls.Count;
        }

        public static int IndexOfByteToFindInToSearch(byte ToFind, byte[] ToSearch)
        {
            return Array.IndexOf(ToSearch, ToFind);
        }

        public static T ByteArrayToStructure<T>(byte[] Source) where T : struct
        {
            GCHandle handle = GCHandle.Alloc(Source, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }
        #endregion

        #region Numbers
        private static ulong ByteArrayBigEndianToULong(byte[] Source, int Offset, int Count)
        {
            ulong value = 0;
            for (int i = 0; i < Count; i++)
            {
                value = (value << 8) | Source[Offset + i];
            }
            return value;
        }

        public static ushort ByteArrayToUShort(byte[] Source, int Offset)
        {
            return (ushort)ByteArrayBigEndianToULong(Source, Offset, 2);
        }

        public static uint ByteArrayToUInt(byte[] Source, int Offset)
        {
            return (uint)ByteArrayBigEndianToULong(Source, Offset, 4);
        }

        public static ulong ByteArrayBE5ToULong(byte[] Source, int Offset)
        {
            return ByteArrayBigEndianToULong(Source, Offset, 5);
        }

        public static byte[] UShortToByteArray(ushort Value)
        {
            return new byte[] { (byte)(Value >> 8), (byte)Value };
        }

        /// <summary>
        /// The Modbus CRC-16 (polynomial 0xA001 reflected, start 0xFFFF) of the bytes, as the value
        /// its two bytes give read with ByteArrayToUShort: Modbus sends the low byte first.
        /// </summary>
        public static ushort ByteArrayModbusCRCAsUShort(byte[] Source)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in Source)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return (ushort)((crc << 8) | (crc >> 8));
        }

        public static float ByteArrayToFloat(byte[] Source, int Offset)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(ByteArrayToUInt(Source, Offset)), 0);
        }

        public static double ByteArrayToDouble(byte[] Source, int Offset)
        {
            return BitConverter.Int64BitsToDouble((long)ByteArrayBigEndianToULong(Source, Offset, 8));
        }

        /// <summary>
        /// FT loggers hold the K-factor as an 8-byte double, as their event log does.
        /// </summary>
        public static decimal ByteArrayToKFactorFTDecimal(byte[] Source, int Offset)
        {
            return (decimal)ByteArrayToDouble(Source, Offset);
        }

        /// <summary>
        /// AG V2 loggers hold the K-factor as 4 bytes counting ten-thousandths.
        /// </summary>
        public static decimal ByteArrayToKFactorV2Decimal(byte[] Source, int Offset)
        {
            return ByteArrayToUInt(Source, Offset) / 10000m;
        }
        #endregion

        #region Text
        public static string ByteToHexForDisplay(byte Value)
        {
            return Value.ToString("X2");
        }

        /// <summary>
        /// "01 3C 5A"; null gives "".
        /// </summary>
        public static string ByteArrayToHexForDisplay(byte[] Source)
        {
            return Source == null ? "" : BitConverter.ToString(Source).Replace('-', ' ');
        }

        /// <summary>
        /// The printable ASCII characters (0x20 to 0x7E) of the bytes, others left out.
        /// </summary>
        public static string ByteArrayToString_RemoveUnprintableASCIICharacters(byte[] Source)
        {
            return new string(Source.Where(b => b >= 0x20 && b <= 0x7E).Select(b => (char)b).ToArray());
        }

        public static string ByteArrayUntilNULLToString(byte[] Source)
        {
            return Encoding.ASCII.GetString(Source.TakeWhile(b => b != 0x00).ToArray());
        }

        /// <summary>
        /// The meter type: two ASCII characters, such as "IM".
        /// </summary>
        public static string ByteArrayToIDType(byte[] Source, int Offset)
        {
            return ByteArrayToString_RemoveUnprintableASCIICharacters(ByteArraySubarray(Source, Offset, 2));
        }

        public static byte[] StringToByteArray(string Text)
        {
            return Encoding.ASCII.GetBytes(Text);
        }

        public static string[] StringArrayCopy(string[] Source, int StartIndex = 0)
        {
            return Source.Skip(StartIndex).ToArray();
        }

        /// <summary>
        /// Pads a label to Width so that the values after it line up; a longer label keeps one
        /// space after it.
        /// </summary>
        public static string PadLead(string Text, int Width)
        {
            return (Text ?? "").PadRight(Width - 1) + " ";
        }

        /// <summary>
        /// Invariant culture, so that exported files read the same everywhere. HighPrecision, for
        /// K-factors, keeps up to six decimals; otherwise three are shown.
        /// </summary>
        public static string FormatDoubleForExport(double Value, bool HighPrecision = false)
        {
            return Value.ToString(HighPrecision ? "0.0#####" : "0.000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// For example "1 Day, 2 Hours, 30 Seconds": parts that are zero are left out, and a
        /// negative span starts with "-".
        /// </summary>
        public static string FormatCycleTimeSpan(TimeSpan Span)
        {
            TimeSpan length = Span.Duration();
            List<string> parts = new List<string>();
            void AddPart(int Count, string Unit)
            {
                if (Count != 0)
                {
                    parts.Add(Count + " " + Unit + (Count == 1 ? "" : "s"));
                }
            }
            AddPart(length.Days, "Day");
            AddPart(length.Hours, "Hour");
            AddPart(length.Minutes, "Minute");
            AddPart(length.Seconds, "Second");
            return (Span < TimeSpan.Zero ? "-" : "") + (parts.Count > 0 ? string.Join(", ", parts) : "0 Seconds");
        }

        public static string GetLongDescriptionForDevice(DeviceTypes DeviceType)
        {
            switch (DeviceType)
            {
                case DeviceTypes.AG_MAIN:
                    return "AG/EX/iMAG Meter";
                case DeviceTypes.AG_V2_DATA:
                    return "AG/EX/iMAG Meter without RTC";
                case DeviceTypes.AG_NEW_DATA:
                    return "AG/EX/iMAG Meter with RTC";
                case DeviceTypes.FT_DATA:
                    return "FT 430/440/450 Meter with RTC";
                default:
                    return "Unknown Device";
            }
        }
        #endregion

        #region Dates and Times
        /// <summary>
        /// A data logger's start date is 4 bytes: the seconds since 2000-01-01 00:00:00.
        /// </summary>
        private static readonly DateTime DataLoggerEpoch = new DateTime(2000, 1, 1);

        public static DateTime ByteArrayToDataLoggerStartDateTime(byte[] Source)
        {
            return DataLoggerEpoch.AddSeconds(ByteArrayToUInt(Source, 0));
        }

        public static byte[] DateTimeToDLByteArray(DateTime Value)
        {
            uint seconds = (uint)Value.Subtract(DataLoggerEpoch).TotalSeconds;
            return new byte[] { (byte)(seconds >> 24), (byte)(seconds >> 16), (byte)(seconds >> 8), (byte)seconds };
        }

        /// <summary>
        /// A start is valid after 2000-01-01 (where an unset start falls) and before a day from
        /// now (erased memory reads as a date far ahead).
        /// </summary>
        public static bool IsDateTimeStartValid(DateTime Start)
        {
            return Start > DataLoggerEpoch && Start < DateTime.Now.AddDays(1);
        }

        /// <summary>
        /// Six bytes from Offset: the year less 2000, month, day, hour, minute and second. Bytes
        /// that make no date, such as an unwritten all-zero time, give DateTime(0).
        /// </summary>
        public static DateTime SixBytesToDateTime_Add2000ToYear(byte[] Source, int Offset)
        {
            try
            {
                return new DateTime(2000 + Source[Offset], Source[Offset + 1], Source[Offset + 2], Source[Offset + 3], Source[Offset + 4], Source[Offset + 5]);
            }
            catch (ArgumentOutOfRangeException)
            {
                return new DateTime(0);
            }
        }

        public static TimeSpan SecondsToTimespan(uint Seconds)
        {
            return TimeSpan.FromSeconds(Seconds);
        }

        public static TimeSpan SecondsLongToTimespan(ulong Seconds)
        {
            return TimeSpan.FromSeconds(Seconds);
        }
        #endregion

        #region Data Logger Cycles and Commands
        /// <summary>
        /// Seconds of the standard cycles, by the index of their button in the setup window; index
        /// 12 is the custom cycle. AG V2 loggers have buttons for six cycles of their own.
        /// </summary>
        private static readonly uint[] StandardCycleSeconds = new uint[] { 15, 30, 60, 120, 300, 600, 900, 1800, 3600, 7200, 14400, 28800 };
        private static readonly uint[] AGV2CycleSeconds = new uint[] { 15, 60, 120, 240, 480, 960 };
        private const int CustomCycleIndex = 12;

        /// <summary>
        /// FT and new AG loggers: a custom cycle (high bit set, counting 15 second units) is always
        /// the custom button.
        /// </summary>
        public static int CycleSecondsTo_New_Index(bool IsCustom, ushort Cycles)
        {
            return IsCustom ? CustomCycleIndex : CycleIndexOrCustom(StandardCycleSeconds, Cycles);
        }

        /// <summary>
        /// AG V2 loggers keep seconds, and the setup window offers them their own six cycles: a
        /// length that no button offers is custom.
        /// </summary>
        public static int CycleSecondsTo_Old_Index(bool IsCustom, ushort Cycles)
        {
            return CycleIndexOrCustom(AGV2CycleSeconds, IsCustom ? Cycles * 15u : Cycles);
        }

        private static int CycleIndexOrCustom(uint[] CycleSeconds, uint Seconds)
        {
            int index = Array.IndexOf(CycleSeconds, Seconds);
            return index < 0 ? CustomCycleIndex : index;
        }

        /// <summary>
        /// The AG V2 logger, slow to wake, gets a pause before each command.
        /// </summary>
        public static int GetForcedDelayBeforeCommandsForDevice_ms(DeviceTypes DeviceType, DeviceCommands Command)
        {
            return DeviceType == DeviceTypes.AG_V2_DATA ? 500 : 0;
        }

        /// <summary>
        /// A logger that restarts, or erases or writes its memory, gets time to finish.
        /// </summary>
        public static int GetForcedDelayAfterCommandForDevice_ms(DeviceTypes DeviceType, DeviceCommands Command)
        {
            switch (Command)
            {
                case DeviceCommands.FT_DATA_SET_RESET_PROCESSOR:
                    return 5000;
                case DeviceCommands.FT_DATA_SET_ERASE_EEPROM:
                case DeviceCommands.FT_DATA_SET_CLEAR_EVENT_LOG:
                    return 2000;
                case DeviceCommands.FT_DATA_SET_METER_SETTINGS:
                case DeviceCommands.AG_V2_DATA_SET_METER_SETTINGS:
                    return 1000;
                default:
                    return 0;
            }
        }
        #endregion

        #region Program, Files and Waiting
        public static string GetCurrentProgramFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static bool AppendStringToFile(string Text, string FileName)
        {
            return WriteListStringToFile(new List<string> { Text }, FileName);
        }

        /// <summary>
        /// Adds the lines at the end of the file, which is created if missing.
        /// </summary>
        public static bool WriteListStringToFile(List<string> Lines, string FileName)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            try
            {
                File.AppendAllLines(FileName, Lines);
                return true;
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, "Writing to file: " + FileName, ex);
                return false;
            }
        }

        /// <summary>
        /// Traces the entry to a function. LogToFileOnly is LogFile's flag of that name: the trace
        /// goes only to the Trace listeners either way.
        /// </summary>
        public static void OutputFunction(string FunctionName, bool LogToFileOnly = false)
        {
            Trace.WriteLine("FunctionEntry: " + FunctionName);
        }

        /// <summary>
        /// Waits for Milliseconds. Once the main window has handed in the status line, its
        /// dispatcher runs meanwhile, so the window and the status line keep drawing during long
        /// work on the UI thread.
        /// </summary>
        public static void Wait(double Milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                if (Globals.TextBlockStatusHandedIn)
                {
                    DoEvents();
                }
                double left = Milliseconds - watch.Elapsed.TotalMilliseconds;
                if (left > 0)
                {
                    Thread.Sleep((int)Math.Ceiling(Math.Min(left, 10)));
                }
            } while (watch.Elapsed.TotalMilliseconds < Milliseconds);
        }

        private static void DoEvents()
        {
            Dispatcher dispatcher = Globals.TextBlockStatus.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
            }
        }
        #endregion
    }
}
