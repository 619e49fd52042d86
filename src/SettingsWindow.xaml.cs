/*
 * Implements a WPF settings dialog that edits static Globals settings through tabbed groups of
 * inputs, or only the three unit choices when opened on the Units tab. The constructor fills the
 * combo boxes, writes the default-value labels, loads every input from Globals and shows one tab,
 * while _initializing keeps the resulting control events from counting as edits. Each later edit
 * reaches PropertyChanged(string, string), which compares the new value with Globals, marks or
 * clears that row's border and sets _propertiesChanged. Save copies the inputs into Globals and
 * closes with CloseResult OK, Cancel prompts when something changed, Reset reloads from Globals,
 * and Default writes defaults into Globals and reloads.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OxyPlot;

namespace FlowInspector3
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Keeps track of which 'Tab' is currently being displayed
        /// </summary>
        private SettingsTabSelected _activeTab;

        #region Internal parameters to be processed when available

        /// <summary>
        /// Becomes true in PropertyChanged when any input differs from its Globals value. It is
        /// cleared only by ResetAllInputsFromGlobalCurrent and SaveAllParameters, not by changing
        /// an input back. Once it is set, DoCancel prompts even if every value matches Globals
        /// again.
        /// </summary>
        private bool _propertiesChanged = false;
        /// <summary>
        /// True when the window was opened on the UNITS tab. SetupUnitsOnly then hides the other
        /// tab buttons, ApplyAndReloadDefaultValues skips its confirmation prompt, and
        /// SetGlobalsToDefault stops after the three unit indices, so every other setting keeps its
        /// value.
        /// </summary>
        private bool _unitsOnly = false;

        #endregion Internal parameters to be processed when available

        #region Initialization

        /// <summary>
        /// True only while the constructor runs. Adding combo box items, setting selections and
        /// setting checkbox states raise SelectionChanged, Checked and Unchecked. PropertyChanged
        /// returns at once while this is set, so loading the stored values neither marks borders
        /// nor sets _propertiesChanged.
        /// </summary>
        private bool _initializing = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsWindow"/> class
        /// </summary>
        /// <param name="StartupTab">The Tab to show first</param>
        public SettingsWindow(SettingsTabSelected StartupTab = SettingsTabSelected.GRAPH)
        {
            // Set before any control is built or filled, so any selection or check event raised
            // during construction is ignored by PropertyChanged.
            this._initializing = true;

            // NOTE: The Default StartupTab is to show the 'GRAPH' Settings Tab
            InitializeComponent();

            // Show only the 'Units' Tab, if started on the 'Units' Tab
            this._unitsOnly = (StartupTab == SettingsTabSelected.UNITS);

            // Only GRAPH gets the settings title. Every other startup tab, including DATA,
            // COMMUNICATIONS and DEBUG, gets the units title, although only UNITS turns on
            // units-only mode.
            if (StartupTab == SettingsTabSelected.GRAPH)
            {
                this.Title = Globals.SettingsWindowTitle;
            }
            else
            {
                this.Title = Globals.UnitsWindowTitle;
            }

            // All content starts collapsed, so ShowSelectedTabContent below only has to make one
            // group visible. SetupUnitsOnly then hides the tab buttons that units-only mode does
            // not offer.
            this.HideAllTabContent();
            this.SetupUnitsOnly();

            // NOTE:  This has to be called prior to DisplayDefaults()
            this.PopulateComboBoxes();
            this.DisplayDefaults();
            // Loads every input from Globals, and it needs the items added by PopulateComboBoxes:
            // sizes are selected by matching item text and the other lists by position, so an
            // empty list leaves the selection unset. It also copies the three remembered unit
            // indices that SetSelectedUnitsBackgrounds highlights.
            this.ResetAllInputsFromGlobalCurrent();

            this.ShowSelectedTabContent(StartupTab);
            // Disabled expert-only inputs still show the values loaded above. SaveAllParameters
            // reads every control regardless of IsEnabled, so their values are still written back
            // on save.
            this.ConfigureForExpertMode();
            // From here on, every selection or check change is treated by PropertyChanged as a
            // user edit.
            this._initializing = false;
        }

        #endregion Initialization

        /// <summary>
        /// Tells the caller how the window ended. It stays Cancel unless DoSave ran, which sets OK
        /// just before closing; the private setter means only this class changes it.
        /// </summary>
        public MessageBoxResult CloseResult { get; private set; } = MessageBoxResult.Cancel;

        /// <summary>
        /// Unit choices live in these fields rather than in a control.
        /// ResetAllInputsFromGlobalCurrent copies them from Globals, unit button clicks overwrite
        /// them through PropertyChanged, SetSelectedUnitsBackgrounds highlights the matching
        /// buttons and SaveAllParameters writes them back. The value -1 lasts only until the
        /// constructor's reload, and SetSelectedUnitsBackgrounds skips a group whose index is -1.
        /// </summary>
        private int _selectedFlowIndex = -1;
        private int _selectedTimeIndex = -1;
        private int _selectedTotalIndex = -1;

        #region Installation & Removal

        /// <summary>
        /// Save copies every input into Globals and closes. Reset discards unsaved edits by
        /// reloading from Globals. Default writes the hard-coded defaults into Globals, after a
        /// confirmation unless the window is in units-only mode.
        /// </summary>
        private void ButtonSave_Click(object sender, RoutedEventArgs e) { this.DoSave(); }

        private void ButtonReset_Click(object sender, RoutedEventArgs e) { this.DoReset(); }

        private void ButtonDefault_Click(object sender, RoutedEventArgs e) { this.ApplyAndReloadDefaultValues(); }

        /// <summary>
        /// Because the flag is a local, a Cancel answer to the save prompt has no effect beyond
        /// leaving the window open; DoCancel then neither saves nor closes.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            bool tmpbool = false;
            this.DoCancel(ref tmpbool);
        }

        /// <summary>
        /// These overloads take ExecutedRoutedEventArgs, the argument type of a command's Executed
        /// handler, and run the same actions as the Click handlers above. A bound command and a
        /// button click therefore behave the same.
        /// </summary>
        private void ButtonSave_Click(object sender, ExecutedRoutedEventArgs e) { this.DoSave(); }

        private void ButtonCancel_Click(object sender, ExecutedRoutedEventArgs e)
        {
            bool tmpbool = false;
            this.DoCancel(ref tmpbool);
        }

        private void ButtonReset_Click(object sender, ExecutedRoutedEventArgs e) { this.DoReset(); }

        private void ButtonDefault_Click(object sender, ExecutedRoutedEventArgs e) { this.ApplyAndReloadDefaultValues(); }

        /// <summary>
        /// Each tab button hides all content first and then shows one group, because
        /// ShowSelectedTabContent does not hide the previous group by itself. Skipping the hide
        /// would leave two groups visible at once.
        /// </summary>
        private void ButtonGraph_Click(object sender, RoutedEventArgs e)
        {
            this.HideAllTabContent();
            this.ShowSelectedTabContent(SettingsTabSelected.GRAPH);
        }

        private void ButtonData_Click(object sender, RoutedEventArgs e)
        {
            this.HideAllTabContent();
            this.ShowSelectedTabContent(SettingsTabSelected.DATA);
        }

        /// <summary>
        /// DEBUG has no case in ShowSelectedTabContent, so after this click every group stays
        /// hidden and a warning is logged.
        /// </summary>
        private void ButtonDebugging_Click(object sender, RoutedEventArgs e)
        {
            this.HideAllTabContent();
            this.ShowSelectedTabContent(SettingsTabSelected.DEBUG);
        }

        /// <summary>
        /// Switching tabs neither saves nor clears anything. Edits on a hidden tab stay in their
        /// controls and are still saved, reset or prompted for along with the rest.
        /// </summary>
        private void ButtonCommunications_Click(object sender, RoutedEventArgs e)
        {
            this.HideAllTabContent();
            this.ShowSelectedTabContent(SettingsTabSelected.COMMUNICATIONS);
        }

        private void ButtonUnits_Click(object sender, RoutedEventArgs e)
        {
            this.HideAllTabContent();
            this.ShowSelectedTabContent(SettingsTabSelected.UNITS);
        }

        /// <summary>
        /// Reset all Inputs to their Global`'Current' Values when the 'Reset' Button is Clicked.
        /// That is, any unsaved changes are removed.
        /// </summary>
        private void DoReset()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName, false);

            try
            {
                // The reload restores every input, clears all change borders and clears
                // _propertiesChanged, so DoCancel closes without prompting after a reset.
                this.ResetAllInputsFromGlobalCurrent();
            }
            catch (Exception e)
            {
                // Like most methods in this window, this one logs its own exceptions through
                // LogFile.LogError and returns normally, so the caller carries on after a failure.
                LogFile.LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Cancel the Settings Operation.
        /// Any changed Inputs will create a MessageBox Prompt asking if the values should be saved before exiting.
        /// </summary>
        /// <param name="MarkCancelHandled">If 'True', the Event Handler has finished it's processing and everything should be done...  Otherwise a Cancel needs to be generated</param>
        private void DoCancel(ref bool MarkCancelHandled)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName, false);

            try
            {
                // Without changes the window closes straight away with Cancel. With changes, No
                // closes and drops the edits, and Yes saves through DoSave, which closes the
                // window itself. Any other answer leaves the window open.
                bool ProceedWithClose = true;

                if (this._propertiesChanged)
                {
                    // Starts false so that the Yes path does not call Close a second time after
                    // DoSave has already closed the window.
                    ProceedWithClose = false;

                    // Any result other than Yes or No, such as Cancel or the prompt being
                    // dismissed, is treated as a request to keep the window open.
                    MessageBoxResult MsgResult = Messages.PromptSaveUnsavedSettings_YesNoCancel();

                    // No can close at once because the edits exist only in the controls and the
                    // remembered unit indices until SaveAllParameters copies them into Globals.
                    if (MsgResult == MessageBoxResult.No)
                    {
                        // Revert to the Original State;
                        ProceedWithClose = true;
                    }
                    else if (MsgResult == MessageBoxResult.Yes)
                    {
                        // Save all Changed Parameters
                        this.DoSave();
                    }
                    else
                    {
                        // Cancel the Close Operation
                        MarkCancelHandled = true;
                    }
                }

                if (ProceedWithClose)
                {
                    // If the 'X' is clicked on the Window, CloseResult is *never* explicitly set
                    this.CloseResult = MessageBoxResult.Cancel;
                    this.Close();
                }
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Saves all of the *current value* Input Parameters back into their respective Globals.
        /// Then Returns a MessageBoxResult.OK message with the Window Close.
        /// </summary>
        private void DoSave()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName, false);

            try
            {
                // SaveAllParameters catches and logs its own exceptions. If one assignment throws,
                // the later ones are skipped and the window still closes below with OK.
                this.SaveAllParameters();

                // Apply Save changes
                this.CloseResult = MessageBoxResult.OK;
                // CloseResult is set before Close, so it already reads OK when the caller checks
                // it after the window has closed.
                this.Close();
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        #endregion Installation & Removal

        #region Load Current or Import Values

        /// <summary>
        /// Populates the ComboBox Selections from the Global Source Collections
        /// </summary>
        private void PopulateComboBoxes()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName, false);

            try
            {
                // DATA
                this.ComboBox_DefaultDataFolder.Items.Clear();
                // Every item gets a two-space prefix. Readers either trim it off
                // (SaveAllParameters, PropertyChanged) or build their lookup with the same prefix
                // (ResetAllInputsFromGlobalCurrent). The setting stores the position in
                // Settings_DefaultDataFolder_Source, so the order of that array fixes what a saved
                // value means.
                for (int i = 0; i < Globals.Settings_DefaultDataFolder_Source.Length; i++)
                {
                    this.ComboBox_DefaultDataFolder.Items.Add("  " + Globals.Settings_DefaultDataFolder_Source[i]);
                }

                // GRAPH
                this.ComboBox_LineWidth.Items.Clear();
                this.ComboBox_FlowMarkerSize.Items.Clear();
                this.ComboBox_EventMarkerSize.Items.Clear();
                // The step 0.25 is exact in binary, so the loop runs through 0.00, 0.25, up to
                // 10.00 with no rounding drift, giving 41 items. Item n holds n times 0.25; for
                // example, index 8 is '  2.00'. All three size lists are built in the same loop
                // and so hold identical items.
                for (double i = 0.0; i <= 10.0; i = i + 0.25)
                {
                    // The format '#0.00' keeps at least one integer digit and two decimals, so 0.0
                    // becomes '0.00' and 10.0 becomes '10.00'. ResetAllInputsFromGlobalCurrent
                    // selects with the format '  0.00', which produces the same text including the
                    // two leading spaces.
                    this.ComboBox_LineWidth.Items.Add("  " + i.ToString("#0.00"));
                    this.ComboBox_FlowMarkerSize.Items.Add("  " + i.ToString("#0.00"));
                    this.ComboBox_EventMarkerSize.Items.Add("  " + i.ToString("#0.00"));
                }

                this.ComboBox_LineColor.Items.Clear();
                this.ComboBox_FlowMarkerColor.Items.Clear();
                // Both color lists follow the order of Settings_OxyColors_All, and the settings
                // store only the index. Reordering that collection changes which color a saved
                // index selects.
                foreach (OxyColor color in Globals.Settings_OxyColors_All)
                {
                    this.ComboBox_LineColor.Items.Add("  " + color.GetColorName());
                    this.ComboBox_FlowMarkerColor.Items.Add("  " + color.GetColorName());
                }

                this.ComboBox_FlowMarkerType.Items.Clear();
                this.ComboBox_EventMarkerType.Items.Clear();
                // Marker items show the enum names produced by string.Format. Only the index is
                // saved, so item order must follow Settings_MarkerTypes_Source.
                foreach (MarkerType marker in Globals.Settings_MarkerTypes_Source)
                {
                    this.ComboBox_FlowMarkerType.Items.Add(string.Format("  {0}", marker));
                    this.ComboBox_EventMarkerType.Items.Add(string.Format("  {0}", marker));
                }

                // COMMUNICATIONS
                this.ComboBox_SerialCommandTransmitDelaySecondsAfterCommand.Items.Clear();
                // One item is added per whole value from Min to Max inclusive, so item 0 shows
                // Min. The setting is stored and compared as SelectedIndex, so the saved number
                // equals the shown number only when Min is 0.
                for (int i = Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand_Min;
                         i <= Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand_Max;
                         i++)
                {
                    this.ComboBox_SerialCommandTransmitDelaySecondsAfterCommand.Items.Add("  " + i.ToString());
                }

                this.ComboBox_Settings_Comms_Max_Settings_Errors.Items.Clear();
                // Built the same way, with Max - Min + 1 items. The saved setting is the index,
                // not the item text.
                for (int i = Globals.Settings_Comms_Max_Settings_Errors_Min;
                         i <= Globals.Settings_Comms_Max_Settings_Errors_Max;
                         i++)
                {
                    this.ComboBox_Settings_Comms_Max_Settings_Errors.Items.Add("  " + i.ToString());
                }
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Displays the Default values for each corresponding Parameter so that if the 'Default' Button is clicked, users know what each Parameter will be restored to.
        /// This can change as the Application version changes, so the Defaults cannot be hard coded into XAML.
        /// </summary>
        private void DisplayDefaults()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName, false);

            // Each label restates a value that SetGlobalsToDefault hard-codes separately: 2.0,
            // color index 10, 0.0, marker index 5, 6.0, marker index 2 and so on. Changing a
            // default means changing both places; otherwise a label shows a value that the Default
            // button does not set.
            try
            {
                // GRAPH
                this.Label_LineWidth_Default.Content =
                    string.Format("Default: {0}", 2.0);
                // The color and marker labels look up names by the same indices the defaults store
                // (10, 5 and 2), so each label names the entry that a reset would select.
                this.Label_LineColor_Default.Content =
                    "Default: " + Globals.Settings_OxyColors_All[10].GetColorName();
                // String.Format with '{0}' uses general formatting. So 2.0 appears as 'Default: 2'
                // and 0.0 as 'Default: 0', not in the two-decimal form of the combo items.
                this.Label_FlowMarkerSize_Default.Content =
                    string.Format("Default: {0}", 0.0);
                this.Label_FlowMarkerColor_Default.Content =
                    "Default: " + Globals.Settings_OxyColors_All[10].GetColorName();
                this.Label_FlowMarkerType_Default.Content =
                    string.Format("Default: {0}", Globals.Settings_MarkerTypes_Source[5]);
                this.Label_EventMarkerSize_Default.Content =
                    string.Format("Default: {0}", 6.0);
                this.Label_EventMarkerType_Default.Content =
                    string.Format("Default: {0}", Globals.Settings_MarkerTypes_Source[2]);
                this.Label_FlowChartYAxisAutomaticMinimum_Default.Content =
                    string.Format("Default: {0}", false);
                this.Label_ExportChartReportInLandscape_Default.Content =
                    string.Format("Default: {0}", false);

                // DATA
                this.Label_DefaultDataFolder_Default.Content =
                    "Default: " + Globals.Settings_DefaultDataFolder_Source[0];
                this.Label_ExportLogInDLF2_Default.Content = string.Format("Default: {0}", false);
                this.Label_DayReportExportIncludesMinAvg_Default.Content =
                    string.Format("Default: {0}", true);
                this.Label_ExportDatesAsLocal_Default.Content = string.Format("Default: {0}", false);

                // COMMUNICATIONS
                this.Label_COMDetectionDisplayPorts_Default.Content = string.Format("Default: {0}", true);

                // This default is read from a Globals constant rather than a literal, and
                // SetGlobalsToDefault uses the same constant, so the label and the reset value
                // stay in step.
                this.Label_SerialCommandTransmitDelaySecondsAfterCommand_Default.Content =
                    string.Format(
                        "Default: {0}",
                        Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand_Default);

                this.Label_AttentionWakeupDelay_Default.Content =
                    string.Format("Default: {0}", false);
                this.Label_AutomaticUpdate_Default.Content =
                    string.Format("Default: {0}", true);
                this.Label_Settings_Comms_Max_Settings_Errors_Default.Content =
                    string.Format("Default: {0}", 3);
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Reset all Input Controls to current Global Setting Values.
        /// Also Clear all 'Changed' Backgrounds back to normal.
        /// </summary>
        private void ResetAllInputsFromGlobalCurrent()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            // Runs from the constructor, where _initializing suppresses change tracking, and also
            // from DoReset and ApplyAndReloadDefaultValues, where it does not. In those later
            // calls each assignment below can raise SelectionChanged, Checked or Unchecked and
            // reach PropertyChanged. The border clearing and flag reset at the end override
            // whatever those calls marked.
            try
            {
                // Set the 'Remembered' Unit Indices
                this._selectedFlowIndex = Globals.Settings_FlowUnitsIndex;
                this._selectedTimeIndex = Globals.Settings_TimeUnitsIndex;
                this._selectedTotalIndex = Globals.Settings_TotalUnitsIndex;

                // GRAPH
                this.ComboBox_LineWidth.SelectedItem =
                    Globals.Settings_LineWidth.ToString("  0.00");
                // Index settings are applied directly as positions in the lists filled by
                // PopulateComboBoxes.
                this.ComboBox_LineColor.SelectedIndex =
                    Globals.Settings_LineColor;
                // Sizes are matched against the item text. For example, a stored flow marker size
                // of 0.0 formats to '  0.00', the first item. A value that is not a multiple of
                // 0.25 between 0 and 10 matches no item.
                this.ComboBox_FlowMarkerSize.SelectedItem =
                    Globals.Settings_FlowMarkerSize.ToString("  0.00");
                this.ComboBox_FlowMarkerColor.SelectedIndex =
                    Globals.Settings_FlowMarkerColor;
                this.ComboBox_FlowMarkerType.SelectedIndex =
                    Globals.Settings_FlowMarkerType;
                this.ComboBox_EventMarkerSize.SelectedItem =
                    Globals.Settings_EventMarkerSize.ToString("  0.00");
                this.ComboBox_EventMarkerType.SelectedIndex =
                    Globals.Settings_EventMarkerType;

                this.CheckBox_FlowChartYAxisAutomaticMinimum.IsChecked =
                    Globals.Settings_FlowChartYAxisAutomaticMinimum;
                this.CheckBox_ExportChartReportInLandscape.IsChecked =
                    Globals.Settings_ExportChartReportInLandscape;

                // DATA
                this.ComboBox_DefaultDataFolder.SelectedIndex =
                    Globals.Settings_DefaultDataFolder;
                this.CheckBox_ExportLogInDLF2.IsChecked =
                    Globals.Settings_ExportLogInDLF2;
                this.CheckBox_DayReportExportIncludesMinAvg.IsChecked =
                    Globals.Settings_DayReportExportIncludesMinAvg;
                this.CheckBox_ExportDatesAsLocal.IsChecked =
                    Globals.Settings_ExportDatesAsLocal;

                // COMMUNICATIONS
                this.CheckBox_COMDetectionDisplayPorts.IsChecked =
                    Globals.Settings_COMDetectionDisplayPorts;
                // Applied as an index, the same form in which SaveAllParameters reads it back.
                this.ComboBox_SerialCommandTransmitDelaySecondsAfterCommand.SelectedIndex =
                    Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand;
                this.CheckBox_AttentionWakeupDelay.IsChecked =
                    Globals.Settings_AttentionWakeupDelay;
                this.CheckBox_AutomaticUpdate.IsChecked =
                    Globals.Settings_AutomaticUpdate;
                // After this assignment every input holds its Globals value, so the change borders
                // can be cleared below.
                this.ComboBox_Settings_Comms_Max_Settings_Errors.SelectedIndex =
                    Globals.Settings_Comms_Max_Settings_Errors;

                // Clear any 'Changed' Indicators; __after__ setting the Selected Indexes above...
                this.InitializeReadonlyBackgrounds();
                // Besides clearing every row border, this re-highlights the unit buttons from the
                // indices copied at the top of this method.
                this.InitializeInputBackgrounds();

                // Reset the Changed Flag
                this._propertiesChanged = false;
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        #endregion Load Current or Import Values

        #region Save Settings

        /// <summary>
        /// Save all of the Parameters back to their Global Settings, where possible (not all
        ///  Paramters can be directly stored back into their Globals based on processing
        ///  that also needs to occur...).
        ///  </summary>
        private void SaveAllParameters()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName, false);

            // Values go straight into the static Globals. Unit indices come from the remembered
            // fields rather than from a control, because the unit buttons keep no selection state
            // of their own.
            try
            {
                // UNITS
                Globals.Settings_FlowUnitsIndex = this._selectedFlowIndex;
                Globals.Settings_TimeUnitsIndex = this._selectedTimeIndex;
                Globals.Settings_TotalUnitsIndex = this._selectedTotalIndex;

                // GRAPH
                Globals.Settings_LineWidth = Utilities.ReturnValidDouble(
                    string.Format("{0}", this.ComboBox_LineWidth.SelectedItem).Trim());
                Globals.Settings_LineColor = this.ComboBox_LineColor.SelectedIndex;
                // Sizes are recovered from the selected item text. For example, '  6.00' trims to
                // '6.00', and Utilities.ReturnValidDouble turns it into 6.0.
                Globals.Settings_FlowMarkerSize = Utilities.ReturnValidDouble(
                    string.Format("{0}", this.ComboBox_FlowMarkerSize.SelectedItem).Trim());
                Globals.Settings_FlowMarkerColor = this.ComboBox_FlowMarkerColor.SelectedIndex;
                Globals.Settings_FlowMarkerType = this.ComboBox_FlowMarkerType.SelectedIndex;
                Globals.Settings_EventMarkerSize = Utilities.ReturnValidDouble(
                    string.Format("{0}", this.ComboBox_EventMarkerSize.SelectedItem).Trim());
                Globals.Settings_EventMarkerType = this.ComboBox_EventMarkerType.SelectedIndex;

                // Comparing IsChecked with true turns the nullable state into a plain bool, so an
                // indeterminate (null) checkbox is saved as false.
                Globals.Settings_FlowChartYAxisAutomaticMinimum =
                    (this.CheckBox_FlowChartYAxisAutomaticMinimum.IsChecked == true);
                Globals.Settings_ExportChartReportInLandscape =
                    (this.CheckBox_ExportChartReportInLandscape.IsChecked == true);

                // DATA
                Globals.Settings_DefaultDataFolder =
                    this.ComboBox_DefaultDataFolder.SelectedIndex;
                Globals.Settings_ExportLogInDLF2 =
                    (this.CheckBox_ExportLogInDLF2.IsChecked == true);
                Globals.Settings_DayReportExportIncludesMinAvg =
                    (this.CheckBox_DayReportExportIncludesMinAvg.IsChecked == true);
                Globals.Settings_ExportDatesAsLocal =
                    (this.CheckBox_ExportDatesAsLocal.IsChecked == true);

                // COMMUNICATIONS
                Globals.Settings_COMDetectionDisplayPorts =
                    (this.CheckBox_COMDetectionDisplayPorts.IsChecked == true);
                Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand =
                    this.ComboBox_SerialCommandTransmitDelaySecondsAfterCommand.SelectedIndex;
                Globals.Settings_AttentionWakeupDelay =
                    (this.CheckBox_AttentionWakeupDelay.IsChecked == true);
                Globals.Settings_AutomaticUpdate =
                    (this.CheckBox_AutomaticUpdate.IsChecked == true);
                Globals.Settings_Comms_Max_Settings_Errors =
                    this.ComboBox_Settings_Comms_Max_Settings_Errors.SelectedIndex;

                // Cleared so that a later DoCancel does not prompt for edits that are already in
                // Globals.
                this._propertiesChanged = false;
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        #endregion Save Settings

        #region Reset to Defaults

        /// <summary>
        /// Reset the Parameters to their Default values and reload the Inputs from them.
        /// Unless only the Units are shown, the user is asked to confirm first.
        /// </summary>
        private void ApplyAndReloadDefaultValues()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName, false);

            try
            {
                // In units-only mode the defaults are applied without a prompt; otherwise only a
                // Yes answer applies them. Either way they are written straight into Globals, not
                // just into the inputs, so nothing in this window restores the earlier values if
                // the user then cancels. The reload also clears _propertiesChanged, so that cancel
                // closes without a prompt.
                if (this._unitsOnly)
                {
                    this.SetGlobalsToDefault();
                    this.ResetAllInputsFromGlobalCurrent();
                }
                else if (Messages.PromptToResetAllSettingsToDefaultValues_YesNo() == MessageBoxResult.Yes)
                {
                    this.SetGlobalsToDefault();
                    this.ResetAllInputsFromGlobalCurrent();
                }
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Set the Global Setting variables back to their Defaults
        /// </summary>
        private void SetGlobalsToDefault()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName, false);

            try
            {
                // UNITS
                Globals.Settings_FlowUnitsIndex = 0;
                Globals.Settings_TimeUnitsIndex = 1;
                Globals.Settings_TotalUnitsIndex = 0;

                // When running the 'UnitsOnly' Option, there are no other parameters to Set...
                if (this._unitsOnly)
                {
                    // Returning here leaves every graph, data and communications setting as it
                    // was, since the units-only window has no inputs for them.
                    return;
                }

                // GRAPH
                Globals.Settings_LineWidth = 2.0;
                // Color and marker values are indices into Settings_OxyColors_All and
                // Settings_MarkerTypes_Source, the same entries that DisplayDefaults names in its
                // labels.
                Globals.Settings_LineColor = 10;
                Globals.Settings_FlowMarkerSize = 0.0;
                Globals.Settings_FlowMarkerColor = 10;
                Globals.Settings_FlowMarkerType = 5;
                Globals.Settings_EventMarkerSize = 6.0;
                Globals.Settings_EventMarkerType = 2;
                Globals.Settings_FlowChartYAxisAutomaticMinimum = false;
                Globals.Settings_ExportChartReportInLandscape = false;

                // DATA
                Globals.Settings_DefaultDataFolder = 0;
                Globals.Settings_ExportLogInDLF2 = false;
                Globals.Settings_DayReportExportIncludesMinAvg = true;
                Globals.Settings_ExportDatesAsLocal = false;
                Globals.Settings_COMDetectionDisplayPorts = true;
                Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand =
                    Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand_Default;
                Globals.Settings_AttentionWakeupDelay = false;
                Globals.Settings_AutomaticUpdate = true;
                Globals.Settings_Comms_Max_Settings_Errors = 3;
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        #endregion Reset to Defaults

        #region Setup Specific Display Types

        /// <summary>
        /// Hides the Graph, Data and Communications tab buttons in units-only mode and shows them
        /// otherwise; no other button is touched. Hidden keeps each button's layout slot, unlike
        /// the Collapsed used for tab content, which takes no layout space.
        /// </summary>
        private void SetupUnitsOnly()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName, false);

            try
            {
                // Use the 'Visibility' and not Enabled, because if Disabled, the 'Click' on the tab 'Disables' *all* 
                //   Controls *except* Buttons...
                ButtonGraph.Visibility = this._unitsOnly ? Visibility.Hidden : Visibility.Visible;
                ButtonData.Visibility = this._unitsOnly ? Visibility.Hidden : Visibility.Visible;
                ButtonCommunications.Visibility = this._unitsOnly ? Visibility.Hidden : Visibility.Visible;
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        #endregion Setup Specific Display Types

        #region GUI Processing

        /// <summary>
        /// Hide all Tabbed Content.  Always the first thing called before 'ShowSelectedTabContent()' to
        /// display the corresponding Tab section(s).
        /// </summary>
        private void HideAllTabContent()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(MethodName, false);

            // Besides collapsing every row, this clears the highlight on the Units, Graph, Data
            // and Communications tab buttons, so ShowSelectedTabContent can highlight just the
            // active one.
            try
            {
                // 'UNITS'
                Utilities.UpdateChangedButtonBorder(this.ButtonUnits, false);
                this.Border_RateUnits.Visibility = Visibility.Collapsed;
                this.Label_RateUnits.Visibility = Visibility.Collapsed;
                this.gridRateUnits.Visibility = Visibility.Collapsed;
                this.ButtonRate_0.Visibility = Visibility.Collapsed;
                this.ButtonRate_1.Visibility = Visibility.Collapsed;
                this.ButtonRate_2.Visibility = Visibility.Collapsed;
                this.ButtonRate_3.Visibility = Visibility.Collapsed;
                this.ButtonRate_4.Visibility = Visibility.Collapsed;
                this.ButtonRate_5.Visibility = Visibility.Collapsed;
                this.ButtonRate_6.Visibility = Visibility.Collapsed;
                this.ButtonRate_7.Visibility = Visibility.Collapsed;
                this.ButtonRate_8.Visibility = Visibility.Collapsed;

                this.Border_TimeUnits.Visibility = Visibility.Collapsed;
                this.Label_RateTimeUnits.Visibility = Visibility.Collapsed;
                this.gridRateTimeUnits.Visibility = Visibility.Collapsed;
                this.ButtonTime_0.Visibility = Visibility.Collapsed;
                this.ButtonTime_1.Visibility = Visibility.Collapsed;
                this.ButtonTime_2.Visibility = Visibility.Collapsed;
                this.ButtonTime_3.Visibility = Visibility.Collapsed;

                this.Label_Units_Default_Label.Visibility = Visibility.Collapsed;

                this.Border_TotalUnits.Visibility = Visibility.Collapsed;
                // Total units have two borders, and both must be handled wherever the unit borders
                // are, as InitializeInputBackgrounds and the ButtonTotal case of PropertyChanged
                // do.
                this.Border_TotalUnits2.Visibility = Visibility.Collapsed;
                this.Label_TotalUnits.Visibility = Visibility.Collapsed;
                this.gridTotalUnits.Visibility = Visibility.Collapsed;
                this.ButtonTotal_0.Visibility = Visibility.Collapsed;
                this.ButtonTotal_1.Visibility = Visibility.Collapsed;
                this.ButtonTotal_2.Visibility = Visibility.Collapsed;
                this.ButtonTotal_3.Visibility = Visibility.Collapsed;
                this.ButtonTotal_4.Visibility = Visibility.Collapsed;
                this.ButtonTotal_5.Visibility = Visibility.Collapsed;
                this.ButtonTotal_6.Visibility = Visibility.Collapsed;
                this.ButtonTotal_7.Visibility = Visibility.Collapsed;
                this.ButtonTotal_8.Visibility = Visibility.Collapsed;
                this.ButtonTotal_9.Visibility = Visibility.Collapsed;
                this.ButtonTotal_10.Visibility = Visibility.Collapsed;
                this.ButtonTotal_11.Visibility = Visibility.Collapsed;
                this.ButtonTotal_12.Visibility = Visibility.Collapsed;
                this.ButtonTotal_13.Visibility = Visibility.Collapsed;
                this.ButtonTotal_14.Visibility = Visibility.Collapsed;

                // GRAPH
                Utilities.UpdateChangedButtonBorder(this.ButtonGraph, false);
                // Each setting row has four elements: border, caption label, input and default
                // label. A new setting needs all four listed here and in ShowSelectedTabContent,
                // or its row stays visible on other tabs or never appears.
                this.Border_LineWidth.Visibility = Visibility.Collapsed;
                this.Label_LineWidth.Visibility = Visibility.Collapsed;
                this.ComboBox_LineWidth.Visibility = Visibility.Collapsed;
                this.Label_LineWidth_Default.Visibility = Visibility.Collapsed;
                this.Border_LineColor.Visibility = Visibility.Collapsed;
                this.Label_LineColor.Visibility = Visibility.Collapsed;
                this.ComboBox_LineColor.Visibility = Visibility.Collapsed;
                this.Label_LineColor_Default.Visibility = Visibility.Collapsed;
                this.Border_FlowMarkerSize.Visibility = Visibility.Collapsed;
                this.Label_FlowMarkerSize.Visibility = Visibility.Collapsed;
                this.ComboBox_FlowMarkerSize.Visibility = Visibility.Collapsed;
                this.Label_FlowMarkerSize_Default.Visibility = Visibility.Collapsed;
                this.Border_FlowMarkerColor.Visibility = Visibility.Collapsed;
                this.Label_FlowMarkerColor.Visibility = Visibility.Collapsed;
                this.ComboBox_FlowMarkerColor.Visibility = Visibility.Collapsed;
                this.Label_FlowMarkerColor_Default.Visibility = Visibility.Collapsed;
                this.Border_FlowMarkerType.Visibility = Visibility.Collapsed;
                this.Label_FlowMarkerType.Visibility = Visibility.Collapsed;
                this.ComboBox_FlowMarkerType.Visibility = Visibility.Collapsed;
                this.Label_FlowMarkerType_Default.Visibility = Visibility.Collapsed;
                this.Border_EventMarkerSize.Visibility = Visibility.Collapsed;
                this.Label_EventMarkerSize.Visibility = Visibility.Collapsed;
                this.ComboBox_EventMarkerSize.Visibility = Visibility.Collapsed;
                this.Label_EventMarkerSize_Default.Visibility = Visibility.Collapsed;
                this.Border_EventMarkerType.Visibility = Visibility.Collapsed;
                this.Label_EventMarkerType.Visibility = Visibility.Collapsed;
                this.ComboBox_EventMarkerType.Visibility = Visibility.Collapsed;
                this.Label_EventMarkerType_Default.Visibility = Visibility.Collapsed;

                this.Border_FlowChartYAxisAutomaticMinimum.Visibility = Visibility.Collapsed;
                this.Label_FlowChartYAxisAutomaticMinimum.Visibility = Visibility.Collapsed;
                this.CheckBox_FlowChartYAxisAutomaticMinimum.Visibility = Visibility.Collapsed;
                this.Label_FlowChartYAxisAutomaticMinimum_Default.Visibility = Visibility.Collapsed;
                this.Border_ExportChartReportInLandscape.Visibility = Visibility.Collapsed;
                this.Label_ExportChartReportInLandscape.Visibility = Visibility.Collapsed;
                this.CheckBox_ExportChartReportInLandscape.Visibility = Visibility.Collapsed;
                this.Label_ExportChartReportInLandscape_Default.Visibility = Visibility.Collapsed;

                // DATA
                Utilities.UpdateChangedButtonBorder(this.ButtonData, false);
                this.Border_DefaultDataFolder.Visibility = Visibility.Collapsed;
                this.Label_DefaultDataFolder.Visibility = Visibility.Collapsed;
                this.ComboBox_DefaultDataFolder.Visibility = Visibility.Collapsed;
                this.Label_DefaultDataFolder_Default.Visibility = Visibility.Collapsed;
                this.Border_ExportLogInDLF2.Visibility = Visibility.Collapsed;
                this.Label_ExportLogInDLF2.Visibility = Visibility.Collapsed;
                this.CheckBox_ExportLogInDLF2.Visibility = Visibility.Collapsed;
                this.Label_ExportLogInDLF2_Default.Visibility = Visibility.Collapsed;
                this.Border_DayReportExportIncludesMinAvg.Visibility = Visibility.Collapsed;
                this.Label_DayReportExportIncludesMinAvg.Visibility = Visibility.Collapsed;
                this.CheckBox_DayReportExportIncludesMinAvg.Visibility = Visibility.Collapsed;
                this.Label_DayReportExportIncludesMinAvg_Default.Visibility = Visibility.Collapsed;
                this.Border_ExportDatesAsLocal.Visibility = Visibility.Collapsed;
                this.Label_ExportDatesAsLocal.Visibility = Visibility.Collapsed;
                this.CheckBox_ExportDatesAsLocal.Visibility = Visibility.Collapsed;
                this.Label_ExportDatesAsLocal_Default.Visibility = Visibility.Collapsed;

                // COMMUNICATIONS
                Utilities.UpdateChangedButtonBorder(this.ButtonCommunications, false);
                this.Border_COMDetectionDisplayPorts.Visibility = Visibility.Collapsed;
                this.Label_COMDetectionDisplayPorts.Visibility = Visibility.Collapsed;
                this.CheckBox_COMDetectionDisplayPorts.Visibility = Visibility.Collapsed;
                this.Label_COMDetectionDisplayPorts_Default.Visibility = Visibility.Collapsed;

                this.Border_SerialCommandTransmitDelaySecondsAfterCommand.Visibility = Visibility.Collapsed;
                this.Label_SerialCommandTransmitDelaySecondsAfterCommand.Visibility = Visibility.Collapsed;
                this.ComboBox_SerialCommandTransmitDelaySecondsAfterCommand.Visibility = Visibility.Collapsed;
                this.Label_SerialCommandTransmitDelaySecondsAfterCommand_Default.Visibility = Visibility.Collapsed;

                this.Border_AttentionWakeupDelay.Visibility = Visibility.Collapsed;
                this.Label_AttentionWakeupDelay.Visibility = Visibility.Collapsed;
                this.CheckBox_AttentionWakeupDelay.Visibility = Visibility.Collapsed;
                this.Label_AttentionWakeupDelay_Default.Visibility = Visibility.Collapsed;

                this.Border_AutomaticUpdate.Visibility = Visibility.Collapsed;
                this.Label_AutomaticUpdate.Visibility = Visibility.Collapsed;
                this.CheckBox_AutomaticUpdate.Visibility = Visibility.Collapsed;
                this.Label_AutomaticUpdate_Default.Visibility = Visibility.Collapsed;
                this.Border_Settings_Comms_Max_Settings_Errors.Visibility = Visibility.Collapsed;
                this.Label_Settings_Comms_Max_Settings_Errors.Visibility = Visibility.Collapsed;
                this.ComboBox_Settings_Comms_Max_Settings_Errors.Visibility = Visibility.Collapsed;
                this.Label_Settings_Comms_Max_Settings_Errors_Default.Visibility = Visibility.Collapsed;
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Show Settings Tab Content corresponding to the 'ActiveTab' that needs to be displayed
        /// </summary>
        /// <param name="ActiveTab">The Tab to be displayed</param>
        private void ShowSelectedTabContent(SettingsTabSelected ActiveTab)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // The requested tab is recorded even when the switch below has no case for it.
                this._activeTab = ActiveTab;
                switch (this._activeTab)
                {
                    case SettingsTabSelected.UNITS:
                        Utilities.UpdateChangedButtonBorder(this.ButtonUnits, true);
                        // The header label is the one element shared by all tabs, so each case
                        // overwrites its text.
                        this.LabelSettingsHeader.Content = " Units: ";
                        this.Border_RateUnits.Visibility = Visibility.Visible;
                        this.Label_RateUnits.Visibility = Visibility.Visible;
                        this.gridRateUnits.Visibility = Visibility.Visible;
                        this.ButtonRate_0.Visibility = Visibility.Visible;
                        this.ButtonRate_1.Visibility = Visibility.Visible;
                        this.ButtonRate_2.Visibility = Visibility.Visible;
                        this.ButtonRate_3.Visibility = Visibility.Visible;
                        this.ButtonRate_4.Visibility = Visibility.Visible;
                        this.ButtonRate_5.Visibility = Visibility.Visible;
                        this.ButtonRate_6.Visibility = Visibility.Visible;
                        this.ButtonRate_7.Visibility = Visibility.Visible;
                        this.ButtonRate_8.Visibility = Visibility.Visible;

                        this.Border_TimeUnits.Visibility = Visibility.Visible;
                        this.Label_RateTimeUnits.Visibility = Visibility.Visible;
                        this.gridRateTimeUnits.Visibility = Visibility.Visible;
                        this.ButtonTime_0.Visibility = Visibility.Visible;
                        this.ButtonTime_1.Visibility = Visibility.Visible;
                        this.ButtonTime_2.Visibility = Visibility.Visible;
                        this.ButtonTime_3.Visibility = Visibility.Visible;

                        this.Label_Units_Default_Label.Visibility = Visibility.Visible;

                        this.Border_TotalUnits.Visibility = Visibility.Visible;
                        this.Border_TotalUnits2.Visibility = Visibility.Visible;
                        this.Label_TotalUnits.Visibility = Visibility.Visible;
                        this.gridTotalUnits.Visibility = Visibility.Visible;
                        this.ButtonTotal_0.Visibility = Visibility.Visible;
                        this.ButtonTotal_1.Visibility = Visibility.Visible;
                        this.ButtonTotal_2.Visibility = Visibility.Visible;
                        this.ButtonTotal_3.Visibility = Visibility.Visible;
                        this.ButtonTotal_4.Visibility = Visibility.Visible;
                        this.ButtonTotal_5.Visibility = Visibility.Visible;
                        this.ButtonTotal_6.Visibility = Visibility.Visible;
                        this.ButtonTotal_7.Visibility = Visibility.Visible;
                        this.ButtonTotal_8.Visibility = Visibility.Visible;
                        this.ButtonTotal_9.Visibility = Visibility.Visible;
                        this.ButtonTotal_10.Visibility = Visibility.Visible;
                        this.ButtonTotal_11.Visibility = Visibility.Visible;
                        this.ButtonTotal_12.Visibility = Visibility.Visible;
                        this.ButtonTotal_13.Visibility = Visibility.Visible;
                        this.ButtonTotal_14.Visibility = Visibility.Visible;

                        break;

                    case SettingsTabSelected.GRAPH:
                        Utilities.UpdateChangedButtonBorder(this.ButtonGraph, true);
                        this.LabelSettingsHeader.Content = " Graph Settings: ";
                        this.Border_LineWidth.Visibility = Visibility.Visible;
                        this.Label_LineWidth.Visibility = Visibility.Visible;
                        this.ComboBox_LineWidth.Visibility = Visibility.Visible;
                        this.Label_LineWidth_Default.Visibility = Visibility.Visible;
                        this.Border_LineColor.Visibility = Visibility.Visible;
                        this.Label_LineColor.Visibility = Visibility.Visible;
                        this.ComboBox_LineColor.Visibility = Visibility.Visible;
                        this.Label_LineColor_Default.Visibility = Visibility.Visible;
                        this.Border_FlowMarkerSize.Visibility = Visibility.Visible;
                        this.Label_FlowMarkerSize.Visibility = Visibility.Visible;
                        this.ComboBox_FlowMarkerSize.Visibility = Visibility.Visible;
                        this.Label_FlowMarkerSize_Default.Visibility = Visibility.Visible;
                        this.Border_FlowMarkerColor.Visibility = Visibility.Visible;
                        this.Label_FlowMarkerColor.Visibility = Visibility.Visible;
                        this.ComboBox_FlowMarkerColor.Visibility = Visibility.Visible;
                        this.Label_FlowMarkerColor_Default.Visibility = Visibility.Visible;
                        this.Border_FlowMarkerType.Visibility = Visibility.Visible;
                        this.Label_FlowMarkerType.Visibility = Visibility.Visible;
                        this.ComboBox_FlowMarkerType.Visibility = Visibility.Visible;
                        this.Label_FlowMarkerType_Default.Visibility = Visibility.Visible;
                        this.Border_EventMarkerSize.Visibility = Visibility.Visible;
                        this.Label_EventMarkerSize.Visibility = Visibility.Visible;
                        this.ComboBox_EventMarkerSize.Visibility = Visibility.Visible;
                        this.Label_EventMarkerSize_Default.Visibility = Visibility.Visible;
                        this.Border_EventMarkerType.Visibility = Visibility.Visible;
                        this.Label_EventMarkerType.Visibility = Visibility.Visible;
                        this.ComboBox_EventMarkerType.Visibility = Visibility.Visible;
                        this.Label_EventMarkerType_Default.Visibility = Visibility.Visible;

                        this.Border_FlowChartYAxisAutomaticMinimum.Visibility = Visibility.Visible;
                        this.Label_FlowChartYAxisAutomaticMinimum.Visibility = Visibility.Visible;
                        this.CheckBox_FlowChartYAxisAutomaticMinimum.Visibility = Visibility.Visible;
                        this.Label_FlowChartYAxisAutomaticMinimum_Default.Visibility = Visibility.Visible;
                        this.Border_ExportChartReportInLandscape.Visibility = Visibility.Visible;
                        this.Label_ExportChartReportInLandscape.Visibility = Visibility.Visible;
                        this.CheckBox_ExportChartReportInLandscape.Visibility = Visibility.Visible;
                        this.Label_ExportChartReportInLandscape_Default.Visibility = Visibility.Visible;
                        break;

                    case SettingsTabSelected.DATA:
                        Utilities.UpdateChangedButtonBorder(this.ButtonData, true);
                        this.LabelSettingsHeader.Content = " Data Settings: ";
                        this.Border_DefaultDataFolder.Visibility = Visibility.Visible;
                        this.Label_DefaultDataFolder.Visibility = Visibility.Visible;
                        this.ComboBox_DefaultDataFolder.Visibility = Visibility.Visible;
                        this.Label_DefaultDataFolder_Default.Visibility = Visibility.Visible;
                        this.Border_ExportLogInDLF2.Visibility = Visibility.Visible;
                        this.Label_ExportLogInDLF2.Visibility = Visibility.Visible;
                        this.CheckBox_ExportLogInDLF2.Visibility = Visibility.Visible;
                        this.Label_ExportLogInDLF2_Default.Visibility = Visibility.Visible;
                        this.Border_DayReportExportIncludesMinAvg.Visibility = Visibility.Visible;
                        this.Label_DayReportExportIncludesMinAvg.Visibility = Visibility.Visible;
                        this.CheckBox_DayReportExportIncludesMinAvg.Visibility = Visibility.Visible;
                        this.Label_DayReportExportIncludesMinAvg_Default.Visibility = Visibility.Visible;
                        this.Border_ExportDatesAsLocal.Visibility = Visibility.Visible;
                        this.Label_ExportDatesAsLocal.Visibility = Visibility.Visible;
                        this.CheckBox_ExportDatesAsLocal.Visibility = Visibility.Visible;
                        this.Label_ExportDatesAsLocal_Default.Visibility = Visibility.Visible;

                        break;

                    case SettingsTabSelected.COMMUNICATIONS:
                        Utilities.UpdateChangedButtonBorder(this.ButtonCommunications, true);
                        this.LabelSettingsHeader.Content = " Communication Settings: ";
                        this.Border_COMDetectionDisplayPorts.Visibility = Visibility.Visible;
                        this.Label_COMDetectionDisplayPorts.Visibility = Visibility.Visible;
                        this.CheckBox_COMDetectionDisplayPorts.Visibility = Visibility.Visible;
                        this.Label_COMDetectionDisplayPorts_Default.Visibility = Visibility.Visible;

                        this.Border_SerialCommandTransmitDelaySecondsAfterCommand.Visibility = Visibility.Visible;
                        this.Label_SerialCommandTransmitDelaySecondsAfterCommand.Visibility = Visibility.Visible;
                        this.ComboBox_SerialCommandTransmitDelaySecondsAfterCommand.Visibility = Visibility.Visible;
                        this.Label_SerialCommandTransmitDelaySecondsAfterCommand_Default.Visibility = Visibility.Visible;

                        this.Border_AttentionWakeupDelay.Visibility = Visibility.Visible;
                        this.Label_AttentionWakeupDelay.Visibility = Visibility.Visible;
                        this.CheckBox_AttentionWakeupDelay.Visibility = Visibility.Visible;
                        this.Label_AttentionWakeupDelay_Default.Visibility = Visibility.Visible;

                        this.Border_AutomaticUpdate.Visibility = Visibility.Visible;
                        this.Label_AutomaticUpdate.Visibility = Visibility.Visible;
                        this.CheckBox_AutomaticUpdate.Visibility = Visibility.Visible;
                        this.Label_AutomaticUpdate_Default.Visibility = Visibility.Visible;
                        this.Border_Settings_Comms_Max_Settings_Errors.Visibility = Visibility.Visible;
                        this.Label_Settings_Comms_Max_Settings_Errors.Visibility = Visibility.Visible;
                        this.ComboBox_Settings_Comms_Max_Settings_Errors.Visibility = Visibility.Visible;
                        this.Label_Settings_Comms_Max_Settings_Errors_Default.Visibility = Visibility.Visible;

                        break;

                    // DEBUG, like any value without a case, ends here. Nothing is shown because
                    // HideAllTabContent already ran, and the header keeps the text of the tab
                    // shown before.
                    default:
                        LogFile.LogWarning(MethodName, string.Format("Unknown 'TAB' to Activate: '{0}'", this._activeTab));
                        break;
                }
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Mark any ReadOnly Input *Backgrounds* that need to show values compared to the original ORIGINAL value
        ///  loaded. Currently there are <span>NO</span> READONLY *Inputs*
        /// </summary>
        private void InitializeReadonlyBackgrounds()
        {
        }

        /// <summary>
        /// Mark any Input *Backgrounds* that need to show values compared to the Original value
        ///  loaded.
        /// </summary>
        private void InitializeInputBackgrounds()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            // Clears the changed mark on every row border that PropertyChanged can mark, then
            // restores the unit button highlights from the remembered indices. Any border
            // PropertyChanged can set needs a line here, or a reset would leave it marked.
            try
            {
                // UNITS
                Utilities.UpdateChangedBorderBorder(this.Border_RateUnits, false);
                Utilities.UpdateChangedBorderBorder(this.Border_TimeUnits, false);
                Utilities.UpdateChangedBorderBorder(this.Border_TotalUnits, false);
                Utilities.UpdateChangedBorderBorder(this.Border_TotalUnits2, false);

                // Unit buttons show the current choice rather than a change, so they are set here
                // instead of cleared.
                this.SetSelectedUnitsBackgrounds();

                // GRAPH
                Utilities.UpdateChangedBorderBorder(this.Border_LineWidth, false);
                Utilities.UpdateChangedBorderBorder(this.Border_LineColor, false);
                Utilities.UpdateChangedBorderBorder(this.Border_FlowMarkerSize, false);
                Utilities.UpdateChangedBorderBorder(this.Border_FlowMarkerColor, false);
                Utilities.UpdateChangedBorderBorder(this.Border_FlowMarkerType, false);
                Utilities.UpdateChangedBorderBorder(this.Border_EventMarkerSize, false);
                Utilities.UpdateChangedBorderBorder(this.Border_EventMarkerType, false);

                Utilities.UpdateChangedBorderBorder(this.Border_FlowChartYAxisAutomaticMinimum, false);
                Utilities.UpdateChangedBorderBorder(this.Border_ExportChartReportInLandscape, false);

                // DATA
                Utilities.UpdateChangedBorderBorder(this.Border_DefaultDataFolder, false);
                Utilities.UpdateChangedBorderBorder(this.Border_ExportLogInDLF2, false);
                Utilities.UpdateChangedBorderBorder(this.Border_DayReportExportIncludesMinAvg, false);
                Utilities.UpdateChangedBorderBorder(this.Border_ExportDatesAsLocal, false);

                // COMMUNICATIONS
                Utilities.UpdateChangedBorderBorder(this.Border_COMDetectionDisplayPorts, false);

                Utilities.UpdateChangedBorderBorder(this.Border_SerialCommandTransmitDelaySecondsAfterCommand, false);

                Utilities.UpdateChangedBorderBorder(this.Border_AttentionWakeupDelay, false);

                Utilities.UpdateChangedBorderBorder(this.Border_AutomaticUpdate, false);
                Utilities.UpdateChangedBorderBorder(this.Border_Settings_Comms_Max_Settings_Errors, false);
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Reset all of the Units PushButton Backgrounds back to un-Selected (i.e., that is NO 'Change' effects)
        /// </summary>
        private void ResetUnitsButtonBackgrounds()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            // Clears every button in all three unit groups. SetSelectedUnitsBackgrounds calls this
            // first, so only the newly chosen buttons stay highlighted.
            try
            {
                // Rate 'ButtonClick' Units
                Utilities.UpdateChangedButtonBorder(this.ButtonRate_0, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonRate_1, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonRate_2, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonRate_3, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonRate_4, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonRate_5, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonRate_6, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonRate_7, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonRate_8, false);

                // Time 'ButtonClick' Units
                Utilities.UpdateChangedButtonBorder(this.ButtonTime_0, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTime_1, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTime_2, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTime_3, false);

                // Totals 'ButtonClick' Units
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_0, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_1, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_2, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_3, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_4, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_5, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_6, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_7, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_8, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_9, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_10, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_11, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_12, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_13, false);
                Utilities.UpdateChangedButtonBorder(this.ButtonTotal_14, false);
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        /// <summary>
        /// Set the Units PushButton Backgrounds of the Current Index Selections
        /// </summary>
        private void SetSelectedUnitsBackgrounds()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // Each group maps its index to the button with the same number: flow index 4
                // highlights ButtonRate_4, and total index 14 highlights ButtonTotal_14. An index
                // of -1 skips the group, and a value past the last button is logged as an error.
                Button TheButton = null;
                // Clearing all groups first means that after a click only one button per group
                // stays highlighted.
                this.ResetUnitsButtonBackgrounds();

                // Verify that the FLOW UNITS are correct
                if (this._selectedFlowIndex > -1)
                {
                    // Valid flow indices are 0 to 8, matching ButtonRate_0 to ButtonRate_8.
                    switch (this._selectedFlowIndex)
                    {
                        case 0:
                            TheButton = this.ButtonRate_0;
                            break;

                        case 1:
                            TheButton = this.ButtonRate_1;
                            break;
                        case 2:
                            TheButton = this.ButtonRate_2;
                            break;

                        case 3:
                            TheButton = this.ButtonRate_3;
                            break;
                        case 4:
                            TheButton = this.ButtonRate_4;
                            break;

                        case 5:
                            TheButton = this.ButtonRate_5; break;
                        case 6:
                            TheButton = this.ButtonRate_6;
                            break;
                        case 7:
                            TheButton = this.ButtonRate_7;
                            break;

                        case 8:
                            TheButton = this.ButtonRate_8;
                            break;

                        default:
                            LogFile.LogErrorNoException(
                                MethodName,
                                string.Format("Unhandled _selectedFlowIndex Case: {0}", this._selectedFlowIndex));
                            break;
                    }
                    if (TheButton != null)
                    {
                        // Passing true sets the same highlight that ResetUnitsButtonBackgrounds
                        // removes by passing false.
                        Utilities.UpdateChangedButtonBorder(TheButton, true);
                    }
                }

                // Verify that the TIME UNITS are correct
                if (this._selectedTimeIndex > -1)
                {
                    // Valid time indices are 0 to 3, matching ButtonTime_0 to ButtonTime_3.
                    switch (this._selectedTimeIndex)
                    {
                        case 0:
                            TheButton = this.ButtonTime_0;
                            break;
                        case 1:
                            TheButton = this.ButtonTime_1;
                            break;
                        case 2:
                            TheButton = this.ButtonTime_2;
                            break;

                        case 3:
                            TheButton = this.ButtonTime_3;
                            break;

                        default:
                            LogFile.LogErrorNoException(
                                MethodName,
                                string.Format("Unhandled _selectedTimeIndex Case: {0}", this._selectedTimeIndex));
                            break;
                    }
                    if (TheButton != null)
                    {
                        Utilities.UpdateChangedButtonBorder(TheButton, true);
                    }
                }

                // Verify that the TOTAL UNITS are correct
                if (this._selectedTotalIndex > -1)
                {
                    // Valid total indices are 0 to 14, matching ButtonTotal_0 to ButtonTotal_14.
                    switch (this._selectedTotalIndex)
                    {
                        case 0:
                            TheButton = this.ButtonTotal_0;
                            break;
                        case 1:
                            TheButton = this.ButtonTotal_1;
                            break;
                        case 2:
                            TheButton = this.ButtonTotal_2;
                            break;
                        case 3:
                            TheButton = this.ButtonTotal_3;
                            break;
                        case 4:
                            TheButton = this.ButtonTotal_4;
                            break;
                        case 5:
                            TheButton = this.ButtonTotal_5;
                            break;
                        case 6:
                            TheButton = this.ButtonTotal_6;
                            break;
                        case 7:
                            TheButton = this.ButtonTotal_7;
                            break;
                        case 8:
                            TheButton = this.ButtonTotal_8;
                            break;

                        case 9:
                            TheButton = this.ButtonTotal_9;
                            break;
                        case 10:
                            TheButton = this.ButtonTotal_10;
                            break;

                        case 11:
                            TheButton = this.ButtonTotal_11;
                            break;

                        case 12:
                            TheButton = this.ButtonTotal_12;
                            break;

                        case 13:
                            TheButton = this.ButtonTotal_13;
                            break;
                        case 14:
                            TheButton = this.ButtonTotal_14;
                            break;

                        default:
                            LogFile.LogErrorNoException(
                                MethodName,
                                string.Format("Unhandled _selectedTotalIndex Case: {0}", this._selectedTotalIndex));
                            break;
                    }
                    if (TheButton != null)
                    {
                        Utilities.UpdateChangedButtonBorder(TheButton, true);
                    }
                }
            }
            catch (Exception e)
            {
                LogFile.LogError(MethodName, e);
            }
        }

        #endregion GUI Processing

        #region Input Processing
        #region ComboBox

        /// <summary>
        /// For any ComboBoxes that need changed markings what aren't Numeric Value only
        /// and don't use a Button Group
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast expects a ComboBox sender. The control's Name is passed on and must match a
            // case in PropertyChanged(string, string), or the change is only logged.
            ComboBox comboBox = (ComboBox)sender;
            this.PropertyChanged(comboBox);
        }
        #endregion ComboBox

        #region CheckBox

        /// <summary>
        /// For any CheckBoxes that need changed markings
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked both go through the CheckBox overload, which reports the new
            // IsChecked value as text.
            CheckBox checkBox = (CheckBox)sender;
            this.PropertyChanged(checkBox);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            this.PropertyChanged(checkBox);
        }

        #endregion CheckBox

        #region Buttons Rate, Time & Total

        private void ButtonRate_Units_Click(object sender, RoutedEventArgs e)
        {
            // The three unit handlers do the same thing. Both the group and the chosen index come
            // from the button's name, not from the handler that ran.
            Button TheButton = (Button)sender;
            this.PropertyIndexChanged(TheButton);
        }

        private void ButtonTime_Units_Click(object sender, RoutedEventArgs e)
        {
            Button TheButton = (Button)sender;
            this.PropertyIndexChanged(TheButton);
        }

        private void ButtonTotal_Units_Click(object sender, RoutedEventArgs e)
        {
            Button TheButton = (Button)sender;
            this.PropertyIndexChanged(TheButton);
        }
        #endregion Buttons Rate, Time & Total

        /// <summary>
        /// IsChecked is a nullable bool. String.Format turns true into 'True', false into 'False'
        /// and null into an empty string, which never equals a formatted Globals bool and so counts
        /// as changed.
        /// </summary>
        private void PropertyChanged(CheckBox c) { this.PropertyChanged(c.Name, string.Format("{0}", c.IsChecked)); }

        /// <summary>
        /// Passes SelectedIndex as text, for example '3'. When nothing is selected, -1 becomes
        /// '-1'.
        /// </summary>
        private void PropertyChanged(ComboBox cbo) { this.PropertyChanged(cbo.Name, string.Format("{0}", cbo.SelectedIndex)); }

        private void PropertyIndexChanged(Button B)
        {
            // Names must have the form Group_Index: 'ButtonTotal_12' splits into 'ButtonTotal' and
            // '12', which become the Name and Value for PropertyChanged. A name without an
            // underscore yields only one part, and reading ButtonGroup[1] then throws.
            string[] ButtonGroup = B.Name.Split('_');
            this.PropertyChanged(ButtonGroup[0], ButtonGroup[1]);
        }

        /// <summary>
        /// A valid Input Property value has changed from its original value.
        /// </summary>
        private void PropertyChanged(string Name, string Value)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            // Holds the result of comparing the new value with Globals: true means the input now
            // differs and its row gets marked.
            bool ShowChanged_false_NotChanged_true_changed = false;
            // Stays null for names with no case, so nothing is marked for them.
            Border BorderToChange = null;

            // We don't want a thousand 'Changed' marks on everything when we Initialize...
            //  We only want to mark *Actual Selected* Input *Changes*...
            if (this._initializing)
            {
                // This mostly happens because the Index Changed brings us here, but when we are initializing the Controls, no need for that...
                return;
            }

            // Every case compares against Globals, the saved state, not against the value the
            // input had before this event. Changing an input back therefore clears its mark.
            switch (Name)
            {
                #region UNITS

                // A unit click takes effect in the remembered index at once, because no control
                // holds the choice. The comparison is done on text, for example '2' against
                // Settings_FlowUnitsIndex formatted as '2'. SetSelectedUnitsBackgrounds then moves
                // the highlight to the clicked button.
                case "ButtonRate":
                    // 'Value' is a  *Selected Index* for the '_selectedFlowIndex'
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_FlowUnitsIndex)) ? false : true;
                    BorderToChange = this.Border_RateUnits;
                    this._selectedFlowIndex = Utilities.ReturnValidInt(Value);
                    this.SetSelectedUnitsBackgrounds();
                    break;

                case "ButtonTime":
                    // 'Value' is a  *Selected Index* for the '_selectedTimeIndex'
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_TimeUnitsIndex)) ? false : true;
                    BorderToChange = this.Border_TimeUnits;
                    this._selectedTimeIndex = Utilities.ReturnValidInt(Value);
                    this.SetSelectedUnitsBackgrounds();
                    break;

                case "ButtonTotal":
                    // 'Value' is a  *Selected Index* for the '_selectedTotalIndex'
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_TotalUnitsIndex)) ? false : true;
                    BorderToChange = this.Border_TotalUnits;
                    this._selectedTotalIndex = Utilities.ReturnValidInt(Value);
                    this.SetSelectedUnitsBackgrounds();
                    // Total units carry a second border, which gets the same mark as
                    // Border_TotalUnits.
                    Utilities.UpdateChangedBorderBorder(
                        this.Border_TotalUnits2,
                        ShowChanged_false_NotChanged_true_changed);
                    break;

                #endregion UNITS

                #region GRAPH

                case "ComboBox_LineWidth":
                    // Value is the selected index as text. The item at that index is trimmed,
                    // parsed and reformatted with '{0}', so both sides use the same general
                    // format. For example, index 8 gives '  2.00', then 2.0, then '2', equal to a
                    // stored 2.0 formatted as '2', so nothing is marked; index 9 gives '2.25' and
                    // the row is marked.
                    ShowChanged_false_NotChanged_true_changed =
                        (string.Format("{0}", Utilities.ReturnValidDouble(string.Format("{0}", this.ComboBox_LineWidth.Items[Utilities.ReturnValidInt(Value)]).Trim()))
                            == string.Format("{0}", Globals.Settings_LineWidth)) ? false : true;
                    BorderToChange = this.Border_LineWidth;
                    break;

                // Color and type settings are indices, so the index text is compared directly; for
                // example, index 10 gives '10', which equals a stored 10.
                case "ComboBox_LineColor":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_LineColor)) ? false : true;
                    BorderToChange = this.Border_LineColor;
                    break;

                case "ComboBox_FlowMarkerSize":
                    ShowChanged_false_NotChanged_true_changed =
                        (string.Format("{0}", Utilities.ReturnValidDouble(string.Format("{0}", this.ComboBox_FlowMarkerSize.Items[Utilities.ReturnValidInt(Value)]).Trim()))
                            == string.Format("{0}", Globals.Settings_FlowMarkerSize)) ? false : true;
                    BorderToChange = this.Border_FlowMarkerSize;
                    break;

                case "ComboBox_FlowMarkerColor":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_FlowMarkerColor)) ? false : true;
                    BorderToChange = this.Border_FlowMarkerColor;
                    break;

                case "ComboBox_FlowMarkerType":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_FlowMarkerType)) ? false : true;
                    BorderToChange = this.Border_FlowMarkerType;
                    break;

                case "ComboBox_EventMarkerSize":
                    ShowChanged_false_NotChanged_true_changed =
                        (string.Format("{0}", Utilities.ReturnValidDouble(string.Format("{0}", this.ComboBox_EventMarkerSize.Items[Utilities.ReturnValidInt(Value)]).Trim()))
                            == string.Format("{0}", Globals.Settings_EventMarkerSize)) ? false : true;
                    BorderToChange = this.Border_EventMarkerSize;
                    break;

                case "ComboBox_EventMarkerType":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_EventMarkerType)) ? false : true;
                    BorderToChange = this.Border_EventMarkerType;
                    break;

                // Checkbox cases compare 'True' or 'False' with the Globals bool formatted the
                // same way, so the letter case of both strings already matches.
                case "CheckBox_FlowChartYAxisAutomaticMinimum":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_FlowChartYAxisAutomaticMinimum)) ? false : true;
                    BorderToChange = this.Border_FlowChartYAxisAutomaticMinimum;
                    break;

                case "CheckBox_ExportChartReportInLandscape":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_ExportChartReportInLandscape)) ? false : true;
                    BorderToChange = this.Border_ExportChartReportInLandscape;
                    break;

                #endregion GRAPH

                #region DATA

                case "ComboBox_DefaultDataFolder":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_DefaultDataFolder)) ? false : true;
                    BorderToChange = this.Border_DefaultDataFolder;
                    break;

                case "CheckBox_ExportLogInDLF2":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_ExportLogInDLF2)) ? false : true;
                    BorderToChange = this.Border_ExportLogInDLF2;
                    break;

                case "CheckBox_DayReportExportIncludesMinAvg":
                    // These two compare in lower case. Both sides come from bool formatting, so
                    // the result is the same as a plain comparison.
                    ShowChanged_false_NotChanged_true_changed =
                        (Value.ToLowerInvariant() == (Globals.Settings_DayReportExportIncludesMinAvg.ToString().ToLowerInvariant()))
                            ? false
                            : true;
                    BorderToChange = this.Border_DayReportExportIncludesMinAvg;
                    break;

                case "CheckBox_ExportDatesAsLocal":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value.ToLowerInvariant() == (Globals.Settings_ExportDatesAsLocal.ToString().ToLowerInvariant()))
                            ? false
                            : true;
                    BorderToChange = this.Border_ExportDatesAsLocal;
                    break;

                #endregion DATA

                #region COMMUNICATIONS

                case "CheckBox_COMDetectionDisplayPorts":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_COMDetectionDisplayPorts)) ? false : true;
                    BorderToChange = this.Border_COMDetectionDisplayPorts;
                    break;

                case "ComboBox_SerialCommandTransmitDelaySecondsAfterCommand":
                    // Value is the SelectedIndex text, matching the index that SaveAllParameters
                    // stores for this setting.
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format(
                            "{0}",
                            Globals.Settings_SerialCommandTransmitDelaySecondsAfterCommand)) ? false : true;
                    BorderToChange = this.Border_SerialCommandTransmitDelaySecondsAfterCommand;
                    break;

                case "CheckBox_AttentionWakeupDelay":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_AttentionWakeupDelay)) ? false : true;
                    BorderToChange = this.Border_AttentionWakeupDelay;
                    break;

                case "CheckBox_AutomaticUpdate":
                    ShowChanged_false_NotChanged_true_changed =
                        (Value == string.Format("{0}", Globals.Settings_AutomaticUpdate)) ? false : true;
                    BorderToChange = this.Border_AutomaticUpdate;
                    break;

                case "ComboBox_Settings_Comms_Max_Settings_Errors":
                    ShowChanged_false_NotChanged_true_changed = (Value == string.Format("{0}", Globals.Settings_Comms_Max_Settings_Errors)) ? false : true;
                    BorderToChange = this.Border_Settings_Comms_Max_Settings_Errors;
                    break;

                #endregion COMMUNICATIONS

                // A control wired to these handlers whose name has no case ends here. It is
                // logged, no border is marked and _propertiesChanged is left as it was.
                default:
                    LogFile.LogErrorNoException(MethodName, "Unhandled Case: " + Name);
                    break;
            }

            // Keep track of all changed Properties/Settings
            if (ShowChanged_false_NotChanged_true_changed)
            {
                this._propertiesChanged = true;
            }

            // Update the 'Changed' appearance, if needed...
            if (BorderToChange != null)
            {
                // Passes the comparison result either way, so returning an input to its Globals
                // value removes its highlight as well.
                Utilities.UpdateChangedBorderBorder(
                    BorderToChange,
                    ShowChanged_false_NotChanged_true_changed);
            }
        }
        #endregion Input Processing

        /// <summary>
        /// Configures this Window for either 'Normal' or 'Expert' operation.
        /// </summary>
        private void ConfigureForExpertMode()
        {
            // Any value other than true counts as normal mode. Only these three communications
            // inputs depend on the mode, and while disabled they are still loaded, compared and
            // saved.
            if (true != Globals.ExpertMode)
            {
                this.ComboBox_SerialCommandTransmitDelaySecondsAfterCommand.IsEnabled = false;
                this.CheckBox_AttentionWakeupDelay.IsEnabled = false;
                this.ComboBox_Settings_Comms_Max_Settings_Errors.IsEnabled = false;
            }
            else
            {
                this.ComboBox_SerialCommandTransmitDelaySecondsAfterCommand.IsEnabled = true;
                this.CheckBox_AttentionWakeupDelay.IsEnabled = true;
                this.ComboBox_Settings_Comms_Max_Settings_Errors.IsEnabled = true;
            }
        }

        #region GUI Placement Processing
        /// <summary>
        /// Runs once the window's native handle exists and before the window is first shown, so the
        /// restored placement is in place when it appears. The base call comes first so the handle
        /// is set up before placement is applied.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Attempt to start with the last placement options...
            WindowPlacement.ApplyPlacement(this);
        }

        /// <summary>
        /// Saves the window placement on close and leaves e.Cancel untouched, so it never stops the
        /// window from closing.
        /// </summary>
        private void ClosingTrigger(object sender, CancelEventArgs e)
        {
            WindowPlacement.SavePlacement(this);
        }
        #endregion GUI Placement Processing
    }
}
