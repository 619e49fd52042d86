// Stand-in for OxyPlot.Wpf's PlotView (the OxyPlot.Wpf package is not served here). It holds the
// PlotModel that the program binds to it and draws nothing: the renderer is not rebuilt.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(PlotView));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }
    }
}
