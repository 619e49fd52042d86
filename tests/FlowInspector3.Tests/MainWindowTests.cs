/*
 * Exercises the chart view model, command-line parsing, the end-of-line argument checks, log
 * routing and the end-of-line results file, all through the static Globals state the program
 * reads. The chart test loads four readings into the global flow log before it builds
 * MainViewModel. It then moves the date axis and checks that the chart's start and end times and
 * the value axis follow, and that a filter of 2 averages neighbouring readings. Tests that change
 * Globals or the logger put them back in finally blocks, because later tests read the same static
 * fields.
 */
using OxyPlot.Axes;
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace FlowInspector3.Tests
{
    /// <summary>
    /// The chart, the start's command line and the end-of-line argument checks. The checks'
    /// refusals show a message (WPF), so only their accepting and plain refusing paths run here.
    /// </summary>
    public class MainWindowTests
    {
        /// <summary>
        /// Base time for the readings: Reading(n, ...) is stamped n minutes after it, so the four
        /// readings below span minutes 1 to 4.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 5, 1, 8, 0, 0);

        // FlowValue's constructor can't run here (it may show a message): a reading is made with
        // the fields the chart's loader reads.
        private static FlowValue Reading(int Minute, double Value)
        {
            // GetUninitializedObject runs no constructor and leaves every field zero or null, so
            // only the fields set on the next two lines carry values; anything else the loader
            // reads stays at its default.
            var reading = (FlowValue)RuntimeHelpers.GetUninitializedObject(typeof(FlowValue));
            (reading.DateTimeOfReadingInEffect, reading.CyclesSinceStartDateTimeInEffect, reading.CycleDurationSeconds) = (Start.AddMinutes(Minute), Minute, 60);
            (reading.NormalizedGallonsPerMinute_NormalDividedByKFactor, reading.KFactorInEffect) = (Value, 1.0);
            return reading;
        }

        [Fact]
        public void ChartFollowsTheDatesItShowsAndTheFilterAveragesTheFlow()
        {
            // Fills the global colour arrays through their ref parameters before MainViewModel is
            // built.
            Globals.GetArrayOfAllOxyColors(ref Globals.Settings_OxyColors_All, ref Globals.Settings_OxyColorNames_All);
            Globals.MainDeviceTypeActive = DeviceTypes.FT_DATA;
            // Both logs come from minimal byte arrays, and the readings are appended to FlowValues
            // directly rather than parsed from bytes.
            Globals.FTEventLogObject_ReadFromFile = new FTEventLog(new byte[] { 1 });
            Globals.FTFlowLogObject_ReadFromFile = new FTFlowLog(new byte[] { 1, 0, 0 });
            Globals.FTFlowLogObject_ReadFromFile.FlowValues.AddRange(new[] { Reading(1, 10), Reading(2, 30), Reading(3, 20), Reading(4, 40) });
            // Expected plot values use the same multiplier the program uses, so the reading of 10
            // must plot at 10 × multiplier whatever the multiplier's value is.
            double multiplier = Utilities.GetNormalizedFlowToFlowRatePerCycleMultiplierFor_FTData_NoKFactorNoCycleDurationSeconds();

            // The view model is built only after all the globals above are set.
            var chart = new MainViewModel();
            // The casts fix the layout the test relies on: axis 0 is the date axis, axis 1 the
            // value axis and series 0 the flow line; any other order fails here with
            // InvalidCastException.
            var dates = (DateTimeAxis)chart.PlotModel.Axes[0];
            var values = (LinearAxis)chart.PlotModel.Axes[1];
            var line = (MyLineSeries)chart.PlotModel.Series[0];
            Assert.Equal(new[] { 10, 30, 20, 40 }.Select(v => v * multiplier), line.Points.Select(p => p.Y));
            // The chart's start and end are the first and last readings, minutes 1 and 4.
            Assert.Equal((Start.AddMinutes(1), Start.AddMinutes(4)), (chart.ChartStartDateTime, chart.ChartEndDateTime));
            Assert.Equal(0.0, values.Minimum);
            // The value axis starts at zero and tops out at the largest plotted value, 40 ×
            // multiplier, with at most an eighth more as headroom (45 / 40 = 1.125).
            Assert.InRange(values.Maximum, 40 * multiplier, 45 * multiplier);

            // Select Dates: the value axis fits the readings shown, and the chart takes their dates.
            dates.Reset();
            (dates.Minimum, dates.Maximum) = (DateTimeAxis.ToDouble(Start.AddMinutes(1)), DateTimeAxis.ToDouble(Start.AddMinutes(3)));
            // With the date axis narrowed to minutes 1 to 3, only 10, 30 and 20 are in view, so
            // the maximum refits to between 30 and 35 times the multiplier, and the chart takes
            // its dates from the axis.
            chart.AdjustYExtent(line, dates, values);
            Assert.Equal((Start.AddMinutes(1), Start.AddMinutes(3)), (chart.ChartStartDateTime, chart.ChartEndDateTime));
            Assert.InRange(values.Maximum, 30 * multiplier, 35 * multiplier);

            // A zoom on the chart is followed, and Show Original returns to all the data.
            dates.Zoom(DateTimeAxis.ToDouble(Start.AddMinutes(2)), DateTimeAxis.ToDouble(Start.AddMinutes(4)));
            // The zoom alone moves the chart's start, with no call on the view model, so the chart
            // tracks axis changes as they happen.
            Assert.Equal(Start.AddMinutes(2), chart.ChartStartDateTime);
            // Here InvalidatePlot(true) acts as Show Original: afterwards the dates are back to
            // the full minutes 1 to 4.
            chart.InvalidatePlot(true);
            Assert.Equal((Start.AddMinutes(1), Start.AddMinutes(4)), (chart.ChartStartDateTime, chart.ChartEndDateTime));

            // A filter of 2 averages each reading with the one before it, and the first reading,
            // having none, keeps its value: 10, (10+30)/2 = 20, (30+20)/2 = 25, (20+40)/2 = 30.
            // The results are written onto the global readings.
            chart.ApplyFilter(2);
            Assert.Equal(new[] { 10.0, 20.0, 25.0, 30.0 }, Globals.FTFlowLogObject_ReadFromFile.FlowValues.Select(v => v.NormalizedGallonsPerMinute_FilteredDividedByKFactor));
            // Removing the filter sets every filtered value to zero rather than copying the normal
            // values back.
            chart.RemoveFilter();
            Assert.All(Globals.FTFlowLogObject_ReadFromFile.FlowValues, v => Assert.Equal(0.0, v.NormalizedGallonsPerMinute_FilteredDividedByKFactor));
        }

        [Fact]
        public void CommandLineGivesTheDataFileOrTheEndOfLineArguments()
        {
            try
            {
                // A lone argument is taken as the data file and leaves end-of-line processing off.
                Utilities.ReadCommandLineArguments(new[] { @"C:\Data\DLNum123456_20240501_080000.dlf2" });
                Assert.Equal((@"C:\Data\DLNum123456_20240501_080000.dlf2", false), (Globals.ArgumentFile, Globals.ValidArgumentEOL_DoProcess));

                // The /EOL form takes type, COM port and results path in that order. The type and
                // port come back upper-cased, the data file is emptied, and the firmware version,
                // not given here, stays empty.
                Utilities.ReadCommandLineArguments(new[] { "/EOL", "ftrtc", "com3", @"C:\EOL\results.txt" });
                Assert.Equal(("", true, "FTRTC", "COM3", @"C:\EOL\results.txt", ""),
                             (Globals.ArgumentFile, Globals.ValidArgumentEOL_DoProcess, Globals.ValidArgumentEOLType, Globals.ValidArgumentEOLCOMPort,
                              Globals.ValidArgumentEOLResultsPath, Globals.ValidArgumentEOLFirmwareVersionArgument));
            }
            finally
            {
                // Only the flag is reset, so later tests do not start with end-of-line processing
                // on; the other EOL fields keep what this test set.
                Globals.ValidArgumentEOL_DoProcess = false;
            }
        }

        [Fact]
        public void ForcedFileOnlyLinesReachTheLogFileAndNotTheConsole()
        {
            // A new GUID in the name keeps this log file apart from any other run's.
            string logPath = Path.Combine(Path.GetTempPath(), "FlowInspector3.LogTest." + Guid.NewGuid().ToString("N") + ".log");
            // Replaces Serilog's global logger with a file sink on the temporary path, so the file
            // shows what LogFile wrote through it.
            Log.Logger = new LoggerConfiguration().WriteTo.File(logPath).CreateLogger();
            // Empties the console list first so entries left by earlier tests cannot fail the
            // Empty check below.
            LogFile.ReturnAndClearConsoleList();
            try
            {
                // With ForceLogFileOnly set, both the info line and the warning line must bypass
                // the console list.
                LogFile.ForceLogFileOnly = true;
                LogFile.LogInfo("Test", "File only info");
                LogFile.LogWarning("Test", "File only warning");
                // CloseAndFlush writes out buffered events and releases the file so it can be
                // read. It also resets Log.Logger to a silent logger, so later log calls write
                // nowhere until a new logger is set.
                Log.CloseAndFlush();
                Assert.Empty(LogFile.ReturnAndClearConsoleList());
                Assert.Contains("File only warning", File.ReadAllText(logPath));
            }
            finally
            {
                // Cleared so later tests get console logging again.
                LogFile.ForceLogFileOnly = false;
                File.Delete(logPath);
            }
        }

        [Fact]
        public void EndOfLineArgumentChecks()
        {
            // Each of the three logger type names is accepted as given, in upper case.
            Assert.All(new[] { "AG", "AGRTC", "FTRTC" }, type => Assert.True(Utilities.IsEOLProcessDataloggerTypeArgumentValid(type)));

            // The port check compares against this "; "-separated list of the system's ports.
            // "COM12" is in it, while the rejections of "COM" and "COM01" show a port must equal a
            // whole entry, not part of one or the same number with a leading zero.
            Globals.ValidArgumentEOL_COMPortsInSystemList = "COM1; COM12";
            try
            {
                Assert.True(Utilities.IsEOLProcessCOMPortArgumentValid("COM12"));
                Assert.All(new[] { "COM2", "COM", "COM01", "LPT1", "" }, port => Assert.False(Utilities.IsEOLProcessCOMPortArgumentValid(port)));
            }
            finally
            {
                // Put back to empty for later tests.
                Globals.ValidArgumentEOL_COMPortsInSystemList = "";
            }

            // A version made of letters, digits, '-', '_' and '.' is accepted; empty, null, blank
            // and a string holding a non-ASCII character are refused.
            Assert.True(Utilities.IsEOLProcessDataloggerFirmwareVersionArgumentValid("CP-14276_04.10"));
            Assert.All(new[] { "", null, " ", "04.10\u00B5" }, version => Assert.False(Utilities.IsEOLProcessDataloggerFirmwareVersionArgumentValid(version)));
        }

        [Fact]
        public void ResultsFileRecordsTheCommandLineTheExitCodeAndEveryEndOfLineValue()
        {
            // The file starts with one line so the check below can be seen to clear an earlier
            // results file.
            string results = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(results, "StartedWithArgumentsReturnValue=0\n");
            (Globals.ArgumentString, Globals.ValidArgumentEOLResultsPath, Globals.StartedWithArgumentsReturnValue) = ("/eol FTRTC COM3 " + results, results, 6);
            (Globals.ValidArgumentEOL_FlowRateCyclesFound, Globals.ValidArgumentEOL_FlowRateCyclesFoundValid) = (1, true);
            (Globals.ValidArgumentEOL_RTCBatteryStatus, Globals.ValidArgumentEOL_SettingsSentDateTime) = ("RTC BATTERY LOW", new DateTime(2024, 5, 1, 8, 0, 15));
            try
            {
                // As the process runs: the argument check clears an earlier file, and leaves no test file behind; the results step appends to a new one.
                Assert.True(Utilities.IsEOLProcessResultsFileArgumentValidForCreating_TestCreate(results));
                // Creating and removing a test file leaves nothing behind, not even the earlier
                // contents.
                Assert.False(File.Exists(results));
                // CreateResultsFile writes the command line and the exit code, then the
                // end-of-line values held in Globals.
                Assert.True(Utilities.CreateResultsFile());
                string[] lines = File.ReadAllLines(results);
                // The first two lines are the command line as given and the return value: 6 here,
                // not the 0 left in the old file.
                Assert.Equal(new[] { "CommandLine=/eol FTRTC COM3 " + results, "StartedWithArgumentsReturnValue=6" }, lines.Take(2));
                // One line follows for each public Globals field whose name begins with
                // "ValidArgumentEOL", so adding such a field adds a line to the file.
                Assert.Equal(typeof(Globals).GetFields().Count(f => f.Name.StartsWith("ValidArgumentEOL")), lines.Length - 2);
                Assert.Contains("ValidArgumentEOLResultsPath=" + results, lines);
                Assert.Contains("ValidArgumentEOL_FlowRateCyclesFound=1", lines);
                Assert.Contains("ValidArgumentEOL_FlowRateCyclesFoundValid=True", lines);
                Assert.Contains("ValidArgumentEOL_RTCBatteryStatus=RTC BATTERY LOW", lines);
                // The DateTime is written month first, with a 24-hour time.
                Assert.Contains("ValidArgumentEOL_SettingsSentDateTime=05/01/2024 08:00:15", lines);
            }
            finally
            {
                (Globals.ArgumentString, Globals.ValidArgumentEOLResultsPath, Globals.StartedWithArgumentsReturnValue) = ("", "", 0);
                (Globals.ValidArgumentEOL_FlowRateCyclesFound, Globals.ValidArgumentEOL_FlowRateCyclesFoundValid) = (0, false);
                (Globals.ValidArgumentEOL_RTCBatteryStatus, Globals.ValidArgumentEOL_SettingsSentDateTime) = ("", DateTime.MinValue);
                File.Delete(results);
            }
        }
    }
}
