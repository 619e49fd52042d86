using System;
using System.Reflection;
using System.Text;

namespace FlowInspector3
{
    /// <summary>
    /// Class to Hold DataBlock's UnitsObject, & return the values of the given indexes.
    /// </summary>
    public class UnitsObject
    {
        // Public Values
        /// <summary>
        /// Did the Unit's Constructor Build Properly?
        /// </summary>
        public bool Valid;

        /// <summary>
        /// UnitsObject Version from the DataBlock's UnitsObject Bytes.
        /// </summary>
        public byte DataBlockVersion;

        /// <summary>
        /// DataBlock UnitsObject's Flow Units Index into the Globals.FlowUnitsArray.
        /// </summary>
        public int FlowUnitsIndex;

        /// <summary>
        /// DataBlock UnitsObject's Time Units Index into the Globals.TimeUnitsArray.
        /// </summary>
        public int TimeUnitsIndex;

        /// <summary>
        /// DataBlock UnitsObject's Total Units Index into the Globals.TotalUnitsArray.
        /// </summary>
        public int TotalUnitsIndex;

        /// <summary>
        /// UnitsObject Version Program Writes.
        /// </summary>
        private byte _myDataBlockVersion = 0x01;

        /// <summary>
        /// Build from Values Method.
        /// </summary>
        /// <param name="_dataBlockVersion"></param>
        /// <param name="_flowUnitsIndex"></param>
        /// <param name="_timeUnitsIndex"></param>
        /// <param name="_totalUnitsIndex"></param>
        public UnitsObject(byte _dataBlockVersion, int _flowUnitsIndex,
                        int _timeUnitsIndex, int _totalUnitsIndex)
        {
            // Method name is taken once so every log entry from this constructor carries it.
            string myMethodName = MethodBase.GetCurrentMethod().Name;

            // Fields are set before the try block, so the raw values stay on the object even when
            // ParseLocals throws and Valid ends up false.
            DataBlockVersion = _dataBlockVersion;
            FlowUnitsIndex = _flowUnitsIndex;
            TimeUnitsIndex = _timeUnitsIndex;
            TotalUnitsIndex = _totalUnitsIndex;

            try
            {
                // Valid starts false and only ParseLocals can set it true; any exception leaves
                // the object marked unusable.
                this.Valid = false;

                this.ParseLocals();

            }
            catch (Exception MyEx)
            {
                // All four inputs go into the log so a rejected block can be traced to the exact
                // values that came in.
                LogFile.LogError(myMethodName, $"Error in UnitsObject() Constructor: _dataBlockVersion={Utilities.ByteToHexForDisplay(_dataBlockVersion)}, _flowUnitsIndex={_flowUnitsIndex}, _timeUnitsIndex={_timeUnitsIndex}, _totalUnitsIndex={_totalUnitsIndex}", MyEx);
                this.Valid = false;
                return;
            }
        }// End Build from Values

        /// <summary>
        /// Returns if All of the DataBlock's UnitsObject Units are Default Values.
        /// </summary>
        /// <returns></returns>
        public bool AreAllUnitsDefault()
        {
            string myMethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // Easy Test
                if (this.FlowUnitsIndex != 0) 
                {
                    return false;
                }

                // Default units are flow 0, time 1 and total 0; any other combination is treated
                // as a non-default selection.
                if (1 != this.TimeUnitsIndex) 
                {
                    return false;
                }

                if (this.TotalUnitsIndex != 0) 
                {
                    return false;
                }

                // Base Values are Default
                return true;
            }
            catch (Exception MyEx)
            {
                LogFile.LogError(myMethodName, $"Error: _dataBlockVersion={Utilities.ByteToHexForDisplay(this.DataBlockVersion)}, _flowUnitsIndex={this.FlowUnitsIndex}, _timeUnitsIndex={this.TimeUnitsIndex}, _totalUnitsIndex={this.TotalUnitsIndex}", MyEx);
            }

            // Reached only after an exception, so a failure counts as "not default".
            return false;
        }// End AreAllUnitsDefault()

