/*
 * Extends a menu item with five bindable dependency properties: two styles, an active flag, a
 * label and an untyped mode value, which its XAML markup can read; InitializeComponent loads that
 * markup. Each CLR property only wraps GetValue and SetValue, and bindings and styles go to the
 * registered property, not the wrapper, so logic added to a wrapper would not run for them.
 */
using System.Windows;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.UserControlsNS
{
    public partial class EnvMenuItem : MenuItem
    {
        public EnvMenuItem()
        {
            InitializeComponent();
        }

        #region Dependency Properties

        /// <summary>
        /// The registered name must match the CLR property name, or XAML bindings and setters will
        /// not find the property.
        /// </summary>
        public static readonly DependencyProperty EnableStyleProperty =
            DependencyProperty.Register("EnableStyle", typeof(Style), typeof(EnvMenuItem), new PropertyMetadata(null));

        /// <summary>
        /// Like EnableStyle, starts as null until markup or a binding supplies a style.
        /// </summary>
        public static readonly DependencyProperty DisableStyleProperty =
            DependencyProperty.Register("DisableStyle", typeof(Style), typeof(EnvMenuItem), new PropertyMetadata(null));

        /// <summary>
        /// Default metadata is false, matching the bool property type.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(EnvMenuItem), new PropertyMetadata(false));

        /// <summary>
        /// Null by default, so the label shows nothing until set.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText", typeof(string), typeof(EnvMenuItem), new PropertyMetadata(null));

        /// <summary>
        /// Typed as object so any value, such as an enum member, can be stored and compared in
        /// markup; the default is null.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(object), typeof(EnvMenuItem), new PropertyMetadata(null));

        #endregion
        
        #region Public Properties
        
        public Style EnableStyle
        {
            get => (Style)GetValue(EnableStyleProperty);
            set => SetValue(EnableStyleProperty, value);
        }

        public Style DisableStyle
        {
            get => (Style)GetValue(DisableStyleProperty);
            set => SetValue(DisableStyleProperty, value);
        }

        public bool IsActive
        {
            // The unboxing cast cannot fail on the default, because the metadata supplies a boxed
            // false.
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public object Mode
        {
            get => GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }
        
        #endregion
    }
}
