/*
 * Lists running processes by joining the .NET process list with WMI Win32_Process rows on process
 * id, so each entry carries its executable path and command line, and writes every joined entry to
 * the info log. Any exception from the WMI query, the join or the logging is caught and logged as
 * an error instead of being thrown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace FlowInspector3
{
    public static class Processes
    {
        public static bool IsProcessRunning(string ModuleName)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            bool retVal = false;
            try
            {
                // The WMI collection is disposed when these using blocks end, so the join must be
                // fully enumerated inside them.
                using (var searcher = new ManagementObjectSearcher("SELECT ProcessId, ExecutablePath, CommandLine FROM Win32_Process"))
                using (var results = searcher.Get()) {
                    // WMI returns ProcessId boxed as a uint, so it is unboxed as uint first and
                    // then cast to int; unboxing it straight to int would throw
                    // InvalidCastException. Processes present in only one of the two snapshots
                    // drop out of the inner join.
                    var query =
                        from p in Process.GetProcesses()
                        join mo in results.Cast<ManagementObject>()
                        on p.Id equals (int)(uint)mo["ProcessId"]
                        select new
                        {
                            Process = p,
                            Path = (string)mo["ExecutablePath"],
                            CommandLine = (string)mo["CommandLine"],
                        };
                    foreach (var it in query) {
                        // The anonymous type's ToString renders all three members, for example "{
                        // Process = ..., Path = ..., CommandLine = ... }".
                        LogFile.LogInfo(string.Format("{0}", it), false, false);
                    }
                }
            }
            catch (Exception ex)
            {
                string ErrMessage = "Error searching for already-running process '{}'";
                LogFile.LogError(methodName, ErrMessage, ex, false, false, false);
            }
            return retVal;
        }
    }
}
