using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace FlowInspector3
{
    /// <summary>
    /// The program's name, version and copyright, as the assembly carries them.
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            Label_Product.Content = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            Label_Version.Content = "Version " + Globals.GetAssemblyVersion();
            Label_Copyright.Content = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
        }

        private void ButtonClose_Click(object sender, ExecutedRoutedEventArgs e) { Close(); }
    }
}
