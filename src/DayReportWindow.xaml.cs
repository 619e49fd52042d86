/*
 * Shows a per-calendar-day summary of the flow log held in Globals. Each grid row gives a day's
 * total, the running total, and the day's maximum, minimum and average rate, and the rows can be
 * exported as text, CSV or PDF. The constructor fills the labels and then the grid while _loading
 * is true, so every day is listed and the date pickers' display ranges span the first to the last
 * day with data. After that, a change to either picker reruns PopulateInputData, which rebuilds
 * the rows and keeps only the days inside the selected range. FT_DATA and AG_NEW_DATA devices read
 * the FT globals and AG_V2_DATA reads the AG globals, while an FT cycle longer than one day leaves
 * the grid unfilled and blocks export.
 */
namespace FlowInspector3
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows;
  using System.Windows.Input;

  /// <summary>
  /// Interaction logic for DayReportWindow.xaml
  /// </summary>
  public partial class DayReportWindow : Window
  {
    /// <summary>
    /// Number of days left out by the date-range test in the last load; reset to zero at the start
    /// of each load and shown in Label_DateFiltered.
    /// </summary>
    private int _filteredDays;
    /// <summary>
    /// First and last dates found by the last load, copied into the date pickers after every load;
    /// the constructor sets both to the current UTC time before the first load.
    /// </summary>
    private DateTime _initialStartDate;
    private DateTime _initialEndDate;
    private DeviceTypes DeviceType;
    /// <summary>
    /// True when the FT cycle duration exceeds 86400 seconds; set in PopulateInputData and checked
    /// by every export handler.
    /// </summary>
    private bool LargeCycleTime;

    /// <summary>
    /// Runs instead of building rows when one cycle is longer than a day: no grid rows are made,
    /// and only the start and end dates are taken from the first and last stored readings, with
    /// their time of day dropped. An empty flow list makes the indexing throw, which the catch
    /// logs, so the earlier dates stay in place.
    /// </summary>
    public void LoadDayReportValuesForLargeCycleTime()
    {
      string currentMethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
      Utilities.OutputFunction(currentMethodName);

      try
      {
        _filteredDays = 0;
        var flowValues = Globals.FTFlowLogObject_ReadFromFile.FlowValues;

        LogFile.LogInfo(currentMethodName, $"{flowValues.Count} FlowValue(s), however the CycleDuration is longer than 24 hours; cannot show Day Report; complete.");

        _initialStartDate = flowValues[0].DateTimeOfReadingInEffect.Date;
        _initialEndDate = flowValues[flowValues.Count() - 1].DateTimeOfReadingInEffect.Date;

        LogFile.LogInfo(currentMethodName, $"Start Date ....: {_initialStartDate}");
        LogFile.LogInfo(currentMethodName, $"End Date ......: {_initialEndDate}");
      }
      catch (Exception ex)
      {
        LogFile.LogError(currentMethodName, ex);
      }
    }

    /// <summary>
    /// Builds one grid row per calendar day from the FT readings. The readings are sorted by time
    /// and grouped by date, and each day's sum, maximum, minimum and average are taken; the days
    /// are then numbered and given a running total in date order before the date-range test picks
    /// the rows to return. The method also sets _filteredDays and the start and end dates that
    /// PopulateInputData copies into the pickers.
    /// </summary>
    public List<DayReportDataGridObject> LoadDayReportValuesForFT()
    {
      string currentMethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
      Utilities.OutputFunction(currentMethodName);

      var dayReportValueList = new List<DayReportDataGridObject>();

      try
      {
        // Multiplier from a stored reading to a flow rate in the current units; every numeric
        // column uses it.
        var normalizedFlowToFlowRatePerCycleMultiplierFor_FTData_NoKFactorNoCycleDurationSeconds = Utilities.GetNormalizedFlowToFlowRatePerCycleMultiplierFor_FTData_NoKFactorNoCycleDurationSeconds();
        // Second multiplier, from a summed rate to a volume total for the configured cycle length;
        // only Total and Accumulated use it, because maximum, minimum and average stay rates.
        var normalizedFlowTotalForUnits = Utilities.GetNormalizedFlowTotalForUnits(Globals.FTMeterSettings_ReadFromFile.CycleObject.CycleDurationSeconds);

        _filteredDays = 0;

        var flowValues = Globals.FTFlowLogObject_ReadFromFile.FlowValues;

        // The Select below captures these: index starts at -1 so the first day gets ID 0, and
        // currentTotal grows by each day's sum as that day is projected.
        var currentTotal = 0.0;
        var index = -1;

        // GroupBy keeps the sorted order inside each group, so First() is the earliest reading of
        // the day, and the groups come out in date order.
        var summarizedFlowValues = flowValues
                                  .OrderBy(i => i.DateTimeOfReadingInEffect)
                                  .GroupBy(x => x.DateTimeOfReadingInEffect.Date)
                                  .Select(g => new
                                  {
                                    DateTimeOfFirstValue = g.First().DateTimeOfReadingInEffect,
                                    MaxValue = g.Max(m => m.NormalizedGallonsPerMinute_NormalDividedByKFactor),
                                    MinValue = g.Min(m => m.NormalizedGallonsPerMinute_NormalDividedByKFactor),
                                    AvgValue = g.Average(m => m.NormalizedGallonsPerMinute_NormalDividedByKFactor),
                                    Sum = g.Sum(m => m.NormalizedGallonsPerMinute_NormalDividedByKFactor),
                                  })
                                  .ToList();

        // With the filter on, the unfiltered summary is replaced as a whole by one built from the
        // filtered values, so every column of every row comes from the same series.
        if (Globals.FilterValue_IsApplied)
        {
          summarizedFlowValues = flowValues
                                  .OrderBy(i => i.DateTimeOfReadingInEffect)
                                  .GroupBy(x => x.DateTimeOfReadingInEffect.Date)
                                  .Select(g => new
                                  {
                                    DateTimeOfFirstValue = g.First().DateTimeOfReadingInEffect,
                                    MaxValue = g.Max(m => m.NormalizedGallonsPerMinute_FilteredDividedByKFactor),
                                    MinValue = g.Min(m => m.NormalizedGallonsPerMinute_FilteredDividedByKFactor),
                                    AvgValue = g.Average(m => m.NormalizedGallonsPerMinute_FilteredDividedByKFactor),
                                    Sum = g.Sum(m => m.NormalizedGallonsPerMinute_FilteredDividedByKFactor),
                                  })
                                  .ToList();
        }

        // With no readings there are no groups, and the empty list is returned before the date
        // fields are touched, so the pickers get the dates already held.
        if (summarizedFlowValues.Count > 0)
        {
          LogFile.LogInfo(currentMethodName, $"{summarizedFlowValues.Count} Day(s) with Flow Data for DayReport: ");
          foreach (var day in summarizedFlowValues)
          {
            LogFile.LogInfo(currentMethodName, $"{day}");
          }
        }
        else
        {
          LogFile.LogErrorNoException(currentMethodName, "No Data to Update DayReport DataGrid, cannot continue.");
          return dayReportValueList;
        }

        // The ID and running total are assigned while ToList walks the days in date order, and
        // this happens before the date-range test. A day shown alone therefore keeps its position
        // in the whole log, and its Accumulated value includes every earlier day. Example: daily
        // sums of 10, 20 and 30 with only the third day in range give one row with ID 2, a Total
        // from 30 and an Accumulated from 60. Enumerating this projection a second time would add
        // the sums again.
        foreach (var field in summarizedFlowValues.OrderBy(i => i.DateTimeOfFirstValue)
                                                  .Select(i => new
                                                  {
                                                    ID = ++index,
                                                    i.DateTimeOfFirstValue,
                                                    TotalForDay = i.Sum,
                                                    RunningTotal = (currentTotal += i.Sum),
                                                    MaximumForDay = i.MaxValue,
                                                    MinimumForDay = i.MinValue,
                                                    AverageForDay = i.AvgValue
                                                  })
                                                  .ToList())
        {
          // While loading, every day is kept; after that, a day is kept when its date is neither
          // before the start picker nor after the end picker. A picker with no date compares false
          // against any date, so an empty picker leaves that end of the range open.
          if (_loading // on load, populate all the data;
              || (!(field.DateTimeOfFirstValue.Date < DatePickerStart.SelectedDate)
                    && !(field.DateTimeOfFirstValue.Date > DatePickerEnd.SelectedDate)))
          {
            LogFile.LogInfo($"Function, Adding: {field}");
            // Each cell is text with two leading spaces; Total and Accumulated use both
            // multipliers, while Maximum, Minimum and Average use only the rate multiplier.
            dayReportValueList.Add(new DayReportDataGridObject()
            {
              ID = field.ID,
              Date = "  " + field.DateTimeOfFirstValue.ToString("d"),
              Total = "  " + Utilities.FormatDoubleForExport((field.TotalForDay * normalizedFlowToFlowRatePerCycleMultiplierFor_FTData_NoKFactorNoCycleDurationSeconds * normalizedFlowTotalForUnits), false),
              Accumulated = "  " + Utilities.FormatDoubleForExport((field.RunningTotal * normalizedFlowToFlowRatePerCycleMultiplierFor_FTData_NoKFactorNoCycleDurationSeconds * normalizedFlowTotalForUnits), false),
              Maximum = "  " + Utilities.FormatDoubleForExport((field.MaximumForDay * normalizedFlowToFlowRatePerCycleMultiplierFor_FTData_NoKFactorNoCycleDurationSeconds), false),
              Minimum = "  " + Utilities.FormatDoubleForExport((field.MinimumForDay * normalizedFlowToFlowRatePerCycleMultiplierFor_FTData_NoKFactorNoCycleDurationSeconds), false),
              Average = "  " + Utilities.FormatDoubleForExport((field.AverageForDay * normalizedFlowToFlowRatePerCycleMultiplierFor_FTData_NoKFactorNoCycleDurationSeconds), false),
            });
          }
          else
          {
            LogFile.LogInfo($"Function, SKIPPING: {field}");
            _filteredDays++;
          }
        }

        LogFile.LogInfo(currentMethodName, $"{dayReportValueList.Count} Day(s) with Flow Data for DayReport Populated, complete.");

        // The dates are read back from the Date text of the first and last rows kept, which are
        // the earliest and latest days in range. When the range keeps no rows, First() throws, the
        // catch logs it, the previous dates stay, and the empty list is returned.
        _initialStartDate = DateTime.Parse(dayReportValueList.First().Date);
        _initialEndDate = DateTime.Parse(dayReportValueList.Last().Date);

        LogFile.LogInfo(currentMethodName, $"Start Date ....: {_initialStartDate}");
        LogFile.LogInfo(currentMethodName, $"End Date ......: {_initialEndDate}");
      }
      catch (Exception ex)
      {
        LogFile.LogError(currentMethodName, ex);
      }

      return dayReportValueList;
    }

    /// <summary>
    /// Same steps as LoadDayReportValuesForFT, applied to the AG readings, their Public values and
    /// the AG cycle duration, but without the per-day log lines.
    /// </summary>
    public List<DayReportDataGridObject> LoadDayReportValuesForAG()
    {
      string currentMethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
      Utilities.OutputFunction(currentMethodName);

      var dayReportValueList = new List<DayReportDataGridObject>();

      try
      {
        var normalizedFlowToFlowRatePerCycleMultiplierFor_AGData_NoKFactorNoCycleDurationSeconds = Utilities.GetNormalizedFlowToFlowRatePerCycleMultiplierFor_AGData_NoKFactorNoCycleDurationSeconds();
        var normalizedFlowTotalForUnits = Utilities.GetNormalizedFlowTotalForUnits(Globals.AGMeterSettings_ReadFromFile.CycleObject.CycleDurationSeconds);

        _filteredDays = 0;

        var flowValues = Globals.AGFlowLogObject_ReadFromFile.FlowValues;

        var currentTotal = 0.0;
        var index = -1;

        var summarizedFlowValues = flowValues
                                  .OrderBy(i => i.DateTimeOfReadingInEffect)
                                  .GroupBy(x => x.DateTimeOfReadingInEffect.Date)
                                  .Select(g => new
                                  {
                                    DateTimeOfFirstValue = g.First().DateTimeOfReadingInEffect,
                                    MaxValue = g.Max(m => m.NormalizedGallonsPerMinute_NormalPublic),
                                    MinValue = g.Min(m => m.NormalizedGallonsPerMinute_NormalPublic),
                                    AvgValue = g.Average(m => m.NormalizedGallonsPerMinute_NormalPublic),
                                    Sum = g.Sum(m => m.NormalizedGallonsPerMinute_NormalPublic),
                                  })
                                  .ToList();

        if (Globals.FilterValue_IsApplied)
        {
          summarizedFlowValues = flowValues
                                  .OrderBy(i => i.DateTimeOfReadingInEffect)
                                  .GroupBy(x => x.DateTimeOfReadingInEffect.Date)
                                  .Select(g => new
                                  {
                                    DateTimeOfFirstValue = g.First().DateTimeOfReadingInEffect,
                                    MaxValue = g.Max(m => m.NormalizedGallonsPerMinute_FilteredPublic),
                                    MinValue = g.Min(m => m.NormalizedGallonsPerMinute_FilteredPublic),
                                    AvgValue = g.Average(m => m.NormalizedGallonsPerMinute_FilteredPublic),
                                    Sum = g.Sum(m => m.NormalizedGallonsPerMinute_FilteredPublic),
                                  })
                                  .ToList();
        }

        if (summarizedFlowValues.Count > 0)
        {
          LogFile.LogInfo(currentMethodName, $"{summarizedFlowValues.Count} Day(s) with Flow Data for DayReport ");
        }
        else
        {
          LogFile.LogErrorNoException(currentMethodName, "No Data to Update DayReport DataGrid, cannot continue.");
          return dayReportValueList;
        }

        // As in the FT version, IDs and the running total are fixed across all days before the
        // range test, so Accumulated also counts days outside the range.
        foreach (var field in summarizedFlowValues.OrderBy(i => i.DateTimeOfFirstValue)
                                                  .Select(i => new
                                                  {
                                                    ID = ++index,
                                                    i.DateTimeOfFirstValue,
                                                    TotalForDay = i.Sum,
                                                    RunningTotal = (currentTotal += i.Sum),
                                                    MaximumForDay = i.MaxValue,
                                                    MinimumForDay = i.MinValue,
                                                    AverageForDay = i.AvgValue
                                                  })
                                                  .ToList())
        {
          if (_loading // on load, populate all the data;
              || (!(field.DateTimeOfFirstValue.Date < DatePickerStart.SelectedDate)
                    && !(field.DateTimeOfFirstValue.Date > DatePickerEnd.SelectedDate)))
          {
            dayReportValueList.Add(new DayReportDataGridObject()
            {
              ID = field.ID,
              Date = "  " + field.DateTimeOfFirstValue.ToString("d"),
              Total = "  " + Utilities.FormatDoubleForExport((field.TotalForDay * normalizedFlowToFlowRatePerCycleMultiplierFor_AGData_NoKFactorNoCycleDurationSeconds * normalizedFlowTotalForUnits), false),
              Accumulated = "  " + Utilities.FormatDoubleForExport((field.RunningTotal * normalizedFlowToFlowRatePerCycleMultiplierFor_AGData_NoKFactorNoCycleDurationSeconds * normalizedFlowTotalForUnits), false),
              Maximum = "  " + Utilities.FormatDoubleForExport((field.MaximumForDay * normalizedFlowToFlowRatePerCycleMultiplierFor_AGData_NoKFactorNoCycleDurationSeconds), false),
              Minimum = "  " + Utilities.FormatDoubleForExport((field.MinimumForDay * normalizedFlowToFlowRatePerCycleMultiplierFor_AGData_NoKFactorNoCycleDurationSeconds), false),
              Average = "  " + Utilities.FormatDoubleForExport((field.AverageForDay * normalizedFlowToFlowRatePerCycleMultiplierFor_AGData_NoKFactorNoCycleDurationSeconds), false),
            });
          }
          else
          {
            _filteredDays++;
          }
        }

        LogFile.LogInfo(currentMethodName, $"{dayReportValueList.Count} Day(s) with Flow Data for DayReport Populated, complete.");

        _initialStartDate = DateTime.Parse(dayReportValueList.First().Date);
        _initialEndDate = DateTime.Parse(dayReportValueList.Last().Date);

        LogFile.LogInfo(currentMethodName, $"Start Date ....: {_initialStartDate}");
        LogFile.LogInfo(currentMethodName, $"End Date ......: {_initialEndDate}");
      }
      catch (Exception ex)
      {
        LogFile.LogError(currentMethodName, ex);
      }

      return dayReportValueList;
    }

    /// <summary>
    /// Stays true until the constructor finishes; while it is set, loads keep every day and set the
    /// pickers' display ranges, and date-change events are ignored.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// InitializeComponent must create the controls before the populate calls use them. _loading is
    /// cleared only after both calls have run, so the picker changes made during the first load do
    /// not start a reload.
    /// </summary>
    public DayReportWindow(DeviceTypes DeviceType)
    {
      this.DeviceType = DeviceType;

      this.InitializeComponent();

      _initialStartDate = _initialEndDate = DateTime.UtcNow;

      PopulateReadOnlyData();
      PopulateInputData();

      this.Title = Globals.DayReportWindowTitle;

      _loading = false;
    }

    /// <summary>
    /// Command handler; the RoutedEventArgs overloads below do the same for button clicks. In the
    /// large-cycle case the grid was never filled, so a message is shown instead of exporting.
    /// </summary>
    void ButtonTXT_Click(object sender, ExecutedRoutedEventArgs e)
    {
      if (LargeCycleTime)
      {
        Messages.DisplayMessageDayReportInvalidForLargeCycleTime();
      }
      else
      {
        ExportFile(FileExportFormat.TXT);
      }
    }

    void ButtonCSV_Click(object sender, ExecutedRoutedEventArgs e)
    {
      if (LargeCycleTime)
      {
        Messages.DisplayMessageDayReportInvalidForLargeCycleTime();
      }
      else
      {
        ExportFile(FileExportFormat.CSV);
      }
    }

    void ButtonPrint_Click(object sender, ExecutedRoutedEventArgs e)
    {
      if (LargeCycleTime)
      {
        Messages.DisplayMessageDayReportInvalidForLargeCycleTime();
      }
      else
      {
        ExportFile(FileExportFormat.PDF);
      }
    }

    void ButtonClose_Click(object sender, ExecutedRoutedEventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Button-click versions of the command handlers above, with the same large-cycle check.
    /// </summary>
    private void ButtonTXT_Click(object sender, RoutedEventArgs e)
    {
      if (LargeCycleTime)
      {
        Messages.DisplayMessageDayReportInvalidForLargeCycleTime();
      }
      else
      {
        ExportFile(FileExportFormat.TXT);
      }
    }

    private void ButtonCSV_Click(object sender, RoutedEventArgs e)
    {
      if (LargeCycleTime)
      {
        Messages.DisplayMessageDayReportInvalidForLargeCycleTime();
      }
      else
      {
        ExportFile(FileExportFormat.CSV);
      }
    }

    private void ButtonPrint_Click(object sender, RoutedEventArgs e)
    {
      if (LargeCycleTime)
      {
        Messages.DisplayMessageDayReportInvalidForLargeCycleTime();
      }
      else
      {
        ExportFile(FileExportFormat.PDF);
      }
    }

    /// <summary>
    /// Fills the meter and filter labels. FT_DATA and AG_NEW_DATA read the FT meter settings and
    /// put the RTC battery status, with underscores replaced by spaces, in the second text block.
    /// AG_V2_DATA puts the meter ID in the first block and the meter line in the second, and any
    /// other device type gets the not-implemented message.
    /// </summary>
    private void PopulateReadOnlyData()
    {
      string currentMethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

      try
      {
        if (DeviceType == DeviceTypes.FT_DATA
            || DeviceType == DeviceTypes.AG_NEW_DATA)
        {
          TextBlock_MeterID_UnderscoreSafe.Text = @"Meter: " + Globals.FTMeterSettings_ReadFromFile.DLIDText17 + ": " + Globals.FTMeterSettings_ReadFromFile.IDType2 + ": " + Globals.FTMeterSettings_ReadFromFile.DLNText7;
          TextBlock_MeterNumber_UnderscoreSafe.Text = $"RTC Battery: {Globals.FTRTCStatus_ReadFromFile.RTCBatteryStatus}".Replace("_", " ");

          // The label is bold and shows the current filter value only while a filter is applied,
          // which matches the series the day rows are built from.
          if (Globals.FilterValue_IsApplied)
          {
            Label_Filter.Content = $"Avg Filter: {Globals.FilterValue_Current}";
            Label_Filter.FontWeight = FontWeights.Bold;
          }
          else
          {
            Label_Filter.Content = @"Avg Filter: {None}";
            Label_Filter.FontWeight = FontWeights.Normal;
          }
        }
        else if (DeviceType == DeviceTypes.AG_V2_DATA)
        {
          TextBlock_MeterID_UnderscoreSafe.Text = @"Meter ID: " + Globals.AGMeterSettings_ReadFromFile.DLIDText17;
          TextBlock_MeterNumber_UnderscoreSafe.Text = @"Meter: " + Globals.AGMeterSettings_ReadFromFile.IDType2 + ": " + Globals.AGMeterSettings_ReadFromFile.DLNText7;

          if (Globals.FilterValue_IsApplied)
          {
            Label_Filter.Content = $"Avg Filter: {Globals.FilterValue_Current}";
            Label_Filter.FontWeight = FontWeights.Bold;
          }
          else
          {
            Label_Filter.Content = @"Avg Filter: {None}";
            Label_Filter.FontWeight = FontWeights.Normal;
          }
        }
        else
        {
          Messages.ShowAndLogMessageFunctionDeviceNotImplemented(currentMethodName, DeviceType);
        }
      }
      catch (Exception ex)
      {
        LogFile.LogError(currentMethodName, ex);
      }
    }

    /// <summary>
    /// Rebuilds the grid for the device type and copies the resulting start and end dates into the
    /// pickers; it runs from the constructor and again after each valid date change. LargeCycleTime
    /// is cleared first and set again only in the FT path, so the AG_V2_DATA path always leaves it
    /// false.
    /// </summary>
    private void PopulateInputData()
    {
      string currentMethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

      try
      {
        LargeCycleTime = false;

        if (DeviceType == DeviceTypes.FT_DATA
          || DeviceType == DeviceTypes.AG_NEW_DATA)
        {
          // 86400 seconds is one day; with a longer cycle no per-day rows are built, so only the
          // dates are loaded and ItemsSource is left unchanged.
          if (Globals.FTMeterSettings_ReadFromFile.CycleObject.CycleDurationSeconds > 86400)
          {
            LargeCycleTime = true;
            LoadDayReportValuesForLargeCycleTime();
          }
          else
          {
            DataGridDayReport.ItemsSource = LoadDayReportValuesForFT();
          }

          UpdateDatagridColumnHeaders();

          // After a reload, these move the pickers to the earliest and latest days in range that
          // have readings.
          DatePickerStart.SelectedDate = _initialStartDate;
          DatePickerEnd.SelectedDate = _initialEndDate;

          // The display ranges are set only on the first load, so the pickers can still reach
          // every day in the log after the selection narrows.
          if (_loading)
          {
            DatePickerStart.DisplayDateStart = _initialStartDate;
            DatePickerStart.DisplayDateEnd = _initialEndDate;

            DatePickerEnd.DisplayDateStart = _initialStartDate;
            DatePickerEnd.DisplayDateEnd = _initialEndDate;
          }
        }
        else if (DeviceType == DeviceTypes.AG_V2_DATA)
        {
          DataGridDayReport.ItemsSource = LoadDayReportValuesForAG();

          UpdateDatagridColumnHeaders();

          DatePickerStart.SelectedDate = _initialStartDate;
          DatePickerEnd.SelectedDate = _initialEndDate;

          if (_loading)
          {
            DatePickerStart.DisplayDateStart = _initialStartDate;
            DatePickerStart.DisplayDateEnd = _initialEndDate;

            DatePickerEnd.DisplayDateStart = _initialStartDate;
            DatePickerEnd.DisplayDateEnd = _initialEndDate;
          }
        }
        else
        {
          Messages.ShowAndLogMessageFunctionDeviceNotImplemented(currentMethodName, DeviceType);
        }

        // The large-cycle text takes priority; otherwise the label shows how many days are hidden,
        // or stays empty when none are.
        Label_DateFiltered.Content = LargeCycleTime ? "Cycle Time > 1 Day" : _filteredDays > 0 ? $"Filtered Dates: {_filteredDays}" : "";
      }
      catch (Exception ex)
      {
        LogFile.LogError(currentMethodName, ex);
      }
    }

    private void DatePickerStart_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      ProcessDateChanged();
    }

    private void DatePickerEnd_SelectedDateChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      ProcessDateChanged();
    }

    /// <summary>
    /// Shared by both pickers. It does nothing during loading or while either picker is empty; a
    /// start on or before the end triggers a full reload, and a start after the end shows a warning
    /// and leaves the grid as it was.
    /// </summary>
    private void ProcessDateChanged()
    {
      string currentMethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

      try
      {
        if (!_loading)
        {
          if (DatePickerStart.SelectedDate != null
              && DatePickerEnd.SelectedDate != null)
          {
            if (DatePickerStart.SelectedDate <= DatePickerEnd.SelectedDate)
            {
              PopulateInputData();
            }
            else
            {
              Messages.ShowAndLogMessage("Day Report Start Date Must Be On or Before End Date.\n\n" +
                                         $"Selected Start Date: {Utilities.FormatDateTimeAsShortDateForExport(DatePickerStart.SelectedDate.Value)}\n\n" +
                                         $"Selected End Date: {Utilities.FormatDateTimeAsShortDateForExport(DatePickerEnd.SelectedDate.Value)}",
                                         MessageBoxButton.OK,
                                         MessageBoxImage.Warning);
            }
          }
        }
      }
      catch (Exception ex)
      {
        LogFile.LogError(currentMethodName, ex);
      }
    }

    /// <summary>
    /// Exports the rows the grid holds now, so the export follows the selected date range; an empty
    /// list gives an error message instead.
    /// </summary>
    private void ExportFile(FileExportFormat Format)
    {
      string currentMethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

      try
      {
        var dataGridObject = (List<DayReportDataGridObject>)DataGridDayReport.ItemsSource;

        if (dataGridObject.Count == 0)
        {
          Messages.ShowAndLogMessage($"{currentMethodName}: There is no data to Export.\n\nSelect a valid date range to Export a Day Report.",
                                     MessageBoxButton.OK,
                                     MessageBoxImage.Error);
        }
        else
        {
          Utilities.ExportDayReport(DeviceType, dataGridObject, Format);
        }
      }
      catch (Exception ex)
      {
        LogFile.LogError(currentMethodName, ex);
      }
    }

    /// <summary>
    /// Adds the current unit names to the five numeric headers, but only when the grid has exactly
    /// seven columns. Columns 2 and 3 hold volume totals and columns 4 to 6 hold rates, which
    /// matches the multipliers used when the rows were built.
    /// </summary>
    private void UpdateDatagridColumnHeaders()
    {
      string currentMethodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;

      try
      {
        if (DataGridDayReport.Columns.Count == 7)
        {
          var flowRateUnit = Globals.UnitsObject_Current.PulseToFlowDescriptionForIndexes;
          var accumulatedTotalUnit = Globals.UnitsObject_Current.TotalDescriptionForIndex;

          DataGridDayReport.Columns[2].Header = "Total (" + accumulatedTotalUnit + ")";
          DataGridDayReport.Columns[3].Header = "Accumulated (" + accumulatedTotalUnit + ")";
          DataGridDayReport.Columns[4].Header = "Maximum (" + flowRateUnit + ")";
          DataGridDayReport.Columns[5].Header = "Minimum (" + flowRateUnit + ")";
          DataGridDayReport.Columns[6].Header = "Average (" + flowRateUnit + ")";
        }
      }
      catch (Exception ex)
      {
        LogFile.LogError(currentMethodName, ex);
      }
    }

    /// <summary>
    /// The saved placement is applied once WPF reports through OnSourceInitialized that the
    /// window's native handle exists; ClosingTrigger saves it again on close.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      WindowPlacement.ApplyPlacement(this);
    }

    private void ClosingTrigger(object sender, CancelEventArgs e)
    {
      WindowPlacement.SavePlacement(this);
    }

  }
}
