using System.Windows;
using System.Windows.Controls;

namespace ModifyTopography.UI.Controls.NumericUpDownControl
{
    /// <summary>
    /// A whole-number box with up and down buttons, kept between Minimum and Maximum (the
    /// smoothing rank). ValueChanged is raised when the value changes.
    /// </summary>
    public class UpDownControl : UserControl
    {
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UpDownControl));

        private readonly TextBox _textBox = new TextBox { MinWidth = 40, IsReadOnly = true };
        private int _value = 1;

        public int Minimum { get; set; } = 1;
        public int Maximum { get; set; } = EditingSettingsMaxRank;

        private static int EditingSettingsMaxRank => Common.Settings.EditingSettings.SmoothingSettings.MaxRank;

        public event RoutedEventHandler ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        public UpDownControl()
        {
            var up = new Button { Content = "+" };
            var down = new Button { Content = "-" };
            up.Click += (s, e) => Value++;
            down.Click += (s, e) => Value--;
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_textBox);
            panel.Children.Add(down);
            panel.Children.Add(up);
            Content = panel;
            _textBox.Text = _value.ToString();
        }

        public int Value
        {
            get => _value;
            set
            {
                int clamped = value < Minimum ? Minimum : value > Maximum ? Maximum : value;
                if (clamped == _value)
                    return;
                _value = clamped;
                _textBox.Text = clamped.ToString();
                RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
            }
        }
    }
}
