using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;

namespace FlowInspector3
{
    /// <summary>
    /// Program-wide values and objects. No WPF object is built in a static initializer here, so
    /// the members the decoders read also load where WPF does not exist.
    /// </summary>
    public static partial class Globals
    {
        public static string MessageBoxTitle = "Flow Inspector 3";

        /// <summary>
        /// Row labels of LogError: the error, its details, its HResult and the function it names.
        /// </summary>
        public static string[] ErrorFields = new string[] { "Error", "Details", "HResult", "Function" };

        /// <summary>
        /// The command line as the program received it, shown above the argument notes.
        /// </summary>
        public static string ArgumentString = "";

        /// <summary>
        /// Problems found while opening a data file, in the order found.
        /// </summary>
        public static List<string> FileOpen_Errors = new List<string>();

        public static bool SuppressHexRawOutput = false;

        public static byte[] ByteArraySupportedDataBlockVersions = new byte[] { 0x01 };

        /// <summary>
        /// The descriptions of PulseConverterObject.m_VDesc and m_VTotalDesc, index for index, in
        /// plain ASCII for text files ("m³" as "m3").
        /// </summary>
        public static string[] m_VDescForTextExport = PulseConverterObject.m_VDesc.Select(d => d.Replace('³', '3')).ToArray();
        public static string[] m_VTotalDescForTextExport = PulseConverterObject.m_VTotalDesc.Select(d => d.Replace('³', '3')).ToArray();

        #region Data Objects
        // Read from the attached data logger.
        public static FTMeterSettingsRead FTMeterSettingsObject_ReadFromDevice;
        public static AGMeterSettingsRead AGMeterSettingsObject_ReadFromDevice;
        public static FTFirmwareVersionRead FTFirmwareVersionObject_ReadFromDevice;
        public static FTRTCStatus FTRTCStatusObject_ReadFromDevice;
        public static FTRTCInterval FTRTCIntervalObject_ReadFromDevice;
        public static FTFlowLog FTFlowLogObject_ReadFromDevice;
        public static AGFlowLog AGFlowLogObject_ReadFromDevice;
        public static FTEventLog FTEventLogObject_ReadFromDevice;

        // Read from the open data file.
        public static FTMeterSettingsRead FTMeterSettings_ReadFromFile;
        public static AGMeterSettingsRead AGMeterSettings_ReadFromFile;
        public static FTFirmwareVersionRead FirmwareVersionObject_ReadFromFile;
        public static FTRTCStatus FTRTCStatus_ReadFromFile;
        public static FTRTCInterval FTRTCIntervalObject_ReadFromFile;
        public static FTFlowLog FTFlowLogObject_ReadFromFile;
        public static AGFlowLog AGFlowLogObject_ReadFromFile;
        public static FTEventLog FTEventLogObject_ReadFromFile;

        // Built by the setup window, to be written to the data logger.
        public static FTMeterSettingsWrite FTMeterSettingsObject_ToSend;
        public static FTMeterSettingsWrite AGMeterSettingsObject_ToSend;

        /// <summary>The device type of the open data file.</summary>
        public static DeviceTypes MainDeviceTypeActive = DeviceTypes.UNKNOWN;

        /// <summary>The units of the settings; LoadAllSettings refreshes it from them.</summary>
        public static UnitsObject UnitsObject_Current = new UnitsObject(0x01, 0, 1, 0);

        /// <summary>The averaging filter chosen in the filter window, and whether the chart shows it.</summary>
        public static int FilterValue_Current = 0;
        public static bool FilterValue_IsApplied = false;
        #endregion

        #region Command Line
        /// <summary>A data file named on the command line, opened once the main window runs.</summary>
        public static string ArgumentFile = "";

        /// <summary>The program's exit code after an end-of-line process; 0 when it passed.</summary>
        public static int StartedWithArgumentsReturnValue = 0;

        // The end-of-line process's arguments, as validated at the start.
        public static bool ValidArgumentEOL_DoProcess = false;
        public static string ValidArgumentEOLType = "";
        public static bool ValidArgumentEOL_TypeIsValid = false;
        public static string ValidArgumentEOLCOMPort = "";
        public static bool ValidArgumentEOL_COMPortIsValid = false;
        public static int ValidArgumentEOL_COMPortsInSystemCount = 0;
        public static string ValidArgumentEOL_COMPortsInSystemList = "";
        public static string ValidArgumentEOLFirmwareVersionArgument = "";
        public static bool ValidArgumentEOL_FirmwareVersionArgumentIsKnown = false;
        public static string ValidArgumentEOLResultsPath = "";

