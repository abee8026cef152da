/*
 * A two-state switch control driven by the IsOn dependency property. Each pass through the
 * setter's second stage updates the button tag and fades the track from one colour to the other.
 * It also slides the circle to +10 or -10, recolours the circle green or light gray, and raises
 * Switched. The colour properties repaint only the parts they govern.
 */
namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.Controls.ToggleSwitchNS
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Логика взаимодействия для ToggleSwitch.xaml
    /// </summary>
    public partial class ToggleSwitch : UserControl, IComponentConnector
    {
        /// <summary>
        /// This is a public field. The constructor adds an empty handler so that the unconditional
        /// call at the end of IsOn has a delegate to invoke.
        /// </summary>
        public EventHandler Switched;

        private bool _IsOn = false;

        public ToggleSwitch()
        {
            InitializeComponent();

            Switched += (o, e) => { };
        }


        /// <summary>
        /// Defaults to false. The callback sends every change, including ones from bindings or
        /// styles, through the IsOn setter so the visuals follow.
        /// </summary>
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register("IsOn", typeof(bool), typeof(ToggleSwitch), new PropertyMetadata(false, IsOn_PropertyChanged));
        private static void IsOn_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleSwitch n = (ToggleSwitch)d;
            n.IsOn = (bool)e.NewValue;
        }


        Color _TrackBackgroundOnColor = Colors.DeepSkyBlue;
        /// <summary>
        /// Repaints the track only while the switch is on. Otherwise the new colour is used at the
        /// next switch.
        /// </summary>
        public Color TrackBackgroundOnColor
        {
            get { return _TrackBackgroundOnColor; }
            set
            {
                _TrackBackgroundOnColor = value;
                if (IsOn)
                    trackBorder.Background = new SolidColorBrush(value);
            }
        }

        Color _TrackBackgroundOffColor = Colors.Gray;
        public Color TrackBackgroundOffColor
        {
            get { return _TrackBackgroundOffColor; }
            set
            {
                _TrackBackgroundOffColor = value;
                if (!IsOn)
                    trackBorder.Background = new SolidColorBrush(value);
            }
        }

        Color _CircleBackgroundColor = Colors.SteelBlue;
        /// <summary>
        /// The IsOn setter overwrites this colour with Green or LightGray, so a custom value lasts
        /// only until the next switch.
        /// </summary>
        public Color CircleBackgroundColor
        {
            get { return _CircleBackgroundColor; }
            set
            {
                _CircleBackgroundColor = value;
                circleEllipse.Fill = new SolidColorBrush(value);
            }
        }

        Color _CircleBorderColor = Colors.White;
        public Color CircleBorderColor
        {
            get { return _CircleBorderColor; }
            set
            {
                _CircleBorderColor = value;
                circleEllipse.Stroke = new SolidColorBrush(value);
            }
        }

        public bool IsOn
        {
            get
            {
                return (bool)GetValue(IsOnProperty);
            }
            set
            {
                if (IsOn != value)
                {
                    // A changed value raises the property-changed callback, which re-enters this
                    // setter with the new value and updates the visuals there.
                    SetValue(IsOnProperty, value);
                    return;
                }

                // On the re-entered pass the value is unchanged, so no callback fires. Assigning
                // the current value directly also reaches this point, which reruns the animation
                // and raises Switched.
                SetValue(IsOnProperty, value);

                if (value)
                {
                    toggleButton.Tag = "On";

                    // A fresh brush starting at the off colour replaces any running animation and
                    // fades to the on colour over 0.25 s.
                    trackBorder.Background = new SolidColorBrush(TrackBackgroundOffColor);
                    ColorAnimation a = new ColorAnimation(TrackBackgroundOnColor, TimeSpan.FromSeconds(0.25));
                    trackBorder.Background.BeginAnimation(SolidColorBrush.ColorProperty, a);

                    // The animation gives only a target, so it starts from the circle's current X.
                    DoubleAnimation d = new DoubleAnimation(10, TimeSpan.FromSeconds(0.25));
                    circleTransform.BeginAnimation(TranslateTransform.XProperty, d);

                    CircleBackgroundColor = Colors.Green;
                }
                else
                {
                    toggleButton.Tag = "Off";

                    trackBorder.Background = new SolidColorBrush(TrackBackgroundOnColor);
                    ColorAnimation a = new ColorAnimation(TrackBackgroundOffColor, TimeSpan.FromSeconds(0.25));
                    trackBorder.Background.BeginAnimation(SolidColorBrush.ColorProperty, a);

                    DoubleAnimation d = new DoubleAnimation(-10, TimeSpan.FromSeconds(0.25));
                    circleTransform.BeginAnimation(TranslateTransform.XProperty, d);

                    CircleBackgroundColor = Colors.LightGray;
                }

                // Raised on every pass through this stage, whether or not the value actually
                // changed.
                Switched(this, EventArgs.Empty);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the setter's two-pass path, so a click gives one animation and one
            // Switched event.
            IsOn = !IsOn;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

    }
}
