/*
 * Shows a dialog that compares the PC clock with the meter's real time clock status, battery
 * state, firmware version, RTC interval and COM port. All of these are read from status objects
 * already stored in Globals. Save asks for confirmation and closes with CloseResult set to Yes;
 * Cancel closes with Cancel. Button clicks and command bindings have separate handlers, but both
 * lead to the same DoSave and DoCancel.
 */
using System;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Security.Cryptography;

namespace FlowInspector3
{
    /// <summary>
    /// Interaction logic for RTCSetup.xaml
    /// </summary>
    public partial class RTCSetup : Window
    {
        /// <summary>
        /// Starts as Cancel, so closing from the title bar reads as a cancel; only a confirmed
        /// DoSave sets Yes.
        /// </summary>
        public MessageBoxResult CloseResult { get; private set; } = MessageBoxResult.Cancel;

        /// <summary>
        /// Chooses which remembered COM port DisplayDefaults shows.
        /// </summary>
        DeviceTypes DeviceType;

        public RTCSetup(DeviceTypes DeviceType)
        {
            // Stored before DisplayDefaults runs, because DisplayDefaults branches on it.
            this.DeviceType = DeviceType;

            InitializeComponent();
            Title = Globals.RTCSetupWindowTitle;
            // DisplayDefaults reads Globals.FTRTCStatusObject_ReadFromDevice and
            // FTFirmwareVersionObject_ReadFromDevice without null checks, so both must be set
            // before this window is built.
            DisplayDefaults();
        }
        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            Utilities.OutputFunction(System.Reflection.MethodBase.GetCurrentMethod().Name);
            DoSave();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Utilities.OutputFunction(System.Reflection.MethodBase.GetCurrentMethod().Name);
            DoCancel();
        }

        private void DisplayDefaults()
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            TextBlock_Warning.Text = "WARNING:\n\nUpdating the Meter Real Time Clock (RTC) will invalidate all previously recorded Flow and Event Data.  The RTC Update should only be done when required.\n\nFollowing the RTC Update it is advisable to set New Meter Settings for the Data Logger.";
            // When the RTC needs setup, its times mean nothing, so the current PC clock and the
            // raw status bytes in hex are shown. Otherwise the PC times captured when the status
            // was requested are shown, so PC and RTC values refer to the same moment.
            if (Globals.FTRTCStatusObject_ReadFromDevice.RTCRequiresSetup)
            {
                Label_PCTimeLocal.Content = System.DateTime.Now.ToString();
                Label_PCTimeUTC.Content = System.DateTime.UtcNow.ToString();

                Label_RTCLocal.Content = "";
                Label_RTCUTC.Content = "RTC REQUIRES SETUP!";
                Label_RTCError.Content = "RTC STATUS: " + Utilities.ByteArrayToHexForDisplay(Globals.FTRTCStatusObject_ReadFromDevice.raw);
                TextBlockRTCBatteryUnderscoreSafe.Text = "UNKNOWN";
            }
            else
            {
                Label_PCTimeLocal.Content = String.Format("{0}", Globals.FTRTCStatusObject_ReadFromDevice.RTCStatusRequestedAtLocal);
                Label_PCTimeUTC.Content = String.Format("{0}", Globals.FTRTCStatusObject_ReadFromDevice.RTCStatusRequestedAtUTC);

                Label_RTCLocal.Content = String.Format("{0}", Globals.FTRTCStatusObject_ReadFromDevice.RTCLocalFromUTC);
                Label_RTCUTC.Content = String.Format("{0}", Globals.FTRTCStatusObject_ReadFromDevice.RTCUTCConverted);
                Label_RTCError.Content = String.Format("{0}", Globals.FTRTCStatusObject_ReadFromDevice.RTC_UTC_Difference);
                TextBlockRTCBatteryUnderscoreSafe.Text = String.Format("{0}", Globals.FTRTCStatusObject_ReadFromDevice.RTCBatteryStatus);
                
            }
            TextBlockFirmwareVersionUnderscoreSafe.Text = Globals.FTFirmwareVersionObject_ReadFromDevice.FirmwareVersionASCII;


