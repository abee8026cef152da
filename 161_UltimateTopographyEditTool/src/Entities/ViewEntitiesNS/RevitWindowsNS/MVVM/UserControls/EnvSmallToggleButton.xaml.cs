#pragma warning disable CA1416 // Проверка совместимости платформы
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
    internal partial class EnvSmallToggleButton : UserControl
    {
        /// <summary>
        /// Style shown while the button is enabled. It is null until a caller supplies one.
        /// </summary>
        public static readonly DependencyProperty EnableStyleProperty = DependencyProperty.Register(
            nameof(EnableStyle), typeof(Style), typeof(EnvSmallToggleButton), new PropertyMetadata(default(Style)));

        public Style EnableStyle
        {
            get => (Style) GetValue(EnableStyleProperty);
            set => SetValue(EnableStyleProperty, value);
        }

        /// <summary>
        /// Style shown while the button is disabled. It is null until a caller supplies one, just
        /// like EnableStyle.
        /// </summary>
        public static readonly DependencyProperty DisableStyleProperty = DependencyProperty.Register(
            nameof(DisableStyle), typeof(Style), typeof(EnvSmallToggleButton), new PropertyMetadata(default(Style)));


        public Style DisableStyle
        {
            get => (Style) GetValue(DisableStyleProperty);
            set => SetValue(DisableStyleProperty, value);
        }


        // using a DependencyProperty as the backing store for MainTextKey.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MainTextKeyProperty = DependencyProperty.Register(
            nameof(MainTextKey), typeof(MultiLangKey), typeof(EnvSmallToggleButton), new PropertyMetadata(default(MultiLangKey)));


        /// <summary>
        /// Key for the localized caption. With no value set, it falls back to the enum's default
        /// member.
        /// </summary>
        public MultiLangKey MainTextKey
        {
            get => (MultiLangKey) GetValue(MainTextKeyProperty);
            set => SetValue(MainTextKeyProperty, value);
        }


        // using a DependencyProperty as the backing store for Mode.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof(Mode), typeof(string), typeof(EnvSmallToggleButton),
            new PropertyMetadata(default(string), ModeChange));

        /// <summary>
        /// Соответствует MainMode в Environment. Может быть string.Empty
        /// </summary>
        public string Mode
        {
            get => (string) GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }


        /// <summary>
        /// Runs only when Mode changes, so the converter's ConvMode tracks the latest non-empty Mode string.
        /// Mode must name a MainMode member exactly, because Enum.Parse is case-sensitive here. An
        /// unknown name throws instead of leaving ConvMode unchanged.
        /// </summary>
        private static void ModeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The "BooleanAndConverter" resource is declared in this control's XAML, so each
            // button gets its own converter instance. Setting ConvMode therefore affects only this
            // button.
            var instance = d as EnvSmallToggleButton;
            if (string.IsNullOrEmpty(instance.Mode))
                return;
            (instance.Resources["BooleanAndConverter"] as EnumBooleanMultiConverter).ConvMode = (MainMode) Enum.Parse(typeof (MainMode), instance.Mode);
        }


        // using a DependencyProperty as the backing store for MainModeProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MainModeProperty = DependencyProperty.Register(
            nameof(MainMode), typeof(MainMode), typeof(EnvSmallToggleButton), new PropertyMetadata(default(MainMode)));

        /// <summary>
        /// Typed mode value, separate from the Mode string. ModeChange never writes it, so the two
        /// can differ.
        /// </summary>
        public MainMode MainMode
        {
            get => (MainMode) GetValue(MainModeProperty);
            set => SetValue(MainModeProperty, value);
        }


        // using a DependencyProperty as the backing store for MainTextNullProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MainTextNullProperty = DependencyProperty.Register(
            nameof(MainTextNull), typeof(string), typeof(EnvSmallToggleButton), new PropertyMetadata(default(string)));

        /// <summary>
        /// Caption text to use alongside or instead of the key. It is null by default.
        /// </summary>
        public string MainTextNull
        {
            get => (string) GetValue(MainTextNullProperty);
            set => SetValue(MainTextNullProperty, value);
        }


        // using a DependencyProperty as the backing store for MaxTextWidthProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MaxTextWidthProperty = DependencyProperty.Register(
            nameof(MaxTextWidth), typeof(int), typeof(EnvSmallToggleButton), new PropertyMetadata(50));

        /// <summary>
        /// Defaults to 50 when the caller does not set a width.
        /// </summary>
        public int MaxTextWidth
        {
            get => (int) GetValue(MaxTextWidthProperty);
            set => SetValue(MaxTextWidthProperty, value);
        }

        public EnvSmallToggleButton()
        {
            // Creates the XAML resources, including the converter that ModeChange looks up. Mode
            // must not be processed before this runs.
            InitializeComponent();
        }
    }
}
#pragma warning restore CA1416 // Проверка совместимости платформы
