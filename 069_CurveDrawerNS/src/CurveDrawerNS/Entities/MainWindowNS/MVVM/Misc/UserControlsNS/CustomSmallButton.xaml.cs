/*
 * Extends a button with four bindable dependency properties: two styles, an active flag and an
 * untyped mode value; InitializeComponent loads the button's XAML markup. The CLR properties only
 * wrap GetValue and SetValue, so bindings and styles reach the registered properties directly and
 * skip any code placed in the wrappers.
 */
using System.Windows;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.UserControlsNS
{
    public partial class EnvSmallButton : Button
    {
        public EnvSmallButton()
        {
            InitializeComponent();
        } 
        
        #region Dependency Properties

        /// <summary>
        /// The registered name has to equal the CLR property name for XAML to bind to it; the
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty EnableStyleProperty =
            DependencyProperty.Register("EnableStyle", typeof(Style), typeof(EnvSmallButton), new PropertyMetadata(null));

        public static readonly DependencyProperty DisableStyleProperty =
            DependencyProperty.Register("DisableStyle", typeof(Style), typeof(EnvSmallButton), new PropertyMetadata(null));

        /// <summary>
        /// Default metadata is false, matching the bool property type.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(EnvSmallButton), new PropertyMetadata(false));

        /// <summary>
        /// Declared as object so the mode can hold any value, such as an enum member; it starts as
        /// null.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(object), typeof(EnvSmallButton), new PropertyMetadata(null));
        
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
            // Unboxing to bool is safe at the default, which the metadata sets to a boxed false.
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public object Mode
        {
            get => GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }
        
        #endregion
    }
}
