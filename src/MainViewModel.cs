using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FlowInspector3
{
    /// <summary>
    /// The chart behind the main window's MainPlotView, built from the open file's data (the
    /// DLF1 or DLF2 loader, which applies the filter and the events setting) and the Graph
    /// settings: Axes[0] the dates, Axes[1] the flow values, Series[0] the flow line, then one
    /// marker series for each kind of event. The main window builds it anew to show a change of
    /// file, filter, units or settings. ChartStartDateTime and ChartEndDateTime follow the dates
    /// the chart shows: they are taken each time the value axis is fitted to them, and the value
    /// axis is fitted again whenever the date axis is zoomed, panned or reset.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        private PlotModel _PlotModel;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The chart MainPlotView shows; set to null, the chart is emptied.
        /// </summary>
        public PlotModel PlotModel
        {
            get { return _PlotModel; }
            set
            {
                _PlotModel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PlotModel)));
            }
        }

        public DateTime ChartStartDateTime { get; private set; }
        public DateTime ChartEndDateTime { get; private set; }

        /// <summary>
        /// Set before the chart is dropped: the axes' changes are then no longer followed.
        /// </summary>
        public bool IgnoreChartDateTimeUpdates { get; set; }

        public MainViewModel()
        {
            List<Measurement> measurements = Globals.MainDeviceTypeActive == DeviceTypes.AG_V2_DATA ? DLF1FileFlowDataLoader.GetData() : DLF2FileFlowDataLoader.GetData();

            DateTimeAxis dateAxis = new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
                StringFormat = "yyyy/MM/dd HH:mm",
                MinimumPadding = 0,
                MaximumPadding = 0,
                MajorGridlineStyle = LineStyle.Dot,
            };
            LinearAxis valueAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = Globals.UnitsObject_Current.PulseToFlowDescriptionForIndexes,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                MajorGridlineStyle = LineStyle.Dot,
            };
            MyLineSeries flowSeries = new MyLineSeries
            {
                StrokeThickness = Globals.Settings_LineWidth,
                Color = Globals.Settings_OxyColors_All[Globals.Settings_LineColor],
                MarkerType = Globals.Settings_MarkerTypes_Source[Globals.Settings_FlowMarkerType],
                MarkerSize = Globals.Settings_FlowMarkerSize,
                MarkerFill = Globals.Settings_OxyColors_All[Globals.Settings_FlowMarkerColor],
            };
            // Detector 0 is the flow; any other is the ID of the event placed on the flow line.
            flowSeries.Points.AddRange(measurements.Where(m => m.DetectorId == 0).Select(m => new DataPoint(DateTimeAxis.ToDouble(m.DateTime), m.Value)));

            PlotModel model = new PlotModel();
            model.Axes.Add(dateAxis);
            model.Axes.Add(valueAxis);
            model.Series.Add(flowSeries);
            foreach (IGrouping<int, Measurement> events in measurements.Where(m => m.DetectorId != 0).GroupBy(m => m.DetectorId))
            {
                ScatterSeries eventSeries = new ScatterSeries
                {
                    Title = ((FTEventFromID)events.Key).ToString(),
                    MarkerType = Globals.Settings_MarkerTypes_Source[Globals.Settings_EventMarkerType],
                    MarkerSize = Globals.Settings_EventMarkerSize,
                };
                eventSeries.Points.AddRange(events.Select(m => new ScatterPoint(DateTimeAxis.ToDouble(m.DateTime), m.Value)));
                model.Series.Add(eventSeries);
            }
            PlotModel = model;

            AdjustYExtent(flowSeries, dateAxis, valueAxis);
            dateAxis.AxisChanged += DateAxis_AxisChanged;
        }

        private void DateAxis_AxisChanged(object sender, AxisChangedEventArgs e)
        {
            if (!IgnoreChartDateTimeUpdates)
            {
                AdjustYExtent((LineSeries)PlotModel.Series[0], (DateTimeAxis)PlotModel.Axes[0], (LinearAxis)PlotModel.Axes[1]);
            }
        }

        /// <summary>
        /// Fits the value axis to the line's points within the dates the date axis shows (its
        /// zoom, else its Minimum and Maximum, else all the data), from 0 or, with the automatic
        /// minimum setting, from the least of them; and takes those dates as the chart's.
        /// </summary>
        public void AdjustYExtent(LineSeries Series, DateTimeAxis XAxis, LinearAxis YAxis)
        {
            // The plot's update works out the axes' shown range, as drawing it would.
            ((IPlotModel)PlotModel).Update(true);
            double from = XAxis.ActualMinimum;
            double to = XAxis.ActualMaximum;

            List<double> shown = Series.Points.Where(p => p.X >= from && p.X <= to).Select(p => p.Y).ToList();
            if (shown.Count > 0)
            {
                double least = shown.Min();
                double most = shown.Max();
                double margin = most > least ? (most - least) * 0.05 : Math.Max(Math.Abs(most) * 0.05, 1.0);
                YAxis.Minimum = Globals.Settings_FlowChartYAxisAutomaticMinimum ? least - margin : 0.0;
                YAxis.Maximum = most + margin;
            }

            if (!IgnoreChartDateTimeUpdates)
            {
                ChartStartDateTime = ToChartDateTime(from);
                ChartEndDateTime = ToChartDateTime(to);
            }
        }

        /// <summary>
        /// The axis keeps dates as days in a double, a fraction of a microsecond out: to the
        /// millisecond, they give back the readings' own dates.
        /// </summary>
        private static DateTime ToChartDateTime(double Value)
        {
            return new DateTime((long)Math.Round(DateTimeAxis.ToDateTime(Value).Ticks / (double)TimeSpan.TicksPerMillisecond) * TimeSpan.TicksPerMillisecond);
        }

        /// <summary>
        /// Redraws the chart. With UpdateData, as for the original chart, the date axis shows
        /// all the data again and the value axis is fitted to it.
        /// </summary>
        public void InvalidatePlot(bool UpdateData)
        {
            if (UpdateData)
            {
                PlotModel.Axes[0].Minimum = double.NaN;
                PlotModel.Axes[0].Maximum = double.NaN;
                PlotModel.Axes[0].Reset();
            }
            PlotModel.InvalidatePlot(UpdateData);
        }

        /// <summary>
        /// The averaging filter: each flow value's filtered value becomes the average of it and
        /// the values before it, FilterValue values in all (fewer at the start of the log). The
        /// chart shows them once Globals.FilterValue_IsApplied is set and it is built anew.
        /// </summary>
        public void ApplyFilter(int FilterValue)
        {
            List<FlowValue> values = FlowValuesOfOpenFile();
            double sum = 0.0;
            for (int i = 0; i < values.Count; i++)
            {
                sum += values[i].NormalizedGallonsPerMinute_NormalDividedByKFactor;
                if (i >= FilterValue)
                {
                    sum -= values[i - FilterValue].NormalizedGallonsPerMinute_NormalDividedByKFactor;
                }
                values[i].UpdateFilteredValueDividedByKFactor(sum / Math.Min(i + 1, FilterValue));
            }
        }

        /// <summary>
        /// Clears the filtered values that ApplyFilter set.
        /// </summary>
        public void RemoveFilter()
        {
            FlowValuesOfOpenFile().ForEach(v => v.UpdateFilteredValueDividedByKFactor(0.0));
        }

        private static List<FlowValue> FlowValuesOfOpenFile()
        {
            return Globals.MainDeviceTypeActive == DeviceTypes.AG_V2_DATA ? Globals.AGFlowLogObject_ReadFromFile.FlowValues : Globals.FTFlowLogObject_ReadFromFile.FlowValues;
        }
    }
}
