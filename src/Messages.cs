/*
 * Shows the operator's error, warning, retry and save-or-discard dialogs, and records each one in
 * the log. Most methods follow one path. They build a message from their arguments under the
 * shared caption Globals.MessageBoxTitle, log the caption and text, show a WPF MessageBox, log the
 * button the operator chose, and return that MessageBoxResult. Most methods set their result
 * before the try, so if logging or the dialog throws, the catch logs the error under the method's
 * own name and the caller gets that starting value as though the operator had picked it. The class
 * holds no state, so its methods can be called in any order. ShowAndLogMessage is the general
 * form, and the one-argument ShowFileDoesNotExist calls it.
 */
using System;
using System.Windows;

namespace FlowInspector3 {
	public static class Messages	{
		#region MISC Messages

		#region UnableToDetect
		/// <summary>
		/// Asks whether to retry after detection found no suitable meter for the requested action.
		/// Yes means retry and No means quit. Ports is shown as the count of COM ports detected,
		/// and the action appears by its enum name.
		/// </summary>
		public static MessageBoxResult ShowAndLogUnableToDetectAnyAGDevice_Retry_YesNo(int Ports, ApplicationMeterActions RequestedMeterAction){
			// Reflection supplies this method's own name, so an error logged from the catch says
			// which dialog failed without a hard-coded string.
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			// Starts as No, so a failure to log or display returns the same answer as the operator
			// choosing Quit.
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			// The third placeholder makes the port count plural when needed: Ports = 1 gives
			// "Detected 1 COM Port.", while 0 or 3 give "Detected 0 COM Ports." and "Detected 3
			// COM Ports.".
			string message = string.Format("Unable to detect AG3000/iMAG4700 for requested operation: {0}.\n\nDetected {1} COM Port{2}.\n\n" +
										   "Ensure the Meter USB/Serial Cable is connected, the Meter has Power, and the Meter LCD is on.\n\n" +
										   "Do you want to Retry (YES) or Quit (NO)?", RequestedMeterAction, Ports, Ports != 1 ? "s" : "");
			try	{
				// The text is logged before the dialog opens, so it reaches the log even when
				// MessageBox.Show throws.
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);

				// Blocks until the operator answers; a YesNo box returns only Yes or No.
				result = MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

				// Reached only after the dialog returns, so a logged selection confirms the
				// message was actually displayed.
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				// The error entry carries the whole message and caption, keeping a record of what
				// the operator should have seen.
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Reports that a device answered while searching for DeviceType but gave an invalid type
		/// ID, and says the meter must be factory reset. The box is OK-only, so No comes back only
		/// when logging or display failed.
		/// </summary>
		public static MessageBoxResult ShowDeviceRequiresFactoryResetMeterTypeInvalid(DeviceTypes DeviceType, string FoundIDType, byte[] FoundIDSourceBytes, string COMPort){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			// The device description is looked up before the try, so an exception from
			// GetLongDescriptionForDevice reaches the caller instead of being logged here.
			string message = "Error Searching for Meter Type '" + Utilities.GetLongDescriptionForDevice(DeviceType) +
											"'\n\nMeter responded on Port '" + COMPort + "', Meter Type of detected device is Invalid:\n\t";
			try	{
				//If the FoundIDSourceBytes do not convert cleanly, this is the failure case
				if(Utilities.ByteArrayToString_RemoveUnprintableASCIICharacters(FoundIDSourceBytes).Length != FoundIDSourceBytes.Length)	{
					// The raw bytes are shown in hex because their text form would have dropped
					// characters.
					message += "Meter Type, Source Bytes: " + Utilities.ByteArrayToHexForDisplay(FoundIDSourceBytes) + "\n\n";
					message += "This Meter must be Factory Reset to continue.";
				}	else {
					// Every byte was printable, so the caller's FoundIDType text is shown instead
					// of a hex dump.
					message += "Meter Type: " + FoundIDType + "\n\n";
					message += "This Meter must be Factory Reset to continue.";
				}

				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}
		#endregion

		#region File Selected Errors
		/// <summary>
		/// Tells the operator the chosen file cannot be used and puts its full path on its own
		/// line.
		/// </summary>
		public static MessageBoxResult ShowUnknownFileSelected(string FileSelected){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			string message = "Invalid file selected, cannot continue.\n\n";
			message += "File:\n" + FileSelected;
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				// Unlike most catches here, this entry names the file instead of repeating the
				// whole message.
				LogFile.LogError(ModuleMethodName, "Error Displaying message indicating invalid File Selected: '" + FileSelected + "', Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Shown when the recent-files list is empty; it takes no arguments, so the text never
		/// varies.
		/// </summary>
		public static MessageBoxResult ShowMessageNoRecentFiles(){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			string message = "There are NO Recent Files to Display.";
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying message indicating Recent Files list is empty: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}
		#endregion

		#region Errors Detecting Devices
		/// <summary>
		/// Reports that detection found no COM ports at all; the text is fixed.
		/// </summary>
		public static MessageBoxResult ShowAndLogMessageNoCOMPortsAvailable(string Caller){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			string message = "Error: Flow Inspector 3 is attempting to detect a Meter/DataLogger as requested, however there are NO COM Ports currently available.";
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Reports that the port named for the EOL process is not available. EOLCOMPort appears
		/// twice, so "COM7" gives "...requested on 'COM7', however the Port 'COM7' is not currently
		/// available.".
		/// </summary>
		public static MessageBoxResult ShowAndLogMessageEOLProcessCOMPortNotFound(string Caller, string EOLCOMPort){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			string message = "Error: Flow Inspector 3 is attempting to detect the Meter/DataLogger for the EOL Process as requested on '" + EOLCOMPort + "', however the Port '" + EOLCOMPort + "' is not currently available.";
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

                LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Reports an EOL datalogger type that was not recognised and lists the accepted type codes
		/// in the body, one per line, beside the caller's value.
		/// </summary>
		public static MessageBoxResult ShowAndLogMessageEOLProcessDataloggerTypeInvalid(string Caller, string EOLDataloggerType){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			string message = "Error: Flow Inspector 3 is attempting to detect the Meter/DataLogger of Type '" + EOLDataloggerType + "' and the specified Type is Invalid.\n\n" +
				"Valid EOL Datalogger Types are:\n" +
				" AG     AG90/AG3000 without RTC\n" +
				" AGRTC  AG90/AG3000 with RTC\n" +
				" FTRTC  FT43/440/450 with RTC";
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
				
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Reports that the results file could not be created in the given folder. The folder and
		/// file each get their own block under a heading line, which keeps long paths readable.
		/// </summary>
		public static MessageBoxResult ShowAndLogMessageEOLProcessResultsFolderNotValid(string Caller, string EOLResultsFolder, string EOLResultsFile){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			string message = "Error: Flow Inspector 3 is unable to Create the Results File as directed; the Directory is Invalid or Additional Permissions are Required.\n\n" + "Results Directory:\n" + EOLResultsFolder + "\n\n" + "Results File:\n" + EOLResultsFile;
			
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Reports that an existing EOL results file could not be removed before testing, and shows
		/// the file's path.
		/// </summary>
		public static MessageBoxResult ShowAndLogMessageEOLProcessResultsFileExistsCannotDelete(string Caller, string EOLResultsFile){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			string message = "Error: Flow Inspector 3 is unable to Delete the EOL Process Results File before Testing.\n\n" +
				"Results File:\n" + EOLResultsFile;

			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
				
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}

			return result;
		}

		/// <summary>
		/// Reports that a new EOL results file could not be created, and shows the path it was
		/// meant to have.
		/// </summary>
		public static MessageBoxResult ShowAndLogMessageEOLProcessResultsFile_CannotCreateNew(string Caller, string EOLResultsFile){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			string message = "Error: Flow Inspector 3 is unable to Create the EOL Process Results File as Directed.\n\n" +
				"Results File:\n" + EOLResultsFile;
			
				try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Reports that the calling function does not handle this device and action pair. Caller is
		/// printed with "()" after it, so passing "ReadLog" shows "'ReadLog()' Function".
		/// </summary>
		public static MessageBoxResult ShowAndLogMessageDeviceActionNotImplemented(string Caller, DeviceTypes Device, ApplicationMeterActions Action){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			string message = string.Format("Error: The '{0}()' Function does not support the selected Device for the requested Operation.\n\nRequired Device: {1}.\n\nRequired Operation: {2}.", Caller, Device, Action);
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Like the device-action message but without an operation; Caller and Device fill the two
		/// placeholders.
		/// </summary>
		public static MessageBoxResult ShowAndLogMessageFunctionDeviceNotImplemented(string Caller, DeviceTypes Device){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			string caption = Globals.MessageBoxTitle;
			string message = string.Format("Error: The '{0}()' Function does not support the selected Device.\n\nRequired Device{1}.", Caller, Device);
			
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Retry prompt after detection of Device failed. saPorts, when given, is listed on a new
		/// line under the port count.
		/// </summary>
		public static MessageBoxResult ShowAndLogUnableToDetectDevice_Retry_YesNo(DeviceTypes Device, int Ports, string[] saPorts){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;
			// Null leaves the text unchanged; otherwise the names are joined with commas after a
			// line break. Example: {"COM3","COM4"} gives "\nCOM3, COM4", so "Detected 2 COM
			// Ports." is followed by "COM3, COM4". An empty array adds only the line break.
			string PortsRejected = (saPorts != null) ? "\n" + string.Join(", ", saPorts) : "";

			string caption = Globals.MessageBoxTitle;
			// Placeholder {3} comes after the period so the list starts on its own line. This
			// formatting runs before the try, so an exception from the description lookup reaches
			// the caller.
			string message = string.Format("Unable to detect {0}.\n\nDetected {1} COM Port{2}.{3}\n\n" +
										   "Ensure the Meter USB/Serial Cable is connected, the Meter has Power, and the Meter LCD is on.\n\n" +
										   "Do you want to Retry (YES) or Quit (NO)?", Utilities.GetLongDescriptionForDevice(Device), Ports, Ports != 1 ? "s" : "", PortsRejected);

			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
				
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// EOL version of the retry prompt. It also names the port set for the EOL process and asks
		/// the operator to check that the meter is the right type.
		/// </summary>
		public static MessageBoxResult ShowAndLogUnableToDetectEOLProcessDevice_Retry_YesNo(DeviceTypes Device, int Ports, string[] saPortsDetected, string EOLPort){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;
			// The punctuation after the count depends on whether a list follows. Null gives ".\n",
			// so "Detected 1 COM Port." ends the line. {"COM3","COM4"} gives ":\nCOM3, COM4\n", so
			// the count ends with a colon and the list fills the next line.
			string PortsRejected = (saPortsDetected != null) ? ":\n" + string.Join(", ", saPortsDetected) + "\n" : ".\n";
			// Always appended after the list text. Its trailing newline plus the format's two
			// newlines put space before the instructions.
			string PortEOL = "EOL Process COM Port: " + EOLPort + "\n";

			string caption = Globals.MessageBoxTitle;
			string message = string.Format("Unable to detect {0}.\n\nDetected {1} COM Port{2}{3}\n\n" +
										   "Ensure the Meter USB/Serial Cable is connected, the Meter has Power, the Meter is of the correct Type, and the Meter LCD is on.\n\n" +
										   "Do you want to Retry (YES) or Quit (NO)?", Utilities.GetLongDescriptionForDevice(Device), Ports, Ports != 1 ? "s" : "", PortsRejected + PortEOL);

			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
				
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}


		/// <summary>
		/// Retry prompt for when ports could not be opened during detection. PortErrors counts the
		/// ports where access was denied and Ports counts those tested, and each gets its own
		/// plural ending.
		/// </summary>
		public static MessageBoxResult ShowAndLogPortErrorsDetectingDevice_Retry_YesNo(DeviceTypes Device, int Ports, int PortErrors){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;
			
			string caption = Globals.MessageBoxTitle;
			// Example: PortErrors = 1 and Ports = 4 read "Access Was Denied to 1 COM Port while
			// testing 4 COM Ports.". The two counts are formatted separately, and nothing here
			// checks PortErrors against Ports.
			string message = string.Format("Unable to detect {0}.\n\nAccess Was Denied to {1} COM Port{2} while testing {3} COM Port{4}.\n\n" +
										   "Ensure the Meter USB/Serial Cable is connected, the Meter has Power, and the Meter LCD is on.\n\n" +
										   "Do you want to Retry (YES) or Quit (NO)?", Utilities.GetLongDescriptionForDevice(Device), PortErrors, PortErrors != 1 ? "s" : "", Ports, Ports != 1 ? "s" : "");
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Retry prompt after every RTC update attempt failed. MaxRTCUpdateAttempts is printed as
		/// the number of attempts made, and FTFirmwareVersionASCII is shown in quotes as given.
		/// </summary>
		public static MessageBoxResult ShowAndLogErrorUpdatingRTCSettings_Retry_YesNo(DeviceTypes Device, string COMPort, int MaxRTCUpdateAttempts, string FTFirmwareVersionASCII){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;
			
			string caption = Globals.MessageBoxTitle;
			// The placeholders are filled in argument order, not reading order: {1} is the COM
			// port, {2} the firmware text and {3} the attempt count.
			string message = string.Format("Errors occurred updating the RTC Settings in the {0} on {1}; it is running Firmware Version '{2}'.\n\n{3} attempts were made and all failed.\n\n" +
										   "If you continue to see this message it is an indication that there is a hardware problem with the RTC Board in your Meter/DataLogger.\n\n" +
										   "Ensure the Meter USB/Serial Cable is connected, the Meter has Power, and the Meter LCD is on.\n\n" +
										   "Do you want to Retry (YES) or Quit (NO)?", Utilities.GetLongDescriptionForDevice(Device), COMPort, FTFirmwareVersionASCII, MaxRTCUpdateAttempts);
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}
		
		/// <summary>
		/// Warns that FoundCOMPort could not be opened for a command to Device. The method returns
		/// nothing, so the operator's OK is only logged.
		/// </summary>
		public static void ShowAndLogUnableToOpenPortForDevice(string FoundCOMPort, DeviceTypes Device){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			// Kept only for the selection log entry.
			MessageBoxResult result = MessageBoxResult.OK;
			
			try	{
				string sTitle = Globals.MessageBoxTitle;
				// Device is formatted by its enum name, and two Environment.NewLine values leave a
				// blank line before the advice sentence.
				string sMsgOpenPort = string.Format("Unable to Open COM Port '{0}' for the requested {1} command.", FoundCOMPort, Device) + Environment.NewLine + Environment.NewLine;
				sMsgOpenPort += "Make sure both Device/Cable is securely connected and the COM Port is not in use.";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMsgOpenPort, true, false);
				result = MessageBox.Show(sMsgOpenPort, sTitle, MessageBoxButton.OK, MessageBoxImage.Warning);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				// The message text is local to the try, so the catch builds a short description
				// from the arguments instead.
				string sLargeMessage = string.Format("Error Showing COM Port {0} Cannot Be Opened for Device '{1}'", FoundCOMPort, Device);
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
		}
		#endregion
		#endregion

		#region RTC Setup Messages
		/// <summary>
		/// Asks for confirmation before an RTC reset that makes existing logged data invalid; Yes
		/// confirms the reset.
		/// </summary>
		public static MessageBoxResult ShowWarningRTCSetupInvalidatesData_YesNo(){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			// Starts as No, so a failed prompt returns the same answer as declining the reset.
			MessageBoxResult result = MessageBoxResult.No;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "Sending the Commands necessary to Reset the RTC Clock and all peripheral registers will invalidate any and all data collected.\n\n";
				sMessage += "An RTC Reset does not erase data, but it does render all existing DataLogger data invalid.\n\n";
				sMessage += "You must use the Setup Datalogger function to correctly configure the DataLogger if you continue.\n\n";
				sMessage += "Do you wish to Reset the RTC in the DataLogger?\n\n";
				sMessage += "Select YES to Reset the RTC, or NO to Cancel.";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Prompting to Reset the RTC";
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}
		#endregion

		#region Crypto Operation Prompts
		/// <summary>
		/// Asks whether to overwrite an output file that a crypto operation would create. Operation
		/// names the process in both the prompt and the error entry.
		/// </summary>
		public static MessageBoxResult PromptToReplaceCryptoOperationOutputFile_YesNo(string Operation, string FileToCreate){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			// A failure returns No, the same answer as declining to replace the existing file.
			MessageBoxResult result = MessageBoxResult.No;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "The file to be created by the " + Operation + " process already exists:\n\n" + FileToCreate + "\n\n";
				sMessage += "Do you want to replace the existing file?\n\n";
				sMessage += "Select YES to replace the existing output file, or NO to cancel.";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Prompting to Replace " + Operation + " File '"+ FileToCreate + "'";
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}
		#endregion


		#region Prompt to Reset all Settings to Defaults
		/// <summary>
		/// Confirms loading default values for every setting. The No returned on failure matches
		/// the operator choosing Cancel.
		/// </summary>
		public static MessageBoxResult PromptToResetAllSettingsToDefaultValues_YesNo(){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "The following actions will set all Flow Inspector Settings to the Default Value.\n\n";
				sMessage += "Are you sure you want to load the Default Value for all Settings (YES) or Cancel (NO)?";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Prompting to Load Defaults for All Settings";
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}
		#endregion

		#region Unable to Complete DeviceCommand
		/// <summary>
		/// Retry prompt when a serial command could not be completed. cmd must be non-null, because
		/// both the message and the catch read its DeviceType and Command.
		/// </summary>
		public static MessageBoxResult ShowAndLogUnableToCompleteDeviceCommandRetry_YesNo(SerialCommand cmd){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				// Two Environment.NewLine values leave a blank line between the failure line and
				// the question.
				string sMessage = string.Format("Unable to Complete {0} Command '{1}'..", cmd.DeviceType, cmd.Command) + Environment.NewLine + Environment.NewLine;
				sMessage += "Do you want to Retry (YES) or Quit (NO)?";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = string.Format("Error Showing {0} Command '{1}' can not be completed.", cmd.DeviceType, cmd.Command);
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}
		#endregion

		#region File Management (Delete, Replace, etc)
		/// <summary>
		/// Retry prompt when File cannot be replaced because another process holds it. Yes asks the
		/// caller to try again and No to give up, which is also what a failure returns.
		/// </summary>
		public static MessageBoxResult ShowTargetFileInUseAndCannotReplaceRetry_YesNo(string File){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "Error Replacing File: " + Environment.NewLine + Environment.NewLine + File + Environment.NewLine + Environment.NewLine;
				sMessage += "It is being used by another process and cannot be replaced." + Environment.NewLine + Environment.NewLine;
				sMessage += "Please close the file and confirm that all Programs using the file are also closed." + Environment.NewLine + Environment.NewLine;
				sMessage += "Do you want to Retry (YES) or Quit (NO)?";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
				
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Showing File Cannot Be Replaced '" + File + "'";
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}
		
		/// <summary>
		/// Delete version of the replace prompt, with the same layout and the same No returned on
		/// failure; only the verb and the log text differ.
		/// </summary>
		public static MessageBoxResult ShowFileInUseAndCannotDeleteRetry_YesNo(string sFile){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "Error Deleting File: " + Environment.NewLine + Environment.NewLine + sFile + Environment.NewLine + Environment.NewLine;
				sMessage += "It is being used by another process and cannot be deleted." + Environment.NewLine + Environment.NewLine;
				sMessage += "Please CLOSE the file and confirm that all Programs using the file are also closed." + Environment.NewLine + Environment.NewLine;
				sMessage += "Do you want to Retry (YES) or Quit (NO)?";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
				
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Showing File Cannot Be Deleted '" + sFile + "'";
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}
		#endregion


		#region DLF/N Exports
		/// <summary>
		/// Tells the operator an export failed and points them to the log. FileDesc names the
		/// export kind twice, so "DLF" gives "DLF Export Failed".
		/// </summary>
		public static MessageBoxResult ShowMessageDLF_N_ExportFailed_OkOnly(string FileDesc, string Filename){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			// Starts as OK, the only button shown, so the caller gets the same value whether or
			// not the dialog appeared.
			MessageBoxResult result = MessageBoxResult.OK;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = FileDesc + " Export Failed\n\n" + "One or more errors ocurred while Exporting " + FileDesc + " file:\n\n" + Filename + "\n\n";
				sMessage += "Review the log file for more details";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Showing Message about Failure to Export File: "+ Filename;
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}
		
		
		/// <summary>
		/// Asks how to handle an export target that already exists: Yes overwrites, No increments
		/// the file name and Cancel quits.
		/// </summary>
		public static MessageBoxResult ShowMessageExportFileExists_OverwriteIncrementCancel(string Filename){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			// If the dialog throws, the caller receives Cancel, so nothing is overwritten.
			MessageBoxResult result = MessageBoxResult.Cancel;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "Error Exporting file, the file already exists: \n\n" + Filename + "\n\n";
				sMessage += "Do you want to Overwrite the Existing File (YES), Increment the FileName (NO), or Quit (CANCEL)?";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Prompting to Increment/Cancel/Overwrite Saving Existing File: "+ Filename;
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}
		#endregion


		#region Before Closing Unsaved
		/// <summary>
		/// Asks whether to save changed application settings: Yes saves, No discards and Cancel
		/// stops.
		/// </summary>
		public static MessageBoxResult PromptSaveUnsavedSettings_YesNoCancel(){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			// Starts as Yes, so a failed prompt returns the Save answer rather than Discard or
			// Cancel.
			MessageBoxResult result = MessageBoxResult.Yes;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "One or more Application Settings have been changed and these changes have not been saved." + Environment.NewLine + Environment.NewLine;
				sMessage += "Do you want to Save Changes (YES), Discard Changes (NO), or Cancel (CANCEL)?";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Prompting to Save Option Changes Before Cancelling";
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}

		/// <summary>
		/// Offers to download an available update in the default browser. VersionText is shown
		/// right after a "v" prefix, so text that already begins with "v" would show it twice.
		/// </summary>
		public static MessageBoxResult PromptLaunchBrowserToDownload_YesNo(string VersionText){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			// The fallback is No, so a failed dialog never closes the program for a download.
			MessageBoxResult result = MessageBoxResult.No;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "An Application Update is Available: v" + VersionText + ".\n\nThe default browser will be used to download the update, it will be launched if necessary.\n\nDo you want to download the application update?";
				sMessage += "\n\nIf you continue 'Flow Inspector 3' will Close: \n1. Locate the Download in your Browser/File Explorer,\n2. Extract the ZIP file, and\n3. Run the Installer (MSI)";
				sMessage += "\n\nSelect (YES) to Close this Program and Download the File, or Select (NO) to Cancel.";				
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Prompting to Launch Browser to Download File";
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}

		/// <summary>
		/// RTC version of the settings prompt, where Save means sending the RTC settings to the
		/// meter; it also starts as Yes.
		/// </summary>
		public static MessageBoxResult PromptSaveUnsavedRTCSettings_YesNoCancel(){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.Yes;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "One or more RTC Settings been changed and these changes have not been sent to the Meter." + Environment.NewLine + Environment.NewLine;
				sMessage += "Do you want to Save these RTC Settings to the Meter (YES), Discard Changes (NO), or Cancel (CANCEL)?";

				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Prompting to Save Meter Datalogger RTC Settings Before Cancelling";
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}
		
		/// <summary>
		/// Two-button prompt for datalogger settings, without Cancel, so the operator must choose
		/// between sending and discarding; a failure returns Yes.
		/// </summary>
		public static MessageBoxResult PromptSaveUnsavedSetupFTSettings_YesNo(){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.Yes;

			try	{
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "One or more Meter Datalogger Settings been changed and these changes have not been sent to the Meter." + Environment.NewLine + Environment.NewLine;
				sMessage += "Do you want to Save these Settings to the Meter (YES), or Discard Changes (NO)?";

				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				string sLargeMessage = "Error Prompting to Save Meter Datalogger Settings Before Cancelling";
				LogFile.LogError(ModuleMethodName, sLargeMessage, ex, false, false, true);
			}
			
			return result;
		}
		#endregion


		#region After Setup Meter DataLogger
		/// <summary>
		/// Announces a completed meter setup. MeterType names the meter when it is not empty;
		/// otherwise the device's long description is used.
		/// </summary>
		public static MessageBoxResult DisplayMessageMeterSetupSuccessful(DeviceTypes DeviceType, string MeterType){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.OK;

			try {
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = MeterType + " Setup successful, Data Logger has started.";
				// An empty MeterType replaces the whole message, so "" gives the device
				// description followed by "Setup Successful, Data Logger has started.". A null
				// MeterType throws at the length check inside the try, so the catch logs it and OK
				// is returned without a dialog.
				if(MeterType.Length == 0) sMessage = Utilities.GetLongDescriptionForDevice(DeviceType) + " Setup Successful, Data Logger has started.";
				
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				// This LogError overload takes no message text, so only the method name and the
				// exception are recorded.
				LogFile.LogError(ModuleMethodName, ex, false, false, true);
			}
			
			return result;
		}

		/// <summary>
		/// Fixed notice that the day report does not apply when the cycle duration exceeds one day;
		/// it takes no arguments.
		/// </summary>
		public static MessageBoxResult DisplayMessageDayReportInvalidForLargeCycleTime(){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.OK;

			try {
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = "Day Report Error; the Cycle Duration is Greater Than 1 Day and the Day Report is not Valid.";
				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				LogFile.LogError(ModuleMethodName, ex, false, false, true);
			}
			
			return result;
		}
		
		/// <summary>
		/// Shows the fields that failed to save, passed ready-formatted in Failures, between blank
		/// lines, and says the setup screen will follow.
		/// </summary>
		public static MessageBoxResult DisplayMessageMeterSetupFailed(DeviceTypes DeviceType, string Failures, string MeterType){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.OK;

			try {
				string sTitle = Globals.MessageBoxTitle;
				string sMessage = MeterType + " Setup Error; the following fields were not saved correctly:\n\n" + Failures + "\n\nThe Data Logger Setup screen will be displayed.";
				// Same fallback as the success message: an empty MeterType switches to the device
				// description, and both versions keep Failures and the closing sentence.
				if(MeterType.Length == 0)
					sMessage = Utilities.GetLongDescriptionForDevice(DeviceType) + " Setup Error; the following fields were not saved correctly:\n\n" + Failures + "\n\nThe Data Logger Setup screen will be displayed.";

				LogFile.LogInfo("Title:" + sTitle + ", Message:" + sMessage, true, false);
				result = MessageBox.Show(sMessage, sTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex) {
				LogFile.LogError(ModuleMethodName, ex, false, false, true);
			}
			
			return result;
		}
		#endregion

		#region File does not exist
		/// <summary>
		/// Passes the text to ShowAndLogMessage with OK and Warning, so the caption and logging
		/// come from there; the operator's answer is dropped because this method is void.
		/// </summary>
		public static void ShowFileDoesNotExist(string file){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			
			// ShowAndLogMessage catches its own dialog and logging errors, so this outer catch
			// handles only what escapes that call.
			try	{
				ShowAndLogMessage("The selected file does not exist; it may been moved or deleted.\n\nFile:\n" + file, MessageBoxButton.OK, MessageBoxImage.Warning);
			}	catch(Exception ex) {
				LogFile.LogError(ModuleMethodName, ex, false, false, false);
			}
		}

		/// <summary>
		/// Overload where the caller supplies the caption, buttons and icon. Unlike
		/// ShowAndLogMessage, it writes nothing to the log when the dialog succeeds.
		/// </summary>
		public static MessageBoxResult ShowFileDoesNotExist(string file, string head, MessageBoxButton btns, MessageBoxImage img){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			
			try	{
				if(btns == MessageBoxButton.OK)	{
					// With OK buttons the operator's answer is returned as is.
					return MessageBox.Show("Error: File '" + file + "' does not exist.", head, btns, img);
				}	else {
					MessageBox.Show("Error: Implement '" + btns.ToString() + "' for File '" + file + "' which does not exist.", head, btns, img);
					return MessageBoxResult.Cancel;
				}
			}	catch(Exception ex) {
				string sLargeMsg = "Error Warning File Does Not Exist: " + file;
				LogFile.LogError(ModuleMethodName, sLargeMsg, ex, false, false, false);
				// Failures return Cancel, which an OK-only box cannot return, so the caller can
				// tell a failed dialog from an acknowledged one.
				return MessageBoxResult.Cancel;
			}
		}
		#endregion

		#region Folder Does Not Exist
		/// <summary>
		/// Same shape as the caller-captioned ShowFileDoesNotExist, but the text says the folder is
		/// missing. The argument is still the file path, not the folder.
		/// </summary>
		public static MessageBoxResult ShowFolderDoesNotExist(string file, string head, MessageBoxButton btns, MessageBoxImage img){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			
			try	{
				if(btns == MessageBoxButton.OK)	{
					return MessageBox.Show("Error: Folder for File '" + file + "' does not exist.", head, btns, img);
				}	else {
					MessageBox.Show("Error: Implement '" + btns.ToString() + "' for Folder for File '" + file + "' which does not exist.", head, btns, img);
					return MessageBoxResult.Cancel;
				}
			}	catch(Exception ex) {
				string sLargeMsg = "Error Warning Folder Does Not Exist: " + file;
				LogFile.LogError(ModuleMethodName, sLargeMsg, ex, false, false, false);
				return MessageBoxResult.Cancel;
			}
		}
		#endregion


		#region Device Can Only Accept XX RTC Updates before Battery Replacement
		/// <summary>
		/// Reports an RTC battery status that the caller could not handle. The device and the
		/// status both appear by their enum names.
		/// </summary>
		public static MessageBoxResult ShowAndLogMessageRTCBatteryStatusUnhandled(string Caller, DeviceTypes DeviceType, FTRTCBatteryStatus RTCBatteryStatus){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			// OK-only box, so No is returned only when logging or display failed.
			MessageBoxResult result = MessageBoxResult.No;
			
			string caption = Globals.MessageBoxTitle;
			string message = string.Format("Error: Flow Inspector 3 has recieved an unhandled/invalid RTC Battery Status from Device '{0}':\n\nRTC Battery Status Returned: '{1}'.", DeviceType, RTCBatteryStatus);
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}

		/// <summary>
		/// Warns that the datalogger's RTC battery should be replaced and echoes the status value
		/// that prompted the warning; a failure also returns No.
		/// </summary>
		public static MessageBoxResult ShowAndLogMessageRTCBatteryStatusWarning(string Caller, DeviceTypes DeviceType, FTRTCBatteryStatus RTCBatteryStatus){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			MessageBoxResult result = MessageBoxResult.No;
			
			string caption = Globals.MessageBoxTitle;
			string message = string.Format("Error: Flow Inspector 3 has detected that the RTC Battery in the Datalogger for Device '{0}' should be Replaced:\n\nRTC Battery Status Returned: '{1}'.", DeviceType, RTCBatteryStatus);
			
			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
				
				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}
		#endregion
		

		/// <summary>
		/// General helper that logs the message under the shared caption, shows it with the
		/// requested buttons and icon (OK and Information by default) and returns the operator's
		/// choice.
		/// </summary>
		public static MessageBoxResult ShowAndLogMessage(string message, MessageBoxButton btns = MessageBoxButton.OK, MessageBoxImage img = MessageBoxImage.Information){
			string ModuleMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			// Starts as Cancel, so a failure looks like the operator backing out, whatever buttons
			// were requested.
			MessageBoxResult result = MessageBoxResult.Cancel;
			string caption = Globals.MessageBoxTitle;

			try	{
				LogFile.LogInfo("Title:" + caption + ", Message:" + message, true, false);
				result = MessageBox.Show(message, caption, btns, img);

				LogFile.LogInfo(string.Format("Operator Selected: {0}", result), true, false);
			}	catch(Exception ex)	{
				LogFile.LogError(ModuleMethodName, "Error Displaying and Logging Message: " + message + ", Title: " + caption, ex, false, false, false);
			}
			
			return result;
		}
	}
}
