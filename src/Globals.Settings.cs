using OxyPlot;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FlowInspector3
{
    /// <summary>
    /// The operator's settings. They are kept in the settings file (GetApplicationIniFilePath), one
    /// "Name=Value" line each, read by LoadAllSettings at start and written by SaveAllSettings at
    /// exit. The defaults below are the ones the Settings window restores.
    /// </summary>
    public static partial class Globals
    {
        #region Settings

        // UNITS
        public static int Settings_FlowUnitsIndex = 0;
        public static int Settings_TimeUnitsIndex = 1;
        public static int Settings_TotalUnitsIndex = 0;

        // GRAPH
        public static double Settings_LineWidth = 2.0;
        public static int Settings_LineColor = 10;                       // Index into Settings_OxyColors_All
        public static double Settings_FlowMarkerSize = 0.0;
        public static int Settings_FlowMarkerColor = 10;                 // Index into Settings_OxyColors_All
        public static int Settings_FlowMarkerType = 5;                   // Index into Settings_MarkerTypes_Source
        public static double Settings_EventMarkerSize = 6.0;
        public static int Settings_EventMarkerType = 2;                  // Index into Settings_MarkerTypes_Source
        public static bool Settings_FlowChartYAxisAutomaticMinimum = false;
        public static bool Settings_ExportChartReportInLandscape = false;
        public static bool Settings_EventsVisibleOnChart = true;

        // DATA
        public static int Settings_DefaultDataFolder = 0;                // Index into Settings_DefaultDataFolder_Source
        public static bool Settings_ExportLogInDLF2 = false;
        public static bool Settings_DayReportExportIncludesMinAvg = true;
        public static bool Settings_ExportDatesAsLocal = false;

        // COMMUNICATIONS
        public static bool Settings_COMDetectionDisplayPorts = true;
        public static int Settings_SerialCommandTransmitDelaySecondsAfterCommand_Min = 0;
        public static int Settings_SerialCommandTransmitDelaySecondsAfterCommand_Max = 10;
        public static int Settings_SerialCommandTransmitDelaySecondsAfterCommand_Default = 0;
        public static int Settings_SerialCommandTransmitDelaySecondsAfterCommand = Settings_SerialCommandTransmitDelaySecondsAfterCommand_Default;
        public static bool Settings_AttentionWakeupDelay = false;
        public static int Settings_Comms_Max_Settings_Errors_Min = 0;
        public static int Settings_Comms_Max_Settings_Errors_Max = 10;
        public static int Settings_Comms_Max_Settings_Errors = 3;
        public static bool Settings_AutomaticUpdate = true;
        /// <summary>Where the update check asks for the latest version (see stubs/UpdateServer).</summary>
        public static string Settings_UpdateCheckAddress = "http://localhost:8080/update.txt";

        // KEPT BETWEEN RUNS
        public static bool ExpertMode = false;
        public static bool ExpertMode_Changed = false;
        public static string LastUpdateCheck = "";
        /// <summary>Each window's saved placement by the window's type name (see WindowPlacement).</summary>
        public static Dictionary<string, string> WindowPlacements = new Dictionary<string, string>();

        // SOURCES OF THE SETTINGS' CHOICES
        public static string[] Settings_DefaultDataFolder_Source = { @"Documents\FlowInspector3", "Documents", "Desktop" };
        public static MarkerType[] Settings_MarkerTypes_Source = (MarkerType[])Enum.GetValues(typeof(MarkerType));
        public static OxyColor[] Settings_OxyColors_All = new OxyColor[0];
        public static string[] Settings_OxyColorNames_All = new string[0];

        /// <summary>The values that LoadAllSettings and SaveAllSettings keep in the settings file.</summary>
        private static readonly string[] SavedSettingNames =
        {
            nameof(Settings_FlowUnitsIndex), nameof(Settings_TimeUnitsIndex), nameof(Settings_TotalUnitsIndex),
            nameof(Settings_LineWidth), nameof(Settings_LineColor), nameof(Settings_FlowMarkerSize),
            nameof(Settings_FlowMarkerColor), nameof(Settings_FlowMarkerType), nameof(Settings_EventMarkerSize),
            nameof(Settings_EventMarkerType), nameof(Settings_FlowChartYAxisAutomaticMinimum),
            nameof(Settings_ExportChartReportInLandscape), nameof(Settings_EventsVisibleOnChart),
            nameof(Settings_DefaultDataFolder), nameof(Settings_ExportLogInDLF2),
            nameof(Settings_DayReportExportIncludesMinAvg), nameof(Settings_ExportDatesAsLocal),
            nameof(Settings_COMDetectionDisplayPorts), nameof(Settings_SerialCommandTransmitDelaySecondsAfterCommand),
            nameof(Settings_AttentionWakeupDelay), nameof(Settings_Comms_Max_Settings_Errors),
            nameof(Settings_AutomaticUpdate), nameof(Settings_UpdateCheckAddress), nameof(ExpertMode), nameof(LastUpdateCheck),
        };
        private const string WindowPlacementPrefix = "WindowPlacement.";

        #endregion Settings

        /// <summary>
        /// Fills the two arrays with every named OxyPlot colour (not Undefined or Automatic) and its
        /// name, in OxyColors' order; the colour settings are indices into them.
        /// </summary>
        public static void GetArrayOfAllOxyColors(ref OxyColor[] Colors, ref string[] Names)
        {
            FieldInfo[] fields = typeof(OxyColors).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(OxyColor) && f.Name != nameof(OxyColors.Undefined) && f.Name != nameof(OxyColors.Automatic))
                .ToArray();
            Colors = fields.Select(f => (OxyColor)f.GetValue(null)).ToArray();
            Names = fields.Select(f => f.Name).ToArray();
        }

        /// <summary>
        /// The folder chosen in Settings_DefaultDataFolder, created if missing, with a trailing
        /// separator so a file name can be appended.
        /// </summary>
        public static string GetDataFolderBasedOnSettings()
        {
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string folder;
            switch (Settings_DefaultDataFolder)
            {
                case 1: folder = documents; break;
                case 2: folder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory); break;
                default: folder = Path.Combine(documents, "FlowInspector3"); break;
            }
            Directory.CreateDirectory(folder);
            return folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Reads the settings file. A missing file leaves the defaults; a line whose name is unknown
        /// or whose value doesn't parse is logged and skipped.
        /// </summary>
        public static void LoadAllSettings()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            string file = GetApplicationIniFilePath();
            if (!File.Exists(file))
            {
                LogFile.LogInfo(ThisFuncName, "No settings file yet, using defaults: " + file);
                return;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                int split = line.IndexOf('=');
                if (split <= 0)
                    continue;
                string name = line.Substring(0, split).Trim();
                string value = line.Substring(split + 1).Trim();
                try
                {
                    if (name.StartsWith(WindowPlacementPrefix))
                    {
                        WindowPlacements[name.Substring(WindowPlacementPrefix.Length)] = value;
                    }
                    else if (SavedSettingNames.Contains(name))
                    {
                        FieldInfo field = typeof(Globals).GetField(name);
                        field.SetValue(null, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        LogFile.LogWarning(ThisFuncName, "Unknown setting skipped: " + line);
                    }
                }
                catch (Exception ex)
                {
                    LogFile.LogError(ThisFuncName, "Setting skipped: " + line, ex);
                }
            }
            UnitsObject_Current.RefreshFromGlobals();
        }

        /// <summary>
        /// Writes every saved setting and window placement to the settings file, replacing it.
        /// </summary>
        public static void SaveAllSettings()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            try
            {
                List<string> lines = SavedSettingNames
                    .Select(name => name + "=" + Convert.ToString(typeof(Globals).GetField(name).GetValue(null), CultureInfo.InvariantCulture))
                    .ToList();
                lines.AddRange(WindowPlacements.Select(p => WindowPlacementPrefix + p.Key + "=" + p.Value));
                Directory.CreateDirectory(Path.GetDirectoryName(GetApplicationIniFilePath()));
                File.WriteAllLines(GetApplicationIniFilePath(), lines);
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, "Saving Settings to " + GetApplicationIniFilePath(), ex);
            }
        }
    }
}
