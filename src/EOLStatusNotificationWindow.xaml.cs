/*
 * Runs a topmost status window that shows end-of-line process messages. Other code adds lines to
 * the public NewStatusText list. A 100 ms DispatcherTimer on the UI thread appends any queued
 * lines to the tbStatus text box, one per line, and then empties the list. The closing handler
 * sets the _unloading flag, which stops both the appending and the timer's restart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FlowInspector3
{
    /// <summary>
    /// Interaction logic for EOLStatusNotificationWindow.xaml
    /// </summary>
    public partial class EOLStatusNotificationWindow : Window
    {
        /// <summary>
        /// This is the queue of lines waiting to be shown. It is drained and cleared on each timer
        /// tick.
        /// </summary>
        public List<string> NewStatusText = new List<string>();
        /// <summary>
        /// Once set during closing, this flag is never cleared, so no further text is appended and
        /// the timer is not restarted.
        /// </summary>
        private bool _unloading;
        private DispatcherTimer TimerUpdate;
        public EOLStatusNotificationWindow()
        {
            InitializeComponent();
            InitializeTextBox();
            InitializeTimers();
            this.Topmost = true;
            this.Title = Globals.EOLProcessStatusWindowTitle;
        }
        private void InitializeTextBox()
        {
        }
        private void InitializeTimers()
        {
            string ExecutableName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            Utilities.OutputFunction(ExecutableName, false);
            try
            {
                TimerUpdate = new DispatcherTimer();
                TimerUpdate.Tick += TimerUpdate_Tick;
                // The interval is 100 milliseconds, so queued text appears at most about a tenth
                // of a second after the last tick.
                TimerUpdate.Interval = new TimeSpan(0, 0, 0, 0, 100);
                TimerUpdate.Start();
            }
            catch (Exception ex)
            {
                String ErrorMessage = "Initializing Timers";
                LogFile.LogError(ExecutableName, ErrorMessage, ex, false, false, false);
            }
        }
        private void TimerUpdate_Tick(object sender, EventArgs e)
        {
            String ExecutableName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                // The timer is stopped while the update runs, so ticks do not pile up if appending
                // takes longer than the interval.
                TimerUpdate.Stop();
                CheckAndExecuteStatusChange();
            }
            catch (Exception ex)
            {
                String ErrorMessage = "Update Handler";
                LogFile.LogError(ExecutableName, ErrorMessage, ex, false, false, false);
            }
            // The timer is restarted after the try/catch, so a logged failure does not end the
            // updates. Only closing does.
            if (_unloading == false)
            {
                TimerUpdate.Start();
            }
        }
        private void CheckAndExecuteStatusChange()
        {
            string ExecutableName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                if (!_unloading)
                {
                    // An empty queue leaves the text box untouched.
                    if (NewStatusText.Count > 0)
                    {
                        tbStatus.Dispatcher.Invoke(() =>
                        {
                        }, DispatcherPriority.Render);
                        foreach (string Line in NewStatusText)
                        {
                            // Every line gets a trailing newline. For example, queued lines "A"
                            // and "B" add "A\nB\n" to the existing text.
                            tbStatus.Text += Line + "\n";
                        }
                        // The list is cleared after all its lines have been appended, so each
                        // queued line is shown once.
                        NewStatusText.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogError(ExecutableName, ex, false, false, false);
            }
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Setting this here ends updates before the window closes.
            _unloading = true;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
        }
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void gridEOLProcessNotify_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        private void WindowEOLStatusNotification_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every size change of the window writes a log entry.
            LogFile.LogInfo("Resize", false, false);
        }
    }
}
