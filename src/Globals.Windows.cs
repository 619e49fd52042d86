namespace FlowInspector3
{
    /// <summary>
    /// The dialog windows' titles and the values they hand on to the main window.
    /// </summary>
    public static partial class Globals
    {
        #region Window Titles
        public static string InformationWindowTitle = "File Information";
        public static string DayReportWindowTitle = "Day Report";
        public static string FilterWindowTitle = "Averaging Filter";
        public static string SettingsWindowTitle = "Settings";
        public static string UnitsWindowTitle = "Units";
        public static string RecentFilesWindowTitle = "Recent Files";
        public static string RTCSetupWindowTitle = "Data Logger RTC Setup";
        public static string EOLProcessStatusWindowTitle = "End of Line Process Status";
        public static string FTSetupWindowName = "FT Data Logger Setup";
        public static string AGSetupWindowName = "AG Data Logger Setup";
        #endregion

        #region Setup
        /// <summary>A logger clock further than this from the PC's UTC is shown in the warning colour.</summary>
        public static int RTCVarianceWarningSeconds = 60;

        /// <summary>The RTC time stamp interval in hours that the setup window has the logger set.</summary>
        public static int FTRTCInterval_ToSend = 24;
        #endregion
    }
}
