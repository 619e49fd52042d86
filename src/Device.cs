/*
 * Runs commands against serial-attached meters and data loggers. DoDeviceCommand opens a known
 * port and runs one command, asking the user whether to retry on failure. FindFirstCOMPort probes
 * ports with a type-specific command until one answers as the requested device type. Both pass a
 * SerialCommand to SendCommand, which builds the bytes, writes a zero-byte preamble and the
 * command, reads and checks the reply, and decodes it into Globals objects. All traffic uses one
 * static SerialPort that the two entry points create, open and close, and each transmission is
 * recorded in CommandResults.Commands.
 */
using System;

namespace FlowInspector3
{
    /// <summary>
    /// Static, so the fields below are process-wide: one port and two log counters shared by every
    /// caller of every method here.
    /// </summary>
    public static class Device
    {

        #region *** Variables ***
        /// <summary>
        /// The port used by every read and write in this class. DoDeviceCommand and
        /// FindFirstCOMPort replace it with a new instance before opening a port and close it in
        /// their finally blocks. SendCommand and the methods below it never open the port
        /// themselves and rely on it already being open.
        /// </summary>
        private static System.IO.Ports.SerialPort _SerialPort = null;
        /// <summary>
        /// Counts calls to ExecuteCommandProcess rather than single attempts, and is used only to
        /// label Tx log lines; it is never reset.
        /// </summary>
        private static int TxMessageID = 0;
        /// <summary>
        /// Labels Rx log lines and advances only when at least one byte arrived, so its count can
        /// fall behind TxMessageID when exchanges get no reply.
        /// </summary>
        private static int RxMessageID = 0;
        /// <summary>
        /// Zero-filled by construction; written twice on each attempt as the first four bytes of
        /// the five-byte wake-up preamble.
        /// </summary>
        private static byte[] TwoNulls = new byte[2];
        /// <summary>
        /// The fifth and last zero byte of the preamble.
        /// </summary>
        private static byte[] OneNull = new byte[1];
        #endregion *** Variables ***

        #region --- Command ---
        /// <summary>
        /// Performs a device command.
        /// </summary>
        /// <param name="Device">The device to perform the command on.</param>
        /// <param name="FoundCOMPort">[ref] On input, the current/last COM POrt. On Ouput, whatever was needed.</param>
        /// <param name="Command">The command to perform.</param>
        /// <returns>True if the command was performed.</returns>
        public static bool DoDeviceCommand(DeviceTypes Device, ref string FoundCOMPort, DeviceCommands Command)
        {
            string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // Stays false unless the command loop below records a completed command.
            bool functionReturnValue = false;
            bool deviceCommandPerformed = false;
            // Tells the finally block whether to close the port; it stays false when the open
            // fails, so a port that never opened is not closed.
            bool opened = false;

            try
            {
                // The status text is set before the port is touched, so it is shown even when the
                // open then fails.
                Utilities.SetStatusTextForCommand(Device, Command);
                // A fresh instance replaces whatever the previous exchange left in the shared
                // field.
                _SerialPort = new System.IO.Ports.SerialPort();
                bool ErrorAccessingPort;
                // FoundCOMPort is only read here; although it is passed by ref, this method never
                // assigns it. 115200 is the baud rate used for every device in this class.
                if (Utilities.COMPortOpen(FoundCOMPort, 115200, ref _SerialPort, out ErrorAccessingPort) == false)
                {
                    LogFile.LogWarning(thisMethodName, "Cannot Open Port: " + FoundCOMPort + "; ErrorAccessingPort: " + ErrorAccessingPort);
                    Messages.ShowAndLogUnableToOpenPortForDevice(FoundCOMPort, Device);
                }
                else
                {
                    // From here on the finally block closes the port, whether the command
                    // succeeds, fails or throws.
                    opened = true;

                    // Starting at Yes makes the loop run at least once; it repeats only while the
                    // user answers Yes to the retry prompt.
                    System.Windows.MessageBoxResult retryLoop = System.Windows.MessageBoxResult.Yes;
                    // Built once outside the loop. SendCommand resets FullResponse and rebuilds
                    // TxCommand on every call, so reusing the object across retries carries no old
                    // reply forward.
                    SerialCommand cmd = new SerialCommand(Device, Command);
                    while (retryLoop == System.Windows.MessageBoxResult.Yes)
                    {
                        // SendCommand already retries internally, up to ten rounds with up to four
                        // transmissions each, so a false here means those retries were used up or
                        // a step failed outright.
                        if (SendCommand(ref cmd) == false)
                        {
                            // When all commands are being tested in one run, a failure ends the
                            // loop without a dialog so the run is not blocked waiting for an
                            // answer.
                            if (Globals.TestingAllCommands == false)
                                retryLoop = Messages.ShowAndLogUnableToCompleteDeviceCommandRetry_YesNo(cmd);
                            else
                                retryLoop = System.Windows.MessageBoxResult.No;
                        }
                        else
                        {
                            // If a valid argument EOL process, update timestamps
                            if (Globals.ValidArgumentEOL_DoProcess == true)   
                            {
                                // Settings are sent
                                if (cmd.Command == DeviceCommands.AG_V2_DATA_SET_METER_SETTINGS | cmd.Command == DeviceCommands.FT_DATA_SET_METER_SETTINGS)
                                    Globals.ValidArgumentEOL_SettingsSentDateTime = DateTime.Now;
                                // A data request is originating from this computer
                                else if (cmd.Command == DeviceCommands.AG_V2_DATA_GET_FLOWDATA_LOG | cmd.Command == DeviceCommands.FT_DATA_GET_FLOWDATA_LOG)
                                    Globals.ValidArgumentEOL_DataRequestedDateTime = DateTime.Now;
                            }

                            // Success ends the loop the same way a No answer does.
                            retryLoop = System.Windows.MessageBoxResult.No;
                            deviceCommandPerformed = true;
                            LogFile.LogInfo(thisMethodName, "Device on " + FoundCOMPort + ", Command '" + Command + "' Complete");
                        }
                    }
                }

                // Only a completed command gives true; a failed open, a refused retry or an
                // exception all leave the result false.
                if (deviceCommandPerformed == true) functionReturnValue = true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so callers only see the false return.
                string errorMessage = "Error Sending '" + Command.ToString() + "' on COM Port '" + FoundCOMPort + "'";
                LogFile.LogError(thisMethodName, errorMessage, ex);
            }
            finally
            {
                if (opened == true)
                {
                    Utilities.COMPortClose(ref _SerialPort);
                }
            }
            return functionReturnValue;
        }
        #endregion --- Command ---

