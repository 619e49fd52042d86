using FlowInspector3.Properties;
using Serilog;
using System.Windows;

namespace FlowInspector3.Windows.DownloadViewer
{
}