        // What the end-of-line process found and did.
        public static bool ValidArgumentEOL_TypeIsFoundOnCOMPort = false;
        public static string ValidArgumentEOL_FirmwareVersionDevice = "";
        public static bool ValidArgumentEOL_FirmwareVersionDeviceIsKnown = false;
        public static bool ValidArgumentEOL_FirmwareVersionArgumentMatchesDevice = false;
        public static string ValidArgumentEOL_InitialMeterID = "";
        public static string ValidArgumentEOL_InitialMeterNumber = "";
        public static string ValidArgumentEOL_InitialMeterFirmwareID = "";
        public static bool ValidArgumentEOL_InitialMeterFirmwareIDIsValid = false;
        public static bool ValidArgumentEOL_InitialMeterDataSaved = false;
        public static int ValidArgumentEOL_SetCycleTimeSeconds = 0;
        public static int ValidArgumentEOL_FlowRateCyclesExpected = 0;
        public static int ValidArgumentEOL_FlowRateCyclesFound = 0;
        public static bool ValidArgumentEOL_FlowRateCyclesFoundValid = false;
        public static DateTime ValidArgumentEOL_SettingsSentDateTime = DateTime.MinValue;
        public static DateTime ValidArgumentEOL_DataRequestedDateTime = DateTime.MinValue;
        public static string ValidArgumentEOL_RTCBatteryStatus = "";
        #endregion

        #region Status Line
        private static string _StatusAtomicText = "";
        private static string _StatusAppendText = "";

        /// <summary>
        /// Held as an object, so that the status text code runs, and only keeps the text, where no
        /// status line is handed in and WPF may not exist.
        /// </summary>
        private static object _TextBlockStatus;

        /// <summary>
        /// The main window's status line, handed in by MainWindow.
        /// </summary>
        public static TextBlock TextBlockStatus
        {
            get { return (TextBlock)_TextBlockStatus; }
            set { _TextBlockStatus = value; }
        }

        public static bool TextBlockStatusHandedIn
        {
            get { return _TextBlockStatus != null; }
        }

        /// <summary>
        /// Replaces the status line, and drops any text appended to the one before.
        /// </summary>
        public static string StatusAtomicText
        {
            get { return _StatusAtomicText; }
            set
            {
                _StatusAtomicText = value ?? "";
                _StatusAppendText = "";
                UpdateStatusLine();
            }
        }

        /// <summary>
        /// Appended to the status line set last by StatusAtomicText, in place of the text appended
        /// before it, so progress such as "; Event 5/20" follows the operation it belongs to.
        /// </summary>
        public static string StatusAppendText
        {
            get { return _StatusAppendText; }
            set
            {
                _StatusAppendText = value ?? "";
                UpdateStatusLine();
            }
        }

        private static void UpdateStatusLine()
        {
            if (TextBlockStatusHandedIn)
            {
                ShowStatusLine(_StatusAtomicText + _StatusAppendText);
            }
        }

        /// <summary>
        /// Queued on the status line's dispatcher, which Utilities.Wait lets render while the work
        /// goes on.
        /// </summary>
        private static void ShowStatusLine(string Text)
        {
            TextBlockStatus.Dispatcher.BeginInvoke(new Action(() => TextBlockStatus.Text = Text));
        }
        #endregion

        #region Versions and Files
        public static string GetFileVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
        }

        public static string GetAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static string GetProductVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
        }

        /// <summary>
        /// The program's files live in the user's local application data, under FlowInspector3.
        /// </summary>
        private static string GetApplicationDataFilePath(string FileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FlowInspector3", FileName);
        }

        public static string GetApplicationLogFilePath()
        {
            return GetApplicationDataFilePath("FlowInspector3.log");
        }

        public static string GetApplicationIniFilePath()
        {
            return GetApplicationDataFilePath("FlowInspector3.ini");
        }
        #endregion
    }
}
