using System;
using System.Collections.Generic;

namespace FlowInspector3
{
    public class Measurement
    {
        public int DetectorId { get; set; }
        public double Value { get; set; }
        public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// Builds the FT flow data and chart events as measurements for plotting.
    /// </summary>
    public class DLF2FileFlowDataLoader
    {
        public static List<Measurement> GetData()
        {
            // Starts at MaxValue so the first reading always replaces it; if there are no readings
            // it stays at MaxValue.
            DateTime dateTimeEarliest = DateTime.MaxValue;
            string funcName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            List<Measurement> measurements = new List<Measurement>();

            try
            {

                double normalizedFlowToFLowRateMultiplier = Utilities.GetNormalizedFlowToFlowRatePerCycleMultiplierFor_FTData_NoKFactorNoCycleDurationSeconds();

                // Counts file starts but is never read.
                int lineStartCount = 0;
                int detectorId = 0;

                for (int i = 0; i < Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count; i++)
                {
                    //Set the breaks at the start of each datafile
                    if (Globals.FTFlowLogObject_ReadFromFile.FlowValues[i].CyclesSinceStartDateTimeInEffect == 0)
                    {
                        lineStartCount++;
                        if (i > 0)
                        {
                            //Create a 'falling-edge', i.e. a value of -1 placed 1 ms after the last reading of the previous file
                            measurements.Add(new Measurement
                            {
                                DetectorId = detectorId,
                                DateTime = Globals.FTFlowLogObject_ReadFromFile.FlowValues[i-1].DateTimeOfReadingInEffect.AddMilliseconds(1),
                                Value = -1
                            });
                        }
                    }

                    //Check date
                    if (dateTimeEarliest > Globals.FTFlowLogObject_ReadFromFile.FlowValues[i].DateTimeOfReadingInEffect)
                    {
                        dateTimeEarliest = Globals.FTFlowLogObject_ReadFromFile.FlowValues[i].DateTimeOfReadingInEffect;
                    }

                    //Add the flow data item to the graph
                    measurements.Add(new Measurement
                    {
                        DetectorId = detectorId,
                        DateTime = Globals.FTFlowLogObject_ReadFromFile.FlowValues[i].DateTimeOfReadingInEffect,
                        Value = (Globals.FilterValue_IsApplied ? Globals.FTFlowLogObject_ReadFromFile.FlowValues[i].NormalizedGallonsPerMinute_FilteredDividedByKFactor : Globals.FTFlowLogObject_ReadFromFile.FlowValues[i].NormalizedGallonsPerMinute_NormalDividedByKFactor) * normalizedFlowToFLowRateMultiplier
                    });
                }

                int eventLowPriorityCount = 0;
                int eventInvalidTimeCount = 0;

                if (Globals.Settings_EventsVisibleOnChart)
                {
                    //Reset starting time to be a little before first item read
                    dateTimeEarliest = dateTimeEarliest.AddSeconds(-2 * Globals.FTFlowLogObject_ReadFromFile.FlowValues[0].CycleDurationSeconds);

                    //Match up indicating point on Y axis to nearest point indicated on X axis
                    for (int i = 0; i < Globals.FTEventLogObject_ReadFromFile.EventList.Count; i++)
                    {
                        //Low-priority events are kept off the chart
                        if (Utilities.IsEventShownOnCharts_Default(Globals.FTEventLogObject_ReadFromFile.EventList[i]))
                        {
                            //Ignore events before our first flow data item
                            if (Globals.FTEventLogObject_ReadFromFile.EventList[i].UTCDateTime >= dateTimeEarliest)
                            {
                                // An event's FlowLogIndex_Next is used as its index into
                                // FlowValues; an index above Count falls back to Count, and an
                                // index equal to Count is clamped to the last reading below.
                                int nextItemIndexToSearch = (Globals.FTEventLogObject_ReadFromFile.EventList[i].FlowLogIndex_Next <= Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count) ? Globals.FTEventLogObject_ReadFromFile.EventList[i].FlowLogIndex_Next : Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count;
                                if (nextItemIndexToSearch > Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count)
                                {
                                    nextItemIndexToSearch = 0;
                                }
                                else if (nextItemIndexToSearch == Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count)
                                {
                                    nextItemIndexToSearch = Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count - 1; //Use last item
                                }

                                // The event marker takes the flow value of the reading it points
                                // to, so it sits on the plotted line rather than at a fixed
                                // height. It uses the same filter choice and multiplier as the
                                // flow points.
                                double calculatedYValue = (Globals.FilterValue_IsApplied ? Globals.FTFlowLogObject_ReadFromFile.FlowValues[nextItemIndexToSearch].NormalizedGallonsPerMinute_FilteredDividedByKFactor : Globals.FTFlowLogObject_ReadFromFile.FlowValues[nextItemIndexToSearch].NormalizedGallonsPerMinute_NormalDividedByKFactor) * normalizedFlowToFLowRateMultiplier;

                                // For events, DetectorId carries the EventID, whereas flow points
                                // and break markers always use detector 0, so the two kinds of
                                // point stay apart.
                                measurements.Add(new Measurement
                                {
                                    DetectorId = (int)Globals.FTEventLogObject_ReadFromFile.EventList[i].EventID,
                                    DateTime = Globals.FTEventLogObject_ReadFromFile.EventList[i].UTCDateTime,
                                    Value = calculatedYValue
                                });
                            }
                            else
                            {
                                // Events dated before the adjusted earliest time are skipped and
                                // logged one by one, and the total is logged afterwards as well.
                                eventInvalidTimeCount++;
                                LogFile.LogInfo($"Skipping Event #{i}, EventID {Globals.FTEventLogObject_ReadFromFile.EventList[i].EventID}: Invalid DateTime: {Globals.FTEventLogObject_ReadFromFile.EventList[i].UTCDateTime}");
                            }
                        }
                        else
                        {
                            // Counts events that IsEventShownOnCharts_Default rejected; the total
                            // is logged once after the loop instead of once per event.
                            eventLowPriorityCount++;
                        }
                    }
                }
                else
                {
                    LogFile.LogInfo(funcName, "Option 'EventsVisibleOnChart' = FALSE, no Events loaded to chart...");
                    LogFile.LogInfo(funcName, $"NOTE: Skipping {Globals.FTEventLogObject_ReadFromFile.EventList.Count} Events.");
                }

                if(eventLowPriorityCount > 0)
                {
                    LogFile.LogInfo(funcName, $"NOTE: Hiding {eventLowPriorityCount} Low-Priority Events.");
                }

                if (eventInvalidTimeCount > 0)
                {
                    LogFile.LogInfo(funcName, $"NOTE: Hiding {eventInvalidTimeCount} Events with Invalid Date/Times.");
                }

                //Sort it by date/time in case the data starts 'long' after startup, or events need to be placed in chronological order on the chart
                measurements.Sort(delegate (Measurement m1, Measurement m2)
                {
                    return m1.DateTime.CompareTo(m2.DateTime);
                });
            }
            catch (Exception ex)
            {
                LogFile.LogError(funcName, ex);
            }

            return measurements;
        }
    }

