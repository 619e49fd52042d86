/*
 * Holds one row of grid data: an integer ID, plus the date, time and flow rate kept as strings.
 */
namespace FlowInspector3 {
    public class FlowRateDataGridObject {
        private int id;
        private string _date, _time, _flowRate;

        public int ID { get => id; set => id = value; }
        public string Date { get => _date; set => _date = value; }
        public string Time { get => _time; set => _time = value; }
        public string FlowRate { get => _flowRate; set => _flowRate = value; }
    }
}
