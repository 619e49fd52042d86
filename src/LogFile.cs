using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace FlowInspector3
{
    /// <summary>
    /// Static Class that provides logging facilties for the entire program.
    /// Errors are written to console if there is one and log file if enabled
    /// </summary>
    public static class LogFile
    {
        // This is the log of all messages that can be logged for this run.
        public static List<string> SavedStateInformation { get; set; } = new List<string> { };
        /// <summary>
        /// Logging counter for number of error exceptions logged.
        /// </summary>
        public static long ErrorLog_lErrorExceptionLoggedCount = 0;

        /// <summary>
        /// Normally the logging sends to both file and screen.
        /// Setting this will send only to file
        /// </summary>
        public static bool ForceLogFileOnly { get; set; } = false;

        /// <summary>
        /// No message will log at all
        /// </summary>
        public static bool ForceNoLogging { get; set; } = false;

        /// <summary>
        /// Arraylist to contain log outputs if running in Console or new GUI mode
        /// </summary>
        public static List<string> ConsoleList = new List<string> { };

        /// <summary>
        /// This routine clears the console debug writeline list
        /// The list is to be used for the new GUI display or the console
        /// </summary>
        static void ClearConsoleList()
        {
            ConsoleList = new List<string>();
        }
        /// <summary>
        /// LogError
        /// Describes the error, exception and details of the error
        /// Opens a window of the text if requested
        /// </summary>
        /// <param name="SourceFunction"></param>
        /// <param name="e1"></param>
        /// <param name="ShowMessageBox"></param>
        public static void LogError(string SourceFunction, Exception e1, bool ShowMessageBox = false, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            LogError(SourceFunction, "", e1, ShowMessageBox, LogToFileOnly, LogToScreenOnly);
        }

        /// <summary>
        /// LogError
        /// Describes the error, exception and details of the error
        /// Opens a window of the text if requested
        /// </summary>
        /// <param name="SourceFunction"></param>
        /// <param name="Details"></param>
        /// <param name="e1"></param>
        /// <param name="ShowMessageBox"></param>
        public static void LogError(string SourceFunction, string Details, Exception e1, bool ShowMessageBox = false, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            // Captured before the try so the catch can name this method when reporting a failure
            // of its own.
            var thisMethodName = MethodBase.GetCurrentMethod().Name;
            List<string> logger = new List<string>();
            List<string> messageBoxLines = new List<string>();
            System.Text.StringBuilder stringbuilder = new System.Text.StringBuilder(); // The individual line to logger

            try
            {
                // Each error block is framed by an 80-character blank line, then an 80-star rule,
                // and closed by another blank line, so separate errors stand apart in the log file
                // and console.
                logger.Add(new string(' ', 80));
                logger.Add(new string('*', 80));

                /* Insert SourceFunction */
                stringbuilder = new System.Text.StringBuilder(Utilities.PadLead(Globals.ErrorFields[0] + " in " + Globals.ErrorFields[3], 30) + SourceFunction);
                logger.Add(stringbuilder.ToString());
                messageBoxLines.Add(stringbuilder.ToString());

                // Null, empty or whitespace-only details are skipped rather than writing an empty
                // labelled row.
                if (Details != null && Details.Trim().Length > 0)
                {
                    stringbuilder = new System.Text.StringBuilder(Utilities.PadLead(Globals.ErrorFields[1], 30) + Details);
                    logger.Add(stringbuilder.ToString());
                    messageBoxLines.Add(stringbuilder.ToString());
                }

                // A null exception is allowed; the block then holds only the header, any details
                // and the framing lines.
                if (e1 is object)
                {
                    // HResult is written twice, hexadecimal first and then decimal, so a code such
                    // as -2147024894 also appears as 80070002 for lookup.
                    stringbuilder = new System.Text.StringBuilder(Utilities.PadLead(Globals.ErrorFields[2], 30) + e1.HResult.ToString("x") + "; " + e1.HResult.ToString());
                    logger.Add(stringbuilder.ToString());
                    messageBoxLines.Add(stringbuilder.ToString());
                    var details = e1.ToString();
                    if (details is object)
                    {
                        var line = 0;
                        // Splitting on '\r' and '\n' separately turns each CRLF into an empty
                        // entry; the Trim check below drops those and any whitespace-only rows.
                        foreach (var row in details.Split(new char[] { '\r', '\n' }) ?? Array.Empty<string>())
                        {
                            if (row.Trim().Length > 0)
                            {
                                // Only the first non-empty row of the exception text gets the
                                // ErrorFields[0] label; later rows get a blank 30-character pad so
                                // the stack trace stays aligned under it.
                                stringbuilder = new System.Text.StringBuilder(Utilities.PadLead(line++ == 0 ? Globals.ErrorFields[0] : "", 30) + row);
                                logger.Add(stringbuilder.ToString());
                                messageBoxLines.Add(stringbuilder.ToString());
                            }

                        }
                    }
                }

                logger.Add(new string(' ', 80));
                // Counted once per LogError call, not per line, and counted even when
                // ForceNoLogging suppresses every output.
                ErrorLog_lErrorExceptionLoggedCount += 1;
                foreach (var LogLine in logger)
                {
                    // ForceNoLogging blocks the Serilog write here; ForceLogFileOnly blocks the
                    // console list below, so error lines then reach only the file.
                    if (!LogToScreenOnly && !ForceNoLogging)
                    {
                        Log.Error(LogLine ?? "");
                    }

                    // LogToFileOnly and LogToScreenOnly are checked independently; passing both
                    // true writes nowhere.
                    if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
                    {
                        AddToConsole("[ERR] " + LogLine);
                    }
                }

                // The message box is shown even when ForceNoLogging is set, and it omits the blank
                // and star framing lines because those were added only to logger.
                if (ShowMessageBox)
                {
                    // MessageBox.Show is modal and blocks the calling thread until the user
                    // dismisses it.
                    MessageBox.Show(string.Join(Environment.NewLine, messageBoxLines), Globals.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                // Failures while logging go to the debug console rather than back through
                // LogError, which avoids recursing into the same failing path.
                ConsoleDebug(thisMethodName, "Error Logging Error..", ex);
            }
        }

        /// <summary>
        /// LogStateInformation
        /// Snapshot of the state of things at start up of the program or at the beginning of an analysis.
        /// This can be used to diagnose issues in the field.
        /// </summary>
        /// <param name="Operation"></param>
        /// Description of what is started like PageParser
        /// <param name="args"></param>
        /// <returns></returns>
        public static bool LogStateInformation(string Operation, string[] args)
        {
            var thisMethodName = MethodBase.GetCurrentMethod().Name;
            var retVal = false;
            try
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                // Each call appends to SavedStateInformation without clearing it, so calling this
                // more than once per run repeats the snapshot in the list and in every later write
                // of it.
                SavedStateInformation.Add(Utilities.PadLead("Application Path", 30) + System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                SavedStateInformation.Add(Utilities.PadLead("DateTime.Now", 30) + System.DateTime.Now.ToString());
                // The environment variable and the DNS host name are both recorded, since the two
                // can differ.
                SavedStateInformation.Add(Utilities.PadLead("Computer Name", 30) + Environment.GetEnvironmentVariable("COMPUTERNAME"));
                SavedStateInformation.Add(Utilities.PadLead("HostName", 30) + System.Net.Dns.GetHostName());
                SavedStateInformation.Add(Utilities.PadLead("Windows Version", 30) + ComputerInfo.WinMajorVersion.ToString() + "." + ComputerInfo.WinMinorVersion.ToString());
                SavedStateInformation.Add(Utilities.PadLead("Server", 30) + (ComputerInfo.IsServer != 0U ? "Yes" : "No"));
                SavedStateInformation.Add(Utilities.PadLead("File Version", 30) + Globals.GetFileVersion());
                SavedStateInformation.Add(Utilities.PadLead("Assembly Version", 30) + Globals.GetAssemblyVersion());
                SavedStateInformation.Add(Utilities.PadLead("Product Version", 30) + Globals.GetProductVersion());
                SavedStateInformation.Add(Utilities.PadLead("Application Folder", 30) + Utilities.GetCurrentProgramFolder());
                SavedStateInformation.Add(Utilities.PadLead("Application Log File", 30) + Globals.GetApplicationLogFilePath());
                SavedStateInformation.Add(Utilities.PadLead("Settings File", 30) + Globals.GetApplicationIniFilePath());
                // A null result from GetIPAddresses is tolerated; one row is written per address.
                var ipAddresses = ComputerInfo.GetIPAddresses();
                if (ipAddresses is object)
                {
                    foreach (var ipAddress in ipAddresses)
                        SavedStateInformation.Add(Utilities.PadLead("IPAddress", 30) + ipAddress.ToString());
                }

                if (args is object)
                {
                    // A null args array writes no argument rows at all, while an empty one writes
                    // a count of 0.
                    SavedStateInformation.Add(Utilities.PadLead("Command Line Arguments", 30) + args.Length.ToString());
                    var argumentCount = 0;
                    foreach (var argument in args)
                        SavedStateInformation.Add(string.Format("Program Argument {0}: {1}", argumentCount++, args[argumentCount - 1]));
                }

                // The '=' rules are sized to this title, for example "PROGRAM LOG: Startup" gives
                // a 20-character rule.
                builder = new System.Text.StringBuilder("PROGRAM LOG: " + Operation);
                SavedStateInformation.Add("");
                SavedStateInformation.Add(new string('=', builder.ToString().Length));
                SavedStateInformation.Add("");
                SavedStateInformation.Add(builder.ToString());
                SavedStateInformation.Add("");
                SavedStateInformation.Add(new string('=', builder.ToString().Length));
                SavedStateInformation.Add("");
                // The 80-character rule and the "Application Startup" event line go only to
                // Serilog and are not kept in SavedStateInformation.
                Log.Information(new string('=', 80));
                Log.Information(Utilities.PadLead("Event", 30) + "Application Startup");
                // Because the list is cumulative, this writes all snapshots gathered so far in the
                // run, not only the current one.
                foreach (var line in SavedStateInformation)
                    Log.Information(line);
                retVal = true;
            }
            catch (Exception ex)
            {
                // Returns false on any failure; rows added before the failure stay in
                // SavedStateInformation.
                LogError(thisMethodName, "Error Logging StateInformation", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Routine to append the current LogState Information to an output file for diagnostics
        /// </summary>
        /// <param name="Operation"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool LogSavedStateInformation(string Operation, string FileName)
        {
            var thisMethodName = MethodBase.GetCurrentMethod().Name;
            var retVal = false;
            try
            {
                // The separator and event line are appended before the saved snapshot, so each
                // call adds a new block after any earlier content in the file.
                Utilities.AppendStringToFile(new string('=', 80), FileName);
                Utilities.AppendStringToFile(Utilities.PadLead("Event", 30) + Operation, FileName);
                // Writes whatever LogStateInformation has gathered so far; if it has not run yet,
                // only the separator and event line are written.
                Utilities.WriteListStringToFile(SavedStateInformation, FileName);
                retVal = true;
            }
            catch (Exception ex)
            {
                LogError(thisMethodName, "Error Logging StateInformation for Diagnostic File", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Local routine to add output string to the console list
        /// </summary>
        /// <param name="Out"></param>
        private static void AddToConsole(string Out)
        {
            var thisMethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                ConsoleList.Add(Out);
            }
            catch (Exception ex)
            {
                ConsoleDebug(thisMethodName, "Unable to add string to ConsoleList", ex);
            }
        }

        /// <summary>
        /// An empty array is skipped; a null array throws on .Length and is reported through
        /// ConsoleDebug.
        /// </summary>
        private static void AddToConsole(string[] ArrayToAdd)
        {
            var thisMethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (ArrayToAdd.Length > 0)
                    ConsoleList.AddRange(ArrayToAdd);
            }
            catch (Exception ex)
            {
                ConsoleDebug(thisMethodName, "Unable to add array to ConsoleList", ex);
            }
        }

        /// <summary>
        /// Routine that returns the Console strings logged and empties the queue to save memory
        /// </summary>
        /// <returns></returns>
        public static string[] ReturnAndClearConsoleList()
        {
            // The copy is taken before the clear so the caller keeps the lines after ConsoleList
            // is replaced.
            var RetVal = Utilities.StringArrayCopy(ConsoleList.ToArray(), 0);
            // ConsoleList is replaced with a new list rather than emptied, so a caller holding the
            // old reference still sees the old lines.
            ClearConsoleList();
            return RetVal;
        }

        /// <summary>
        /// Local routine to add a line to the debug console for the new GUI
        /// Useful to debug constructors
        /// </summary>
        /// <param name="s"></param>
        public static void ConsoleDebug(string Function, string s)
        {
            Console.WriteLine(Function + ": " + s);
        }

        /// <summary>
        /// Local routine to add a line to the debug console for the new GUI
        /// With an exception error
        /// Useful to debug constructors
        /// </summary>
        /// <param name="s"></param>
        public static void ConsoleDebug(string Function, string s, Exception ex)
        {
            ConsoleDebug(Function, s);
            // A null exception prints only the message line.
            if (ex is object)
                ConsoleDebug(Function, GetErrorString(ex));
        }

        /// <summary>
        /// Log to file and/or console for normal program output
        /// </summary>
        /// <param name="Message"></param>
        public static void LogInfo(string Message, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            // A null Message throws here before the later ?? "" guard is reached.
            if (Message.Contains("\n"))
            {
                // Carriage returns are stripped before splitting on '\n', so CRLF and LF text both
                // give one entry per line; a trailing newline gives a final empty entry, which is
                // still logged.
                LogInfo(Message.Replace("\r", string.Empty).Split(new char[] { '\n' }), LogToFileOnly, LogToScreenOnly);
                return;
            }

            if (!LogToScreenOnly && !ForceNoLogging)
            {
                // The ?? only affects the file write; the console line below uses plain
                // concatenation, which turns a null into an empty string anyway.
                Log.Information(Message ?? "");
            }

            if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
            {
                AddToConsole("[INFO] " + Message);
            }
        }

        /// <summary>
        /// Log array to file and/or console for normal program output
        /// </summary>
        /// <param name="Messages"></param>
        public static void LogInfo(string[] Messages, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            // A null Messages array throws; an empty one logs nothing.
            foreach (string Message in Messages)
            {
                if (!LogToScreenOnly && !ForceNoLogging)
                {
                    Log.Information(Message ?? "");
                }

                if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
                {
                    AddToConsole("[INFO] " + Message);
                }
            }
        }

        public static void LogInfo(string Function, string Message, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            // Same line-splitting rule as the single-message overload, with Function prefixed to
            // every resulting line.
            if (Message.Contains("\n"))
            {
                var workArray = Message.Replace("\r", string.Empty).Split(new char[] { '\n' });
                LogInfo(Function, workArray, LogToFileOnly, LogToScreenOnly);
                return;
            }

            if (!LogToScreenOnly && !ForceNoLogging)
            {
                Log.Information(Function + ": " + Message);
            }

            if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
            {
                AddToConsole("[INFO] " + Function + ": " + Message);
            }
        }

        /// <summary>
        /// Route To log in an array to file and/or console for normal program output
        /// </summary>
        /// <param name="Messages"></param>
        public static void LogInfo(string Function, string[] Messages, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            foreach (string Message in Messages)
            {
                if (!LogToScreenOnly && !ForceNoLogging)
                {
                    Log.Information(Function + ": " + Message);
                }

                if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
                {
                    AddToConsole("[INFO] " + Function + ": " + Message);
                }
            }
        }

        /// <summary>
        /// Route To log a warning to file and/or console for normal program output
        /// </summary>
        /// <param name="Message"></param>
        public static void LogWarning(string Function, string Message, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            // Warnings follow the same routing and line-splitting rules as LogInfo, at Serilog's
            // Warning level and with a [WARN] console tag.
            if (Message.Contains("\n"))
            {
                var workArray = Message.Replace("\r", string.Empty).Split(new char[] { '\n' });
                LogWarning(Function, workArray, LogToFileOnly, LogToScreenOnly);
                return;
            }

            if (!LogToScreenOnly && !ForceNoLogging)
            {
                Log.Warning(Function + ": " + Message);
            }

            if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
            {
                AddToConsole("[WARN] " + Function + ": " + Message);
            }
        }

        /// <summary>
        /// Log to file and/or console for normal program output
        /// </summary>
        /// <param name="Message"></param>
        public static void LogWarning(string Message, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            if (Message.Contains("\n"))
            {
                var workArray = Message.Replace("\r", string.Empty).Split(new char[] { '\n' });
                LogWarning(workArray, LogToFileOnly, LogToScreenOnly);
                return;
            }

            if (!LogToScreenOnly && !ForceNoLogging)
            {
                Log.Warning(Message ?? "");
            }

            if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
            {
                AddToConsole("[WARN] " + Message);
            }
        }

        /// <summary>
        /// Log array to file and/or console for normal program output
        /// </summary>
        /// <param name="Messages"></param>
        public static void LogWarning(string[] Messages, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            foreach (string Message in Messages)
            {
                if (!LogToScreenOnly && !ForceNoLogging)
                {
                    Log.Warning(Message ?? "");
                }

                if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
                {
                    AddToConsole("[WARN] " + Message);
                }
            }
        }

        /// <summary>
        /// route to log warning array to file and/or console for normal program output
        /// </summary>
        /// <param name="Messages"></param>
        public static void LogWarning(string Function, string[] Messages, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            foreach (string Message in Messages)
            {
                if (!LogToScreenOnly && !ForceNoLogging)
                {
                    Log.Warning(Function + ": " + Message);
                }

                if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
                {
                    AddToConsole("[WARN] " + Function + ": " + Message);
                }
            }
        }

        /// <summary>
        /// Log an error to file and/or console for normal program output
        /// </summary>
        /// <param name="Messages"></param>
        public static void LogErrorNoException(string Function, string[] Messages, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            // Unlike LogError, these overloads write no framing lines and do not touch
            // ErrorLog_lErrorExceptionLoggedCount.
            foreach (string Message in Messages)
            {
                if (!LogToScreenOnly && !ForceNoLogging)
                {
                    Log.Error(Function + ": " + Message);
                }

                if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
                {
                    AddToConsole("[ERR] " + Function + ": " + Message);
                }
            }
        }

        /// <summary>
        /// Log an error to file and/or console for normal program output
        /// </summary>
        /// <param name="Message"></param>
        public static void LogErrorNoException(string Function, string Message, bool LogToFileOnly = false, bool LogToScreenOnly = false)
        {
            // A Message containing newlines is not split here, so the file and console receive it
            // as one multi-line entry.
            if (!LogToScreenOnly && !ForceNoLogging)
            {
                Log.Error(Function + ": " + Message);
            }

            if (!(LogToFileOnly || ForceLogFileOnly) && !ForceNoLogging)
            {
                AddToConsole("[ERR] " + Function + ": " + Message);
            }
        }

        /// <summary>
        /// Routine to return an error as a string array
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string[] GetErrorStringArray(Exception e)
        {
            var thisErrorString = new List<string> { };
            // Exception.Message is never null for standard exceptions, so the ERROR header and
            // Message row appear in practice.
            if (e.Message != null)
            {
                thisErrorString.Add("ERROR ============================================== ");
                thisErrorString.Add("Message:  " + e.Message);
            }

            // Only the direct inner exception's message is included; deeper inner exceptions are
            // not walked.
            if (e.InnerException is object)
                thisErrorString.Add("InnerException:  " + e.InnerException.Message);
            if (e.TargetSite != null)
                thisErrorString.Add("TargetSite:  " + e.TargetSite.ToString());
            if (e.Source != null)
                thisErrorString.Add("Source:  " + e.Source);
            return thisErrorString.ToArray();
        }

        /// <summary>
        /// Routine to output an error to a string
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string GetErrorString(Exception e)
        {
            var thisErrorString = new System.Text.StringBuilder();
            if (e.Message != null)
            {
                // Lines are joined with bare "\n"; the Source line has no trailing newline, so
                // output stays flush when it ends the text.
                thisErrorString.Append("ERROR: \n");
                thisErrorString.Append("  Message ............:  " + e.Message + "\n");
            }
            thisErrorString.Append("  HResult:  " + e.HResult.ToString("x") + "\n");

            if (e.InnerException is object)
                thisErrorString.Append("  InnerException .....:  " + e.InnerException.Message + "\n");
            if (e.TargetSite != null)
                thisErrorString.Append($"  TargetSite .........:  {e.TargetSite}\n");
            if (e.Source != null)
                thisErrorString.Append("  Source .............:  " + e.Source);
            return thisErrorString.ToString();
        }
    }
}
