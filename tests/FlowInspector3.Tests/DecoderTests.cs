/*
 * Builds raw reply blocks byte by byte and checks what each decoder class reads from them,
 * including a false Valid for wrong versions, lengths and start dates. The builders are internal
 * so DataFileTests can build the same download blocks. The FT blocks built here start with the
 * version byte 1; the AG settings and flow log blocks have no version byte. Each bad-input check
 * lists blocks that must all give Valid false.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace FlowInspector3.Tests
{
    /// <summary>
    /// Each decoder is fed a block built by the layout its class documents. Multi-byte numbers are
    /// big-endian, and start dates are the seconds since 2000-01-01. Paths that reach a message
    /// box (FlowValue, FTEvent, FTMeterSettingsWrite, LogFile.LogError) can't run here.
    /// </summary>
    public class DecoderTests
    {
        private static readonly DateTime Start = new DateTime(2024, 5, 1, 8, 0, 0);

        internal static byte[] Block(params object[] parts)
        {
            // A string part becomes its ASCII bytes and a byte array is copied as it is. Any other
            // part becomes one byte, and Convert.ToByte throws for values outside 0 to 255.
            // Example: Block(1, "AB") gives 01 41 42.
            return parts.SelectMany(p => p is string s ? Encoding.ASCII.GetBytes(s) : p as byte[] ?? new[] { Convert.ToByte(p) }).ToArray();
        }

        internal static byte[] BigEndian(ulong value, int count)
        {
            // Most significant byte first, and bits above count bytes are dropped. Example:
            // BigEndian(1000, 2) gives 03 E8.
            return Enumerable.Range(0, count).Select(i => (byte)(value >> (8 * (count - 1 - i)))).ToArray();
        }

        internal static byte[] StartDate(DateTime date)
        {
            // Whole seconds since the base date, in four bytes. A start at the base date itself
            // gives zero, which both settings decoders refuse.
            return BigEndian((ulong)(date - new DateTime(2000, 1, 1)).TotalSeconds, 4);
        }

        internal static byte[] Text(string text, int length)
        {
            // Pads with NUL to the field width. Longer text is not cut, so it would shift every
            // later field.
            return Encoding.ASCII.GetBytes(text.PadRight(length, '\0'));
        }

        internal static byte[] FTSettings(DateTime start, ushort flowLogIndex, byte version = 1)
        {
            // Layout: version 1, start 4, meter number 7, ID 17, cycle 2 (60 s), stop-when-full 1,
            // ID type 2, the eight bytes of the double 1.25, 4 zero bytes, 1 zero byte, flow log
            // index 2, 5 zero bytes, and event log index 7 in 2 bytes. That totals 56 bytes.
            return Block(version, StartDate(start), Text("123456", 7), Text("METER ID 1", 17), BigEndian(60, 2), 1, "FT",
                         BigEndian((ulong)BitConverter.DoubleToInt64Bits(1.25), 8), new byte[4], 0, BigEndian(flowLogIndex, 2),
                         BigEndian(0, 5), BigEndian(7, 2));
        }

        internal static byte[] AGSettings(DateTime start, bool stopWhenFull, byte wrapCount, ushort flowLogIndex)
        {
            // Layout: start 4, meter number 7, ID 17, cycle 2, stop-when-full 1, ID type 2, 12500
            // in 4 bytes, 6 zero bytes, wrap count 1, flow log index 2, and 5 zero bytes, 51 in
            // all. The tests expect a K-factor of 1.25 from the 12500.
            return Block(StartDate(start), Text("654321", 7), Text("AG ID", 17), BigEndian(60, 2), stopWhenFull ? 1 : 0, "IM",
                         BigEndian(12500, 4), new byte[6], wrapCount, BigEndian(flowLogIndex, 2), BigEndian(0, 5));
        }

        [Theory]
        [InlineData(100, 100, 0)]
        [InlineData(65000, 65600, 535)]   // behind, across the index wrap: the room left before it
        [InlineData(65000, 100, 0)]       // ahead, across the index wrap
        public void FTMeterSettingsReadDecodesTheSettingsBlock(int flowLogIndex, int elapsedCycles, int expectedVariance)
        {
            // Half a cycle is added to the read time, so CyclesElapsedTotal must count whole
            // cycles only. In the wrap case with 65000 behind, the variance is 65535 - 65000 =
            // 535.
            var settings = new FTMeterSettingsRead(FTSettings(Start, (ushort)flowLogIndex), Start.AddSeconds(elapsedCycles * 60 + 30));

            Assert.True(settings.Valid);
            Assert.Equal(Start, settings.StartDateUTC);
            Assert.Equal(("123456", "METER ID 1", "FT"), (settings.DLNText7, settings.DLIDText17, settings.IDType2));
            Assert.True(settings.StopWhenFull);
            Assert.Equal(1.25m, settings.KFactor);
            Assert.Equal((flowLogIndex, 7), (settings.FlowLogIndex, settings.EventLogIndex));
            Assert.Equal(60u, settings.CycleObject.CycleDurationSeconds);
            Assert.Equal(elapsedCycles, settings.CyclesElapsedTotal);
            Assert.Equal(expectedVariance, settings.ExpectedCyclesVariance);
        }

        [Fact]
        public void FTMeterSettingsReadRejectsBadBlocks()
        {
            byte[] good = FTSettings(Start, 100);
            // Refused: a null block, version 2, a block one byte short of the 56, and a start date
            // of zero seconds.
            foreach (byte[] bad in new[] { null, FTSettings(Start, 100, 2), good.Take(55).ToArray(), FTSettings(new DateTime(2000, 1, 1), 100) })
            {
                Assert.False(new FTMeterSettingsRead(bad, DateTime.UtcNow).Valid);
            }
        }

        [Theory]
        [InlineData(true, 0, 100, 110, -10, 100)]       // stops when full: elapsed is capped at the logged cycles
        [InlineData(false, 1, 100, 65700, -64, 65700)]  // wraps: 65536 + 100 logged
        public void AGMeterSettingsReadDecodesTheSettingsBlock(bool stopWhenFull, int wrapCount, int flowLogIndex, int elapsedCycles, long expectedVariance, int expectedElapsedCycles)
        {
            // The read time falls exactly on a cycle boundary. In both rows the variance is the
            // logged count minus the elapsed count: 100 - 110 = -10, and 65636 - 65700 = -64. When
            // the logger stops when full, elapsed is reported as the logged 100.
            var settings = new AGMeterSettingsRead(AGSettings(Start, stopWhenFull, (byte)wrapCount, (ushort)flowLogIndex), Start.AddSeconds(elapsedCycles * 60));

            Assert.True(settings.Valid);
            Assert.Equal(Start, settings.StartDateLocal);
            Assert.Equal(("654321", "AG ID", "IM"), (settings.DLNText7, settings.DLIDText17, settings.IDType2));
            Assert.Equal(1.25m, settings.KFactor);
            Assert.Equal((ulong)(wrapCount * 65536 + flowLogIndex), settings.CyclesLoggedTotal);
            Assert.Equal(expectedVariance, settings.ExpectedCyclesVariance);
            Assert.Equal((ulong)expectedElapsedCycles, settings.CyclesElapsedTotal);
        }

        [Fact]
        public void AGMeterSettingsReadRejectsBadBlocks()
        {
            // Refused: null, a block one byte short of the 51, and a start date of zero seconds.
            foreach (byte[] bad in new[] { null, AGSettings(Start, true, 0, 100).Take(50).ToArray(), AGSettings(new DateTime(2000, 1, 1), true, 0, 100) })
            {
                Assert.False(new AGMeterSettingsRead(bad, DateTime.Now).Valid);
            }
        }

        [Fact]
        public void FTFlowLogDecodesValuesAndReportsProgressOnTheStatusLine()
        {
            // The status line is primed so the test can see that decoding leaves StatusAtomicText
            // unchanged and sets StatusAppendText.
            Globals.StatusAtomicText = "Opening File ..";
            var flowLog = new FTFlowLog(Block(1, BigEndian(10, 2), BigEndian(20, 2), BigEndian(0xFFFF, 2)));

            Assert.True(flowLog.Valid);
            // Each value is printed as a plain number followed by a space, and 0xFFFF is read as
            // 65535.
            Assert.Contains("Sample Periods: 3\nNormalized Values:\n10 20 65535 ", flowLog.ToString());
            Assert.Equal(("Opening File ..", "; Flow Values complete"), (Globals.StatusAtomicText, Globals.StatusAppendText));

            // Refused: null, an odd count of bytes after the version byte, version 2, and a
            // version byte with no values after it.
            foreach (byte[] bad in new[] { null, Block(1, 0, 10, 0), Block(2, 0, 10), Block(1) })
            {
                Assert.False(new FTFlowLog(bad).Valid);
            }
        }

        [Fact]
        public void AGFlowLogDecodesPulseCounts()
        {
            var flowLog = new AGFlowLog(Block(BigEndian(50, 2), BigEndian(1000, 2)));

            Assert.True(flowLog.Valid);
            Assert.Contains("Sample Periods: 2\nNormalized Values:\n50 1000 ", flowLog.ToString());
            // Without a version byte, an AG flow log is refused for null, for an odd length of
            // three bytes, and for an empty block.
            foreach (byte[] bad in new[] { null, Block(0, 50, 0), new byte[0] })
            {
                Assert.False(new AGFlowLog(bad).Valid);
            }
        }

        [Fact]
        public void FTEventLogWithoutAnInitializeEventFallsBackToKFactorOne()
        {
            Globals.StatusAtomicText = "Opening File ..";
            // A block of only its version byte is valid but holds no events. With no initialize
            // event the initial K-factor is 1.0, and a message is added to FileOpen_Errors.
            var eventLog = new FTEventLog(Block(1));

            Assert.True(eventLog.Valid);
            Assert.Empty(eventLog.EventList);
            Assert.Equal(1.0, eventLog.KFactorInitial);
            Assert.Contains("No Initial KFactor", Globals.FileOpen_Errors.Last());
            Assert.Equal("; Events complete", Globals.StatusAppendText);

            // Refused: null, version 1 followed by 20 bytes, and version 2 followed by 19 bytes.
            foreach (byte[] bad in new[] { null, Block(1, new byte[20]), Block(2, new byte[19]) })
            {
                Assert.False(new FTEventLog(bad).Valid);
            }
        }

        [Fact]
        public void FTFirmwareVersionReadSplitsVersionAndIDType()
        {
            // The reply is the version byte, the firmware text, a NUL, the ID type and a closing
            // NUL. A reply that stops after the first NUL gives an empty ID type.
            var version = new FTFirmwareVersionRead(Block(1, "CP-14276_04.10", 0, "FT4", 0));
            Assert.True(version.Valid);
            Assert.Equal(("CP-14276_04.10", "FT4"), (version.FirmwareVersionASCII, version.IDType2));

            var noIDType = new FTFirmwareVersionRead(Block(1, "CP1", 0));
            Assert.Equal(("CP1", ""), (noIDType.FirmwareVersionASCII, noIDType.IDType2));

            // Refused: null, empty, version 2, a version byte followed only by a NUL, and text
            // with no closing NUL.
            foreach (byte[] bad in new[] { null, new byte[0], Block(2, "A", 0), Block(1, 0), Block(1, "AB") })
            {
                Assert.False(new FTFirmwareVersionRead(bad).Valid);
            }
        }

        [Fact]
        public void FTRTCStatusDecodesClockAndBattery()
        {
            // The clock bytes 24, 5, 1, 12, 0, 30 read as 12:00:30 on the fifth month's first day
            // of 2024. The two clocks passed in are five hours apart, so the local reading is
            // 07:00:30. The 30 s difference is measured against the UTC clock passed in. Battery
            // byte 1 reads as low, and 5 as unknown.
            var status = new FTRTCStatus(new DateTime(2024, 5, 1, 7, 0, 0), new DateTime(2024, 5, 1, 12, 0, 0), Block(1, 24, 5, 1, 12, 0, 30, 1));

            Assert.True(status.Valid);
            Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 30), status.RTCUTCConverted);
            Assert.Equal(new DateTime(2024, 5, 1, 7, 0, 30), status.RTCLocalFromUTC);
            Assert.Equal(TimeSpan.FromSeconds(30), status.RTC_UTC_Difference);
            Assert.Equal(FTRTCBatteryStatus.RTC_BATTERY_LOW, status.RTCBatteryStatus);
            Assert.Equal(FTRTCBatteryStatus.RTC_BATTERY_UNKNOWN, new FTRTCStatus(DateTime.Now, DateTime.UtcNow, Block(1, 24, 5, 1, 12, 0, 30, 5)).RTCBatteryStatus);
        }

        [Theory]
        [InlineData(new byte[] { 2, 0x25, 22, 3 }, true)]    // expired clock found at power on
        [InlineData(new byte[] { 2, 0x25, 21, 3 }, false)]
        [InlineData(new byte[] { 2, 24, 5, 1, 12, 0, 30, 0 }, false)]
        public void FTRTCStatusRejectsOtherRepliesAndFlagsSetupCodes(byte[] reply, bool requiresSetup)
        {
            // Each reply here starts with 2 and is refused. RTCRequiresSetup must be set only for
            // the reply 2, 0x25, 22.
            var status = new FTRTCStatus(DateTime.Now, DateTime.UtcNow, reply);
            Assert.False(status.Valid);
            Assert.Equal(requiresSetup, status.RTCRequiresSetup);
        }

        [Fact]
        public void FTRTCIntervalReadsTheIntervalByte()
        {
            // Exactly two bytes, version 1 then the interval. A third byte or version 2 is
            // refused.
            var interval = new FTRTCInterval(Block(1, 24));
            Assert.True(interval.Valid);
            Assert.Equal(24, interval.RTCInterval);
            foreach (byte[] bad in new[] { null, Block(2, 24), Block(1, 24, 0) })
            {
                Assert.False(new FTRTCInterval(bad).Valid);
            }
        }

        [Theory]
        [InlineData(0x00, 0x3C, 60, 2, 1, false, 0)]      // 1 minute: the third FT button, the second AG V2 one
        [InlineData(0x80, 0x04, 60, 12, 1, true, 4)]     // custom: 4 units of 15 s
        [InlineData(0x80, 0x01, 15, 0, 0, false, 0)]     // the hidden cycle
        [InlineData(0x00, 0x5A, 90, 12, 12, false, 90)]  // no button has 90 s
        public void FTCycleDecodesCycleAndStorageDurations(byte high, byte low, int seconds, int newIndex, int oldIndex, bool isCustom, int customCount)
        {
            // Two bytes, high first. In these cases, with 0x80 clear the low byte is the cycle in
            // seconds (0x3C is 60, 0x5A is 90). With 0x80 set the low byte counts 15 s units, so
            // 0x04 gives 60 s and 0x01 gives 15 s. Storage is always 65536 cycles.
            var cycle = new FTCycle(new[] { high, low });

            Assert.True(cycle.Valid);
            Assert.Equal((uint)seconds, cycle.CycleDurationSeconds);
            Assert.Equal(65536ul * (ulong)seconds, cycle.StorageDurationSeconds);
            Assert.Equal((newIndex, oldIndex, isCustom, customCount), (cycle.ControlIndex_New, cycle.ControlIndex_Old, cycle.IsCustom, (int)cycle.CustomCount));
        }

        [Fact]
        public void FTCycleShowsDurationsAndRejectsWrongSizes()
        {
            var cycle = new FTCycle(new byte[] { 0x00, 0x3C });
            // 65536 one-minute cycles are 1092 hours and 16 minutes, which is shown as 45 days, 12
            // hours and 16 minutes.
            Assert.Equal(("1 Minute", "45 Days, 12 Hours, 16 Minutes"), (cycle.CycleDuration, cycle.StorageDuration));
            // Only a block of exactly two bytes is valid.
            foreach (byte[] bad in new[] { null, new byte[1], new byte[3] })
            {
                Assert.False(new FTCycle(bad).Valid);
            }
        }
    }
}
