/*
 * Describes one serial command for a device: the command, port, firmware version, the bytes sent
 * and the full response. It also holds the forced delays before and after the command. The delay
 * before is looked up once in the constructor. The delay after is looked up again on every read,
 * so changing DeviceType or Command later changes only the delay after.
 */
using Xceed.Wpf.Toolkit;

using System;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Security.Cryptography;

/*

/// Class for storing specific data for a sent command (pre and post delays for this device). 

 */

namespace FlowInspector3
{
    public class SerialCommand
    {
        public DeviceTypes DeviceType { get; set; }
        public DeviceCommands Command { get; set; }
        public String COMPort { get; set; }
        public String FirmwareVersion { get; set; }
        public Byte[] TxCommand { get; set; }
        public Byte[] FullResponse { get; set; }
        public int PreCommandDelayForDevice_ms { get; private set; }
        /// <summary>
        /// Recomputed on each access from the current DeviceType and Command.
        /// </summary>
        public int PostCommandDelayForDeviceCommand_ms { get { return Utilities.GetForcedDelayAfterCommandForDevice_ms(DeviceType, Command); } }

        public SerialCommand(DeviceTypes DeviceType, DeviceCommands Command)
        {
            this.DeviceType = DeviceType;
            this.Command = Command;
            // Fixed at construction from the constructor arguments; the private setter keeps later
            // property changes from altering it.
            this.PreCommandDelayForDevice_ms = Utilities.GetForcedDelayBeforeCommandsForDevice_ms(DeviceType, Command);
        }
    }
}
