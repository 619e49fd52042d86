// Stand-in for Xceed.Wpf.Toolkit's DateTimePicker (the Extended.Wpf.Toolkit package is not served
// here): a text box that holds a date and time, with only the members the program calls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(DateTime?), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DateTimePicker)d).Text = e.NewValue?.ToString() ?? ""));

        public DateTime? Value
        {
            get => (DateTime?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Value = DateTime.TryParse(Text, out DateTime v) ? v : (DateTime?)null;
        }
    }
}
