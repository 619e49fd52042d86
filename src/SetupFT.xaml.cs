/*
 * Runs the datalogger setup dialog for a meter: it fills read-only labels from the settings,
 * firmware and RTC objects held in Globals for the connected device type, lets the user edit the
 * meter number, meter ID and cycle time, and on save builds a settings object to write back. Most
 * input events funnel into the string-keyed PropertyChanged, which compares the new value with the
 * value read from the device, marks changed borders and ORs the result into _propertiesChanged.
 * Cycle choices go through _selectedIndex (0 to 11 for preset buttons, 12 for custom) and
 * UpdateCycleValues, which rebuilds _cycleObject for SaveCurrentValues to read. The constructor
 * must load labels and limits before resetting inputs, and in EOL mode a one-shot timer selects
 * index 0 and saves without user input.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Reflection;
using System.Text.RegularExpressions;
using Xceed.Wpf.Toolkit;

namespace FlowInspector3
{
    public partial class SetupFT
    {
        /// <summary>
        /// Chooses every branch in the file: FT_DATA and AG_NEW_DATA read and write the FT globals,
        /// AG_V2_DATA the AG globals, and any other value shows a not-implemented message. It is a
        /// public field, so changing it after construction does not reload the labels or inputs.
        /// </summary>
        public DeviceTypes DeviceType;
        /// <summary>
        /// True once any input differs from the device's value. PropertyChanged and the
        /// StopWhenFull handlers set it, only ResetAllInputsAndBackgrounds clears it, and
        /// ButtonCancel_Click reads it to decide whether to prompt.
        /// </summary>
        private bool _propertiesChanged;
        /// <summary>
        /// Cycle built from the current selection by UpdateCycleValues, whose CycleValue
        /// SaveCurrentValues passes to the settings writer. While the custom box is empty it is not
        /// rebuilt and keeps the previous cycle, but SaveCurrentValues refuses an empty custom
        /// entry before reading it.
        /// </summary>
        private FTCycle _cycleObject;
        /// <summary>
        /// Upper bound for the custom cycle entry: 8000 for FT_DATA and AG_NEW_DATA, 1092 for
        /// AG_V2_DATA, set in LoadAndDisplayDefaultValues. It is 0 until then, so it must be set
        /// before SaveCurrentValues validates or NumberValidationTextBox filters a custom value.
        /// </summary>
        private int _maxCustomCycles;
        /// <summary>
        /// Created and started only when Globals.ValidArgumentEOL_DoProcess is true; otherwise it
        /// stays null and its tick handler never runs.
        /// </summary>
        private DispatcherTimer tmrSetupEOLProcess;

        #region --- Public Properties (non-DependencyProperty) ---

        /// <summary>
        /// Starts as Cancel and becomes Yes only in SaveCurrentValues, after a valid settings
        /// object is built and just before the window closes; a window closed any other way keeps
        /// Cancel.
        /// </summary>
        public MessageBoxResult CloseResult { get; private set; } = MessageBoxResult.Cancel;

        #endregion Public Properties

        #region --- Constructor(s) ---

        /// <summary>
        /// Index of the chosen cycle: 0 to 11 match Button0 to Button11, and 12 is the custom cycle
        /// taken from textCustomCycle. It stays -1 only until ResetAllInputsAndBackgrounds sets it
        /// from the device during construction.
        /// </summary>
        private int _selectedIndex = -1;

        /// <summary>
        /// Order matters: InitializeComponent creates the named controls,
        /// LoadAndDisplayDefaultValues sets visibility, labels and _maxCustomCycles, and only then
        /// does ResetAllInputsAndBackgrounds fill the inputs and select the cycle. Any exception is
        /// logged and swallowed, so the window can still open with partly filled controls.
        /// </summary>
        public SetupFT(DeviceTypes DeviceType)
        {
            // Name of the running method from reflection, used only as the source tag in log
            // entries; the same pattern opens every handler here.
            string FunctionName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // Set first, since every later step branches on it.
                this.DeviceType = DeviceType;
                this.InitializeComponent();
                this.LoadAndDisplayDefaultValues();
                this.ResetAllInputsAndBackgrounds();

                // FT_DATA and AG_NEW_DATA share the FT title and AG_V2_DATA gets the AG title; any
                // other type keeps the XAML title and shows an error message.
                if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                {
                    Title = Globals.FTSetupWindowName;
                }
                else if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    Title = Globals.AGSetupWindowName;
                }
                else
                {
                    Messages.ShowAndLogMessage(string.Format("SetupFT Constructor: Configure 'Title' for: {0}", DeviceType), MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // If we are doing an EOL Process, start a 1 second timer that will kick off the meter programming
                if (Globals.ValidArgumentEOL_DoProcess == true)
                {
                    this.tmrSetupEOLProcess = new DispatcherTimer(); //< -- configure in constructor
                    // A DispatcherTimer raises Tick on the UI thread, so the handler can change
                    // controls and close the window directly.
                    this.tmrSetupEOLProcess.Tick += new EventHandler(dispatcherSetupEOLTimer_Tick);
                    // The constructor takes days, hours, minutes, seconds and milliseconds, so the
                    // last argument alone gives the whole interval.
                    this.tmrSetupEOLProcess.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                    this.tmrSetupEOLProcess.Start();
                }
            }
            catch (Exception ex)
            {
                // Logged only; the window object is still constructed.
                LogFile.LogError(FunctionName, "Setup Constructor, Initializing Data & UI", ex);
            }
        }

        // EOL Setup Process Event Timer Used to automatically start setup of the meter if we are doing a "Programming" (EOL) process with the meter
        private void dispatcherSetupEOLTimer_Tick(object sender, EventArgs e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Stopped first so the handler runs once: if the save below fails validation or
                // throws, the timer does not fire again and the window stays open.
                this.tmrSetupEOLProcess.Stop();

                // Rechecked at tick time; if the global flag is false by then, the tick only stops
                // the timer.
                if (Globals.ValidArgumentEOL_DoProcess == true)
                {
                    // Both globals are set before the save; nothing in this file reads them
                    // afterwards.
                    Globals.ValidArgumentEOL_SetCycleTimeSeconds = 15;
                    Globals.ValidArgumentEOL_FlowRateCyclesExpected = 1;
                    // Goes through the SelectedIndex case as a button press would: _selectedIndex
                    // becomes 0, UpdateCycleValues rebuilds _cycleObject for Button0's cycle, and
                    // because 0 is not 12 SaveCurrentValues skips the custom-entry checks.
                    this.PropertyChanged("SelectedIndex", "0");
                    // Builds and validates the settings object and, if valid, closes the window
                    // with CloseResult Yes as a manual save would, using whatever meter number and
                    // ID the reset left in the text boxes.
                    SaveCurrentValues();
                }
            }
            catch (Exception ex)
            {
                string UserMessage = "Setup EOL Process Loop Timer Event Handler";
                LogFile.LogError(FunctionName, UserMessage, ex);
            }
        }

        #endregion Constructor(s)

        #region --- Private Methods ---


        #region --- Event Handlers ---

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(FunctionName);
            try
            {
                // In EOL mode the Save button does nothing; the timer tick performs the only save.
                if (Globals.ValidArgumentEOL_DoProcess == false)
                {
                    this.SaveCurrentValues();
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, ex);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(FunctionName);
            try
            {
                // Starts true so that with no unsaved changes the window closes at once as Cancel.
                bool CancelCloseDialog = true;

                // In EOL mode this handler does nothing at all.
                if (Globals.ValidArgumentEOL_DoProcess == false)
                {
                    // With changes pending the outcome depends on the prompt: No closes as Cancel,
                    // Yes runs the save, and any other answer leaves the window open.
                    if (this._propertiesChanged)
                    {
                        CancelCloseDialog = false;
                        MessageBoxResult YesNoResult = Messages.PromptSaveUnsavedSetupFTSettings_YesNo();
                        if (YesNoResult == MessageBoxResult.No)
                        {
                            CancelCloseDialog = true;
                        }
                        else if (YesNoResult == MessageBoxResult.Yes)
                        {
                            // The save closes the window itself with CloseResult Yes when the
                            // settings are valid. CancelCloseDialog stays false here so the window
                            // is not closed a second time as Cancel, and an invalid save leaves it
                            // open with the error shown.
                            this.ButtonSave_Click(sender, e);
                        }
                    }

                    if (CancelCloseDialog == true)
                    {
                        this.CloseResult = MessageBoxResult.Cancel;
                        // Reached both when nothing had changed and when the user answered No.
                        this.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, ex);
            }
        }

        /// <summary>
        /// Command form of the reset handler, taking ExecutedRoutedEventArgs; it does the same as
        /// the Click form further down, and both are blocked in EOL mode.
        /// </summary>
        private void ButtonReset_Click(object sender, ExecutedRoutedEventArgs e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(FunctionName);
            try
            {
                // When we click Reset, always clear old properties and reset backgrounds
                if (Globals.ValidArgumentEOL_DoProcess == false)
                {
                    // Reloads the device values into the inputs, which also clears
                    // _propertiesChanged, so a later Cancel closes without a prompt.
                    this.ResetAllInputsAndBackgrounds();
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, ex);
            }
        }

        private void ButtonTime_Click(object sender, RoutedEventArgs e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(FunctionName);
            try
            {
                if (Globals.ValidArgumentEOL_DoProcess == false)
                {
                    // The cast needs the sender to be a Button; any other sender throws
                    // InvalidCastException, which is caught and logged along with the sender.
                    Button B = (Button)sender;
                    // The button's Tag carries both the property name and the value; see
                    // PropertyIndexChanged.
                    this.PropertyIndexChanged(B);
                }
            }
            catch (Exception ex)
            {
                string UserMessage = string.Format("Updating selected Meter Cycle Time value; Sender: {0}", sender);
                LogFile.LogError(FunctionName, UserMessage, ex);
            }
        }

        /// <summary>
        /// The Xceed IntegerUpDown's Name becomes the key in the string PropertyChanged switch; a
        /// name with no case there only logs "Unhandled Case".
        /// </summary>
        private void iudValue_Changed(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                IntegerUpDown t = (IntegerUpDown)sender;
                this.PropertyChanged(t);
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, "Updating selected RTC Interval Value", ex);
            }
        }

        /// <summary>
        /// Click form of the reset handler, with the same body as the command form above.
        /// </summary>
        private void ButtonReset_Click(object sender, RoutedEventArgs e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(FunctionName);
            try
            {
                // When we click Reset, always clear old properties and reset backgrounds
                if (Globals.ValidArgumentEOL_DoProcess == false)
                {
                    this.ResetAllInputsAndBackgrounds();
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, ex);
            }
        }
        #endregion Event Handlers

        // Load GUI Default Values
        private void LoadAndDisplayDefaultValues()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(FunctionName);

            try
            {
                // Meter Info
                this.SetControlsVisible();
                // Colors the expected-cycles border and, for FT types, the three RTC borders from
                // the read values; the RTC colors are assigned again below after the labels are
                // filled.
                this.InitializeReadonlyBackgrounds();


                // FT_DATA and AG_NEW_DATA read the same FT global objects and differ only in which
                // last COM port is shown.
                if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                {
                    if (DeviceType == DeviceTypes.FT_DATA)
                    {
                        Label_COMPort.Content = Globals.LastCOMPort_FT_Data;
                    }
                    if (DeviceType == DeviceTypes.AG_NEW_DATA)
                    {
                        Label_COMPort.Content = Globals.LastCOMPort_AG_V3_Data;
                    }
                    // Every value below comes from objects already read from the device into
                    // Globals; a null object throws, the catch logs it, and the later labels keep
                    // their XAML content.
                    Label_MeterType.Content = Globals.FTMeterSettingsObject_ReadFromDevice.IDType2;
                    TextBlockFirmwareVersionUnderscoreSafe.Text = Globals.FTFirmwareVersionObject_ReadFromDevice.FirmwareVersionASCII;
                    Label_StartLocal.Content = Globals.FTMeterSettingsObject_ReadFromDevice.StartDateLocal.ToString("yyyy/MM/dd h:mm:ss tt");
                    // Shows used flow records against a fixed 65536 with a truncating integer
                    // percentage: an index of 16384 gives 16384*100/65536 = 25, and 655 gives
                    // 65500/65536 = 0.
                    Label_FlowRecords.Content = string.Format("{0}/{1}  {2}% Used", Globals.FTMeterSettingsObject_ReadFromDevice.FlowLogIndex, 65536, Globals.FTMeterSettingsObject_ReadFromDevice.FlowLogIndex * 100 / 65536);
                    Label_StartUTC.Content = Globals.FTMeterSettingsObject_ReadFromDevice.StartDateUTC.ToString("yyyy/MM/dd h:mm:ss tt");
                    // Shows the remaining event space against 4095, truncated: index 0 gives 100%,
                    // 1000 gives 3095*100/4095 = 75%, and 4095 gives 0%.
                    Label_EventRecords.Content = string.Format("{0}:  {1}% Available", Globals.FTMeterSettingsObject_ReadFromDevice.EventLogIndex, ((4095 - Globals.FTMeterSettingsObject_ReadFromDevice.EventLogIndex) * 100 / 4095));
                    // The format 0.000# always shows three decimals and adds a fourth only when it
                    // is non-zero, so 1.5 shows as 1.500 and 1.23456 as 1.2346.
                    Label_KFactor.Content = Globals.FTMeterSettingsObject_ReadFromDevice.KFactor.ToString("0.000#");

                    // The sign of the variance picks the wording. For +2 the label reads "N (2
                    // 'Extra') Cycles". For -3 it passes through Math.Abs and reads "N (3
                    // 'Missing') Cycles". For 0 only the elapsed count is shown.
                    if (Globals.FTMeterSettingsObject_ReadFromDevice.ExpectedCyclesVariance > 0)
                    {
                        Label_ExpectedCycles.Content = string.Format("{0} ({1} 'Extra') Cycles", Globals.FTMeterSettingsObject_ReadFromDevice.CyclesElapsedTotal, Globals.FTMeterSettingsObject_ReadFromDevice.ExpectedCyclesVariance);
                    }
                    else if (Globals.FTMeterSettingsObject_ReadFromDevice.ExpectedCyclesVariance < 0)
                    {
                        Label_ExpectedCycles.Content = string.Format("{0} ({1} 'Missing') Cycles", Globals.FTMeterSettingsObject_ReadFromDevice.CyclesElapsedTotal, Math.Abs(Globals.FTMeterSettingsObject_ReadFromDevice.ExpectedCyclesVariance));
                    }
                    else
                    {
                        Label_ExpectedCycles.Content = string.Format("{0} Cycles", Globals.FTMeterSettingsObject_ReadFromDevice.CyclesElapsedTotal);
                    }

                    // Stop-when-full is fixed text for FT types: SetControlsVisible hides the
                    // checkbox for them, and the FT save always passes true.
                    Label_StopWhenFull.Content = "Enabled (Required)";
                    Label_WrapCount.Content = Globals.FTMeterSettingsObject_ReadFromDevice.WrapCount;

                    if (Globals.FTRTCStatusObject_ReadFromDevice.RTCRequiresSetup == true)
                    {
                        // When the RTC needs setup, its raw status bytes are shown in hex instead
                        // of a time, and the variance is blanked.
                        Label_RTCUTC.Content = "Setup Required: " + Utilities.ByteArrayToHexForDisplay(Globals.FTRTCStatusObject_ReadFromDevice.raw);
                        Label_RTCVariance.Content = "";
                    }
                    else
                    {
                        Label_RTCUTC.Content = Globals.FTRTCStatusObject_ReadFromDevice.RTCUTCConverted.ToString("yyyy/MM/dd h:mm:ss tt");
                        Label_RTCVariance.Content = Globals.FTRTCStatusObject_ReadFromDevice.RTC_UTC_Difference;
                    }

                    // The current interval is shown beside a fixed default of 24 hours; a valid FT
                    // save also sets Globals.FTRTCInterval_ToSend to 24.
                    Label_RTCInterval.Content = string.Format("{0}      Default: {1} Hours", Globals.FTRTCIntervalObject_ReadFromDevice.RTCInterval, 24);
                    // The battery status is turned into text, with its underscores shown as
                    // spaces.
                    Label_RTCBattery.Content = string.Format("{0}", Globals.FTRTCStatusObject_ReadFromDevice.RTCBatteryStatus).Replace("_", " ");

                    Border_RTCVariance.Background = Utilities.GetRTCVarianceBackgroundColor(Globals.FTRTCStatusObject_ReadFromDevice);
                    Border_RTCUTC.Background = Utilities.GetRTCUTCBackgroundColor(Globals.FTRTCStatusObject_ReadFromDevice);
                    Border_RTCBattery.Background = Utilities.GetRTCBatteryStatusBackgroundColor(Globals.FTRTCStatusObject_ReadFromDevice);

                    // Bound for the custom cycle in minutes per cycle; it also feeds the Min/Max
                    // hint label and the keystroke filter.
                    _maxCustomCycles = 8000;
                    Label_StartLocal_Label.Content = "Start, Local: ";
                    Label_StartUTC_Label.Content = "Start, UTC: ";
                    Label_FirmwareVersion_Label.Content = "FW Version: ";
                    Label_FlowRecords_Label.Content = "Logged Cycles: ";
                    Label_EventRecords_Label.Content = "Logged Events: ";
                    Label_ExpectedCycles_Label.Content = "Elapsed Cycles: ";
                    Label_CustomCycle_Label2.Content = "Minutes/Cycle";
                    Label_CustomCycle_Label3.Content = string.Format("Min=1, Max={0}", _maxCustomCycles);

                }
                else if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    // For AG_V2_DATA several labels are reused for other values and renamed below:
                    // the firmware text block shows logged cycles, the flow label shows elapsed
                    // cycles, and the UTC label shows the time part of the local start.
                    Label_COMPort.Content = Globals.LastCOMPort_AG_V2_Data;
                    Label_MeterType.Content = Globals.AGMeterSettingsObject_ReadFromDevice.IDType2;
                    TextBlockFirmwareVersionUnderscoreSafe.Text = string.Format("{0}", Globals.AGMeterSettingsObject_ReadFromDevice.CyclesLoggedTotal);
                    Label_StartLocal.Content = Utilities.FormatDateTimeAsShortDateForExport(Globals.AGMeterSettingsObject_ReadFromDevice.StartDateLocal);
                    Label_FlowRecords.Content = string.Format("{0}", Globals.AGMeterSettingsObject_ReadFromDevice.CyclesElapsedTotal);
                    Label_StartUTC.Content = Utilities.FormatDateTimeAs_hmmssAMPM_LongTimeForViewing(Globals.AGMeterSettingsObject_ReadFromDevice.StartDateLocal);
                    // Overwritten is always shown as 0 for this type.
                    Label_EventRecords.Content = "0";
                    Label_KFactor.Content = Globals.AGMeterSettingsObject_ReadFromDevice.KFactor.ToString("0.000#");

                    // Unlike the FT branch, only the variance is shown: +2 gives "2 'Extra'
                    // Cycles", -3 gives "3 'Missing' Cycles", and 0 gives None.
                    if (Globals.AGMeterSettingsObject_ReadFromDevice.ExpectedCyclesVariance > 0)
                    {
                        Label_ExpectedCycles.Content = string.Format("{0} 'Extra' Cycles", Globals.AGMeterSettingsObject_ReadFromDevice.ExpectedCyclesVariance);
                    }
                    else if (Globals.AGMeterSettingsObject_ReadFromDevice.ExpectedCyclesVariance < 0)
                    {
                        Label_ExpectedCycles.Content = string.Format("{0} 'Missing' Cycles", Math.Abs(Globals.AGMeterSettingsObject_ReadFromDevice.ExpectedCyclesVariance));
                    }
                    else
                    {
                        Label_ExpectedCycles.Content = "None";
                    }
                    Label_StopWhenFull.Content = "Enabled (Required)";
                    // The checkbox starts at the device's value. If this assignment raises its
                    // Checked or Unchecked handler, the handler adds no change, because the value
                    // equals the one read.
                    CheckBox_StopWhenFull.IsChecked = Globals.AGMeterSettingsObject_ReadFromDevice.StopWhenFull;
                    Label_WrapCount.Content = Globals.AGMeterSettingsObject_ReadFromDevice.WrapCount;

                    // The custom-cycle controls are hidden for this type, so the bound shows up
                    // only in the hidden hint label and in the checks that use it.
                    _maxCustomCycles = 1092;
                    Label_StartLocal_Label.Content = "Start Date: ";
                    Label_StartUTC_Label.Content = "Start Time: ";
                    Label_FirmwareVersion_Label.Content = "Logged Cycles: ";
                    Label_FlowRecords_Label.Content = "Elapsed Cycles: ";
                    Label_EventRecords_Label.Content = "Overwritten: ";
                    Label_ExpectedCycles_Label.Content = "Variance: ";
                    Label_CustomCycle_Label2.Content = "Minutes/Cycle";
                    Label_CustomCycle_Label3.Content = string.Format("Min=1, Max={0}", _maxCustomCycles);
                }
                else
                {
                    // Unknown device types leave every label at its XAML content and
                    // _maxCustomCycles at 0.
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, "Loading default Meter Datalogger Setup Values", ex);
            }
        }

        /// <summary>
        /// For FT types, shows the RTC rows and the fixed stop-when-full text. For AG_V2_DATA,
        /// shows the checkbox instead, hides the RTC rows, relabels Button0 to Button5, and hides
        /// buttons 6 to 11 and the custom-cycle controls, so only indexes 0 to 5 can be chosen
        /// there. Hidden keeps each control's layout space, unlike Collapsed.
        /// </summary>
        public void SetControlsVisible()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(FunctionName);
            try
            {
                if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                {
                    //StopWhenFull
                    CheckBox_StopWhenFull.Visibility = Visibility.Hidden;
                    Label_StopWhenFull.Visibility = Visibility.Visible;
                    //RTC Info
                    Label_RTCUTC_Label.Visibility = Visibility.Visible;
                    Label_RTCUTC.Visibility = Visibility.Visible;
                    Border_RTCUTC.Visibility = Visibility.Visible;
                    Border_RTCVariance.Visibility = Visibility.Visible;
                    Label_RTCVariance_Label.Visibility = Visibility.Visible;
                    Label_RTCVariance.Visibility = Visibility.Visible;
                    Label_RTCInterval_Label.Visibility = Visibility.Visible;
                    Label_RTCInterval.Visibility = Visibility.Visible;
                    Border_RTCBattery.Visibility = Visibility.Visible;
                    Label_RTCBattery_Label.Visibility = Visibility.Visible;
                    Label_RTCBattery.Visibility = Visibility.Visible;

                }
                else if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    //StopWhenFull
                    CheckBox_StopWhenFull.Visibility = Visibility.Visible;
                    Label_StopWhenFull.Visibility = Visibility.Hidden;
                    //RTC Info
                    Label_RTCUTC_Label.Visibility = Visibility.Hidden;
                    Label_RTCUTC.Visibility = Visibility.Hidden;
                    Border_RTCUTC.Visibility = Visibility.Hidden;
                    Border_RTCVariance.Visibility = Visibility.Hidden;
                    Label_RTCVariance_Label.Visibility = Visibility.Hidden;
                    Label_RTCVariance.Visibility = Visibility.Hidden;
                    Label_RTCInterval_Label.Visibility = Visibility.Hidden;
                    Label_RTCInterval.Visibility = Visibility.Hidden;
                    Border_RTCBattery.Visibility = Visibility.Hidden;
                    Label_RTCBattery_Label.Visibility = Visibility.Hidden;
                    Label_RTCBattery.Visibility = Visibility.Hidden;

                    // Cycle/Period Buttons / Fields
                    Button0.Content = "15 Seconds";
                    Button1.Content = "1 Minute";
                    Button2.Content = "2 Minutes";
                    Button3.Content = "4 Minutes";
                    Button4.Content = "8 Minutes";
                    Button5.Content = "16 Minutes";
                    // These controls are hidden rather than removed, so HighlightSelectedCycle and
                    // ResetCycleBackgrounds can still address them.
                    Button6.Visibility = Visibility.Hidden;
                    Button7.Visibility = Visibility.Hidden;
                    Button8.Visibility = Visibility.Hidden;
                    Button9.Visibility = Visibility.Hidden;
                    Button10.Visibility = Visibility.Hidden;
                    Button11.Visibility = Visibility.Hidden;
                    ButtonCustomCycle.Visibility = Visibility.Hidden;
                    grid6.Visibility = Visibility.Hidden;
                    grid7.Visibility = Visibility.Hidden;
                    grid8.Visibility = Visibility.Hidden;
                    grid9.Visibility = Visibility.Hidden;
                    grid10.Visibility = Visibility.Hidden;
                    grid11.Visibility = Visibility.Hidden;
                    gridCustomCycle.Visibility = Visibility.Hidden;
                    Label_CustomCycle_Label.Visibility = Visibility.Hidden;
                    gridCustomCyclePeriod.Visibility = Visibility.Hidden;
                    textCustomCycle.Visibility = Visibility.Hidden;
                    Label_CustomCycle_Label2.Visibility = Visibility.Hidden;
                    Label_CustomCycle_Label3.Visibility = Visibility.Hidden;
                }
                else
                {
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, string.Format("Configuring Display for DeviceType: {0}", DeviceType), ex);
            }
        }

        /// <summary>
        /// Validates the custom entry when index 12 is selected, then builds the settings object
        /// for the device type and closes with Yes if it reports Valid. Any failed check leaves the
        /// window open.
        /// </summary>
        private void SaveCurrentValues()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(FunctionName);
            try
            {
                bool SaveProceed = false;

                // See if Custom Cycle has valid entry, if so proceed with the save
                if (this._selectedIndex == 12)
                {
                    // The checks run in order, and a value fails at the first one that applies.
                    // With a maximum of 8000, an empty box fails the first, "abc" the second, "0"
                    // the third and "9000" the fourth, while "45" passes.
                    if (textCustomCycle.Text.Length == 0)
                    {
                        // Each failure logs at info level, marks the custom label and the period
                        // grid as errors, and leaves SaveProceed false, so nothing is built and
                        // the window stays open.
                        LogFile.LogInfo(FunctionName, "Custom Cycle Time Selected and No Cycle Entered..");
                        Utilities.UpdateErrorLabel(Label_CustomCycle_Label);
                        Utilities.UpdateErrorUniformGrid(gridCustomCyclePeriod);
                    }
                    else if (Utilities.IsNumeric(textCustomCycle.Text) == false)
                    {
                        LogFile.LogInfo(FunctionName, "Custom Cycle Time Selected and Cycle Entered is Non-Numeric..");
                        Utilities.UpdateErrorLabel(Label_CustomCycle_Label);
                        Utilities.UpdateErrorUniformGrid(gridCustomCyclePeriod);
                    }
                    else if (Utilities.ReturnValidInt(textCustomCycle.Text) == 0)
                    {
                        LogFile.LogInfo(FunctionName, "Custom Cycle Time Selected and Cycle Entered is 0..");
                        Utilities.UpdateErrorLabel(Label_CustomCycle_Label);
                        Utilities.UpdateErrorUniformGrid(gridCustomCyclePeriod);
                    }
                    else if (Utilities.ReturnValidInt(textCustomCycle.Text) > _maxCustomCycles)
                    {
                        LogFile.LogInfo(FunctionName, string.Format("Custom Cycle Time Selected and Cycle Entered > Maximum Allowed, Maximum: {0}", _maxCustomCycles));
                        Utilities.UpdateErrorLabel(Label_CustomCycle_Label);
                        Utilities.UpdateErrorUniformGrid(gridCustomCyclePeriod);
                    }
                    else
                    {
                        SaveProceed = true;
                    }
                }
                else
                {
                    // Preset cycles need no check here, since _cycleObject was already rebuilt
                    // from the button's index.
                    SaveProceed = true;
                }

                // If the data is valid, proceed with the save (go ahead and save, then let Validator logic check later)
                if (SaveProceed == true)
                {
                    // Create a meter datalogger settings writer, set datetime to System's current Datetime
                    if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                    {
                        // Both FT_DATA and AG_NEW_DATA build the writer as FT_DATA, stamped with
                        // the current UTC time, and always pass true for stop-when-full.
                        Globals.FTMeterSettingsObject_ToSend = new FTMeterSettingsWrite(DeviceTypes.FT_DATA, DateTime.UtcNow, textMeterNum7.Text.ToString(), textMeterID17.Text.ToString(), this._cycleObject.CycleValue, true);

                        LogFile.LogInfo(FunctionName, string.Format("Saving FTMeterSettings to Write: {0}", Globals.FTMeterSettingsObject_ToSend));

                        // If resulting meter settings are Valid, close with a Yes result
                        if (Globals.FTMeterSettingsObject_ToSend.Valid == true)
                        {
                            // Set only after a valid result, so a rejected save leaves the
                            // interval global untouched.
                            Globals.FTRTCInterval_ToSend = 24;
                            this.CloseResult = MessageBoxResult.Yes;
                            // CloseResult is set before Close, so whatever reads it after the
                            // window closes sees Yes.
                            this.Close();
                        }
                        else
                        {
                            // After the error message the window stays open with the inputs as
                            // they were.
                            Messages.ShowAndLogMessage(FunctionName + ": Error Creating Meter Datalogger Meter Settings to Write\n\nCannot Continue", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else if (DeviceType == DeviceTypes.AG_V2_DATA)
                    {
                        // AG_V2_DATA stamps local time rather than UTC and takes stop-when-full
                        // from the checkbox; comparing IsChecked to true turns an indeterminate
                        // (null) state into false.
                        Globals.AGMeterSettingsObject_ToSend = new FTMeterSettingsWrite(DeviceType, DateTime.Now, textMeterNum7.Text.ToString(), textMeterID17.Text.ToString(), this._cycleObject.CycleValue, CheckBox_StopWhenFull.IsChecked == true);

                        LogFile.LogInfo(FunctionName, string.Format("Saving AGMeterSettings to Write: {0}", Globals.AGMeterSettingsObject_ToSend));

                        // If resulting meter settings are Valid, close with a Yes result
                        if (Globals.AGMeterSettingsObject_ToSend.Valid == true)
                        {
                            // No RTC interval global is set for this type.
                            this.CloseResult = MessageBoxResult.Yes;
                            this.Close();
                        }
                        else
                        {
                            Messages.ShowAndLogMessage(FunctionName + ": Error Creating Meter Datalogger Meter Settings to Write\n\nCannot Continue", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, "Saving Current Meter Datalogger Setup Values Prior to Seding Commands to Initialize Datalogging", ex);
            }
        }

        /// <summary>
        /// Every edit goes to the textCustomCycle case, which only recomputes the cycle display.
        /// That case never sets the local change flag, so edits to the custom text alone do not
        /// mark the dialog as changed.
        /// </summary>
        private void textCustomCycle_TextChanged(object sender, TextChangedEventArgs e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                this.PropertyChanged(textCustomCycle);
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, "Updating Custom Cycle Periods", ex);
            }
        }

        /// <summary>
        /// Preview handler that filters keystrokes before they reach the box: setting e.Handled to
        /// true drops the typed text.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
                // Any character other than 0 to 9 matches, so letters, signs, spaces and decimal
                // points are all rejected.
                e.Handled = regex.IsMatch(e.Text);
                if (e.Handled == false)
                {
                    TextBox Textbox = (TextBox)sender;
                    // Selected text is cut first, so the length check below sees the text without
                    // the selection; Cut also places that text on the clipboard.
                    if (Textbox.SelectedText.Length > 0)
                    {
                        Textbox.Cut();
                    }

                    // The check appends the typed text to the end of the current text. With a
                    // maximum of 8000, "800" plus "1" gives 8001 and is rejected, while "800" plus
                    // "0" gives 8000 and is accepted.
                    if (Textbox.Name == "textCustomCycle" && (Utilities.ReturnValidInt(Textbox.Text + e.Text) > _maxCustomCycles))
                    {
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, ex);
            }
        }

        /// <summary>
        /// Each edit compares the meter number with the device's DLNText7 and highlights
        /// Border_MeterNum7 while they differ.
        /// </summary>
        private void textMeterNum7_TextChanged(object sender, TextChangedEventArgs e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                this.PropertyChanged(textMeterNum7);
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, "Updating Meter Number[7]", ex);
            }
        }

        /// <summary>
        /// Each edit compares the meter ID with the device's DLIDText17 and highlights
        /// Border_MeterID17 while they differ.
        /// </summary>
        private void textMeterID17_TextChanged(object sender, TextChangedEventArgs e)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                this.PropertyChanged(textMeterID17);
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, "Updating Meter ID[17]", ex);
            }
        }

        /// <summary>
        /// Puts the inputs back to the values read from the device, then resets borders and cycle
        /// labels and clears the change flag.
        /// </summary>
        private void ResetAllInputsAndBackgrounds()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(FunctionName);
            try
            {
                if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                {
                    this.textMeterNum7.Text = Globals.FTMeterSettingsObject_ReadFromDevice.DLNText7;
                    this.textMeterID17.Text = Globals.FTMeterSettingsObject_ReadFromDevice.DLIDText17;
                    // Used when the device returned no cycle object.
                    this._selectedIndex = 0;
                    if (Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject != null)
                    {
                        // FT types keep the index in ControlIndex_New; the AG branch below uses
                        // ControlIndex_Old.
                        this._selectedIndex = Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject.ControlIndex_New;
                    }
                }
                else if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    this.textMeterNum7.Text = Globals.AGMeterSettingsObject_ReadFromDevice.DLNText7;
                    this.textMeterID17.Text = Globals.AGMeterSettingsObject_ReadFromDevice.DLIDText17;
                    this._selectedIndex = 0;
                    if (Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject != null)
                    {
                        this._selectedIndex = Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.ControlIndex_Old;
                    }
                }
                else
                {
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                }
                // Borders are cleared first, then UpdateCycleValues rebuilds _cycleObject and
                // highlights the chosen cycle.
                this.InitializeInputBackgrounds();
                this.UpdateCycleValues();
                if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                {
                    if (this._selectedIndex == 12)
                    {
                        // Fills the custom box in minutes by integer division: 600 seconds gives
                        // 10, and 90 seconds gives 1. Setting the text raises TextChanged, and
                        // through textCustomCycle_TextChanged the cycle is rebuilt from this
                        // value.
                        this.textCustomCycle.Text = string.Format("{0}", Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds / 60);
                    }
                }
                else if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    if (this._selectedIndex == 12)
                    {
                        // The AG_V2_DATA custom value divides by 15 instead, so 600 seconds gives
                        // 40.
                        this.textCustomCycle.Text = string.Format("{0}", Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds / 15);
                    }
                }
                else
                {
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                }

                // Cleared last, so that edits made before the reset, and any flag raised by the
                // TextChanged events of the assignments above, no longer count as unsaved.
                this._propertiesChanged = false;
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, "Resetting initial Meter Datalogger Setup Input Controls", ex);
            }
        }

        /// <summary>
        /// Rebuilds _cycleObject and the two duration labels from _selectedIndex, and for index 12
        /// also from the custom text, then highlights the selection again.
        /// </summary>
        private void UpdateCycleValues()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Every cycle border is cleared first, so only the new selection ends up
                // highlighted.
                this.ResetCycleBackgrounds();
                byte[] cycleTimeBytes = new byte[] { };
                ushort cycleTimeInput = 0;

                // See if Custom cycle selected, if not, proceed setting from the selected button vs. producing cycle duration from textbox
                if (this._selectedIndex == 12)
                {
                    textCustomCycle.IsEnabled = true;
                    // An empty custom entry blanks both labels and leaves _cycleObject as the
                    // previous cycle.
                    if (textCustomCycle.Text.Length == 0)
                    {
                        this.Label_CycleDuration.Content = "";
                        this.Label_CycleStorageDuration.Content = "";
                    }
                    else
                    {
                        // Use the value entered for the custom cycle time, (multiplied by 4 for 15 second intervals)
                        cycleTimeInput = (ushort)(4 * Utilities.ReturnValidUShort(textCustomCycle.Text));
                        cycleTimeBytes = Utilities.SelectedNewCycleIndexToByteArray(_selectedIndex, cycleTimeInput);
                        this._cycleObject = new FTCycle(cycleTimeBytes);
                        LogFile.LogInfo(FunctionName, string.Format("CycleTimeHex: {0} : {1}", _cycleObject.CycleValue, _cycleObject.HexDisplay));
                        this.Label_CycleDuration.Content = _cycleObject.CycleDuration;
                        this.Label_CycleStorageDuration.Content = _cycleObject.StorageDuration;
                    }
                }
                else
                {
                    if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                    {
                        // FT types use the new-index mapping with a custom value of 0, and
                        // AG_V2_DATA uses the old-index mapping, matching the ControlIndex_New and
                        // ControlIndex_Old split elsewhere.
                        cycleTimeBytes = Utilities.SelectedNewCycleIndexToByteArray(_selectedIndex, 0);
                    }
                    else if (DeviceType == DeviceTypes.AG_V2_DATA)
                    {
                        cycleTimeBytes = Utilities.SelectedOldCycleIndexToByteArray(_selectedIndex);
                    }
                    else
                    {
                        Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                    }
                    // For an unknown device type, cycleTimeBytes stays an empty array and is still
                    // passed to FTCycle.
                    this._cycleObject = new FTCycle(cycleTimeBytes);
                    LogFile.LogInfo(FunctionName, string.Format("CycleTimeHex: {0} : {1}", _cycleObject.CycleValue, _cycleObject.HexDisplay));
                    this.Label_CycleDuration.Content = _cycleObject.CycleDuration;
                    this.Label_CycleStorageDuration.Content = _cycleObject.StorageDuration;
                    // The custom box is editable only while index 12 is selected.
                    textCustomCycle.IsEnabled = false;
                }

                // Highlights the chosen control and, if the selection differs from the device's
                // cycle, the two duration borders.
                this.HighlightSelectedCycle(this._selectedIndex);
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, "Updating Cycle Display values based on selected Cycle Time", ex);
            }
        }

        /// <summary>
        /// Colors the read-only borders from the device values: the expected-cycles border for
        /// every known type, plus the three RTC borders for FT types. The color choice lives in
        /// Utilities.
        /// </summary>
        private void InitializeReadonlyBackgrounds()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                {
                    this.Border_ExpectedCycles.Background = Utilities.GetMeterSettingsExpectedCyclesBackgroundColor(Globals.FTMeterSettingsObject_ReadFromDevice.ExpectedCyclesVariance);
                    this.Border_RTCVariance.Background = Utilities.GetRTCVarianceBackgroundColor(Globals.FTRTCStatusObject_ReadFromDevice);
                    this.Border_RTCUTC.Background = Utilities.GetRTCUTCBackgroundColor(Globals.FTRTCStatusObject_ReadFromDevice);
                    this.Border_RTCBattery.Background = Utilities.GetRTCBatteryStatusBackgroundColor(Globals.FTRTCStatusObject_ReadFromDevice);
                }
                else if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    // The AG variance is cast to int for the shared color helper.
                    this.Border_ExpectedCycles.Background = Utilities.GetMeterSettingsExpectedCyclesBackgroundColor((int)Globals.AGMeterSettingsObject_ReadFromDevice.ExpectedCyclesVariance);
                }
                else
                {
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                }

            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, ex);
            }
        }

        /// <summary>
        /// Clears the changed marks on the meter number and ID borders, then on every cycle
        /// control.
        /// </summary>
        private void InitializeInputBackgrounds()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Meter / DL Settings
                Utilities.UpdateChangedBorderBorder(Border_MeterNum7, false);
                Utilities.UpdateChangedBorderBorder(Border_MeterID17, false);

                this.ResetCycleBackgrounds();
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, ex);
            }
        }

        /// <summary>
        /// Unmarks both duration borders and every cycle grid, button and custom-cycle label,
        /// including those hidden for AG_V2_DATA, so no stale highlight remains when the selection
        /// changes.
        /// </summary>
        private void ResetCycleBackgrounds()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Cycle Duration
                Utilities.UpdateChangedBorderBorder(Border_CycleDuration, false);
                Utilities.UpdateChangedBorderBorder(Border_CycleStorageDuration, false);

                Utilities.UpdateChangedUniformGridBorder(grid0, false);
                Utilities.UpdateChangedUniformGridBorder(grid1, false);
                Utilities.UpdateChangedUniformGridBorder(grid2, false);
                Utilities.UpdateChangedUniformGridBorder(grid3, false);
                Utilities.UpdateChangedUniformGridBorder(grid4, false);
                Utilities.UpdateChangedUniformGridBorder(grid5, false);
                Utilities.UpdateChangedUniformGridBorder(grid6, false);
                Utilities.UpdateChangedUniformGridBorder(grid7, false);
                Utilities.UpdateChangedUniformGridBorder(grid8, false);
                Utilities.UpdateChangedUniformGridBorder(grid9, false);
                Utilities.UpdateChangedUniformGridBorder(grid10, false);
                Utilities.UpdateChangedUniformGridBorder(grid11, false);
                Utilities.UpdateChangedUniformGridBorder(gridCustomCycle, false);

                Utilities.UpdateChangedButtonBorder(Button0, false);
                Utilities.UpdateChangedButtonBorder(Button1, false);
                Utilities.UpdateChangedButtonBorder(Button2, false);
                Utilities.UpdateChangedButtonBorder(Button3, false);
                Utilities.UpdateChangedButtonBorder(Button4, false);
                Utilities.UpdateChangedButtonBorder(Button5, false);
                Utilities.UpdateChangedButtonBorder(Button6, false);
                Utilities.UpdateChangedButtonBorder(Button7, false);
                Utilities.UpdateChangedButtonBorder(Button8, false);
                Utilities.UpdateChangedButtonBorder(Button9, false);
                Utilities.UpdateChangedButtonBorder(Button10, false);
                Utilities.UpdateChangedButtonBorder(Button11, false);
                Utilities.UpdateChangedButtonBorder(ButtonCustomCycle, false);
                Utilities.UpdateChangedLabelBorder(Label_CustomCycle_Label, false);

                // Custom Cycle
                Utilities.UpdateChangedUniformGridBorder(gridCustomCyclePeriod, false);
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, ex);
            }
        }

        #region --- Background updating logic ---
        /// <summary>
        /// An empty IntegerUpDown (null Value) is ignored, so clearing it records nothing.
        /// </summary>
        private void PropertyChanged(IntegerUpDown c)
        {
            if (c.Value.HasValue)
            {
                this.PropertyChanged(c.Name, string.Format("{0}", c.Value));
            }
        }

        private void PropertyChanged(TextBox t)
        {
            // The TextBox's Name selects the case: textMeterNum7, textMeterID17 and
            // textCustomCycle have cases, and any other name is only logged.
            this.PropertyChanged(t.Name, t.Text);
        }

        private void PropertyIndexChanged(Button B)
        {
            // The Tag text is split on commas, with element 0 as the property name and element 1
            // as the value, so a Tag such as "SelectedIndex,3" selects index 3. A Tag without a
            // comma makes element 1 out of range and throws, which the caller logs.
            string[] CycleTime = B.Tag.ToString().Split(',');
            this.PropertyChanged(CycleTime[0], CycleTime[1]);
        }

        /// <summary>
        /// Central change handler: compares the value with what the device returned, records
        /// whether it differs and, for the text inputs, marks the matching border. Unknown device
        /// types return before the flag or any border is touched.
        /// </summary>
        private void PropertyChanged(string Name, string Value)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            bool PropertyChanged = false;
            Border PropertyBorder = null;

            // Update the Border for the changed property value
            switch (Name)
            {
                case "textMeterNum7":

                    if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                    {
                        // A null device value counts as empty: null against "" is unchanged, and
                        // null against "12" is a change.
                        PropertyChanged = (Value != (Globals.FTMeterSettingsObject_ReadFromDevice.DLNText7 ?? "") ? true : false);
                    }
                    else if (DeviceType == DeviceTypes.AG_V2_DATA)
                    {
                        PropertyChanged = (Value != (Globals.AGMeterSettingsObject_ReadFromDevice.DLNText7 ?? "") ? true : false);
                    }
                    else
                    {
                        Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                        return;
                    }

                    PropertyBorder = this.Border_MeterNum7;
                    break;

                case "textMeterID17":
                    if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                    {
                        PropertyChanged = (Value != (Globals.FTMeterSettingsObject_ReadFromDevice.DLIDText17 ?? "") ? true : false);
                    }
                    else if (DeviceType == DeviceTypes.AG_V2_DATA)
                    {
                        PropertyChanged = (Value != (Globals.AGMeterSettingsObject_ReadFromDevice.DLIDText17 ?? "") ? true : false);
                    }
                    else
                    {
                        Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                        return;
                    }
                    PropertyBorder = this.Border_MeterID17;
                    break;

                case "SelectedIndex":
                    if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                    {
                        // With no cycle read from the device, any selection counts as a change.
                        if (Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject == null)
                        {
                            PropertyChanged = true;
                        }
                        else
                        {
                            // Compared as strings: a Value of "3" against a read index of 3 is
                            // unchanged, and anything else is a change.
                            PropertyChanged = (Value != string.Format("{0}", Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject.ControlIndex_New) ? true : false);
                        }
                    }
                    else if (DeviceType == DeviceTypes.AG_V2_DATA)
                    {
                        if (Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject == null)
                        {
                            PropertyChanged = true;
                        }
                        else
                        {
                            PropertyChanged = (Value != string.Format("{0}", Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.ControlIndex_Old) ? true : false);
                        }
                    }
                    else
                    {
                        Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                        return;
                    }

                    // No border is set here, since cycle highlighting is done by UpdateCycleValues
                    // through HighlightSelectedCycle.
                    PropertyBorder = null;
                    // Parsed and stored before UpdateCycleValues, which reads _selectedIndex.
                    this._selectedIndex = Utilities.ReturnValidInt(Value);
                    this.UpdateCycleValues();
                    break;

                case "textCustomCycle":
                    // Only the cycle display is refreshed; the local flag stays false for this
                    // case.
                    UpdateCycleValues();
                    break;

                default:
                    // Unmatched names reach the steps below with the flag false and no border, so
                    // they neither set _propertiesChanged nor change any highlight.
                    LogFile.LogErrorNoException(FunctionName, "Unhandled Case: " + Name);
                    break;
            }

            // A change is added to the earlier ones, so a later edit never clears it; only a
            // reset does. The Cancel prompt reads only this flag.
            this._propertiesChanged = this._propertiesChanged || PropertyChanged;

            // If there is a property border available, highlight / remove highlight
            if (PropertyBorder != null)
            {
                // The border shows only the latest comparison, so it can return to normal while
                // _propertiesChanged stays true.
                Utilities.UpdateChangedBorderBorder(PropertyBorder, PropertyChanged);
            }
        }

        // HighlightSelectedCycle handles highlightlng based on the cycle.
        private void HighlightSelectedCycle(int SelectedCycleIndex)
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Marks the one control matching the index; indexes outside 0 to 12, such as the
                // initial -1, only log a warning.
                switch (SelectedCycleIndex)
                {
                    case 0:
                        Utilities.UpdateChangedButtonBorder(Button0, true);
                        break;

                    case 1:
                        Utilities.UpdateChangedButtonBorder(Button1, true);
                        break;

                    case 2:
                        Utilities.UpdateChangedButtonBorder(Button2, true);
                        break;

                    case 3:
                        Utilities.UpdateChangedButtonBorder(Button3, true);
                        break;

                    case 4:
                        Utilities.UpdateChangedButtonBorder(Button4, true);
                        break;

                    case 5:
                        Utilities.UpdateChangedButtonBorder(Button5, true);
                        break;

                    case 6:
                        Utilities.UpdateChangedButtonBorder(Button6, true);
                        break;

                    case 7:
                        Utilities.UpdateChangedButtonBorder(Button7, true);
                        break;

                    case 8:
                        Utilities.UpdateChangedButtonBorder(Button8, true);
                        break;

                    case 9:
                        Utilities.UpdateChangedButtonBorder(Button9, true);
                        break;

                    case 10:
                        Utilities.UpdateChangedButtonBorder(Button10, true);
                        break;

                    case 11:
                        Utilities.UpdateChangedButtonBorder(Button11, true);
                        break;

                    // Custom Cycle
                    case 12:
                        // The custom choice also marks its label and the period grid.
                        Utilities.UpdateChangedButtonBorder(ButtonCustomCycle, true);
                        Utilities.UpdateChangedLabelBorder(Label_CustomCycle_Label, true);
                        Utilities.UpdateChangedUniformGridBorder(gridCustomCyclePeriod, true);

                        break;

                    default:
                        LogFile.LogWarning(FunctionName, string.Format("Unknown Selected Cycle by Index: '{0}'", SelectedCycleIndex));
                        break;
                }

                // The duration borders are marked when nothing was read or when the selection
                // differs from the device's index; when they match, they stay as
                // ResetCycleBackgrounds left them.
                if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
                {
                    if (Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject == null)
                    {
                        Utilities.UpdateChangedBorderBorder(Border_CycleDuration, true);
                        Utilities.UpdateChangedBorderBorder(Border_CycleStorageDuration, true);
                    }
                    else if (this._selectedIndex != Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject.ControlIndex_New)
                    {
                        Utilities.UpdateChangedBorderBorder(Border_CycleDuration, true);
                        Utilities.UpdateChangedBorderBorder(Border_CycleStorageDuration, true);
                    }
                }
                else if (DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    if (Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject == null)
                    {
                        Utilities.UpdateChangedBorderBorder(Border_CycleDuration, true);
                        Utilities.UpdateChangedBorderBorder(Border_CycleStorageDuration, true);
                    }
                    else if (this._selectedIndex != Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.ControlIndex_Old)
                    {
                        Utilities.UpdateChangedBorderBorder(Border_CycleDuration, true);
                        Utilities.UpdateChangedBorderBorder(Border_CycleStorageDuration, true);
                    }
                }
                else
                {
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(FunctionName, string.Format("Determining Border for selected Index: {0}", SelectedCycleIndex), ex);
            }
        }
        #endregion
        #endregion Private Methods

        // The box is shown for the AG logger without RTC only; a change from the value read from
        // the logger counts as unsaved, as the other inputs' changes do.
        private void StopWhenFull_Checked(object sender, RoutedEventArgs e)
        {
            // Checking adds a change only when the device had it off, that is, when the read value
            // is false.
            this._propertiesChanged = this._propertiesChanged || !Globals.AGMeterSettingsObject_ReadFromDevice.StopWhenFull;
        }

        private void StopWhenFull_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking adds a change only when the device had it on; checking it again
            // afterwards does not clear the flag.
            this._propertiesChanged = this._propertiesChanged || Globals.AGMeterSettingsObject_ReadFromDevice.StopWhenFull;
        }
    }
}
