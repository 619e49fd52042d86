/*
 * Holds descriptive details about one meter data file: its path, the meter's number, ID and type,
 * start and end dates kept as strings, and counts of values and events. An instance is filled
 * either by the empty constructor plus property setters, or all at once by the eight-argument
 * constructor.
 */
using System.IO;

namespace FlowInspector3
{
    //A Flow3Meter File is a .dlf1 or .dlf2 file
    public class MeterFileInformation
    {
        public string FilePath { get; set; }
        public string MeterNumber { get; set; }
        public string MeterID { get; set; }
        public string MeterType { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int Values { get; set; }
        public int Events { get; set; }

        public MeterFileInformation() { }

        /// <summary>
        /// Each parameter has the same name as a property, so every assignment uses this. to reach
        /// the property rather than the parameter.
        /// </summary>
        public MeterFileInformation(string FilePath,
                                    string MeterNumber,
                                    string MeterID,
                                    string MeterType,
                                    string StartDate,
                                    string EndDate,
                                    int    Values,
                                    int    Events)
        {
            this.FilePath    = FilePath;
            this.MeterNumber = MeterNumber;
            this.MeterID     = MeterID;
            this.MeterType   = MeterType;
            this.StartDate   = StartDate;
            this.EndDate     = EndDate;
            this.Values      = Values;
            this.Events      = Events;
        }
    }
}
