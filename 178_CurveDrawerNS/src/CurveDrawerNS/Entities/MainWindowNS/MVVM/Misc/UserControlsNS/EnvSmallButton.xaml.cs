/*
 * Code-behind for a small button user control with four dependency properties (two styles, an
 * active flag and a mode value) that XAML can set, bind or style. The CLR properties only forward
 * to GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.UserControlsNS
{
    public partial class EnvSmallButton
    {
        public EnvSmallButton()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// No metadata is given, so both styles and Mode default to null and IsActive to false,
        /// with no change callbacks.
        /// </summary>
        public static readonly DependencyProperty EnableStyleProperty =
            DependencyProperty.Register(nameof(EnableStyle), typeof(Style), typeof(EnvSmallButton));
        public static readonly DependencyProperty DisableStyleProperty =
            DependencyProperty.Register(nameof(DisableStyle), typeof(Style), typeof(EnvSmallButton));
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(EnvSmallButton));
        /// <summary>
        /// Typed as object, so a value of any type can be assigned or bound.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(nameof(Mode), typeof(object), typeof(EnvSmallButton));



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
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }
        public object Mode
        {
            get => GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }
    }
}
