using FlowInspector3.Properties;
using FlowInspector3.Windows.EOL;
using Serilog;
using System.Windows;

namespace FlowInspector3.Windows.DownloadViewer
{
}
