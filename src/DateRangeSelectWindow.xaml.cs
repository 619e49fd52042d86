using System;
using System.Windows;
using System.Windows.Input;

namespace FlowInspector3
{
    /// <summary>
    /// Chooses the chart's date range. The caller sets the data's range (DataStart, DataEnd) and the
    /// chart's (ChartStart, ChartEnd) before showing it, and afterwards reads ShowAllData, or
    /// ShowSelectedDates with the chosen ChartStart and ChartEnd. Both stay false on Cancel.
    /// </summary>
    public partial class DateRangeSelectWindow : Window
    {
        public DateTime DataStart { get; set; }
        public DateTime DataEnd { get; set; }
        public DateTime ChartStart { get; set; }
        public DateTime ChartEnd { get; set; }
        public bool ShowAllData { get; private set; }
        public bool ShowSelectedDates { get; private set; }

        public DateRangeSelectWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Label_DataStart.Content = DataStart.ToString("yyyy/MM/dd HH:mm:ss");
            Label_DataEnd.Content = DataEnd.ToString("yyyy/MM/dd HH:mm:ss");
            DateTimePickerStart.Value = ChartStart;
            DateTimePickerEnd.Value = ChartEnd;
        }

        /// <summary>
        /// The range must hold both dates, start before end, and overlap the data.
        /// </summary>
        private void ButtonShowSelected_Click(object sender, RoutedEventArgs e)
        {
            DateTime? start = DateTimePickerStart.Value;
            DateTime? end = DateTimePickerEnd.Value;
            if (start == null || end == null || start >= end || start > DataEnd || end < DataStart)
            {
                Label_Warning.Content = "Select a Start before the End that overlaps the Data.";
                Label_Warning.Visibility = Visibility.Visible;
                return;
            }
            ChartStart = start.Value;
            ChartEnd = end.Value;
            ShowSelectedDates = true;
            Close();
        }

        private void ButtonShowAll_Click(object sender, RoutedEventArgs e)
        {
            ShowAllData = true;
            Close();
        }

        private void ButtonCancel_Click(object sender, ExecutedRoutedEventArgs e) { Close(); }
    }
}
