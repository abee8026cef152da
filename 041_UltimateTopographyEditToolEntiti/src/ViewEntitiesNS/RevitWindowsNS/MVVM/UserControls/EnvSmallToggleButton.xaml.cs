/*
 * Code-behind for a WPF user control with the same set of dependency properties and the same Mode
 * handling as the big toggle button. Setting Mode to a MainMode member name makes ModeChange parse
 * it and write the result to ConvMode on the EnumBooleanMultiConverter stored under
 * "MainModeConverter" in the control's resources. The other properties are plain values for the
 * markup to read: styles, a text key, a fallback text, a width limit and a MainMode value that has
 * no callback. InitializeComponent in the constructor has to run before a Mode change can find
 * that converter resource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.ConvertersNS;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.UserControls
{
    /// <summary>
    /// Логика взаимодействия для EnvSmallToggleButton.xaml
    /// </summary>
	#pragma warning disable
    internal partial class EnvSmallToggleButton : UserControl
    {
        /// <summary>
        /// The enable and disable styles are registered with no default, so both read as null until
        /// something assigns them.
        /// </summary>
        public static readonly DependencyProperty EnableStyleProperty = DependencyProperty.Register("EnableStyle", typeof(Style), typeof(EnvSmallToggleButton), new PropertyMetadata(null));
        public static readonly DependencyProperty DisableStyleProperty = DependencyProperty.Register("DisableStyle", typeof(Style), typeof(EnvSmallToggleButton), new PropertyMetadata(null));
        /// <summary>
        /// The text key and the fallback text likewise start as null and are only passed through
        /// the wrappers in this class.
        /// </summary>
        public static readonly DependencyProperty MainTextKeyProperty = DependencyProperty.Register("MainTextKey", typeof(MultiLangKey), typeof(EnvSmallToggleButton), new PropertyMetadata(null));
        /// <summary>
        /// The PropertyChangedCallback ties Mode to ModeChange; it fires when Mode receives a value
        /// different from the current one, including a change back to null.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(string), typeof(EnvSmallToggleButton), new PropertyMetadata(null, new PropertyChangedCallback(ModeChange)));
        /// <summary>
        /// Defaults to the enum's zero value; setting it has no effect on ConvMode, which only Mode
        /// drives.
        /// </summary>
        public static readonly DependencyProperty MainModeProperty = DependencyProperty.Register("MainMode", typeof(MainMode), typeof(EnvSmallToggleButton), new PropertyMetadata(default(MainMode)));
        public static readonly DependencyProperty MainTextNullProperty = DependencyProperty.Register("MainTextNull", typeof(string), typeof(EnvSmallToggleButton), new PropertyMetadata(null));
        /// <summary>
        /// Unset instances report 300 as their width limit, and the int type allows only whole
        /// numbers.
        /// </summary>
        public static readonly DependencyProperty MaxTextWidthProperty = DependencyProperty.Register("MaxTextWidth", typeof(int), typeof(EnvSmallToggleButton), new PropertyMetadata(300));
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
        public MultiLangKey MainTextKey
        {
            get => (MultiLangKey)GetValue(MainTextKeyProperty);
            set => SetValue(MainTextKeyProperty, value);
        }
        private static void ModeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // An empty or cleared Mode leaves ConvMode as it is; any other Mode must be the exact
            // name of a MainMode member, or Enum.Parse throws. The control's Resources must hold
            // an EnumBooleanMultiConverter under the key "MainModeConverter".
            EnvSmallToggleButton bigTool = d as EnvSmallToggleButton;
            // The getter returns the value just assigned, so a null or empty Mode is caught here
            // before the resource is touched.
            if (string.IsNullOrEmpty(bigTool.Mode))
                return;
            (bigTool.Resources["MainModeConverter"] as EnumBooleanMultiConverter).ConvMode = (MainMode)Enum.Parse(typeof(MainMode), bigTool.Mode);
        }
        public string Mode
        {
            get => (string)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }
        public MainMode MainMode
        {
            get => (MainMode)GetValue(MainModeProperty);
            set => SetValue(MainModeProperty, value);
        }
        public string MainTextNull
        {
            get => (string)GetValue(MainTextNullProperty);
            set => SetValue(MainTextNullProperty, value);
        }
        public int MaxTextWidth
        {
            get => (int)GetValue(MaxTextWidthProperty);
            set => SetValue(MaxTextWidthProperty, value);
        }
        /// <summary>
        /// Loads the control's markup; Mode values set on the element after this call can reach the
        /// "MainModeConverter" resource in ModeChange.
        /// </summary>
        public EnvSmallToggleButton()
        {
            this.InitializeComponent();
        }
    }
}
