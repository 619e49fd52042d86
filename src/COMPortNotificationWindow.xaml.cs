using System;
using System.Windows;
using System.Windows.Threading;

namespace FlowInspector3
{
    /// <summary>
    /// A notice that a COM port came or went. It shows without taking the focus and closes itself
    /// after a few seconds.
    /// </summary>
    public partial class COMPortNotificationWindow : Window
    {
        private readonly DispatcherTimer TimerClose = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };

        public string COMPortMessage
        {
            get { return TextBlockMessage.Text; }
            set { TextBlockMessage.Text = value; }
        }

        public COMPortNotificationWindow()
        {
            InitializeComponent();
            TimerClose.Tick += (sender, e) => Close();
            Closed += (sender, e) => TimerClose.Stop();
            TimerClose.Start();
        }
    }
}
