// Stand-in for HandyControl: the pickers, the numeric box and the message box the module uses,
// built on the nearest WPF controls.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    /// <summary>A date picker whose SelectedDateTime follows the picked date.</summary>
    public class DateTimePicker : System.Windows.Controls.DatePicker
    {
        public static readonly DependencyProperty SelectedDateTimeProperty = DependencyProperty.Register(
            nameof(SelectedDateTime), typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((DateTimePicker)d).SelectedDate = (DateTime?)e.NewValue));

        public DateTimePicker()
        {
            SelectedDateChanged += (s, e) =>
            {
                // Only a change of day reaches SelectedDateTime. This stub has no time selection,
                // unlike HandyControl's DateTimePicker.
                if (SelectedDate?.Date != SelectedDateTime?.Date) SelectedDateTime = SelectedDate;
            };
        }

        public DateTime? SelectedDateTime { get => (DateTime?)GetValue(SelectedDateTimeProperty); set => SetValue(SelectedDateTimeProperty, value); }
    }

    public class DatePicker : System.Windows.Controls.DatePicker { }

    /// <summary>A text box holding a number; the Up and Down keys step it by Increment.</summary>
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((NumericUpDown)d).Text = ((double)e.NewValue).ToString(CultureInfo.CurrentCulture)));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            nameof(Increment), typeof(double), typeof(NumericUpDown), new PropertyMetadata(1.0));

        public NumericUpDown()
        {
            Text = "0";
            // Text that does not parse leaves Value as it was. This stub has no spin buttons and
            // no Minimum or Maximum clamping, unlike HandyControl's NumericUpDown.
            TextChanged += (s, e) => { if (double.TryParse(Text, out double v) && v != Value) Value = v; };
        }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Increment { get => (double)GetValue(IncrementProperty); set => SetValue(IncrementProperty, value); }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Up) Value += Increment;
            else if (e.Key == Key.Down) Value -= Increment;
            else { base.OnPreviewKeyDown(e); return; }
            e.Handled = true;
        }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption = null, MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None) =>
            Application.Current.Dispatcher.Invoke(() => System.Windows.MessageBox.Show(messageBoxText, caption ?? "", button, icon, defaultResult));
    }
}

namespace HandyControl.Tools
{
    /// <summary>Only the namespace is imported by the module.</summary>
    public static class ResourceHelper { }
}
