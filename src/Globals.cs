using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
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
        /// plain ASCII for text files.
        /// </summary>
        public static string[] m_VDescForTextExport = new string[] { "G", "L", "ft3", "m3", "ML", "MG", "B", "IG", "MIG" };
        public static string[] m_VTotalDescForTextExport = new string[] { "G", "Gk", "MG", "L", "kL", "ML", "B", "m3", "m3k", "M ft3", "IG", "IGk", "MIG", "AI", "AF" };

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
        public static string GetApplicationLogFilePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FlowInspector3", "FlowInspector3.log");
        }

        public static string GetApplicationIniFilePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FlowInspector3", "FlowInspector3.ini");
        }
        #endregion
    }
}