        #region --- Detect ---
        /// <summary>
        /// THIS FUNCTION SHOULD NOT BE CALLED WHILE DOWNLOADING THE FLOW LOG TO DEVICE, CLOSE THE PORT CURRENT FIRST!
        /// 
        /// Find Device in any available COM Port
        /// </summary>
        /// <param name="DeviceType"></param>
        /// <param name="FoundCOMPort">[ref] On input, the prior port that's saved. On Output, the COM Port that the device was found [or, empty]</param>
        /// <param name="SkipPrompt_DoNotRetry">If true, will skip the prompt for retry (YesNo) - used to check each command</param>
        /// <returns>True if device found, false otherwise.</returns>
        public static bool FindFirstCOMPort(DeviceTypes DeviceType, ref string FoundCOMPort, bool SkipPrompt_DoNotRetry = false)
        {
            // FindFirstCOMPort scans ports for the requested device type. It returns true and the
            // matching port in FoundCOMPort, or false with FoundCOMPort empty.
            string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            bool functionReturnValue = false;
            // A full rescan happens only when a retry prompt is answered Yes.
            bool keepTryingToDetectPortLoop = true;

            // On failure the caller gets an empty string, not the port it passed in; the prior
            // port is kept for the log.
            string priorCOMPort = FoundCOMPort;
            FoundCOMPort = "";

            try
            {
                while (keepTryingToDetectPortLoop == true)
                {
                    // Reset on every scan so that a port found in an earlier pass cannot be
                    // reported.
                    string detectedCOMPort = "";
                    // Counts the ports in this pass whose open failed with ErrorAccessingPort set.
                    // A non-zero count selects the port-error prompt instead of the not-detected
                    // prompt.
                    int portErrorCount = 0;
                    string[] COMPortStringArray;
                    // Outside the EOL process every port the system reports is tried.
                    if (Globals.ValidArgumentEOL_DoProcess == false)
                        COMPortStringArray = Utilities.COMPortsGetStringArray();
                    else
                    {
                        // In the EOL process only the one port given as the argument is probed.
                        COMPortStringArray = new string[] { Globals.ValidArgumentEOLCOMPort };
                    }

                    #region --- No COM Ports ---
                    // With no ports nothing is probed, and the flow drops to the Not Found prompts
                    // below with portErrorCount still zero.
                    if (COMPortStringArray.Length == 0)
                    {
                        LogFile.LogWarning(thisMethodName, "No COM Ports detected, cannot continue.");
                    }
                    #endregion
                    else
                    {
                        #region --- Optimize Search: Next COM Port for last-detected for type ---
                        // Stays empty for an unsupported type, and the reordering below is then
                        // skipped.
                        string lastCOMPortForType = "";
                        if (DeviceType == DeviceTypes.FT_DATA)
                            lastCOMPortForType = Globals.LastCOMPort_FT_Data;
                        else if (DeviceType == DeviceTypes.AG_NEW_DATA)
                            lastCOMPortForType = Globals.LastCOMPort_AG_V3_Data;
                        else if (DeviceType == DeviceTypes.AG_V2_DATA)
                            lastCOMPortForType = Globals.LastCOMPort_AG_V2_Data;
                        else
                            Messages.ShowAndLogMessageFunctionDeviceNotImplemented(thisMethodName, DeviceType);

                        // Moving the remembered port to the front makes it the first one probed,
                        // because the loop stops at the first match. For example, ports {COM1,
                        // COM3, COM7} with COM7 remembered are probed starting with COM7. The EOL
                        // list has only one entry, so it is left as it is.
                        if (Globals.ValidArgumentEOL_DoProcess == false && lastCOMPortForType.Length > 0)
                            Utilities.MoveStringArrayElementToStartOfArray(ref COMPortStringArray, lastCOMPortForType);
                        #endregion --- Optimize Search: Next COM Port for last-detected for type ---

                        // Once this is set, the remaining ports in the array are skipped without
                        // being opened.
                        bool stringFoundDetectingCOMPorts = false;
                        foreach (string COMPort in COMPortStringArray)
                        {
                            if (stringFoundDetectingCOMPorts == false)
                            {
                                // Each port gets a new SerialPort in the shared field, which
                                // SendCommand and the methods below it then use.
                                _SerialPort = new System.IO.Ports.SerialPort();
                                // A per-port flag, so the finally below closes only a port that
                                // this iteration opened and has not already closed.
                                bool opened = false;
                                try
                                {
                                    bool ErrorAccessingPort;
                                    #region --- Cannot Open Port ---
                                    if (Utilities.COMPortOpen(COMPort, 115200, ref _SerialPort, out ErrorAccessingPort) == false)
                                    {
                                        // A failed open counts toward portErrorCount only when the
                                        // open reported ErrorAccessingPort.
                                        LogFile.LogWarning(thisMethodName, "Cannot Open Port: " + COMPort);
                                        if (ErrorAccessingPort == true)
                                            portErrorCount++;
                                    }
                                    #endregion
                                    else
                                    {
                                        opened = true;

                                        // NONE is replaced below for the three supported types.
                                        // For any other type it stays NONE, and
                                        // GetCommandByteArray rejects it with an Invalid Device
                                        // Command message.
                                        SerialCommand cmd = new SerialCommand(DeviceType, DeviceCommands.NONE);
                                        // AG V2 is probed by reading its meter settings, while AG
                                        // V3 and FT are both probed by reading the firmware
                                        // version. The reply is then checked through the Globals
                                        // object that ParseValidResponse filled in.
                                        if (DeviceType == DeviceTypes.AG_V2_DATA) cmd = new SerialCommand(DeviceType, DeviceCommands.AG_V2_DATA_GET_METER_SETTINGS);
                                        else if (DeviceType == DeviceTypes.AG_NEW_DATA | DeviceType == DeviceTypes.FT_DATA) cmd = new SerialCommand(DeviceType, DeviceCommands.FT_DATA_GET_FIRMWARE_VERSION);

                                        #region --- Not Catch: Continue ---
                                        // A true return means the reply passed both
                                        // IsResponseValidForCommand and ParseValidResponse. A port
                                        // with a different kind of device could still pass these,
                                        // which is why the type checks below follow.
                                        if (SendCommand(ref cmd) == true)
                                        {
                                            string foundDeviceType = "";
                                            byte[] foundIDTypeBytes = new byte[0];
                                            if (DeviceType == DeviceTypes.AG_V2_DATA)
                                            {
                                                // 51 equals the 55-byte settings reply that
                                                // IsResponseValidForCommand requires, minus the four
                                                // leading bytes that ParseValidResponse skips before
                                                // building the settings object.
                                                int valid_AG_V2_DATA_MeterSettingsCount = 51;
                                                // Reads the global that ParseValidResponse replaced
                                                // while handling this same command.
                                                if (Globals.AGMeterSettingsObject_ReadFromDevice.raw.Length != valid_AG_V2_DATA_MeterSettingsCount)
                                                {
                                                    LogFile.LogWarning(thisMethodName, "\nSome 'device' responded on Port '" + COMPort + "' but it is not the type we're looking for, Target DeviceType: " + DeviceType);
                                                    LogFile.LogWarning(thisMethodName, "Expected Response Length: " + valid_AG_V2_DATA_MeterSettingsCount + " bytes");
                                                    LogFile.LogWarning(thisMethodName, "Actual Response Length: " + Globals.AGMeterSettingsObject_ReadFromDevice.raw.Length);
                                                    LogFile.LogWarning(thisMethodName, "Actual Response: " + Utilities.ByteArrayToHexForDisplay(Globals.AGMeterSettingsObject_ReadFromDevice.raw) + "\n");
                                                }
                                                else
                                                {
                                                    // Setting detectedCOMPort is what the Found branch
                                                    // below tests; the port name alone decides success.
                                                    detectedCOMPort = COMPort;
                                                    LogFile.LogInfo(thisMethodName, "Found " + DeviceType + " on " + COMPort);
                                                    // The port is closed here on success and opened is
                                                    // cleared, so the finally block does not close it a
                                                    // second time.
                                                    Utilities.COMPortClose(ref _SerialPort);
                                                    opened = false;
                                                    stringFoundDetectingCOMPorts = true;
                                                }
                                            }
                                            #region --- AG_V3/FT ---
                                            else if (DeviceType == DeviceTypes.AG_NEW_DATA | DeviceType == DeviceTypes.FT_DATA)
                                            {
                                                // The firmware-version object was refreshed by
                                                // ParseValidResponse during SendCommand above.
                                                foundDeviceType = Globals.FTFirmwareVersionObject_ReadFromDevice.IDType2;
                                                // Only the first two bytes of IDType2AllBytes are
                                                // passed on to the type check.
                                                foundIDTypeBytes = Utilities.ByteArrayCopy(Utilities.ByteArraySubarray(Globals.FTFirmwareVersionObject_ReadFromDevice.IDType2AllBytes, 0, 2));

                                                // AG V3 and FT both answer the firmware-version
                                                // command, so this check is what tells them apart
                                                // from each other and from other devices.
                                                if (Utilities.IsMeterTypeValidForTargetDeviceType(DeviceType, foundDeviceType, foundIDTypeBytes, COMPort) == false)
                                                {
                                                    LogFile.LogWarning(thisMethodName, "Device  MeterType '" + foundDeviceType + "' responded on Port '" + COMPort + "' but it is not the type we're looking for, Target DeviceType: " + DeviceType);
                                                }
                                                else
                                                {
                                                    // Same success path as for AG V2: record the port,
                                                    // close it, and stop probing further ports.
                                                    detectedCOMPort = COMPort;
                                                    LogFile.LogInfo(thisMethodName, "Found " + DeviceType + " on " + COMPort);

                                                    Utilities.COMPortClose(ref _SerialPort);
                                                    opened = false;
                                                    stringFoundDetectingCOMPorts = true;
                                                }
                                            }
                                            #endregion
                                        }
                                        #endregion // --- Not Catch: Continue ---
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception on one port is logged, and the loop goes on to
                                    // the next port.
                                    string errorMessage = "Error Testing COM Port " + COMPort + " for " + Utilities.GetLongDescriptionForDevice(DeviceType);
                                    LogFile.LogError(thisMethodName, errorMessage, ex);
                                }
                                finally
                                {
                                    if (opened == true)
                                    {
                                        // Reached for ports that opened but did not match, or that
                                        // threw after opening.
                                        Utilities.COMPortClose(ref _SerialPort);
                                    }
                                }
                            }
                        }
                    }

                    #region --- Found ---
                    // When a port was found, it is stored as the last port for this type, so the
                    // next scan probes it first.
                    if (detectedCOMPort.Length > 0)
                    {
                        if (DeviceType == DeviceTypes.FT_DATA)
                            Globals.LastCOMPort_FT_Data = detectedCOMPort;
                        else if (DeviceType == DeviceTypes.AG_NEW_DATA)
                            Globals.LastCOMPort_AG_V3_Data = detectedCOMPort;
                        else if (DeviceType == DeviceTypes.AG_V2_DATA)
                            Globals.LastCOMPort_AG_V2_Data = detectedCOMPort;
                        else
                            Messages.ShowAndLogMessageFunctionDeviceNotImplemented(thisMethodName, DeviceType);

                        // priorCOMPort is the value the caller passed in, kept only for this log
                        // line.
                        LogFile.LogInfo("Updating Last COM Port '" + detectedCOMPort + "' (was " + priorCOMPort + ") for " + DeviceType);
                        FoundCOMPort = detectedCOMPort;
                        functionReturnValue = true;
                        // Clearing the flag ends the scan loop, and the method returns true.
                        keepTryingToDetectPortLoop = false;
                    }
                    #region --- Not Found ---
                    else if(portErrorCount > 0 && SkipPrompt_DoNotRetry == false)
                    {
                        // Port errors take precedence over the plain not-detected prompt.
                        // Answering Yes rescans the whole port list.
                        keepTryingToDetectPortLoop = Messages.ShowAndLogPortErrorsDetectingDevice_Retry_YesNo(DeviceType, COMPortStringArray.Length, portErrorCount) == System.Windows.MessageBoxResult.Yes;
                    }
                    else if (SkipPrompt_DoNotRetry == false)
                    {
                        // Outside the EOL process the prompt lists the ports that were scanned. In
                        // the EOL process it gets the system's full port list along with the
                        // single EOL port that was probed.
                        if (Globals.ValidArgumentEOL_DoProcess == false)   
                            keepTryingToDetectPortLoop = Messages.ShowAndLogUnableToDetectDevice_Retry_YesNo(DeviceType, COMPortStringArray.Length, COMPortStringArray) == System.Windows.MessageBoxResult.Yes;
                        else
                            keepTryingToDetectPortLoop = Messages.ShowAndLogUnableToDetectEOLProcessDevice_Retry_YesNo(DeviceType, Utilities.COMPortsGetStringArray().Length, Utilities.COMPortsGetStringArray(), Globals.ValidArgumentEOLCOMPort) == System.Windows.MessageBoxResult.Yes;
                    }
                    else if (SkipPrompt_DoNotRetry == true)
                    {
                        // Reached whenever SkipPrompt_DoNotRetry is true and nothing was found,
                        // with or without port errors, so the method returns false without showing
                        // a dialog.
                        LogFile.LogInfo("Application overriding Retry Prompt for failure to detect " + DeviceType);
                        keepTryingToDetectPortLoop = false;
                    }
                    #endregion
                    #endregion
                }
                // Returns false with FoundCOMPort empty unless a port matched.
                return functionReturnValue;

            }
            catch (Exception ex)
            {
                string errorMessage = "Error testing all COM Ports for " + DeviceType;
                LogFile.LogError(thisMethodName, errorMessage, ex);
                // An exception outside the per-port handling ends all scanning. FoundCOMPort then
                // keeps what was last assigned to it, which is empty unless the Found branch had
                // already run.
                return functionReturnValue;
            }
        }
        #endregion --- Detect ---

        #region --- Send/Receive ---
        /// <summary>
        /// Sends a command to the device and determines if the response is valid, if not, sends it again
        /// until the command succeeds or the retry-count is exceeded.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static bool SendCommand(ref SerialCommand cmd)
        {
            // SendCommand runs one command through up to ten rounds of build, transmit, validate
            // and parse. It returns true only when a round's parse succeeds, or when the
            // meter-settings rule below forces success.
            string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            bool responseValid = false;
            bool commandFailed = false;
            // Cleared first, so a command that fails before any reply is read leaves an empty
            // response rather than the reply from the previous command.
            cmd.FullResponse = new byte[0];

            // Counts outer rounds and is compared with both limits below.
            int attempts = 0;

            // Each round's ExecuteCommandProcess transmits up to four times, so one command can be
            // written to the port up to 40 times.
            int maxCommandAttempts = 10;

            try
            {
                while (true)
                {
                    attempts += 1;

                    #region --- Get Command Bytes ---
                    // The command bytes are rebuilt on every round, so any data filled in at build
                    // time is recomputed for each retry.
                    if (GetCommandByteArray(ref cmd) == false)
                    {
                        LogFile.LogErrorNoException(thisMethodName, "Unable to determine command to send, cannot continue..");
                        commandFailed = true;
                    }
                    #endregion

                    if (commandFailed == false)
                    {
                        #region --- Pre-Delay ---
                        // The pre-delay runs before every round, including the first.
                        if (cmd.PreCommandDelayForDevice_ms > 0)
                        {
                            Utilities.Wait(cmd.PreCommandDelayForDevice_ms);
                            LogFile.LogInfo(thisMethodName, "Waiting " + cmd.PreCommandDelayForDevice_ms + " ms before initiating new command..");
                        }
                        #endregion --- Pre-Delay ---

                        #region --- Execute ---
                        // A false here ends SendCommand after this round. Only a reply that passed
                        // the state machine and IsResponseValidForCommand but then failed
                        // ParseValidResponse leads to another outer round.
                        if (ExecuteCommandProcess(ref cmd) == false)
                        {
                            commandFailed = true;
                        }
                        #endregion --- Execute ---
                    }

                    #region --- Parse ---
                    if (commandFailed == false)
                    {
                        // Reached only when the bytes were built and a checked reply came back;
                        // the parse stores its results in Globals.
                        responseValid = ParseValidResponse(ref cmd);
                    }
                    #endregion --- Parse ---

                    #region --- Post Delay ---
                    // The post-delay runs on every round, including the last, because it comes
                    // before the break check.
                    if(cmd.PostCommandDelayForDeviceCommand_ms > 0)
                    {
                        LogFile.LogInfo(thisMethodName, "Waiting " + cmd.PostCommandDelayForDeviceCommand_ms + " ms seconds after " + cmd.Command + "...");
                        // The loop body runs exactly once.
                        for (int iCounter = 0; iCounter < 1; iCounter++)
                        {
                            Utilities.Wait(cmd.PostCommandDelayForDeviceCommand_ms);
                        }
                    }
                    #endregion --- Post Delay ---

                    if (responseValid == true || commandFailed == true)
                    {
                        // Both success and a hard failure end SendCommand here, without any
                        // further rounds.
                        break;
                    }

                    #region --- Additional Attempts ---
                    // Special Case: Meter Settings errors exceeded, accept the response
                    if (cmd.Command == DeviceCommands.FT_DATA_GET_METER_SETTINGS && attempts >= Globals.Settings_Comms_Max_Settings_Errors)
                    {
                        // Applies only to FT_DATA_GET_METER_SETTINGS: once attempts reach
                        // Settings_Comms_Max_Settings_Errors, true is returned even though
                        // ParseValidResponse returned false. This check comes before the ten-round
                        // limit. With a setting of 3, the third failed parse returns true; with a
                        // setting above 10 the rule never applies.
                        LogFile.LogWarning(thisMethodName, "\n FORCING FALSE POSITIVE... ParseValidResponse = FALSE: Attempt # " + attempts + " of [" + Globals.Settings_Comms_Max_Settings_Errors + "], RETRYING..\n\n");
                        responseValid = true;
                        break;
                    }

                    // After ten rounds SendCommand gives up and returns false.
                    if (attempts >= maxCommandAttempts)
                    {
                        break;
                    }
                    // The log line gives the round number out of ten, even for meter settings,
                    // where the lower settings limit may end the loop first.
                    LogFile.LogWarning(thisMethodName, "\n\nParseValidResponse = FALSE: Attempt # " + attempts + " of " + maxCommandAttempts + ", RETRYING..\n\n");
                    #endregion --- Additional Attempts ---
                }
            }

            #region --- Catch ---
            catch (Exception ex)
            {
                // The message uses the name of the shared port.
                string errorMessage = "Error Sending Serial Command; Port: " + _SerialPort.PortName
                    + " Device: " + cmd.DeviceType + " Command: " + cmd.Command;
                LogFile.LogError(thisMethodName, errorMessage, ex);
            }
            #endregion --- Catch ---
            // Holds the result of the last round: the parse outcome, or true when the
            // meter-settings rule forced it.
            return responseValid;
        }

        /// <summary>
        /// Fills cmd.TxCommand with the bytes for cmd.Command, taken from a per-command template in
        /// Globals. For some set commands the data bytes are also patched and a Modbus CRC is
        /// recomputed. Returns false and leaves TxCommand unassigned when the command has no case,
        /// the bytes are null or empty, or an exception is thrown.
        /// </summary>
        private static bool GetCommandByteArray(ref SerialCommand cmd)
        {
            string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            bool functionReturnValue = false;
            // Set by the default case or by the null and empty checks, so that TxCommand is not
            // assigned.
            bool DoNotContinue = false;

            // If no case assigns this, the empty-length check below rejects the command.
            byte[] commandBytes = new byte[0];

            try
            {
                switch (cmd.Command)
                {
                    #region --- FT ---

                    case DeviceCommands.FT_DATA_GET_FIRMWARE_VERSION:
                        // Read commands are sent as stored in Globals, with no data or CRC changes
                        // made here.
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArrayGetFTFirmwareVersion);
                        break;

                    case DeviceCommands.FT_DATA_GET_EVENT_LOG:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArrayGetFTEventLog);
                        break;

                    case DeviceCommands.FT_DATA_GET_FLOWDATA_LOG:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArrayGetFTDataLog);
                        break;

                    case DeviceCommands.FT_DATA_GET_METER_SETTINGS:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArrayGetFTMeterSettings);
                        break;

