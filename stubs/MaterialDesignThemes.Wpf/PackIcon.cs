// Stand-in for MaterialDesignThemes.Wpf's PackIcon (the MaterialDesignThemes package is not served
// here): a Control that holds its Kind and stays blank, as missing art is.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon));

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }

    /// <summary>The kinds MainWindow.xaml uses.</summary>
    public enum PackIconKind
    {
        CalendarRange,
        CalendarToday,
        Close,
        Cog,
        Filter,
        Flag,
        FolderOpen,
        History,
        InformationOutline,
        Printer,
        Restore,
        Ruler,
    }
}
