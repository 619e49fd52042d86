/*
 * Keeps a copy of the COM port names, taken when the class is first used, and starts two WMI
 * watchers, one for devices arriving and one for devices being removed. Each such event reads the
 * ports again under a lock, compares them with the stored copy, stores the new list, and raises
 * PortsChanged with only the ports added or removed. If setup fails, a warning is logged and no
 * changes are reported. CleanUp stops and disposes of whichever watchers were started.
 */
using System;
using System.Linq;
using System.Management;

namespace FlowInspector3
{
    /// <summary>
    /// Raises PortsChanged when COM ports come or go. Windows tells of devices arriving and being
    /// removed (Win32_DeviceChangeEvent); the ports present then are compared with those before.
    /// </summary>
    public static class SerialPortService
    {
        /// <summary>
        /// Guards the stored port list, because WMI raises its events on other threads and an
        /// arrival and a removal can be handled at the same time.
        /// </summary>
        private static readonly object PortsLock = new object();
        private static string[] _serialPorts = new string[0];
        private static ManagementEventWatcher _arrival;
        private static ManagementEventWatcher _removal;

        public static event EventHandler<PortsChangedArgs> PortsChanged;

        static SerialPortService()
        {
            string ThisFuncName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                // The copy is taken before the watchers start, so the first event is compared with
                // the ports present at start-up.
                _serialPorts = Utilities.COMPortsGetStringArray();
                _arrival = Watch(2, EventType.Inserted);
                _removal = Watch(3, EventType.Removed);
            }
            catch (Exception ex)
            {
                // If the removal watcher fails, the arrival watcher may already be running and the
                // removal one stays null.
                LogFile.LogWarning(ThisFuncName, "COM Port changes will not be reported: " + ex.Message);
            }
        }

        /// <summary>
        /// Stops watching, before the program ends.
        /// </summary>
        public static void CleanUp()
        {
            // Skips any watcher the constructor never created.
            foreach (ManagementEventWatcher watcher in new[] { _arrival, _removal }.Where(w => w != null))
            {
                watcher.Stop();
                watcher.Dispose();
            }
            _arrival = _removal = null;
        }

        /// <summary>
        /// WmiEventType is Win32_DeviceChangeEvent's: 2 a device arrived, 3 one was removed.
        /// </summary>
        private static ManagementEventWatcher Watch(int WmiEventType, EventType Event)
        {
            ManagementEventWatcher watcher = new ManagementEventWatcher(new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = " + WmiEventType));
            watcher.EventArrived += (sender, e) => RaisePortsChangedIfNecessary(Event);
            watcher.Start();
            return watcher;
        }

        private static void RaisePortsChangedIfNecessary(EventType Event)
        {
            string[] changed;
            lock (PortsLock)
            {
                string[] now = Utilities.COMPortsGetStringArray();
                // For example, ports before {COM1, COM3} and now {COM1, COM3, COM5} on Inserted
                // give {COM5}. A device that is not a port gives an empty difference.
                changed = Event == EventType.Inserted ? now.Except(_serialPorts).ToArray() : _serialPorts.Except(now).ToArray();
                _serialPorts = now;
            }
            if (changed.Length > 0)
            {
                // The sender is null because the class is static. The event is raised outside the
                // lock.
                PortsChanged?.Invoke(null, new PortsChangedArgs(Event, changed));
            }
        }
    }

    public class PortsChangedArgs : EventArgs
    {
        public EventType EventType { get; private set; }
        public string[] SerialPorts { get; private set; }

        public PortsChangedArgs(EventType EventType, string[] SerialPorts)
        {
            this.EventType = EventType;
            this.SerialPorts = SerialPorts;
        }
    }
}
