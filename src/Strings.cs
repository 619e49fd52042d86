/*
 * Supplies the display text for the data-logger menu as pairs of public static string fields, one
 * header and one tooltip per menu entry. The fields are not readonly or const, so any code can
 * reassign them at runtime, and readers see the latest value. Each header holds a single
 * underscore, and the letter after it is different in all ten headers, so a new header should pick
 * a letter not yet used.
 */
using System.Linq;

namespace FlowInspector3
{
    /// <summary>
    /// Class for Holding and Exposing Miscellaneous Strings
    /// </summary>
    public static class Strings
    {
        // Menu Strings - Data Logger
        public static string MainWindow_Menu_DataLogger_DetectAndSetupAG_Header = "** Detect and _Setup ANY AG/EX/iMAG Meter **";
        /// <summary>
        /// The tooltip repeats the header's meaning in full sentence form. The asterisks in the
        /// header set the detect entries apart from the manual entries.
        /// </summary>
        public static string MainWindow_Menu_DataLogger_DetectAndSetupAG_ToolTip = "Automatically Detect and Setup Data Logging for Any AG/EX/iMAG Meter.";

        public static string MainWindow_Menu_DataLogger_DetectAndDownloadAG_Header = "** Detect and _Download ANY AG/EX/iMAG Meter **";
        public static string MainWindow_Menu_DataLogger_DetectAndDownloadAG_ToolTip = "Automatically Detect and Download Data from Any AG/EX/iMAG Meter.";

        /// <summary>
        /// The "without RTC" pair and the "with RTC" pair differ only in wording and in their
        /// underscore letter, so an edit to one pair usually needs matching edits to the other.
        /// </summary>
        public static string MainWindow_Menu_DataLogger_SetupOldAG_Header = "S_etup AG/EX/iMAG Meter without RTC";
        public static string MainWindow_Menu_DataLogger_SetupOldAG_ToolTip = "Setup Data Logging for an AG/EX/iMAG Meter WITHOUT a Real Time Clock [RTC].";

        public static string MainWindow_Menu_DataLogger_DownloadOldAG_Header = "D_ownload AG/EX/iMAG Meter without RTC";
        public static string MainWindow_Menu_DataLogger_DownloadOldAG_ToolTip = "Download Data from an AG/EX/iMAG Meter WITHOUT a Real Time Clock [RTC].";

        public static string MainWindow_Menu_DataLogger_SetupAG_Header = "Se_tup AG/EX/iMAG Meter with RTC";
        public static string MainWindow_Menu_DataLogger_SetupAG_ToolTip = "Setup Data Logging for an AG/EX/iMAG Meter WITH a Real Time Clock [RTC].";

        public static string MainWindow_Menu_DataLogger_DownloadAG_Header = "Do_wnload AG/EX/iMAG Meter with RTC";
        public static string MainWindow_Menu_DataLogger_DownloadAG_ToolTip = "Download Data from an AG/EX/iMAG Meter WITH a Real Time Clock [RTC].";

        /// <summary>
        /// Unlike the AG/EX/iMAG entries, the FT entries exist only in a "with RTC" form.
        /// </summary>
        public static string MainWindow_Menu_DataLogger_SetupFT_Header = "** Setup _FT 430/440/450 Meter with RTC **";
        public static string MainWindow_Menu_DataLogger_SetupFT_ToolTip = "Setup Data Logging for an FT430/FT440/FT450 Meter with a Real Time Clock [RTC].";

        public static string MainWindow_Menu_DataLogger_DownloadFT_Header = "** Download FT _430/440/450 Meter with RTC **";
        public static string MainWindow_Menu_DataLogger_DownloadFT_ToolTip = "Download Data from an FT 430/440/450 Meter WITH a Real Time Clock [RTC].";

        /// <summary>
        /// This pair and the FT pair below cover viewing and updating the clock settings rather
        /// than logging data.
        /// </summary>
        public static string MainWindow_Menu_DataLogger_AGRTC_Header = "_Update AG/EX/iMAG  Meter Real Time Clock (RTC) Settings";
        public static string MainWindow_Menu_DataLogger_AGRTC_ToolTip = "View/Update AG/EX/iMAG Meter Real Time Clock [RTC] Settings.";

        public static string MainWindow_Menu_DataLogger_FTRTC_Header = "Update FT _Meter Real Time Clock (RTC) Settings";
        public static string MainWindow_Menu_DataLogger_FTRTC_ToolTip = "View/Update FTG Meter Real Time Clock [RTC] Settings.";

    }
}
