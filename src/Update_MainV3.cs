using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using Serilog;

namespace FlowInspector3
{
}
