/*
 * Fills the port grid once, at construction, from SerialPorts.GetSerialPortsInfo, with a header
 * giving the port count; a failure there is logged rather than shown to the operator.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace FlowInspector3
{
    /// <summary>
    /// Lists the system's COM ports with what is known of each (SerialPorts.GetSerialPortsInfo).
    /// </summary>
    public partial class COMPortsWindow : Window
    {
        public COMPortsWindow()
        {
            InitializeComponent();
            ListCOMPorts();
        }

        private void ListCOMPorts()
        {
            string MethodName = MethodBase.GetCurrentMethod().Name;
            try
            {
                List<SerialPorts.SerialPortInfo> ports = SerialPorts.GetSerialPortsInfo();
                // With three ports found, the header reads " COM Ports: 3"; the leading space is
                // part of the format.
                LabelCOMPortsHeader.Content = string.Format(" COM Ports: {0}", ports.Count);
                DataGridCOMPorts.ItemsSource = ports;
            }
            catch (Exception ex)
            {
                LogFile.LogError(MethodName, ex);
            }
        }

        private void ButtonClose_Click(object sender, ExecutedRoutedEventArgs e) { Close(); }
    }
}
