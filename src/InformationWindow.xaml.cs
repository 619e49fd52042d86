/*
 * Shows a read-only summary of one loaded meter log for a chart's time window, with a flow-value
 * view and, for some device types, an event view. The constructor stores the device type and
 * window bounds, then fills the grids and the statistics labels from the global objects read from
 * file. The loaders skip readings outside the window and total the rest. PopulateReadOnlyData
 * writes the header labels, and SetVisibleControls chooses which half of the window is shown.
 * FT_DATA and AG_NEW_DATA both read the FT globals. AG_V2_DATA reads the AG globals and hides
 * every event control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;


namespace FlowInspector3
{
    /// <summary>
    /// Interaction logic for InformationWindow.xaml
    /// </summary>
    public partial class InformationWindow : Window
    {
        /// <summary>
        /// Chooses between the event view (true) and the value view (false); SetVisibleControls
        /// reads it, and the Values and Events handlers set it.
        /// </summary>
        bool _eventsVisible = false;
        /// <summary>
        /// Set once in the constructor; the loaders, PopulateReadOnlyData and SetVisibleControls
        /// all branch on it the same way.
        /// </summary>
        DeviceTypes DeviceType;
        /// <summary>
        /// Number of in-range readings, set by whichever flow loader runs.
        /// </summary>
        int ValuesCount;
        /// <summary>
        /// Incremented once per in-range event by LoadEvents; it starts at zero because the
        /// constructor calls LoadEvents at most once.
        /// </summary>
        int EventsCount;
        /// <summary>
        /// StartDateTime and EndDateTime bound the rows that are shown, and both limits are
        /// inclusive; a reading stamped exactly at either bound is kept.
        /// </summary>
        public InformationWindow(DeviceTypes DeviceType, DateTime StartDateTime,  DateTime EndDateTime )
        {
            // The bounds are stored before InitializeComponent and before the loaders run, because
            // the loaders filter on them.
            this.DeviceType = DeviceType;
            this.ChartStartDateTime = StartDateTime;
            this.ChartEndDateTime = EndDateTime;
            // Must run before the loaders, because they write to labels and grids that the XAML
            // creates.
            this.InitializeComponent();
            this.Title = Globals.InformationWindowTitle;    // fill it here so can be overwritten by other window

            // Both device types read the FT flow and event log objects, so the same loaders serve
            // both.
            if ((this.DeviceType == DeviceTypes.FT_DATA) || (this.DeviceType == DeviceTypes.AG_NEW_DATA))
            {
                this.DataGridFlowValues.ItemsSource = LoadFTDataFlowValues();  //  read from variable
                // Only these device types get an events grid; AG_V2_DATA never calls LoadEvents,
                // so its event labels are blanked later in PopulateReadOnlyData.
                this.DataGridEvents.ItemsSource = LoadEvents();
            }
            else if (this.DeviceType == DeviceTypes.AG_V2_DATA) this.DataGridFlowValues.ItemsSource = LoadAGDataFlowValues();  //  read from variable
            else
            {
                // For an unsupported device the grids get no source, yet PopulateReadOnlyData and
                // SetVisibleControls still run, and each of them reports the same device again.
                Messages.ShowAndLogMessageFunctionDeviceNotImplemented("InformationWindow", this.DeviceType);
            }

            // Runs after the loaders. Label_EndDate gets its content here, and the same method
            // later appends the meter-based end date to it.
            PopulateReadOnlyData();
            // Starts in the value view, because _eventsVisible begins false.
            SetVisibleControls();
        }
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor always replaces
        /// these zero-tick values.
        /// </summary>
        private DateTime ChartStartDateTime = new DateTime(0L);                 //  start all zeroed out 
        private DateTime ChartEndDateTime = new DateTime(0L);               //  start all zeroed out 

        /// <summary>
        /// Builds one grid row for each FT flow reading inside the chart window and sets the Min,
        /// Max, Average and Total labels. With no filter it uses the normal value of each reading;
        /// with a filter applied it uses the filtered value. Statistics are kept on the raw
        /// normalized values, and the unit multiplier is applied only when the values are
        /// displayed. If an exception occurs, it is logged and the rows built so far are returned.
        /// </summary>
        private List<FlowRateDataGridObject> LoadFTDataFlowValues()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            List<FlowRateDataGridObject> FlowRates = new List<FlowRateDataGridObject>();

            try
            {
                // Converts a normalized reading into the current flow-rate units; it is applied to
                // every displayed rate and to Min, Max and Average.
                double _multiplyLitersPerMinuteNoCycleDurationSeconds_FT = Utilities.GetNormalizedFlowToFlowRatePerCycleMultiplierFor_FTData_NoKFactorNoCycleDurationSeconds();   //  lpm
                // Extra factor used only for Total, derived from the cycle duration in the FT
                // meter settings.
                double _totalMultiplier_FT = Utilities.GetNormalizedFlowTotalForUnits(Globals.FTMeterSettings_ReadFromFile.CycleObject.CycleDurationSeconds);                 //  liters/gallons etc. description   
                string FlowRateUnits = Globals.UnitsObject_Current.PulseToFlowDescriptionForIndexes;
                string TotalUnits = Globals.UnitsObject_Current.TotalDescriptionForIndex;

                // The sentinels make the first in-range value become both Min and Max. If nothing
                // falls in range, both are reset to zero further down.
                Double Min = Double.MaxValue;      //  init (NOTE!!) needs to be done after GetFlowUnits if have to convert.
                Double Max = Double.MinValue;      //  init.
                Double Accumulator = 0.0f;          //  init
                Double LogEntries = 0.0f;           //  init
                Double Average = 0.0f;           //  init
                // Counts readings dropped for lying outside the window, for the log line after the
                // loop.
                Int32 _skippedValues = 0;           //  init

                // With an empty log the method returns at once, so the statistic labels and the
                // header keep whatever content they already had.
                if (Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count > 0)     //  check available
                {

                    // _index is the position in the full log, and it becomes the row ID, so IDs
                    // skip the numbers of filtered-out readings. If readings 0 to 2 fall before
                    // the start, the first row has ID 3.
                    for (Int32 _index = 0; _index < Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count; _index++)
                    {
                        // Utilities.Wait(1) is called at index 0 and then at every 4000th reading
                        // (4000, 8000 and so on), whether or not that reading is in range.
                        if (_index % 4000 == 0)
                        {
                            Utilities.Wait(1);        //    seconds
                        }

                        // A negative difference means the reading is earlier than the window
                        // start, so it is counted as skipped and not shown.
                        if (Globals.FTFlowLogObject_ReadFromFile.FlowValues[_index].DateTimeOfReadingInEffect.Subtract(this.ChartStartDateTime).TotalSeconds < 0)
                        {
                            _skippedValues++;
                            continue;
                        }
                        else if (Globals.FTFlowLogObject_ReadFromFile.FlowValues[_index].DateTimeOfReadingInEffect.Subtract(this.ChartEndDateTime).TotalSeconds > 0)
                        {
                            // A positive difference means the reading is later than the window
                            // end; equal timestamps pass both tests.
                            _skippedValues++;
                            continue;
                        }

                        DateTime _dateTime = Globals.FTFlowLogObject_ReadFromFile.FlowValues[_index].DateTimeOfReadingInEffect;
                        // The filter flag is read for each reading, but it is the same global for
                        // the whole loop, so all rows use the same kind of value.
                        if (Globals.FilterValue_IsApplied == false)
                        {
                            // Unfiltered path: it updates Min, Max, the running sum and the count,
                            // then adds a row whose rate is scaled and formatted with one decimal
                            // and thousands separators.
                            double _flowValue = Globals.FTFlowLogObject_ReadFromFile.FlowValues[_index].NormalizedGallonsPerMinute_NormalDividedByKFactor;
                            if (_flowValue > Max) Max = _flowValue;
                            if (_flowValue < Min) Min = _flowValue;
                            Accumulator += _flowValue;
                            LogEntries += 1.0;
                            FlowRates.Add(new FlowRateDataGridObject()
                            {
                                ID = _index,
                                Date = "  " + _dateTime.ToString("d"),
                                Time = "  " + _dateTime.ToString("T"),
                                FlowRate = "  " + ((_flowValue * _multiplyLitersPerMinuteNoCycleDurationSeconds_FT).ToString("#,##0.0")) + " " + FlowRateUnits
                            }); // add to list                                   
                        }
                        else
                        {
                            // Filtered path: the same bookkeeping, applied to the filtered value
                            // of the reading.
                            double FilteredValue = Globals.FTFlowLogObject_ReadFromFile.FlowValues[_index].NormalizedGallonsPerMinute_FilteredDividedByKFactor;
                            if (FilteredValue > Max) Max = FilteredValue;
                            if (FilteredValue < Min) Min = FilteredValue;
                            Accumulator += FilteredValue;
                            LogEntries += 1.0;
                            FlowRates.Add(new FlowRateDataGridObject()
                            {
                                ID = _index,
                                Date = "  " + _dateTime.ToString("d"),
                                Time = "  " + _dateTime.ToString("T"),
                                FlowRate = "  " + (FilteredValue * _multiplyLitersPerMinuteNoCycleDurationSeconds_FT).ToString("#,##0.0") + " " + FlowRateUnits
                            }); // add to list 
                        }
                    }
                    // Logged once per load, including when the skipped count is zero.
                    LogFile.LogInfo(FunctionName, string.Format("Skipped Display of {0} FlowValues, DateTime outside report.. ", _skippedValues));

                }
                else
                {
                    return FlowRates;    // nothing to do here, return empty list
                }


                // LogEntries holds a whole number as a double. It is formatted as text (for
                // example 120 becomes "120") and passed to Utilities.ReturnValidInt.
                this.ValuesCount = Utilities.ReturnValidInt(string.Format("{0}", LogEntries));
                // Worked example: in-range values 1.0, 2.0 and 3.0 give Min 1, Max 3, Average 6/3
                // = 2 and a sum of 6. Each shown statistic is that value times the rate
                // multiplier, and the Total is 6 times both multipliers.
                if (LogEntries > 0)
                    Average = (Accumulator / LogEntries);           //  average 
                else
                    Min = Max = 0;                                          //  no readings: zero, as Average

                // The labels use Utilities.FormatDoubleForExport, while the grid rows use the
                // "#,##0.0" format string.
                Label_Min.Content = Utilities.FormatDoubleForExport(Min * _multiplyLitersPerMinuteNoCycleDurationSeconds_FT) + " " + FlowRateUnits;
                Label_Max.Content = Utilities.FormatDoubleForExport(Max * _multiplyLitersPerMinuteNoCycleDurationSeconds_FT) + " " + FlowRateUnits;
                Label_Average.Content = Utilities.FormatDoubleForExport(Average * _multiplyLitersPerMinuteNoCycleDurationSeconds_FT) + " " + FlowRateUnits;
                // Total scales the raw sum by both the rate multiplier and the total multiplier,
                // and is labeled with the total units rather than the rate units.
                Label_Total.Content = Utilities.FormatDoubleForExport(Accumulator * _multiplyLitersPerMinuteNoCycleDurationSeconds_FT * _totalMultiplier_FT) + " " + TotalUnits;


                if (Globals.FilterValue_IsApplied == false)
                {
                    LabelStatisticsHeader.Content = "Flow Rate Statistics:  ";
                }
                else
                {
                    // The header names the filter value, so the statistics can be told apart from
                    // the unfiltered ones.
                    LabelStatisticsHeader.Content = string.Format("Flow Rate Statistics, Average Filter {0}:  ", Globals.FilterValue_Current);
                }



            }
            catch (Exception e)
            {
                // Any error is only logged. The labels may be partly updated, and the rows added
                // before the error are still returned.
                LogFile.LogError(FunctionName, e);
            }
            return FlowRates;   //  read from it.
        }
        /// <summary>
        /// Does the same work as LoadFTDataFlowValues, but for the AG flow log. It reads the public
        /// normal and filtered values and uses the AG multipliers and settings.
        /// </summary>
        private List<FlowRateDataGridObject> LoadAGDataFlowValues()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            List<FlowRateDataGridObject> FlowRates = new List<FlowRateDataGridObject>();

            try
            {
                // AG counterpart of the FT rate multiplier; it scales every shown rate and every
                // statistic.
                double _multiplyLitersPerMinuteNoCycleDurationSeconds_AG = Utilities.GetNormalizedFlowToFlowRatePerCycleMultiplierFor_AGData_NoKFactorNoCycleDurationSeconds();   //  lpm
                // Uses the cycle duration from the AG meter settings, and affects only the Total
                // label.
                double _totalMultiplier_AG = Utilities.GetNormalizedFlowTotalForUnits(Globals.AGMeterSettings_ReadFromFile.CycleObject.CycleDurationSeconds);                 //  liters/gallons etc. description   
                string FlowRateUnits = Globals.UnitsObject_Current.PulseToFlowDescriptionForIndexes;
                string TotalUnits = Globals.UnitsObject_Current.TotalDescriptionForIndex;

                // Same sentinel scheme as the FT loader: the first in-range value becomes Min and
                // Max, and both are zeroed if nothing qualifies.
                Double Min = Double.MaxValue;      //  init (NOTE!!) needs to be done after GetFlowUnits if have to convert.
                Double Max = Double.MinValue;      //  init.
                Double Accumulator = 0.0f;          //  init
                Double LogEntries = 0.0f;           //  init
                Double Average = 0.0f;           //  init
                Int32 _skippedValues = 0;           //  init

                // An empty AG log returns an empty list and leaves the statistic labels unchanged.
                if (Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count > 0)     //  check available
                {

                    // Row IDs are positions in the full AG log, including positions that were
                    // skipped.
                    for (Int32 _index = 0; _index < Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count; _index++)
                    {
                        // Calls Utilities.Wait(1) at index 0 and at every 4000th index after it.
                        if (_index % 4000 == 0) Utilities.Wait(1);        //    seconds

                        // The same inclusive window test as the FT loader: strictly earlier or
                        // strictly later readings are skipped.
                        if (Globals.AGFlowLogObject_ReadFromFile.FlowValues[_index].DateTimeOfReadingInEffect.Subtract(this.ChartStartDateTime).TotalSeconds < 0)
                        {
                            _skippedValues++;
                            continue;
                        }
                        else if (Globals.AGFlowLogObject_ReadFromFile.FlowValues[_index].DateTimeOfReadingInEffect.Subtract(this.ChartEndDateTime).TotalSeconds > 0)
                        {
                            _skippedValues++;
                            continue;
                        }


                        DateTime _dateTime = Globals.AGFlowLogObject_ReadFromFile.FlowValues[_index].DateTimeOfReadingInEffect;
                        // The global filter flag chooses between
                        // NormalizedGallonsPerMinute_NormalPublic and
                        // NormalizedGallonsPerMinute_FilteredPublic.
                        if (Globals.FilterValue_IsApplied == false)
                        {
                            double _flowValue = Globals.AGFlowLogObject_ReadFromFile.FlowValues[_index].NormalizedGallonsPerMinute_NormalPublic;
                            if (_flowValue > Max) Max = _flowValue;
                            if (_flowValue < Min) Min = _flowValue;
                            Accumulator += _flowValue;
                            LogEntries += 1.0;
                            FlowRates.Add(new FlowRateDataGridObject()
                            {
                                ID = _index,
                                Date = "  " + _dateTime.ToString("d"),
                                Time = "  " + _dateTime.ToString("T"),
                                FlowRate = "  " + ((_flowValue * _multiplyLitersPerMinuteNoCycleDurationSeconds_AG).ToString("#,##0.0")) + " " + FlowRateUnits
                            }); // add to list                                   
                        }
                        else
                        {
                            double FilteredValue = Globals.AGFlowLogObject_ReadFromFile.FlowValues[_index].NormalizedGallonsPerMinute_FilteredPublic;
                            if (FilteredValue > Max) Max = FilteredValue;
                            if (FilteredValue < Min) Min = FilteredValue;
                            Accumulator += FilteredValue;
                            LogEntries += 1.0;
                            FlowRates.Add(new FlowRateDataGridObject()
                            {
                                ID = _index,
                                Date = "  " + _dateTime.ToString("d"),
                                Time = "  " + _dateTime.ToString("T"),
                                FlowRate = "  " + (FilteredValue * _multiplyLitersPerMinuteNoCycleDurationSeconds_AG).ToString("#,##0.0") + " " + FlowRateUnits
                            }); // add to list 
                        }
                    }

                    // Reports how many AG readings fell outside the window.
                    LogFile.LogInfo(FunctionName, string.Format("Skipped Display of {0} FlowValues, DateTime outside report.. ", _skippedValues));

                }
                else
                {
                    return FlowRates;    // nothing to do here, return empty list
                }

                // The count of in-range AG readings, converted from the double counter.
                this.ValuesCount = Utilities.ReturnValidInt(string.Format("{0}", LogEntries));
                // The average is taken only when at least one reading counted, so the division by
                // zero is never reached.
                if (LogEntries > 0)
                    Average = (Accumulator / LogEntries);           //  average 
                else
                    Min = Max = 0;                                          //  no readings: zero, as Average

                Label_Min.Content = Utilities.FormatDoubleForExport(Min * _multiplyLitersPerMinuteNoCycleDurationSeconds_AG) + " " + FlowRateUnits;
                Label_Max.Content = Utilities.FormatDoubleForExport(Max * _multiplyLitersPerMinuteNoCycleDurationSeconds_AG) + " " + FlowRateUnits;
                Label_Average.Content = Utilities.FormatDoubleForExport(Average * _multiplyLitersPerMinuteNoCycleDurationSeconds_AG) + " " + FlowRateUnits;
                // Sum times the rate multiplier times the total multiplier, labeled with the total
                // units.
                Label_Total.Content = Utilities.FormatDoubleForExport(Accumulator * _multiplyLitersPerMinuteNoCycleDurationSeconds_AG * _totalMultiplier_AG) + " " + TotalUnits;


                // Same header choice as the FT loader, chosen by the global filter flag.
                if (Globals.FilterValue_IsApplied == false)
                {
                    LabelStatisticsHeader.Content = "Flow Rate Statistics:  ";
                }
                else
                {
                    LabelStatisticsHeader.Content = string.Format("Flow Rate Statistics, Average Filter {0}:  ", Globals.FilterValue_Current);
                }

            }
            catch (Exception e)
            {
                // Errors are logged, and the rows built so far are returned.
                LogFile.LogError(FunctionName, e);
            }
            return FlowRates;   //  read from it.
        }
        /// <summary>
        /// Builds one grid row for each FT event inside the chart window. It counts six kinds of
        /// event among the in-range events and shows each count next to that kind's total for the
        /// whole log. It is called only for FT_DATA and AG_NEW_DATA.
        /// </summary>
        private List<EventDataGridObject> LoadEvents()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;
            List<EventDataGridObject> EventValues = new List<EventDataGridObject>();

            // Set before the try block, so the header appears even if reading the event log fails.
            this.LabelEventHeader.Content = "Event Information:  ";

            try
            {
                // With no events at all, the six count labels are cleared instead of showing "0
                // of: 0".
                if (Globals.FTEventLogObject_ReadFromFile.EventList.Count == 0)  //  check available
                {
                    Label_ActionsCount.Content = "";
                    Label_RTCUpdatesCount.Content = "";
                    Label_KFactorChanges.Content = "";
                    Label_Restarts.Content = "";
                    Label_OverScales.Content = "";
                    Label_OverRanges.Content = "";
                }
                else
                {
                    // Starts at -1 and is incremented before the window test. The first event gets
                    // ID 0, and the IDs keep their positions in the full list even when events are
                    // skipped.
                    Int32 _index = -1;      //  count so first will be zero and the rest will be sequential
                    var skippedEvents = 0;

                    Int32 NumberOfMeterActions = 0;
                    Int32 NumberOfRTCUpdates = 0;
                    Int32 NumberOfKfactorChanges = 0;
                    Int32 NumberOfRestarts = 0;
                    Int32 NumberOfFlowOverScale = 0;
                    Int32 NumberOfFlowOverRange = 0;

                    // The window test uses each event's UTCDateTime, with the same inclusive
                    // bounds as the flow readings.
                    foreach (FTEvent _event in Globals.FTEventLogObject_ReadFromFile.EventList)
                    {
                        _index++;

                        if (_event.UTCDateTime.Subtract(this.ChartStartDateTime).TotalSeconds < 0)
                        {
                            skippedEvents++;
                            continue;
                        }
                        else if (_event.UTCDateTime.Subtract(this.ChartEndDateTime).TotalSeconds > 0)
                        {
                            skippedEvents++;
                            continue;
                        }

                        // Only events that pass the window test reach this point, so EventsCount
                        // and the six counters cover the chart range only.
                        this.EventsCount++;

                        // Event IDs outside these six cases still get a grid row; they just add to
                        // no counter.
                        switch (_event.EventID)
                        {
                            case FTEventFromID.FIRMWARE_STARTUP: { NumberOfRestarts++; break; }
                            case FTEventFromID.METER_BUSY_ACTION: { NumberOfMeterActions++; break; }
                            case FTEventFromID.RTC_CHANGED: { NumberOfRTCUpdates++; break; }
                            case FTEventFromID.KFACTOR_CHANGED: { NumberOfKfactorChanges++; break; }
                            case FTEventFromID.FLOW_VALUES_OVERSCALE: { NumberOfFlowOverScale++; break; }
                            case FTEventFromID.FLOW_INPUT_OVERRANGE: { NumberOfFlowOverRange++; break; }
                            default: break;
                        }
                        // Date and time are both taken from the event's UTC timestamp, and each
                        // column is padded with two leading spaces like the flow rows.
                        EventValues.Add(new EventDataGridObject()
                        {
                            ID = _index,
                            Date = "  " + _event.UTCDateTime.ToString("d"),
                            Time = "  " + _event.UTCDateTime.ToString("T"),
                            Description = "  " + _event.EventDescriptionMoreInfo,
                            Payload = "  " + _event.PayloadDescriptionMoreInfo
                        }); // add to list 
                    }

                    // Logged once, after the loop, with the number of events outside the window.
                    LogFile.LogInfo(FunctionName, string.Format("Skipped Display of {0} Events, DateTime outside report.. ", skippedEvents));

                    // Each label shows the in-range count, then a tab, then the total kept on the
                    // event log object. For example, 3 in-range meter actions out of 10 read "  3
                    // of:\t10".
                    Label_ActionsCount.Content = string.Format("  {0} of:\t{1}", NumberOfMeterActions, Globals.FTEventLogObject_ReadFromFile.MeterBusyActions_Count);
                    Label_RTCUpdatesCount.Content = string.Format("  {0} of:\t{1}", NumberOfRTCUpdates, Globals.FTEventLogObject_ReadFromFile.RTCChanged_Count);
                    Label_KFactorChanges.Content = string.Format("  {0} of:\t{1}", NumberOfKfactorChanges, Globals.FTEventLogObject_ReadFromFile.KFactorChanges_Count);
                    Label_Restarts.Content = string.Format("  {0} of:\t{1}", NumberOfRestarts, Globals.FTEventLogObject_ReadFromFile.FirmwareRestarts_Count);
                    Label_OverScales.Content = string.Format("  {0} of:\t{1}", NumberOfFlowOverScale, Globals.FTEventLogObject_ReadFromFile.FlowValuesOverscale_Count);
                    Label_OverRanges.Content = string.Format("  {0} of:\t{1}", NumberOfFlowOverRange, Globals.FTEventLogObject_ReadFromFile.FlowInputOverrange_Count);

                }
            }
            catch (Exception e)
            {
                // Errors are only logged, and the events collected so far are still returned.
                LogFile.LogError(FunctionName, e);
            }
            return EventValues;   //  read from it.
        }


        // eventhandlers
        private void ButtonExportEvents_Click(object sender, RoutedEventArgs e) { if (ButtonEvents.Visibility == Visibility.Visible) ExportEvents(); }
        /// <summary>
        /// The keyboard-command overload of the export handler. Like the click overload above it,
        /// it does nothing while ButtonEvents is hidden, which is the case for AG_V2_DATA.
        /// </summary>
        private void ButtonExportEvents_Click(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) { if (ButtonEvents.Visibility == Visibility.Visible) ExportEvents(); }
        /// <summary>
        /// Hands the FT meter settings, the event log and the firmware version object to
        /// Utilities.ExportEvents; any exception is logged.
        /// </summary>
        private void ExportEvents()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;

            try
            {
                Utilities.ExportEvents("", Globals.FTMeterSettings_ReadFromFile, Globals.FTEventLogObject_ReadFromFile, Globals.FirmwareVersionObject_ReadFromFile);
                return;
            }
            catch (Exception e)
            {
                LogFile.LogError(FunctionName, e);
            }
        }
        /// <summary>
        /// Command handler that closes the window. Closing fires ClosingTrigger, which saves the
        /// window placement.
        /// </summary>
        private void ButtonClose_Click(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) { this.Close(); }  //   is close button
        /// <summary>
        /// Switches to the value view. The ButtonEvents visibility test blocks the switch for
        /// device types whose event controls are hidden.
        /// </summary>
        private void ButtonsValues_Click(object sender, RoutedEventArgs e) { if (ButtonEvents.Visibility == Visibility.Visible) { this._eventsVisible = false; SetVisibleControls(); } }       //   is Values button
        /// <summary>
        /// Switches to the event view, with the same guard on ButtonEvents visibility.
        /// </summary>
        private void ButtonsEvents_Click(object sender, RoutedEventArgs e) { if (ButtonEvents.Visibility == Visibility.Visible) { this._eventsVisible = true; SetVisibleControls(); } }
        /// <summary>
        /// Keyboard-command form of the switch to the value view.
        /// </summary>
        private void ButtonValues_Click(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) { if (ButtonEvents.Visibility == Visibility.Visible) { this._eventsVisible = false; SetVisibleControls(); } }      //   is Values button
        /// <summary>
        /// Keyboard-command form of the switch to the event view; it too does nothing while
        /// ButtonEvents is hidden.
        /// </summary>
        private void ButtonEvents_Click(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) { if (ButtonEvents.Visibility == Visibility.Visible) { this._eventsVisible = true; SetVisibleControls(); } }     //  caught here because of keyboard handler                                      

        /// <summary>
        /// Applies _eventsVisible to the controls. The button for the view now showing is disabled,
        /// so only the other view can be chosen. For AG_V2_DATA, the event controls and the view
        /// buttons are hidden instead.
        /// </summary>
        private void SetVisibleControls()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;

            try
            {
                if ((this.DeviceType == DeviceTypes.FT_DATA) || (this.DeviceType == DeviceTypes.AG_NEW_DATA))
                {
                    // In the event view, ButtonEvents is disabled and ButtonValues is enabled; the
                    // value view does the reverse.
                    if (this._eventsVisible == true)
                    {
                        this.ButtonEvents.IsEnabled = false;
                        this.ButtonValues.IsEnabled = true;
                        SetEventControlsVisible(Visibility.Visible);
                    }
                    else
                    {
                        this.ButtonEvents.IsEnabled = true;
                        this.ButtonValues.IsEnabled = false;
                        SetEventControlsVisible(Visibility.Hidden);
                    }
                }
                else if (this.DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    // For AG_V2_DATA this ignores _eventsVisible and hides the event controls
                    // together with the Values, Events and Export buttons.
                    SetALLEventControlsInvisible();
                }
                else
                {
                    // An unsupported device leaves every control as the XAML set it.
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented("InformationWindow", this.DeviceType);
                    return;
                }
            }
            catch (Exception e)
            {
                LogFile.LogError(FunctionName, e);
            }
        }
        /// <summary>
        /// Hides everything that belongs to the event view. Afterwards the handlers guarded on
        /// ButtonEvents visibility do nothing.
        /// </summary>
        private void SetALLEventControlsInvisible()
        {
            SetEventControlsVisible(Visibility.Hidden);
            ButtonValues.Visibility = Visibility.Hidden;
            ButtonEvents.Visibility = Visibility.Hidden;
            ButtonExportEvents.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Gives the event controls the visibility passed in and gives the flow and statistics
        /// controls the opposite one, so only one group shows at a time. Hidden is used rather than
        /// Collapsed, so the hidden group keeps its layout space.
        /// </summary>
        private void SetEventControlsVisible(Visibility EventVisibility)
        {
            // Visible maps to Hidden and any other value maps to Visible, so passing Collapsed
            // would also show the value controls.
            Visibility _inverseVisibility = (EventVisibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible);

            // The value view includes the duration, end date and value-count labels as well as the
            // statistics.
            Label_Duration_Label.Visibility = _inverseVisibility;
            Label_Duration.Visibility = _inverseVisibility;
            Label_EndDate_Label.Visibility = _inverseVisibility;
            Label_EndDate.Visibility = _inverseVisibility;
            Label_ValuesCount_Label.Visibility = _inverseVisibility;
            Label_ValuesCount.Visibility = _inverseVisibility;
            Label_Min_Label.Visibility = _inverseVisibility;
            Label_Min.Visibility = _inverseVisibility;
            Label_Max_Label.Visibility = _inverseVisibility;
            Label_Max.Visibility = _inverseVisibility;
            Label_Average_Label.Visibility = _inverseVisibility;
            Label_Average.Visibility = _inverseVisibility;
            Label_Total_Label.Visibility = _inverseVisibility;
            Label_Total.Visibility = _inverseVisibility;
            DataGridFlowValues.Visibility = _inverseVisibility;
            GroupBoxStatistics.Visibility = _inverseVisibility;

            // The event side covers the event-count label, the six per-kind counters, the events
            // grid and its group box.
            Label_EventValues_Label.Visibility = EventVisibility;
            Label_EventValues.Visibility = EventVisibility;
            Label_ActionsCount_Label.Visibility = EventVisibility;
            Label_ActionsCount.Visibility = EventVisibility;
            Label_RTCUpdatesCount_Label.Visibility = EventVisibility;
            Label_RTCUpdatesCount.Visibility = EventVisibility;
            Label_KFactorChanges_Label.Visibility = EventVisibility;
            Label_KFactorChanges.Visibility = EventVisibility;
            Label_Restarts_Label.Visibility = EventVisibility;
            Label_Restarts.Visibility = EventVisibility;
            Label_OverScales_Label.Visibility = EventVisibility;
            Label_OverScales.Visibility = EventVisibility;
            Label_OverRanges_Label.Visibility = EventVisibility;
            Label_OverRanges.Visibility = EventVisibility;
            DataGridEvents.Visibility = EventVisibility;
            GroupBoxEvents.Visibility = EventVisibility;
        }
        /// <summary>
        /// Fills the header labels: file name, start and end, meter ID, firmware, cycle, K-factor,
        /// duration, value and event capacity, and the filter state. The text depends on the device
        /// type. Errors are logged and leave the rest of the labels unset.
        /// </summary>
        private void PopulateReadOnlyData()
        {
            string FunctionName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // Start Date & End at top
                TextBlock_StartDate_UnderscoreSafe.Text = this.ChartStartDateTime.ToString("yyyy/MM/dd h:mm:ss tt");
                // This label is set before the device branch, because each branch then appends a
                // bracketed end date with +=.
                Label_EndDate.Content = this.ChartEndDateTime.ToString("yyyy/MM/dd h:mm:ss tt");

                // FT_DATA and AG_NEW_DATA read the FT settings, the RTC status, the firmware
                // version and the event log.
                if ((this.DeviceType == DeviceTypes.FT_DATA) || (this.DeviceType == DeviceTypes.AG_NEW_DATA))
                {
                    TextBlockFileNameUnderscoreSafe.Text = Globals.MainWindowFileNameOnly;
                    // In this branch the start and end labels are marked UTC.
                    Label_StartDate_Label.Content = "Chart/Data Start UTC: ";

                    // Adds the meter's own start date in brackets after the chart start.
                    TextBlock_StartDate_UnderscoreSafe.Text += " (" + Globals.FTMeterSettings_ReadFromFile.StartDateUTC.ToString("yyyy/MM/dd h:mm:ss tt") + ")";

                    // These two texts are written again a few lines below, so the later values are
                    // the ones shown.
                    TextBlock_MeterID_UnderscoreSafe.Text = Globals.FTMeterSettings_ReadFromFile.DLIDText17;
                    TextBlock_MeterNumber_UnderscoreSafe.Text = Globals.FTMeterSettings_ReadFromFile.IDType2 + ": " + Globals.FTMeterSettings_ReadFromFile.DLNText7;

                    Label_MeterID_Label.Content = "Meter: ";
                    Label_MeterNumber_Label.Content = "RTC Battery: ";
                    // The meter ID text becomes the ID, type and number joined with ": ", and the
                    // second row is relabeled to show the RTC battery status.
                    TextBlock_MeterID_UnderscoreSafe.Text = Globals.FTMeterSettings_ReadFromFile.DLIDText17 + ": " + Globals.FTMeterSettings_ReadFromFile.IDType2 + ": " + Globals.FTMeterSettings_ReadFromFile.DLNText7;
                    // The battery status is formatted as text, with underscores replaced by
                    // spaces.
                    TextBlock_MeterNumber_UnderscoreSafe.Text = string.Format("{0}", Globals.FTRTCStatus_ReadFromFile.RTCBatteryStatus).Replace("_", " ");


                    TextBlockFirmwareVersionUnderscoreSafe.Text = Globals.FirmwareVersionObject_ReadFromFile.FirmwareVersionASCII;
                    Label_Cycle.Content = Globals.FTMeterSettings_ReadFromFile.CycleObject.CycleDuration;
                    // When the event log holds any K-factor changes, the label shows how many
                    // there were instead of a single K-factor value.
                    Label_KFactor.Content = (Globals.FTEventLogObject_ReadFromFile.KFactorChanges_Count > 0) ? string.Format("{0} K-Factor Changes", Globals.FTEventLogObject_ReadFromFile.KFactorChanges_Count) : string.Format("{0}", Globals.FTMeterSettings_ReadFromFile.KFactor);
                    // Shows the chart span in cycle format, followed by "of:", a tab and the full
                    // data duration string from Utilities.
                    Label_Duration.Content = Utilities.FormatCycleTimeSpan(this.ChartEndDateTime.Subtract(this.ChartStartDateTime)) + " of:\t" + Utilities.GetFTDataFlowAndEventsDurationString(Globals.FTMeterSettings_ReadFromFile, Globals.FTEventLogObject_ReadFromFile, Globals.FTFlowLogObject_ReadFromFile);  //   duration is based on wall clock.
                    // Count over 65536 with an integer percentage; 32768 values give "32768/65536
                    // 50% Used". A positive variance appends "(n 'Extra')". A negative or zero
                    // variance appends its absolute value with 'Missing'.
                    Label_ValuesCount.Content = string.Format("{0}/{1}  {2}% Used", Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count, 65536, (Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count * 100) / 65536);

                    //  expected cycles is based on CycleDurationSeconnds.
                    if (Globals.FTMeterSettings_ReadFromFile.ExpectedCyclesVariance > 0) { Label_ValuesCount.Content += string.Format(" ({0} 'Extra')", Globals.FTMeterSettings_ReadFromFile.ExpectedCyclesVariance); }
                    else if (Globals.FTMeterSettings_ReadFromFile.ExpectedCyclesVariance < 0) { Label_ValuesCount.Content += string.Format(" ({0} 'Missing')", Math.Abs(Globals.FTMeterSettings_ReadFromFile.ExpectedCyclesVariance)); }
                    else { Label_ValuesCount.Content += string.Format(" ({0} 'Missing')", Math.Abs(Globals.FTMeterSettings_ReadFromFile.ExpectedCyclesVariance)); }

                    // The data duration is added to the meter's UTC start date to give the
                    // bracketed end date.
                    TimeSpan _duration = Utilities.GetFTDataFlowAndEventsDurationTimespan(Globals.FTMeterSettings_ReadFromFile, Globals.FTEventLogObject_ReadFromFile, Globals.FTFlowLogObject_ReadFromFile);
                    Label_EndDate_Label.Content = "Chart/Data End UTC: ";
                    // Content already holds the chart end as a string, so += joins the bracket
                    // onto that text.
                    Label_EndDate.Content += " (" + Globals.FTMeterSettings_ReadFromFile.StartDateUTC.Add(_duration).ToString("yyyy/MM/dd h:mm:ss tt") + ")";   //  iffy on DST!!!!

                    // Event count over 4095 with integer percentage; 1000 events give 100000/4095,
                    // shown as 24%.
                    Label_EventValues.Content = string.Format("  {0}/{1}  {2}% Used", Globals.FTEventLogObject_ReadFromFile.EventList.Count, 4095, (Globals.FTEventLogObject_ReadFromFile.EventList.Count * 100) / 4095);

                }
                else if (this.DeviceType == DeviceTypes.AG_V2_DATA)
                {
                    // Data section
                    TextBlockFileNameUnderscoreSafe.Text = Globals.MainWindowFileNameOnly;
                    // In the AG_V2_DATA branch the labels have no UTC suffix, and the bracketed
                    // date comes from the meter's local start date.
                    Label_StartDate_Label.Content = "Chart/Data Start: ";
                    // Adds the meter's local start date in brackets after the chart start.
                    TextBlock_StartDate_UnderscoreSafe.Text += " (" + Globals.AGMeterSettings_ReadFromFile.StartDateLocal.ToString("yyyy/MM/dd h:mm:ss tt") + ")";
                    Label_MeterID_Label.Content = "Meter ID: ";
                    Label_MeterNumber_Label.Content = "Meter #: ";
                    TextBlock_MeterID_UnderscoreSafe.Text = Globals.AGMeterSettings_ReadFromFile.DLIDText17;
                    TextBlock_MeterNumber_UnderscoreSafe.Text = Globals.AGMeterSettings_ReadFromFile.IDType2 + ": " + Globals.AGMeterSettings_ReadFromFile.DLNText7;
                    // The firmware field shows a fixed notice instead of a version for this device
                    // type.
                    TextBlockFirmwareVersionUnderscoreSafe.Text = "** No RTC Detected **";
                    Label_Cycle.Content = Globals.AGMeterSettings_ReadFromFile.CycleObject.CycleDuration;
                    Label_KFactor.Content = Globals.AGMeterSettings_ReadFromFile.KFactor;
                    // Chart span followed by the AG data duration string, worked out from the
                    // settings and the flow log only.
                    Label_Duration.Content = Utilities.FormatCycleTimeSpan(this.ChartEndDateTime.Subtract(this.ChartStartDateTime)) + " of:\t" + Utilities.GetAGDataFlowAndEventsDurationString(Globals.AGMeterSettings_ReadFromFile, Globals.AGFlowLogObject_ReadFromFile);  //   duration is based on wall clock.
                    // Uses the same 65536 denominator, percentage and variance suffix rules as the
                    // FT branch.
                    Label_ValuesCount.Content = string.Format("{0}/{1}  {2}% Used", Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count, 65536, (Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count * 100) / 65536);

                    //  expected cycles is based on CycleDurationSeconnds.
                    if (Globals.AGMeterSettings_ReadFromFile.ExpectedCyclesVariance > 0) { Label_ValuesCount.Content += string.Format(" ({0} 'Extra')", Globals.AGMeterSettings_ReadFromFile.ExpectedCyclesVariance); }
                    else if (Globals.AGMeterSettings_ReadFromFile.ExpectedCyclesVariance < 0) { Label_ValuesCount.Content += string.Format(" ({0} 'Missing')", Math.Abs(Globals.AGMeterSettings_ReadFromFile.ExpectedCyclesVariance)); }
                    else { Label_ValuesCount.Content += string.Format(" ({0} 'Missing')", Math.Abs(Globals.AGMeterSettings_ReadFromFile.ExpectedCyclesVariance)); }

                    // The AG duration is added to the local start date to give the bracketed end
                    // date.
                    TimeSpan _duration = Utilities.GetAGDataFlowAndSettingsDurationTimespan(Globals.AGMeterSettings_ReadFromFile, Globals.AGFlowLogObject_ReadFromFile);
                    Label_EndDate_Label.Content = "Chart/Data End: ";
                    // Appends the AG end date in brackets to the chart end text.
                    Label_EndDate.Content += " (" + Globals.AGMeterSettings_ReadFromFile.StartDateLocal.Add(_duration).ToString("yyyy/MM/dd h:mm:ss tt") + ")";   //  iffy on DST!!!!

                    // This device type has no event log, so every event label is cleared.
                    Label_EventValues.Content = "";
                    Label_ActionsCount.Content = "";
                    Label_RTCUpdatesCount.Content = "";
                    Label_KFactorChanges.Content = "";
                    Label_Restarts.Content = "";
                    Label_OverScales.Content = "";
                    Label_OverRanges.Content = "";

                }
                else
                {
                    // An unsupported device gets only the common start and end text, plus the
                    // filter label below.
                    Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, this.DeviceType);
                }

                // The filter label is set for every device type, in bold when a filter is applied.
                if (Globals.FilterValue_IsApplied == true)
                {
                    // Shows the current filter value in bold.
                    Label_Filter.Content = string.Format("Averaging Filter: {0}", Globals.FilterValue_Current);
                    Label_Filter.FontWeight = FontWeights.Bold;
                }
                else
                {
                    // Only argument index 1 appears in the format string, so the label always
                    // reads "Averaging Filter: {None}".
                    Label_Filter.Content = string.Format("Averaging Filter: {1}", Globals.FilterValue_Current, "{None}");
                    Label_Filter.FontWeight = FontWeights.Normal;
                }
            }
            catch (Exception e)
            {
                LogFile.LogError(FunctionName, e);
            }
        }

        #region Window position

        /// <summary>
        /// Runs once the window's native source exists and before it is first shown. It restores
        /// the stored size and position.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Needs the base call above to have run first.
            WindowPlacement.ApplyPlacement(this);
        }

        // wired in the xaml
        private void ClosingTrigger(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves the size and position while the window is closing, so the next
            // OnSourceInitialized can restore them.
            WindowPlacement.SavePlacement(this);
        }

        #endregion
    }
}
