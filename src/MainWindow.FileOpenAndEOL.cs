/*
 * Opens saved meter files and drives the unattended end-of-line (EOL) test run for the main
 * window. OpenFile takes a path from the command line or a prompt and picks the DLF2 or DLF1 route
 * by file extension. It imports the XML through XMLImporter and rebuilds the Globals
 * *_ReadFromFile objects with the matching Create...FromImporter method. Only after that does it
 * update the title, the recent-file lists and the chart. DoEOLProcess is a state machine that
 * advances one step per call, keeps its position in EOLProcessState and EOLStateStep, and reports
 * failure through Globals.StartedWithArgumentsReturnValue. ProcessArgumentFile hands a one-time
 * command-line path to OpenFile, and SetDateTimeControlsFromChart fits the label and axes to the
 * view model's time range.
 */
using MaterialDesignThemes.Wpf;
using OxyPlot;
using OxyPlot.Series;
using PdfSharp.Drawing;
using System;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Shell;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;
using static FlowInspector3.Utilities;

namespace FlowInspector3
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Loads a DLF2 or DLF1 file into the global read-from-file objects and charts it. It
        /// returns true only when every step succeeded and the window state ended as FILE_OPEN. An
        /// empty argument means the user is prompted, and a path passed by ProcessArgumentFile
        /// skips the prompt. Any exception is logged and leaves the result false. The finally block
        /// restores the cursor, the status text and _LoadingFile on every exit path.
        /// </summary>
        private bool OpenFile(string ArgFileToOpen = "")
        {
            // The method name is captured once so every log line from this call carries the same
            // tag.
            string MethodName = MethodBase.GetCurrentMethod().Name;
            OutputFunction(MethodName);
            string TempFilePath = ArgFileToOpen;
            bool bReturn = false;

            try
            {
                if (TempFilePath.Length == 0)
                {
                    //unless user specified an Argument File (which would be passwd here) they want to choose it..
                    TempFilePath = Utilities.PromptForExistingFI3File("Load");
                }

                // An empty path here, whether passed in or returned by the prompt, ends the call
                // with only a warning; the currently loaded data is not cleared and false is
                // returned.
                if (TempFilePath.Length == 0)
                {
                    LogFile.LogWarning(MethodName, "No File Selected, cancelling..");
                }
                else
                {
                    bool bError = false;
                    // Only existence is checked at this point; the content is checked later by the
                    // importer and then by the matching create method.
                    System.IO.FileInfo TempFI = Utilities.GetFileInfoForPath(TempFilePath);

                    if (!TempFI.Exists)
                    {
                        // A missing file only logs a warning; no message box is shown, nothing is
                        // cleared, and the finally block still runs.
                        LogFile.LogWarning(MethodName, "Unable to open file " + TempFilePath + ", cannot continue..");
                        bError = true;
                    }
                    else
                    {
                        Globals.StatusAtomicText = "1. Opening File: " + TempFilePath;
                        Globals.StatusAtomicText = "";
                        //busy cursor and kick the dispatcher
                        UiServices.SetBusyState();
                        Utilities.Wait(10);

                        // The extension is lower-cased and tested with Contains, so ".DLF2" also
                        // matches. dlf2 is tested before dlf1, and an extension matching neither
                        // falls through to the unknown-file message. For example, "run.DLF2" gives
                        // ".dlf2" and takes this branch.
                        if (TempFI.Extension.ToLowerInvariant().Contains("dlf2"))
                        {
                            // _LoadingFile stays true from here until the finally block resets it,
                            // which covers the whole import, validation and chart build.
                            _LoadingFile = true;
                            DLF2XMLImportExport TempImporter = new DLF2XMLImportExport();
                            Globals.StatusAtomicText = "2. Importing RTC Meter File: " + TempFI.Name;

                            XMLImporter TempXMLImporter = new XMLImporter();
                            // A failed import sets bError but does not skip the clear and the
                            // create step below; bError only decides which branch is taken after
                            // them.
                            if (!TempXMLImporter.ImportDLF2FileToClassObject(TempFilePath, ref TempImporter))
                            {
                                LogFile.LogWarning(MethodName, "Unable to Import file " + TempFilePath + ", cannot continue..");
                                bError = true;
                            }
                            else
                            {
                                LogFile.LogInfo(MethodName, TempFilePath + " imported successfully");
                            }

                            DoClear();
                            //busy cursor and kick the dispatcher
                            UiServices.SetBusyState();
                            Utilities.Wait(10);

                            Globals.StatusAtomicText = "3. Validating RTC Meter Data: " + TempFI.Name;

                            // On failure the create method has already recorded its own reason;
                            // this adds a second, file-level entry, and Last() then returns that
                            // entry just added for the log line.
                            if (!CreateDLF2FileClassesFromImporter(TempImporter))
                            {
                                Globals.FileOpen_Errors.Add("Unable to parse " + TempFilePath + " byte[]s into classes, cannot continue..");
                                LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                                bError = true;
                            }
                            else
                            {
                                LogFile.LogInfo(MethodName, "Data Classes created successfully");
                            }

                            // Reached only when the file existed, imported and fully validated;
                            // the title, recent-file list, jump list and chart are left untouched
                            // otherwise.
                            if (!bError)
                            {
                                //update the window title
                                Globals.MainWindowTitleWithLoadedFileNameOnly = Utilities.GetFileInfoForPath(TempFilePath).Name;
                                //let's see about adding it to the recent file list
                                Globals.RecentFilesObject_Current.AddFileToRecentFileInfos(TempFilePath,
                                                                                            Globals.FTMeterSettings_ReadFromFile.DLNText7,
                                                                                            Globals.FTMeterSettings_ReadFromFile.DLIDText17,
                                                                                            Globals.FTMeterSettings_ReadFromFile.IDType2,
                                                                                            Globals.FTFlowLogObject_ReadFromFile.FlowValues.FirstOrDefault().DateTimeStartInEffect.ToString(),
                                                                                            Globals.FTFlowLogObject_ReadFromFile.FlowValues.LastOrDefault().DateTimeOfReadingInEffect.ToString(),
                                                                                            Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count,
                                                                                            Globals.FTEventLogObject_ReadFromFile.EventList.Count);
                                // Also registers the path in the Windows shell jump list's Recent
                                // category through the WPF JumpList class.
                                JumpList.AddToRecentCategory(TempFilePath);

                                Globals.StatusAtomicText = "4. Creating RTC Meter Graph: " + TempFI.Name;

                                // FT_DATA marks the DLF2 data as the active device type before the
                                // chart is loaded; the DLF1 branch uses AG_V2_DATA instead.
                                Globals.MainDeviceTypeActive = DeviceTypes.FT_DATA;
                                LoadChartFromDataAndSettings(true);
                                SetNextStateIfViewModeValid(MethodName);
                                // SetNextStateIfViewModeValid decides the new window state, and
                                // success is read from MainCurrentState afterwards rather than
                                // assumed, so a load that leaves the state anywhere other than
                                // FILE_OPEN returns false.
                                bReturn = (MainCurrentState == MainWindowState.FILE_OPEN);
                            }
                            else
                            {
                                //Error validating current..
                                SetNextStateIfViewModeValid(MethodName);
                                // The busy state is cleared before the error dialog so the dialog
                                // is not shown under the wait cursor.
                                UiServices.ClearBusyState();
                                Utilities.Wait(10);

                                Messages.ShowAndLogMessage("Error Processing Requested File, the File is Invalid, review the Log File for details." + "\n" + "\n" + "File:" + "\n" + TempFilePath, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else if (TempFI.Extension.ToLowerInvariant().Contains("dlf1"))
                        {
                            _LoadingFile = true;
                            LogFile.LogInfo(MethodName, "\n\nDLF1 Import start....");
                            // DateTime.Now is sampled three times to split the logged timing into
                            // import and class creation. For example, with the import done at 120
                            // ms and the classes built at 200 ms, the log shows 120, 80 and 200
                            // ms.
                            DateTime StartTime = DateTime.Now;

                            DLF1XMLImportExport TempImporter = new DLF1XMLImportExport();
                            Globals.StatusAtomicText = "2. Importing Meter File: " + TempFI.Name;

                            XMLImporter TempXMLImporter = new XMLImporter();
                            if (!TempXMLImporter.ImportDLF1FileToClassObject(TempFilePath, ref TempImporter))
                            {
                                LogFile.LogWarning(MethodName, "Unable to Import file " + TempFilePath + ", cannot continue..");
                                bError = true;
                            }
                            else
                            {
                                LogFile.LogInfo(MethodName, TempFilePath + " imported successfully");
                            }
                            DateTime ImportEndTime = DateTime.Now;

                            DoClear();
                            //busy cursor and kick the dispatcher
                            UiServices.SetBusyState();
                            Utilities.Wait(10);

                            Globals.StatusAtomicText = "3. Validating Meter Data: " + TempFI.Name;

                            if (!CreateDLF1FileClassesFromImporter(TempImporter))
                            {
                                Globals.FileOpen_Errors.Add("Unable to parse " + TempFilePath + " byte[]s into classes, cannot continue..");
                                LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                                bError = true;
                            }
                            else
                            {
                                LogFile.LogInfo(MethodName, "Data Classes created successfully");
                            }
                            DateTime ProcessEndTime = DateTime.Now;
                            LogFile.LogInfo(MethodName, String.Format("DLF1 Import took {0} ms, Create Classes took {1} ms, Total = {2} ms",
                                                                ImportEndTime.Subtract(StartTime).TotalMilliseconds,
                                                                ProcessEndTime.Subtract(ImportEndTime).TotalMilliseconds,
                                                                ProcessEndTime.Subtract(StartTime).TotalMilliseconds));

                            if (!bError)
                            {
                                //update the window title
                                Globals.MainWindowTitleWithLoadedFileNameOnly = Utilities.GetFileInfoForPath(TempFilePath).Name;
                                //let's see about adding it to the recent file list
                                Globals.RecentFilesObject_Current.AddFileToRecentFileInfos(TempFilePath,
                                                                                            Globals.AGMeterSettings_ReadFromFile.DLNText7,
                                                                                            Globals.AGMeterSettings_ReadFromFile.DLIDText17,
                                                                                            Globals.AGMeterSettings_ReadFromFile.IDType2,
                                                                                            Globals.AGFlowLogObject_ReadFromFile.FlowValues.FirstOrDefault().DateTimeStartInEffect.ToString(),
                                                                                            Globals.AGFlowLogObject_ReadFromFile.FlowValues.LastOrDefault().DateTimeOfReadingInEffect.ToString(),
                                                                                            Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count(),
                                                                                            0);
                                JumpList.AddToRecentCategory(TempFilePath);

                                Globals.StatusAtomicText = "4. Creating Meter Graph: " + TempFI.Name;


                                Globals.MainDeviceTypeActive = DeviceTypes.AG_V2_DATA;
                                LoadChartFromDataAndSettings(true);
                                SetNextStateIfViewModeValid(MethodName);
                                bReturn = MainCurrentState == MainWindowState.FILE_OPEN;
                            }
                            else
                            {
                                //Error validating current..
                                SetNextStateIfViewModeValid(MethodName);
                                UiServices.ClearBusyState();
                                Utilities.Wait(10);

                                Messages.ShowAndLogMessage("Error Processing Requested File, the File is Invalid, review the Log File for details." + "\n" + "\n" + "File:" + "\n" + TempFilePath, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            // For an unknown extension the busy state is cleared first so the
                            // message shows with a normal cursor; bError is set, and the result
                            // stays false.
                            UiServices.ClearBusyState();
                            Utilities.Wait(10);

                            Messages.ShowUnknownFileSelected(TempFilePath);
                            bError = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed here. Because bReturn is assigned only at
                // the very end of a success branch, an exception anywhere before that makes the
                // method return false.
                LogFile.LogError(MethodName, ex);
            }
            finally
            {
                // This runs on every path, including after a branch has already called it, so the
                // window state is settled even when an exception skipped the earlier call.
                SetNextStateIfViewModeValid(MethodName);
                Globals.StatusAtomicText = "";
                // Activate brings the main window back to the front after a file dialog or message
                // box may have taken focus.
                this.Activate();
                UiServices.ClearBusyState();

                //this give the UI a chance to update itself..
                Utilities.Wait(10);

                //we are allow to open another File now, there's no other process happening in toe UI..
                _LoadingFile = false;
            }


            return bReturn;
        }

        /// <summary>
        /// Builds the six FT global objects from the importer's raw data, checks each one, then
        /// derives values from them. It returns true only if all six are valid and
        /// ProcessGlobalObjectsForValues_ReadFromFile(FT_DATA) succeeds. The globals are replaced
        /// even when a later check fails, and only the first failing check is recorded in
        /// Globals.FileOpen_Errors.
        /// </summary>
        public bool CreateDLF2FileClassesFromImporter(DLF2XMLImportExport Importer)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            OutputFunction(MethodName);
            bool bReturn = false;

            try
            {
                // A null importer records an error and returns false without replacing any global
                // object.
                if (Importer == null)
                {
                    Globals.FileOpen_Errors.Add("XML Importer = NULL, cancelling..");
                    LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                }
                else
                {

                    // Each part appends its name to the status text and then waits 1 ms, giving
                    // the status a chance to update between the parts being built.
                    Globals.StatusAppendText = "; Firmware Version";
                    Utilities.Wait(1);
                    Globals.FirmwareVersionObject_ReadFromFile = new FTFirmwareVersionRead(Importer.FirmwareVersionData);
                    Globals.StatusAppendText = "; RTC Status";
                    Utilities.Wait(1);
                    // The RTC status object receives the current local and UTC time at the moment
                    // of opening, alongside the file's data, not times taken from the file.
                    Globals.FTRTCStatus_ReadFromFile = new FTRTCStatus(DateTime.Now, DateTime.UtcNow, Importer.RTCStatusData);
                    Globals.StatusAppendText = "; RTC Interval";
                    Utilities.Wait(1);
                    Globals.FTRTCIntervalObject_ReadFromFile = new FTRTCInterval(Importer.RTCIntervalData);
                    Globals.StatusAppendText = "; Meter Settings";
                    Utilities.Wait(1);
                    // The meter settings also receive the importer's export date as is; the DLF1
                    // path converts its export date to local time before passing it.
                    Globals.FTMeterSettings_ReadFromFile = new FTMeterSettingsRead(Importer.MeterSettingsData, Importer.ExportDate);
                    Globals.StatusAppendText = "; Event Log";
                    Utilities.Wait(1);
                    Globals.FTEventLogObject_ReadFromFile = new FTEventLog(Importer.EventLogData);
                    Globals.StatusAppendText = "; Flow Log";
                    Utilities.Wait(1);
                    Globals.FTFlowLogObject_ReadFromFile = new FTFlowLog(Importer.FlowLogData);
                    Globals.StatusAppendText = "; Processing..";
                    Utilities.Wait(1);
                    //status tests
                    if (!Globals.FTEventLogObject_ReadFromFile.Valid)
                    {
                        Globals.FileOpen_Errors.Add($"Event Log Is Invalid: {Globals.FTEventLogObject_ReadFromFile}, cancelling..");
                        LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                    }
                    else if (!Globals.FirmwareVersionObject_ReadFromFile.Valid)
                    {
                        Globals.FileOpen_Errors.Add($"Firmware Version Is Invalid: {Globals.FirmwareVersionObject_ReadFromFile}, cancelling..");
                        LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                    }
                    else if (!Globals.FTRTCStatus_ReadFromFile.Valid)
                    {
                        Globals.FileOpen_Errors.Add($"RTC Status Is Invalid: {Globals.FTRTCStatus_ReadFromFile}, cancelling..");
                        LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                    }
                    else if (!Globals.FTRTCIntervalObject_ReadFromFile.Valid)
                    {
                        Globals.FileOpen_Errors.Add($"RTC Interval Is Invalid: {Globals.FTRTCIntervalObject_ReadFromFile}, cancelling..");
                        LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                    }
                    else if (!Globals.FTMeterSettings_ReadFromFile.Valid)
                    {
                        Globals.FileOpen_Errors.Add($"Meter Settings Are Invalid: {Globals.FTMeterSettings_ReadFromFile}, cancelling..");
                        LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                    }
                    else if (!Globals.FTFlowLogObject_ReadFromFile.Valid)
                    {
                        Globals.FileOpen_Errors.Add($"Flow Log Is Invalid: {Globals.FTFlowLogObject_ReadFromFile}, cancelling..");
                        LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                    }
                    else if (Utilities.ProcessGlobalObjectsForValues_ReadFromFile(DeviceTypes.FT_DATA))
                    {
                        bReturn = true;
                    }
                    else
                    {
                        // This failure is recorded only in FileOpen_Errors; OpenFile then adds and
                        // logs its own entry when this method returns false.
                        Globals.FileOpen_Errors.Add("Processing of all file data indicates error, cancelling..");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from any constructor is logged and returns false; globals built
                // before the throw keep their new values.
                LogFile.LogError(MethodName, ex);
            }

            return bReturn;
        }

        /// <summary>
        /// Builds the AG meter settings and flow log from a DLF1 import, checks both, then derives
        /// values with AG_V2_DATA. It returns true only if the exporting program's version string
        /// parses, both parts are valid and processing succeeds.
        /// </summary>
        public bool CreateDLF1FileClassesFromImporter(DLF1XMLImportExport Importer)
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            OutputFunction(MethodName);
            bool bReturn = false;

            try
            {
                if (Importer == null)
                {
                    Globals.FileOpen_Errors.Add("XML Importer = NULL, cancelling..");
                    LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                }
                else
                {
                    // Meter settings are built before the version check, so they are replaced even
                    // when the version string cannot be parsed.
                    Globals.AGMeterSettings_ReadFromFile = new AGMeterSettingsRead(Importer.MeterSettingsData, Importer.ExportDate.ToLocalTime());
                    Version ImporterVersionObject = new Version();
                    // Version.TryParse needs two to four dot-separated integers. A missing or
                    // malformed string fails here, and then the flow log global is not rebuilt at
                    // all.
                    if (!Version.TryParse(Importer.FlowInspectorVersion, out ImporterVersionObject))
                    {
                        Globals.FileOpen_Errors.Add("Export FlowInspectorVersion Cannot be Parsed: " + Importer.FlowInspectorVersion + ", cancelling..");
                        LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                    }
                    else
                    {
                        Globals.AGFlowLogObject_ReadFromFile = new AGFlowLog(Importer.FlowLogData);

                        //status test
                        if (!Globals.AGMeterSettings_ReadFromFile.Valid)
                        {
                            Globals.FileOpen_Errors.Add($"Meter Settings Are Invalid: {Globals.AGMeterSettings_ReadFromFile}, cancelling..");
                            LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                        }
                        else if (!Globals.AGFlowLogObject_ReadFromFile.Valid)
                        {
                            Globals.FileOpen_Errors.Add($"AG Flow Log Is Invalid: {Globals.AGFlowLogObject_ReadFromFile}, cancelling..");
                            LogFile.LogWarning(MethodName, Globals.FileOpen_Errors.Last());
                        }
                        else
                        {
                            // Build is the version's third component; at 19165 or above the meter
                            // settings are flagged to treat the read date as stored in local time.
                            // A third component of 19200 sets the flag and 19000 leaves it as
                            // constructed. A two-part version has Build -1, so it never sets the
                            // flag.
                            if(ImporterVersionObject.Build >= 19165)
                            {
                                Globals.AGMeterSettings_ReadFromFile.ReadDateStoredAsLocal = true;
                            }
                            if (Utilities.ProcessGlobalObjectsForValues_ReadFromFile(DeviceTypes.AG_V2_DATA))
                            {
                                bReturn = true;
                            }
                            else
                            {
                                Globals.FileOpen_Errors.Add("Processing of all file data indicates error, cancelling..");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

            return bReturn;
        }


        /// <summary>
        /// Shows the view model's chart start and end in the label, fixes the X axis to that range,
        /// refits Y and redraws. It casts Axes[0] to DateTimeAxis, Axes[1] to LinearAxis and
        /// Series[0] to LineSeries. Any other layout throws an InvalidCastException, which is only
        /// logged.
        /// </summary>
        public void SetDateTimeControlsFromChart()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // In .NET custom formats "/" is the current culture's date separator, so under
                // some cultures the label shows a different separator.
                this.LabelChartStartDateTime.Content = "Start:\t" + viewModel.ChartStartDateTime.ToString("yyyy/MM/dd HH:mm:ss") + "\nEnd:\t" + viewModel.ChartEndDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                // Reset drops any user zoom or pan on both axes before the fixed X range is
                // applied; Y is then refitted by AdjustYExtent rather than left at its reset
                // extent.
                viewModel.PlotModel.Axes[0].Reset();
                viewModel.PlotModel.Axes[1].Reset();
                viewModel.PlotModel.Axes[0].Minimum = OxyPlot.Axes.DateTimeAxis.ToDouble(viewModel.ChartStartDateTime);
                viewModel.PlotModel.Axes[0].Maximum = OxyPlot.Axes.DateTimeAxis.ToDouble(viewModel.ChartEndDateTime);
                LogFile.LogInfo("ChartStartDateTime.Update: Adjusting Y Extents");
                viewModel.AdjustYExtent((LineSeries)viewModel.PlotModel.Series[0], (OxyPlot.Axes.DateTimeAxis)viewModel.PlotModel.Axes[0], (OxyPlot.Axes.LinearAxis)viewModel.PlotModel.Axes[1]);
                // Passing false redraws without asking the series to update their data, since only
                // the axes changed.
                viewModel.PlotModel.InvalidatePlot(false);
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }

        }

        /// <summary>
        /// Opens a file given on the command line at most once per stored path; it does nothing
        /// while Globals.ArgumentFile is empty.
        /// </summary>
        public void ProcessArgumentFile()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                if (Globals.ArgumentFile.Length > 0)
                {
                    Utilities.OutputFunction(MethodName);
                    string FileToOpen = Globals.ArgumentFile;
                    //we only want to process _one_ first time..
                    Globals.ArgumentFile = "";
                    LogFile.LogInfo(MethodName, "Processing Argument File: '" + FileToOpen + "'.");
                    // IsFileValid filters the path first. OpenFile is then given the path, so it
                    // skips the prompt. Because the global was already cleared, a failed or
                    // throwing open is not retried by a later call.
                    if (Utilities.IsFileValid(FileToOpen))
                    {
                        LogFile.LogInfo(MethodName, "Opening Valid Argument File: '" + FileToOpen + "'.");
                        this.OpenFile(FileToOpen);
                    }
                    else
                    {
                        LogFile.LogWarning(MethodName, "Argument File '" + FileToOpen + "' is not valid, canot open, cannot continue.");
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }

        /// <summary>
        /// Runs one step of the EOL test per call, so it must be called repeatedly. It moves
        /// through INIT, SETUP, WAIT, DOWNLOAD, RESULTS and COMPLETE, each split into INIT,
        /// WORKING, COMPLETE_VALID and COMPLETE_ERROR sub-steps. A failure in INIT, SETUP or
        /// DOWNLOAD sets return value 1, 3 or 4 and jumps to RESULTS, so a results file is still
        /// attempted. A failed results write sets 5 if no earlier code was set.
        /// </summary>
        public void DoEOLProcess()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // Nothing happens unless the EOL arguments were accepted: no logging, no state
                // change and no status window entry.
                if (Globals.ValidArgumentEOL_DoProcess)
                {
                    Utilities.OutputFunction(MethodName);
                    LogFile.LogInfo($"EOLProcessState:{EOLProcessState}, EOLStateStep:{EOLStateStep}");
                    switch (EOLProcessState)
                    {
                        case EOLProcessStates.INIT:
                            switch (EOLStateStep)
                            {
                                case EOLStateSteps.INIT:
                                    //load availabe COM Ports
                                    Globals.ValidArgumentEOL_COMPortsInSystemCount = Utilities.COMPortsGetStringArray().Length;
                                    Globals.ValidArgumentEOL_COMPortsInSystemList = String.Join("; ", Utilities.COMPortsGetStringArray());

                                    //check results param is going to be valid before we do anything else
                                    if (!Utilities.IsEOLProcessResultsFileArgumentValidForCreating_TestCreate(Globals.ValidArgumentEOLResultsPath))
                                    {
                                        LogFile.LogWarning("Unable to Read/Create Results File Argument: " + Globals.ValidArgumentEOLResultsPath);
                                        Globals.StatusAtomicText = "EOL RESULT Argument Invalid";
                                        EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                        break;
                                    }

                                    //check type param is valid
                                    if (!Utilities.IsEOLProcessDataloggerTypeArgumentValid(Globals.ValidArgumentEOLType))
                                    {
                                        LogFile.LogWarning("Specified EOL DataLogger Type Argument is Invalid: " + Globals.ValidArgumentEOLType);
                                        Globals.StatusAtomicText = "EOL Datalogger TYPE Argument Invalid";
                                        EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                        break;
                                    }

                                    //check com port param is valid
                                    if (!Utilities.IsEOLProcessCOMPortArgumentValid(Globals.ValidArgumentEOLCOMPort))
                                    {
                                        LogFile.LogWarning("Invalid EOL COM Port Specified: " + Globals.ValidArgumentEOLCOMPort);
                                        Globals.StatusAtomicText = "EOL COM PORT Argument Invalid";
                                        EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                        break;
                                    }

                                    //all other cmd line args valid
                                    Globals.ValidArgumentEOL_COMPortIsValid = true;
                                    Globals.ValidArgumentEOL_TypeIsValid = true;

                                    //check firmware version argument, if supplied..
                                    if (!Utilities.IsEOLProcessDataloggerFirmwareVersionArgumentValid(Globals.ValidArgumentEOLFirmwareVersionArgument))
                                    {
                                        LogFile.LogWarning("Unknown EOL Test Firmware Version: " + Globals.ValidArgumentEOLFirmwareVersionArgument);
                                    }
                                    else
                                    {
                                        Globals.ValidArgumentEOL_FirmwareVersionArgumentIsKnown = true;
                                    }

                                    Globals.StatusAtomicText = "Starting EOL Datalogger Process..";
                                    // The next call sees COMPLETE_VALID and moves on to SETUP, so
                                    // each transition costs one call.
                                    EOLStateStep = EOLStateSteps.COMPLETE_VALID;
                                    break;

                                case EOLStateSteps.COMPLETE_VALID:
                                    EOLProcessState = EOLProcessStates.SETUP;
                                    EOLStateStep = EOLStateSteps.INIT;
                                    break;

                                case EOLStateSteps.COMPLETE_ERROR:
                                    // Return value 1 marks rejected command-line arguments.
                                    Globals.StartedWithArgumentsReturnValue = 1;
                                    // Entering RESULTS at INIT goes through WORKING and writes the
                                    // results file from the normal path; RESULTS takes its
                                    // COMPLETE_ERROR branch only when that write fails.
                                    EOLProcessState = EOLProcessStates.RESULTS;
                                    EOLStateStep = EOLStateSteps.INIT;
                                    break;
                            }
                            break;

                        case EOLProcessStates.SETUP:
                            switch (EOLStateStep)
                            {
                                // The type string chooses the device type for the setup window:
                                // "AG" uses AG_V2_DATA, "AGRTC" uses AG_NEW_DATA and "FTRTC" uses
                                // FT_DATA. After the window call, the matching
                                // bDoUpdate...MeterSettings field decides between WORKING and
                                // COMPLETE_ERROR. Any other type string goes to COMPLETE_ERROR.
                                case EOLStateSteps.INIT:
                                    // we are valid paraneters once we are here, lets send the setup datalogger cmds..
                                    switch (Globals.ValidArgumentEOLType)
                                    {
                                        case "AG":
                                            Globals.StatusAtomicText = "EOL AG Test, Setup Datalogger..";
                                            this.DisplaySetupWindowByEnum(DeviceTypes.AG_V2_DATA, FTSetupToDisplay.SETUP_DATALOGGING);
                                            if (bDoUpdateAGOldMeterSettings)
                                            {
                                                EOLStateStep = EOLStateSteps.WORKING;
                                            }
                                            else
                                            {
                                                EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                            }
                                            break;
                                        case "AGRTC":
                                            Globals.StatusAtomicText = "EOL AGRTC Test, Setup Datalogger..";
                                            this.DisplaySetupWindowByEnum(DeviceTypes.AG_NEW_DATA, FTSetupToDisplay.SETUP_DATALOGGING);
                                            if (bDoUpdateAGNewMeterSettings)
                                            {
                                                EOLStateStep = EOLStateSteps.WORKING;
                                            }
                                            else
                                            {
                                                EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                            }
                                            break;
                                        case "FTRTC":
                                            Globals.StatusAtomicText = "EOL FTRTC Test, Setup Datalogger..";
                                            this.DisplaySetupWindowByEnum(DeviceTypes.FT_DATA, FTSetupToDisplay.SETUP_DATALOGGING);
                                            if (bDoUpdateFTMeterSettings)
                                            {
                                                EOLStateStep = EOLStateSteps.WORKING;
                                            }
                                            else
                                            {
                                                EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                            }
                                            break;
                                        default:
                                            EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                            break;
                                    }
                                    break;

                                // WORKING only re-checks the type string, since the setup itself
                                // happened in INIT; each of the three known types passes straight
                                // to COMPLETE_VALID.
                                case EOLStateSteps.WORKING:
                                    switch (Globals.ValidArgumentEOLType)
                                    {
                                        case "AG":
                                        case "AGRTC":
                                        case "FTRTC":
                                            EOLStateStep = EOLStateSteps.COMPLETE_VALID;
                                            break;
                                        default:
                                            EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                            break;
                                    }
                                    break;

                                case EOLStateSteps.COMPLETE_VALID:
                                    EOLProcessState = EOLProcessStates.WAIT;
                                    EOLStateStep = EOLStateSteps.INIT;
                                    break;

                                case EOLStateSteps.COMPLETE_ERROR:
                                    LogFile.LogInfo("There was an Error Detecting/Setup Datalogger Type '" + Globals.ValidArgumentEOLType + "'; EOL Test Failed.");
                                    // Return value 3 marks a setup failure; the state jumps
                                    // straight to RESULTS, skipping WAIT and DOWNLOAD.
                                    Globals.StartedWithArgumentsReturnValue = 3;
                                    Globals.StatusAtomicText = "EOL Test Setup, Unable to Detect Datalogger..";
                                    EOLProcessState = EOLProcessStates.RESULTS;
                                    EOLStateStep = EOLStateSteps.INIT;
                                    break;
                            }
                            break;

                        case EOLProcessStates.WAIT:
                            switch (EOLStateStep)
                            {
                                case EOLStateSteps.COMPLETE_ERROR:
                                    break;
                                case EOLStateSteps.INIT:
                                    // The target time is fixed once, on entry. WORKING compares
                                    // the clock against it on each call, so the pause lasts at
                                    // least 18 seconds however often the method is called.
                                    EOLWaitTarget = DateTime.Now.AddSeconds(18);
                                    EOLStateStep = EOLStateSteps.WORKING;
                                    break;

                                case EOLStateSteps.WORKING:
                                    if (DateTime.Now >= EOLWaitTarget)
                                    {
                                        EOLStateStep = EOLStateSteps.COMPLETE_VALID;
                                    }
                                    else
                                    {
                                        // Remaining time is formatted to one decimal and reported
                                        // only when that text contains ".0" or ".5". For example,
                                        // 12.5 or 10.0 seconds remaining is logged and 12.3 is
                                        // not. The logged figure is recomputed unrounded, so it
                                        // can differ slightly from the text that passed the test.
                                        string TempString = EOLWaitTarget.Subtract(DateTime.Now).TotalSeconds.ToString("#0.0");
                                        if (TempString.Contains(".0") || TempString.Contains(".5"))
                                        {
                                            LogFile.LogInfo(String.Format("Waiting, {0} seconds remain..", EOLWaitTarget.Subtract(DateTime.Now).TotalSeconds));
                                            Globals.StatusAtomicText = "EOL Test, Waiting " + EOLWaitTarget.Subtract(DateTime.Now).TotalSeconds.ToString("#0.0") + " seconds";
                                        }
                                    }
                                    break;

                                case EOLStateSteps.COMPLETE_VALID:
                                    EOLProcessState = EOLProcessStates.DOWNLOAD;
                                    EOLStateStep = EOLStateSteps.INIT;
                                    break;
                            }
                            break;


                        case EOLProcessStates.DOWNLOAD:
                            switch (EOLStateStep)
                            {
                                case EOLStateSteps.INIT:
                                    // INIT only confirms the type is one of the three known
                                    // strings; the actual download happens on the following call
                                    // in WORKING.
                                    switch (Globals.ValidArgumentEOLType)
                                    {
                                        case "AG":
                                        case "AGRTC":
                                        case "FTRTC":
                                            EOLStateStep = EOLStateSteps.WORKING;
                                            break;
                                        default:
                                            EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                            break;
                                    }
                                    break;

                                case EOLStateSteps.WORKING:
                                    // The type maps to the same device types as in SETUP, and
                                    // DownloadAllData's bool alone decides between COMPLETE_VALID
                                    // and COMPLETE_ERROR.
                                    switch (Globals.ValidArgumentEOLType)
                                    {
                                        case "AG":
                                            Globals.StatusAtomicText = "EOL AG Test, Download Datalogger..";
                                            if (DownloadAllData(DeviceTypes.AG_V2_DATA))
                                            {
                                                EOLStateStep = EOLStateSteps.COMPLETE_VALID;
                                            }
                                            else
                                            {
                                                EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                            }
                                            break;
                                        case "AGRTC":
                                            Globals.StatusAtomicText = "EOL AGRTC Test, Download Datalogger..";
                                            if (DownloadAllData(DeviceTypes.AG_NEW_DATA))
                                            {
                                                EOLStateStep = EOLStateSteps.COMPLETE_VALID;
                                            }
                                            else
                                            {
                                                EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                            }
                                            break;
                                        case "FTRTC":
                                            Globals.StatusAtomicText = "EOL FTRTC Test, Download Datalogger..";
                                            if (DownloadAllData(DeviceTypes.FT_DATA))
                                            {
                                                EOLStateStep = EOLStateSteps.COMPLETE_VALID;
                                            }
                                            else
                                            {
                                                EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                            }
                                            break;
                                        default:
                                            EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                            break;
                                    }
                                    break;

                                case EOLStateSteps.COMPLETE_VALID:
                                    EOLProcessState = EOLProcessStates.RESULTS;
                                    EOLStateStep = EOLStateSteps.INIT;
                                    break;

                                case EOLStateSteps.COMPLETE_ERROR:
                                    LogFile.LogInfo($"There was an Error Detecting/Downloading Datalogger Type '{Globals.ValidArgumentEOLType}'; EOL Test Failed.");
                                    // Return value 4 marks a download failure.
                                    Globals.StartedWithArgumentsReturnValue = 4;
                                    Globals.StatusAtomicText = "EOL Test Download, Unable to Detect Datalogger..";
                                    EOLProcessState = EOLProcessStates.RESULTS;
                                    EOLStateStep = EOLStateSteps.INIT;
                                    break;
                            }
                            break;

                        case EOLProcessStates.RESULTS:
                            switch (EOLStateStep)
                            {
                                case EOLStateSteps.INIT:
                                    EOLStateStep = EOLStateSteps.WORKING;
                                    break;

                                case EOLStateSteps.WORKING:
                                    //do difference check and write results file
                                    EOLStateStep = Utilities.CreateResultsFile() ? EOLStateSteps.COMPLETE_VALID : EOLStateSteps.COMPLETE_ERROR;
                                    break;

                                case EOLStateSteps.COMPLETE_VALID:
                                    EOLProcessState = EOLProcessStates.COMPLETE;
                                    EOLStateStep = EOLStateSteps.INIT;
                                    break;

                                case EOLStateSteps.COMPLETE_ERROR:
                                    // Code 5 is set only when no earlier failure set a code. For
                                    // example, if a download failed (4) and the results write then
                                    // fails, the code stays 4. One more write is attempted, and
                                    // the state then moves to COMPLETE whatever that write
                                    // returns.
                                    if (Globals.StartedWithArgumentsReturnValue == 0)
                                    {
                                        Globals.StartedWithArgumentsReturnValue = 5;
                                    }
                                    Utilities.CreateResultsFile();
                                    EOLProcessState = EOLProcessStates.COMPLETE;
                                    EOLStateStep = EOLStateSteps.INIT;
                                    break;
                            }
                            break;

                        case EOLProcessStates.COMPLETE:
                            switch (EOLStateStep)
                            {
                                case EOLStateSteps.COMPLETE_ERROR:
                                    break;
                                case EOLStateSteps.INIT:
                                    EOLStateStep = EOLStateSteps.COMPLETE_VALID;
                                    break;
                                case EOLStateSteps.COMPLETE_VALID:
                                    // The step is parked on the empty COMPLETE_ERROR case before
                                    // EndProgram is called, so any further call does nothing and
                                    // EndProgram is reached only once.
                                    EOLStateStep = EOLStateSteps.COMPLETE_ERROR;
                                    this.EndProgram();
                                    break;
                            }
                            break;
                    }

                    // The status window lists each step the process comes to, with the status
                    // the step before it left.
                    string Step = EOLProcessState + " " + EOLStateStep;
                    // The step text, such as "WAIT WORKING", does not change during the wait, so
                    // the countdown status texts are not added; only the entry made when the wait
                    // begins appears. Nothing is recorded while EOLStatusWindow is null.
                    if (EOLStatusWindow != null && Step != EOLStatusWindowLastStep)
                    {
                        EOLStatusWindowLastStep = Step;
                        EOLStatusWindow.NewStatusText.Add(Step + ": " + Globals.StatusAtomicText);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and leaves both state fields as they were, so the next
                // call repeats the same step. For example, DownloadAllData throwing leaves
                // DOWNLOAD WORKING to be tried again.
                LogFile.LogError(MethodName, ex);
            }
        }
    }
}
