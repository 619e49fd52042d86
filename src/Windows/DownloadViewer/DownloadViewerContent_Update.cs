using FlowInspector3.Properties;
using Serilog;
using System.Windows;
using System.Windows.Controls;

namespace FlowInspector3.Windows.DownloadViewer
{
}
