using System.IO;
using System.Windows.Media;

namespace FlowInspector3
{
    /// <summary>
    /// The values only the main window and its chart use.
    /// </summary>
    public static partial class Globals
    {
        public static string ApplicationTitle
        {
            get { return MessageBoxTitle + " " + GetFileVersion(); }
        }

        /// <summary>
        /// Set to the open file's name (without its folder), or "" when none is open; read, it is
        /// the main window's title: the program's title, then that name.
        /// </summary>
        public static string MainWindowTitleWithLoadedFileNameOnly
        {
            get { return MainWindowFileNameOnly.Length > 0 ? ApplicationTitle + " - " + MainWindowFileNameOnly : ApplicationTitle; }
            set { MainWindowFileNameOnly = value ?? ""; }
        }

        /// <summary>The open file's name, as MainWindowTitleWithLoadedFileNameOnly was set.</summary>
        public static string MainWindowFileNameOnly { get; private set; } = "";

        // The tool bar icons: a selected tool (events shown, filter applied, units changed) gets
        // the selected colour behind its icon, a disabled one the disabled background.
        public static Brush BrushToolButtonSelectedForeground
        {
            get { return Brushes.LightSkyBlue; }
        }

        public static Brush BrushToolButtonNotSelectedForeground
        {
            get { return Brushes.Black; }
        }

        public static Brush BrushToolButtonDisabledBackground
        {
            get { return Brushes.Gainsboro; }
        }

        /// <summary>The main loop's tick and the status bar's refresh, in milliseconds.</summary>
        public static int TimerSpeed_Milliseconds_MainWindowLoop = 100;
        public static int TimerSpeed_Milliseconds_MainWindow = 500;

        public static int ConsoleLogMaximumLinesToAdd = 100;

        // Counted by MyLineSeries; RefreshChartBounds asks the status timer to show the chart's
        // range after the chart was drawn.
        public static int LineSeriesCount = 0;
        public static int LineSeriesRenderCount = 0;
        public static bool RefreshChartBounds = false;

        /// <summary>The AG logger type Detect found last, tried first by the next Detect.</summary>
        public static DeviceTypes LastDetectedDevice = DeviceTypes.UNKNOWN;

        /// <summary>
        /// The most a logger's start date read back after a setup may differ from the one sent.
        /// </summary>
        public static double FTMeterSettingsMaxValidStartDateDifferenceSeconds = 60.0;

        // Where TestAllFiles sorts the files it finds at fault, under Documents\FlowInspector3.
        public static string UserDocumentsFlowInspector_BadFiles_Folder
        {
            get { return UserDocumentsFlowInspectorFolder("BadFiles"); }
        }

        public static string UserDocumentsFlowInspector_MissingData_Folder
        {
            get { return UserDocumentsFlowInspectorFolder("MissingData"); }
        }

        public static string UserDocumentsFlowInspector_NoWrapFullData_Folder
        {
            get { return UserDocumentsFlowInspectorFolder("NoWrapFullData"); }
        }

        public static string UserDocumentsFlowInspector_LargeData_Folder
        {
            get { return UserDocumentsFlowInspectorFolder("LargeData"); }
        }

        public static string UserDocumentsFlowInspector_RTCBatteryStatusNotValid_Folder
        {
            get { return UserDocumentsFlowInspectorFolder("RTCBatteryStatusNotValid"); }
        }

        /// <summary>
        /// The folder, created if missing, with a trailing separator so a file name can be
        /// appended.
        /// </summary>
        private static string UserDocumentsFlowInspectorFolder(string Name)
        {
            string folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "FlowInspector3", Name);
            Directory.CreateDirectory(folder);
            return folder + Path.DirectorySeparatorChar;
        }
    }
}
