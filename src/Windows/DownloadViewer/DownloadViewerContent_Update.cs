using FlowInspector3.Properties;
using FlowInspector3.Windows.EOL;
using Serilog;
using System.Windows;
using System.Windows.Controls;

namespace FlowInspector3.Windows.DownloadViewer
{
}