                    case DeviceCommands.FT_DATA_GET_RTC_TIMESTAMP_INTERVAL:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArrayGetFTRTCCheckInterval);
                        break;

                    case DeviceCommands.FT_DATA_GET_RTC_UTC:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArrayGetFTRTCUTC);
                        break;

                    #region --- Set ---
                    case DeviceCommands.FT_DATA_SET_RTC_TIMESTAMP_INTERVAL:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArraySetFTRTCCheckInterval);
                        // Set Value For 24 Hours
                        commandBytes[5] = 24;
                        // The CRC is recomputed after byte 5 is changed. The order matters,
                        // because the last two bytes must cover the edited data.
                        Utilities.ByteArrayReplaceLast2BytesWithModbusCRC(ref commandBytes);
                        break;

                    case DeviceCommands.FT_DATA_SET_RTC_UTC:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArraySetFTRTCUTC);
                        // The data bytes are filled in first, and the CRC is then computed over
                        // them.
                        Utilities.ByteArrayReplaceDataBytesForSettingFTRTC(ref commandBytes);
                        Utilities.ByteArrayReplaceLast2BytesWithModbusCRC(ref commandBytes);
                        break;

                    case DeviceCommands.FT_DATA_SET_METER_SETTINGS:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArraySetFTMeterSettings);
                        // Passing DeviceTypes.FT_DATA selects the FT form of the shared settings
                        // helper.
                        Utilities.ByteArrayReplaceDataBytesForSettingFTMeterSettings(DeviceTypes.FT_DATA, ref commandBytes);
                        Utilities.ByteArrayReplaceLast2BytesWithModbusCRC(ref commandBytes);
                        break;

                    case DeviceCommands.FT_DATA_SET_CLEAR_EVENT_LOG:
                        // Sent as the template stands, with no data or CRC step.
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArraySetFTClearEventLog);
                        break;

                        #endregion --- Set ---

                    #endregion --- FT ---

                    #region --- AG V2 ---
                    case DeviceCommands.AG_V2_DATA_GET_FLOWDATA_LOG:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArrayGetAGDataLog);
                        break;

                    case DeviceCommands.AG_V2_DATA_GET_METER_SETTINGS:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArrayGetAGMeterSettings);
                        break;

                    case DeviceCommands.AG_V2_DATA_SET_METER_SETTINGS:
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArraySetAGMeterSettings);
                        // Unlike the FT set commands, the AG V2 settings frame gets no Modbus CRC.
                        Utilities.ByteArrayReplaceDataBytesForSettingFTMeterSettings(DeviceTypes.AG_V2_DATA, ref commandBytes);
                        break;
                    #endregion --- AG V2 ---

                    #region --- Utilities / Utilities Expanded / FT ---
                    case DeviceCommands.FT_DATA_SET_RESET_PROCESSOR:
                        // The reset command is sent unchanged, and its reply is checked for a
                        // four-byte ACK.
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArraySetFTResetProcessor);
                        break;

                    case DeviceCommands.FT_DATA_SET_ERASE_EEPROM:
                        // Copied unchanged here. ExecuteCommandProcess recomputes this command's
                        // CRC just before writing it.
                        commandBytes = Utilities.ByteArrayCopy(Globals.ByteArraySetFTClearEEPROM);
                        break;
                    #endregion --- Utilities / Utilities Expanded / FT ---

                    // Any command without a case shows an error dialog and stops the command; this
                    // includes DeviceCommands.NONE.
                    default:
                        Messages.ShowAndLogMessage(thisMethodName + ": Invalid Device Command; Device: " + cmd.DeviceType + ", Command: " + cmd.Command,
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        DoNotContinue = true;
                        break;
                }

                #region --- FYI: Only Sending TxBytes To AG/FT ---
                if (DoNotContinue == false)
                {
                    // The null and empty checks catch a Globals template with no bytes for a
                    // command that does have a case.
                    if (commandBytes == null)
                    {
                        Messages.ShowAndLogMessage(thisMethodName + ": Implement Command for Device: " + cmd.DeviceType + ", Command: " + cmd.Command + "\n\n(Tx Bytes = NULL)",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        DoNotContinue = true;
                    }
                    else if (commandBytes.Length == 0)
                    {
                        Messages.ShowAndLogMessage(thisMethodName + ": Implement Command for Device: " + cmd.DeviceType + ", Command: " + cmd.Command + "\n\nTx Command.Length = 0",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        DoNotContinue = true;
                    }
                    else
                    {
                        // TxCommand is assigned only when the bytes are usable.
                        cmd.TxCommand = Utilities.ByteArrayCopy(commandBytes);
                    }
                }
                #endregion --- Only Sending TxBytes To AG/FT ---

                if (DoNotContinue)
                {
                    // Every rejected path returns false, so SendCommand marks the command as
                    // failed and stops without sending.
                    functionReturnValue = false;
                    return functionReturnValue;
                }
                #region --- Finish Function ---

                functionReturnValue = true;

                return functionReturnValue;
                #endregion --- Finish Function ---
            }
            #region --- Catch ---
            catch (Exception ex)
            {
                // An exception is logged and reported as false, like any other rejection.
                string errorMessage = "Error Determining Command byte[] for Device: " + cmd.DeviceType + ", Command: " + cmd.Command;
                LogFile.LogError(thisMethodName, errorMessage, ex);

                functionReturnValue = false;
                return functionReturnValue;
            }
            #endregion --- Catch ---
        }

        #region --- Process ---
        // ### END >> FT and AG; Now Datalogger Stuff
        private static bool ExecuteCommandProcess(ref SerialCommand cmd)
        {
            // ExecuteCommandProcess sends cmd.TxCommand after a five-zero-byte preamble and reads
            // the reply, up to four times, until ProcessPacketStateMachine and
            // IsResponseValidForCommand both accept it. Each call adds one CommandResult to
            // CommandResults.Commands and records timings, counts and the last reply there. The
            // two called methods write to the last entry in that list, so it must be the one added
            // here.
            string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            bool functionReturnValue = false;

            // Incremented once per call, so all attempts below share one TxId.
            TxMessageID += 1;
            // Message is logged after each write and again in the catch. The branches that patch
            // bytes at send time overwrite it with the bytes actually sent.
            string Message = "TxId: " + TxMessageID + ", Command: " + cmd.Command + ", Tx " + cmd.TxCommand.Length + " bytes: " + Utilities.ByteArrayToHexForDisplay(cmd.TxCommand);

            try
            {
                bool loop = true;
                int thisAttempt = 0;
                int retryMax = 4;  // Seems to be required to FT Data Loggers
                // The setting is in seconds. For example, 2 gives a 2000 ms wait before every
                // attempt and is stored back as 2 in InitialCommandDelaySeconds.
                int initalCommandDelayMs = Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand * 1000;
                // When this is set, the preamble gets its 100 ms pauses for every device type, not
                // only AG V2.
                bool preambleDelaysPoolling = Globals.Settings_AttentionWakeupDelay;
                CommandResults.Commands.Add(new CommandResult());
                // The entry just added is the last one in the list, and its index is also used as
                // its ID.
                int thisCommandIndex = CommandResults.Commands.Count - 1; // Is Zero Based
                CommandResults.Commands[thisCommandIndex].ID = thisCommandIndex;
                CommandResults.Commands[thisCommandIndex].Command = cmd.Command;
                // The loop ends after four attempts, or as soon as one attempt's reply is
                // accepted.
                while ((thisAttempt < retryMax) && (loop == true))
                {
                    thisAttempt++;
                    // Counts attempts on the shared record, so the stored Attempts equals
                    // thisAttempt when the loop ends.
                    CommandResults.Commands[thisCommandIndex].Attempts++;

                    #region Send And Wait For Response
                    // The retry delay applies only from the second attempt on, and adds to the
                    // initial delay below.
                    if (thisAttempt > 1)
                    {
                        Utilities.Wait(Globals.FTSerialCommandRetryDelayBeforeCommandMilliseconds);  // FYI Somewhat Arbitrary for AG/FT , Could be Zero
                        LogFile.LogInfo(thisMethodName, "Waiting " + Globals.FTSerialCommandRetryDelayBeforeCommandMilliseconds + " ms before attempting retry..");
                    }
                    // Keep Delay Before to give device time to react
                    if (initalCommandDelayMs > 0)
                    {
                        // This delay is taken on every attempt, not only the first.
                        Utilities.Wait(initalCommandDelayMs);
                        CommandResults.Commands[thisCommandIndex].InitialCommandDelaySeconds = initalCommandDelayMs / 1000;
                    }

                    // Drops bytes left over from an earlier attempt or exchange, so the state
                    // machine sees only this reply.
                    _SerialPort.DiscardInBuffer();
                    // Two Tries In Case Device Is Asleep
                    CommandResults.Commands[thisCommandIndex].TxTime_Initial = DateTime.Now;
                    // These are the first two of five zero bytes. The 100 ms pauses after the
                    // first and second pairs are taken only for AG V2 or when the wake-up delay
                    // setting is on.
                    _SerialPort.Write(TwoNulls, 0, TwoNulls.Length);
                    #region --- AG-V2 Or Device Requiring More Sleep Time ---
                    // In the paused form the preamble takes about 200 ms before the command bytes
                    // go out.
                    if (preambleDelaysPoolling == true || cmd.DeviceType == DeviceTypes.AG_V2_DATA)
                    {
                        LogFile.LogInfo(thisMethodName, "Sending Preable: 0x00 0x00 {100ms Pause} 0x00 0x00 {100ms Pause} 0x00", true, false);
                        Utilities.Wait(100);
                        CommandResults.Commands[thisCommandIndex].PreambleDelaysUsed = true;
                    }
                    else
                    {
                        LogFile.LogInfo(thisMethodName, "Sending Preable: 0x00 0x00   0x00 0x00   0x00", true, false);
                    }
                    #endregion --- AG-V2 Or Device Requiring More Sleep Time ---

                    _SerialPort.Write(TwoNulls, 0, TwoNulls.Length);
                    #region --- AG-V2 Or Device Requiring More Sleep Time ---
                    // The second pause uses the same condition as the first, so the preamble has
                    // either both pauses or neither.
                    if(preambleDelaysPoolling == true || cmd.DeviceType == DeviceTypes.AG_V2_DATA)
                        Utilities.Wait(100);
                    #endregion --- AG-V2 Or Device Requiring More Sleep Time ---
                    // With this byte, five zero bytes have been written, which the FullTransmit
                    // records below reproduce.
                    _SerialPort.Write(OneNull, 0, OneNull.Length);
                    
                    // Taken after the preamble, just before the command bytes. ParseValidResponse
                    // passes these times to the meter-settings and RTC objects it builds, so they
                    // refer to this attempt.
                    Globals.SerialCommandSentAtLocal = DateTime.Now;
                    // The UTC copy is derived from the same instant, so the local and UTC send
                    // times always match.
                    Globals.SerialCommandSentAtUTC = Globals.SerialCommandSentAtLocal.ToUniversalTime();
                    LogFile.LogInfo(thisMethodName, "SAVING SerialCommandSentAtUTC when sending command, confirm it is correct: " + Globals.SerialCommandSentAtUTC);

                    // Four commands are rebuilt from cmd.TxCommand at send time instead of being
                    // written as stored. cmd.TxCommand itself is not changed; only newBytes is
                    // written.
                    if (cmd.Command == DeviceCommands.FT_DATA_SET_RTC_UTC)
                    {
                        // Replace RTC Response Bytes @ 5 to 10
                        byte[] newBytes =  Utilities.ByteArrayCopy(cmd.TxCommand);
                        // Refilling the data here, after the delays and preamble, makes the bytes
                        // reflect the moment of sending rather than the moment GetCommandByteArray
                        // ran. The CRC then has to be recomputed over the new data.
                        Utilities.ByteArrayReplaceDataBytesForSettingFTRTC(ref newBytes);
                        Utilities.ByteArrayReplaceLast2BytesWithModbusCRC(ref newBytes);

                        Message = "TxId: " + TxMessageID + ", Command: " + cmd.Command + ", Tx " + newBytes.Length + " Updated bytes: " + Utilities.ByteArrayToHexForDisplay(newBytes);

                        _SerialPort.Write(newBytes, 0, newBytes.Length);
                        CommandResults.Commands[thisCommandIndex].TxTime_Final = DateTime.Now;
                        // The five leading zero bytes stand for the preamble written above, so
                        // FullTransmit holds everything sent on this attempt.
                        CommandResults.Commands[thisCommandIndex].FullTransmit = Utilities.ByteArrayConcatenate(new byte[5], newBytes);
                    }
                    else if (cmd.Command == DeviceCommands.FT_DATA_SET_METER_SETTINGS)
                    {
                        byte[] newBytes = Utilities.ByteArrayCopy(cmd.TxCommand);
                        // Settings data is refilled at send time as well, then covered by a new
                        // CRC, in the same order as in GetCommandByteArray.
                        Utilities.ByteArrayReplaceDataBytesForSettingFTMeterSettings(DeviceTypes.FT_DATA, ref newBytes);
                        Utilities.ByteArrayReplaceLast2BytesWithModbusCRC(ref newBytes);

                        Message = "TxId: " + TxMessageID + ", Command: " + cmd.Command + ", Tx " + newBytes.Length + " Updated bytes: " + Utilities.ByteArrayToHexForDisplay(newBytes);

                        _SerialPort.Write(newBytes, 0, newBytes.Length);
                        CommandResults.Commands[thisCommandIndex].TxTime_Final = DateTime.Now;
                        CommandResults.Commands[thisCommandIndex].FullTransmit = Utilities.ByteArrayConcatenate(new byte[5], newBytes);
                    }
                    else if (cmd.Command == DeviceCommands.FT_DATA_SET_ERASE_EEPROM)
                    {
                        byte[] newBytes = Utilities.ByteArrayCopy(cmd.TxCommand);
                        // Only the CRC is recomputed for the erase command; its data goes out as
                        // in the template.
                        Utilities.ByteArrayReplaceLast2BytesWithModbusCRC(ref newBytes);

                        Message = "TxId: " + TxMessageID + ", Command: " + cmd.Command + ", Tx " + newBytes.Length + " Updated bytes: " + Utilities.ByteArrayToHexForDisplay(newBytes);

                        _SerialPort.Write(newBytes, 0, newBytes.Length);
                        CommandResults.Commands[thisCommandIndex].TxTime_Final = DateTime.Now;
                        CommandResults.Commands[thisCommandIndex].FullTransmit = Utilities.ByteArrayConcatenate(new byte[5], newBytes);
                    }
                    else if (cmd.Command == DeviceCommands.AG_V2_DATA_SET_METER_SETTINGS)
                    {
                        byte[] newBytes = Utilities.ByteArrayCopy(cmd.TxCommand);
                        // As in GetCommandByteArray, the AG V2 settings frame gets no CRC.
                        Utilities.ByteArrayReplaceDataBytesForSettingFTMeterSettings(DeviceTypes.AG_V2_DATA, ref newBytes);

                        Message = "TxId: " + TxMessageID + ", Command: " + cmd.Command + ", Tx " + newBytes.Length + " Updated bytes: " + Utilities.ByteArrayToHexForDisplay(newBytes);

                        _SerialPort.Write(newBytes, 0, newBytes.Length);
                        CommandResults.Commands[thisCommandIndex].TxTime_Final = DateTime.Now;
                        CommandResults.Commands[thisCommandIndex].FullTransmit = Utilities.ByteArrayConcatenate(new byte[5], newBytes);
                    }
                    else
                    {
                        // All other commands are written exactly as GetCommandByteArray built
                        // them.
                        _SerialPort.Write(cmd.TxCommand, 0, cmd.TxCommand.Length);
                        CommandResults.Commands[thisCommandIndex].TxTime_Final = DateTime.Now;
                        CommandResults.Commands[thisCommandIndex].FullTransmit = Utilities.ByteArrayConcatenate(new byte[5], cmd.TxCommand);
                    }

                    // Logged after the write, using the updated Message when bytes were rebuilt.
                    LogFile.LogInfo(thisMethodName, Message, true, false);
                    #endregion

                    // The state machine must report a complete frame before the per-command checks
                    // run. A false from either stage counts as a failed attempt and leads to a
                    // retry, unless it was the fourth attempt.
                    if (ProcessPacketStateMachine(ref cmd) == true)
                    {
                        // When TimeOut, Valid For Zero Length
                        // When Data, Index[3] duplicated at [4]
                        if(IsResponseValidForCommand(ref cmd) == true)
                        {
                            // The time from the end of transmission to the start of the last byte
                            // read.
                            CommandResults.Commands[thisCommandIndex].CompleteReponseDelay = 
                                (CommandResults.Commands[thisCommandIndex].RxTime_Final).Subtract(CommandResults.Commands[thisCommandIndex].TxTime_Final);
                            CommandResults.Commands[thisCommandIndex].FullResponse =  Utilities.ByteArrayCopy(cmd.FullResponse);
                            // Only an accepted reply marks the record valid; failed attempts leave
                            // the flag unset.
                            CommandResults.Commands[thisCommandIndex].ResponseValid = true;
                            functionReturnValue = true;
                            // Ends the attempt loop, so no later attempt overwrites this record's
                            // response.
                            loop = false;  // ### ExecuteCommand >> Break Loop
                        }
                        else
                        {
                            // Retry
                            CommandResults.Commands[thisCommandIndex].FullResponse = Utilities.ByteArrayCopy(cmd.FullResponse);
                            // Counted apart from state-machine failures, so the record shows which
                            // stage rejected the reply.
                            CommandResults.Commands[thisCommandIndex].FailuresParsingReply++;
                            if (cmd.FullResponse.Length > 0)
                                LogFile.LogWarning(thisMethodName, "State Machine Indicates (some) Response was received, but the Response was invalid for the Command sent", true, false);
                            else
                                LogFile.LogWarning(thisMethodName, "State Machine Indicates No Response was received, however a Response was expected.", true, false);
                        }
                    }
                    else
                    {
                        // Retry
                        CommandResults.Commands[thisCommandIndex].FullResponse = Utilities.ByteArrayCopy(cmd.FullResponse);
                        // The reply, even an empty one, is stored each time, so the record keeps
                        // the last attempt's bytes.
                        CommandResults.Commands[thisCommandIndex].FailuresFromStateMachine++;
                        if (cmd.FullResponse.Length > 0)
                            LogFile.LogWarning(thisMethodName, "State Machine Indicates (some) Response was received, but it was invalid", true, false);
                        else
                            LogFile.LogWarning(thisMethodName, "State Machine Indicates No Response was received", true, false);
                    }
                }
                // Marks a command whose four attempts all failed; success on the fourth attempt
                // does not count.
                if ((thisAttempt >= retryMax) && (functionReturnValue == false))
                {
                    CommandResults.Commands[thisCommandIndex].RetriesExceeded++;
                }
                return functionReturnValue;
            }

            #region --- Catch ---
            catch (Exception ex)
            {
                // Message holds the last frame built, so the failing transmission is logged next
                // to the exception.
                LogFile.LogWarning(thisMethodName, Message);
                string errorMessage = "Port: " + _SerialPort.PortName;
                LogFile.LogError(thisMethodName, errorMessage, ex);
                return functionReturnValue;
            }
            #endregion --- Catch ---
        }
        #endregion --- Proscss ---

        /// <summary>
        /// Reads reply bytes one at a time through SerialStateMachine until it reports that no more
        /// bytes are expected, or until a read times out. It then copies the state machine's
        /// lsFullResponse into cmd.FullResponse and returns its IsValid. Receive times and the
        /// no-response flag go to the last CommandResults entry, which ExecuteCommandProcess has
        /// just added.
        /// </summary>
        private static bool ProcessPacketStateMachine(ref SerialCommand cmd)
        {
            string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            byte[] fullResponse = new byte[0];

            // FYI: AG Flow Info Is Not Error Checked Pr whatsoever.
            if (cmd.Command == DeviceCommands.AG_V2_DATA_SET_METER_SETTINGS)
            {
                // No read is done after the AG V2 settings write. The empty response and the true
                // return are then accepted by IsResponseValidForCommand and ParseValidResponse,
                // which both pass this command without checks.
                fullResponse = new byte[0];
                cmd.FullResponse = new byte[0];
                return true;
            }

            // A new state machine is created for each attempt, set up for this device type and
            // command.
            SerialStateMachine ps = new SerialStateMachine(cmd.DeviceType, cmd.Command);

            // The timeout applies to each ReadByte call, so a long reply can take more than one
            // second in total, as long as no gap between bytes reaches the timeout.
            _SerialPort.ReadTimeout = 1000; // Smaller value, 1s vs 3s required for AG_V2 to get 55 bytes on USB Laptop

            bool bytesExpected = true;
            var receivedBytes = new System.Collections.Generic.List<byte>();
            // dtCommDelayStart marks when listening began. dtCommDelay moves to the start of each
            // read, so after the loop it holds the time the last read began.
            DateTime dtCommDelayStart = DateTime.Now;
            DateTime dtCommDelay = DateTime.Now;

            #region - Loop Receive Bytes -
            while ((bytesExpected == true))
            {
                // Set on every pass until a byte arrives, always to the same start time.
                if (receivedBytes.Count == 0)
                    CommandResults.Commands[CommandResults.Commands.Count - 1].RxTime_Initial = dtCommDelayStart;
                // Progress text is shown only for replies that the state machine expects to exceed
                // 1000 bytes, and only after it has raised UpdateStatusDataBytesRx. The flag is
                // cleared here so each raise gives one update.
                if(ps.ResponseLengthExpected > 1000)
                {
                    if(ps.UpdateStatusDataBytesRx == true)
                    {
                        ps.UpdateStatusDataBytesRx = false;
                        // Shows the received count against the expected length, for example "; RX:
                        // 2048/8192".
                        Globals.StatusAppendText = "; RX: " + ps.ResponseLengthReceived + "/" + ps.ResponseLengthExpected;
                        Utilities.Wait(1);
                    }
                }
                #region - Process Byte -
                try
                {
                    dtCommDelay = DateTime.Now;
                    // Blocks for up to ReadTimeout.
                    byte b = (byte)_SerialPort.ReadByte();
                    // Every byte read is kept here, for the log and the no-response check. The
                    // response returned comes from the state machine, not from this list.
                    receivedBytes.Add(b);

                    // The state machine, not the byte count, decides when the frame is complete.
                    bytesExpected = ps.ProcessByte_ReturnMoreBytesExpected(b);
                }
                catch (TimeoutException)
                {

                    string errorMessage = "TIMEOUT";
                    LogFile.LogInfo("ReadByte() TIMEOUT ***");
                    LogFile.LogInfo(errorMessage);
                    // A timeout ends reading without an error; whether the bytes so far form a
                    // valid frame is left to ps.IsValid.
                    break;
                }
                #region - Catch -
                catch (Exception ex)
                {
                    string errorMessage = "Error Occurred Processing Packet, Port: " + _SerialPort.PortName;
                    LogFile.LogError(thisMethodName, errorMessage, ex);
                    // Any other read error also ends reading, with the same outcome as a timeout.
                    break;
                }
                #endregion - Catch -

                #endregion
            }
            #endregion

            // Recorded even when nothing arrived, in which case it is the start of the read that
            // timed out.
            CommandResults.Commands[CommandResults.Commands.Count - 1].RxTime_Final = dtCommDelay;

            if (ps.ResponseLengthExpected > 1000)
            {
                ps.UpdateStatusDataBytesRx = false;
                // The final progress text uses the count of data bytes the state machine
                // collected, rather than all bytes received.
                Globals.StatusAppendText = "; RX: " + ps.lsDataBytes.Count + "/" + ps.ResponseLengthExpected;
                Utilities.Wait(1);
            }
            // Received Valid Bytes - From State Machine
            #region - Process Full Response -

            if (receivedBytes.Count > 0)
            {
                RxMessageID += 1;
                // Logs every byte read, including any that the state machine left out of the
                // response.
                LogFile.LogInfo(thisMethodName, "RxId: " + RxMessageID + ", Rx " + receivedBytes.Count + " bytes: " + Utilities.ListBytesToHexForDisplay(receivedBytes) + ", Port: " + _SerialPort.PortName, true, false);
            }
            else
            {
                // Flagged only when no byte arrived at all.
                CommandResults.Commands[CommandResults.Commands.Count - 1].NoResponse = true;
                LogFile.LogWarning(thisMethodName, "ReadByte() NO_RESPONSE_BYTES ***");
                LogFile.LogWarning(thisMethodName, "RxId: -0-        Rx 0 bytes, Port: " + _SerialPort.PortName);
            }

            // Which of the received bytes count as the response is decided by the state machine.
            fullResponse = ps.lsFullResponse.ToArray();
            cmd.FullResponse = Utilities.ByteArrayCopy(fullResponse);

            // True means the state machine accepted the frame; IsResponseValidForCommand then
            // applies the per-command checks.
            return ps.IsValid;
            #endregion -
        }

        #region --- IsValid ---
        #region --- New ---
        /// <summary>
        /// To be considered "valid" response from a Device, the response must have a valid command byte,
        /// valid CRC, and/or input & output data block id echo, and valid boolean values.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static bool IsResponseValidForCommand(ref SerialCommand cmd)
        {
            // The result starts false, and each case sets it true only after all of its checks
            // pass. A failed check sets ResponseInvalid on the last CommandResults entry and
            // leaves the result false.
            string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            bool functionReturnValue = false;

            try
            {
                if (cmd.FullResponse == null)
                {
                    // A null response is rejected before any case runs, so the later null checks
                    // are not reached for null.
                    LogFile.LogWarning(thisMethodName, "Response is NULL");
                }
                else
                {
                    switch (cmd.Command)
                    {
                        #region --- AG V2 ---
                        // Always valid, which matches the empty response ProcessPacketStateMachine
                        // returns for this command.
                        case DeviceCommands.AG_V2_DATA_SET_METER_SETTINGS:
                            functionReturnValue = true;
                            break;

                        case DeviceCommands.AG_V2_DATA_GET_METER_SETTINGS:
                            #region - Checks -
                            // Response Valid Based on these things:
                            if (cmd.FullResponse == null)
                            {
                                LogFile.LogWarning(thisMethodName, "The command '" + cmd.Command + "' Response was NULL");
                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                break;
                            }
                            // Exactly 55 bytes are required.
                            if (cmd.FullResponse.Length != 55)  // Fixed length returned for the meter settings
                            {
                                LogFile.LogWarning(thisMethodName, "The command '" + cmd.Command + "' Reponse Length '" + cmd.FullResponse.Length + "' was invalid, Response: " + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));
                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                break;
                            }
                            // FYI For Meter Settings - SettingParam_ReturnSettingPacket         = 0x12,
                            if (cmd.FullResponse[0] != 0x12)
                            {
                                // The first byte must echo the settings packet code.
                                LogFile.LogWarning(thisMethodName, "The command '" + cmd.Command + "' Command Echo was invalid: " + cmd.FullResponse[0] + ", Response: " + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));
                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                break;
                            }
                            #endregion
                            functionReturnValue = true;
                            break;

                        case DeviceCommands.AG_V2_DATA_GET_FLOWDATA_LOG:
                            #region - Checks -
                            if (cmd.FullResponse == null)
                            {
                                LogFile.LogWarning(thisMethodName, "The command '" + cmd.Command + "' Response was NULL");
                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                break;
                            }
                            // FYI For DataLog - SettingParam_ReturnDataPacket   = 0x13,
                            if (cmd.FullResponse[0] != 0x13)
                            {
                                LogFile.LogWarning(thisMethodName, "The command '" + cmd.Command + "' Command Echo was invalid: " + cmd.FullResponse[0] + ", Response: " + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));
                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                break;
                            }
                            // At least two bytes are needed: the echo and the end marker checked
                            // next. The byte 0 test above runs first, so an empty reply throws
                            // there and ends in the catch with false.
                            if (cmd.FullResponse.Length <= 1)
                            {
                                LogFile.LogWarning(thisMethodName, "The command '" + cmd.Command + "' Reponse Length '" + cmd.FullResponse.Length + "' was invalid, Response: " + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));
                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                break;
                            }
                            // The last byte must be the AG end-of-data marker.
                            byte endByte = cmd.FullResponse[cmd.FullResponse.Length - 1];
                            if (endByte != SerialStateMachine.AGEndOfDataMarker)
                            {
                                LogFile.LogWarning(thisMethodName, "The command '" + cmd.Command + "' Reponse CheckByte, Byte# " + cmd.FullResponse.Length + " was invalid, Byte: " + Utilities.ByteToHexForDisplay(endByte) + ", Expected 0x5A\nResponse: " + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));
                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                break;
                            }
                            #endregion
                            functionReturnValue = true;
                            break;
                        #endregion --- AG V2 ---

                        #region --- FT ---
                        // The six FT read commands share one chain of checks: the short-reply
                        // exception, the command echo, the CRC, and then the data block version.
                        case DeviceCommands.FT_DATA_GET_FIRMWARE_VERSION:
                        case DeviceCommands.FT_DATA_GET_METER_SETTINGS:
                        case DeviceCommands.FT_DATA_GET_RTC_TIMESTAMP_INTERVAL:
                        case DeviceCommands.FT_DATA_GET_RTC_UTC:
                        case DeviceCommands.FT_DATA_GET_FLOWDATA_LOG:
                        case DeviceCommands.FT_DATA_GET_EVENT_LOG:
                            // FIYI: Firmware Version List Is Too Short
                            if (cmd.FullResponse[1] == 0x27 && cmd.FullResponse.Length < 5)
                            {
                                LogFile.LogWarning(thisMethodName, "The command '" + cmd.Command + "' sometimes returns fewer bytes indicating the stasus is invalid, but the message is valid: CommandBytes " +
                                    cmd.Command + ", Response: " + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));
                                // A reply shorter than five bytes with 0x27 at byte 1 is accepted
                                // as it is, with no CRC or version check. A reply shorter than two
                                // bytes throws at the index instead and ends in the catch with
                                // false.
                                functionReturnValue = true;
                                break;
                            }
                            // Response Command matches Command Sent
                            if (cmd.FullResponse[1] == cmd.FullResponse[4])
                            {
                                // Response Crc Matches Calculated
                                ushort calculatedChecksumUsShort = Utilities.ByteArrayModbusCRCAsUShort(Utilities.ByteArraySubarray(cmd.FullResponse, 4, cmd.FullResponse.Length - 2 - 4));
                                // The CRC covers bytes 4 through Length-3 and is compared with the
                                // value read from the last two bytes. For example, in a 20-byte
                                // reply, bytes 4 to 17 (14 bytes) are checked against bytes 18 and
                                // 19. Byte 1 must first equal byte 4, as tested above.
                                ushort expectedChecksumUsShort = Utilities.ByteArrayToUShort(cmd.FullResponse, cmd.FullResponse.Length - 2);
                                if (calculatedChecksumUsShort == expectedChecksumUsShort)
                                {
                                    // Byte 8 is the data block version and must appear in
                                    // ByteArraySupportedDataBlockVersions. ParseValidResponse's
                                    // payload for these commands also starts at byte 8.
                                    if (Utilities.IndexOfByteToFindInToSearch(cmd.FullResponse[8], Globals.ByteArraySupportedDataBlockVersions) > -1)
                                    {
                                        functionReturnValue = true;
                                        break;
                                    }
                                    LogFile.LogWarning(thisMethodName, "DataBlock Version Error: CommandBytes " +
                                        cmd.Command + ", Response Data Block Version: " + Utilities.ByteArrayToHexForDisplay(Utilities.ByteArraySubarray(cmd.FullResponse, 8, 1)) + ", Supported: " + Utilities.ByteArrayToHexForDisplay(Globals.ByteArraySupportedDataBlockVersions) + " ... Unsupported");
                                    CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                }
                                else
                                {
                                    LogFile.LogWarning(thisMethodName, "Checksum Error: CommandBytes " +
                                        cmd.Command + ", Response in Checksum: " + Utilities.ByteArrayToHexForDisplay(Utilities.ByteArraySubarray(cmd.FullResponse, cmd.FullResponse.Length - 2, 2)) + ", Actual: " + Utilities.ByteArrayToHexForDisplay(Utilities.UShortToByteArray(calculatedChecksumUsShort)) + " ... Mismatch");
                                    CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                }
                            }
                            else
                            {
                                // Reached when byte 1 and byte 4 differ; neither the CRC nor the
                                // version is checked.
                                LogFile.LogWarning(thisMethodName, "Response Error: CommandBytes " + cmd.Command + "/" + cmd.FullResponse[1] + " Response '" + cmd.FullResponse[4] + " Mismatch");
                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                            }
                            break;

                        case DeviceCommands.FT_DATA_SET_RESET_PROCESSOR:
                            // The reset reply must be exactly four bytes with ACK at byte 2; any
                            // other length is invalid.
                            LogFile.LogInfo(thisMethodName, "Command: " + cmd.Command + ", Response: " + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));
                            //4 bytes - Command, len, ack code, checksum
                            if (cmd.FullResponse.Length == 4)
                            {
                                // Special 4-Byte Response, Doesn't Echo Back Cmd
                                if (cmd.FullResponse[2] == SerialStateMachine.ACK) // ACK 0x06
                                {
                                    functionReturnValue = true;
                                    break;
                                }
                                LogFile.LogWarning(thisMethodName, "Command-Ack Code '" + cmd.FullResponse[2] + "' != ACK (06), Response Invalid");

                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                            }
                            else
                            {
                                // For a reply shorter than two bytes, reading byte 1 for this
                                // message throws, and the catch returns false.
                                LogFile.LogWarning(thisMethodName, "Response Error: Command " + cmd.Command + ", Response " + cmd.FullResponse[1] + " = Invalid");

                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                            }
                            break;

                        case DeviceCommands.FT_DATA_SET_RTC_UTC:
                            // Setting the clock accepts three reply shapes: a short reply with
                            // 0x26 at byte 1, a four-byte acknowledgement, or an eight-byte
                            // acknowledgement followed by completion.
                            LogFile.LogInfo(thisMethodName, "Command: " + cmd.Command + ", Response: " + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));

                            if (cmd.FullResponse[1] == 0x26 && cmd.FullResponse.Length < 5)
                            {
                                LogFile.LogWarning(thisMethodName, "The command '" + cmd.Command + "' sometimes returns fewer bytes indicating the status is not valid, but the message is valid: CommandBytes " +
                                    cmd.Command + ", Response: " + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));
                                functionReturnValue = true;
                                break;
                            }

                            // 4 Bytes - Command, len, ack code, checksum
                            if (cmd.FullResponse.Length == 4)
                            {
                                // In the four-byte form only the ACK at byte 2 is checked.
                                if (cmd.FullResponse[2] == SerialStateMachine.ACK) // ACK 0x06
                                {
                                    functionReturnValue = true;
                                    break;
                                }
                                LogFile.LogWarning(thisMethodName, "Command-Ack Code '" + cmd.FullResponse[2] + "' != ACK (06), Response Invalid");

                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                            }
                            // 8 Bytes - Command, len, ack code, CommandComplete, len, ack code, checksum
                            // First 4 for Command Received, Second 4 for Command Complete
                            else if (cmd.FullResponse.Length == 8)
                            {
                                // Command Echo, ACK Code, CommandComplete Code Matches
                                if (cmd.FullResponse[1] == cmd.FullResponse[5])
                                {
                                    // In the eight-byte form, bytes 1 and 5 must match, byte 2
                                    // must be ACK, and byte 6 must be 0x09.
                                    if (cmd.FullResponse[2] == SerialStateMachine.ACK) // ACK 0x06
                                    {
                                        if (cmd.FullResponse[6] == 0x09) // COMMAND COMPLETE 0x09
                                        {
                                            functionReturnValue = true;
                                            break;
                                        }
                                        LogFile.LogWarning(thisMethodName, "Command-Complete Code '" + cmd.FullResponse[6] + "' != ACK (09), Response Invalid");

                                        CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                    }
                                    else
                                    {
                                        LogFile.LogWarning(thisMethodName, "Command-Ack Code '" + cmd.FullResponse[2] + "' != ACK (06), Response Invalid");

                                        CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                    }
                                }
                                else
                                {
                                    LogFile.LogWarning(thisMethodName, "Command-Ack '" + cmd.FullResponse[1] + "'/Command-Complete '" + cmd.FullResponse[5] + "' Mismatch, Response Invalid");

                                    CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                }
                            }
                            else
                            {
                                LogFile.LogWarning(thisMethodName, "Response Error: Command " + cmd.Command + ", Response " + cmd.FullResponse[1] + " = Invalid");
                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                            }
                            break;
                        // These set commands need the full eight-byte reply. Unlike SET_RTC_UTC, a
                        // four-byte acknowledgement on its own does not pass.
                        case DeviceCommands.FT_DATA_SET_ERASE_EEPROM:
                        case DeviceCommands.FT_DATA_SET_RTC_TIMESTAMP_INTERVAL:
                        case DeviceCommands.FT_DATA_SET_METER_SETTINGS:
                        case DeviceCommands.FT_DATA_SET_CLEAR_EVENT_LOG:
                            LogFile.LogInfo(thisMethodName, "Command: " + cmd.Command + ", Response: " + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));
                            //8 Bytes in FT
                            if (cmd.FullResponse.Length == 8)
                            {
                                // Command Echo, ACK Code, CommandComplete Code Matches
                                if (cmd.FullResponse[1] == cmd.FullResponse[5])
                                {
                                    if (cmd.FullResponse[2] == SerialStateMachine.ACK) // ACK 0x06
                                    {
                                        if (cmd.FullResponse[6] == 0x09) // COMMAND COMPLETE 0x09
                                        {
                                            // The eight-byte checks are the same as for
                                            // SET_RTC_UTC: bytes 1 and 5 equal, ACK at byte 2 and
                                            // 0x09 at byte 6.
                                            functionReturnValue = true;
                                            break;
                                        }
                                        LogFile.LogWarning(thisMethodName, "Command-Complete Code '" + cmd.FullResponse[6] + "' != ACK (09), Response Invalid");

                                        CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                    }
                                    else
                                    {
                                        LogFile.LogWarning(thisMethodName, "Command-Ack Code '" + cmd.FullResponse[2] + "' != ACK (06), Response Invalid");

                                        CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                    }
                                }
                                else
                                {
                                    LogFile.LogWarning(thisMethodName, "Command-Ack '" + cmd.FullResponse[1] + "'/Command-Complete '" + cmd.FullResponse[5] + "' Mismatch, Response Invalid");

                                    CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                                }
                            }
                            // A 4-byte response holds only the ACK, without the Command Complete
                            else if (cmd.FullResponse.Length == 4)
                            {
                                // Flags PartialResponse but not ResponseInvalid, and returns
                                // false, so ExecuteCommandProcess counts a parse failure and
                                // retries the command.
                                CommandResults.Commands[CommandResults.Commands.Count - 1].PartialResponse = true;
                            }
                            else
                            {
                                // Any length other than 4 or 8 is invalid; a reply shorter than
                                // two bytes throws here and ends in the catch.
                                LogFile.LogWarning(thisMethodName, "Response Error: Command " + cmd.Command + ", Response " + cmd.FullResponse[1] + " = Invalid");

                                CommandResults.Commands[CommandResults.Commands.Count - 1].ResponseInvalid = true;
                            }
                            break;
                        #endregion --- FT ---

                        // A command with no case shows an error dialog and is treated as invalid.
                        default:
                            Messages.ShowAndLogMessage(thisMethodName + ": Implement (cmd.Command) for cmd.Command: '" + cmd.Command + "'",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            break;
                    }
                }
            }
            #region --- Catch ---
            catch (Exception ex)
            {
                // Also reached when a check reads past the end of a short reply; the method then
                // returns false.
                string errorMessage = "Error Determining if " + cmd.FullResponse.Length + "-byte Response is valid for CommandBytes '" + cmd.Command + "'";
                LogFile.LogError(thisMethodName, errorMessage, ex);

            }
            #endregion --- Catch ---
            return functionReturnValue;
        }
        #endregion --- New ---
        #endregion --- IsValid ---

        #region --- Parse ---
        /// <summary>
        /// Given a valid byte[] response for the commmand that was sent, parse it and assign the bytes to an object,
        /// Or do whatever the command calls for.  The expected byte[] must result be exactly as was specified in the 
        /// ValidResponse property for the cmd.
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static bool ParseValidResponse(ref SerialCommand cmd)
        {
            // When called from SendCommand, this runs only after IsResponseValidForCommand has
            // accepted the reply, so the offsets below assume the shapes checked there. Each read
            // command replaces a Globals object, and later steps such as device detection and
            // flow-log timing read those objects, so the order in which commands run matters.
            string thisMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            bool functionReturnValue = false;

            try
            {
                if (cmd.FullResponse == null)
                {
                    // A null response is reported as a failed parse, so SendCommand starts another
                    // round.
                    LogFile.LogWarning(thisMethodName, "Response is NULL");
                    functionReturnValue = false;
                    return functionReturnValue;
                }
                #region --- Command ---
                switch (cmd.Command)
                {
                    #region --- AG ---
                    // Nothing is parsed for the AG V2 settings write, whose response is empty.
                    case DeviceCommands.AG_V2_DATA_SET_METER_SETTINGS:
                        // FYI, Response is valid, nothing to set
                        functionReturnValue = true;
                        break;

                    case DeviceCommands.AG_V2_DATA_GET_METER_SETTINGS:
                        {
                            #region - Parse Response -
                            // FYI For DataLog - SettingParam_ReturnSettingPacket         = 0x12
                            // Bytes of Response: Result, _sensorType, _calibrationFactor, _period_seconds);  // AG_V2, '18', '2b', '196b', '1c', 
                            Globals.AGMeterSettingsObject_ReadFromDevice = new AGMeterSettingsRead(Utilities.ByteArraySubarray(cmd.FullResponse, 4, (cmd.FullResponse.Length - 4)), Globals.SerialCommandSentAtLocal);
                            // The settings are built from everything after the first four bytes,
                            // which is 51 of the 55 validated bytes, using the local send time of
                            // this attempt; ReadDateStoredAsLocal is then set on the object.
                            Globals.AGMeterSettingsObject_ReadFromDevice.ReadDateStoredAsLocal = true;

                            // The settings are logged whether or not the EOL capture below runs.
                            LogFile.LogInfo(Globals.AGMeterSettingsObject_ReadFromDevice.ToString());

                            // In the EOL process, the first settings read is kept as the initial
                            // meter identity; InitialMeterDataSaved stops later reads from
                            // replacing it.
                            if (Globals.ValidArgumentEOL_DoProcess == true && Globals.ValidArgumentEOL_InitialMeterDataSaved == false)
                            {
                                Globals.ValidArgumentEOL_InitialMeterNumber = Globals.AGMeterSettingsObject_ReadFromDevice.DLNText7;
                                Globals.ValidArgumentEOL_InitialMeterID = Globals.AGMeterSettingsObject_ReadFromDevice.DLIDText17;
                                Globals.ValidArgumentEOL_InitialMeterFirmwareID = Globals.AGMeterSettingsObject_ReadFromDevice.IDType2;
                                int meterTypeIDArrayPosition;
                                // The firmware ID is marked valid only when it is found in
                                // MeterTypes_ValidAll; otherwise the flag keeps whatever value it
                                // already had.
                                if (Utilities.StringArrayInvariantContainsStringInvariant(Globals.ValidArgumentEOL_InitialMeterFirmwareID, Globals.MeterTypes_ValidAll, out meterTypeIDArrayPosition, false) == true)
                                {
                                    Globals.ValidArgumentEOL_InitialMeterFirmwareIDIsValid = true;
                                }
                                Globals.ValidArgumentEOL_InitialMeterDataSaved = true;
                            }

                            #endregion

                            // AG settings parsing always reports success once the object is built.
                            functionReturnValue = true;
                            break;
                        }

                    case DeviceCommands.AG_V2_DATA_GET_FLOWDATA_LOG:
                        {
                            #region - Decode and Assign Current Values From Response -
                            // The flow log uses the bytes between the four-byte header and the
                            // trailing end marker, so a reply of n bytes gives n-5 bytes; for
                            // example, 105 bytes give 100.
                            Globals.AGFlowLogObject_ReadFromDevice = new AGFlowLog(Utilities.ByteArraySubarray(cmd.FullResponse, 4, cmd.FullResponse.Length - 5));
                            // Timestamps need meter settings read earlier, so GET_METER_SETTINGS
                            // must come before this command for the log to be used fully; without
                            // them the log is only written to the log file.
                            if (Globals.AGMeterSettingsObject_ReadFromDevice == null)
                            {
                                LogFile.LogWarning("MeterSettings must NOT BE NULL to fully process the FlowLog, FlowLog Values will only be output to a log.\n" +
                                    "This cannot be used to display charts, data, reports, or saved to a DLF file.");
                            }
                            else
                            {
                                // A WrapCount of zero means the log has not wrapped, so timing
                                // starts from StartDateLocal; otherwise WrapCount and FlowLogIndex
                                // are passed as well.
                                if (Globals.AGMeterSettingsObject_ReadFromDevice.WrapCount == 0)
                                {
                                    Globals.AGFlowLogObject_ReadFromDevice.SetStartDateTime(Globals.AGMeterSettingsObject_ReadFromDevice.StartDateLocal,
                                        (int)Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds, (double)Globals.AGMeterSettingsObject_ReadFromDevice.KFactor);
                                }
                                else
                                {
                                    Globals.AGFlowLogObject_ReadFromDevice.SetStartWrappedDateTime(Globals.AGMeterSettingsObject_ReadFromDevice.StartDateLocal,
                                        (int)Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds, (double)Globals.AGMeterSettingsObject_ReadFromDevice.KFactor, 
                                        Globals.AGMeterSettingsObject_ReadFromDevice.WrapCount, Globals.AGMeterSettingsObject_ReadFromDevice.FlowLogIndex);
                                }
                            }
                            LogFile.LogInfo(Globals.AGFlowLogObject_ReadFromDevice.ToString());
                            #endregion
                            // Success does not depend on whether timestamps could be set.
                            functionReturnValue = true;
                            break;
                        }
                    #endregion

                    #region --- FT ---
                    case DeviceCommands.FT_DATA_GET_FIRMWARE_VERSION:
                        {
                            // FT replies carry their payload from byte 8 up to the two CRC bytes,
                            // so the payload is Length-10 bytes; for example, a 30-byte reply
                            // gives 20.
                            FTFirmwareVersionRead firmwareVersion = new FTFirmwareVersionRead(Utilities.ByteArraySubarray(cmd.FullResponse, 8, cmd.FullResponse.Length - 2 - 8));
                            Globals.FTFirmwareVersionObject_ReadFromDevice = firmwareVersion;

                            LogFile.LogInfo($"{Globals.FTFirmwareVersionObject_ReadFromDevice}");

                            // For FETCH Of EOL Data
                            if(Globals.ValidArgumentEOL_DoProcess == true)
                            {
                                // In the EOL process, the device's firmware string is checked
                                // against the known list and compared with the firmware-version
                                // argument.
                                Globals.ValidArgumentEOL_FirmwareVersionDevice = firmwareVersion.FirmwareVersionASCII;
                                Globals.ValidArgumentEOL_FirmwareVersionDeviceIsKnown = Utilities.IsEOLProcessDataloggerFirmwareVersionArgumentValid(Globals.ValidArgumentEOL_FirmwareVersionDevice);
                                Globals.ValidArgumentEOL_FirmwareVersionArgumentMatchesDevice = Globals.ValidArgumentEOL_FirmwareVersionDevice.CompareTo(Globals.ValidArgumentEOLFirmwareVersionArgument) == 0;
                            }

                            functionReturnValue = true;
                            break;
                        }

                    case DeviceCommands.FT_DATA_GET_EVENT_LOG:
                        // The event log uses the same byte-8 payload as the other FT reads; the FT
                        // flow-log parse checks this object before setting timestamps.
                        Globals.FTEventLogObject_ReadFromDevice = new FTEventLog(Utilities.ByteArraySubarray(cmd.FullResponse, 8, cmd.FullResponse.Length - 2 - 8));

                        LogFile.LogInfo(Globals.FTEventLogObject_ReadFromDevice.ToString());

                        functionReturnValue = true;
                        break;

                    case DeviceCommands.FT_DATA_GET_FLOWDATA_LOG:
                        {
                            // Response contains total cycles since this command was last performed.
                            Globals.FTFlowLogObject_ReadFromDevice = new FTFlowLog(Utilities.ByteArraySubarray(cmd.FullResponse, 8, cmd.FullResponse.Length - 2 - 8));
                            // Both the FT settings and the event log must have been read before
                            // full processing, although only the settings supply the start time,
                            // cycle duration and K factor.
                            if (Globals.FTMeterSettingsObject_ReadFromDevice == null || Globals.FTEventLogObject_ReadFromDevice == null)
                            {
                                LogFile.LogWarning("MeterSettings must NOT BE NULL to fully process the FlowLog, FlowLog Values will only be output to a log.\n" +
                                    "This cannot be used to display charts, data, reports, or saved to a DLF file.");
                            }
                            else
                            {
                                Globals.FTFlowLogObject_ReadFromDevice.SetStartDateTime(Globals.FTMeterSettingsObject_ReadFromDevice.StartDateUTC,
                                    (int)Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds, (double)Globals.FTMeterSettingsObject_ReadFromDevice.KFactor);
                            }
                            LogFile.LogInfo(Globals.FTFlowLogObject_ReadFromDevice.ToString());

                            functionReturnValue = true;
                            break;
                        }

                    case DeviceCommands.FT_DATA_GET_METER_SETTINGS:
                        {
                            // Built with the UTC send time of this attempt, whereas the AG
                            // settings use local time.
                            FTMeterSettingsRead fSettings = new FTMeterSettingsRead(Utilities.ByteArraySubarray(cmd.FullResponse, 8, cmd.FullResponse.Length - 2 - 8), Globals.SerialCommandSentAtUTC);
                            Globals.FTMeterSettingsObject_ReadFromDevice = fSettings;

                            LogFile.LogInfo(Globals.FTMeterSettingsObject_ReadFromDevice.ToString());

                            // An invalid settings object is still stored in Globals, but the EOL
                            // capture is skipped and false is returned.
                            if (fSettings.Valid == false)
                            {
                                LogFile.LogInfo("\nSettings Are Invalid:\n");
                            }

                            #region --- Data For EOL Process ---
                            else if (Globals.ValidArgumentEOL_DoProcess == true && Globals.ValidArgumentEOL_InitialMeterDataSaved == false)
                            {
                                Globals.ValidArgumentEOL_InitialMeterNumber = Globals.FTMeterSettingsObject_ReadFromDevice.DLNText7;
                                Globals.ValidArgumentEOL_InitialMeterID = Globals.FTMeterSettingsObject_ReadFromDevice.DLIDText17;
                                Globals.ValidArgumentEOL_InitialMeterFirmwareID = Globals.FTMeterSettingsObject_ReadFromDevice.IDType2;
                                int meterTypeIDArrayPosition;
                                if (Utilities.StringArrayInvariantContainsStringInvariant(Globals.ValidArgumentEOL_InitialMeterFirmwareID, Globals.MeterTypes_ValidAll, out meterTypeIDArrayPosition, false) == true)
                                {
                                    Globals.ValidArgumentEOL_InitialMeterFirmwareIDIsValid = true;
                                }
                                Globals.ValidArgumentEOL_InitialMeterDataSaved = true;
                            }
                            #endregion

                            // Returning Valid lets SendCommand retry a settings read that parsed
                            // but was not valid; that is where its meter-settings rule applies.
                            functionReturnValue = fSettings.Valid;
                            break;
                        }

                    case DeviceCommands.FT_DATA_GET_RTC_UTC:
                        {
                            {
                                byte[] timestampBytes = null;
                                // A four-byte reply is passed whole, header included; otherwise
                                // the usual byte-8 payload is used.
                                if (cmd.FullResponse.Length == 4)
                                {
                                    timestampBytes = Utilities.ByteArrayCopy(cmd.FullResponse);
                                }
                                else
                                {
                                    timestampBytes = Utilities.ByteArraySubarray(cmd.FullResponse, 8, cmd.FullResponse.Length - 2 - 8);
                                }
                                // Both send times of this attempt are passed along with the device
                                // bytes.
                                Globals.FTRTCStatusObject_ReadFromDevice = new FTRTCStatus(Globals.SerialCommandSentAtLocal, Globals.SerialCommandSentAtUTC, timestampBytes);

                            }

                            LogFile.LogInfo(Globals.FTRTCStatusObject_ReadFromDevice.ToString());

                            functionReturnValue = true;
                            break;
                        }

                    case DeviceCommands.FT_DATA_GET_RTC_TIMESTAMP_INTERVAL:
                        {
                            // The interval read uses the same byte-8 payload as the other FT
                            // reads.
                            Globals.FTRTCIntervalObject_ReadFromDevice = new FTRTCInterval(Utilities.ByteArraySubarray(cmd.FullResponse, 8, cmd.FullResponse.Length - 2 - 8));

                            LogFile.LogInfo(Globals.FTRTCIntervalObject_ReadFromDevice.ToString());

                            functionReturnValue = true;
                            break;
                        }

                    case DeviceCommands.FT_DATA_SET_RESET_PROCESSOR:
                    case DeviceCommands.FT_DATA_SET_ERASE_EEPROM:
                    case DeviceCommands.FT_DATA_SET_RTC_TIMESTAMP_INTERVAL:
                    case DeviceCommands.FT_DATA_SET_RTC_UTC:
                    case DeviceCommands.FT_DATA_SET_METER_SETTINGS:
                    case DeviceCommands.FT_DATA_SET_CLEAR_EVENT_LOG:
                        // Set commands have nothing to decode, and their reply is only logged.
                        LogFile.LogInfo(thisMethodName, "Command: " + cmd.Command + ", Parse Response:" + Utilities.ByteArrayToHexForDisplay(cmd.FullResponse));

                        // An empty response is not a valid result
                        if (cmd.FullResponse.Length > 0)
                            functionReturnValue = true;
                        // Any non-empty reply that got this far counts as success.
                        break;

                    #endregion
                    // A command without a case shows an error dialog and returns false.
                    default:
                        Messages.ShowAndLogMessage($"{thisMethodName}: Invalid CommandBytes: {cmd.Command}", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        break;
                }
                #endregion
            }
            #region --- Catch ---
            catch (Exception ex)
            {
                // Exceptions while building the parsed objects are logged, and the method returns
                // false.
                string errorMessage = "Error Determining if " + cmd.FullResponse.Length + "-byte Response is valid for CommandBytes '" + cmd.Command + "'";
                LogFile.LogError(thisMethodName, errorMessage, ex);
            }
            #endregion --- Catch ---
            return functionReturnValue;
        }
        #endregion --- Verify ---

        #endregion --- Send/Receive ---

        
    }
}
