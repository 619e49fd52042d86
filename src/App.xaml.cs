using Serilog;
using Serilog.Exceptions;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace FlowInspector3
{
    /// <summary>
    /// The start: one instance runs at a time, the command line goes into Globals, the log file
    /// is opened, then the main window shows (it loads the settings; they are saved at exit). The
    /// exit code is Globals.StartedWithArgumentsReturnValue, the end-of-line process's result.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Posted to every window by a second start; the running main window comes forward on it.
        /// </summary>
        public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME_FlowInspector3");

        private static readonly IntPtr HWND_BROADCAST = (IntPtr)0xFFFF;

        /// <summary>Held by the running instance; null in a second start.</summary>
        private Mutex SingleInstanceMutex;

        [DllImport("user32", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string Message);

        [DllImport("user32")]
        private static extern bool PostMessage(IntPtr Window, int Message, IntPtr WParam, IntPtr LParam);

        protected override void OnStartup(StartupEventArgs e)
        {
            Mutex mutex = new Mutex(true, @"Local\FlowInspector3_SingleInstance", out bool createdNew);
            if (!createdNew)
            {
                PostMessage(HWND_BROADCAST, WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
                Shutdown();
                return;
            }
            SingleInstanceMutex = mutex;

            Log.Logger = new LoggerConfiguration()
                .Enrich.WithExceptionDetails()
                .WriteTo.File(Globals.GetApplicationLogFilePath())
                .CreateLogger();
            LogFile.LogStateInformation("Startup", e.Args);
            Utilities.ReadCommandLineArguments(e.Args);
            // The main window sets its expert items before it loads the settings: its first
            // activation sets them again, for the expert mode the settings hold.
            Globals.ExpertMode_Changed = true;

            base.OnStartup(e);
            // The main window, once the start is done.
            StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (SingleInstanceMutex != null)
            {
                Globals.SaveAllSettings();
                e.ApplicationExitCode = Globals.StartedWithArgumentsReturnValue;
                LogFile.LogInfo("Application Exit, Code: " + e.ApplicationExitCode);
                Log.CloseAndFlush();
                SingleInstanceMutex.ReleaseMutex();
            }
            base.OnExit(e);
        }
    }
}
