/*
 * Round-trips downloaded blocks through the .dlf2 and .dlf1 writers and XMLImporter, and checks
 * that tampered or unsupported files are refused. It also checks the CSV and TXT flow exports and
 * the event export line by line, and the recent file list. Downloads are simulated by setting the
 * Globals objects named ReadFromDevice from blocks built with DecoderTests' helpers, while the
 * flow export reads the ReadFromFile objects. Each test therefore sets the globals it needs before
 * calling Utilities. Every temporary file comes from Utilities.CreateTemporaryFileInTEMP and is
 * recorded so Dispose can delete it after the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Xunit;

// The tests share the program's static Globals (status line, FileOpen_Errors, decoded objects), so
// they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FlowInspector3.Tests
{
    /// <summary>
    /// The data files (.dlf1, .dlf2) as a download saves them and OpenFile reads them, the flow
    /// exports, and the recent files. Blocks are built by DecoderTests' builders. FlowValue's
    /// constructor reaches a message box, so the exported values are given their decoded fields
    /// directly.
    /// </summary>
    public class DataFileTests : IDisposable
    {
        /// <summary>
        /// Fixed logging start shared with the block builders; flow values and events are timed as
        /// whole minutes after it.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 5, 1, 8, 0, 0);

        private readonly List<string> tempFiles = new List<string>();

        private static byte[] Block(params object[] parts) => DecoderTests.Block(parts);

        private static byte[] BigEndian(ulong value, int count) => DecoderTests.BigEndian(value, count);

        private static byte[] FTSettings() => DecoderTests.FTSettings(Start, 3);

        private static byte[] AGSettings() => DecoderTests.AGSettings(Start, true, 0, 2);

        /// <summary>
        /// Asserting the creation makes a failure stop the test here, and the path is recorded for
        /// Dispose.
        /// </summary>
        private string TempFile(string extension)
        {
            Assert.True(Utilities.CreateTemporaryFileInTEMP(extension, out string path));
            tempFiles.Add(path);
            return path;
        }

        public void Dispose()
        {
            // Deletes each recorded file; File.Delete does nothing for a path that no longer
            // exists.
            tempFiles.ForEach(File.Delete);
        }

        /// <summary>
        /// Fills the six FT download globals: settings with flow log index 3, a firmware reply,
        /// interval 24, a clock reply, an event log of only its version byte, and a flow log of the
        /// three values 10, 20 and 30.
        /// </summary>
        private static void SetFTDownload()
        {
            // The read time is three minutes and ten seconds after Start. With 60 second cycles
            // that is three whole cycles, the same as the flow log index of 3 checked after
            // reading back.
            Globals.FTMeterSettingsObject_ReadFromDevice = new FTMeterSettingsRead(FTSettings(), new DateTime(2024, 5, 1, 8, 3, 10, DateTimeKind.Utc));
            Globals.FTFirmwareVersionObject_ReadFromDevice = new FTFirmwareVersionRead(Block(1, "CP-14276_04.10", 0, "FT4", 0));
            Globals.FTRTCIntervalObject_ReadFromDevice = new FTRTCInterval(Block(1, 24));
            Globals.FTRTCStatusObject_ReadFromDevice = new FTRTCStatus(DateTime.Now, DateTime.UtcNow, Block(1, 24, 5, 1, 8, 3, 10, 0));
            Globals.FTEventLogObject_ReadFromDevice = new FTEventLog(Block(1));
            Globals.FTFlowLogObject_ReadFromDevice = new FTFlowLog(Block(1, BigEndian(10, 2), BigEndian(20, 2), BigEndian(30, 2)));
        }

        private static void SetAGDownload()
        {
            // Two and a half minutes after Start: two whole 60 second cycles, matching the AG flow
            // log index of 2 and its two flow values.
            Globals.AGMeterSettingsObject_ReadFromDevice = new AGMeterSettingsRead(AGSettings(), new DateTime(2024, 5, 1, 8, 2, 30));
            Globals.AGFlowLogObject_ReadFromDevice = new AGFlowLog(Block(BigEndian(50, 2), BigEndian(1000, 2)));
        }

        [Fact]
        public void DownloadsSavedAsDlf2AndDlf1ReadBackWithTheSameBlocks()
        {
            SetFTDownload();
            // Makes the console log be written into the .dlf2. It is set back to false after the
            // read so later tests see it off.
            Globals.Settings_ExportLogInDLF2 = true;
            // The entry holds a CRLF and a control character. The assertion after the read expects
            // LF only and no control character, so saving and reading must change the text that
            // way.
            LogFile.ConsoleList.Add("Downloaded FT logger\r\nwith\u0001 a reply");
            var saved2 = new DLF2XMLImportExport();
            string dlf2 = TempFile(".dlf2");
            // The && skips the write if the blocks could not be set from the globals.
            Assert.True(Utilities.SetDLF2BlocksFromDevice(saved2) && Utilities.WriteDLFFile(dlf2, saved2));

            var read2 = new DLF2XMLImportExport();
            Assert.True(new XMLImporter().ImportDLF2FileToClassObject(dlf2, ref read2));
            // Each block must read back byte for byte equal to the raw reply it was decoded from.
            Assert.Equal(Globals.FTMeterSettingsObject_ReadFromDevice.raw, read2.MeterSettingsData);
            Assert.Equal(Globals.FTFirmwareVersionObject_ReadFromDevice.raw, read2.FirmwareVersionData);
            Assert.Equal(Globals.FTRTCIntervalObject_ReadFromDevice.raw, read2.RTCIntervalData);
            Assert.Equal(Globals.FTRTCStatusObject_ReadFromDevice.raw, read2.RTCStatusData);
            Assert.Equal(Globals.FTEventLogObject_ReadFromDevice.raw, read2.EventLogData);
            Assert.Equal(Globals.FTFlowLogObject_ReadFromDevice.raw, read2.FlowLogData);
            Assert.Contains("Downloaded FT logger\nwith a reply", read2.LogText);
            Globals.Settings_ExportLogInDLF2 = false;
            // The expected values come from the builders: the meter number and ID text fields with
            // their NUL padding trimmed, and the firmware text of the firmware reply.
            Assert.Equal(("123456", "METER ID 1", "CP-14276_04.10"), (read2.MeterNumber, read2.MeterID, read2.FirmwareVersion));
            var settings = new FTMeterSettingsRead(read2.MeterSettingsData, read2.ExportDate);
            Assert.Equal((3, 3), (settings.FlowLogIndex, settings.CyclesElapsedTotal));

            SetAGDownload();
            var saved1 = new DLF1XMLImportExport();
            string dlf1 = TempFile(".dlf1");
            Assert.True(Utilities.SetDLF1BlocksFromDevice(saved1) && Utilities.WriteDLFFile(dlf1, saved1));

            var read1 = new DLF1XMLImportExport();
            Assert.True(new XMLImporter().ImportDLF1FileToClassObject(dlf1, ref read1));
            Assert.Equal(Globals.AGMeterSettingsObject_ReadFromDevice.raw, read1.MeterSettingsData);
            Assert.Equal(Globals.AGFlowLogObject_ReadFromDevice.raw, read1.FlowLogData);
            // Only the form is checked: FlowInspectorVersion must parse as a Version.
            Assert.True(Version.TryParse(read1.FlowInspectorVersion, out _));
            // The ExportDate read back is turned into local time before decoding, and the AG read
            // date then equals the local time given in SetAGDownload.
            Assert.Equal(new DateTime(2024, 5, 1, 8, 2, 30), new AGMeterSettingsRead(read1.MeterSettingsData, read1.ExportDate.ToLocalTime()).ReadDateLocal);
        }

        [Fact]
        public void FilesWithAWrongChecksumOrAnUnsupportedVersionAreRefused()
        {
            SetFTDownload();
            SetAGDownload();
            // Each case changes one field after the blocks are set and before the write. The file
            // is then saved with a stored checksum that no longer matches its block, or with data
            // block version 2. Reason is a part of the expected message; ByteToHexForDisplay shows
            // the version as 02.
            var cases = new List<(string Extension, Action<DLF2XMLImportExport> Break2, Action<DLF1XMLImportExport> Break1, string Reason)>
            {
                (".dlf2", d => d.FlowLogChecksum++, null, "Flow Log block"),
                (".dlf2", d => d.EventLogData = new byte[] { 2 }, null, "Event Log block"),
                (".dlf2", d => d.DataBlockVersion = 2, null, "Version 02"),
                (".dlf1", null, d => d.MeterSettingsChecksum--, "Meter Settings block"),
            };
            foreach (var c in cases)
            {
                string path = TempFile(c.Extension);
                bool imported;
                // A null Break2 marks a .dlf1 case.
                if (c.Break2 != null)
                {
                    var saved = new DLF2XMLImportExport();
                    Utilities.SetDLF2BlocksFromDevice(saved);
                    c.Break2(saved);
                    Utilities.WriteDLFFile(path, saved);
                    var read = new DLF2XMLImportExport();
                    imported = new XMLImporter().ImportDLF2FileToClassObject(path, ref read);
                    // FlowLogData still being null shows that the refused import never assigned
                    // through the ref parameter.
                    Assert.Null(read.FlowLogData);
                }
                else
                {
                    var saved = new DLF1XMLImportExport();
                    Utilities.SetDLF1BlocksFromDevice(saved);
                    c.Break1(saved);
                    Utilities.WriteDLFFile(path, saved);
                    var read = new DLF1XMLImportExport();
                    imported = new XMLImporter().ImportDLF1FileToClassObject(path, ref read);
                    Assert.Null(read.FlowLogData);
                }
                Assert.False(imported);
                // Each refusal appends one message, so the list's last entry belongs to this case.
                Assert.Contains(c.Reason, Globals.FileOpen_Errors.Last());
            }
        }

        /// <summary>
        /// GetUninitializedObject skips FlowValue's constructor, so only the three fields set here
        /// have values. The reading time is index + 1 minutes after Start, so index 0 falls at
        /// Start plus one minute.
        /// </summary>
        private static FlowValue DecodedValue(int index, double normalizedDividedByKFactor)
        {
            var value = (FlowValue)RuntimeHelpers.GetUninitializedObject(typeof(FlowValue));
            value.Index = index;
            value.DateTimeOfReadingInEffect = Start.AddMinutes(index + 1);
            value.NormalizedGallonsPerMinute_NormalDividedByKFactor = normalizedDividedByKFactor;
            return value;
        }

        [Fact]
        public void CsvAndTxtExportsHoldTheRowsOfTheDateRangeInTheSettingsUnits()
        {
            Globals.FTMeterSettings_ReadFromFile = new FTMeterSettingsRead(FTSettings(), Start.AddMinutes(4));
            Globals.FTFlowLogObject_ReadFromFile = new FTFlowLog(Block(1, BigEndian(10, 2), BigEndian(20, 2), BigEndian(30, 2), BigEndian(40, 2)));
            // The decoded values are replaced with ones built directly. Their times run from Start
            // plus one minute to Start plus four minutes, so the range from two to three minutes
            // selects indexes 1 and 2, with values 16 and 1.
            Globals.FTFlowLogObject_ReadFromFile.FlowValues = new List<FlowValue> { DecodedValue(0, 8), DecodedValue(1, 16), DecodedValue(2, 1), DecodedValue(3, 32) };
            UnitsObject units = Globals.UnitsObject_Current;
            // The expected rows give 3633.996 for 16 and 227.125 for 1, a factor of about 227.1247
            // rounded to three decimals. The previous units are saved above and restored in
            // finally so later tests keep them.
            Globals.UnitsObject_Current = new UnitsObject(1, 1, 2, 3);   // litres per hour
            try
            {
                string csv = TempFile(".csv"), txt = TempFile(".txt");
                // Both ends of the range are kept: the rows at exactly two and exactly three
                // minutes after Start are both written.
                Assert.True(Utilities.ExportFlowDataToFile(DeviceTypes.FT_DATA, FileExportFormat.CSV, csv, Start.AddMinutes(2), Start.AddMinutes(3), ""));
                Assert.True(Utilities.ExportFlowDataToFile(DeviceTypes.FT_DATA, FileExportFormat.TXT, txt, Start.AddMinutes(2), Start.AddMinutes(3), ""));

                string[] csvLines = File.ReadAllLines(csv);
                Assert.Contains("Meter Number,123456", csvLines);
                Assert.Contains("From,2024/05/01 08:02:00", csvLines);
                Assert.Contains("To,2024/05/01 08:03:00", csvLines);
                // Rows are numbered by each value's own Index, 1 and 2, not counted from the start
                // of the export.
                Assert.Equal(new[] { "Index,Date,Time,Flow Rate (L/H)", "1,2024/05/01,08:02:00,3633.996", "2,2024/05/01,08:03:00,227.125" },
                             csvLines.SkipWhile(l => !l.StartsWith("Index")));

                string[] txtLines = File.ReadAllLines(txt);
                // Flow Values counts only the two rows in range, and Maximum is the larger of the
                // two converted values.
                Assert.Contains(Utilities.PadLead("Flow Values:", 24) + "2", txtLines);
                Assert.Contains(Utilities.PadLead("Maximum (L/H):", 24) + "3633.996", txtLines);
                Assert.Equal(new[] { "Index  Date        Time      Flow Rate (L/H)", "1      2024/05/01  08:02:00  3633.996", "2      2024/05/01  08:03:00  227.125" },
                             txtLines.SkipWhile(l => !l.StartsWith("Index")));
            }
            finally
            {
                Globals.UnitsObject_Current = units;
            }
        }

        // The file information window's event export. FTEvent's constructor may show a message
        // (WPF), so the event is given its decoded fields directly.
        [Fact]
        public void EventExportListsTheEventsInUTCOrInLocalTime()
        {
            var eventLog = new FTEventLog(Block(1));
            // Apart from the six fields set below, every field of the event keeps its default
            // value.
            var kFactorChanged = (FTEvent)RuntimeHelpers.GetUninitializedObject(typeof(FTEvent));
            (kFactorChanged.OriginalIndex, kFactorChanged.EventID, kFactorChanged.UTCDateTime, kFactorChanged.FlowLogIndex_Next) = (0, FTEventFromID.KFACTOR_CHANGED, Start.AddMinutes(2), 2);
            (kFactorChanged.EventDescriptionMoreInfo, kFactorChanged.PayloadDescriptionMoreInfo) = ("K-Factor Changed", "Previous: 1.25, New: 2.5");
            eventLog.EventList.Add(kFactorChanged);
            try
            {
                foreach (bool local in new[] { false, true })
                {
                    // This setting picks both the Dates header and whether the stored UTC time is
                    // shown as local time. It is reset in finally.
                    Globals.Settings_ExportDatesAsLocal = local;
                    string csv = TempFile(".csv");
                    Assert.True(Utilities.ExportEvents(csv, new FTMeterSettingsRead(FTSettings(), Start.AddMinutes(4)), eventLog, new FTFirmwareVersionRead(Block(1, "CP-14276_04.10", 0, "FT4", 0))));
                    string[] lines = File.ReadAllLines(csv);
                    Assert.Contains("Firmware Version,CP-14276_04.10", lines);
                    Assert.Contains("Dates," + (local ? "Local" : "UTC"), lines);
                    // The expected local time is converted with the machine's own time zone, so
                    // the test holds in any zone.
                    DateTime shown = local ? DateTime.SpecifyKind(Start.AddMinutes(2), DateTimeKind.Utc).ToLocalTime() : Start.AddMinutes(2);
                    // Index comes from OriginalIndex 0 and the last column from FlowLogIndex_Next.
                    // The Details text holds a comma, so the export wraps it in quotes.
                    Assert.Equal(new[] { "Index,Date,Time,Event,Description,Details,Next Flow Value", shown.ToString("0,yyyy/MM/dd,HH:mm:ss") + ",KFACTOR_CHANGED,K-Factor Changed,\"Previous: 1.25, New: 2.5\",2" },
                                 lines.SkipWhile(l => !l.StartsWith("Index")));
                }
            }
            finally
            {
                Globals.Settings_ExportDatesAsLocal = false;
            }
        }

        [Fact]
        public void RecentFilesKeepTheNewestFirstWithoutRepeatsAndTrimToTheMaximum()
        {
            var recent = new RecentFiles();
            // Adds MAX_RECENT_FILES + 11 paths, f0 to f20. The expected list of ten shows that the
            // list holds ten entries and drops the oldest first.
            for (int i = 0; i <= RecentFiles.MAX_RECENT_FILES + 10; i++)
            {
                recent.AddFileToRecentFileInfos($"/data/f{i}.dlf1", "654321", "AG ID", "IM", "", "", 2, 0);
            }
            // Re-adding f15 moves it to the front instead of adding a second entry, so the list
            // still ends at f11.
            recent.AddFileToRecentFileInfos("/data/f15.dlf1", "654321", "AG ID", "IM", "", "", 2, 0);

            string[] expected = new[] { 15, 20, 19, 18, 17, 16, 14, 13, 12, 11 }.Select(i => $"/data/f{i}.dlf1").ToArray();
            Assert.Equal(expected, recent.RecentFileList);
            Assert.Equal(expected, recent.RecentFileInfos.Select(f => f.FilePath));
            // The stored ID type IM is turned into this meter type name.
            Assert.Equal("AG/EX/iMAG", recent.RecentFileInfos[0].MeterType);

            // Serializing through XmlSerializer and reloading must keep the entries in the same
            // order.
            var serializer = new XmlSerializer(typeof(RecentFiles));
            var writer = new StringWriter();
            serializer.Serialize(writer, recent);
            var reloaded = (RecentFiles)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(expected, reloaded.RecentFileInfos.Select(f => f.FilePath));

            recent.ClearAllRecentFiles();
            Assert.Empty(recent.RecentFileList);
            Assert.Empty(recent.RecentFileInfos);
        }
    }
}
