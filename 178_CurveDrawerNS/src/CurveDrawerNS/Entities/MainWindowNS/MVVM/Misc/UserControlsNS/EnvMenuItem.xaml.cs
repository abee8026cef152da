/*
 * Code-behind for a menu item user control that exposes five dependency properties (two styles, an
 * active flag, a label and a mode value) for XAML to set, bind or style. Each CLR property only
 * forwards to GetValue and SetValue on its registered key, and nothing here reacts to a change.
 */
using System.Windows;
using System.Windows.Controls;

namespace CurveDrawerNS.Entities.MainWindowNS.MVVM.Misc.UserControlsNS
{
    public partial class EnvMenuItem
    {
        public EnvMenuItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so the styles, label and mode default to null and IsActive
        /// to false, and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty EnableStyleProperty =
            DependencyProperty.Register(nameof(EnableStyle), typeof(Style), typeof(EnvMenuItem));
        public static readonly DependencyProperty DisableStyleProperty =
            DependencyProperty.Register(nameof(DisableStyle), typeof(Style), typeof(EnvMenuItem));
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(EnvMenuItem));
        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register(nameof(LabelText), typeof(string), typeof(EnvMenuItem));
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(nameof(Mode), typeof(object), typeof(EnvMenuItem));

        /// <summary>
        /// Keep these wrappers plain: bindings and styles call SetValue directly and bypass the
        /// accessors.
        /// </summary>
        public Style EnableStyle
        {
            get => (Style) GetValue(EnableStyleProperty);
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
    }
}
