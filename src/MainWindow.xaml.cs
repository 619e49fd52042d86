/*
 * Turns user commands into pending-action flags that a dispatcher timer loop carries out one at a
 * time on the UI thread. The constructor sets up toolbar sizing, serial port notifications,
 * settings, recent files, the status line and the jump list. It then picks one startup action (an
 * argument file, the EOL process or an automatic update check) and starts the timers. Each main
 * loop tick runs at most one branch of a fixed-priority chain of flags, then steps the EOL process
 * if it is requested. Closing sets bUnloading so that neither timer restarts, then cleans up
 * ports, logs and recent files. CommandBinding_Executed runs the test commands directly and sends
 * every other command through an enabled check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace FlowInspector3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Window Definitions
        MainViewModel viewModel;
        /// <summary>
        /// Set once closing begins. Both timer handlers check it so they stop restarting
        /// themselves, and the main loop skips all pending work while it is true.
        /// </summary>
        bool bUnloading = false;
        /// <summary>
        /// Most request flags below are cleared by dispatcherMainLoopTimer_Tick just before their
        /// action runs. A request therefore runs once, and it is not retried if the action throws.
        /// When several flags are set, the else-if order in that handler decides which one runs,
        /// and the others wait for later ticks.
        /// </summary>
        bool bDoClear = false;
        bool bDoExit = false;
        bool bDoExportCSV = false;
        bool bDoExportTXT = false;
        bool bDoEncrypt = false;
        bool bDoDecrypt = false;
        bool bDoPrint = false;
        bool bRefreshChart = false;
        bool bToggleEvents = false;
        bool bOpenFile = false;
        bool bDoSaveAs = false;

        /// <summary>
        /// "AGOld" flags map to DeviceTypes.AG_V2_DATA in the main loop.
        /// </summary>
        bool bDoAGOldDownloadData = false;
        bool bDoAGOldSetupDatalogging = false;
        bool bDoUpdateAGOldMeterSettings = false;

        bool bDoFTDownloadData = false;
        bool bDoFTSetupDatalogging = false;
        bool bDoUpdateFTMeterSettings = false;

        /// <summary>
        /// "AGNew" flags map to DeviceTypes.AG_NEW_DATA in the main loop.
        /// </summary>
        bool bDoAGNewDownloadData = false;
        bool bDoAGNewSetupDatalogging = false;
        bool bDoUpdateAGNewMeterSettings = false;

        /// <summary>
        /// The AG RTC flags also act on DeviceTypes.AG_NEW_DATA.
        /// </summary>
        bool bDoAGRTCSetup = false;
        bool bDoUpdateAGRTC = false;

        bool bDoFTRTCSetup = false;
        bool bDoUpdateFTRTC = false;

        /// <summary>
        /// These pass ApplicationMeterActions.DOWNLOAD_DATA or SETUP_LOGGING to
        /// DetectAGVersionAndExecuteFunction.
        /// </summary>
        bool bDoDetectAGVersionAndDownload = false;
        bool bDoDetectAGVersionAndSetup = false;

        bool bLoadChartViewModel_SettingsChanged = false;
        bool bDoFilter = false;
        /// <summary>
        /// The main loop does not clear these two itself. It calls SetFilterInEffect on every tick
        /// where either is true and no earlier branch wins.
        /// </summary>
        bool bApplyFilter = false;
        bool bRemoveFilter = false;

        bool bViewInformation = false;
        bool bViewDayReport = false;
        bool bViewUnits = false;
        bool bViewRecent = false;
        bool bViewAbout = false;
        bool bViewLogFile = false;
        bool bViewLogFolder = false;
        bool bViewSettings = false;
        bool bViewComPorts = false;
        bool bSelectDates = false;
        bool bDoUpdateCheck = false;
        bool bShowHelp = false;

        /// <summary>
        /// Set by the constructor only when Globals.ArgumentFile is non-empty. It is cleared by the
        /// main loop before ProcessArgumentFile runs.
        /// </summary>
        bool bCheckForArgumentFile = false;
        /// <summary>
        /// Checked after the else-if chain rather than inside it, so DoEOLProcess is called on
        /// every tick while this stays true. That includes ticks where another action already ran.
        /// The shown handler never clears it.
        /// </summary>
        bool bDoEOLProcess = false;
        EOLProcessStates EOLProcessState = EOLProcessStates.INIT;
        EOLStateSteps EOLStateStep = EOLStateSteps.INIT;
        /// <summary>
        /// Created and shown by NotifyEOLProcessStatus_Load when the EOL process is requested at
        /// startup. It stays null otherwise, or if creating it throws.
        /// </summary>
        EOLStatusNotificationWindow EOLStatusWindow;
        string EOLStatusWindowLastStep = "";
        /// <summary>
        /// Set at startup only when there is neither an argument file nor an EOL request.
        /// </summary>
        bool bDoAutomaticUpdateCheck = false;

        /// <summary>
        /// The main loop calls ToggleToolbars while any of these four is true. It does not clear
        /// them itself.
        /// </summary>
        bool bToggleGraph = false;
        bool bToggleStatusBar = false;
        bool bToggleRangeBar = false;
        bool bToggleToolBar = false;

        /// <summary>
        /// The constructor stores the UNKNOWN state in the history and sets MainNextState to
        /// NO_FILE_OPEN. UpdateStateToolBarsAndMenus then acts on the pending next state.
        /// </summary>
        MainWindowState MainCurrentState = MainWindowState.UNKNOWN;
        MainWindowState MainNextState = MainWindowState.UNKNOWN;
        List<MainWindowState> MainStateHistory = new List<MainWindowState>();

        bool _LoadingFile = false;
        bool _ClearingScreen = false;

        /// <summary>
        /// Registered on the application in the constructor with the recent-items category shown.
        /// </summary>
        System.Windows.Shell.JumpList jumpList = new System.Windows.Shell.JumpList();

        /// <summary>
        /// Both timers follow a stop-work-restart pattern in their tick handlers. A slow action, or
        /// a modal window that pumps the dispatcher, therefore cannot start another tick of the
        /// same timer partway through.
        /// </summary>
        DispatcherTimer tmrMainLoop;
        DispatcherTimer tmrStatus;

        public int Test3101TotalCount = 0;
        public  int Test3101PassCount = 0;
        public int Test3101FailCount = 0;

        string CommandBindingEnabledString = "";
        /// <summary>
        /// Snapshot of the serial ports taken at startup and written to the log.
        /// </summary>
        List<SerialPorts.SerialPortInfo> _serialPorts = new List<SerialPorts.SerialPortInfo>();


        /// <summary>
        /// Starts at tick 0, so on the first idle tick the elapsed time is far above 5 seconds and
        /// the stamp is set at once.
        /// </summary>
        DateTime lastAGDownload = new DateTime(0);
        DateTime EOLWaitTarget;
        #endregion

        public MainWindow()
        {
            String MethodName = "MainWindow.Constructor()";

            try
            {
                // Must run first: the lines after it read named XAML elements such as
                // TextBlockStatusStatus and the toolbar buttons.
                InitializeComponent();
                Globals.TextBlockStatus = TextBlockStatusStatus;
                InitializeToolbarButtons();
                UpdateExpertModeControls();

                // The UNKNOWN starting state goes into the history, and both states are UNKNOWN
                // until then. NO_FILE_OPEN below is set only as the next state, to be applied
                // through UpdateStateToolBarsAndMenus.
                AddStateHistory(MainCurrentState);
                MainCurrentState = MainWindowState.UNKNOWN;
                MainNextState = MainWindowState.UNKNOWN;

                jumpList.ShowRecentCategory = true;
                System.Windows.Shell.JumpList.SetJumpList(System.Windows.Application.Current, jumpList);

                // NotifyPortsChanged creates its windows through Dispatcher.Invoke, so the lambda
                // works even when PortsChanged is raised off the UI thread.
                _serialPorts = SerialPorts.GetSerialPortsInfo();
                SerialPorts.LogCOMPorts(_serialPorts, "Application Startup");
                SerialPortService.PortsChanged += (sender, changedArgs) =>
                {
                    NotifyPortsChanged(changedArgs.SerialPorts, changedArgs.EventType);
                };
                Globals.GetArrayOfAllOxyColors(ref Globals.Settings_OxyColors_All, ref Globals.Settings_OxyColorNames_All);
                MenuViewToolbar.IsEnabled = true;

                Globals.LoadAllSettings();
                LoadRecentFilesFromXML();
                InitializeStatus();

                this.Title = Globals.ApplicationTitle;
                // Exactly one startup action is chosen. An argument file wins over the EOL
                // request, and the automatic update check runs only when neither applies. For
                // example, with ArgumentFile "data.x" and the EOL flag valid, only
                // bCheckForArgumentFile is set.
                if (Globals.ArgumentFile.Length > 0)
                {
                    bCheckForArgumentFile = true;
                }
                else if (Globals.ValidArgumentEOL_DoProcess)
                {
                    // The status window is shown immediately, before the timers exist.
                    // bDoEOLProcess then makes the main loop call DoEOLProcess on each tick.
                    NotifyEOLProcessStatus_Load();
                    bDoEOLProcess = true;
                }
                else
                {
                    bDoAutomaticUpdateCheck = true;
                }


                // The toolbars and menus are brought to NO_FILE_OPEN before the timers start, so
                // the first tick already sees that state.
                MainNextState = MainWindowState.NO_FILE_OPEN;
                UpdateStateToolBarsAndMenus();

                // Timers start near the end, so the flags chosen above are picked up on the first
                // main loop tick.
                InitializeTimers();
                Activate();
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }

        private void InitializeToolbarButtons()
        {
            // The buttons and icons arrays list the same toolbar entries in the same order, but
            // each loop below sizes its own array on its own.
            Button[] buttons = new Button[] { ButtonClear2,
                ButtonOpen2, ButtonRecent2, ButtonPrint2,
                ButtonDayReport2, ButtonMoreInfo2, ButtonFilter2,
                ButtonUnits2, ButtonSettings2, ButtonOriginal2,
                ButtonEvents2, ButtonDate2 };
            MaterialDesignThemes.Wpf.PackIcon[] icons = new MaterialDesignThemes.Wpf.PackIcon[] { PackIconClear2,
                PackIconOpen2, PackIconRecent2, PackIconPrint2,
                PackIconDayReport2, PackIconMoreInfo2, PackIconFilter2,
                PackIconUnits2, PackIconSettings2, PackIconOriginal2,
                PackIconEvents2, PackIconDate2 };
            MenuViewGraph.Visibility = System.Windows.Visibility.Collapsed;

            // Icons and buttons get the same 44-unit size and zero margin and padding, so each
            // icon fills its button exactly.
            int BtnSize = 44;
            foreach (var icon in icons)
            {
                icon.Height = BtnSize;
                icon.Width = BtnSize;
                icon.Foreground = Globals.BrushToolButtonNotSelectedForeground;
                icon.BorderBrush = Globals.BrushToolButtonDisabledBackground;
                icon.BorderThickness = new Thickness(1.0);
                icon.Margin = new Thickness(0.0);
                icon.Padding = new Thickness(0.0);
            }

            // Initialize all toolbar button sizes
            foreach (var button in buttons)
            {
                button.Height = BtnSize;
                button.Width = BtnSize;
                button.Margin = new Thickness(0.0);
                button.Padding = new Thickness(0.0);
            }
        }

        private void NotifyEOLProcessStatus_Load()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Show is modeless, so startup continues. The field keeps the window for later
                // status updates.
                EOLStatusWindow = new EOLStatusNotificationWindow();
                EOLStatusWindow.Show();
            }
            catch (Exception ex)
            {
                string extraInfo = "Loading EOL Process Status Window";
                LogFile.LogError(MethodName, extraInfo, ex);
            }
        }

        private void NotifyPortsChanged(string[] Ports, EventType Event)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // A notification window is shown only when the display setting is on, but every
                // port change is logged either way.
                if (Globals.Settings_COMDetectionDisplayPorts)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        foreach (string port in Ports)
                        {
                            // One window per port. The message is the port name, a space and the
                            // event name, e.g. "COM3 " + Event.ToString().
                            COMPortNotificationWindow win = new COMPortNotificationWindow() { COMPortMessage = port + " " + Event.ToString() };
                            win.Show();
                        }
                    });
                }

                foreach (string port in Ports)
                {
                    LogFile.LogInfo(port + " " + Event.ToString());
                }
            }
            catch (Exception ex)
            {
                string extraInfo = "COM Port Notification";
                LogFile.LogError(MethodName, extraInfo, ex);
            }
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            String MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // If sender is not a ToolBar, toolBar is null and the next line throws. The catch
                // below then logs the error.
                ToolBar toolBar = sender as ToolBar;
                // Looks up template parts by name. The null checks let a template that lacks
                // OverflowGrid or MainPanelBorder pass without change.
                var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
                if (overflowGrid != null)
                {
                    overflowGrid.Visibility = System.Windows.Visibility.Collapsed;
                }
                var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
                if (mainPanelBorder != null)
                {
                    mainPanelBorder.Margin = new Thickness();
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }


        private void dispatcherMainLoopTimer_Tick(object sender, EventArgs e)
        {
            String MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Stopped first so the action below cannot be entered again by the same timer.
                // Restarting happens after the catch, so it also occurs when an action throws.
                tmrMainLoop.Stop();
                if (!bUnloading)
                {


                    // Exit has the highest priority, then clear, then exports. Print goes through
                    // DoExport with the PDF format.
                    if (bDoExit)
                    {
                        bDoExit = false;
                        EndProgram();
                    }
                    else if (bDoClear)
                    {
                        bDoClear = false;
                        DoClear();
                    }
                    else if (bDoExportCSV)
                    {
                        bDoExportCSV = false;
                        DoExport(FileExportFormat.CSV);
                    }
                    else if (bDoExportTXT)
                    {
                        bDoExportTXT = false;
                        DoExport(FileExportFormat.TXT);
                    }
                    else if (bDoPrint)
                    {
                        bDoPrint = false;
                        DoExport(FileExportFormat.PDF);
                    }


                    else if (bDoFTRTCSetup)
                    {
                        bDoFTRTCSetup = false;
                        DisplaySetupWindowByEnum(DeviceTypes.FT_DATA, FTSetupToDisplay.SETUP_RTC);
                    }
                    else if (bDoUpdateFTRTC)
                    {
                        bDoUpdateFTRTC = false;
                        UpdateRTCSettings(DeviceTypes.FT_DATA);
                    }
                    else if (bDoAGRTCSetup)
                    {
                        bDoAGRTCSetup = false;
                        DisplaySetupWindowByEnum(DeviceTypes.AG_NEW_DATA, FTSetupToDisplay.SETUP_RTC);
                    }
                    else if (bDoUpdateAGRTC)
                    {
                        bDoUpdateAGRTC = false;
                        UpdateRTCSettings(DeviceTypes.AG_NEW_DATA);
                    }


                    else if (bDoAutomaticUpdateCheck)
                    {
                        bDoAutomaticUpdateCheck = false;
                        DoAutomaticUpdateCheck();
                    }

                    else if (bDoFTSetupDatalogging)
                    {
                        bDoFTSetupDatalogging = false;
                        DisplaySetupWindowByEnum(DeviceTypes.FT_DATA, FTSetupToDisplay.SETUP_DATALOGGING);
                    }
                    else if (bDoUpdateFTMeterSettings)
                    {
                        bDoUpdateFTMeterSettings = false;
                        UpdateMeterSettings(DeviceTypes.FT_DATA);
                    }

                    else if (bDoAGNewSetupDatalogging)
                    {
                        bDoAGNewSetupDatalogging = false;
                        DisplaySetupWindowByEnum(DeviceTypes.AG_NEW_DATA, FTSetupToDisplay.SETUP_DATALOGGING);
                    }
                    else if (bDoUpdateAGNewMeterSettings)
                    {
                        bDoUpdateAGNewMeterSettings = false;
                        UpdateMeterSettings(DeviceTypes.AG_NEW_DATA);
                    }

                    else if (bDoAGOldSetupDatalogging)
                    {
                        bDoAGOldSetupDatalogging = false;
                        DisplaySetupWindowByEnum(DeviceTypes.AG_V2_DATA, FTSetupToDisplay.SETUP_DATALOGGING);
                    }
                    else if (bDoUpdateAGOldMeterSettings)
                    {
                        bDoUpdateAGOldMeterSettings = false;
                        UpdateMeterSettings(DeviceTypes.AG_V2_DATA);
                    }


                    else if (bDoFTDownloadData)
                    {
                        bDoFTDownloadData = false;
                        DownloadAllData(DeviceTypes.FT_DATA);
                    }
                    else if (bDoAGNewDownloadData)
                    {
                        bDoAGNewDownloadData = false;
                        DownloadAllData(DeviceTypes.AG_NEW_DATA);
                    }
                    else if (bDoAGOldDownloadData)
                    {
                        bDoAGOldDownloadData = false;
                        DownloadAllData(DeviceTypes.AG_V2_DATA);
                    }
                    else if (bDoDetectAGVersionAndDownload)
                    {
                        bDoDetectAGVersionAndDownload = false;
                        DetectAGVersionAndExecuteFunction(ApplicationMeterActions.DOWNLOAD_DATA);
                    }
                    else if (bDoDetectAGVersionAndSetup)
                    {
                        bDoDetectAGVersionAndSetup = false;
                        DetectAGVersionAndExecuteFunction(ApplicationMeterActions.SETUP_LOGGING);
                    }

                    else if (bViewLogFile)
                    {
                        bViewLogFile = false;
                        ViewLogFile();
                    }
                    else if (bViewLogFolder)
                    {
                        bViewLogFolder = false;
                        ViewLogFolder();
                    }
                    else if (bViewSettings)
                    {
                        bViewSettings = false;
                        ViewSettings();
                    }
                    else if (bViewUnits)
                    {
                        bViewUnits = false;
                        ViewUnits();
                    }
                    else if (bViewAbout)
                    {
                        bViewAbout = false;
                        ViewAbout();
                    }
                    else if (bShowHelp)
                    {
                        bShowHelp = false;
                        Utilities.ViewInstalledFile(ExistingFilesToView.FLOWINSPECTOR_30_HELP);
                    }
                    else if (bViewComPorts)
                    {
                        bViewComPorts = false;
                        ViewCOMPorts();
                    }
                    else if (bSelectDates)
                    {
                        bSelectDates = false;
                        SelectDates();
                    }
                    else if (bDoUpdateCheck)
                    {
                        bDoUpdateCheck = false;
                        CheckForUpdate(false);
                    }
                    else if (bRefreshChart)
                    {
                        bRefreshChart = false;
                        RefreshChart();
                    }
                    else if (bToggleEvents)
                    {
                        bToggleEvents = false;
                        ToggleEvents();
                    }
                    else if (bLoadChartViewModel_SettingsChanged)
                    {
                        bLoadChartViewModel_SettingsChanged = false;
                        LoadChartFromDataAndSettings(false);
                    }
                    else if (bViewRecent)
                    {
                        bViewRecent = false;
                        ViewRecent();
                    }
                    else if (bOpenFile)
                    {
                        bOpenFile = false;
                        OpenFile("");
                    }
                    else if (bDoFilter)
                    {
                        bDoFilter = false;
                        DoFilter();
                    }
                    else if (bApplyFilter || bRemoveFilter)
                    {
                        // Unlike the other branches, no flag is cleared here. The branch repeats
                        // on each tick while either filter flag stays true.
                        SetFilterInEffect();
                    }
                    else if (bCheckForArgumentFile)
                    {
                        bCheckForArgumentFile = false;
                        ProcessArgumentFile();
                    }
                    else if (bViewInformation)
                    {
                        bViewInformation = false;
                        ViewInformation();
                    }
                    else if (bViewDayReport)
                    {
                        bViewDayReport = false;
                        ViewDayReport();
                    }
                    else if (bDoSaveAs)
                    {
                        bDoSaveAs = false;
                        DoSaveAs();
                    }
                    else if (bDoEncrypt || bDoDecrypt)
                    {
                        // The encrypt value is captured before both flags are cleared. If both are
                        // set, encryption runs and the decrypt request is dropped, e.g.
                        // encrypt=true and decrypt=true gives DoShowCrypto(true) once.
                        bool bEncrypt = bDoEncrypt;
                        bDoEncrypt = false;
                        bDoDecrypt = false;
                        DoShowCrypto(bEncrypt);
                    }
                    else if (bToggleGraph || bToggleStatusBar || bToggleRangeBar || bToggleToolBar)
                    {
                        ToggleToolbars();
                    }
                    else if (DateTime.Now.Subtract(lastAGDownload).TotalSeconds > 5)
                    {
                        lastAGDownload = DateTime.Now;
                    }

                    if (bDoEOLProcess)
                    {
                        DoEOLProcess();
                    }
                }
            }
            catch (Exception ex)
            {
                string extraInfo = "Main Loop Timer Event Handler";
                LogFile.LogError(MethodName, extraInfo, ex);
            }
            // Kept outside the try so an exception in any action does not stop the main loop. Only
            // unloading stops it.
            if (!bUnloading)
            {
                tmrMainLoop.Start();
            }
        }

        private void dispatcherStatusTimer_Tick(object sender, EventArgs e)
        {
            String MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Same stop, work, restart pattern as the main loop, so UpdateStatus never
                // overlaps itself on this timer.
                tmrStatus.Stop();
                UpdateStatus();
            }
            catch (Exception ex)
            {
                string extraInfo = "Main Status Timer Event Handler";
                LogFile.LogError(MethodName, extraInfo, ex);
            }
            if (!bUnloading)
            {
                tmrStatus.Start();
            }
        }
    
        private void FI3MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            String methodName = MethodInfo.GetCurrentMethod().Name;
            Utilities.OutputFunction(methodName, false);
            try
            {
                // Set before anything else so any tick that fires during shutdown skips its work
                // and does not restart its timer.
                bUnloading = true;
                SerialPortService.CleanUp();
                // ExpediteAllLogs runs after the serial cleanup and again after DisableAllTimers,
                // so entries written between the two calls also go through it.
                ExpediteAllLogs();

                DisableAllTimers();
                ExpediteAllLogs();
                SaveRecentFilesToXML();
                // Receives the original sender and cancel arguments, so any cancelling is left to
                // ClosingTrigger.
                ClosingTrigger(sender, e);
            }
            catch (Exception ex)
            {
                string extraInfo = "Closing Main Window";
                LogFile.LogError(methodName, extraInfo, ex, true);
            }
        }
    
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            String MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            ICommand cmd = e.Command;
            // The command text is padded with one space on each side, e.g. "TestAllFiles" becomes
            // " TestAllFiles ". The comparisons below use the padded form, and the same padded
            // text goes to the enabled check and the executor.
            string cmdText = " " + ((RoutedUICommand)cmd).Text + " ";
            try
            {
                // The three test commands skip IsRoutedUICommandEnabled and run directly.
                if (cmdText.CompareTo(" TestAllFiles ") == 0)
                {
                    TestAllFiles();
                }
                else if (cmdText.CompareTo(" TestAllFTDataCommands ") == 0)
                {
                    TestAllFTDataCommands();
                }
                else if (cmdText.CompareTo(" TestAllMessageBoxes ") == 0)
                {
                    TestAllMessageBoxes();
                }
                else
                {
                    // Other commands run only if enabled. A disabled one is logged as a warning
                    // and ignored rather than raising an error.
                    if (IsRoutedUICommandEnabled(cmdText))
                    {
                        ExecuteCommandBindingCommandForSender(cmdText);
                    }
                    else
                    {
                        LogFile.LogWarning(MethodName, "Ignoring CommandBinding: " + cmdText);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }
    }
}
