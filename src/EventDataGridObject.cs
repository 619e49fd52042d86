namespace FlowInspector3 {
    /// <summary>
    /// A plain row holder for the event grid. Date, Time, Description and Payload are kept as
    /// display strings.
    /// </summary>
    public class EventDataGridObject {
        private int id;
        private string _date, _time, _description, _payload;

        public int ID { get => id; set => id = value; }
        public string Date { get => _date; set => _date = value; }
        public string Time { get => _time; set => _time = value; }
        public string Description { get => _description; set => _description = value; }
        public string Payload { get => _payload; set => _payload = value; }
    }
}