    /// <summary>
    /// Builds the legacy DLF1 AG flow data as measurements for plotting
    /// </summary>
    public class DLF1FileFlowDataLoader
    {
        public static List<Measurement> GetData()
        {
            string funcName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            List<Measurement> measurements = new List<Measurement>();

            try
            {
                // Same layout as the DLF2 loader, but it reads the AG flow log and public
                // normalized values and never adds events.
                double normalizedFlowToFLowRateMultiplier = Utilities.GetNormalizedFlowToFlowRatePerCycleMultiplierFor_AGData_NoKFactorNoCycleDurationSeconds();

                int lineStartCount = 0;
                int detectorId = 0;

                for (int i = 0; i < Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count; i++)
                {
                    //Set the breaks at the start of each datafile
                    if (Globals.AGFlowLogObject_ReadFromFile.FlowValues[i].CyclesSinceStartDateTimeInEffect == 0)
                    {
                        lineStartCount++;
                        if (i > 0)
                        {
                            //Create a 'falling-edge', i.e. a value of -1 placed 1 ms after the last reading of the previous file
                            measurements.Add(new Measurement
                            {
                                DetectorId = detectorId,
                                DateTime = Globals.AGFlowLogObject_ReadFromFile.FlowValues[i - 1].DateTimeOfReadingInEffect.AddMilliseconds(1),
                                Value = -1
                            });
                        }
                    }

                    //Add the flow data item to the graph
                    measurements.Add(new Measurement
                    {
                        DetectorId = detectorId,
                        DateTime = Globals.AGFlowLogObject_ReadFromFile.FlowValues[i].DateTimeOfReadingInEffect,
                        Value = (Globals.FilterValue_IsApplied ? Globals.AGFlowLogObject_ReadFromFile.FlowValues[i].NormalizedGallonsPerMinute_FilteredPublic : Globals.AGFlowLogObject_ReadFromFile.FlowValues[i].NormalizedGallonsPerMinute_NormalPublic) * normalizedFlowToFLowRateMultiplier
                    });
                }

                LogFile.LogInfo(funcName, "NOTE: There are no Events on an AG chart.");

                //Sort it by date/time in case the data starts 'long' after startup
                measurements.Sort(delegate (Measurement m1, Measurement m2)
                {
                    return m1.DateTime.CompareTo(m2.DateTime);
                });
            }
            catch (Exception ex)
            {
                LogFile.LogError(funcName, ex);
            }

            return measurements;
        }
    }
}
