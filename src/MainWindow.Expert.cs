/*
 * Keeps the main window's expert-only routines and its window plumbing. TestAllFiles opens every
 * .dlf1 file and then every .dlf2 file in the data folder through OpenFile. It then sorts each
 * file by copying it into category folders, based on the values left in the Globals read-from-file
 * objects. TestAllMessageBoxes shows each message from Messages with placeholder arguments, and
 * TestAllFTDataCommands runs repeated FT reads and logs the per-command results. Expert mode is
 * switched by a Ctrl double-click on the status bar time and reapplied on activation when flagged.
 * A message hook raises the window on App.WM_SHOWME, and placement is restored when the source
 * initializes and saved on closing.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace FlowInspector3
{
   public partial class MainWindow : Window
   {
      /// <summary>
      /// Use this code to find bad files.
      /// </summary>
      public void TestAllFiles()
      {
         var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
         Utilities.OutputFunction(methodName);
         try
         {
            DirectoryInfo di = new DirectoryInfo(Globals.GetDataFolderBasedOnSettings());

            var totalFiles = di.GetFiles("*.dlf2").Length + 2;
            var fileIndex = di.GetFiles("*.dlf1").Length;

            // The window is marked busy before the loop; the finally block at the end restores the
            // next state and clears busy even if a file throws.
            UiServices.SetBusyState();
            MainNextState = MainWindowState.BUSY;
            UpdateStateToolBarsAndMenus();
            // All .dlf1 files are processed before any .dlf2 file, and within each loop files go
            // in the order GetFiles returns them.
            foreach (FileInfo fi in di.GetFiles("*.dlf1"))
            {
               LogFile.LogInfo("\n\nTesting " + fi.FullName + "...", false, false);
               // Every check below reads the Globals AG read-from-file objects as they stand right
               // after this open.
               bool fileResult = OpenFile(fi.FullName);
               // Each file adds a fixed two-second pause, so 50 files take at least 100 seconds in
               // all.
               Utilities.Wait(2000);
               if (!fileResult)
               {
                  // The file is copied before it is deleted, so a failed file survives only in the
                  // bad-files folder. The destination is plain string concatenation, so the folder
                  // value must end with a path separator for the file to land inside it.
                  Utilities.CopyFile(fi.FullName, Globals.UserDocumentsFlowInspector_BadFiles_Folder + fi.Name, true);
                  Utilities.DeleteFile(fi.FullName);
               }
               else
               {
                  //Log all bad files.
                  if (Math.Abs(Globals.AGMeterSettings_ReadFromFile.ExpectedCyclesVariance) > 100)
                  {
                     LogFile.LogInfo(string.Format(" ... Globals.AGMeterSettings_ReadFromFile.ExpectedCyclesVariance:  {0}.", Globals.AGMeterSettings_ReadFromFile.ExpectedCyclesVariance), false, false);
                     Utilities.CopyFile(fi.FullName, Globals.UserDocumentsFlowInspector_MissingData_Folder + fi.Name, true);
                  }
                  // ushort.MaxValue + 1 is the int 65536, a value one past the largest ushort. A
                  // file is copied here only when StopWhenFull is set and the index equals exactly
                  // that value.
                  if (Globals.AGMeterSettings_ReadFromFile.StopWhenFull && Globals.AGMeterSettings_ReadFromFile.FlowLogIndex == ushort.MaxValue + 1)
                  {
                     LogFile.LogInfo(string.Format(" ... Globals.AGMeterSettings_ReadFromFile.StopWhenFull==TRUE && .FlowLogIndex:  {0}.", Globals.AGMeterSettings_ReadFromFile.FlowLogIndex), false, false);
                     Utilities.CopyFile(fi.FullName, Globals.UserDocumentsFlowInspector_NoWrapFullData_Folder + fi.Name, true);
                  }

                  //Log large files.
                  if (Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count() > 30000)
                  {
                     LogFile.LogInfo(string.Format(" ... Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count():  {0}.", Globals.AGFlowLogObject_ReadFromFile.FlowValues.Count()), false, false);
                     Utilities.CopyFile(fi.FullName, Globals.UserDocumentsFlowInspector_LargeData_Folder + fi.Name, true);
                  }
               }
               LogFile.LogInfo(string.Format(" ... testing complete: {0}:  Valid => {1}.\n\n", fi.FullName, fileResult), false, false);
            }

            // Same sorting as the .dlf1 loop, but it reads the FT read-from-file objects and adds
            // an RTC battery check.
            foreach (FileInfo fi in di.GetFiles("*.dlf2"))
            {
               LogFile.LogInfo("\n\nTesting " + fi.FullName + "...", false, false);
               bool fileResult = OpenFile(fi.FullName);
               Utilities.Wait(2000);
               if (!fileResult)
               {
                  Utilities.CopyFile(fi.FullName, Globals.UserDocumentsFlowInspector_BadFiles_Folder + fi.Name, true);
                  Utilities.DeleteFile(fi.FullName);
               }
               else
               {
                  //Log all bad files.
                  if (Math.Abs(Globals.FTMeterSettings_ReadFromFile.ExpectedCyclesVariance) > 100)
                  {
                     LogFile.LogInfo(string.Format(" ... Globals.AGMeterSettings_ReadFromFile.ExpectedCyclesVariance:  {0}.", Globals.FTMeterSettings_ReadFromFile.ExpectedCyclesVariance), false, false);
                     Utilities.CopyFile(fi.FullName, Globals.UserDocumentsFlowInspector_MissingData_Folder + fi.Name, true);
                  }
                  if (Globals.FTMeterSettings_ReadFromFile.StopWhenFull && Globals.FTMeterSettings_ReadFromFile.FlowLogIndex == ushort.MaxValue + 1)
                  {
                     LogFile.LogInfo(string.Format(" ... Globals.AGMeterSettings_ReadFromFile.StopWhenFull==TRUE && .FlowLogIndex:  {0}.", Globals.FTMeterSettings_ReadFromFile.FlowLogIndex), false, false);
                     Utilities.CopyFile(fi.FullName, Globals.UserDocumentsFlowInspector_NoWrapFullData_Folder + fi.Name, true);
                  }
                  // Any status other than RTC_BATTERY_OK sends the file to the battery-status
                  // folder.
                  if (Globals.FTRTCStatus_ReadFromFile.RTCBatteryStatus != FTRTCBatteryStatus.RTC_BATTERY_OK)
                  {
                     LogFile.LogInfo(string.Format(" ... Globals.FTRTCStatus_ReadFromFile.RTCBatteryStatus:  {0}.", Globals.FTRTCStatus_ReadFromFile.RTCBatteryStatus), false, false);
                     Utilities.CopyFile(fi.FullName, Globals.UserDocumentsFlowInspector_RTCBatteryStatusNotValid_Folder + fi.Name, true);
                  }
                  //Log large files.
                  if (Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count() > 30000)
                  {
                     LogFile.LogInfo(string.Format(" ... Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count():  {0}.", Globals.FTFlowLogObject_ReadFromFile.FlowValues.Count()), false, false);
                     Utilities.CopyFile(fi.FullName, Globals.UserDocumentsFlowInspector_LargeData_Folder + fi.Name, true);
                  }
               }
               LogFile.LogInfo(string.Format(" ... testing complete: {0}:  Valid => {1}.\n\n", fi.FullName, fileResult), false, false);
            }
         }
         catch (Exception ex)
         {
            // An exception ends the whole run. Files already copied or deleted stay that way, and
            // the files still to come are not tested.
            LogFile.LogError(methodName, ex, false, false);
         }
         finally
         {
            SetNextStateIfViewModeValid(methodName);
            UiServices.ClearBusyState();
         }
      }

      public void TestAllMessageBoxes()
      {
         var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
         Utilities.OutputFunction(methodName);
         try
         {
            // Caps the run at the first 100 public static methods that GetMethods returns.
            int maxCount = 100;
            LogFile.LogWarning(string.Format("{0}: Testing {1} MessageBoxes.", methodName, maxCount), false, false);
            // Each message the program can show, once, with its parameters' names for its text
            // and empty or default values for the rest.
            foreach (MethodInfo message in typeof(Messages).GetMethods(BindingFlags.Public | BindingFlags.Static).Take(maxCount))
            {
               // The inner catch lets one failing message be logged by name and the loop carry on.
               // Reflection wraps an exception thrown inside the method in
               // TargetInvocationException, so InnerException holds the method's own exception.
               try
               {
                  message.Invoke(null, message.GetParameters().Select(p => p.ParameterType == typeof(string) ? p.Name
                     : p.ParameterType.IsArray ? Array.CreateInstance(p.ParameterType.GetElementType(), 0)
                     : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
               }
               catch (TargetInvocationException ex)
               {
                  LogFile.LogError(methodName, message.Name, ex.InnerException, false, false);
               }
            }
         }
         catch (Exception ex)
         {
            // This catch is reached only for errors outside the per-message catch, and such an
            // error stops the remaining messages.
            var message = "Testing Every MessageBox";
            LogFile.LogError(methodName, message, ex, false, false);
         }
         finally
         {
            // The finally block restores the window state and busy indicator in the same way as
            // TestAllFiles.
            SetNextStateIfViewModeValid(methodName);
            UiServices.ClearBusyState();
         }
      }

      /// <summary>
      /// Reads the FT logger's clock and settings again and again, with a longer pause before the
      /// settings each time and without the retry prompts, and logs how many reads passed and how
      /// each command went.
      /// </summary>
      public void TestAllFTDataCommands()
      {
         var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
         Utilities.OutputFunction(methodName);
         try
         {
            // The flag is set before any command is sent, and the finally block clears it even
            // when a read throws.
            Globals.TestingAllCommands = true;
            // Counters are reset first, so the pass, fail and total figures logged below cover
            // only this run.
            Test3101ResetCounters();
            // Records how many command results already exist; the Skip below then logs only the
            // commands this test added.
            int firstCommand = CommandResults.Commands.Count;
            // Six reads are made, with pauses of 0, 100, 250, 500, 1000 and 2000 ms.
            foreach (int delay in new int[] { 0, 100, 250, 500, 1000, 2000 })
            {
               Test3101GetMeterSettings(DeviceTypes.FT_DATA, delay);
            }
            // Device's record of each command the test sent: how it was answered, and how fast.
            foreach (CommandResult result in CommandResults.Commands.Skip(firstCommand))
            {
               LogFile.LogInfo(methodName, string.Format("#{0} {1}: Attempts {2}, Valid {3}, No Response {4}, Invalid {5}, Response Delay {6} ms",
                  result.ID, result.Command, result.Attempts, result.ResponseValid, result.NoResponse, result.ResponseInvalid, result.CompleteReponseDelay.TotalMilliseconds), false, false);
            }
            // Puts the pass and fail totals in the status bar as well as in the log.
            Globals.StatusAtomicText = string.Format("Tested FT Data Commands: {0} Passed, {1} Failed", Test3101PassCount, Test3101FailCount);
            LogFile.LogWarning(string.Format("{0}: {1} Tests, {2} Passed, {3} Failed.", methodName, Test3101TotalCount, Test3101PassCount, Test3101FailCount), false, false);
         }
         catch (Exception ex)
         {
            LogFile.LogError(methodName, ex, false, false);
         }
         finally
         {
            Globals.TestingAllCommands = false;
         }
      }

      #region HELPERS

      private void FI3MainWindow_Activated(object sender, EventArgs e)
      {
         // The flag is consumed on use: the controls are refreshed once on the next activation
         // after a change, then the flag is cleared.
         if (Globals.ExpertMode_Changed)
         {
            UpdateExpertModeControls();
            Globals.ExpertMode_Changed = false;
         }
      }

      /// <summary>
      /// Sets headers, tooltips and visibility of the Data Logger menu items from Strings and
      /// Globals.ExpertMode. The detect items and the FT setup and download items are never hidden
      /// here; the older AG items, the AG II items, the RTC items and their separators collapse
      /// outside expert mode.
      /// </summary>
      private void UpdateExpertModeControls()
      {
         var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
         try
         {
            //Data Logger|Detect AG Logger.../Setup AG Advanced...
            MenuDataLoggerDetectAndSetupAG.Header = Strings.MainWindow_Menu_DataLogger_DetectAndSetupAG_Header.Replace("**", "").Trim();
            MenuDataLoggerDetectAndSetupAG.ToolTip = Strings.MainWindow_Menu_DataLogger_DetectAndSetupAG_ToolTip;

            //Data Logger|Detect AG Logger and Download...    
            MenuDataLoggerDetectAndDownloadAG.Header = Strings.MainWindow_Menu_DataLogger_DetectAndDownloadAG_Header.Replace("**", "").Trim();
            MenuDataLoggerDetectAndDownloadAG.ToolTip = Strings.MainWindow_Menu_DataLogger_DetectAndDownloadAG_ToolTip;

            //Data Logger|Setup AG logger...
            MenuDataLoggerSetupOldAG.Header = Strings.MainWindow_Menu_DataLogger_SetupOldAG_Header;
            MenuDataLoggerSetupOldAG.ToolTip = Strings.MainWindow_Menu_DataLogger_SetupOldAG_ToolTip;

            //Data Logger|Download AG Data...
            MenuDataLoggerDownloadOldAG.Header = Strings.MainWindow_Menu_DataLogger_DownloadOldAG_Header;
            MenuDataLoggerDownloadOldAG.ToolTip = Strings.MainWindow_Menu_DataLogger_DownloadOldAG_ToolTip;
            // Collapsed, not Hidden, so hidden items and separators leave no gap in the menu.
            MenuDataLoggerSetupOldAG.Visibility=(Globals.ExpertMode? System.Windows.Visibility.Visible: System.Windows.Visibility.Collapsed);
            MenuDataLoggerDownloadOldAG.Visibility= (Globals.ExpertMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            MenuDataLoggerSeparatorHide1.Visibility= (Globals.ExpertMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);

            //Data Logger|Setup AG II logger...
            MenuDataLoggerSetupAG.Header = Strings.MainWindow_Menu_DataLogger_SetupAG_Header;
            MenuDataLoggerSetupAG.ToolTip = Strings.MainWindow_Menu_DataLogger_SetupAG_ToolTip;

            //Data Logger|Download AG II Data...
            MenuDataLoggerDownloadAG.Header = Strings.MainWindow_Menu_DataLogger_DownloadAG_Header;
            MenuDataLoggerDownloadAG.ToolTip = Strings.MainWindow_Menu_DataLogger_DownloadAG_ToolTip;
            MenuDataLoggerSetupAG.Visibility = (Globals.ExpertMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            MenuDataLoggerDownloadAG.Visibility = (Globals.ExpertMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            MenuDataLoggerSeparatorHide2.Visibility = (Globals.ExpertMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);

            //Data Logger|Setup FT III logger...
            MenuDataLoggerSetupFT.Header = Strings.MainWindow_Menu_DataLogger_SetupFT_Header.Replace("**", "").Trim();
            MenuDataLoggerSetupFT.ToolTip = Strings.MainWindow_Menu_DataLogger_SetupFT_ToolTip;

            //Data Logger|Download FT III Data...
            MenuDataLoggerDownloadFT.Header = Strings.MainWindow_Menu_DataLogger_DownloadFT_Header.Replace("**", "").Trim();
            MenuDataLoggerDownloadFT.ToolTip = Strings.MainWindow_Menu_DataLogger_DownloadFT_ToolTip;
            // Only the separator is toggled here; the FT setup and download items above keep their
            // visibility.
            MenuDataLoggerSeparatorHide3.Visibility = (Globals.ExpertMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);

            //Data Logger|AG RTC Test && Setup...
            MenuShowAGRTCSetup.Header = Strings.MainWindow_Menu_DataLogger_AGRTC_Header;
            MenuShowAGRTCSetup.ToolTip = Strings.MainWindow_Menu_DataLogger_AGRTC_ToolTip;
            MenuShowAGRTCSetup.Visibility = (Globals.ExpertMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
            MenuDataLoggerSeparatorHide4.Visibility = (Globals.ExpertMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);

            //Data Logger|FT RTC Test && Setup...
            MenuShowFTRTCSetup.Header = Strings.MainWindow_Menu_DataLogger_FTRTC_Header;
            MenuShowFTRTCSetup.ToolTip = Strings.MainWindow_Menu_DataLogger_FTRTC_ToolTip;
            MenuShowFTRTCSetup.Visibility = (Globals.ExpertMode ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
         }
         catch (Exception ex)
         {
            LogFile.LogError(methodName, ex, false, false);
         }
      }
      #endregion

      /// <summary>
      /// Returns IntPtr.Zero and never sets handled, so every message, including WM_SHOWME, still
      /// passes on to the window's normal processing.
      /// </summary>
      private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
      {
         if (msg == App.WM_SHOWME)
         {
            ShowWindow();
         }

         return IntPtr.Zero;
      }

      public void ShowWindow()
      {
         var methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
         try
         {
            LogFile.LogWarning("ACTIVATING INSTANCE VIA WM_MSG 'App.WM_SHOWME'", false, false);

            // A minimized window is restored to Normal before it is raised; a maximized window is
            // left maximized.
            if (this.WindowState == WindowState.Minimized)
            {
               this.WindowState = WindowState.Normal;
            }
            // Setting Topmost to true and back to its saved value lifts the window above other
            // windows. The previous always-on-top setting is kept.
            bool Topmost = this.Topmost;
            this.Topmost = true;
            this.Topmost = Topmost;

            // Activate and then Focus bring keyboard input to this instance after it is raised.
            this.Activate();
            this.Focus();
         }
         catch (Exception ex)
         {
            var message = "Showing Main Window";
            LogFile.LogError(methodName, message, ex, true, false, false);
         }
      }

      #region WINDOW TRIGGERS

      protected override void OnSourceInitialized(EventArgs e)
      {
         // The base call runs first; the HwndSource for the hook exists only once the window's
         // source is initialized.
         base.OnSourceInitialized(e);

         (PresentationSource.FromVisual(this) as HwndSource).AddHook(WndProc);

         // Placement is applied after the native window exists and before the window is shown to
         // the user.
         WindowPlacement.ApplyPlacement(this);
      }

      private void ClosingTrigger(object sender, CancelEventArgs e)
      {
         // Placement is saved on every closing, and the close is never cancelled here.
         WindowPlacement.SavePlacement(this);
      }
      #endregion WINDOW TRIGGERS

      #region CONTROL TRIGGERS
      /// <summary>
      /// A double-click with Ctrl held on the status bar's UTC time switches expert mode on or
      /// off (kept in the settings file): the expert Data Logger items and settings.
      /// </summary>
      private void TextBlockStatusDateTimeUTC_MouseDown(object sender, MouseButtonEventArgs e)
      {
         // The check needs exactly Ctrl: Ctrl+Shift or Ctrl+Alt with a double-click does nothing,
         // and a single Ctrl-click does nothing.
         if (e.ClickCount == 2 && Keyboard.Modifiers == ModifierKeys.Control)
         {
            Globals.ExpertMode = !Globals.ExpertMode;
            LogFile.LogWarning(string.Format("Expert Mode: {0}", Globals.ExpertMode), false, false);
            // The controls are updated directly here, so this window does not need the
            // ExpertMode_Changed flag used in the Activated handler.
            UpdateExpertModeControls();
         }
      }

      #endregion CONTROL TRIGGERS
   }
}
