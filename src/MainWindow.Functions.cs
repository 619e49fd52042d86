/*
 * Drives the main window's reactions to flags, dialogs and state changes. Pending toggle flags
 * flip the visibility of the graph, status bar, range bar and toolbar, and are then cleared.
 * DoFilter only records the user's choice in bApplyFilter, bRemoveFilter and
 * Globals.FilterValue_Current; SetFilterInEffect later acts on those flags and clears them.
 * UpdateStateToolBarsAndMenus moves MainNextState into MainCurrentState, and
 * UpdateUserInterfaceForState turns that state into enable or disable requests for menu items,
 * toolbar buttons and command bindings. Command bindings count as enabled while their padded
 * command text is present in CommandBindingEnabledString. Save-as and export switch to BUSY first
 * and restore the state in their finally blocks.
 */
using FlowInspector3.Properties;
using OxyPlot.Wpf;
using Serilog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static FlowInspector3.MainWindow;

namespace FlowInspector3
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Handles four pending toggle flags in a fixed order: graph, status bar, range bar,
        /// toolbar. Each set flag flips its element between Visible and Hidden, logs the new
        /// visibility and is then cleared, so the element toggles once per request. Any number of
        /// flags can be handled in one call. Hidden, unlike Collapsed, keeps the element's layout
        /// space, so the rest of the window does not reflow when a bar disappears.
        /// </summary>
        private void ToggleToolbars()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(ThisFuncName, false);                      ///       FunctionEntry and FunctionExit() trace messages are output using Trace.WriteLine and TextWriterTraceListener Class TraceListener.  See REF_080 in FlowInspector3Main.cs for notes about this.

            // An exception stops the whole sequence. The flag that failed and every flag after it
            // stay set and are handled on the next call.
            try
            {
                // TOOLBAR\\
                // Toggle Toolbar Graph
                if (bToggleGraph)
                {
                    // Only Visible counts as shown here. An element that is Collapsed is treated
                    // as hidden and switched to Visible.
                    if (MainPlotView.Visibility == Visibility.Visible)
                    {
                        MainPlotView.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        MainPlotView.Visibility = Visibility.Visible;
                    }
                    // Logged before the flag is cleared, so the message always reports the flag as
                    // True next to the visibility that was just applied.
                    LogFile.LogInfo(ThisFuncName, $"{nameof(bToggleGraph)}: {bToggleGraph}, Set {nameof(MainPlotView)}.Visibility: {MainPlotView.Visibility}", false, false);
                    // Clearing the flag makes the toggle one-shot. Without this, each later call
                    // would flip the graph back and forth.
                    bToggleGraph = false;
                }

                // Toggle Toolbar StatusBar
                if (bToggleStatusBar)
                {
                    // Status bar toggle. It uses the same Visible/Hidden flip and one-shot flag as
                    // the graph toggle above.
                    if (StatusBarMain.Visibility == Visibility.Visible)
                    {
                        StatusBarMain.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        StatusBarMain.Visibility = Visibility.Visible;
                    }
                    LogFile.LogInfo(ThisFuncName, $"{nameof(bToggleStatusBar)}: {bToggleStatusBar}, Set {nameof(StatusBarMain)}.Visibility: {StatusBarMain.Visibility}", false, false);
                    bToggleStatusBar = false;
                }

                // Toggle Toolbar RangeBar
                if (bToggleRangeBar)
                {
                    // Range bar toggle, with the same flip-then-clear pattern.
                    if (ToolBarRangeBar.Visibility == Visibility.Visible)
                    {
                        ToolBarRangeBar.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        ToolBarRangeBar.Visibility = Visibility.Visible;
                    }
                    LogFile.LogInfo(ThisFuncName, $"{nameof(bToggleRangeBar)}: {bToggleRangeBar}, Set {nameof(ToolBarRangeBar)}.Visibility: {ToolBarRangeBar.Visibility}", false, false);
                    bToggleRangeBar = false;
                }

                // Toggle Toolbar
                if (bToggleToolBar)
                {
                    // Main toolbar toggle, with the same flip-then-clear pattern.
                    if (ToolBarToolBar.Visibility == Visibility.Visible)
                    {
                        ToolBarToolBar.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        ToolBarToolBar.Visibility = Visibility.Visible;
                    }
                    LogFile.LogInfo(ThisFuncName, $"{nameof(bToggleToolBar)}: {bToggleToolBar}, Set {nameof(ToolBarToolBar)}.Visibility: {ToolBarToolBar.Visibility}", false, false);
                    bToggleToolBar = false;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }

        /// <summary>
        /// A check is due only when Settings_AutomaticUpdate is on and either
        /// Globals.LastUpdateCheck cannot be parsed as a date or at least 7 days have passed since
        /// it. For example, a last check 3.5 days ago logs "Only 3.500/7 day(s) elapsed, Skipping."
        /// and does nothing more, while 7.2 days ago calls CheckForUpdate(true). The status text is
        /// cleared at the end on every path that does not throw.
        /// </summary>
        private void DoAutomaticUpdateCheck()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            try
            {
                bool bUpdateCheckDue = false;
                // Set before the settings test, so the user sees this text even when automatic
                // checking is disabled and the method only logs and returns.
                Globals.StatusAtomicText = "Checking Automatic Update Status ..";
                // Do check if option "Automatically Check for Update" is checked and check is due..
                if (Globals.Settings_AutomaticUpdate)
                {
                    // DateTime.TryParse uses the current culture. An empty or unparsable
                    // LastUpdateCheck falls to the else branch and is treated as never checked,
                    // which forces a check.
                    if (DateTime.TryParse(Globals.LastUpdateCheck, out DateTime LUC))
                    {
                        Globals.StatusAtomicText = string.Format("Last Checked: {0}", LUC);
                        // The threshold is compared against fractional TotalDays, so 6.99 days
                        // still skips. A LastUpdateCheck in the future gives a negative elapsed
                        // time and also skips.
                        if (DateTime.Now.Subtract(LUC).TotalDays >= 7.0)
                        {
                            Globals.StatusAtomicText = "Checking for update..";
                            bUpdateCheckDue = true;
                        }
                        else
                        {
                            // The 7 in this message is a separate literal from the 7.0 threshold
                            // above, so changing the interval means changing both.
                            LogFile.LogInfo(ThisFuncName, string.Format("Most recent check was {0} => Only {1}/{2} day(s) elapsed, Skipping.", LUC, DateTime.Now.Subtract(LUC).TotalDays.ToString("0.000"), 7), false, false);
                            Globals.StatusAtomicText = "";
                        }
                    }
                    else
                    {
                        // An unparsable timestamp sets the same "due" state as an expired one.
                        Globals.StatusAtomicText = "Checking for update..";
                        bUpdateCheckDue = true;
                    }
                }
                else
                {
                    LogFile.LogInfo(ThisFuncName, "Automatic Update Checking Disabled by Settings, Skipping.", false, false);
                }
                // Proceed with Check for Update if conditions are right..
                if (bUpdateCheckDue)
                {
                    // Runs only after bUpdateCheckDue was set above, so a disabled setting or a
                    // recent check never reaches this call.
                    CheckForUpdate(true);
                }
                // Cleared after CheckForUpdate returns, so any status text the check left behind
                // is replaced by an empty one.
                Globals.StatusAtomicText = "";
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }

        /// <summary>
        /// Shows FilterWindow modally with the active device type, whether a filter is applied and
        /// the current filter value. It never touches the chart itself. On a Yes result it stores
        /// the new value and sets bApplyFilter, or it sets bRemoveFilter, and SetFilterInEffect
        /// later does the actual apply or remove. With no viewModel loaded it only logs.
        /// </summary>
        public void DoFilter()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (viewModel != null)
                {
                    Globals.StatusAtomicText = "Showing Averaging Filter ..";

                    // Show Filter Window to Apply/Change/Remove Filter
                    FilterWindow dlg = new FilterWindow(Globals.MainDeviceTypeActive, Globals.FilterValue_IsApplied, Globals.FilterValue_Current);
                    // ShowDialog blocks until the filter window closes, so the result fields read
                    // below are final.
                    dlg.ShowDialog();
                    // Brings the main window back to the foreground after the modal dialog closes.
                    Activate();

                    // Apply/Change/Remove and re-Plot
                    if (dlg.CloseResult == MessageBoxResult.Yes)
                    {
                        // ApplyFilter is tested first, so if the dialog reports both apply and
                        // remove, only the apply request is recorded. Any CloseResult other than
                        // Yes leaves both flags and the stored value unchanged.
                        if (dlg.ApplyFilter)
                        {
                            // Stored before the flag is set because SetFilterInEffect reads
                            // Globals.FilterValue_Current when it reapplies the filter.
                            Globals.FilterValue_Current = dlg.NewFilterValue;
                            bApplyFilter = true;
                        }
                        else if (dlg.RemoveFilter == true)
                        {
                            bRemoveFilter = true;
                        }
                    }
                    Globals.StatusAtomicText = "";
                }
                else
                {
                    LogFile.LogInfo(ThisFuncName, "Filter Change requested, No Chart Data Loaded..", false, false);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }

        /// <summary>
        /// Consumes the request flags set by DoFilter. It removes the filter when bRemoveFilter is
        /// set and applies Globals.FilterValue_Current when bApplyFilter is set, each with a branch
        /// for whether a filter is already applied. Remove is tested before apply, so if both flags
        /// are set, remove wins. The finally block clears both flags and the status text on every
        /// path, so each request is acted on at most once, even if it throws.
        /// </summary>
        public void SetFilterInEffect()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (viewModel != null)
                {
                    // Remove while applied. This updates the view model, the status text, the
                    // changed-border marker and the filter icon, then may redraw the chart.
                    if (bRemoveFilter && Globals.FilterValue_IsApplied)
                    {
                        Globals.StatusAtomicText = "Removing Averaging Filter ..";
                        // viewModel.RemoveFilter runs before Globals.FilterValue_IsApplied is
                        // cleared, so the icon update below sees the new unfiltered state.
                        viewModel.RemoveFilter();
                        TextBlockStatusFilter.Text = "Averaging Filter: OFF";
                        Globals.FilterValue_IsApplied = false;
                        // Passing false clears the changed-border marker on the filter status
                        // text. The apply branches pass true to show it.
                        Utilities.UpdateChangedBorder(TextBlockStatusFilter, false);
                        // Called after the applied flag is updated so the icon's selected look
                        // matches the new state. The enabled part reuses the button's current
                        // IsEnabled.
                        SetToolbarButtonEnabledSelectedForegroundBackground(PackIconFilter2, ButtonFilter2.IsEnabled, Globals.FilterValue_IsApplied);
                        // The chart is not redrawn while a file is loading or the screen is being
                        // cleared. Those flows draw or empty the chart themselves, and a redraw
                        // here would run in the middle of them.
                        if (!_LoadingFile && !_ClearingScreen)
                        {
                            LoadChartFromDataAndSettings(true); // Regenerate Chart
                        }
                    }
                    else if (bRemoveFilter && !Globals.FilterValue_IsApplied)
                    {
                        // Remove while nothing is applied. It logs the redundant request but still
                        // runs the same reset steps, so the view model and the UI end up in the
                        // unfiltered state whatever they held before.
                        Globals.StatusAtomicText = "Removing Averaging Filter ..";
                        LogFile.LogInfo(ThisFuncName, "Filter Remove requested, No Filter In Effect..", false, false);
                        viewModel.RemoveFilter();
                        TextBlockStatusFilter.Text = "Averaging Filter: OFF";
                        Globals.FilterValue_IsApplied = false;
                        Utilities.UpdateChangedBorder(TextBlockStatusFilter, false);
                        SetToolbarButtonEnabledSelectedForegroundBackground(PackIconFilter2, ButtonFilter2.IsEnabled, Globals.FilterValue_IsApplied);
                        if (!_LoadingFile && !_ClearingScreen)
                        {
                            LoadChartFromDataAndSettings(true); // Regenerate Chart
                        }
                    }
                    else if (bApplyFilter && Globals.FilterValue_IsApplied)
                    {
                        // Apply while already applied. This is the path for changing the filter
                        // value: the view model is refiltered with the value DoFilter just stored.
                        Globals.StatusAtomicText = "Applying Averaging Filter ..";
                        LogFile.LogInfo(ThisFuncName, "Filter Apply requested, Filter Already In Effect ..", false, false);
                        // Reads the value stored by DoFilter. A new value replaces the old one
                        // rather than being stacked on top of it in this call.
                        viewModel.ApplyFilter(Globals.FilterValue_Current);
                        TextBlockStatusFilter.Text = "Averaging Filter: ON";
                        Utilities.UpdateChangedBorder(TextBlockStatusFilter, true);
                        Globals.FilterValue_IsApplied = true;
                        SetToolbarButtonEnabledSelectedForegroundBackground(PackIconFilter2, ButtonFilter2.IsEnabled, Globals.FilterValue_IsApplied);
                        // Applying always regenerates the chart. The remove branches regenerate
                        // it only while no file is loading and the screen is not being cleared.
                        LoadChartFromDataAndSettings(true); // Regenerate Chart
                    }
                    else if (bApplyFilter && !Globals.FilterValue_IsApplied)
                    {
                        // First apply. The steps match the branch above except for the log line.
                        Globals.StatusAtomicText = "Applying Averaging Filter ..";
                        // Globals.FilterValue_Current must already hold a value the view model
                        // accepts; DoFilter sets it from the dialog before raising the flag.
                        viewModel.ApplyFilter(Globals.FilterValue_Current);
                        TextBlockStatusFilter.Text = "Averaging Filter: ON";
                        Utilities.UpdateChangedBorder(TextBlockStatusFilter, true);
                        Globals.FilterValue_IsApplied = true;
                        SetToolbarButtonEnabledSelectedForegroundBackground(PackIconFilter2, ButtonFilter2.IsEnabled, Globals.FilterValue_IsApplied);
                        // Applying always redraws, even while a file is loading, unlike the remove
                        // branches.
                        LoadChartFromDataAndSettings(true); // Regenerate Chart
                    }
                }
                else
                {
                    // Reached when a request arrives with no chart data. The finally block still
                    // discards the pending flags, so the request is not retried later.
                    LogFile.LogInfo(ThisFuncName, "Filter Change requested, No Chart Data Loaded..", false, false);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
            finally
            {
                // Clearing here covers both the normal paths and the exception path, so a failed
                // apply is not repeated by a later call.
                bApplyFilter = false;
                bRemoveFilter = false;
                Globals.StatusAtomicText = "";
            }
        }

        /// <summary>
        /// Shows InformationWindow with the active device type and the chart's current start and
        /// end times. With no viewModel it silently does nothing. The status text is restored after
        /// the dialog closes.
        /// </summary>
        private void ViewInformation()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            Utilities.OutputFunction(ThisFuncName, false);                                                     ///       FunctionEntry() and FunctionExit() trace messages are output using Trace.WriteLine and TextWriterTraceListener Class TraceListener.  See REF_080 in FlowInspector3Main.cs for notes about this.
            try
            {
                if (viewModel != null)
                {
                    Globals.StatusAtomicText = "Showing Information ..";
                    // The chart range is read once, when the window opens. Changes to the chart
                    // while the modal window is open cannot happen because ShowDialog blocks the
                    // main window.
                    InformationWindow dlg = new InformationWindow(Globals.MainDeviceTypeActive, viewModel.ChartStartDateTime, viewModel.ChartEndDateTime);
                    dlg.ShowDialog();
                    Activate();
                    Globals.StatusAtomicText = "";
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }

        /// <summary>
        /// Shows DayReportWindow for the active device type when chart data is loaded. Only the
        /// device type is passed, not the chart range.
        /// </summary>
        public void ViewDayReport()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            Utilities.OutputFunction(ThisFuncName, false);                                                     ///       FunctionEntry() and FunctionExit() trace messages are output using Trace.WriteLine and TextWriterTraceListener Class TraceListener.  See REF_080 in FlowInspector3Main.cs for notes about this.
            try
            {
                if (viewModel != null)
                {
                    Globals.StatusAtomicText = "Showing Day Report ..";
                    // Unlike the information window, no start or end time is handed over here.
                    DayReportWindow dlg = new DayReportWindow(Globals.MainDeviceTypeActive);
                    dlg.ShowDialog();
                    Activate();
                    Globals.StatusAtomicText = "";
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }

        /// <summary>
        /// Appends a state to MainStateHistory with no duplicate check or size limit.
        /// UpdateStateToolBarsAndMenus calls it only on a real state change, so consecutive entries
        /// differ.
        /// </summary>
        public void AddStateHistory(MainWindowState StateToAdd)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Called before MainCurrentState is updated, so the last history entry is always
                // the state being entered, not the one being left.
                MainStateHistory.Add(StateToAdd);
            }
            catch(Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }

        /// <summary>
        /// Applies MainNextState only when it differs from MainCurrentState. This keeps history
        /// free of repeats and avoids redoing the long run of enable/disable calls when the same
        /// state is requested twice, for example BUSY set twice in a row.
        /// </summary>
        public void UpdateStateToolBarsAndMenus()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Filter out "false" state changes from somewhere..
                if (MainCurrentState != MainNextState)
                {
                    // Before leaving, insert new current on history..
                    AddStateHistory(MainNextState);
                    // The order matters. History gets the new state, then it becomes current, then
                    // UpdateUserInterfaceForState reads MainCurrentState to pick which controls to
                    // enable.
                    MainCurrentState = MainNextState;
                    UpdateUserInterfaceForState();
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }

        /// <summary>
        /// Turns MainCurrentState into five flags, then sends each control an (Enable, Disable)
        /// pair built from them. File-dependent items are enabled only in FILE_OPEN. General items
        /// are enabled in FILE_OPEN and NO_FILE_OPEN and disabled in busy states. Events items
        /// follow the file-dependent rule only for FT_DATA and AG_NEW_DATA devices.
        /// DISPLAY_CHILD_WINDOW returns before anything changes. In every other state the pairs are
        /// never both true or both false.
        /// </summary>
        public void UpdateUserInterfaceForState()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Set only for NO_FILE_OPEN. It lets general items be enabled with no file loaded.
                bool DoNoFileOpenControls_Enabled = false;
                // Also set only for NO_FILE_OPEN. It disables file-dependent items when no file is
                // loaded.
                bool DoNoFileOpenControls_Disabled = false;
                // Set only for FILE_OPEN. It is the single way file-dependent items become
                // enabled.
                bool DoFileOpenValidControls_Enabled = false;
                // Set for UNKNOWN, the busy-style states and any unlisted state. It disables every
                // group.
                bool DoBusyControls_Disabled = false;
                // Set in every listed state that reaches the controls. With busy, it makes events
                // items for other device types always disabled.
                bool DoNeverEnableItems = false;
                switch (MainCurrentState)
                {
                    // UNKNOWN gets the same flags as the busy states, so nothing is usable until a
                    // real state is entered.
                    case MainWindowState.UNKNOWN:
                        DoBusyControls_Disabled = true;
                        DoNeverEnableItems = true;
                        break;
                    // These four states share one treatment: everything is disabled, including
                    // Exit and Help.
                    case MainWindowState.BUSY:
                    case MainWindowState.LOADING:
                    case MainWindowState.SERIAL_COMMANDS:
                    case MainWindowState.SHUTDOWN:
                        DoBusyControls_Disabled = true;
                        DoNeverEnableItems = true;
                        break;
                    // Returning early leaves every control exactly as the previous state set it.
                    case MainWindowState.DISPLAY_CHILD_WINDOW:
                        // Do not change anything, command disbaled currently and previous state restored when CW closes..
                        return;
                    // FILE_OPEN enables both file-dependent and general items.
                    case MainWindowState.FILE_OPEN:
                        DoFileOpenValidControls_Enabled = true;
                        DoNeverEnableItems = true;
                        break;
                    // NO_FILE_OPEN enables general items and disables file-dependent ones, since
                    // both of its flags are set.
                    case MainWindowState.NO_FILE_OPEN:
                        DoNoFileOpenControls_Enabled = true;
                        DoNoFileOpenControls_Disabled = true;
                        DoNeverEnableItems = true;
                        break;
                    // An unlisted state is handled like busy and logged. DoNeverEnableItems stays
                    // false here, but the busy flag alone still disables every group.
                    default:
                        DoBusyControls_Disabled = true;
                        LogFile.LogErrorNoException(ThisFuncName, string.Format("Unhandled Current MainWindowState: {0}", MainCurrentState), false, false);
                        break;
                }

                // Item overrides based on current system state, do not enable these..
                SetControlEnabledDisabled(ref this.MenuFileClear, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));     //MenuFileClear Override, only allows Disable..
                SetControlEnabledDisabled(ref this.MenuFileSaveAs, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //MenuFileSaveAs Override, only allows Disable..
                SetControlEnabledDisabled(ref this.MenuFilePrint, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //MenuFilePrint Override, only allows Disable..
                SetControlEnabledDisabled(ref this.MenuFileExportCSV, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //MenuFileExportCSV Override, only allows Disable..
                SetControlEnabledDisabled(ref this.MenuFileExportTXT, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //MenuFileExportTXT Override, only allows Disable..
                SetControlEnabledDisabled(ref this.MenuShowDayReport, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled)); //MenuShowDayReport Override, only allows Disable..
                SetControlEnabledDisabled(ref this.MenuShowFileInfo, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));   //MenuShowFileInfo Override, only allows Disable..
                SetControlEnabledDisabled(ref this.MenuShowAveragingFilter, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));   //MenuShowAveragingFilter Override, only allows Disable..
                SetControlEnabledDisabled(ref this.MenuViewOriginal, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //MenuViewOriginal Override, only allows Disable..
                SetControlEnabledDisabled(ref this.MenuShowSelectDates, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //MenuShowSelectDates Override, only allows Disable..
                SetControlEnabledDisabled(ref this.ButtonClear2, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //ButtonClear2 Override, only allows Disable..
                SetControlEnabledDisabled(ref this.ButtonPrint2, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //ButtonPrint2 Override, only allows Disable..
                SetControlEnabledDisabled(ref this.ButtonDayReport2, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //ButtonDayReport2 Override, only allows Disable..
                SetControlEnabledDisabled(ref this.ButtonMoreInfo2, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //ButtonMoreInfo2 Override, only allows Disable..
                SetControlEnabledDisabled(ref this.ButtonFilter2, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //ButtonFilter2 Override, only allows Disable..
                SetControlEnabledDisabled(ref this.ButtonOriginal2, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //ButtonOriginal2 Override, only allows Disable..
                SetControlEnabledDisabled(ref this.ButtonDate2, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //ButtonDate2 Override, only allows Disable..
                // Command bindings use the non-ref overload, which records enablement in
                // CommandBindingEnabledString rather than on a control property.
                SetControlEnabledDisabled(this.CommandBindingExportCSV, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingExportCSV Override, only allows Disable..
                SetControlEnabledDisabled(this.CommandBindingExportTXT, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingExportTXT Override, only allows Disable..
                SetControlEnabledDisabled(this.CommandBindingClear, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingClear Override, only allows Disable..
                SetControlEnabledDisabled(this.CommandBindingPrint, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingPrint Override, only allows Disable..
                SetControlEnabledDisabled(this.CommandBindingSaveAs, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingSaveAs Override, only allows Disable..
                SetControlEnabledDisabled(this.CommandBindingDayReport, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingDayReport Override, only allows Disable..
                SetControlEnabledDisabled(this.CommandBindingMoreInfo, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingMoreInfo Override, only allows Disable..
                SetControlEnabledDisabled(this.CommandBindingFilter, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingFilter Override, only allows Disable..
                SetControlEnabledDisabled(this.CommandBindingToggleGraph, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingToggleGraph Override, only allows Disable..
                SetControlEnabledDisabled(this.CommandBindingShowOriginal, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingShowOriginal Override, only allows Disable..
                SetControlEnabledDisabled(this.CommandBindingSelectDates, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingSelectDates Override, only allows Disable..
                // EVENTS ALLOWED ONLY FOR FT AND AG NEW\\
                if (Globals.MainDeviceTypeActive == DeviceTypes.FT_DATA || Globals.MainDeviceTypeActive == DeviceTypes.AG_NEW_DATA)
                {
                    // Events items for these device types follow the same file-dependent pairs as
                    // the block above.
                    SetControlEnabledDisabled(ref this.MenuViewEvents, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //MenuViewEvents Override, only allows Disable..
                    SetControlEnabledDisabled(ref this.ButtonEvents2, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //ButtonEvents2 Override, only allows Disable..
                    SetControlEnabledDisabled(this.CommandBindingToggleEvents, DoFileOpenValidControls_Enabled, (DoNoFileOpenControls_Disabled || DoBusyControls_Disabled));    //CommandBindingToggleEvents Override, only allows Disable..
                }
                else
                {
                    // For other device types Enable is always false and Disable is always true:
                    // each state that reaches here sets DoNeverEnableItems or the busy flag. The
                    // events controls therefore stay disabled.
                    SetControlEnabledDisabled(ref this.MenuViewEvents, false, (DoNeverEnableItems || DoBusyControls_Disabled));    //MenuViewEvents Override, Events Not Allowed..
                    SetControlEnabledDisabled(ref this.ButtonEvents2, false, (DoNeverEnableItems || DoBusyControls_Disabled));    //ButtonEvents2 Override, Events Not Allowed..
                    SetControlEnabledDisabled(this.CommandBindingToggleEvents, false, (DoNeverEnableItems || DoBusyControls_Disabled));    //CommandBindingToggleEvents Override, Events Not Allowed..
                }

                // Normal Items that can be enabled or disabled by normal and busy states..
                SetControlEnabledDisabled(ref MenuFileOpen, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuFileRecent, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuFileEncryptFile, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuFileDecryptFile, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuFileExit, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuDataLoggerDetectAndSetupAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuDataLoggerDetectAndDownloadAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuDataLoggerSetupOldAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuDataLoggerDownloadOldAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuDataLoggerSetupAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuDataLoggerDownloadAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuDataLoggerSetupFT, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuDataLoggerDownloadFT, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuShowAGRTCSetup, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuShowFTRTCSetup, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuShowUnits, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuShowCOMPorts, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuShowLogFile, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuShowLogFolder, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuShowSettings, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuViewToolbar, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuViewRangebar, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuViewStatusbar, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuViewGraph, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuHelpHelp, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuHelpCheckUpdate, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.MenuHelpAbout, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                // Toolbar buttons go through the Button overload, which also recolours each
                // button's icon to match.
                SetControlEnabledDisabled(ref this.ButtonOpen2, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.ButtonRecent2, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.ButtonUnits2, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(ref this.ButtonSettings2, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                // General commands that use the same flags as the general menu items.
                SetControlEnabledDisabled(this.CommandBindingOpen, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingRecent, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingEncryptFile, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingDecryptFile, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingExit, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingDetectAndSetupAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingDetectAndDownloadAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingSetupFT, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingDownloadFT, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingAGRTCSetup, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingFTRTCSetup, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingSetupAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingDownloadAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingSetupOldAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingDownloadOldAG, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingUnits, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingCOMPorts, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingLogFile, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingLogFolder, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingSettings, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingToggleToolBar, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingToggleRangeBar, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingToggleStatusBar, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingAbout, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingCheckUpdate, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                SetControlEnabledDisabled(this.CommandBindingHelp, (DoFileOpenValidControls_Enabled || DoNoFileOpenControls_Enabled), DoBusyControls_Disabled);
                Utilities.Wait(1.0);  // Wait a bit so the menu or toolbar button enable changes do not lock the Window..
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }

        // Control and Command Enable/Disable.. (Control C-# object, Command ICommand or CommandBinding)
        public void SetControlEnabledDisabled(ref MenuItem Item, bool Enable, bool Disable)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            try
            {
                // Exactly one of Enable and Disable is expected to be true. Equal flags log a
                // warning and leave the item unchanged, whether both are true or both are false.
                if (Enable == Disable)
                {
                    LogFile.LogWarning(ThisFuncName, $"Updating Control.IsEnabled (or similar..), Control: {Item.Name}, Do_Enable: {Enable}, Do_Disable: {Disable}, FIX THIS.", false, false);
                    return;
                }
                // IsEnabled changes only when it differs from the request. An item that already
                // matches is left alone.
                if (Item.IsEnabled && Disable)
                {
                    // Negation is used because this branch requires IsEnabled to be true, so the
                    // result is false. The branch below turns false into true the same way.
                    Item.IsEnabled = !Item.IsEnabled;
                }
                else if (!Item.IsEnabled && Enable)
                {
                    Item.IsEnabled = !Item.IsEnabled;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }
        /// <summary>
        /// Same rule as the MenuItem overload: one of the two flags must be true, and IsEnabled
        /// flips only when it differs from the request.
        /// </summary>
        public void SetControlEnabledDisabled(ref Xceed.Wpf.Toolkit.DateTimePicker Item, bool Enable, bool Disable)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            try
            {
                // Equal flags log the control's name and return without changing it.
                if (Enable == Disable)
                {
                    LogFile.LogWarning(ThisFuncName, $"Updating Control.IsEnabled (or similar..), Control: {Item.Name}, Do_Enable: {Enable}, Do_Disable: {Disable}, FIX THIS.", false, false);
                    return;
                }
                if (Item.IsEnabled && Disable)
                {
                    Item.IsEnabled = !Item.IsEnabled;
                }
                else if (!Item.IsEnabled && Enable)
                {
                    Item.IsEnabled = !Item.IsEnabled;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }
        /// <summary>
        /// Applies the same enable rule as the MenuItem overload, then matches the button by its
        /// Name string to recolour its PackIcon. Renaming a button in markup without updating its
        /// case here sends it to the default branch. There the enable change still happens but the
        /// icon keeps its old look.
        /// </summary>
        public void SetControlEnabledDisabled(ref Button Item, bool Enable, bool Disable)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            try
            {
                if (Enable == Disable)
                {
                    LogFile.LogWarning(ThisFuncName, $"Updating Control.IsEnabled (or similar..), Control: {Item.Name}, Do_Enable: {Enable}, Do_Disable: {Disable}, FIX THIS.", false, false);
                    return;
                }
                // The enable flip runs before the switch, so the icon helpers below receive the
                // final IsEnabled value.
                if (Item.IsEnabled && Disable)
                {
                    Item.IsEnabled = !Item.IsEnabled;
                }
                else if (!Item.IsEnabled && Enable)
                {
                    Item.IsEnabled = !Item.IsEnabled;
                }

                // Matching is by exact, case-sensitive Name, so only these twelve names get an
                // icon update.
                switch (Item.Name)
                {
                    case "ButtonClear2":
                        ButtonClear2.IsEnabled = Item.IsEnabled;
                        SetToolbarButtonEnabledForegroundBackground(PackIconClear2, ButtonClear2.IsEnabled);
                        break;
                    case "ButtonDayReport2":
                        ButtonDayReport2.IsEnabled = Item.IsEnabled;
                        SetToolbarButtonEnabledForegroundBackground(PackIconDayReport2, ButtonDayReport2.IsEnabled);
                        break;
                    case "ButtonDate2":
                        ButtonDate2.IsEnabled = Item.IsEnabled;
                        SetToolbarButtonEnabledForegroundBackground(PackIconDate2, ButtonDate2.IsEnabled);
                        break;
                    case "ButtonEvents2":
                        ButtonEvents2.IsEnabled = Item.IsEnabled;
                        // Events, Filter and Units use the "Selected" helper. It adds an on/off
                        // look driven by a setting: for Events, whether events are shown on the
                        // chart.
                        SetToolbarButtonEnabledSelectedForegroundBackground(PackIconEvents2, ButtonEvents2.IsEnabled, Globals.Settings_EventsVisibleOnChart );
                        break;
                    case "ButtonFilter2":
                        ButtonFilter2.IsEnabled = Item.IsEnabled;
                        // The Filter icon's selected look follows Globals.FilterValue_IsApplied,
                        // the same flag SetFilterInEffect updates.
                        SetToolbarButtonEnabledSelectedForegroundBackground(PackIconFilter2, ButtonFilter2.IsEnabled, Globals.FilterValue_IsApplied);
                        break;
                    case "ButtonMoreInfo2":
                        ButtonMoreInfo2.IsEnabled = Item.IsEnabled;
                        SetToolbarButtonEnabledForegroundBackground(PackIconMoreInfo2, ButtonMoreInfo2.IsEnabled);
                        break;
                    case "ButtonOpen2":
                        ButtonOpen2.IsEnabled = Item.IsEnabled;
                        SetToolbarButtonEnabledForegroundBackground(PackIconOpen2, ButtonOpen2.IsEnabled);
                        break;
                    case "ButtonOriginal2":
                        ButtonOriginal2.IsEnabled = Item.IsEnabled;
                        SetToolbarButtonEnabledForegroundBackground(PackIconOriginal2, ButtonOriginal2.IsEnabled);
                        break;
                    case "ButtonPrint2":
                        ButtonPrint2.IsEnabled = Item.IsEnabled;
                        SetToolbarButtonEnabledForegroundBackground(PackIconPrint2, ButtonPrint2.IsEnabled);
                        break;
                    case "ButtonRecent2":
                        ButtonRecent2.IsEnabled = Item.IsEnabled;
                        SetToolbarButtonEnabledForegroundBackground(PackIconRecent2, ButtonRecent2.IsEnabled);
                        break;
                    case "ButtonUnits2":
                        ButtonUnits2.IsEnabled = Item.IsEnabled;
                        // Units shows as selected when any unit differs from its default, so the
                        // icon highlights a customised unit set.
                        SetToolbarButtonEnabledSelectedForegroundBackground(PackIconUnits2, ButtonUnits2.IsEnabled, !Globals.UnitsObject_Current.AreAllUnitsDefault());
                        break;
                    case "ButtonSettings2":
                        ButtonSettings2.IsEnabled = Item.IsEnabled;
                        SetToolbarButtonEnabledForegroundBackground(PackIconSettings2, ButtonSettings2.IsEnabled);
                        break;
                    default:
                        // Reached for any button not listed above. It only logs; the enable change
                        // has already been applied.
                        LogFile.LogWarning(ThisFuncName, "Unhanded Button Case: " + Item.Name, false, false);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }
        /// <summary>
        /// A command binding has no IsEnabled here. Its state is whether the key is present in
        /// CommandBindingEnabledString. The key is the RoutedUICommand's Text with one space on
        /// each side: a command with Text "Print" uses the key " Print ", enabling appends it, and
        /// disabling removes it. The cast throws if the command is not a RoutedUICommand; the catch
        /// logs that and changes nothing.
        /// </summary>
        public void SetControlEnabledDisabled(CommandBinding Item, bool Enable, bool Disable)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            try
            {
                // Padding with spaces means matching uses the whole text with its edges, not a
                // bare word. Keys are joined with no separator because each key already carries
                // its own spaces.
                string KeyString = " " + ((RoutedUICommand)Item.Command).Text + " ";     // Note that Command Text Values are unique..
                if (Enable == Disable)
                {
                    LogFile.LogWarning(ThisFuncName, $"Updating Control.IsEnabled (or similar..), Control: {KeyString}, Do_Enable: {Enable}, Do_Disable: {Disable}, FIX THIS.", false, false);
                    return;
                }
                // Testing membership first means a key is appended only when absent and removed
                // only when present, so repeated enable requests do not pile up duplicate copies.
                bool bCommandBindingIsEnabled = IsCommandBindingEnabled(KeyString);
                if (bCommandBindingIsEnabled && Disable)
                {
                    // Disable this.. Remove String(Key) from CommandBindingEnabledString..
                    EnableCommandBinding(KeyString, false);
                }
                else if (!bCommandBindingIsEnabled && Enable)
                {
                    // Enable this.. Add String(Key) to CommandBindingEnabledString..
                    EnableCommandBinding(KeyString, true);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }

        /// <summary>
        /// Returns true when the key occurs anywhere in CommandBindingEnabledString, as an ordinal
        /// substring match. The caller must pass the padded form, for example " Print ", to match
        /// what SetControlEnabledDisabled stores.
        /// </summary>
        public bool IsCommandBindingEnabled(string Key)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            bool bResult = false;
            try
            {
                if (CommandBindingEnabledString.Contains(Key))
                {
                    // Command Enabled..
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
            // Stays false when the key is absent and when the lookup throws, so a failure reads as
            // disabled.
            return bResult;
        }

        /// <summary>
        /// A plain alias for IsCommandBindingEnabled. It takes the same space-padded key and
        /// applies the same substring test.
        /// </summary>
        public bool IsRoutedUICommandEnabled(string Key)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            bool bResult = false;
            try
            {
                bResult = IsCommandBindingEnabled(Key);
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
            return bResult;
        }

        /// <summary>
        /// Enabling appends the key to the end of CommandBindingEnabledString. Disabling removes it
        /// with string.Replace, which drops every occurrence of the key in one call. For example,
        /// removing " Print " from " Open  Print  Exit " leaves " Open  Exit ".
        /// </summary>
        public bool EnableCommandBinding(string Key, bool TrueEnableFalseDisable)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            bool bResult = false;
            try
            {
                if (TrueEnableFalseDisable)
                {
                    // No membership check is made here. SetControlEnabledDisabled does that check
                    // before calling, so direct callers must check first or risk adding a second
                    // copy.
                    CommandBindingEnabledString = CommandBindingEnabledString + Key;
                }
                else
                {
                    CommandBindingEnabledString = CommandBindingEnabledString.Replace(Key, "");
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
            return bResult;
        }

        /// <summary>
        /// Shows EncryptDecryptWindow in ENCRYPT or DECRYPT mode, chosen by the flag. After it
        /// closes, if the window reports a decrypted file to open and Utilities.IsFileValid accepts
        /// it, the file is loaded through OpenFile. DecryptedFileToOpenWhenClosed must be non-null
        /// after the dialog, since its Length is read; an empty string means nothing is opened.
        /// </summary>
        public void DoShowCrypto(bool EncryptTrue_DecryptFalse)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            Utilities.OutputFunction(ThisFuncName, false);                                                     ///       FunctionEntry() and FunctionExit() trace messages are output using Trace.WriteLine and TextWriterTraceListener Class TraceListener.  See REF_080 in FlowInspector3Main.cs for notes about this.
            try
            {
                // For example, false produces "Showing Decrypt ..".
                Globals.StatusAtomicText = "Showing " + (EncryptTrue_DecryptFalse ? "Encrypt" : "Decrypt") + " ..";
                LogFile.LogInfo(ThisFuncName, string.Format("Operator has requested CryptoWindow.{0}(), showing... ", EncryptTrue_DecryptFalse ? CryptoViewModes.ENCRYPT : CryptoViewModes.DECRYPT), false, false);
                // The same ternary as the log line above, so the logged mode and the opened mode
                // always agree.
                EncryptDecryptWindow dlg = new EncryptDecryptWindow(EncryptTrue_DecryptFalse ? CryptoViewModes.ENCRYPT : CryptoViewModes.DECRYPT);
                dlg.ShowDialog();
                Activate();
                // Cleared before any file is opened, so OpenFile starts with an empty status text.
                Globals.StatusAtomicText = "";
                // Check for return and Opening Decrypted File..
                if (dlg.DecryptedFileToOpenWhenClosed.Length > 0)
                {
                    LogFile.LogInfo(ThisFuncName, "Operator has requested Opening of Decrypted File: " + dlg.DecryptedFileToOpenWhenClosed, false, false);
                    // A path that fails validation is logged and ignored. The user gets no dialog
                    // about it from this method.
                    if (Utilities.IsFileValid(dlg.DecryptedFileToOpenWhenClosed))
                    {
                        LogFile.LogInfo(ThisFuncName, "File is valid, opening ... " + dlg.DecryptedFileToOpenWhenClosed, false, false);
                        OpenFile(dlg.DecryptedFileToOpenWhenClosed);
                    }
                    else
                    {
                        LogFile.LogInfo(ThisFuncName, "File is NOT VALID: " + dlg.DecryptedFileToOpenWhenClosed, false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
        }
        /// <summary>
        /// Prompts for a new file name and copies the current file to it. It sets BUSY through
        /// MainNextState before copying, then opens the copy so the window shows the new file. An
        /// empty name from the prompt means cancelled or rejected, and nothing is copied. The
        /// finally block runs even then: it reactivates the window, clears the status text,
        /// restores the next state and clears the busy cursor.
        /// </summary>
        public void DoSaveAs()
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            Utilities.OutputFunction(ThisFuncName, false);                                                     ///       FunctionEntry() and FunctionExit() trace messages are output using Trace.WriteLine and TextWriterTraceListener Class TraceListener.  See REF_080 in FlowInspector3Main.cs for notes about this.
            try
            {
                // The prompt runs before the state changes to BUSY, so the previous state's
                // controls are still enabled while the dialog is open.
                string newFilename = Utilities.PromptForSaveAsNewDLFFileName(Globals.MainDeviceTypeActive);
                // Cancel or File Already Exists Check..
                if (newFilename.Length > 0)
                {
                    Globals.StatusAtomicText = "Saving New File ..";
                    UiServices.SetBusyState();
                    Utilities.Wait(500.0);
                    // The state change must go through UpdateStateToolBarsAndMenus; setting
                    // MainNextState alone does not touch the controls.
                    MainNextState = MainWindowState.BUSY;
                    UpdateStateToolBarsAndMenus();
                    // Check for already exists..
                    if (Utilities.IsFileValid(newFilename))
                    {
                        LogFile.LogWarning(ThisFuncName, "File Already Exists: " + newFilename + ", it will be replaced.", false, false);
                    }
                    // Write file using the internal, original DLF3 file name, because it will be correct in the file..
                    Utilities.CopyFile(Globals.RecentFilesObject_Current.RecentFileList[0], newFilename, false);
                    // Open New File..
                    OpenFile(newFilename);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
            finally
            {
                Activate();
                Globals.StatusAtomicText = "";
                // Restores a usable state after BUSY. It runs on success, on cancel and on
                // failure.
                SetNextStateIfViewModeValid(ThisFuncName);
                UiServices.ClearBusyState();
            }
        }

        /// <summary>
        /// Prompts for an export file in the given format, sets BUSY, and passes the chart's
        /// current start and end times to Utilities.ExportFlowDataToFile, so only the displayed
        /// range is exported. For PDF the plot is first rendered to a temporary PNG, whose path is
        /// passed along. Other formats still receive the PNG path, but nothing is rendered into it
        /// here. The finally block restores the state and cursor as DoSaveAs does.
        /// </summary>
        public void DoExport(FileExportFormat Format)
        {
            string ThisFuncName = MethodBase.GetCurrentMethod().Name;                                          ///       Used by FunctionEntry() and FunctionExit() trace messages.  See REF_085 in Utilities.cs for notes about this.
            Utilities.OutputFunction(ThisFuncName, false);                                                     ///       FunctionEntry() and FunctionExit() trace messages are output using Trace.WriteLine and TextWriterTraceListener Class TraceListener.  See REF_080 in FlowInspector3Main.cs for notes about this.
            try
            {
                // An empty string means the operator cancelled or the prompt rejected the name. It
                // is handled in the else branch below.
                string newFilename = Utilities.PromptForNewExportFile(Format);
                // Cancel or File Already Exists Check..
                if (newFilename.Length > 0)
                {
                    Globals.StatusAtomicText = "Exporting File ..";
                    UiServices.SetBusyState();
                    MainNextState = MainWindowState.BUSY;
                    UpdateStateToolBarsAndMenus();
                    // Check for already exists..
                    if (Utilities.IsFileValid(newFilename))
                    {
                        LogFile.LogWarning(ThisFuncName, string.Format("Existing format {0} File Already Exists: {1}, it will be replaced.", Format, newFilename), false, false);
                    }
                    // Filled through the out parameter of CreateTemporaryFileInTEMP. A new
                    // temporary .png path is made on every export, whatever the format.
                    string PNGFile = "";                                           // Set in CreateTemporaryFileInTEMP() below..
                    Utilities.CreateTemporaryFileInTEMP(".png", out PNGFile);
                    // Portrait size. Width to height is 4000:4400, about 0.91.
                    int PNGWidth = 4000;
                    int PNGHeight = 4400;
                    // Landscape Option..
                    if (Globals.Settings_ExportChartReportInLandscape)
                    {
                        // Landscape swaps to a wide, short image. Width to height is 6000:2600,
                        // about 2.31.
                        PNGWidth = 6000;
                        PNGHeight = 2600;
                    }
                    // Create PNG File in temp for PDF exports..
                    // Only a PDF export renders the plot to the temporary PNG. Other formats skip
                    // this step.
                    if (Format == FileExportFormat.PDF)
                    {
                        Utilities.Wait(1000.0);
                        // Export xPNG file..
                        var exporter = new OxyPlot.Wpf.PngExporter { Width = PNGWidth, Height = PNGHeight, Resolution = 600, Background = OxyPlot.OxyColors.White };
                        Utilities.Wait(1000.0);
                        // Renders the same PlotModel the window displays, so filters and range
                        // changes on screen appear in the PDF image. viewModel must be loaded; a
                        // null viewModel throws here or at the log line below, and the catch logs
                        // it.
                        exporter.ExportToFile(viewModel.PlotModel, PNGFile);
                        Utilities.Wait(1000.0);
                    }
                    // Export Data File..
                    LogFile.LogInfo(string.Format("viewModel.ChartStartDateTime: {0}, viewModel.ChartEndDateTime: {1}", viewModel.ChartStartDateTime, viewModel.ChartEndDateTime), false, false);
                    // The start and end times limit the exported data to the chart's current
                    // range, not the whole loaded file.
                    Utilities.ExportFlowDataToFile(Globals.MainDeviceTypeActive, Format, newFilename, viewModel.ChartStartDateTime, viewModel.ChartEndDateTime, PNGFile);
                }
                else
                {
                    // Cancel reaches only this warning. The finally block still runs
                    // SetNextStateIfViewModeValid and clears the busy state, neither of which was
                    // set on this path.
                    LogFile.LogWarning(ThisFuncName, "No Filename selected, either error or operator cancelled.", false, false);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ThisFuncName, ex, false, false, false);
            }
            finally
            {
                Activate();
                Globals.StatusAtomicText = "";
                // Restores a non-busy state after the export, including when ExportFlowDataToFile
                // or the PNG render throws.
                SetNextStateIfViewModeValid(ThisFuncName);
                UiServices.ClearBusyState();
            }
        }
    }        
}
