using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace FlowInspector3
{
    /// <summary>
    /// The helpers only the start and the main window use: the command line, the end-of-line
    /// argument checks and results file, and viewing the log and help files.
    /// </summary>
    public static partial class Utilities
    {
        #region Command Line
        /// <summary>The data logger types the end-of-line process can test.</summary>
        private static readonly string[] EOLProcessDataloggerTypes = { "AG", "AGRTC", "FTRTC" };

        /// <summary>
        /// Reads the command line into Globals: "/eol Type COMPort ResultsFile [FirmwareVersion]"
        /// starts the end-of-line process (the switch in any case; type and port are taken in
        /// upper case), and any other argument is a data file to open.
        /// </summary>
        public static void ReadCommandLineArguments(string[] Args)
        {
            Globals.ArgumentString = string.Join(" ", Args);
            int eol = Array.FindIndex(Args, a => string.Equals(a, "/eol", StringComparison.OrdinalIgnoreCase));
            if (eol >= 0)
            {
                string[] values = Args.Skip(eol + 1).ToArray();
                Globals.ValidArgumentEOL_DoProcess = true;
                Globals.ValidArgumentEOLType = values.ElementAtOrDefault(0)?.ToUpperInvariant() ?? "";
                Globals.ValidArgumentEOLCOMPort = values.ElementAtOrDefault(1)?.ToUpperInvariant() ?? "";
                Globals.ValidArgumentEOLResultsPath = values.ElementAtOrDefault(2) ?? "";
                Globals.ValidArgumentEOLFirmwareVersionArgument = values.ElementAtOrDefault(3) ?? "";
                Args = Args.Take(eol).ToArray();
            }
            Globals.ArgumentFile = Args.FirstOrDefault() ?? "";
        }

        public static bool IsEOLProcessDataloggerTypeArgumentValid(string DataloggerType)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            return EOLProcessDataloggerTypes.Contains(DataloggerType) ||
                EOLArgumentRefused(() => Messages.ShowAndLogMessageEOLProcessDataloggerTypeInvalid(ThisFuncName, DataloggerType));
        }

        /// <summary>
        /// A port such as COM3 that was among the system's ports when the process started
        /// (Globals.ValidArgumentEOL_COMPortsInSystemList).
        /// </summary>
        public static bool IsEOLProcessCOMPortArgumentValid(string COMPort)
        {
            return Globals.ValidArgumentEOL_COMPortsInSystemList.Split(new[] { "; " }, StringSplitOptions.RemoveEmptyEntries).Contains(COMPort);
        }

        /// <summary>
        /// A firmware version, as a logger reports it: printable ASCII, not empty.
        /// </summary>
        public static bool IsEOLProcessDataloggerFirmwareVersionArgumentValid(string FirmwareVersion)
        {
            return !string.IsNullOrWhiteSpace(FirmwareVersion) && FirmwareVersion.All(c => c >= 0x20 && c <= 0x7E);
        }

        /// <summary>
        /// The results file's folder must exist, an earlier results file there is deleted, and a
        /// new one must be possible to create; the test file is deleted again, so that
        /// CreateResultsFile starts it afresh. Each failure is shown to the operator.
        /// </summary>
        public static bool IsEOLProcessResultsFileArgumentValidForCreating_TestCreate(string ResultsFile)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            string folder = "";
            try
            {
                folder = Path.GetDirectoryName(Path.GetFullPath(ResultsFile));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                LogFile.LogWarning(ThisFuncName, "Results File Argument is not a path: '" + ResultsFile + "'");
            }
            if (!Directory.Exists(folder))
            {
                return EOLArgumentRefused(() => Messages.ShowAndLogMessageEOLProcessResultsFolderNotValid(ThisFuncName, folder, ResultsFile));
            }
            try
            {
                File.Delete(ResultsFile);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return EOLArgumentRefused(() => Messages.ShowAndLogMessageEOLProcessResultsFileExistsCannotDelete(ThisFuncName, ResultsFile));
            }
            try
            {
                File.WriteAllText(ResultsFile, "");
                File.Delete(ResultsFile);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return EOLArgumentRefused(() => Messages.ShowAndLogMessageEOLProcessResultsFile_CannotCreateNew(ThisFuncName, ResultsFile));
            }
        }

        /// <summary>
        /// Shows the message that refuses an end-of-line argument, and gives false.
        /// </summary>
        private static bool EOLArgumentRefused(Action ShowMessage)
        {
            ShowMessage();
            return false;
        }

        /// <summary>
        /// Writes the end-of-line results file: the command line, the program's exit code, then
        /// every ValidArgumentEOL value, one "Name=Value" line each.
        /// </summary>
        public static bool CreateResultsFile()
        {
            List<string> lines = new List<string>
            {
                "CommandLine=" + Globals.ArgumentString,
                nameof(Globals.StartedWithArgumentsReturnValue) + "=" + Globals.StartedWithArgumentsReturnValue,
            };
            lines.AddRange(typeof(Globals).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.Name.StartsWith("ValidArgumentEOL"))
                .Select(f => f.Name + "=" + Convert.ToString(f.GetValue(null), CultureInfo.InvariantCulture)));
            return WriteListStringToFile(lines, Globals.ValidArgumentEOLResultsPath);
        }
        #endregion

        #region Viewing Files
        /// <summary>
        /// Opens the file in the program named, or where that is "", in the program Windows
        /// opens it with.
        /// </summary>
        public static void ViewFile(FileType File, string ViewerProgram)
        {
            string file = GetPathOfFileType(File);
            if (!System.IO.File.Exists(file))
            {
                Messages.ShowFileDoesNotExist(file, Globals.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (ViewerProgram.Length > 0)
            {
                Process.Start(ViewerProgram, "\"" + file + "\"");
            }
            else
            {
                Process.Start(file);
            }
        }

        /// <summary>
        /// Opens the folder that holds the file in Explorer.
        /// </summary>
        public static void ViewFolder(FileType File)
        {
            string file = GetPathOfFileType(File);
            if (!Directory.Exists(Path.GetDirectoryName(file)))
            {
                Messages.ShowFolderDoesNotExist(file, Globals.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                Process.Start("explorer.exe", "\"" + Path.GetDirectoryName(file) + "\"");
            }
        }

        /// <summary>
        /// Opens a file that is installed with the program, such as its help, in its viewer.
        /// </summary>
        public static void ViewInstalledFile(ExistingFilesToView FileToView)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            if (FileToView != ExistingFilesToView.FLOWINSPECTOR_30_HELP)
            {
                LogFile.LogWarning(ThisFuncName, "Not installed with this version: " + FileToView);
                return;
            }
            string file = Path.Combine(GetCurrentProgramFolder(), "Help", "FlowInspector3.html");
            if (!File.Exists(file))
            {
                Messages.ShowFileDoesNotExist(file, Globals.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                Process.Start(file);
            }
        }

        private static string GetPathOfFileType(FileType File)
        {
            return File == FileType.APPLICATION_INI_FILE ? Globals.GetApplicationIniFilePath() : Globals.GetApplicationLogFilePath();
        }
        #endregion

        #region Main Window
        /// <summary>
        /// Marks a status bar text as changed from its usual state (the averaging filter on).
        /// </summary>
        public static void UpdateChangedBorder(TextBlock Text, bool Changed)
        {
            Text.Background = Changed ? Globals.BrushToolButtonSelectedForeground : System.Windows.Media.Brushes.Transparent;
        }
        #endregion
    }
}
