/*
 * Downloads logged flow data from a meter found on a serial COM port, saves it as a DLF2 or DLF1
 * XML file and opens that file; the same partial class also holds chart, toolbar and
 * recently-used-file helpers. DownloadAllData drives the download. It finds the port, checks the
 * RTC for the FT_DATA and AG_NEW_DATA types, reads the meter settings, then reads the logs. After
 * that it calls SaveDownloadToDLF_N_File and then OpenFile. State is shared through Globals:
 * Device.DoDeviceCommand fills the *_ReadFromDevice objects, OpenFile fills the *_ReadFromFile
 * objects, and the ValidArgumentEOL_* fields decide whether dialogs appear and what gets reported
 * back. The download and save methods set MainNextState to BUSY before the serial or file work. In
 * their finally blocks they call SetNextStateIfViewModeValid and ClearBusyState.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.IO.Packaging;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Axes;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Serilog;
using Xceed.Wpf.Toolkit;

namespace FlowInspector3
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : System.Windows.Window
  {
    /// <summary>
    /// Returns false on every early exit and on any exception, which is logged rather than
    /// rethrown. With ValidArgumentEOL_DoProcess false, it returns true once the logs are read,
    /// even if saving the file fails. With it true, it returns true only when the file read back
    /// holds at least one flow value.
    /// </summary>
    public bool DownloadAllData ( DeviceTypes DeviceType )
    {
      string FunctionName = MethodBase.GetCurrentMethod().Name;

      Utilities.OutputFunction(FunctionName);

      bool bSuccessfullyDownloadedAllData = false;

      try
      {
        // Stays empty when FindFirstCOMPort finds no port, and then nothing further runs. It is
        // passed by ref to each DoDeviceCommand, so a command may reassign it; later commands and
        // messages use the current value.
        string DeviceCOMPort = "";

        // This only shows a message and does not return. The if/else chain below decides what
        // actually runs, and its final else shows the same message again for an unsupported type.
        if ( ( DeviceType != DeviceTypes.FT_DATA ) && ( DeviceType != DeviceTypes.AG_NEW_DATA ) && ( DeviceType != DeviceTypes.AG_V2_DATA ) )
        {
          Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
        }

        // The busy state and the BUSY main state are undone in the finally block, so an exception
        // or early exit cannot leave the window busy.
        UiServices.SetBusyState();

        MainNextState = MainWindowState.BUSY;
        UpdateStateToolBarsAndMenus();

        if ( ( DeviceType == DeviceTypes.FT_DATA ) || ( DeviceType == DeviceTypes.AG_NEW_DATA ) )
        {
          Globals.StatusAtomicText = "Searching for RTC Meter ..";

          Device.FindFirstCOMPort(DeviceType, ref DeviceCOMPort, false);

          if ( DeviceCOMPort.Length > 0 )
          {
            bool bRTCReady = false;
            // The while condition compares with post-increment, so it is true only on the first
            // pass: 0 == 0, and the counter then becomes 1. Because && short-circuits,
            // UpdateRTCSettings_V2 runs at most once, and a second pass always exits the loop.
            int iRTCUpdates = 0;

            // Reads the RTC status until the device reports that no setup is needed. A failed
            // check calls UpdateRTCSettings_V2 once; when that returns false, or the device still
            // reports a setup need after it, the loop ends with bRTCReady still false and nothing
            // is downloaded.
            do
            {
              // The port is remembered per device type on every pass. This happens before the
              // commands, so it is stored even if they fail.
              if ( DeviceType == DeviceTypes.FT_DATA )
              {
                Globals.LastCOMPort_FT_Data = DeviceCOMPort;
              }
              else if ( DeviceType == DeviceTypes.AG_NEW_DATA )
              {
                Globals.LastCOMPort_AG_V3_Data = DeviceCOMPort;
              }

              // With || the UTC read is skipped when the interval read fails. Either failure
              // leaves bRTCReady false and ends the loop without an RTC update.
              if ( !Device.DoDeviceCommand(DeviceType, ref DeviceCOMPort, DeviceCommands.FT_DATA_GET_RTC_TIMESTAMP_INTERVAL) ||
                   !Device.DoDeviceCommand(DeviceType, ref DeviceCOMPort, DeviceCommands.FT_DATA_GET_RTC_UTC) )
              {
                break;
              }

              // RTCRequiresSetup comes from the global status object that the two commands above
              // have just filled.
              if ( !Globals.FTRTCStatusObject_ReadFromDevice.RTCRequiresSetup )
              {
                bRTCReady = true;

                break;
              }

              Globals.StatusAtomicText = "RTC Error, Updating RTC..";

              LogFile.LogErrorNoException(FunctionName, "RTC Status Error, Updating RTC..");
            }
            while ( ( iRTCUpdates++ == 0 ) && UpdateRTCSettings_V2(DeviceType, DeviceCOMPort) );

            if ( bRTCReady )
            {
              // This fills FTMeterSettingsObject_ReadFromDevice. If the command fails, the method
              // skips straight to finally and returns false.
              if ( Device.DoDeviceCommand(DeviceType, ref DeviceCOMPort, DeviceCommands.FT_DATA_GET_METER_SETTINGS) )
              {
                if ( !Globals.FTMeterSettingsObject_ReadFromDevice.Valid )
                {
                  // In EOL mode the error dialog is suppressed, but the setup window below is
                  // still shown.
                  if ( !Globals.ValidArgumentEOL_DoProcess )
                  {
                    Messages.ShowAndLogMessage("DataLogger with RTC on " + DeviceCOMPort + " must be Setup before Data is Logged; please see the manual for details." +
                                                                         "\n\nDataLogger Settings are Invalid.",
                                                                         MessageBoxButton.OK, MessageBoxImage.Error);
                  }

                  DisplaySetupWindowByEnum(DeviceType, FTSetupToDisplay.SETUP_DATALOGGING);
                }
                else if ( Globals.FTMeterSettingsObject_ReadFromDevice.FlowLogIndex == 0 )
                {
                  Messages.ShowAndLogMessage(string.Format("Unable to Download Data, no Flow Data has been saved yet:" +
                                                           "\n\nDataLogger Start (UTC): {0}\nDataLogger Cycle Duration: {1} (seconds)\n\nFirst Flow Value Will Be Saved at: {2}\nCurrent UTC: {3}",
                                                           Globals.FTMeterSettingsObject_ReadFromDevice.StartDateUTC,
                                                           Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds, Globals.FTMeterSettingsObject_ReadFromDevice.StartDateUTC.AddSeconds(Globals.FTMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds), DateTime.UtcNow),
                                                           MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                  Globals.StatusAtomicText = "Saving Downloaded Data ..";

                  Utilities.Wait(1.0F);

                  // This runs before the save. The save takes its export path from
                  // Globals.DLF2_XML_FileFromDownload_FullPath or
                  // Globals.DLF1_XML_FileFromDownload_FullPath.
                  GenerateDLFFullFileName(DeviceType);

                  // With && the flow log is not requested if the event log read fails. On either
                  // failure this block is skipped, including the true result, and only the finally
                  // block runs.
                  if ( Device.DoDeviceCommand(DeviceType, ref DeviceCOMPort, DeviceCommands.FT_DATA_GET_EVENT_LOG) &&
                       Device.DoDeviceCommand(DeviceType, ref DeviceCOMPort, DeviceCommands.FT_DATA_GET_FLOWDATA_LOG) )
                  {
                    Globals.StatusAtomicText = "Creating Data File ..";

                    Utilities.Wait(1.0F);

                    // save the dlfN and open it
                    string ActualDLFFileCreated = "";

                    // ActualDLFFileCreated is set only when the export succeeds; otherwise it
                    // stays empty and OpenFile is not called.
                    if ( SaveDownloadToDLF_N_File(DeviceType, ref ActualDLFFileCreated) )
                    {
                      OpenFile(ActualDLFFileCreated);

                      // store the log number of flow cycles found to allow us to return it in the proc return
                      // Use the data viewmodel to make sure it got read correctly because the above open may have
                      // cooked the downloaded FlowLogObject while reading the file
                      if ( Globals.ValidArgumentEOL_DoProcess )
                      {
                        // FlowRateCyclesFound is recorded even when it is zero. The Valid flag,
                        // the return value of zero and the true result are set only when the count
                        // is above zero.
                        if ( Globals.FTFlowLogObject_ReadFromFile.Valid )
                        {
                          Globals.ValidArgumentEOL_FlowRateCyclesFound = Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count;

                          if ( Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count > 0 )
                          {
                            Globals.ValidArgumentEOL_FlowRateCyclesFoundValid = true;

                            Globals.StartedWithArgumentsReturnValue = 0;

                            bSuccessfullyDownloadedAllData = true;
                          }
                        }

                        // The EEPROM erase runs only in EOL mode, after the file was saved. A
                        // failed erase is logged as a warning and does not change the result.
                        if ( !Device.DoDeviceCommand(DeviceType, ref DeviceCOMPort, DeviceCommands.FT_DATA_SET_ERASE_EEPROM) )
                        {
                          LogFile.LogWarning(FunctionName, "Unable to erase datalogger settings!");
                        }
                      }
                    }

                    // The battery check runs after the log download whether or not the file was
                    // saved or opened.
                    if ( Globals.FTRTCStatusObject_ReadFromDevice.Valid )
                    {
                      if ( Globals.ValidArgumentEOL_DoProcess )
                      {
                        // The enum name is stored with underscores turned into spaces;
                        // RTC_BATTERY_LOW becomes "RTC BATTERY LOW".
                        Globals.ValidArgumentEOL_RTCBatteryStatus = string.Format("{0}", Globals.FTRTCStatusObject_ReadFromDevice.RTCBatteryStatus).Replace("_", " ");
                      }

                      switch ( Globals.FTRTCStatusObject_ReadFromDevice.RTCBatteryStatus )
                      {
                        case FTRTCBatteryStatus.RTC_BATTERY_OK:
                          break;
                        // UNKNOWN and LOW share this branch. In EOL mode,
                        // StartedWithArgumentsReturnValue changes from 0 to 6 only when the file
                        // read back is valid and no earlier code set a nonzero value. Outside EOL
                        // mode a warning dialog is shown instead.
                        case FTRTCBatteryStatus.RTC_BATTERY_UNKNOWN:
                        case FTRTCBatteryStatus.RTC_BATTERY_LOW:

                          if ( Globals.ValidArgumentEOL_DoProcess )
                          {
                            if ( Globals.FTFlowLogObject_ReadFromFile.Valid && ( Globals.StartedWithArgumentsReturnValue == 0 ) )
                            {
                              Globals.StartedWithArgumentsReturnValue = 6;
                            }
                          }
                          else
                          {
                            Messages.ShowAndLogMessageRTCBatteryStatusWarning(FunctionName, DeviceType, Globals.FTRTCStatusObject_ReadFromDevice.RTCBatteryStatus);
                          }

                          break;
                        // Any battery status other than the three handled above gets an
                        // "unhandled" message in both modes.
                        default:
                          Messages.ShowAndLogMessageRTCBatteryStatusUnhandled(FunctionName, DeviceType, Globals.FTRTCStatusObject_ReadFromDevice.RTCBatteryStatus);
                          break;
                      }
                    }

                    SetNextStateIfViewModeValid(FunctionName);

                    // In interactive mode, reading both logs counts as success even if saving or
                    // opening the file failed.
                    if ( !Globals.ValidArgumentEOL_DoProcess )
                    {
                      bSuccessfullyDownloadedAllData = true;
                    }

                    UiServices.ClearBusyState();
                  }
                }
              }
            }
          }
        }
        else if ( DeviceType == DeviceTypes.AG_V2_DATA )
        {
          // The AG_V2_DATA path has no RTC check, stores its last port only once, and reads no
          // event log.
          Globals.StatusAtomicText = "Searching for Meter ..";

          Device.FindFirstCOMPort(DeviceType, ref DeviceCOMPort, false);

          if ( DeviceCOMPort.Length > 0 )
          {
            Globals.LastCOMPort_AG_V2_Data = DeviceCOMPort;

            // This fills AGMeterSettingsObject_ReadFromDevice, which the checks below test in
            // order.
            if ( Device.DoDeviceCommand(DeviceType, ref DeviceCOMPort, DeviceCommands.AG_V2_DATA_GET_METER_SETTINGS) )
            {
              // The IDType2 test against "IM" comes before the Valid test. A meter failing both
              // gets only the MeterType message.
              if ( Globals.AGMeterSettingsObject_ReadFromDevice.IDType2 != "IM" )
              {
                Messages.ShowAndLogMessage("AG MagMeter DataLogger on " + DeviceCOMPort +
                                                                     " must be Setup before Data is Logged; please see the manual for details." +
                                           "\n\nMagMeter 'MeterType' is Invalid.",
                                                                     MessageBoxButton.OK, MessageBoxImage.Error);

                DisplaySetupWindowByEnum(DeviceType, FTSetupToDisplay.SETUP_DATALOGGING);
              }
              else if ( !Globals.AGMeterSettingsObject_ReadFromDevice.Valid )
              {
                Messages.ShowAndLogMessage("AG MagMeter DataLogger on " + DeviceCOMPort +
                                                                 " must be Setup; please see the manual for details." +
                                           "\n\nMagMeter Settings are Invalid.",
                                                                 MessageBoxButton.OK, MessageBoxImage.Error);

                DisplaySetupWindowByEnum(DeviceType, FTSetupToDisplay.SETUP_DATALOGGING);
              }
              else if ( Globals.AGMeterSettingsObject_ReadFromDevice.FlowLogIndex == 0 )
              {
                // With no stored flow value, CyclesElapsedTotal splits two cases. If it is above
                // zero, cycles have passed without logging, so the recovery steps are shown. If it
                // is zero, the first value is simply not due yet. Both messages use local time,
                // unlike the UTC times on the RTC path.
                if ( Globals.AGMeterSettingsObject_ReadFromDevice.CyclesElapsedTotal > 0 )
                {
                  Messages.ShowAndLogMessage(string.Format("AG MagMeter on {0} has stopped logging data; please perform the following steps IN THE CORRECT SEQUENCE to recover datalogging:" +
                                                           "\n\n\t1. Power-cycle the meter, then\n\t2. Setup DataLogging.\n\nDataLogger Start: {1}\nDataLogger Cycle Duration: {2} (seconds)\n\nFirst Flow Value Will Be Saved at: {3}\nCurrent Time: {4}",
                                                           DeviceCOMPort, Globals.AGMeterSettingsObject_ReadFromDevice.StartDateLocal, Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds,
                                                           Globals.AGMeterSettingsObject_ReadFromDevice.StartDateLocal.AddSeconds(Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds), DateTime.Now),
                                                           MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                  Messages.ShowAndLogMessage(string.Format("Unable to Download Data from MagMeter on {0}, no Flow Data has been saved yet:" +
                                                           "\n\nDataLogger Start: {1}\nDataLogger Cycle Duration: {2} (seconds)\n\nFirst Flow Value Will Be Saved at: {3}\nCurrent Time: {4}",
                                                           DeviceCOMPort, Globals.AGMeterSettingsObject_ReadFromDevice.StartDateLocal, Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds,
                                                           Globals.AGMeterSettingsObject_ReadFromDevice.StartDateLocal.AddSeconds(Globals.AGMeterSettingsObject_ReadFromDevice.CycleObject.CycleDurationSeconds), DateTime.Now),
                                                           MessageBoxButton.OK, MessageBoxImage.Error);
                }
              }
              else
              {
                GenerateDLFFullFileName(DeviceType);

                if ( Device.DoDeviceCommand(DeviceType, ref DeviceCOMPort, DeviceCommands.AG_V2_DATA_GET_FLOWDATA_LOG) )
                {
                  // save the dlfN and open it
                  string ActualDLFFileCreated = "";

                  if ( SaveDownloadToDLF_N_File(DeviceType, ref ActualDLFFileCreated) )
                  {
                    OpenFile(ActualDLFFileCreated);

                    // store the log number of flow cycles found to allow us to return it in the proc return
                    // Use the data viewmodel to make sure it got read correctly because the above open may have
                    // cooked the downloaded FlowLogObject while reading the file
                    if ( ( Globals.ValidArgumentEOL_DoProcess ) && ( Globals.AGFlowLogObject_ReadFromFile.Valid ) )
                    {
                      Globals.ValidArgumentEOL_FlowRateCyclesFound = Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count;

                      if ( Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count > 0 )
                      {
                        Globals.ValidArgumentEOL_FlowRateCyclesFoundValid = true;

                        Globals.StartedWithArgumentsReturnValue = 0;

                        bSuccessfullyDownloadedAllData = true;
                      }
                    }
                  }

                  SetNextStateIfViewModeValid(FunctionName);

                  // As on the RTC path, interactive mode reports success once the flow log is
                  // read.
                  if ( !Globals.ValidArgumentEOL_DoProcess )
                  {
                    bSuccessfullyDownloadedAllData = true;
                  }

                  UiServices.ClearBusyState();
                }
              }
            }
          }
        }
        else
        {
          Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
        }
      }
      catch ( Exception ex )
      {
        // After an exception the method returns whatever result was already set. It can be true if
        // the failure came after the success flag was set.
        string AdditionalText = string.Format("Executing all commands to download all {0} data", DeviceType);

        LogFile.LogError(FunctionName, AdditionalText, ex);
      }
      finally
      {
        // Always runs, including when no port was found. It also clears the status text, which the
        // steps above kept updating.
        SetNextStateIfViewModeValid(FunctionName);

        UiServices.ClearBusyState();

        Globals.StatusAtomicText = "";
      }

      return bSuccessfullyDownloadedAllData;
    }

    // exported the data currently in viewmodel to a dlf2 or dlf1 file
    public bool SaveDownloadToDLF_N_File ( DeviceTypes DeviceType, ref string ActualSavedFile )
    {
      string FunctionName = MethodBase.GetCurrentMethod().Name;

      Utilities.OutputFunction(FunctionName);

      bool bSuccessfullyAccomplished = false;

      try
      {
        UiServices.SetBusyState();

        MainNextState = MainWindowState.BUSY;
        UpdateStateToolBarsAndMenus();

        string ExportFileName = "";
        bool bFileSelected = false;

        if ( ( DeviceType == DeviceTypes.FT_DATA ) || ( DeviceType == DeviceTypes.AG_NEW_DATA ) )
        {
          Globals.StatusAtomicText = "Creating RTC Meter Data File ..";

          // ExportFileName is passed by ref, so the export may replace the configured path; the
          // replaced value is what gets reported back. bFileSelected is filled but not read here.
          ExportFileName = Globals.DLF2_XML_FileFromDownload_FullPath;

          // DLF2 XML FILE
          DLF2XMLImportExport DLF2XMLImportExport = new DLF2XMLImportExport();

          LogFile.LogInfo(FunctionName, "Creating DLF2 File '" + ExportFileName + "'");

          if ( Utilities.ExportDLF2File(ref ExportFileName, ref bFileSelected, ref DLF2XMLImportExport) )
          {
            ActualSavedFile = ExportFileName;

            bSuccessfullyAccomplished = true;
          }
        }
        else if ( DeviceType == DeviceTypes.AG_V2_DATA )
        {
          Globals.StatusAtomicText = "Creating Meter Data File ..";

          // The DLF1 path mirrors the DLF2 one, with its own global path and exporter.
          ExportFileName = Globals.DLF1_XML_FileFromDownload_FullPath;

          // DLF1 XML FILE
          DLF1XMLImportExport DLF1XMLImportExport = new DLF1XMLImportExport();

          LogFile.LogInfo(FunctionName, "Creating DLF1 File '" + ExportFileName + "'");

          if ( Utilities.ExportDLF1File(ref ExportFileName, ref bFileSelected, ref DLF1XMLImportExport) )
          {
            ActualSavedFile = ExportFileName;

            bSuccessfullyAccomplished = true;
          }
        }
        else
        {
          Messages.ShowAndLogMessageFunctionDeviceNotImplemented(FunctionName, DeviceType);
        }
      }
      catch ( Exception ex )
      {
        string AdditionalText = "Executing all commands to save downloaded Meter Datalogger data and exporting dlfN file";

        LogFile.LogError(FunctionName, AdditionalText, ex);
      }
      finally
      {
        SetNextStateIfViewModeValid(FunctionName);

        UiServices.ClearBusyState();
      }

      return bSuccessfullyAccomplished;
    }

    /// <summary>
    /// Attached in LoadRecentFilesFromXML. XmlSerializer ignores XML nodes that match no member and
    /// raises this event, so an unexpected node is logged and loading continues.
    /// </summary>
    protected void serializer_UnknownNode ( object sender, XmlNodeEventArgs e )
    {
      LogFile.LogWarning(String.Format("serializer_UnknownNode: {0}\ne.Name: {1}\te.Text: {2}", e, e.Name, e.Text));
    }

    /// <summary>
    /// Handles unknown attributes the same way, writing them to the console as well as to the log.
    /// </summary>
    protected void serializer_UnknownAttribute ( object sender, XmlAttributeEventArgs e )
    {
      System.Xml.XmlAttribute Attr = e.Attr;

      Console.WriteLine("Unknown attribute " + Attr.Name + "='" + Attr.Value + "'");

      LogFile.LogWarning(String.Format("serializer_UnknownAttribute: {0}\ne.Attr.Name: {1}\te.Attr.Value: {2}", e, e.Attr.Name, e.Attr.Value));
    }

    /// <summary>
    /// Writes Globals.RecentFilesObject_Current as XML. If a valid file already exists, it is first
    /// copied to a ".old" file; the true argument is passed for overwriting. An empty string from
    /// CopyFile counts as failure, and the save stops, leaving the existing file untouched.
    /// </summary>
    private void SaveRecentFilesToXML ( )
    {
      string FunctionName = MethodBase.GetCurrentMethod().Name;

      Utilities.OutputFunction(FunctionName);

      try
      {
        if ( Utilities.IsFileValid(Globals.GetApplicationRecentFileListXMLFileName()) == true )
        {
          if ( Utilities.CopyFile(Globals.GetApplicationRecentFileListXMLFileName(), Globals.GetApplicationRecentFileListXMLFileName() + @".old", true).Length == 0 )
          {
            LogFile.LogWarning("Unable to archive current Recently Used file list, cannot continue.");

            return;
          }
        }

        XmlSerializer Serializer = new XmlSerializer(typeof( RecentFiles ));

        // The StreamWriter overwrites the whole recent-files file; Close flushes it after
        // serialization.
        TextWriter XMLFileWriter = new StreamWriter(Globals.GetApplicationRecentFileListXMLFileName());

        Serializer.Serialize(XMLFileWriter, Globals.RecentFilesObject_Current);

        XMLFileWriter.Close();
      }
      catch ( Exception ex )
      {
        string AdditionalText = "Executing all commands to save Recent Files List";

        LogFile.LogError(FunctionName, AdditionalText, ex);
      }
    }

    /// <summary>
    /// If the recent-files file is missing or invalid, a new empty RecentFiles is installed, so
    /// later code sees a non-null object. If deserialization throws, the previous object is kept
    /// and the error is logged.
    /// </summary>
    private void LoadRecentFilesFromXML ( )
    {
      string FunctionName = MethodBase.GetCurrentMethod().Name;

      Utilities.OutputFunction(FunctionName);

      try
      {
        if ( Utilities.IsFileValid(Globals.GetApplicationRecentFileListXMLFileName()) != true )
        {
          LogFile.LogWarning("No Settings File To Load, cannot continue.");

          Globals.RecentFilesObject_Current = new RecentFiles();

          return;
        }

        XmlSerializer Serializer = new XmlSerializer(typeof( RecentFiles ));

        // Both handlers are attached before Deserialize, so unknown nodes and attributes in an
        // older or edited file are logged instead of being silently skipped.
        Serializer.UnknownNode += serializer_UnknownNode;

        Serializer.UnknownAttribute += serializer_UnknownAttribute;

        using ( FileStream XMLFileStream = new FileStream(Globals.GetApplicationRecentFileListXMLFileName(), FileMode.Open) )
        {
          Globals.RecentFilesObject_Current = (RecentFiles)Serializer.Deserialize(XMLFileStream);

          XMLFileStream.Close();
        }
      }
      catch ( Exception ex )
      {
        string AdditionalText = "Executing all commands to save Recent Files List";

        LogFile.LogError(FunctionName, AdditionalText, ex);
      }
    }

    /// <summary>
    /// Builds a new MainViewModel only when one already exists or Force is true, and makes it the
    /// DataContext so bindings pick up the new chart. Otherwise it only clears the loaded-file
    /// title text; the window Title is left unchanged.
    /// </summary>
    private void LoadChartFromDataAndSettings ( bool Force = false )
    {
      string FunctionName = MethodBase.GetCurrentMethod().Name;

      try
      {
        if ( ( viewModel != null ) || Force )
        {
          Globals.StatusAtomicText = "Loading Chart Data ..";

          viewModel = new MainViewModel();

          DataContext = viewModel;

          SetDateTimeControlsFromChart();

          Title = Globals.MainWindowTitleWithLoadedFileNameOnly;
        }
        else
        {
          Globals.MainWindowTitleWithLoadedFileNameOnly = "";
        }

        Globals.StatusAtomicText = "";
      }
      catch ( Exception ex )
      {
        LogFile.LogError(FunctionName, ex);
      }
    }

    /// <summary>
    /// InvalidatePlot(true) makes OxyPlot re-read the series data before redrawing. The date
    /// controls are then synced to the redrawn axes. Without a view model nothing happens.
    /// </summary>
    private void RefreshChart ( )
    {
      string FunctionName = MethodBase.GetCurrentMethod().Name;

      Utilities.OutputFunction(FunctionName);

      try
      {
        if ( viewModel != null )
        {
          Globals.StatusAtomicText = "Updating Chart ..";

          viewModel.InvalidatePlot(true);

          SetDateTimeControlsFromChart();

          Globals.StatusAtomicText = "";
        }
      }
      catch ( Exception ex )
      {
        LogFile.LogError(FunctionName, ex);
      }
    }

    /// <summary>
    /// The background is the selected-foreground brush whenever the button is selected. When not
    /// selected, it is transparent if enabled and the disabled brush if disabled. The foreground is
    /// the not-selected brush in every case except disabled and selected, which uses the disabled
    /// background brush.
    /// </summary>
    private void SetToolbarButtonEnabledSelectedForegroundBackground ( MaterialDesignThemes.Wpf.PackIcon p, bool Enabled, bool Selected )
    {
      p.Background = Enabled ? ( Selected ? Globals.BrushToolButtonSelectedForeground : Brushes.Transparent ) : ( Selected ? Globals.BrushToolButtonSelectedForeground : Globals.BrushToolButtonDisabledBackground );
      p.Foreground = Enabled ? ( Selected ? Globals.BrushToolButtonNotSelectedForeground : Globals.BrushToolButtonNotSelectedForeground ) : ( Selected ? Globals.BrushToolButtonDisabledBackground : Globals.BrushToolButtonNotSelectedForeground );
    }

    /// <summary>
    /// This simpler form ignores selection: only the background shows the enabled state.
    /// </summary>
    private void SetToolbarButtonEnabledForegroundBackground ( MaterialDesignThemes.Wpf.PackIcon p, bool Enabled )
    {
      p.Background = Enabled ? Brushes.Transparent : Globals.BrushToolButtonDisabledBackground;
      p.Foreground = Globals.BrushToolButtonNotSelectedForeground;
    }

    /// <summary>
    /// The events setting is flipped only when a chart is loaded; the chart is then rebuilt with
    /// Force so events appear or vanish. The toolbar icon is redrawn from the current setting
    /// either way.
    /// </summary>
    private void ToggleEvents ( )
    {
      string FunctionName = MethodBase.GetCurrentMethod().Name;

      try
      {
        if ( viewModel != null )
        {
          Globals.Settings_EventsVisibleOnChart = !Globals.Settings_EventsVisibleOnChart;

          Globals.StatusAtomicText = string.Format("Updating Chart, Events Visible: {0}", Globals.Settings_EventsVisibleOnChart);

          LoadChartFromDataAndSettings(true);

          Activate();
        }

        SetToolbarButtonEnabledSelectedForegroundBackground(PackIconEvents2, PackIconEvents2.IsEnabled, Globals.Settings_EventsVisibleOnChart);
      }
      catch ( Exception ex )
      {
        LogFile.LogError(FunctionName, ex);
      }
    }

    /// <summary>
    /// Assumes that Axes[0] is the DateTimeAxis time axis, Axes[1] is the LinearAxis value axis and
    /// Series[0] is a LineSeries. A mismatch throws on the casts, and the exception is caught and
    /// logged.
    /// </summary>
    private void SelectDates ( )
    {
      string FunctionName = MethodBase.GetCurrentMethod().Name;

      Utilities.OutputFunction(FunctionName);

      try
      {
        Globals.StatusAtomicText = "Showing Chart Date Range Selection..";

        DateRangeSelectWindow SelectDates = new DateRangeSelectWindow();

        // The Data bounds give the full extent of the loaded data. The Actual bounds give the
        // range shown now, after any zoom. ToDateTime converts OxyPlot's double axis values back
        // to dates.
        SelectDates.DataStart = DateTimeAxis.ToDateTime(viewModel.PlotModel.Axes[0].DataMinimum);
        SelectDates.DataEnd = DateTimeAxis.ToDateTime(viewModel.PlotModel.Axes[0].DataMaximum);

        SelectDates.ChartStart = DateTimeAxis.ToDateTime(viewModel.PlotModel.Axes[0].ActualMinimum);
        SelectDates.ChartEnd = DateTimeAxis.ToDateTime(viewModel.PlotModel.Axes[0].ActualMaximum);

        SelectDates.ShowDialog();

        Activate();

        if ( SelectDates.ShowAllData )
        {
          Globals.StatusAtomicText = "Showing All Chart Data..";

          // set this to allow us to refresh the chart screen after this returns,
          // because for some reason the dropped combo box binding doesn't keep the listbox from closing
          bRefreshChart = true;
        }
        else if ( SelectDates.ShowSelectedDates )
        {
          Globals.StatusAtomicText = string.Format("Showing Data in Selected Date Range: Start:{0}, Ende:{1} ..", SelectDates.ChartStart, SelectDates.ChartEnd);

          LabelChartStartDateTime.Content = "Start:\t" + SelectDates.ChartStart.ToString("yyyy/MM/dd HH:mm:ss") + "\nEnd:\t" + SelectDates.ChartEnd.ToString("yyyy/MM/dd HH:mm:ss");

          // Reset clears any zoom or pan first, so the fixed Minimum and Maximum set next decide
          // the visible range.
          viewModel.PlotModel.Axes[0].Reset();
          viewModel.PlotModel.Axes[1].Reset();

          viewModel.PlotModel.Axes[0].Minimum = DateTimeAxis.ToDouble(SelectDates.ChartStart);
          viewModel.PlotModel.Axes[0].Maximum = DateTimeAxis.ToDouble(SelectDates.ChartEnd);

          LogFile.LogInfo("ChartStartDateTime.Update: Adjusting Y Extents");

          // Rescales the value axis to fit the first series within the new time range.
          viewModel.AdjustYExtent((OxyPlot.Series.LineSeries)viewModel.PlotModel.Series[0], (DateTimeAxis)viewModel.PlotModel.Axes[0], (LinearAxis)viewModel.PlotModel.Axes[1]);

          // Passing false redraws the plot without re-reading the series data.
          viewModel.PlotModel.InvalidatePlot(false);
        }
        else
        {
          Globals.StatusAtomicText = "";
        }
      }
      catch ( Exception ex )
      {
        LogFile.LogError(FunctionName, ex);
      }
    }

    /// <summary>
    /// Three guards cover a null list object, a null list and an empty list; each shows the same
    /// no-recent-files message. A file is opened only when the dialog closes with a result other
    /// than Cancel.
    /// </summary>
    private void ViewRecent ( )
    {
      string FunctionName = MethodBase.GetCurrentMethod().Name;

      Utilities.OutputFunction(FunctionName);

      try
      {
        if ( Globals.RecentFilesObject_Current == null )
        {
          LogFile.LogWarning(FunctionName, "RecentList = NULL, cannot continue.");

          Messages.ShowMessageNoRecentFiles();

          return;
        }
        else if ( Globals.RecentFilesObject_Current.RecentFileList == null )
        {
          LogFile.LogWarning(FunctionName, "RecentList = empty, cannot continue.");

          Messages.ShowMessageNoRecentFiles();

          return;
        }
        else if ( Globals.RecentFilesObject_Current.RecentFileList.Count == 0 )
        {
          LogFile.LogWarning(FunctionName, "RecentList = empty, cannot continue.");

          Messages.ShowMessageNoRecentFiles();

          return;
        }

        Globals.StatusAtomicText = "Showing Recent Files ..";

        RecentFilesWindow RecentFilesWindow = new RecentFilesWindow();

        RecentFilesWindow.ShowDialog();

        Activate();

        if ( RecentFilesWindow.CloseResult != MessageBoxResult.Cancel )
        {
          string FileToOpen = RecentFilesWindow.SelectedFileName;

          Globals.StatusAtomicText = "Opening " + FileToOpen;

          Utilities.Wait(1.0F);

          // The chosen file goes through the same OpenFile path as a freshly downloaded file.
          OpenFile(FileToOpen);
        }
        else
        {
          Globals.StatusAtomicText = "";
        }
      }
      catch ( Exception ex )
      {
        LogFile.LogError(FunctionName, ex);
      }
    }
  }
}
