using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FlowInspector3
{
    /// <summary>
    /// Helpers of the dialog windows: the marks of changed and invalid inputs, the colours of the
    /// data logger's status values, the values typed into text boxes, durations, units and the
    /// update check's answer.
    /// </summary>
    public static partial class Utilities
    {
        #region Changed and Error Marks
        private static Brush ChangedBrush => Brushes.DodgerBlue;
        private static Brush ChangedBackgroundBrush => Brushes.LightSkyBlue;
        private static Brush ErrorBrush => Brushes.Red;

        /// <summary>The border around an input turns blue while its value differs from the one loaded.</summary>
        public static void UpdateChangedBorderBorder(Border TheBorder, bool Changed)
        {
            TheBorder.BorderBrush = Changed ? ChangedBrush : Brushes.Transparent;
        }

        /// <summary>A marked button (the selected tab, unit or cycle) gets a blue border and background.</summary>
        public static void UpdateChangedButtonBorder(Button TheButton, bool Changed)
        {
            if (Changed)
            {
                TheButton.BorderBrush = ChangedBrush;
                TheButton.Background = ChangedBackgroundBrush;
            }
            else
            {
                TheButton.ClearValue(Control.BorderBrushProperty);
                TheButton.ClearValue(Control.BackgroundProperty);
            }
        }

        public static void UpdateChangedLabelBorder(Label TheLabel, bool Changed)
        {
            TheLabel.BorderBrush = Changed ? ChangedBrush : Brushes.Transparent;
        }

        /// <summary>A UniformGrid has no border, so its background carries the mark.</summary>
        public static void UpdateChangedUniformGridBorder(UniformGrid TheGrid, bool Changed)
        {
            TheGrid.Background = Changed ? ChangedBackgroundBrush : Brushes.Transparent;
        }

        /// <summary>Marks an input that can't be saved; the next changed-mark update clears it.</summary>
        public static void UpdateErrorLabel(Label TheLabel)
        {
            TheLabel.BorderBrush = ErrorBrush;
        }

        public static void UpdateErrorUniformGrid(UniformGrid TheGrid)
        {
            TheGrid.Background = Brushes.LightCoral;
        }
        #endregion

        #region Status Colours
        private static Brush GoodBackground => Brushes.PaleGreen;
        private static Brush WarningBackground => Brushes.Khaki;
        private static Brush ErrorBackground => Brushes.LightCoral;

        /// <summary>
        /// The clock's difference from the PC's UTC: green within RTCVarianceWarningSeconds, yellow
        /// beyond, red when the clock needs setting up or its status is invalid.
        /// </summary>
        public static Brush GetRTCVarianceBackgroundColor(FTRTCStatus Status)
        {
            if (Status.RTCRequiresSetup || !Status.Valid)
            {
                return ErrorBackground;
            }
            return Math.Abs(Status.RTC_UTC_Difference.TotalSeconds) <= Globals.RTCVarianceWarningSeconds ? GoodBackground : WarningBackground;
        }

        public static Brush GetRTCUTCBackgroundColor(FTRTCStatus Status)
        {
            return Status.RTCRequiresSetup || !Status.Valid ? ErrorBackground : Brushes.Transparent;
        }

        public static Brush GetRTCBatteryStatusBackgroundColor(FTRTCStatus Status)
        {
            switch (Status.RTCBatteryStatus)
            {
                case FTRTCBatteryStatus.RTC_BATTERY_OK:
                    return GoodBackground;
                case FTRTCBatteryStatus.RTC_BATTERY_LOW:
                    return ErrorBackground;
                default:
                    return WarningBackground;
            }
        }

        /// <summary>Yellow when the logger holds more or fewer cycles than the time since its start gives.</summary>
        public static Brush GetMeterSettingsExpectedCyclesBackgroundColor(int ExpectedCyclesVariance)
        {
            return ExpectedCyclesVariance == 0 ? GoodBackground : WarningBackground;
        }
        #endregion

        #region Typed Values
        /// <summary>The whole number in the text, or 0 where it holds none.</summary>
        public static int ReturnValidInt(string Text)
        {
            return int.TryParse(Text?.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out int value) ? value : 0;
        }

        public static ushort ReturnValidUShort(string Text)
        {
            return ushort.TryParse(Text?.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out ushort value) ? value : (ushort)0;
        }

        /// <summary>The number in the text, read as the window shows numbers (current culture), or 0.</summary>
        public static double ReturnValidDouble(string Text)
        {
            return double.TryParse(Text?.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out double value) ? value : 0;
        }

        public static bool IsNumeric(string Text)
        {
            return double.TryParse(Text?.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out _);
        }
        #endregion

        #region Durations, Dates and Units
        /// <summary>
        /// From the logger's start to the last flow value or event, whichever is later.
        /// </summary>
        public static TimeSpan GetFTDataFlowAndEventsDurationTimespan(FTMeterSettingsRead Settings, FTEventLog EventLog, FTFlowLog FlowLog)
        {
            DateTime end = Settings.StartDateUTC;
            if (FlowLog?.FlowValues?.Count > 0)
            {
                end = new[] { end, FlowLog.FlowValues.Max(v => v.DateTimeOfReadingInEffect) }.Max();
            }
            if (EventLog?.EventList?.Count > 0)
            {
                end = new[] { end, EventLog.EventList.Max(e => e.UTCDateTime) }.Max();
            }
            return end - Settings.StartDateUTC;
        }

        public static string GetFTDataFlowAndEventsDurationString(FTMeterSettingsRead Settings, FTEventLog EventLog, FTFlowLog FlowLog)
        {
            return FormatCycleTimeSpan(GetFTDataFlowAndEventsDurationTimespan(Settings, EventLog, FlowLog));
        }

        /// <summary>
        /// From the logger's start (local time: AG loggers without RTC keep no UTC) to the last
        /// flow value.
        /// </summary>
        public static TimeSpan GetAGDataFlowAndSettingsDurationTimespan(AGMeterSettingsRead Settings, AGFlowLog FlowLog)
        {
            return FlowLog?.FlowValues?.Count > 0 ? FlowLog.FlowValues.Max(v => v.DateTimeOfReadingInEffect) - Settings.StartDateLocal : TimeSpan.Zero;
        }

        public static string GetAGDataFlowAndEventsDurationString(AGMeterSettingsRead Settings, AGFlowLog FlowLog)
        {
            return FormatCycleTimeSpan(GetAGDataFlowAndSettingsDurationTimespan(Settings, FlowLog));
        }

        public static string FormatDateTimeAs_hmmssAMPM_LongTimeForViewing(DateTime Value)
        {
            return Value.ToString("h:mm:ss tt");
        }

        /// <summary>
        /// The factor that turns a sum of flow rates, each already in the chosen rate units (see
        /// UnitsObject.PulseToFlowFactorForIndexes), logged once a cycle, into the volume that
        /// flowed, in the chosen total units: each rate flows for one cycle, converted from the
        /// rate's volume and time units into the total's volume unit. 0 where the units are invalid.
        /// </summary>
        public static double GetNormalizedFlowTotalForUnits(uint CycleDurationSeconds)
        {
            UnitsObject units = Globals.UnitsObject_Current;
            double rateUnitsPerGallonPerMinute = units.FlowFactorForIndex * units.TimeFactorForIndex;
            return rateUnitsPerGallonPerMinute == 0 ? 0 : CycleDurationSeconds / 60.0 * units.TotalFactorForIndex / rateUnitsPerGallonPerMinute;
        }
        #endregion

        #region Data Logger Cycles
        /// <summary>
        /// The two cycle bytes for the setup window's button: an FT or new AG logger takes a
        /// standard cycle in seconds, and the custom cycle as a count of 15 second units with the
        /// high bit set (see FTCycle).
        /// </summary>
        public static byte[] SelectedNewCycleIndexToByteArray(int SelectedIndex, ushort CustomCycles)
        {
            return UShortToByteArray(SelectedIndex == CustomCycleIndex ? (ushort)(0x8000 | CustomCycles) : (ushort)StandardCycleSeconds[SelectedIndex]);
        }

        /// <summary>An AG logger without RTC takes its cycle in seconds.</summary>
        public static byte[] SelectedOldCycleIndexToByteArray(int SelectedIndex)
        {
            return UShortToByteArray((ushort)AGV2CycleSeconds[SelectedIndex]);
        }
        #endregion

        #region Update Check
        /// <summary>
        /// Reads the update server's answer: "Name=Value" lines, with '#' starting a comment line.
        /// For each application, "&lt;Application&gt;.Version" is its latest version and
        /// "&lt;Application&gt;.Download" the address it is downloaded from. False when either is
        /// missing or unreadable.
        /// </summary>
        public static bool TryParseUpdateAnswer(string Answer, CheckUpdateApplications Application, out Version LatestVersion, out string DownloadAddress)
        {
            LatestVersion = null;
            DownloadAddress = "";
            foreach (string line in (Answer ?? "").Split('\n').Select(l => l.Trim()).Where(l => !l.StartsWith("#")))
            {
                int split = line.IndexOf('=');
                if (split <= 0)
                {
                    continue;
                }
                string name = line.Substring(0, split).Trim();
                string value = line.Substring(split + 1).Trim();
                if (string.Equals(name, Application + ".Version", StringComparison.OrdinalIgnoreCase))
                {
                    Version.TryParse(value, out LatestVersion);
                }
                else if (string.Equals(name, Application + ".Download", StringComparison.OrdinalIgnoreCase))
                {
                    DownloadAddress = value;
                }
            }
            return LatestVersion != null && Uri.IsWellFormedUriString(DownloadAddress, UriKind.Absolute);
        }

        /// <summary>True when Latest is after Current; missing parts count as 0, so 3.1 equals 3.1.0.0.</summary>
        public static bool IsNewerVersion(Version Latest, Version Current)
        {
            Version Full(Version v) => new Version(v.Major, v.Minor, Math.Max(0, v.Build), Math.Max(0, v.Revision));
            return Full(Latest) > Full(Current);
        }
        #endregion
    }
}
