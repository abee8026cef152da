/*
 * Declares a mode-dependent WPF label with the same dependency properties as ModeTextControl,
 * except the maximum text width. Styles, a multi-language text key, MainMode and fallback text are
 * plain GetValue/SetValue wrappers. A Mode change parses the string into MainMode and configures
 * the ModeMatchConverter found in the label's resources.
 */
using System;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UserControl = System.Windows.Controls.UserControl;

namespace Converters {
    /// <summary>
    /// Mode dependent text label
    /// </summary>
    internal sealed partial class ModeTextLabel : UserControl {
        public ModeTextLabel() {
            InitializeComponent();
        }

        #region Dependency Properties

        /// <summary>
        /// Empty metadata leaves both style properties null by default, so the label relies on
        /// markup or bindings to supply them.
        /// </summary>
        public static readonly System.Windows.DependencyProperty EnableStyleProperty =
            System.Windows.DependencyProperty.Register(
                           "EnableStyle",
                           typeof( System.Windows.Style ),
                           typeof( ModeTextLabel ),
                           new System.Windows.PropertyMetadata() );


        public static readonly System.Windows.DependencyProperty DisableStyleProperty =
            System.Windows.DependencyProperty.Register(
                           "DisableStyle",
                           typeof( System.Windows.Style ),
                           typeof( ModeTextLabel ),
                           new System.Windows.PropertyMetadata() );

        /// <summary>
        /// Mian text key property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MainTextKeyProperty =
            System.Windows.DependencyProperty.Register(
                           "MainTextKey",
                           typeof( MultiLangKey ),
                           typeof( ModeTextLabel ),
                           new System.Windows.PropertyMetadata( null ) );

        /// <summary>
        /// include mode name list with enum type parameter.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ModeProperty =
            System.Windows.DependencyProperty.Register(
                           "Mode",
                           typeof( string ),
                           typeof( ModeTextLabel ),
                           new System.Windows.PropertyMetadata( null, OnTypeChanged ) );

        /// <summary>
        /// include mode name list with enum type parameter.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MainModeProperty =
            System.Windows.DependencyProperty.Register(
                           "MainMode",
                           typeof( MainMode ),
                           typeof( ModeTextLabel ),
                           new System.Windows.PropertyMetadata() );

        /// <summary>
        /// main text property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MainTextNullProperty =
            System.Windows.DependencyProperty.Register(
                           "MainTextNull",
                           typeof( string ),
                           typeof( ModeTextLabel ),
                           new System.Windows.PropertyMetadata() );
        #endregion

        #region Properties
        /// <summary>
        /// Bindings write the dependency properties directly rather than calling these setters, so
        /// any per-change logic belongs in a registered callback like OnTypeChanged.
        /// </summary>
        public System.Windows.Style EnableStyle {
            get { return (System.Windows.Style)this.GetValue( EnableStyleProperty ); }
            set { this.SetValue( EnableStyleProperty, value ); }
        }

        public System.Windows.Style DisableStyle {
            get { return (System.Windows.Style)this.GetValue( DisableStyleProperty ); }
            set { this.SetValue( DisableStyleProperty, value ); }
        }

        public MultiLangKey MainTextKey {
            get { return (MultiLangKey)this.GetValue( MainTextKeyProperty ); }
            set { this.SetValue( MainTextKeyProperty, value ); }
        }

        /// <summary>
        /// The static change callback receives the label as d; casting it back gives access to that
        /// instance's Mode and resources.
        /// </summary>
        private static void OnTypeChanged( System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e ) {
            var mlCmb = d as ModeTextLabel;
            // Retrieves the converter instance stored under that key in this label's Resources
            // dictionary.
            var eH = mlCmb.Resources["EventHandlFacde"] as ModeMatchConverter;
            // Converts the new Mode text to a MainMode by exact, case-sensitive member name or
            // numeric string before handing it to SetMode.
            eH.SetMode( (MainMode)Enum.Parse( typeof( MainMode ), mlCmb.Mode ) );
        }

        /// <summary>
        /// Setting a value equal to the current one raises no change callback, so SetMode runs only
        /// on real mode changes.
        /// </summary>
        public string Mode {
            get { return (string)this.GetValue( ModeProperty ); }
            set { this.SetValue( ModeProperty, value ); }
        }

        /// <summary>
        /// Independent of Mode: assigning MainMode does not reconfigure the converter, and changing
        /// Mode does not update MainMode.
        /// </summary>
        public MainMode MainMode {
            get { return (MainMode)this.GetValue( MainModeProperty ); }
            set { this.SetValue( MainModeProperty, value ); }
        }

        /// <summary>
        /// Without a metadata default this property stays null until assigned.
        /// </summary>
        public string MainTextNull {
            get { return (string)this.GetValue( MainTextNullProperty ); }
            set { this.SetValue( MainTextNullProperty, value ); }
        }
        #endregion
    }
}