            // With no interval object read, 24 is displayed, and SetBackgrounds marks that border
            // as changed.
            if (Globals.FTRTCIntervalObject_ReadFromDevice == null)
            {
                Label_RTCInterval.Content = 24;
            }
            else 
                Label_RTCInterval.Content = Globals.FTRTCIntervalObject_ReadFromDevice.RTCInterval;

            // Only FT_DATA and AG_NEW_DATA have a remembered port; any other type shows a
            // not-implemented message and leaves the label untouched.
            if (DeviceType == DeviceTypes.FT_DATA)
            {
                Label_COMPort.Content = Globals.LastCOMPort_FT_Data ?? "";
            }
            else if (DeviceType == DeviceTypes.AG_NEW_DATA)
            {
                Label_COMPort.Content = Globals.LastCOMPort_AG_V3_Data ?? "";
            }
            else
            {
                Messages.ShowAndLogMessageFunctionDeviceNotImplemented(methodName, DeviceType);
            }

            // Runs last because it colours borders from the same global status objects.
            SetBackgrounds();
        }

        /// <summary>
        /// Resets the plain borders to the unchanged look. The RTC UTC border gets a status colour
        /// only when setup is required. Battery and variance colours are always derived from the
        /// status object.
        /// </summary>
        private void SetBackgrounds()
        {
            Utilities.UpdateChangedBorderBorder(Border_PCTimeLocal, false);
            Utilities.UpdateChangedBorderBorder(Border_PCTimeUTC, false);
            Utilities.UpdateChangedBorderBorder(Border_COMPort, false);
            Utilities.UpdateChangedBorderBorder(Border_FirmwareVersion, false);
            Utilities.UpdateChangedBorderBorder(Border_RTCLocal, false);
            if (Globals.FTRTCStatusObject_ReadFromDevice.RTCRequiresSetup)
                Border_RTCUTC.Background = Utilities.GetRTCUTCBackgroundColor(Globals.FTRTCStatusObject_ReadFromDevice);
            else 
                Utilities.UpdateChangedBorderBorder(Border_RTCUTC, false);

            Border_RTCBatteryStatus.Background = Utilities.GetRTCBatteryStatusBackgroundColor(Globals.FTRTCStatusObject_ReadFromDevice);
            Border_RTCError.Background = Utilities.GetRTCVarianceBackgroundColor(Globals.FTRTCStatusObject_ReadFromDevice);

            // The changed marker here flags that the interval shown is the default 24 and not a
            // value read from the device.
            if (Globals.FTRTCIntervalObject_ReadFromDevice == null)
            {
                Utilities.UpdateChangedBorderBorder(Border_RTCInterval, true);
                return; 
            }
            else
            {
                Utilities.UpdateChangedBorderBorder(Border_RTCInterval, false);
            }
        }

        /// <summary>
        /// Overloads taking ExecutedRoutedEventArgs serve the command bindings; they do the same
        /// work as the Click handlers above.
        /// </summary>
        private void ButtonSave_Click(object sender, ExecutedRoutedEventArgs e)
        {
            Utilities.OutputFunction(System.Reflection.MethodBase.GetCurrentMethod().Name);
            DoSave();
        }

        private void ButtonCancel_Click(object sender, ExecutedRoutedEventArgs e)
        {
            Utilities.OutputFunction(System.Reflection.MethodBase.GetCurrentMethod().Name);
            DoCancel();
        }
        private void DoCancel()
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(methodName);
            try
            {
                // Set explicitly before closing, so the caller sees Cancel on this path.
                CloseResult = MessageBoxResult.Cancel;
                Close();
            }
            catch (Exception ex) { LogFile.LogError(methodName, ex, false, false, false); return; }
        }

        private void DoSave()
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(methodName);
            try
            {
                // Checking the button state keeps a command-bound call subject to the same
                // disabled state as the button itself.
                if (ButtonSave.IsEnabled == false)
                {
                    LogFile.LogWarning(methodName, "Save() is disabled, cannot UpdateRTC.", false, false);
                    return;
                }
                // If the user answers No, the window stays open and CloseResult keeps its previous
                // value.
                if (Messages.ShowWarningRTCSetupInvalidatesData_YesNo() == MessageBoxResult.Yes)
                {
                    CloseResult = MessageBoxResult.Yes;
                    Close();
                }
            }
            catch (Exception ex) { LogFile.LogError(methodName, ex, false, false, false); return; }
        }
    }

}