        /// <summary>
        /// Sets the Local Flags Based on the Current Values
        /// </summary>
        private void ParseLocals()
        {
            string myMethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // Cleared first so a rerun after the indexes change cannot keep an earlier true
                // result.
                this.Valid = false;

                // Version check comes first; an unsupported version is reported alone even if the
                // indexes are also bad.
                if (Utilities.IndexOfByteToFindInToSearch(this.DataBlockVersion, Globals.ByteArraySupportedDataBlockVersions) < 0)
                {
                    LogFile.LogErrorNoException(myMethodName, $"UnitsObject() Does not support the requested DataBlock Version: {Utilities.ByteToHexForDisplay(this.DataBlockVersion)}, Cannot Continue.");
                }
                else if (!this.TotalIndexIsValid)
                {
                    LogFile.LogErrorNoException(myMethodName, $"UnitsObject() Error: TotalUnitsIndex {this.TotalUnitsIndex} is invalid, Cannot Continue.");
                }
                else if (!this.FlowIndexIsValid)
                {
                    LogFile.LogErrorNoException(myMethodName, $"UnitsObject() Error: FlowUnitsIndex {this.FlowUnitsIndex} is invalid, Cannot Continue.");
                }
                else if (!this.TimeIndexIsValid)
                {
                    LogFile.LogErrorNoException(myMethodName, $"UnitsObject() Error: TimeUnitsIndex {this.TimeUnitsIndex} is invalid, Cannot Continue.");
                }
                else
                {
                    // Valid
                    this.Valid = true;
                }

                // The full state is logged whether or not it passed, and ToString reads the
                // validity checks again to show which index failed.
                LogFile.LogInfo($"{this}");

            }
            catch (Exception MyEx)
            {
                LogFile.LogError(myMethodName, $"Error: _dataBlockVersion={Utilities.ByteToHexForDisplay(this.DataBlockVersion)}, _flowUnitsIndex={this.FlowUnitsIndex}, _timeUnitsIndex={this.TimeUnitsIndex}, _totalUnitsIndex={this.TotalUnitsIndex}", MyEx);
                this.Valid = false;
                return;
            }
        } // End ParseLocals()

        /// <summary>
        /// Refreshes the Strings/Values Based on the Current Global Indexes
        /// </summary>
        public void RefreshFromGlobals()
        {
            string myMethodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // RefreshFromGlobals replaces the block's own version with the one this program
                // writes, so the object now describes settings being saved rather than a
                // downloaded block.
                this.Valid = false;

                // Version 0x01 must be in Globals.ByteArraySupportedDataBlockVersions or every
                // refresh ends invalid.
                this.DataBlockVersion = this._myDataBlockVersion;
                this.FlowUnitsIndex = Globals.Settings_FlowUnitsIndex;
                this.TimeUnitsIndex = Globals.Settings_TimeUnitsIndex;
                this.TotalUnitsIndex = Globals.Settings_TotalUnitsIndex;

                this.ParseLocals();
            }
            catch (Exception MyEx)
            {
                LogFile.LogError(myMethodName, $"Error: _dataBlockVersion={Utilities.ByteToHexForDisplay(this.DataBlockVersion)}, _flowUnitsIndex={this.FlowUnitsIndex}, _timeUnitsIndex={this.TimeUnitsIndex}, _totalUnitsIndex={this.TotalUnitsIndex}", MyEx);
                this.Valid = false;
                return;
            }
        } // End RefreshFromGlobals()

        /// <summary>
        /// Retrieves the DataBlock's Pulse/Flow Values for Flow Units
        /// </summary>
        public (string PulseFlowUnitsDescription, double PulseToFlowFactor) PulseToFlowValuesForIndexes
        {
            // Both the flow and time indexes must fit every array read below; the description and
            // the factor are each checked again by their own getters.
            get
            {
                /// Validates the Total Unit Index
                if (true != this.Valid
                || this.FlowUnitsIndex < 0
                || this.FlowUnitsIndex > PulseConverterObject.m_VUnit.Length - 1
                || this.FlowUnitsIndex > PulseConverterObject.m_VDesc.Length - 1
                || this.TimeUnitsIndex < 0
                || this.TimeUnitsIndex > PulseConverterObject.m_TUnit.Length - 1
                || this.TimeUnitsIndex > PulseConverterObject.m_TDesc.Length - 1)
                  {
                    // Empty text and a zero factor are the agreed "no value" result; callers that
                    // multiply by the factor get zero instead of an exception.
                    return ("", 0);
                }

                    return (this.PulseToFlowDescriptionForIndexes, this.PulseToFlowFactorForIndexes);
            }
        }// End PulseToFlowValuesForIndexes

        /// <summary>
        /// Retrieves the DataBlock's Pulse/Flow Description for Flow Units
        /// </summary>
        public string PulseToFlowDescriptionForIndexes
        {
            get
            {
                /// Validates the Total Unit Index
                if (true != this.Valid
                || this.FlowUnitsIndex < 0
                || this.FlowUnitsIndex > PulseConverterObject.m_VUnit.Length - 1
                || this.FlowUnitsIndex > PulseConverterObject.m_VDesc.Length - 1
                || this.TimeUnitsIndex < 0
                || this.TimeUnitsIndex > PulseConverterObject.m_TUnit.Length - 1
                || this.TimeUnitsIndex > PulseConverterObject.m_TDesc.Length - 1)
                {
                    return "";
                }

                // Label combines the flow and time descriptions with a slash, for example a volume
                // label and "min" give "volume/min".
                return PulseConverterObject.m_VDesc[this.FlowUnitsIndex] + "/" + PulseConverterObject.m_TDesc[this.TimeUnitsIndex];
            }
        }// End PulseToFlowDescriptionForIndexes()

        /// <summary>
        /// Retrieves the DataBlock's Pulse/Flow Description for Flow Units
        /// </summary>
        public string PulseToFlowDescriptionForIndexesForTextExporting
        {
            get
            {
                /// Validates the Total Unit Index
                if (true != this.Valid
                || this.FlowUnitsIndex < 0
                || this.FlowUnitsIndex > PulseConverterObject.m_VUnit.Length - 1
                || this.FlowUnitsIndex > Globals.m_VDescForTextExport.Length - 1
                || this.TimeUnitsIndex < 0
                || this.TimeUnitsIndex > PulseConverterObject.m_TUnit.Length - 1
                || this.TimeUnitsIndex > PulseConverterObject.m_TDesc.Length - 1)
                {
                    return "";
                }

                return Globals.m_VDescForTextExport[this.FlowUnitsIndex] + "/" + PulseConverterObject.m_TDesc[this.TimeUnitsIndex];
            }
        }// End PulseToFlowDescriptionForIndexes()

        /// <summary>
        /// Retrieves the DataBlock's Pulse/Flow Factor for Flow Units
        /// </summary>
        public double PulseToFlowFactorForIndexes
        {
            get
            {
                /// Validates the Total Unit Index
                if (true != this.Valid
                || this.FlowUnitsIndex < 0
                || this.FlowUnitsIndex > PulseConverterObject.m_VUnit.Length - 1
                || this.FlowUnitsIndex > PulseConverterObject.m_VDesc.Length - 1
                || this.TimeUnitsIndex < 0
                || this.TimeUnitsIndex > PulseConverterObject.m_TUnit.Length - 1
                || this.TimeUnitsIndex > PulseConverterObject.m_TDesc.Length - 1)
                {
                    return 0;
                }

                // Rate factor is the flow factor times the time factor; for example 3.785 with 60
                // gives 227.1.
                return PulseConverterObject.m_VUnit[this.FlowUnitsIndex] * PulseConverterObject.m_TUnit[this.TimeUnitsIndex];
            }
        }// End PulseToFlowFactorForIndexes()

        /// <summary>
        /// Retrieves the DataBlock's Total Description for the Total Units Index
        /// </summary>
        public string TotalDescriptionForIndex
        {
            get
            {
                /// Validates the Total Unit Index
                if (true != this.Valid
                   || true != this.TotalIndexIsValid)
                {
                    return "";
                }

                // m_VTotalDesc and m_VTotalUnit share one index and must stay in step;
                // TotalIndexIsValid bounds the index by both.
                return PulseConverterObject.m_VTotalDesc[this.TotalUnitsIndex];

            }
        } // End TotalDescriptionForIndexForIndex

        /// <summary>
        /// Retrieves the DataBlock's Total Description for the Total Units Index
        /// </summary>
        public string TotalDescriptionForIndexForTextExporting
        {
            get
            {
                /// Validates the Total Unit Index
                if (true != this.Valid
                   || true != this.TotalIndexIsValid)
                {
                    return "";
                }

                // The export array is not in TotalIndexIsValid, so it must be at least as long as
                // m_VTotalDesc.
                return Globals.m_VTotalDescForTextExport[this.TotalUnitsIndex];

            }
        } // End TotalDescriptionForIndexForIndex

        /// <summary>
        /// Retrieves the DataBlock's Total Unit Factor for the Total Units Index
        /// </summary>
        public double TotalFactorForIndex
        {
            get
            {
                /// Validates the Total Unit Index
                if (true != this.Valid
                   || true != this.TotalIndexIsValid)
                {
                    return 0;
                }

                return PulseConverterObject.m_VTotalUnit[this.TotalUnitsIndex];
            }
        }// End this.TotalFactorForIndex

        /// <summary>
        /// Retrieves the DataBlock's Total Unit Values for the Total Units Index
        /// </summary>
        public (string TotalDescription, double TotalFactor) TotalValuesForIndex
        {
            get
            {
                /// Validates the Total Unit Index
                if (true != this.Valid
                   || true != this.TotalIndexIsValid)
                {
                    return ("", 0);
                }

                // Each part checks validity again, so the pair always matches: both real values or
                // both the empty result.
                return (TotalDescriptionForIndex, TotalFactorForIndex);
            }
        }// End this.TotalFactorForIndex

        /// <summary>
        /// Retrieves the DataBlock's Flow Description for the Flow Units Index
        /// </summary>
        public string FlowDescriptionForIndex
        {
            get
            {
                /// Validates the Flow Unit Index
                if (!this.Valid
                   || !this.FlowIndexIsValid)
                {
                    return "";
                }

                return PulseConverterObject.m_VDesc[this.FlowUnitsIndex];

            }
        } // End FlowDescriptionForIndexForIndex

        /// <summary>
        /// Retrieves the DataBlock's Flow Description for the Flow Units Index
        /// </summary>
        public string FlowDescriptionForIndexForTextExporting
        {
            get
            {
                /// Validates the Flow Unit Index
                if (!this.Valid
                   || !this.FlowIndexIsValid)
                {
                    return "";
                }

                // As with totals, m_VDescForTextExport is outside FlowIndexIsValid and must cover
                // every index m_VDesc covers.
                return Globals.m_VDescForTextExport[this.FlowUnitsIndex];

            }
        } // End FlowDescriptionForIndexForIndex

        /// <summary>
        /// Retrieves the DataBlock's Flow Unit Factor for the Flow Units Index
        /// </summary>
        public double FlowFactorForIndex
        {
            get
            {
                /// Validates the Flow Unit Index
                if (!this.Valid
                   || !this.FlowIndexIsValid)
                {
                    return 0;
                }

                return PulseConverterObject.m_VUnit[this.FlowUnitsIndex];
            }
        }// End this.FlowFactorForIndex

        /// <summary>
        /// Retrieves the DataBlock's Flow Unit Values for the Flow Units Index
        /// </summary>
        public (string FlowDescription, double FlowFactor) FlowValuesForIndex
        {
            get
            {
                /// Validates the Flow Unit Index
                if (!this.Valid
                   || !this.FlowIndexIsValid)
                {
                    return ("", 0);
                }

                return (FlowDescriptionForIndex, FlowFactorForIndex);
            }
        }// End FlowValuesForIndex
        
        /// <summary>
        /// Retrieves the DataBlock's Time Description for the Time Units Index
        /// </summary>
        public string TimeDescriptionForIndex
        {
            get
            {
                /// Validates the Time Unit Index
                if (!this.Valid 
                    || !this.TimeIndexIsValid)
                {
                return "";
                }

                return PulseConverterObject.m_TDesc[this.TimeUnitsIndex];

            }
        }// End TimeDescriptionForIndex

        /// <summary>
        /// Retrieves the DataBlock's Time Unit Factor for the Time Units Index
        /// </summary>
        public double TimeFactorForIndex
        {
            get
            {
                /// Validates the Time Unit Index
                if (!this.Valid 
                    || !this.TimeIndexIsValid)
                {
                    return 0;
                }

                return PulseConverterObject.m_TUnit[this.TimeUnitsIndex];
            }
        }// End this.TimeFactorForIndex

        /// <summary>
        /// Retrieves the DataBlock's Time Unit Description & Factor for the Time Units Index
        /// </summary>
        public (string TimeDescription, double TimeFactor) TimeValuesForIndex
        {
            get
            {
                /// Validates the Time Unit Index
                if (!this.Valid 
                    || !this.TimeIndexIsValid)
                {
                    return ("", 0);
                }

                return (TimeDescriptionForIndex, TimeFactorForIndex);
            }
        }// End TimeValuesForIndex

        /// <summary>
        /// Index must fall within both the description and factor arrays, so a shorter array sets
        /// the upper limit.
        /// </summary>
        private bool TotalIndexIsValid
        {
            get
            {
                /// Validates the Total Unit Index
                if (this.TotalUnitsIndex < 0
                    || this.TotalUnitsIndex > PulseConverterObject.m_VTotalDesc.Length - 1
                    || this.TotalUnitsIndex > PulseConverterObject.m_VTotalUnit.Length - 1) 
                {
                    return false;
                }

                return true;
            }
        }// End TotalIndexIsValid

        /// <summary>
        /// Same rule for flow: the index has to be valid in m_VDesc and m_VUnit together.
        /// </summary>
        private bool FlowIndexIsValid
        {
            get
            {
                /// Validates the Flow Unit Index
                if (this.FlowUnitsIndex < 0
                    || this.FlowUnitsIndex > PulseConverterObject.m_VDesc.Length - 1
                    || this.FlowUnitsIndex > PulseConverterObject.m_VUnit.Length - 1) 
                {
                    return false;
                }

                return true;
            }
        }// End FlowIndexIsVaLid

        /// <summary>
        /// Time index must fit both m_TDesc and m_TUnit; index 1 is the default that
        /// AreAllUnitsDefault expects.
        /// </summary>
        private bool TimeIndexIsValid
        {
            get
            {
                // Validates the Time Unit Index
                if (this.TimeUnitsIndex < 0
                    || this.TimeUnitsIndex > PulseConverterObject.m_TDesc.Length - 1
                    || this.TimeUnitsIndex > PulseConverterObject.m_TUnit.Length - 1) 
                {
                    return false;
                }

                return true;
            }
        }// End TimeIndexIsValid

        /// <summary>
        /// Override to String Method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string myMethodName = MethodBase.GetCurrentMethod().Name;
            // Header line is created outside the try so a partial report can still be returned
            // after an exception.
            StringBuilder OutString = new StringBuilder($"\nFlow, Time, & Total Unit Indices ============================: \n");
            try
            {
                OutString.Append($"DataBlockVersion ........: {Utilities.ByteToHexForDisplay(this.DataBlockVersion)}\n");

                OutString.Append($"FlowUnitsIndex ..........: {this.FlowUnitsIndex}\n");
                OutString.Append($" FlowUnitsIndex Valid ...: {this.FlowIndexIsValid}\n");
                // Value lines are printed only for in-range indexes, but they still return empty
                // results while Valid is false, for example when the version is unsupported.
                if (this.FlowIndexIsValid)
                {
                    OutString.Append($" Flow Units, Factor .....: {this.FlowValuesForIndex}\n");
                }

                OutString.Append($"TimeUnitsIndex ..........: {this.TimeUnitsIndex}\n");
                OutString.Append($" TimeUnitsIndex Valid ...: {this.TimeIndexIsValid}\n");
                if (this.TimeIndexIsValid)
                {
                    OutString.Append($" Time Units, Factor .....: {this.TimeValuesForIndex}\n");
                }

                OutString.Append($"TotalUnitsIndex .........: {this.TotalUnitsIndex}\n");
                OutString.Append($" TotalUnitsIndex Valid ..: {this.TotalIndexIsValid}\n");
                if (this.TotalIndexIsValid)
                {
                    OutString.Append($" TotalUnits, Factor .....: {this.TotalValuesForIndex}\n");
                }

                // Rate line needs both flow and time in range, because its factor is built from
                // both arrays.
                if (FlowIndexIsValid && TimeIndexIsValid)
                {
                    OutString.Append($"FlowRate Units, Factor ..: {this.PulseToFlowValuesForIndexes}\n");
                }

                OutString.Append($"Valid ...................: {this.Valid}\n");
            }
            catch (Exception MyEx)
            {
                // Errors are logged and whatever text was built so far is returned, so ToString
                // itself never throws.
                string myOverrideMsg = "Overriding ToString()";
                LogFile.LogError(myMethodName, myOverrideMsg, MyEx);
            }

            return OutString.ToString();

        } // End override method ToString()

    };// End Class
}
