/*
 * Holds one cycle's flow reading from a meter log, along with the timing, K factor and event flags
 * that event-log processing attaches to it later. The constructor normalizes the raw flow
 * according to the device type and divides it by the K factor for table and graph use. It also
 * sets the reading time to the end of the cycle, counted from a start time. The Update methods
 * then overwrite the start time, K factor, meter busy data or RTC discard flag as matching events
 * are found, recomputing dependent values where needed. A filtered rate arrives later through
 * UpdateFilteredValueDividedByKFactor. Every method logs its exceptions instead of rethrowing
 * them.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace FlowInspector3
{
    public class FlowValue
    {
        public int Index;                                                               // Original Index in Flow Array
        /// <summary>
        /// Length of one logged cycle. It scales the AG_V2_DATA flow and sets the step between
        /// reading times.
        /// </summary>
        public int CycleDurationSeconds;                                                // Seconds

        /// <summary>
        /// Settable only inside this class: the normal rate in the constructor, the filtered rate
        /// in UpdateFilteredValueDividedByKFactor.
        /// </summary>
        public double NormalizedGallonsPerMinute_NormalPublic { get; private set; }     // Normalized GPM, in Gallons Per Minute units
        public double NormalizedGallonsPerMinute_FilteredPublic { get; private set; }   // Normalized GPM, in Gallons Per Minute units
        public double NormalizedGallonsPerMinute_NormalDividedByKFactor;                // Normalized GPM, divided by Kfactor for Table/Graph
        public double NormalizedGallonsPerMinute_FilteredDividedByKFactor;              // Normalized GPM, divided by Kfactor for Table/Graph

        /// <summary>
        /// Number of cycles from DateTimeStartInEffect to this reading. It starts as the original
        /// index and is replaced when a restart or timestamp event supplies a new start.
        /// </summary>
        public int CyclesSinceStartDateTimeInEffect;
        public DateTime DateTimeStartInEffect;                                          // Start or Base Date, which RTC may update
        public DateTime DateTimeOfReadingInEffect;                                      // Actual time that this data Index should represent 

        public double KFactorInEffect;                                                  // The KFactor at the time this reading was taken

        public bool HasNewStartDateTime;                                                // True if a new/updated Date Time has been assigned to this Cycle
        /// <summary>
        /// Every event ID in this class is -1 until the matching Update method records an event.
        /// </summary>
        public int RestartEventID;
        public int RTCTimeStampExpiredEventID;

        public bool HasNewKFactor;                                                      // True if a new K Factor event was detected
        public int KFactorChangedEventID;
        public bool KFactorChangedInThisCycle_ValueIsDiscarded;                         // Tracking AG K Factor events within same reading

        public bool HasMeterBusyEventDuring;                                            // True if a meter busy event was detected
        public int MeterBusyEventID;
        public DateTime MeterBusy_DateTimeOfEventInCycle;
        public double MeterBusy_SecondsOfCycleElapsedOfEvent;                           // Seconds of CYcleDuration at which there was a busy condition
        public double MeterBusy_InstantaneousNormalizedFlowRate;
        public double MeterBusy_NormalizedFlowProjectedForEntireCycle;

        public bool HasRTCChangedEvent;                                                 // True if a RTC Changed Event was detected
        public int RTCChangedEventID;
        public bool RTChanged_ValueIsDiscarded;                                         // True if this reading is discarded due to an RTC Changed Event

        public int HasMeterIsOverScaleCount;                                            // Count of meter over scale conditions

        private DeviceTypes DeviceType;
        
        /* === Flow Value Constructor === */
        public FlowValue(DeviceTypes DeviceType, int originalIndex, DateTime startDateTimeUTC, int cycleDurationSeconds, double normalizedFlowValue, double kFactor)
        {
            string thisMethodName = MethodBase.GetCurrentMethod().Name;
            this.DeviceType = DeviceType;                                               // Save device type for each flow object
            Index = originalIndex;
            CycleDurationSeconds = cycleDurationSeconds;

            // The original index doubles as the cycle count from the supplied start, until an
            // event supplies a different start.
            CyclesSinceStartDateTimeInEffect = originalIndex;

            // Store flow based on device type.
            if (DeviceType == DeviceTypes.FT_DATA || DeviceType == DeviceTypes.AG_NEW_DATA)
            {
                // FT and new AG data arrive already normalized, so the value is stored unchanged.
                NormalizedGallonsPerMinute_NormalPublic = normalizedFlowValue;
            } else if (DeviceType == DeviceTypes.AG_V2_DATA)
            {
                // AG_V2 counts are multiplied by 60 and the prescaler, then divided by the cycle
                // length and the K factor. Example: value 100, 240 s, prescaler 16, K factor 2
                // gives 100 × 60 × 16 / 240 / 2 = 200. For the listed lengths the prescaler is the
                // length divided by 15, so this reduces to value × 4 / kFactor. The arithmetic is
                // double, so a zero length or K factor gives infinity or NaN, not an exception.
                NormalizedGallonsPerMinute_NormalPublic = normalizedFlowValue * 60 * GetAGDataPrescalerConstant(DeviceType, CycleDurationSeconds) / cycleDurationSeconds / kFactor;
            }
            else
            {
                // Any other device type is reported and the normal rate stays at its default of 0.
                // Construction still continues.
                Messages.ShowAndLogMessageFunctionDeviceNotImplemented(thisMethodName, DeviceType);
            }

            // The filtered values stay 0 until UpdateFilteredValueDividedByKFactor is called.
            NormalizedGallonsPerMinute_FilteredPublic = 0;
            NormalizedGallonsPerMinute_NormalDividedByKFactor = 0;
            NormalizedGallonsPerMinute_FilteredDividedByKFactor = 0;

            DateTimeStartInEffect = startDateTimeUTC;                                   // These will work the same until told to update
            // Zero-tick placeholder, replaced in the try block unless the time calculation throws.
            DateTimeOfReadingInEffect = new DateTime(0);

            KFactorInEffect = kFactor;                                                  // Stored in case K Factors change due to Rollover

            HasNewStartDateTime = false;                                                // True if a new/updated Date Time has been assigned to this Cycle
            RestartEventID = -1;
            RTCTimeStampExpiredEventID = -1;

            HasNewKFactor = false;                                                      // True if a new K Factor event was detected
            KFactorChangedEventID = -1;
            KFactorChangedInThisCycle_ValueIsDiscarded = false;

            HasMeterBusyEventDuring = false;                                            // True if a meter busy event was detected
            MeterBusyEventID = -1;
            MeterBusy_DateTimeOfEventInCycle = new DateTime(0);
            MeterBusy_SecondsOfCycleElapsedOfEvent = 0;
            MeterBusy_InstantaneousNormalizedFlowRate = 0;
            MeterBusy_NormalizedFlowProjectedForEntireCycle = 0;

            HasRTCChangedEvent = false;                                                 // True if a RTC Changed Event was detected
            RTCChangedEventID = -1;
            RTChanged_ValueIsDiscarded = false;

            HasMeterIsOverScaleCount = 0;                                               // Count of meter over scale conditions

            // Calculated new values for table display
            try
            {
                // A zero K factor skips the division, leaving the divided rate at 0 instead of
                // infinity.
                if (KFactorInEffect != 0)
                {
                    NormalizedGallonsPerMinute_NormalDividedByKFactor = NormalizedGallonsPerMinute_NormalPublic / KFactorInEffect;
                    NormalizedGallonsPerMinute_FilteredDividedByKFactor = 0;
                }

                // Added AddSeconds +1 since this will be the date/time of the NEXT cycle
                DateTimeOfReadingInEffect = DateTimeStartInEffect.AddSeconds((CyclesSinceStartDateTimeInEffect + 1) * CycleDurationSeconds);
            }
            catch (Exception ex)
            {
                // The reading time is start + (cycles + 1) × cycle seconds, i.e. the end of the
                // cycle. With a start of 12:00:00 and 60 s cycles, index 0 gives 12:01:00 and
                // index 9 gives 12:10:00. If AddSeconds throws for a result outside the DateTime
                // range, the reading time keeps its zero-tick placeholder and the inputs are
                // logged.
                String ErrMsg = String.Format("Creating FlowValue Object:\nOriginalIndex: {0}\n" +
                    "startDateTimeUTC: {1}\ncycleDurationSeconds:{2}\nnormalizedFlowValue: {3}\n" +
                    ":kFactor: {4}", 
                    originalIndex, startDateTimeUTC, cycleDurationSeconds, normalizedFlowValue, kFactor);
                LogFile.LogError(thisMethodName, ErrMsg, ex, false, false, false);
            }
        }

        /// <summary>
        /// Returns the AG_V2_DATA prescaler for a cycle length: 60, 120, 240, 480 and 960 seconds
        /// map to 4, 8, 16, 32 and 64. Any other length or device type returns 1, which leaves the
        /// flow unscaled by this factor.
        /// </summary>
        private double GetAGDataPrescalerConstant(DeviceTypes DeviceType, int CycleDurationSeconds)
        {
            double PrescalerConstant = 1;

            if (DeviceType == DeviceTypes.AG_V2_DATA)
            {
                switch (CycleDurationSeconds)
                {
                    case 60:
                        PrescalerConstant = 4;
                        break;
                    case 120:
                        PrescalerConstant = 8;
                        break;
                    case 240:
                        PrescalerConstant = 16;
                        break;
                    case 480:
                        PrescalerConstant = 32;
                        break;
                    case 960:
                        PrescalerConstant = 64;
                        break;
                    default:
                        PrescalerConstant = 1;
                        break;
                }
            }

            return PrescalerConstant;
        }

        /* === UpdateStartDateTimeFromRTCTimeStampEvent === */
        public void UpdateStartDateTimeFromRTCTimeStampEvent(int rtcTimeStampExpiredEventID, DateTime newStartDateTime, int cyclesSinceNewStartDateTime)
        {
            // Used for Update From Event Log
            string thisMethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // Records an RTC timestamp-expired event and re-bases this reading on the event's
                // start time. The start and cycle count must be stored before the reading time is
                // recomputed from them. Example: start 08:00:00, 4 cycles since, 60 s cycles gives
                // 08:05:00.
                HasNewStartDateTime = true;
                RTCTimeStampExpiredEventID = rtcTimeStampExpiredEventID;

                DateTimeStartInEffect = newStartDateTime;
                CyclesSinceStartDateTimeInEffect = cyclesSinceNewStartDateTime;

                // Added AddSeconds +1 since this will be the date/time of the NEXT cycle
                DateTimeOfReadingInEffect = DateTimeStartInEffect.AddSeconds((CyclesSinceStartDateTimeInEffect + 1) * CycleDurationSeconds);
            }
            catch (Exception ex)
            {
                String ErrMsg = String.Format("Updating StartDateTime and ReadingDateTime from Event Log:\nrtcTimeStampExpiredEventID: {0}\n" +
                                              "newStartDateTime: {1}\ncyclesSinceNewStartDateTime:{2}",
                                               rtcTimeStampExpiredEventID, newStartDateTime, cyclesSinceNewStartDateTime);
                LogFile.LogError(thisMethodName, ErrMsg, ex, false, false, false);
            }
        }

        
        /* === UpdateStartDateTimeFromRestartEvent === */
        public void UpdateStartDateTimeFromRestartEvent(int restartEventID, DateTime newStartDateTime, int cyclesSinceNewStartDateTime)
        {
            // Used for Update From Event Log
            string thisMethodName = MethodBase.GetCurrentMethod().Name;

            try {
                // Re-bases the reading exactly as the RTC timestamp path does, but stores the ID
                // in RestartEventID. Both paths set HasNewStartDateTime, so ToString shows every
                // start-related ID together.
                HasNewStartDateTime = true;
                RestartEventID = restartEventID;

                DateTimeStartInEffect = newStartDateTime;
                CyclesSinceStartDateTimeInEffect = cyclesSinceNewStartDateTime;

                // Added AddSeconds +1 since this will be the date/time of the NEXT cycle
                DateTimeOfReadingInEffect = DateTimeStartInEffect.AddSeconds((CyclesSinceStartDateTimeInEffect + 1) * CycleDurationSeconds);
            }
            catch (Exception ex)
            {
                String ErrMsg = String.Format("Updating StartDateTime and ReadingDateTime from Event Log:\nrestartEventID: {0}\n" +
                                              "newStartDateTime: {1}\ncyclesSinceNewStartDateTime:{2}",
                                               RestartEventID, newStartDateTime, cyclesSinceNewStartDateTime);
                LogFile.LogError(thisMethodName, ErrMsg, ex, false, false, false);
            }
        }

        /* === UpdateKFactorFromKFactorChangedEvent ===  */
        public void UpdateKFactorFromKFactorChangedEvent(int kFactorChangedEventID, double newKFactor, bool DisableThisCycleDueToKFactorChange)
        {
            // Used for Update From Event Log
            string thisMethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // The K factor is replaced for this cycle only. The normal and filtered public
                // rates are kept, and only their K-divided copies are recomputed. With a filtered
                // public rate of 10 and a new K factor of 4, the filtered divided value becomes
                // 2.5. A new K factor of 0 skips the recomputation and keeps the previous divided
                // values.
                HasNewKFactor = true;
                KFactorChangedEventID = kFactorChangedEventID;

                KFactorInEffect = newKFactor;
                // Stores whether the caller wants this cycle's value discarded because the factor
                // changed within it. This method does nothing else with the flag.
                KFactorChangedInThisCycle_ValueIsDiscarded = DisableThisCycleDueToKFactorChange;

                // Store Kfactor per this Cycle
                // Kfactor can change in middle of cycle... trigger to recalculate
                if (KFactorInEffect != 0)
                {
                    NormalizedGallonsPerMinute_NormalDividedByKFactor = NormalizedGallonsPerMinute_NormalPublic / KFactorInEffect;
                    NormalizedGallonsPerMinute_FilteredDividedByKFactor = NormalizedGallonsPerMinute_FilteredPublic / KFactorInEffect;
                }
            }
            catch (Exception ex)
            {
                String ErrMsg = String.Format("Updating KFactor from Event Log:\nkFactorChangedEventID: {0}\n" +
                                              "newKFactor: {1}\nDisableThisCycleDueToKFactorChange: {2}",
                                              kFactorChangedEventID, newKFactor, DisableThisCycleDueToKFactorChange);
                LogFile.LogError(thisMethodName, ErrMsg, ex, false, false, false);
            }
        }


        /* === UpdateMeterBusyDuringCycle === */
        public void UpdateMeterBusyDuringCycle(int meterBusyEventID, double meterActionInstantaneousNormalizedFlowRate, DateTime dateTimeOfMeterBusyEventInCycle) 
        {
            // Used for Update From Event Log
            string thisMethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // The reading time must already include any start-time update, because the elapsed
                // seconds below are measured back from it.
                HasMeterBusyEventDuring = true;
                MeterBusyEventID = meterBusyEventID;

                MeterBusy_InstantaneousNormalizedFlowRate = meterActionInstantaneousNormalizedFlowRate;
                MeterBusy_DateTimeOfEventInCycle = dateTimeOfMeterBusyEventInCycle;
                // Seconds into the cycle at which the busy event happened. With 60 s cycles, a
                // reading time of 12:01:00 and an event at 12:00:45, this gives 60 − 15 = 45.
                // Events outside the cycle give values below 0 or above the cycle length, and
                // these are not clamped.
                MeterBusy_SecondsOfCycleElapsedOfEvent = (CycleDurationSeconds) 
                                                         - (DateTimeOfReadingInEffect.Subtract(dateTimeOfMeterBusyEventInCycle)).TotalSeconds;

                MeterBusy_NormalizedFlowProjectedForEntireCycle = 0;                // Assume out of specification, discard at this time
            }
            catch (Exception ex)
            {
                String ErrMsg = String.Format("Updating Meter Busy Data from Event Log:\nmeterBusyEventID: {0}\n" +
                                              "meterActionInstantaneousNormalizedFlowRate: {1}\ndateTimeOfMeterBusyEventInCycle: {2}",
                                              meterBusyEventID, meterActionInstantaneousNormalizedFlowRate, dateTimeOfMeterBusyEventInCycle);
                LogFile.LogError(thisMethodName, ErrMsg, ex, false, false, false);
            }
        }

        /* === UpdateDisableFlowValueDueToRTCChangedEvent === */
        public void UpdateDisableFlowValueDueToRTCChangedEvent(int rTCChangedEventID)
        {
            // Used for Update From Event Log
            string thisMethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // Only flags the value as discarded; the start time, reading time and rates stay
                // as they are. The discard flag is copied from HasRTCChangedEvent, so it is true
                // after this call.
                HasRTCChangedEvent = true;
                RTCChangedEventID = rTCChangedEventID;
                RTChanged_ValueIsDiscarded = HasRTCChangedEvent;
            }
            catch (Exception ex)
            {
                String ErrMsg = String.Format("RTC Changed Event from Event Log:\n" +
                                              "rTCChangedEventID: {0}\nRTChanged_ValueIsDiscarded: {1}",
                                              rTCChangedEventID, RTChanged_ValueIsDiscarded);
                LogFile.LogError(thisMethodName, ErrMsg, ex, false, false, false);
            }
        }

        /* === UpdateFilteredValueDividedByKFactor(double Value) === */
        public void UpdateFilteredValueDividedByKFactor(double Value)
        {
            // Used to store filtered rate for table and graph
            string thisMethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // Value is taken as already divided by the K factor, and the public filtered rate
                // is rebuilt by multiplying back with the current factor: 5 with K factor 2 stores
                // 10. Because KFactorInEffect is used, any K factor event applied before this call
                // affects the stored public rate.
                NormalizedGallonsPerMinute_FilteredDividedByKFactor = Value;
                NormalizedGallonsPerMinute_FilteredPublic = NormalizedGallonsPerMinute_FilteredDividedByKFactor * KFactorInEffect;
            }
            catch (Exception ex)
            {
                LogFile.LogError(thisMethodName, ex, false, false, false);
            }
        }

        /* === ToString ===  */
        public override string ToString()
        {
            string thisMethodName = MethodBase.GetCurrentMethod().Name;
            StringBuilder strb = new StringBuilder("\n===== Flow Value =====\n");                         // Create object for performance, avoid string concatenation


            try
            {
                // Each line is a label padded by Utilities.PadLead to 30, followed by its value.
                // The indented groups below appear only when their flag is set.
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("Index", 30),
                                                      Index));
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("CycleDurationSeconds", 30),
                                                      CycleDurationSeconds));
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("CyclesSinceStartDateTimeInEffect", 30),
                                                      CyclesSinceStartDateTimeInEffect));
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("NormalizedGallonsPerMinute_NormalPublic", 30),
                                                      NormalizedGallonsPerMinute_NormalPublic));
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("NormalizedGallonsPerMinute_FilteredPublic", 30),
                                                      NormalizedGallonsPerMinute_FilteredPublic));
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("NormalizedGallonsPerMinute_NormalDividedByKFactor", 30),
                                                      NormalizedGallonsPerMinute_NormalDividedByKFactor));
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("NormalizedGallonsPerMinute_FilteredDividedByKFactor", 30),
                                                      NormalizedGallonsPerMinute_FilteredDividedByKFactor));
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("DateTimeStartInEffect", 30),
                                                      DateTimeStartInEffect));
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("DateTimeOfReadingInEffect", 30),
                                                      DateTimeOfReadingInEffect));
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("KFactorInEffect", 30),
                                                      KFactorInEffect));
                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("HasNewStartDateTime", 30),
                                                      HasNewStartDateTime));
                // The start-time group lists the restart, RTC-changed and timestamp-expired IDs,
                // and any of them may still be -1.
                if (HasNewStartDateTime)
                {
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-RestartEventID", 30),
                                                      RestartEventID));
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-RTCChangedEventID", 30),
                                                          RTCChangedEventID));
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-RTCTimeStampExpiredEventID", 30),
                                                          RTCTimeStampExpiredEventID));
                }

                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("HasNewKFactor", 30),
                                                      HasNewKFactor));
                if (HasNewKFactor)
                {
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-KFactorChangedEventID", 30),
                                                      KFactorChangedEventID));
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-KFactorChangedInThisCycle_ValueIsDiscarded", 30),
                                                          KFactorChangedInThisCycle_ValueIsDiscarded));
                }

                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("HasMeterBusyEventDuring", 30),
                                                      HasMeterBusyEventDuring));
                // The busy details, including the elapsed seconds and the projected flow that
                // stays 0, are shown only after UpdateMeterBusyDuringCycle has run.
                if (HasMeterBusyEventDuring)
                {
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-MeterBusyEventID", 30),
                                                          MeterBusyEventID));
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-MeterBusy_DateTimeOfEventInCycle", 30),
                                                          MeterBusy_DateTimeOfEventInCycle));
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-MeterBusy_SecondsOfCycleElapsedOfEvent", 30),
                                                          MeterBusy_SecondsOfCycleElapsedOfEvent));
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-MeterBusy_InstantaneousNormalizedFlowRate", 30),
                                                          MeterBusy_InstantaneousNormalizedFlowRate));
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-MeterBusy_NormalizedFlowProjectedForEntireCycle", 30),
                                                          MeterBusy_NormalizedFlowProjectedForEntireCycle));
                }

                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("HasRTCChangedEvent", 30),
                                                      HasRTCChangedEvent));
                if (HasRTCChangedEvent)
                {
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-RTCChangedEventID", 30),
                                                          RTCChangedEventID));
                    strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("-RTChanged_ValueIsDiscarded", 30),
                                                          RTChanged_ValueIsDiscarded));
                }

                strb.Append(String.Format("{0}{1}\n", Utilities.PadLead("HasMeterIsOverScaleCount", 30),
                                                      HasMeterIsOverScaleCount));
            }
            catch (Exception ex)
            {
                // The text built before the exception is still returned.
                string ErrMsg = "FlowValue() Object, Overriding ToString()";
                LogFile.LogError(thisMethodName, ErrMsg, ex, false, false, false);
            }

            return strb.ToString();
        }


    } /* === End fo FlowValue.cs === */
}
