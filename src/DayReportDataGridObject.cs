/*
 * Holds one row of the day report grid: a position number and six preformatted text cells for the
 * date, the day's total, the running total, and the day's maximum, minimum and average rate. The
 * values are kept as display strings, so any sorting or comparison on them works on text rather
 * than numbers.
 */
namespace FlowInspector3
{
    public class DayReportDataGridObject
    {
        private int id;
        private string _date;
        private string _total;
        private string _accumulated;
        private string _maximum;
        private string _minimum;
        private string _average;

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public string Total
        {
            get { return _total; }
            set { _total = value; }
        }

        public string Accumulated
        {
            get { return _accumulated; }
            set { _accumulated = value; }
        }

        public string Maximum
        {
            get { return _maximum; }
            set { _maximum = value; }
        }

        public string Minimum
        {
            get { return _minimum; }
            set { _minimum = value; }
        }

        public string Average
        {
            get { return _average; }
            set { _average = value; }
        }
    }
}
