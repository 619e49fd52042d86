/*
 * Handles the window's menu and toolbar commands, the status bar and timers, clearing the display,
 * the modal dialogs, and checking meter settings after they are written.
 * ExecuteCommandBindingCommandForSender does not act on a command key: it only sets a boolean
 * request flag on the window, such as bDoClear or bViewSettings, for other code to act on. The
 * View and Setup methods open a modal dialog and, when it closes with Yes, set a further flag such
 * as bDoUpdateFTMeterSettings. The two Compare methods check the settings read back from a device
 * against the settings that were sent, and return a text list of the mismatches. DoClear,
 * UpdateStatus and the Setup windows share state through Globals, the viewModel field and
 * MainNextState.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using OxyPlot.Axes;
using static System.Math;
using static FlowInspector3.LogFile;
using static FlowInspector3.Utilities;


namespace FlowInspector3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Turns a command key into a request flag. Nothing runs here beyond setting the flag, so
        /// each command returns at once. A key that has no case is logged as unhandled. The match
        /// is exact and case-sensitive after trimming, so "about" goes to the default branch, while
        /// " About " still matches.
        /// </summary>
        private void ExecuteCommandBindingCommandForSender(string Key)
        {
            var MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                // A null Key throws here. The catch block below logs that exception, and no flag
                // is set.
                switch (Key.Trim())
                {
                    //----
                    //Help
                    //
                    case "About":
                        bViewAbout = true;
                        break;
                    case "CheckUpdate":
                        bDoUpdateCheck = true;
                        break;
                    case "Help":
                        bShowHelp = true;
                        break;

                    //-------
                    //File
                    //
                    case "Clear":
                        bDoClear = true;
                        break;
                    case "COMPorts":
                        bViewComPorts = true;
                        break;
                    // This key and the Functions keys below match a case but set no flag. They
                    // therefore do nothing, and they are not logged as unhandled either.
                    case "CurrentDataLoggerValues":
                        break;
                    case "DayReport":
                        bViewDayReport = true;
                        break;
                    case "DetectAndDownloadAG":
                        bDoDetectAGVersionAndDownload = true;
                        break;
                    case "DetectAndSetupAG":
                        bDoDetectAGVersionAndSetup = true;
                        break;
                    case "DownloadOldAG":
                        bDoAGOldDownloadData = true;
                        break;
                    case "DownloadAG":
                        bDoAGNewDownloadData = true;
                        break;
                    case "DownloadFT":
                        bDoFTDownloadData = true;
                        break;
                    case "EncryptFile":
                        bDoEncrypt = true;
                        break;
                    case "DecryptFile":
                        bDoDecrypt = true;
                        break;
                    case "Exit":
                        bDoExit = true;
                        break;
                    case "ExportCSV":
                        bDoExportCSV = true;
                        break;
                    case "ExportTXT":
                        bDoExportTXT = true;
                        break;
                    case "Filter":
                        bDoFilter = true;
                        break;
                    case "LogFolder":
                        bViewLogFolder = true;
                        break;
                    case "LogFile":
                        bViewLogFile = true;
                        break;
                    case "MoreInfo":
                        bViewInformation = true;
                        break;
                    case "Open":
                        bOpenFile = true;
                        break;
                    case "Print":
                        bDoPrint = true;
                        break;
                    case "Recent":
                        bViewRecent = true;
                        break;
                    case "AGRTCSetup":
                        bDoAGRTCSetup = true;
                        break;
                    case "FTRTCSetup":
                        bDoFTRTCSetup = true;
                        break;
                    case "SaveAs":
                        bDoSaveAs = true;
                        break;
                    case "Settings":
                        bViewSettings = true;
                        break;
                    case "SelectDates":
                        bSelectDates = true;
                        break;
                    case "SetupAG":
                        bDoAGNewSetupDatalogging = true;
                        break;
                    case "SetupOldAG":
                        bDoAGOldSetupDatalogging = true;
                        break;
                    case "SetupFT":
                        bDoFTSetupDatalogging = true;
                        break;
                    //-------
                    //View
                    //
                    case "ShowEvents":
                        // "ShowEvents" and "ToggleEvents" both set the same toggle flag, so the
                        // two keys have the same effect.
                        bToggleEvents = true;
                        break;
                    case "ShowOriginal":
                        // "ShowOriginal" only asks for a chart refresh. It has no flag of its own.
                        bRefreshChart = true;
                        break;
                    case "ToggleGraph":
                        bToggleGraph = true;
                        break;
                    case "ToggleRangeBar":
                        bToggleRangeBar = true;
                        break;
                    case "ToggleStatusBar":
                        bToggleStatusBar = true;
                        break;
                    case "ToggleToolBar":
                        bToggleToolBar = true;
                        break;
                    case "ToggleEvents":
                        bToggleEvents = true;
                        break;
                    case "Units":
                        bViewUnits = true;
                        break;
                    //-------
                    //Functions
                    //
                    case "SetupDataLogger":
                        break;
                    case "DownloadDataLogger":
                        break;
                    case "SetupLoggingMeter":
                        break;
                    case "DownloadLoggingMeter":
                        break;
                    case "DownloadDataTranporter":
                        break;
                    case "DeleteDataTransporter":
                        break;
                    default:
                        LogErrorNoException(MethodName, "Unhandled CommandBinding Command: " + Key);
                        break;
                }
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Writes console lines to standard output, at most Globals.ConsoleLogMaximumLinesToAdd of
        /// them per call. A null or empty array writes nothing.
        /// </summary>
        private void AddToConsole(string[] ConsoleLines)
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                if (ConsoleLines != null)
                {
                    if (ConsoleLines.Length > 0)
                    {
                        string[] SomeLines;
                        // With too many lines, SubArray receives the start Length minus the limit
                        // and the limit itself. For 250 lines and a limit of 100, that is 150 and
                        // 100, so only the newest 100 lines are written and the older ones are
                        // dropped.
                        if (ConsoleLines.Length > Globals.ConsoleLogMaximumLinesToAdd)
                        {
                            SomeLines = ConsoleLines.SubArray(ConsoleLines.Length - Globals.ConsoleLogMaximumLinesToAdd, Globals.ConsoleLogMaximumLinesToAdd);
                        }
                        else
                        {
                            // Below the limit, the lines are copied with StringArrayCopy and then
                            // all of them are written.
                            SomeLines = StringArrayCopy(ConsoleLines);
                        }
                        // The lines go to the debug console, where LogFile.ConsoleDebug writes.
                        foreach (string Line in SomeLines)
                            Console.WriteLine(Line);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception while writing is logged, and the lines not yet written are lost.
                string EM = "Error adding ConsoleList.String[] to Console";
                LogError(MethodName, EM, e);
            }
        }

        /// <summary>
        /// Empties the status bar text blocks. The next call to UpdateStatus then finds each COM
        /// port text changed from the empty string and writes all three again.
        /// </summary>
        public void InitializeStatus()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            OutputFunction(MethodName);

            try
            {
                TextBlockStatusStatus.Text = "";
                TextBlockStatusDateTimeUTC.Text = "";
                TextBlockStatusAGV2COMPort.Text = "";
                TextBlockStatusAGV3COMPort.Text = "";
                TextBlockStatusFTCOMPort.Text = "";
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Creates and starts two DispatcherTimers. Both raise Tick on the window's dispatcher
        /// thread, so the tick handlers can touch UI elements directly.
        /// </summary>
        public void InitializeTimers()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            OutputFunction(MethodName);

            try
            {
                //'Set up milliseconds/ticks timer that drives the timer event
                //'This timer is not stable enough to use for clock
                tmrMainLoop = new DispatcherTimer();
                tmrMainLoop.Tick += dispatcherMainLoopTimer_Tick;
                tmrMainLoop.Interval = new TimeSpan(0, 0, 0, 0, Globals.TimerSpeed_Milliseconds_MainWindowLoop); //'ms
                tmrMainLoop.Start();

                //'To accurately chart every onminute, we need to get off our own clock and use the pcClock
                tmrStatus = new DispatcherTimer();
                tmrStatus.Tick += dispatcherStatusTimer_Tick;
                tmrStatus.Interval = new TimeSpan(0, 0, 0, 0, Globals.TimerSpeed_Milliseconds_MainWindow);
                tmrStatus.Start();
            }
            catch (Exception e)
            {
                string EM = "Initializing Timers";
                LogError(MethodName, EM, e);
            }
        }

        /// <summary>
        /// Stops both timers. The null-conditional calls make this do nothing for a timer that
        /// InitializeTimers has not yet created.
        /// </summary>
        public void DisableAllTimers()
        {
            OutputFunction(System.Reflection.MethodInfo.GetCurrentMethod().Name);
            tmrMainLoop?.Stop();
            tmrStatus?.Stop();
        }

        /// <summary>
        /// Writes whatever ReturnAndClearConsoleList returns through AddToConsole. That call limits
        /// the output to the newest lines.
        /// </summary>
        private void ExpediteAllLogs()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                AddToConsole(ReturnAndClearConsoleList());
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Moves the window to the SHUTDOWN state before hiding it, so toolbars and menus are
        /// updated for shutdown while the window still exists. Close then starts the normal WPF
        /// closing sequence.
        /// </summary>
        public void EndProgram()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            OutputFunction(MethodName);

            try
            {
                Globals.StatusAtomicText = "Ending Program ..";

                MainNextState = MainWindowState.SHUTDOWN;
                UpdateStateToolBarsAndMenus();

                //Hide window
                Hide();
                Close();
            }
            catch (Exception e)
            {
                string EM = "Ending Program";
                LogError(MethodName, EM, e);
            }
        }

        /// <summary>
        /// Resets the chart, the filter, the device type and the title to the no-file state. The
        /// finally block always sets NO_FILE_OPEN and clears the busy cursor, even when a step in
        /// between throws. While the clear runs, _ClearingScreen is true.
        /// </summary>
        public void DoClear()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            OutputFunction(MethodName);

            try
            {
                _ClearingScreen = true;

                Globals.StatusAtomicText = "Clearing Display ..";
                // Both line series counters return to zero, so the next bounds log in UpdateStatus
                // counts from a fresh start.
                Globals.LineSeriesCount = 0;
                Globals.LineSeriesRenderCount = 0;

                UiServices.SetBusyState();
                // The BUSY state is applied to toolbars and menus before the chart is torn down.
                // The finally block later replaces it with NO_FILE_OPEN.
                MainNextState = MainWindowState.BUSY;
                UpdateStateToolBarsAndMenus();

                if (viewModel != null)
                {
                    // The filter-removal request is raised and applied while viewModel still
                    // exists, before the model is detached below.
                    bRemoveFilter = true;
                    SetFilterInEffect();

                    // Chart date-time updates are switched off first. Only then is PlotModel
                    // nulled and the view model dropped, after which UpdateStatus skips its chart
                    // label work because viewModel is null.
                    viewModel.IgnoreChartDateTimeUpdates = true;
                    viewModel.PlotModel = null;
                    viewModel = null;

                    LabelChartStartDateTime.Content = "";
                    LabelChartEndDateTime.Content = "";
                }
                // These globals are reset even when no chart was loaded. That includes the title,
                // which becomes the empty string.
                Globals.FilterValue_IsApplied = false;
                Globals.MainDeviceTypeActive = DeviceTypes.UNKNOWN;
                Globals.MainWindowTitleWithLoadedFileNameOnly = "";
                Title = Globals.MainWindowTitleWithLoadedFileNameOnly;
                Globals.StatusAtomicText = "";
            }
            catch (Exception e)
            {
                string EM = "Clearing and Initializing All Data and UI";
                LogError(MethodName, EM, e);
            }
            finally
            {
                _ClearingScreen = false;
                MainNextState = MainWindowState.NO_FILE_OPEN;
                UpdateStateToolBarsAndMenus();
                UiServices.ClearBusyState();
            }
        }

        /// <summary>
        /// Refreshes the status bar, which the status timer may call often. The UTC clock is
        /// rewritten on every call. Each COM port text is rewritten only when its composed text
        /// differs from what is shown.
        /// </summary>
        public void UpdateStatus()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            var ChangedCommPortFlags = new StringBuilder();

            try
            {
                // The "G" format is the general date with long time in the current culture, so
                // what appears here depends on the user's regional settings.
                TextBlockStatusDateTimeUTC.Text = " UTC: " + DateTime.UtcNow.ToString("G") + " ";

                // The comparison uses the whole composed text, prefix included, so any change in
                // the stored port name triggers a rewrite. The name of the changed port is added
                // to ChangedCommPortFlags.
                if ("FT/RTC: " + Globals.LastCOMPort_FT_Data != TextBlockStatusFTCOMPort.Text)
                {
                    TextBlockStatusFTCOMPort.Text = "FT/RTC: " + Globals.LastCOMPort_FT_Data;
                    ChangedCommPortFlags.Append(" FT_RTC_Port");
                }
                if ("AG/RTC: " + Globals.LastCOMPort_AG_V3_Data != TextBlockStatusAGV3COMPort.Text)
                {
                    TextBlockStatusAGV3COMPort.Text = "AG/RTC: " + Globals.LastCOMPort_AG_V3_Data;
                    ChangedCommPortFlags.Append(" AG_RTC_Port");
                }
                if ("AG: " + Globals.LastCOMPort_AG_V2_Data != TextBlockStatusAGV2COMPort.Text)
                {
                    TextBlockStatusAGV2COMPort.Text = "AG: " + Globals.LastCOMPort_AG_V2_Data;
                    ChangedCommPortFlags.Append(" AG_Port");
                }

                // RefreshChartBounds is a one-shot request. It is cleared before it is acted on,
                // so one set of the flag gives exactly one log line and one label update.
                if (Globals.RefreshChartBounds)
                {
                    Globals.RefreshChartBounds = false;
                    if (viewModel != null)
                    {
                        // Axes[0] is read as a date-time axis. DateTimeAxis.ToDateTime turns its
                        // double minimum and maximum back into DateTime values for the log.
                        LogInfo(MethodName, string.Format("Min: {0}, Max: {1}, RenderCount: {2}, SeriesCount: {3}", DateTimeAxis.ToDateTime(viewModel.PlotModel.Axes[0].ActualMinimum), DateTimeAxis.ToDateTime(viewModel.PlotModel.Axes[0].ActualMaximum), Globals.LineSeriesRenderCount, Globals.LineSeriesCount));
                    }

                    // The render counter is reset after it is logged, so each log line shows the
                    // renders since the previous refresh.
                    Globals.LineSeriesRenderCount = 0;

                    // The start label holds both the start and the end on two tab-aligned lines.
                    // LabelChartEndDateTime is not written here.
                    if (viewModel != null) LabelChartStartDateTime.Content = "Start:\t" + DateTimeAxis.ToDateTime(viewModel.PlotModel.Axes[0].ActualMinimum).ToString("yyyy/MM/dd HH:mm:ss") + "\nEnd:\t" + DateTimeAxis.ToDateTime(viewModel.PlotModel.Axes[0].ActualMaximum).ToString("yyyy/MM/dd HH:mm:ss");
                }
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        } //UpdateStatus()

        /// <summary>
        /// Shows the application log file through ViewFile and clears the status text afterwards.
        /// If ViewFile throws, the "Showing Log File.." text stays.
        /// </summary>
        private void ViewLogFile()
        {
            var MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                Globals.StatusAtomicText = "Showing Log File..";
                ViewFile(FileType.APPLICATION_LOG_FILE, "");

                Globals.StatusAtomicText = "";
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Opens the folder that holds the application log file. The status text is handled the
        /// same way as in ViewLogFile.
        /// </summary>
        private void ViewLogFolder()
        {
            var MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                Globals.StatusAtomicText = "Showing Log Folder..";
                ViewFolder(FileType.APPLICATION_LOG_FILE);

                Globals.StatusAtomicText = "";
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Builds the full path of the download file and stores it in a global. Nothing is
        /// returned.
        /// </summary>
        private void GenerateDLFFullFileName(DeviceTypes DeviceType)
        {
            var MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                var DateTimeNow = DateTime.Now;

                string DataFolder = Globals.GetDataFolderBasedOnSettings();
                var DataFileName = new StringBuilder();

                // FT_DATA and AG_NEW_DATA both take the meter number from the FT settings read
                // from the device, and both produce a .dlf2 path.
                if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                {
                    DataFileName = new StringBuilder("DLNum" + Globals.FTMeterSettingsObject_ReadFromDevice.DLNText7 + "_");
                    // The name is "DLNum", then DLNText7, then an underscore, then local time as
                    // yyyyMMdd_HHmmss. Invalid file name characters are removed from the name
                    // only. The data folder is joined with no separator, so it must already end
                    // with one.
                    DataFileName.Append(DateTimeNow.ToString("yyyyMMdd_HHmmss"));
                    DataFileName = new StringBuilder(Utilities.RemoveInvalidFileNamePathCharacters(DataFileName.ToString()));
                    Globals.DLF2_XML_FileFromDownload_FullPath = string.Format("{0}{1}.dlf2", DataFolder, DataFileName);
                }
                else if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    // AG_V2_DATA uses the AG settings read from the device and sets the .dlf1 path
                    // instead.
                    DataFileName = new StringBuilder("DLNum" + Globals.AGMeterSettingsObject_ReadFromDevice.DLNText7 + "_");
                    DataFileName.Append(DateTimeNow.ToString("yyyyMMdd_HHmmss"));
                    DataFileName = new StringBuilder(Utilities.RemoveInvalidFileNamePathCharacters(DataFileName.ToString()));
                    Globals.DLF1_XML_FileFromDownload_FullPath = string.Format("{0}{1}.dlf1", DataFolder, DataFileName);
                }
                else
                {
                    // For any other device type, a not-implemented message is shown and neither
                    // path global is changed, so they keep any earlier value.
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(MethodName, DeviceType);
                }
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Shows the SetupFT dialog modally for the given device type. A Yes result sets the
        /// matching update flag. On Yes with any device type other than FT_DATA or AG_NEW_DATA, no
        /// flag is set.
        /// </summary>
        private void ViewFTDataloggerSetupWindow(DeviceTypes DeviceType)
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                Globals.StatusAtomicText = "Showing RTC Data Logger Setup ..";

                var Dialog = new SetupFT(DeviceType);
                Dialog.ShowDialog();

                if (Dialog.CloseResult == MessageBoxResult.Yes)
                {
                    if (DeviceType == DeviceTypes.FT_DATA)
                    {
                        bDoUpdateFTMeterSettings = true;
                    }
                    else if (DeviceType == DeviceTypes.AG_NEW_DATA)
                    {
                        bDoUpdateAGNewMeterSettings = true;
                    }
                }
                else
                {
                    // The window is reactivated only when the dialog was not confirmed.
                    Activate();
                }

                Globals.StatusAtomicText = "";
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Uses the same SetupFT dialog, fixed to AG_V2_DATA. A Yes result asks for the older AG
        /// settings to be written. Unlike the FT version, the window is reactivated in every case.
        /// </summary>
        private void ViewAGDataloggerSetupWindow()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                Globals.StatusAtomicText = "Showing Data Logger Setup ..";

                var Dialog = new SetupFT(DeviceTypes.AG_V2_DATA);
                Dialog.ShowDialog();

                if (Dialog.CloseResult == MessageBoxResult.Yes)
                {
                    bDoUpdateAGOldMeterSettings = true;
                }

                Activate();

                Globals.StatusAtomicText = "";
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        private void ViewAbout()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                var Dialog = new AboutWindow();
                Dialog.ShowDialog();
                Activate();
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Shows the update dialog. The Automatic value is passed through to the dialog. If the
        /// user chose to update, an exit is requested and the window is not reactivated.
        /// </summary>
        private void CheckForUpdate(bool Automatic)
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                var Dialog = new CheckUpdateWindow(CheckUpdateApplications.FlowInspector3, Automatic);
                Dialog.ShowDialog();

                if (Dialog.ReturnValue)
                {
                    LogWarning(MethodName + ": Update Selected, Shutting Down.", false, false);
                    bDoExit = true;
                }
                else
                {
                    Activate();
                }
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Opens Settings on the graph tab. The units are refreshed and a chart reload is requested
        /// whatever way the dialog closed, because nothing checks its result.
        /// </summary>
        private void ViewSettings()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                Globals.StatusAtomicText = "Showing Settings ..";

                var Dialog = new SettingsWindow(SettingsTabSelected.GRAPH);
                Dialog.ShowDialog();
                Globals.UnitsObject_Current.RefreshFromGlobals();
                bLoadChartViewModel_SettingsChanged = true;

                UpdateUserInterfaceForState();
                Activate();
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
            finally
            {
                //Restore to 'ready' state if not done erroring out
                Globals.StatusAtomicText = "";
            }
        }

        /// <summary>
        /// Works like ViewSettings but opens the Units tab. The status text is cleared only when no
        /// exception occurs.
        /// </summary>
        private void ViewUnits()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                Globals.StatusAtomicText = "Showing Units ..";

                var Dialog = new SettingsWindow(SettingsTabSelected.UNITS);
                Dialog.ShowDialog();
                Globals.UnitsObject_Current.RefreshFromGlobals();
                bLoadChartViewModel_SettingsChanged = true;

                //Restore to 'ready' state if not done erroring out
                UpdateUserInterfaceForState();
                Activate();
                Globals.StatusAtomicText = "";
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Shows the COM ports dialog modally and logs that it was opened.
        /// </summary>
        private void ViewCOMPorts()
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                LogInfo(MethodName, "Show ComPortsWindow");
                Globals.StatusAtomicText = "Showing COM Ports ..";

                var Dialog = new COMPortsWindow();
                Dialog.ShowDialog();

                //Restore to 'ready' state if not done erroring out
                Activate();
                Globals.StatusAtomicText = "";
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Shows the RTC setup dialog. The close result is read before Activate. On Yes, an RTC
        /// update is requested for FT_DATA or AG_NEW_DATA only.
        /// </summary>
        private void ViewFTRTCSetupWindow(DeviceTypes DeviceTypeToDisplay)
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

            try
            {
                Globals.StatusAtomicText = "Showing RTC Setup ..";

                var Dialog = new RTCSetup(DeviceTypeToDisplay);
                Dialog.ShowDialog();
                MessageBoxResult Result = Dialog.CloseResult;
                Activate();

                if (Result == MessageBoxResult.Yes)
                {
                    if (DeviceTypeToDisplay == DeviceTypes.FT_DATA)
                    {
                        bDoUpdateFTRTC = true;
                    }
                    else if (DeviceTypeToDisplay == DeviceTypes.AG_NEW_DATA)
                    {
                        bDoUpdateAGRTC = true;
                    }
                }

                //Restore to 'ready' state if not done erroring out
                Globals.StatusAtomicText = "";
            }
            catch (Exception e)
            {
                LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Checks the FT settings read back from the device against those sent. It returns true
        /// only when no check fails. Failures is always overwritten with the failure messages, one
        /// per line, and is empty on success.
        /// </summary>
        private bool CompareFTMeterSettingsAfterWrite(ref String Failures)
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            OutputFunction(MethodName);

            // AllSuccess starts false, so a null settings object or a thrown exception both yield
            // false with a message.
            bool AllSuccess = false;
            String Failure = "";
            StringBuilder FailureStringBuilder = new StringBuilder();

            try
            {
                Globals.StatusAtomicText = "Confirming RTC Meter Settings ..";

                if (Globals.FTMeterSettingsObject_ReadFromDevice == null)
                {
                    Failure = "Unable to compare Meter Settings, 'Read' FTSettings = NULL";
                    FailureStringBuilder.Append(Failure + "\n");
                    LogWarning(MethodName, Failure);
                }
                else if (Globals.FTMeterSettingsObject_ToSend == null)
                {
                    Failure = "Unable to compare Meter Settings, 'Write' FTSettings = NULL";
                    FailureStringBuilder.Append(Failure + "\n");
                    LogWarning(MethodName, Failure);
                }
                else
                {
                    //Verify StartDateUTC within the allowed variance of each other
                    double TotalDifferenceSeconds = Abs(Globals.FTMeterSettingsObject_ReadFromDevice.StartDateUTC.Subtract(Globals.FTMeterSettingsObject_ToSend.StartDateUTC).TotalSeconds);
                    if (TotalDifferenceSeconds > Globals.FTMeterSettingsMaxValidStartDateDifferenceSeconds)
                    {
                        Failure = string.Format("FT Settings StartDate Variance Too Large: , Written: {0}, Read Back: {1}, Abs(VarianceSeconds):{2}, MaxAllowedVariance: {3}", Globals.FTMeterSettingsObject_ToSend.StartDateUTC, Globals.FTMeterSettingsObject_ReadFromDevice.StartDateUTC, TotalDifferenceSeconds, Globals.FTMeterSettingsMaxValidStartDateDifferenceSeconds);
                        FailureStringBuilder.Append(Failure + "\n");
                        LogWarning(MethodName, Failure);
                    }

                    if (Globals.FTMeterSettingsObject_ReadFromDevice.DLIDText17 != Globals.FTMeterSettingsObject_ToSend.DLIDText17)
                    {
                        Failure = "FT Settings MeterID Mismatch: , Written: '" + Globals.FTMeterSettingsObject_ToSend.DLIDText17 + "', Read Back: '" + Globals.FTMeterSettingsObject_ReadFromDevice.DLIDText17 + "'";
                        FailureStringBuilder.Append(Failure + "\n");
                        LogWarning(MethodName, Failure);
                    }

                    if (Globals.FTMeterSettingsObject_ReadFromDevice.DLNText7 != Globals.FTMeterSettingsObject_ToSend.DLNText7)
                    {
                        Failure = "FT Settings Meter# Mismatch: , Written: '" + Globals.FTMeterSettingsObject_ToSend.DLNText7 + "', Read Back: '" + Globals.FTMeterSettingsObject_ReadFromDevice.DLNText7 + "'";
                        FailureStringBuilder.Append(Failure + "\n");
                        LogWarning(MethodName, Failure);
                    }

                    // CycleObject is not null-checked here. If it is null, the exception is caught
                    // below, its message is added to Failures, and the method returns false.
                    if (Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject.CycleValue != Globals.FTMeterSettingsObject_ToSend.PulseCyclePeriod2Bytes)
                    {
                        Failure = string.Format("FT Settings CyclePeriod (UShort) Mismatch: , Written: '{0}', Read Back: '{1}'", Globals.FTMeterSettingsObject_ToSend.PulseCyclePeriod2Bytes, Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject.CycleValue);
                        FailureStringBuilder.Append(Failure + "\n");
                        LogWarning(MethodName, Failure);
                    }

                    // StopWhenFull is not compared with the sent value. Only a read-back value of
                    // true passes.
                    if (!Globals.FTMeterSettingsObject_ReadFromDevice.StopWhenFull)
                    {
                        Failure = string.Format("FT Settings StopWhenFull Mismatch: , Written: 'true', Read Back: '{0}'", Globals.FTMeterSettingsObject_ReadFromDevice.StopWhenFull);
                        FailureStringBuilder.Append(Failure + "\n");
                        LogWarning(MethodName, Failure);
                    }

                    // Success is decided by whether any message was collected, so every check
                    // above runs before the result is known.
                    if (FailureStringBuilder.Length == 0)
                    {
                        LogInfo(MethodName, "All Meter Settings Written and Confirmed Successfully, Datalogger running.");
                        AllSuccess = true;
                    }
                }
            }
            catch (Exception e)
            {
                string EM = "Error Comparing Meter Settings After Read/Write Post-Setup Dialog";
                LogError(MethodName, EM, e);
                FailureStringBuilder.Append(EM + "\n");
            }
            // Failures is set after the try/catch, so the caller gets the messages in every case,
            // including after an exception.
            Failures = FailureStringBuilder.ToString();
            return AllSuccess;
        }

        /// <summary>
        /// The AG counterpart of the FT check. Messages are appended to the Failures it is given,
        /// and the string is never reset. The caller must pass an empty string: existing text makes
        /// the result false even when everything matches. A null string throws at the final length
        /// check, is logged, and also gives false.
        /// </summary>
        private bool CompareAGMeterSettingsAfterWrite(ref String Failures)
        {
            string MethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            OutputFunction(MethodName);

            bool AllSuccess = false;
            String Failure = "";

            try
            {
                Globals.StatusAtomicText = "Confirming Meter Settings ..";

                if (Globals.AGMeterSettingsObject_ReadFromDevice == null)
                {
                    Failure = "Unable to compare Meter Settings, 'Read' FTSettings = NULL";
                    Failures = Failures + Failure + "\n";
                    LogWarning(MethodName, Failure);
                }
                else if (Globals.AGMeterSettingsObject_ToSend == null)
                {
                    Failure = "Unable to compare Meter Settings, 'Write' FTSettings = NULL";
                    Failures = Failures + Failure + "\n";
                    LogWarning(MethodName, Failure);
                }
                else
                {
                    //Verify StartDateLocal within the allowed variance of each other
                    double TotalDifferenceSeconds = Abs(Globals.AGMeterSettingsObject_ReadFromDevice.StartDateLocal.Subtract(Globals.AGMeterSettingsObject_ToSend.AGOnly_StartDateLocal).TotalSeconds);

                    if (TotalDifferenceSeconds > Globals.FTMeterSettingsMaxValidStartDateDifferenceSeconds)
                    {
                        Failure = string.Format("AG Settings StartDate Variance Too Large: , Written: {0}, Read Back: {1}, Abs(VarianceSeconds):{2}, MaxAllowedVariance: {3}", 
                            Globals.AGMeterSettingsObject_ToSend.AGOnly_StartDateLocal, 
                            Globals.AGMeterSettingsObject_ReadFromDevice.StartDateLocal, 
                            TotalDifferenceSeconds, 
                            Globals.FTMeterSettingsMaxValidStartDateDifferenceSeconds);
                        Failures = Failures + Failure + "\n";
                        LogWarning(MethodName, Failure);
                    }    

                    //Test all others
                    if (Globals.AGMeterSettingsObject_ReadFromDevice.DLIDText17 != Globals.AGMeterSettingsObject_ToSend.DLIDText17)
                    {
                        Failure = "AG Settings MeterID Mismatch: , Written: '" + Globals.AGMeterSettingsObject_ToSend.DLIDText17 + "', Read Back: '" + Globals.AGMeterSettingsObject_ReadFromDevice.DLIDText17 + "'";
                        Failures = Failures + Failure + "\n";
                        LogWarning(MethodName, Failure);
                    }

                    if (Globals.AGMeterSettingsObject_ReadFromDevice.DLNText7 != Globals.AGMeterSettingsObject_ToSend.DLNText7)
                    {
                        Failure = "AG Settings Meter# Mismatch: , Written: '" + Globals.AGMeterSettingsObject_ToSend.DLNText7 + "', Read Back: '" + Globals.AGMeterSettingsObject_ReadFromDevice.DLNText7 + "'";
                        Failures = Failures + Failure + "\n";
                        LogWarning(MethodName, Failure);
                    }

                    // Unlike the FT check, a null CycleObject is reported as a failure here
                    // instead of throwing.
                    if (Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject == null)
                    {
                        Failure = "AG Settings CycleObject == NULL";
                        Failures = Failures + Failure + "\n";
                        LogWarning(MethodName, Failure);
                    }
                    else if (Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.CycleValue != Globals.AGMeterSettingsObject_ToSend.PulseCyclePeriod2Bytes)
                    {
                        Failure = string.Format("AG Settings CyclePeriod (UShort) Mismatch: , Written: '{0}', Read Back: '{1}'", Globals.AGMeterSettingsObject_ToSend.PulseCyclePeriod2Bytes, Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.CycleValue);
                        Failures = Failures + Failure + "\n";
                        LogWarning(MethodName, Failure);
                    }

                    // Here StopWhenFull is compared with the sent value, not required to be true.
                    if (Globals.AGMeterSettingsObject_ReadFromDevice.StopWhenFull != Globals.AGMeterSettingsObject_ToSend.StopWhenFull)
                    {
                        Failure = string.Format("AG Settings StopWhenFull Mismatch: , Written: 'true', Read Back: '{0}'", Globals.AGMeterSettingsObject_ReadFromDevice.StopWhenFull);
                        Failures = Failures + Failure + "\n";
                        LogWarning(MethodName, Failure);
                    }

                    // The length check covers everything in Failures, including any text the
                    // caller passed in.
                    if (Failures.Length == 0)
                    {
                        LogInfo(MethodName, "All Meter Settings Written and Confirmed Successfully, Datalogger running.");
                        AllSuccess = true;
                    }
                }
            }
            catch (Exception e)
            {
                string EM = "Error Comparing Meter Settings After Read/Write Post-Setup Dialog";
                LogError(MethodName, EM, e);
                Failures = Failures + EM + "\n";
            }
            return AllSuccess;
        }
    }
}
