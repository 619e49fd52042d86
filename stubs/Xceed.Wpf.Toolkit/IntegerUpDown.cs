// Stand-in for Xceed.Wpf.Toolkit's IntegerUpDown (the Extended.Wpf.Toolkit package is not served
// here): a text box that holds a whole number, with only the members the program calls.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(int?), typeof(IntegerUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((IntegerUpDown)d).Text = e.NewValue?.ToString() ?? ""));

        public int? Value
        {
            get => (int?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Value = int.TryParse(Text, out int v) ? v : (int?)null;
        }
    }
}
