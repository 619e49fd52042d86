/*
 * Tests what the dialogs rely on outside WPF: settings saved to and loaded from the ini file,
 * cycle choices turned into bytes and decoded by FTCycle, day totals from the unit factors, and
 * the parsing of the update answer and the version comparison. The settings test works on the real
 * ini file, keeping its bytes and putting them back afterwards. It resets the settings to defaults
 * before each load, so any value it asserts must have come from the file.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace FlowInspector3.Tests
{
    /// <summary>
    /// What the dialog windows rest on outside WPF: the settings file, the setup window's cycle
    /// buttons, the day report's totals and the update check's answer. The windows themselves
    /// can't run here.
    /// </summary>
    public class WindowsTests
    {
        [Fact]
        public void SettingsAreWrittenAndReadBackWithTheirDefaultsAndBounds()
        {
            string file = Globals.GetApplicationIniFilePath();
            // A null here means no file existed, so the finally deletes the file instead of
            // restoring it.
            byte[] saved = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                // Saving writes one "name=value" line per setting; a line width of 2.0 is written
                // as 2.
                Globals.SaveAllSettings();
                string[] lines = File.ReadAllLines(file);
                Assert.Contains("Settings_UpdateCheckAddress=http://localhost:8080/update.txt", lines);
                Assert.Contains("Settings_LineWidth=2", lines);

                Globals.Settings_FlowUnitsIndex = 1;
                Globals.Settings_LineWidth = 2.75;
                Globals.Settings_EventsVisibleOnChart = false;
                // The delay at its maximum and the error count at its minimum must load back as 10
                // and 0.
                Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand = Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand_Max;
                Globals.Settings_Comms_Max_Settings_Errors = Globals.Settings_Comms_Max_Settings_Errors_Min;
                Globals.Settings_UpdateCheckAddress = "http://localhost:9000/update.txt?application=FlowInspector3";
                // Window placements are saved under the window's name.
                Globals.WindowPlacements["SettingsWindow"] = "0,1,100,100";
                Globals.SaveAllSettings();

                // Reset first, so the asserts can pass only on values read from the file.
                ResetToDefaults();
                Globals.LoadAllSettings();
                Assert.Equal((1, 2.75, false), (Globals.Settings_FlowUnitsIndex, Globals.Settings_LineWidth, Globals.Settings_EventsVisibleOnChart));
                Assert.Equal((10, 0), (Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand, Globals.Settings_Comms_Max_Settings_Errors));
                Assert.Equal("http://localhost:9000/update.txt?application=FlowInspector3", Globals.Settings_UpdateCheckAddress);
                Assert.Equal("0,1,100,100", Globals.WindowPlacements["SettingsWindow"]);
                // Loading also refreshes the current units: flow index 1 with the default time
                // index gives L/M.
                Assert.Equal("L/M", Globals.UnitsObject_Current.PulseToFlowDescriptionForIndexes);   // the units follow the settings

                // The file has one known line and one unknown line; the unknown one is ignored,
                // and settings missing from the file keep the defaults just reset.
                File.WriteAllLines(file, new[] { "Settings_LineWidth=3.5", "NoSuchSetting=1" });
                ResetToDefaults();
                Globals.LoadAllSettings();
                Assert.Equal((3.5, 0, 3), (Globals.Settings_LineWidth, Globals.Settings_FlowUnitsIndex, Globals.Settings_Comms_Max_Settings_Errors));
            }
            finally
            {
                ResetToDefaults();
                // Puts back the user's file, or removes the one this test made.
                if (saved == null)
                    File.Delete(file);
                else
                    File.WriteAllBytes(file, saved);
            }
        }

        /// <summary>
        /// The values the test treats as defaults, with the current units refreshed to match them.
        /// </summary>
        private static void ResetToDefaults()
        {
            Globals.Settings_FlowUnitsIndex = 0;
            Globals.Settings_LineWidth = 2.0;
            Globals.Settings_EventsVisibleOnChart = true;
            Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand = Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand_Default;
            Globals.Settings_Comms_Max_Settings_Errors = 3;
            Globals.Settings_UpdateCheckAddress = "http://localhost:8080/update.txt";
            Globals.WindowPlacements.Clear();
            Globals.UnitsObject_Current.RefreshFromGlobals();
        }

        [Fact]
        public void SetupWindowCycleButtonsGiveTheCycleTheLoggerReadsBack()
        {
            // The twelve new cycle choices in order, in seconds.
            uint[] ftSeconds = { 15, 30, 60, 120, 300, 600, 900, 1800, 3600, 7200, 14400, 28800 };
            for (int index = 0; index < ftSeconds.Length; index++)
            {
                // The bytes built for each choice must decode to its duration and to the same
                // index.
                var cycle = new FTCycle(Utilities.SelectedNewCycleIndexToByteArray(index, 0));
                Assert.Equal((ftSeconds[index], index), (cycle.CycleDurationSeconds, cycle.ControlIndex_New));
            }
            // Choice 12 is custom; its count of 40 is read at 15 seconds each, giving 600 seconds.
            var custom = new FTCycle(Utilities.SelectedNewCycleIndexToByteArray(12, 4 * 10));   // 10 minutes
            Assert.Equal((600u, 12, true), (custom.CycleDurationSeconds, custom.ControlIndex_New, custom.IsCustom));

            // The older list has six choices, read back through ControlIndex_Old.
            uint[] agV2Seconds = { 15, 60, 120, 240, 480, 960 };
            for (int index = 0; index < agV2Seconds.Length; index++)
            {
                var cycle = new FTCycle(Utilities.SelectedOldCycleIndexToByteArray(index));
                Assert.Equal((agV2Seconds[index], index), (cycle.CycleDurationSeconds, cycle.ControlIndex_Old));
            }
        }

        [Theory]
        [InlineData(1, 2, 7, 14400.0 * 0.003785412)]      // litres an hour, total in m³
        [InlineData(1, 2, 15, 0.0)]                       // no such total unit
        public void DayReportTotalsFollowTheUnits(int flow, int time, int total, double expected)
        {
            // A day of hourly cycles at 10 gallons a minute, as the day report sums them: each rate
            // in the rate units, times the factor that gives the volume in the total units.
            UnitsObject before = Globals.UnitsObject_Current;
            Globals.UnitsObject_Current = new UnitsObject(1, flow, time, total);
            try
            {
                // Twenty-four hourly readings of 10 gallons a minute, each converted to the rate
                // units.
                double rates = Enumerable.Repeat(10.0 * Globals.UnitsObject_Current.PulseToFlowFactorForIndexes, 24).Sum();
                // The factor for 3600-second cycles turns the summed rates into a volume: 10 × 60
                // × 24 = 14400 gallons, times 0.003785412 m³ each. With no such total unit the
                // result is 0. Values are compared to six decimal places.
                Assert.Equal(expected, rates * Utilities.GetNormalizedFlowTotalForUnits(3600), 6);
            }
            finally
            {
                // Restores the shared units object for later tests.
                Globals.UnitsObject_Current = before;
            }
        }

        [Fact]
        public void UpdateAnswerGivesTheLatestVersionAndItsDownload()
        {
            // The comment line and the other program's key are skipped. The key matches in any
            // case, spaces around '=' are dropped, and the download keeps its query.
            string answer = "# comment\r\nUPGradeSM.Version=9.0\r\nflowinspector3.version = 3.1\r\nFlowInspector3.Download=http://localhost:8080/FI3.zip?v=3.1\r\n";
            Assert.True(Utilities.TryParseUpdateAnswer(answer, CheckUpdateApplications.FlowInspector3, out Version latest, out string download));
            Assert.Equal((new Version(3, 1), "http://localhost:8080/FI3.zip?v=3.1"), (latest, download));

            // Refused: a version with no download, a version that is not a number, a download
            // given as a bare file name, and null.
            foreach (string bad in new[] { "FlowInspector3.Version=3.1", "FlowInspector3.Version=three\nFlowInspector3.Download=http://localhost/", "FlowInspector3.Version=3.1\nFlowInspector3.Download=FI3.zip", null })
            {
                Assert.False(Utilities.TryParseUpdateAnswer(bad, CheckUpdateApplications.FlowInspector3, out _, out _));
            }

            Assert.True(Utilities.IsNewerVersion(new Version(3, 0, 1), new Version(3, 0, 0, 0)));
            Assert.False(Utilities.IsNewerVersion(new Version(3, 0), new Version(3, 0, 0, 0)));
            Assert.False(Utilities.IsNewerVersion(new Version(2, 9, 9, 9), new Version(3, 0, 0, 0)));
        }
    }
}
