/*
 * Drives the serial workflows for the window's data loggers. It finds a meter's port, writes and
 * verifies its settings, repairs its real-time clock, opens the setup windows and works out which
 * AG logger generation is attached. Most entry points first put the window into the BUSY state
 * with a busy cursor; their finally blocks restore the state through SetNextStateIfViewModeValid,
 * clear the busy state and blank the status text. Device commands are chained with && so the first
 * rejected command stops the rest. Steps pass results through Globals objects read back after GET
 * commands, and through bDo... flags that request a later setup or download.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using OxyPlot;
using OxyPlot.Series;

namespace FlowInspector3
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Writes the meter configuration to the first port found for the given logger type and
        /// reads it back to check it. For FT_DATA and AG_NEW_DATA it sets the RTC UTC time and
        /// timestamp interval, clears the event log, then writes and re-reads the meter settings.
        /// For AG_V2_DATA it only writes and re-reads the settings. Returns true only when every
        /// command succeeds and the read-back matches. A missing port, a rejected command, a
        /// mismatch, an unsupported type or an exception each give false.
        /// </summary>
        public bool UpdateMeterSettings(DeviceTypes DeviceType)
        {
            // The name is fetched by reflection so the trace output and the error log entries name
            // this method.
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            Utilities.OutputFunction(MethodName);

            bool bRetVal = false;

            try
            {
                Globals.StatusAtomicText = "Updating Meter Settings ..";

                // The busy cursor and the BUSY state go on first; the finally block takes them off
                // again on every exit path.
                UiServices.SetBusyState();
                MainNextState = MainWindowState.BUSY;
                UpdateStateToolBarsAndMenus();

                string comPort = "";
                string ErrorMessage = "";
                // FT_DATA and AG_NEW_DATA share the FT_DATA_* command set and the same read-back
                // object, FTMeterSettingsObject_ReadFromDevice.
                if ((DeviceType == DeviceTypes.FT_DATA) || (DeviceType == DeviceTypes.AG_NEW_DATA))
                {
                    Globals.StatusAtomicText = "Searching for RTC Meter ..";
                    // An empty port string after the search means no matching meter was found. The
                    // method then falls through to return false and shows no message here.
                    Device.FindFirstCOMPort(DeviceType, ref comPort, false);

                    if (comPort.Length > 0)
                    {
                        if (DeviceType == DeviceTypes.FT_DATA)
                        {
                            // The port is remembered per logger type before any command is sent,
                            // so it is kept even if the commands below fail.
                            Globals.LastCOMPort_FT_Data = comPort;
                        }
                        else if (DeviceType == DeviceTypes.AG_NEW_DATA)
                        {
                            Globals.LastCOMPort_AG_V3_Data = comPort;
                        }

                        // Short-circuit order matters here. If clearing the event log fails, for
                        // example, neither the settings write nor the read-back is sent and the
                        // comparison is skipped. The final GET is what the comparison and the
                        // description below read from.
                        if
                        (
                            
                            Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_SET_RTC_UTC) &&
                            Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_SET_RTC_TIMESTAMP_INTERVAL) &&

                            Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_SET_CLEAR_EVENT_LOG) &&

                            Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_SET_METER_SETTINGS) &&
                            Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_GET_METER_SETTINGS)
                        )
                        {
                            // A difference between what was written and what came back is treated
                            // as a failed setup. ErrorMessage carries the details into the failure
                            // message.
                            if (CompareFTMeterSettingsAfterWrite(ref ErrorMessage) == false)
                            {
                                // The window state is restored before the message box so the
                                // window is not left in BUSY behind it.
                                SetNextStateIfViewModeValid(MethodName);

                                // Description stays empty when the read-back object is missing or
                                // not marked valid, so the message is still shown, just without a
                                // meter type.
                                string Description = "";
                                if ((Globals.FTMeterSettingsObject_ReadFromDevice != null) &&
                                    Globals.FTMeterSettingsObject_ReadFromDevice.Valid)
                                {
                                    Description = Utilities.GetMeterTypeShortDescription(Globals.FTMeterSettingsObject_ReadFromDevice.IDType2);
                                }
                                UiServices.ClearBusyState();

                                // The flag is set before the blocking message so that setup runs
                                // again once the user dismisses it, for the same kind of logger.
                                if (DeviceType == DeviceTypes.FT_DATA)
                                {
                                    bDoFTSetupDatalogging = true;
                                }
                                else
                                {
                                    bDoAGNewSetupDatalogging = true;
                                }
                                // if we encounted error validating the settings, do not continue without a second chance
                                Messages.DisplayMessageMeterSetupFailed(DeviceType, ErrorMessage, Description);
                            }
                            else
                            {
                                SetNextStateIfViewModeValid(MethodName);

                                string Description = "";
                                if ((Globals.FTMeterSettingsObject_ReadFromDevice != null) &&
                                    Globals.FTMeterSettingsObject_ReadFromDevice.Valid)
                                {
                                    Description = Utilities.GetMeterTypeShortDescription(Globals.FTMeterSettingsObject_ReadFromDevice.IDType2);
                                }

                                UiServices.ClearBusyState();

                                // In EOL mode no success dialog is raised; only the status text
                                // changes, and the finally block then blanks it.
                                if (!Globals.ValidArgumentEOL_DoProcess)
                                {
                                    Messages.DisplayMessageMeterSetupSuccessful(DeviceType, Description);
                                }
                                else
                                {
                                    Globals.StatusAtomicText = "Datalogger Setup Successful";
                                }
                                // success, exit
                                bRetVal = true;
                            }
                        }
                    }
                }
                else if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    Globals.StatusAtomicText = "Searching for Meter ..";
                    Device.FindFirstCOMPort(DeviceType, ref comPort, false);

                    if (comPort.Length > 0)
                    {
                        // AG_V2_DATA has no RTC step: it only gets a settings write and a
                        // read-back, checked against AGMeterSettingsObject_ReadFromDevice.
                        Globals.LastCOMPort_AG_V2_Data = comPort;

                        if (
                            Device.DoDeviceCommand(DeviceTypes.AG_V2_DATA, ref comPort, DeviceCommands.AG_V2_DATA_SET_METER_SETTINGS) &&
                            Device.DoDeviceCommand(DeviceTypes.AG_V2_DATA, ref comPort, DeviceCommands.AG_V2_DATA_GET_METER_SETTINGS)
                        )
                        {
                            // Same failure handling as the FT branch, but it uses the AG
                            // comparison and the AG read-back object.
                            if (CompareAGMeterSettingsAfterWrite(ref ErrorMessage) == false)
                            {
                                SetNextStateIfViewModeValid(MethodName);

                                string Description = "";
                                if ((Globals.AGMeterSettingsObject_ReadFromDevice != null) &&
                                    Globals.AGMeterSettingsObject_ReadFromDevice.Valid)
                                {
                                    Description = Utilities.GetMeterTypeShortDescription(Globals.AGMeterSettingsObject_ReadFromDevice.IDType2);
                                }
                                UiServices.ClearBusyState();

                                // Only the old-AG setup flag applies to this type, so a failed
                                // check always requests that setup again.
                                bDoAGOldSetupDatalogging = true;
                                // if we encounted error validating the settings, do not continue without a second chance
                                Messages.DisplayMessageMeterSetupFailed(DeviceType, ErrorMessage, Description);
                            }
                            else
                            {
                                SetNextStateIfViewModeValid(MethodName);

                                string Description = "";
                                if ((Globals.AGMeterSettingsObject_ReadFromDevice != null) &&
                                    Globals.AGMeterSettingsObject_ReadFromDevice.Valid)
                                {
                                    Description = Utilities.GetMeterTypeShortDescription(Globals.AGMeterSettingsObject_ReadFromDevice.IDType2);
                                }

                                UiServices.ClearBusyState();

                                if (!Globals.ValidArgumentEOL_DoProcess)
                                {
                                    Messages.DisplayMessageMeterSetupSuccessful(DeviceType, Description);
                                }
                                else
                                {
                                    Globals.StatusAtomicText = "Datalogger Setup Successful";
                                }
                                // success, exit
                                bRetVal = true;
                            }
                        }
                    }
                }
                else
                {
                    // Any other device type gets a not-implemented message and a false result.
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(MethodName, DeviceType);
                }
            }
            catch (Exception ex)
            {
                // The device type is put into the logged text so the error record shows which
                // logger was being written.
                string strError = string.Format("Executing all commands to Write and Confirm new {0} Settings", DeviceType);
                LogFile.LogError(MethodName, strError, ex);
            }
            finally
            {
                // Runs on every exit, including early failures. On branches that already restored
                // state, repeating these calls leaves the same state.
                SetNextStateIfViewModeValid(MethodName);
                UiServices.ClearBusyState();
                Globals.StatusAtomicText = "";
            }

            return (bRetVal);
        }

        /// <summary>
        /// Leaves the BUSY state by choosing the window state from the plot view model. It sets
        /// FILE_OPEN when viewModel and its PlotModel both exist, and NO_FILE_OPEN otherwise, then
        /// refreshes the toolbars and menus. Caller is used only to tag the error log entry if the
        /// refresh throws. The error is logged, not rethrown.
        /// </summary>
        public void SetNextStateIfViewModeValid(string Caller)
        {
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            try
            {
                if (viewModel != null)
                {
                    if (viewModel.PlotModel != null)
                    {
                        MainNextState = MainWindowState.FILE_OPEN;
                        UpdateStateToolBarsAndMenus();
                    }
                    else
                    {
                        MainNextState = MainWindowState.NO_FILE_OPEN;
                        UpdateStateToolBarsAndMenus();
                    }
                }
                else
                {
                    MainNextState = MainWindowState.NO_FILE_OPEN;
                    UpdateStateToolBarsAndMenus();
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, "Caller: " + Caller, ex);
            }

            return;
        }

        /// <summary>
        /// Finds the meter for the given logger type and opens the matching setup window. For
        /// AG_V2_DATA the window opens as soon as a port is found. For FT_DATA and AG_NEW_DATA the
        /// RTC is checked first and repaired through UpdateRTCSettings_V2 if it needs setup. The
        /// meter settings are then read, and Display picks the RTC window or the datalogging
        /// window. Returns true only when a window was shown.
        /// </summary>
        public bool DisplaySetupWindowByEnum(DeviceTypes DeviceType, FTSetupToDisplay Display)
        {
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            Utilities.OutputFunction(MethodName);

            bool bRetVal = false;

            try
            {
                UiServices.SetBusyState();
                MainNextState = MainWindowState.BUSY;
                UpdateStateToolBarsAndMenus();

                string comPort = "";
                if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    Globals.StatusAtomicText = "Searching for Meter ..";
                    Device.FindFirstCOMPort(DeviceType, ref comPort, false);

                    if (comPort.Length > 0)
                    {
                        // In EOL mode, finding an AG_V2 device on the port counts as finding the
                        // requested type; this branch does not compare against
                        // ValidArgumentEOLType.
                        if (Globals.ValidArgumentEOL_DoProcess)
                        {
                            Globals.ValidArgumentEOL_TypeIsFoundOnCOMPort = true;
                        }

                        Globals.StatusAtomicText = "Displaying Meter Settings Window ..";

                        Globals.LastCOMPort_AG_V2_Data = comPort;

                        // The state is restored before the window is shown so the main window is
                        // not left BUSY while the setup window is open.
                        SetNextStateIfViewModeValid(MethodName);
                        UiServices.ClearBusyState();

                        ViewAGDataloggerSetupWindow();

                        // success, exit
                        bRetVal = true;
                    }
                }
                else if ((DeviceType == DeviceTypes.FT_DATA) || (DeviceType == DeviceTypes.AG_NEW_DATA))
                {
                    Globals.StatusAtomicText = "Searching for RTC Meter ..";
                    Device.FindFirstCOMPort(DeviceType, ref comPort, false);

                    if (comPort.Length > 0)
                    {
                        bool bContinue = false;

                        // The loop reads the RTC state and, if it needs setup, repairs it and
                        // reads again. It ends with bContinue true only once a read shows no setup
                        // is needed. It ends with bContinue false after any failed read or failed
                        // repair.
                        do
                        {
                            if (DeviceType == DeviceTypes.FT_DATA)
                            {
                                Globals.LastCOMPort_FT_Data = comPort;
                            }
                            else if (DeviceType == DeviceTypes.AG_NEW_DATA)
                            {
                                Globals.LastCOMPort_AG_V3_Data = comPort;
                            }

                            // Outside EOL mode this stays true. Inside it, it becomes false only
                            // when the detected type is not the one requested.
                            bool bGetIsValid = true;

                            if (Globals.ValidArgumentEOL_DoProcess)
                            {
                                // The EOL type strings are compared exactly: FT_DATA must go with
                                // FTRTC and AG_NEW_DATA with AGRTC.
                                if ((DeviceType == DeviceTypes.FT_DATA) && (Globals.ValidArgumentEOLType == "FTRTC"))
                                {
                                    Globals.ValidArgumentEOL_TypeIsFoundOnCOMPort = true;
                                }
                                else if ((DeviceType == DeviceTypes.AG_NEW_DATA) && (Globals.ValidArgumentEOLType == "AGRTC"))
                                {
                                    Globals.ValidArgumentEOL_TypeIsFoundOnCOMPort = true;
                                }
                                else
                                {
                                    // we detected a device, however the user request to test with *only one device* and we have detected the wrong device
                                    // mark as found to abort the process, setup error
                                    Globals.ValidArgumentEOL_TypeIsFoundOnCOMPort = true;
                                    // Clearing this skips both RTC reads through the && below. The
                                    // loop then breaks with bContinue false, and no settings are
                                    // read and no window is shown.
                                    bGetIsValid = false;
                                    LogFile.LogErrorNoException(MethodName, string.Format("UNABLE TO DETECT EOL METER TYPE '{0}' ON SPECIFIED PORT '{1}'; DETECTED '{2}'", Globals.ValidArgumentEOLType, comPort, DeviceType));
                                }
                            }

                            // After these two reads succeed, the code tests RTCRequiresSetup on
                            // FTRTCStatusObject_ReadFromDevice to decide whether a repair is
                            // needed.
                            if (
                                bGetIsValid &&
                                Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_GET_RTC_TIMESTAMP_INTERVAL) &&
                                Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_GET_RTC_UTC)
                            )
                            {
                                // ok to continue with exit path..
                            }
                            else
                            {
                                // goes right down to do not continue, i.e. get or validate FTRTCStatusObject_ReadFromDevice failed, no commands to update RTC will be executed
                                break;
                            }

                            // we successfully validated comms with the RTC, if there are errors with the RTC, this will help resolve them..
                            if (Globals.FTRTCStatusObject_ReadFromDevice.RTCRequiresSetup)
                            {
                                Globals.StatusAtomicText = "RTC Error, Updating RTC ..";
                                LogFile.LogErrorNoException(MethodName, string.Format("RTC Status Error, Updating RTC: {0}", Display));
                                // A successful repair loops back to re-read the RTC, so a window
                                // opens only after a read shows no setup is needed. The port is
                                // passed by value, so any change DoDeviceCommand makes to it
                                // inside UpdateRTCSettings_V2 does not reach comPort here.
                                if (!UpdateRTCSettings_V2(DeviceType, comPort))
                                {
                                    // update rtc returned failed
                                    break;
                                }
                                // retry..
                            }
                            else
                            {
                                // ok to exit loop and proceed
                                bContinue = true;
                                break;
                            }
                        }
                        while (true);

                        // The settings are read only after the RTC loop ended cleanly, and they
                        // are read before either window opens, whichever one Display asks for.
                        if (bContinue && Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_GET_METER_SETTINGS))
                        {
                            if (Display == FTSetupToDisplay.SETUP_RTC)
                            {
                                Globals.StatusAtomicText = "Displaying RTC Settings Window ..";

                                SetNextStateIfViewModeValid(MethodName);
                                UiServices.ClearBusyState();

                                // The same RTC window call serves both FT_DATA and AG_NEW_DATA,
                                // told apart by DeviceType.
                                ViewFTRTCSetupWindow(DeviceType);

                                // success, exit
                                bRetVal = true;
                            }
                            else if (Display == FTSetupToDisplay.SETUP_DATALOGGING)
                            {
                                Globals.StatusAtomicText = "Displaying RTC Meter Settings Window ..";

                                SetNextStateIfViewModeValid(MethodName);
                                UiServices.ClearBusyState();

                                ViewFTDataloggerSetupWindow(DeviceType);

                                // success, exit
                                bRetVal = true;
                            }
                            else
                            {
                                // A Display value other than the two handled ones opens nothing
                                // and returns false; it is only logged.
                                LogFile.LogErrorNoException(MethodName, string.Format("UNKNOWN SETUP TO DISPLAY: {0}", Display));
                            }
                        }
                    }
                }
                else
                {
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(MethodName, DeviceType);
                }
            }
            catch (Exception ex)
            {
                string strError = string.Format("Executing all commands to Display current {0} Settings", DeviceType);
                LogFile.LogError(MethodName, strError, ex);
            }
            finally
            {
                SetNextStateIfViewModeValid(MethodName);
                UiServices.ClearBusyState();
                Globals.StatusAtomicText = "";
            }

            return (bRetVal);
        }


        /// <summary>
        /// Zeroes the totals kept by Test3101GetMeterSettings so a new test run counts from
        /// scratch.
        /// </summary>
        public void Test3101ResetCounters()
        {
            Test3101TotalCount = 0;
            Test3101PassCount = 0;
            Test3101FailCount = 0;

            return;
        }
        /// <summary>
        /// A test routine that repeats the RTC check-and-repair loop of DisplaySetupWindowByEnum,
        /// waits TestCommandDelay through Test3101DoDelay and then reads the meter settings. It
        /// opens no window and has no EOL handling. It does not check DeviceType before searching,
        /// and its outcome is recorded only in the Test3101 counters.
        /// </summary>
        public void Test3101GetMeterSettings(DeviceTypes DeviceType, int TestCommandDelay)
        {
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            Utilities.OutputFunction(MethodName);

            // bRetVal is never returned; the finally block turns it into a pass or fail count.
            bool bRetVal = false;

            try
            {
                UiServices.SetBusyState();
                MainNextState = MainWindowState.BUSY;
                UpdateStateToolBarsAndMenus();

                string comPort = "";
                Globals.StatusAtomicText = "Searching for RTC Meter ..";
                Device.FindFirstCOMPort(DeviceType, ref comPort, false);

                if (comPort.Length > 0)
                {
                    bool bContinue = false;

                    do
                    {
                        // Only FT_DATA and AG_NEW_DATA update a remembered port here.
                        if (DeviceType == DeviceTypes.FT_DATA)
                        {
                            Globals.LastCOMPort_FT_Data = comPort;
                        }
                        else if (DeviceType == DeviceTypes.AG_NEW_DATA)
                        {
                            Globals.LastCOMPort_AG_V3_Data = comPort;
                        }

                        if (
                            Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_GET_RTC_TIMESTAMP_INTERVAL) &&
                            Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_GET_RTC_UTC)
                        )
                        {
                            // ok to continue with exit path..
                        }
                        else
                        {
                            // goes right down to do not continue, i.e. get or validate FTRTCStatusObject_ReadFromDevice failed, no commands to update RTC will be executed
                            break;
                        }

                        // we successfully validated comms with the RTC, if there are errors with the RTC, this will help resolve them..
                        if (Globals.FTRTCStatusObject_ReadFromDevice.RTCRequiresSetup)
                        {
                            Globals.StatusAtomicText = "RTC Error, Updating RTC ..";
                            LogFile.LogErrorNoException(MethodName, "RTC Status Error, Updating RTC..");
                            // This is the same repair as in DisplaySetupWindowByEnum: success
                            // loops back to re-read the RTC, and failure breaks out and is counted
                            // as a fail.
                            if (!UpdateRTCSettings_V2(DeviceType, comPort))
                            {
                                // update rtc returned failed
                                break;
                            }
                            // retry..
                        }
                        else
                        {
                            // ok to exit loop and proceed
                            bContinue = true;
                            break;
                        }
                    }
                    while (true);

                    // Test3101DoDelay always returns true. It sits in the && chain only to place
                    // the wait after the RTC loop and before the settings read.
                    if (bContinue && Test3101DoDelay(TestCommandDelay) && Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_GET_METER_SETTINGS))
                    {
                        bRetVal = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, "Executing test comms commands", ex);
            }
            finally
            {
                SetNextStateIfViewModeValid(MethodName);
                UiServices.ClearBusyState();
                Globals.StatusAtomicText = "";

                // Counting happens in finally, so each call adds one to the total and one to
                // either pass or fail, even when an exception was logged. For example, three calls
                // with one failed read give a total of 3, with 2 passes and 1 fail.
                Test3101TotalCount++;
                if (bRetVal)
                    Test3101PassCount++;
                else
                    Test3101FailCount++;
            }

            return;
        }
        /// <summary>
        /// Calls Utilities.Wait with Delay only when it is positive; zero or a negative value skips
        /// the wait. It always returns true so it can be chained with device commands.
        /// </summary>
        public bool Test3101DoDelay(int Delay)
        {
            if (Delay > 0)
            {
                Utilities.Wait(Delay);
            }

            return (true);
        }
        /// <summary>
        /// Finds the port itself and writes the RTC UTC time and then the timestamp interval.
        /// Unlike UpdateRTCSettings_V2, it does not read either value back to confirm it. Returns
        /// true when both writes are accepted. Only FT_DATA and AG_NEW_DATA are handled.
        /// </summary>
        public bool UpdateRTCSettings(DeviceTypes DeviceType)
        {
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            Utilities.OutputFunction(MethodName);

            bool bRetVal = false;

            try
            {
                UiServices.SetBusyState();
                MainNextState = MainWindowState.BUSY;
                UpdateStateToolBarsAndMenus();

                if ((DeviceType == DeviceTypes.FT_DATA) || (DeviceType == DeviceTypes.AG_NEW_DATA))
                {
                    Globals.StatusAtomicText = "Searching for RTC Meter ..";

                    string comPort = "";
                    Device.FindFirstCOMPort(DeviceType, ref comPort, false);

                    if (comPort.Length > 0)
                    {
                        if (DeviceType == DeviceTypes.FT_DATA)
                        {
                            Globals.LastCOMPort_FT_Data = comPort;
                        }
                        else if (DeviceType == DeviceTypes.AG_NEW_DATA)
                        {
                            Globals.LastCOMPort_AG_V3_Data = comPort;
                        }

                        // A rejected UTC write stops the interval write through the short-circuit.
                        if
                        (
                            Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_SET_RTC_UTC) &&
                            Device.DoDeviceCommand(DeviceType, ref comPort, DeviceCommands.FT_DATA_SET_RTC_TIMESTAMP_INTERVAL)
                        )
                        {
                            // success, exit
                            bRetVal = true;

                            SetNextStateIfViewModeValid(MethodName);
                            UiServices.ClearBusyState();
                        }
                    }
                }
                else
                {
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(MethodName, DeviceType);
                }
            }
            catch (Exception ex)
            {
                string strError = string.Format("Executing all commands to update {0} RTC Settings", DeviceType);
                LogFile.LogError(MethodName, strError, ex);
            }
            finally
            {
                SetNextStateIfViewModeValid(MethodName);
                UiServices.ClearBusyState();
                Globals.StatusAtomicText = "";
            }

            return (bRetVal);
        }
        /// <summary>
        /// Repairs the RTC on a port the caller already found, verifying and retrying, and leaves
        /// the busy and window state to the caller. Each attempt writes UTC and reads it back. If
        /// the RTC is then healthy, it writes and reads the timestamp interval and reads UTC again.
        /// Success needs RTCRequiresSetup to be false on that last read. Any rejected command ends
        /// the method with false at once. After three attempts without success, the user may choose
        /// to start three more.
        /// </summary>
        public bool UpdateRTCSettings_V2(DeviceTypes DeviceType, string COMPort)
        {
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            Utilities.OutputFunction(MethodName);

            bool bRetVal = false;

            try
            {
                // Three attempts make a round. A Yes at the prompt resets the counter, so rounds
                // repeat as long as the user keeps answering Yes.
                int iMaxAttempts = 3;
                int iCurrentAttempts = 0;
                bool bContinue = true;
                bool bSuccess = false;

                if 
                (
                    (DeviceType == DeviceTypes.FT_DATA) ||
                    (DeviceType == DeviceTypes.AG_NEW_DATA)
                )
                {
                    // attempt to update RTC, retrying as required..
                    while (bContinue && (bSuccess == false))
                    {
                        // The counter rises before the attempt, so the log reads 1/3, 2/3 and 3/3.
                        iCurrentAttempts++;
                        LogFile.LogInfo(string.Format("Updating RTC, Attempt #{0}/{1}.. ", iCurrentAttempts, iMaxAttempts));

                        if (!Device.DoDeviceCommand(DeviceType, ref COMPort, DeviceCommands.FT_DATA_SET_RTC_UTC))
                        {
                            // A command failure clears bContinue. That ends the loop with no
                            // prompt and a false result, whatever the attempt count.
                            bContinue = false;
                        }
                        else if (!Device.DoDeviceCommand(DeviceType, ref COMPort, DeviceCommands.FT_DATA_GET_RTC_UTC))
                        {
                            bContinue = false;
                        }
                        else
                        {
                            // If the RTC still needs setup right after the UTC write, the code
                            // pauses and lets the next attempt write UTC again; the interval is
                            // not written yet.
                            if (Globals.FTRTCStatusObject_ReadFromDevice.RTCRequiresSetup)
                            {
                                // wait and retry
                                LogFile.LogInfo("Validation of Updated RTC Settings Failed, Waiting 100ms and retrying..");
                                Utilities.Wait(100.0);
                            }
                            else
                            {
                                // continue update..
                                if (!Device.DoDeviceCommand(DeviceType, ref COMPort, DeviceCommands.FT_DATA_SET_RTC_TIMESTAMP_INTERVAL))
                                {
                                    bContinue = false;
                                }
                                else if (!Device.DoDeviceCommand(DeviceType, ref COMPort, DeviceCommands.FT_DATA_GET_RTC_TIMESTAMP_INTERVAL))
                                {
                                    bContinue = false;
                                }
                                else if (!Device.DoDeviceCommand(DeviceType, ref COMPort, DeviceCommands.FT_DATA_GET_RTC_UTC))
                                {
                                    bContinue = false;
                                }
                                else
                                {
                                    // If the final UTC read still flags setup, bSuccess stays
                                    // false and the next attempt starts straight away, without the
                                    // pause used above.
                                    if (!Globals.FTRTCStatusObject_ReadFromDevice.RTCRequiresSetup)
                                    {
                                        // success, exit
                                        bSuccess = true;
                                    }
                                }
                            }
                        }

                        // This is checked after each attempt, so success on attempt 3 skips the
                        // prompt. Example: attempts 1 to 3 each read RTCRequiresSetup as true, and
                        // iCurrentAttempts reaches 3, so the user is asked. Yes sets the counter
                        // to 0, so the next attempt logs 1/3 again; No ends with false.
                        if (bContinue && (bSuccess == false) && (iCurrentAttempts >= iMaxAttempts))
                        {
                            LogFile.LogInfo(string.Format("Max RTC Update Attempts Reached: {0}/{1}, cannot continue..", iCurrentAttempts, iMaxAttempts));
                            if (System.Windows.MessageBoxResult.Yes == Messages.ShowAndLogErrorUpdatingRTCSettings_Retry_YesNo(DeviceType, COMPort, iMaxAttempts, Globals.FTFirmwareVersionObject_ReadFromDevice.FirmwareVersionASCII))
                            {
                                LogFile.LogInfo("Reinitializing RTC Update Attemps and Retrying RTC Update, please wait..");
                                iCurrentAttempts = 0;
                            }
                            else
                            {
                                // No leaves bSuccess false, so the loop ends and false is
                                // returned.
                                bContinue = false;
                            }
                        }
                        // loop will continue as required for communications problems, or sucess..
                    }

                    // success, exit
                    if (bContinue && bSuccess)
                    {
                        bRetVal = true;
                    }
                }
                else
                {
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(MethodName, DeviceType);
                }
            }
            catch (Exception ex)
            {
                string strError = string.Format("Executing all commands to update {0} RTC Settings", DeviceType);
                LogFile.LogError(MethodName, strError, ex);
            }

            return (bRetVal);
        }

        /// <summary>
        /// Gives the order in which AG logger generations are probed, starting with the generation
        /// detected last. With LastDetectedDevice set to AG_V2_DATA, the sequence from UNKNOWN is
        /// AG_V2_DATA, then AG_NEW_DATA, then UNKNOWN. Otherwise it is AG_NEW_DATA, then
        /// AG_V2_DATA, then UNKNOWN. UNKNOWN marks the end of the sequence, so each pass tests at
        /// most two types.
        /// </summary>
        private DeviceTypes GetNextDeviceTypeToTest(DeviceTypes CurrentDeviceTypeTesting)
        {
            DeviceTypes NextDevice = DeviceTypes.UNKNOWN;

            if (Globals.LastDetectedDevice == DeviceTypes.AG_V2_DATA)
            {
                if (CurrentDeviceTypeTesting == DeviceTypes.UNKNOWN)
                {
                    NextDevice = DeviceTypes.AG_V2_DATA;
                }
                else if (CurrentDeviceTypeTesting == DeviceTypes.AG_V2_DATA)
                {
                    NextDevice = DeviceTypes.AG_NEW_DATA;
                }
            }
            else
            {
                if (CurrentDeviceTypeTesting == DeviceTypes.UNKNOWN)
                {
                    NextDevice = DeviceTypes.AG_NEW_DATA;
                }
                else if (CurrentDeviceTypeTesting == DeviceTypes.AG_NEW_DATA)
                {
                    NextDevice = DeviceTypes.AG_V2_DATA;
                }
            }

            return (NextDevice);
        }

        /// <summary>
        /// Works out which AG logger generation is attached and, for a download or a logging setup,
        /// sets the matching bDo... flag for that generation. It does not run the action itself. It
        /// probes types in GetNextDeviceTypeToTest order and accepts a device only when its
        /// read-back identity fits. When none is accepted, it asks the user whether to retry.
        /// Returns true only when a flag was set.
        /// </summary>
        public bool DetectAGVersionAndExecuteFunction(ApplicationMeterActions RequestedMeterAction)
        {
            string MethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;

            Utilities.OutputFunction(MethodName);

            bool bRetVal = false;

            try
            {
                UiServices.SetBusyState();
                MainNextState = MainWindowState.BUSY;
                UpdateStateToolBarsAndMenus();

                bool bFoundValidDevice = false;
                bool bRetry = true;
                bool bMoreTypesToTest = true;
                string comPortFound = "";
                DeviceTypes DeviceTypeToTest = DeviceTypes.UNKNOWN;
                DeviceTypes DeviceFound = DeviceTypes.UNKNOWN;
                Int32 ComPortDetectedCount = 0;
                // In EOL mode only the port given by the EOL argument is used. Both checks below
                // must pass, and the count shown in later messages is then forced to 1.
                if (Globals.ValidArgumentEOL_DoProcess)
                {
                    // fake port detect, since user supplied a valid port and we wont be looking on other ports..
                    ComPortDetectedCount = Utilities.COMPortsGetList().Count;
                    if (ComPortDetectedCount == 0)
                    {
                        Messages.ShowAndLogMessageEOLProcessCOMPortNotFound(MethodName, Globals.ValidArgumentEOLCOMPort);
                        SetNextStateIfViewModeValid(MethodName);
                        UiServices.ClearBusyState();
                        // Returning inside try still runs the finally block, which repeats the
                        // state restore done just above.
                        return (false);
                    }

                    // COM port defined by /eol argument must be valid to match on
                    if (Utilities.IsCOMPortValid(Globals.ValidArgumentEOLCOMPort) == false)
                    {
                        Messages.ShowAndLogMessageEOLProcessCOMPortNotFound(MethodName, Globals.ValidArgumentEOLCOMPort);
                        SetNextStateIfViewModeValid(MethodName);
                        UiServices.ClearBusyState();
                        return (false);
                    }
                    ComPortDetectedCount = 1;
                }
                else
                {
                    // handled below in loop..
                    ComPortDetectedCount = Utilities.COMPortsGetList().Count;
                    // Outside EOL mode, having no serial ports at all ends detection before any
                    // probing.
                    if (ComPortDetectedCount == 0)
                    {
                        Messages.ShowAndLogMessageNoCOMPortsAvailable(MethodName);
                        SetNextStateIfViewModeValid(MethodName);
                        UiServices.ClearBusyState();
                        return (false);
                    }
                }

                // Each pass starts a fresh search; only a Yes from the user after a failed pass
                // brings another pass.
                while (bRetry)
                {
                    bFoundValidDevice = false;
                    bMoreTypesToTest = true;

                    // Restarting from UNKNOWN makes GetNextDeviceTypeToTest begin again with the
                    // last detected generation. Outside EOL mode the port count is re-read each
                    // pass, so the retry message uses the current port list.
                    DeviceTypeToTest = DeviceTypes.UNKNOWN;

                    comPortFound = "";

                    // solely EOL
                    if (Globals.ValidArgumentEOL_DoProcess)
                    {
                        // fake port detect, since user supplied a valid port and we wont be looking on other ports..
                        ComPortDetectedCount = 1;
                    }
                    else
                    {
                        // reset
                        ComPortDetectedCount = Utilities.COMPortsGetList().Count;
                    }

                    // Ends when a device is accepted or the type sequence runs out, which takes at
                    // most two probes.
                    while ((bFoundValidDevice == false) && bMoreTypesToTest)
                    {
                        DeviceTypeToTest = GetNextDeviceTypeToTest(DeviceTypeToTest);

                        // DeviceTypeToTest=UNKNOWN and DeviceTypeToTest=AG_MAIN are invalid and we wont test them so enter the exit path w/o testing the invalid type
                        if ((DeviceTypeToTest == DeviceTypes.UNKNOWN) || (DeviceTypeToTest == DeviceTypes.AG_MAIN))
                        {
                            bMoreTypesToTest = false;
                        }
                        else
                        {
                            Globals.StatusAtomicText = "Detecting Meter ..";

                            comPortFound = "";
                            Device.FindFirstCOMPort(DeviceTypeToTest, ref comPortFound, true);

                            if (comPortFound.Length > 0)
                            {
                                if (DeviceTypeToTest == DeviceTypes.AG_V2_DATA)
                                {
                                    // For a download, an AG_V2 device is accepted only if its
                                    // read-back settings are valid and IDType2 is exactly IM. For
                                    // any other action, detection alone is enough.
                                    if (RequestedMeterAction == ApplicationMeterActions.DOWNLOAD_DATA)
                                    {
                                        // Invalid settings are only logged, and the loop moves on
                                        // to the next type.
                                        if (Globals.AGMeterSettingsObject_ReadFromDevice.Valid == false)
                                        {
                                            // testing for valid mag type, but it is invalid
                                            LogFile.LogWarning(MethodName, string.Format("Device {0} detected but the MeterSettings are invalid, ignoring and continuing to test.", DeviceTypeToTest));
                                        }
                                        else if (Globals.AGMeterSettingsObject_ReadFromDevice.IDType2 != "IM")
                                        {
                                            // A wrong meter type shows an error but does not end
                                            // the search, so the next generation is still probed
                                            // and the retry prompt may follow.
                                            Messages.ShowAndLogMessage("AG MagMeter DataLogger on " + comPortFound + " must be Setup before Data is Logged; please see the manual for details."
                                                + "\n\n"
                                                + "MagMeter 'MeterType' is Invalid.", MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                        else
                                        {
                                            LogFile.LogInfo(MethodName, string.Format("Device {0} detected on {1}, MeterID: {2}.", DeviceTypeToTest, comPortFound, Globals.AGMeterSettingsObject_ReadFromDevice.IDType2));
                                            DeviceFound = DeviceTypeToTest;
                                            // Remembering the accepted type makes the next
                                            // detection probe it first.
                                            Globals.LastDetectedDevice = DeviceFound;
                                            bFoundValidDevice = true;
                                            bRetry = false;
                                        }
                                    }
                                    else
                                    {
                                        // For actions other than a download, the settings validity
                                        // is not checked and IDType2 is only logged.
                                        LogFile.LogInfo(MethodName, string.Format("Device {0} detected on {1}, MeterID: {2}.", DeviceTypeToTest, comPortFound, Globals.AGMeterSettingsObject_ReadFromDevice.IDType2));
                                        DeviceFound = DeviceTypeToTest;
                                        Globals.LastDetectedDevice = DeviceFound;
                                        bFoundValidDevice = true;
                                        bRetry = false;
                                    }
                                }
                                else if (DeviceTypeToTest == DeviceTypes.AG_NEW_DATA)
                                {
                                    // no need to check meter settings for new version, since it wont give a valid result..
                                    if (Globals.FTFirmwareVersionObject_ReadFromDevice.Valid == false)
                                    {
                                        // testing for valid mag type, but it is invalid
                                        LogFile.LogWarning(MethodName, string.Format("Device {0} detected but the FirmwareVersion response is invalid, ignoring and continuing to test.", DeviceTypeToTest));
                                    }
                                    else
                                    {
                                        int iArrayIndex;
                                        // AG_NEW_DATA is accepted only when the firmware read-back
                                        // is valid and its IDType2 appears in
                                        // MeterTypes_AGValidVersion3. The index output of the
                                        // lookup is not used.
                                        if (Utilities.StringArrayInvariantContainsStringInvariant(Globals.FTFirmwareVersionObject_ReadFromDevice.IDType2, Globals.MeterTypes_AGValidVersion3, out iArrayIndex) == false)
                                        {
                                            LogFile.LogWarning(MethodName, string.Format("Device {0} detected on {1} but the MeterSettings indicate the device is *NOT* an AG running FI3-Compatible Firmware, Device Type: {2} .. [looking for '{3}'], ignoring and continuing to test."
                                                                                        , DeviceTypeToTest
                                                                                        , comPortFound
                                                                                        , Globals.FTFirmwareVersionObject_ReadFromDevice.IDType2
                                                                                        , string.Join(",", Globals.MeterTypes_AGValidVersion3)));
                                        }
                                        else
                                        {
                                            LogFile.LogInfo(MethodName, string.Format("Device {0} detected on {1}, MeterID: {2}.", DeviceTypeToTest, comPortFound, Globals.FTFirmwareVersionObject_ReadFromDevice.IDType2));
                                            DeviceFound = DeviceTypeToTest;
                                            Globals.LastDetectedDevice = DeviceFound;
                                            bFoundValidDevice = true;
                                            bRetry = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other type stops probing for this pass and is reported
                                    // as not implemented for the requested action.
                                    bMoreTypesToTest = false;
                                    Messages.ShowAndLogMessageDeviceActionNotImplemented(MethodName, DeviceTypeToTest, RequestedMeterAction);
                                }
                            }
                        }
                    }

                    // The count passed to the prompt is 1 in EOL mode and the live port count
                    // otherwise.
                    if (bFoundValidDevice == false)
                    {
                        // Yes starts another full pass over both generations; No ends with no flag
                        // set and a false result.
                        if (System.Windows.MessageBoxResult.Yes == Messages.ShowAndLogUnableToDetectAnyAGDevice_Retry_YesNo(ComPortDetectedCount, RequestedMeterAction))
                        {
                            bRetry = true;
                        }
                        else
                        {
                            bRetry = false;
                        }
                    }
                    else
                    {
                        // device was found, dont loop again..
                        bRetry = false;
                    }
                }

                // Maps the generation and action to one request flag. AG_NEW_DATA sets
                // bDoAGNewDownloadData or bDoAGNewSetupDatalogging, and AG_V2_DATA sets
                // bDoAGOldDownloadData or bDoAGOldSetupDatalogging. Other actions are reported as
                // not implemented and return false.
                if (bFoundValidDevice)
                {
                    if (DeviceFound == DeviceTypes.AG_NEW_DATA)
                    {
                        if (RequestedMeterAction == ApplicationMeterActions.DOWNLOAD_DATA)
                        {
                            bDoAGNewDownloadData = true;
                            bRetVal = true;
                        }
                        else if (RequestedMeterAction == ApplicationMeterActions.SETUP_LOGGING)
                        {
                            bDoAGNewSetupDatalogging = true;
                            bRetVal = true;
                        }
                        else
                        {
                            Messages.ShowAndLogMessageDeviceActionNotImplemented(MethodName, DeviceFound, RequestedMeterAction);
                        }
                    }
                    else if (DeviceFound == DeviceTypes.AG_V2_DATA)
                    {
                        // the V2 AG may have a V2/Mag and a V3/Mag these are the only options for selecting the V2 AG..

                        if (RequestedMeterAction == ApplicationMeterActions.DOWNLOAD_DATA)
                        {
                            bDoAGOldDownloadData = true;
                            bRetVal = true;
                        }
                        else if (RequestedMeterAction == ApplicationMeterActions.SETUP_LOGGING)
                        {
                            bDoAGOldSetupDatalogging = true;
                            bRetVal = true;
                        }
                        else
                        {
                            Messages.ShowAndLogMessageDeviceActionNotImplemented(MethodName, DeviceFound, RequestedMeterAction);
                        }
                    }
                    else
                    {
                        Messages.ShowAndLogMessageDeviceActionNotImplemented(MethodName, DeviceFound, RequestedMeterAction);
                    }
                }
            }
            catch (Exception ex)
            {
                string strError = string.Format("Detecting device for Requested Action: {0}", RequestedMeterAction);
                LogFile.LogError(MethodName, strError, ex);
            }
            finally
            {
                // Runs after every path, including the early returns, so the window leaves BUSY
                // and the status text is cleared.
                SetNextStateIfViewModeValid(MethodName);
                UiServices.ClearBusyState();
                Globals.StatusAtomicText = "";
            }

            return (bRetVal);
        }

    }
}
