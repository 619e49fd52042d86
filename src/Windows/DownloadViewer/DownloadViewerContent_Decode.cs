using FlowInspector3.Properties;
using Serilog;

namespace FlowInspector3.Windows.DownloadViewer
{
}
