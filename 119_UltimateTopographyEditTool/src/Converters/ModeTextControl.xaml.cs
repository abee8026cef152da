/*
 * Declares a WPF user control whose settings are dependency properties: two styles, a
 * multi-language text key, a mode name, a MainMode value, fallback text and a maximum text width.
 * Each CLR property is a thin GetValue/SetValue wrapper, so bindings and styles act through the
 * dependency system. Changing Mode parses its text into MainMode and passes the result to the
 * ModeMatchConverter held in the control's resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;

namespace Converters {
    /// <summary>
    /// Mode dependent text control
    /// </summary>
    internal sealed partial class ModeTextControl : UserControl {
        public ModeTextControl() {
            this.InitializeComponent();
        }

        #region Dependency Properties

        /// <summary>
        /// Registered with empty metadata, so EnableStyle and DisableStyle default to null until
        /// markup or a binding sets them.
        /// </summary>
        public static readonly DependencyProperty EnableStyleProperty =
            DependencyProperty.Register(
                           "EnableStyle",
                           typeof( System.Windows.Style ),
                           typeof( ModeTextControl ),
                           new PropertyMetadata() );


        public static readonly DependencyProperty DisableStyleProperty =
            DependencyProperty.Register(
                           "DisableStyle",
                           typeof( System.Windows.Style ),
                           typeof( ModeTextControl ),
                           new PropertyMetadata() );

        /// <summary>
        /// Mian text key property.
        /// </summary>
        public static readonly DependencyProperty MainTextKeyProperty =
            DependencyProperty.Register(
                           "MainTextKey",
                           typeof( MultiLangKey ),
                           typeof( ModeTextControl ),
                           new PropertyMetadata( null ) );

        /// <summary>
        /// include mode name list with enum type parameter.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(
                           "Mode",
                           typeof( string ),
                           typeof( ModeTextControl ),
                           new PropertyMetadata( null, OnTypeChanged ) );

        /// <summary>
        /// include mode name list with enum type parameter.
        /// </summary>
        public static readonly DependencyProperty MainModeProperty =
            DependencyProperty.Register(
                           "MainMode",
                           typeof( MainMode ),
                           typeof( ModeTextControl ),
                           new PropertyMetadata() );

        /// <summary>
        /// main text property.
        /// </summary>
        public static readonly DependencyProperty MainTextNullProperty =
            DependencyProperty.Register(
                           "MainTextNull",
                           typeof( string ),
                           typeof( ModeTextControl ),
                           new PropertyMetadata() );

        /// <summary>
        /// max text width.
        /// </summary>
        public static readonly DependencyProperty MaxTextWidthProperty =
            DependencyProperty.Register(
                "MaxTextWidth",
                typeof( int ),
                typeof( ModeTextControl ),
                new PropertyMetadata( 50 ) );

        #endregion

        #region Properties
        /// <summary>
        /// These wrappers hold no logic because WPF bindings and styles write the dependency
        /// property directly and skip the CLR setters.
        /// </summary>
        public Style EnableStyle {
            get { return (Style)this.GetValue( EnableStyleProperty ); }
            set { this.SetValue( EnableStyleProperty, value ); }
        }

        public Style DisableStyle {
            get { return (Style)this.GetValue( DisableStyleProperty ); }
            set { this.SetValue( DisableStyleProperty, value ); }
        }

        public MultiLangKey MainTextKey {
            get { return (MultiLangKey)this.GetValue( MainTextKeyProperty ); }
            set { this.SetValue( MainTextKeyProperty, value ); }
        }

        /// <summary>
        /// Static callback shared by all instances; d is the control whose Mode changed, and the
        /// cast recovers that instance.
        /// </summary>
        private static void OnTypeChanged( System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            var mlCmb = d as ModeTextControl;
            // Fetches the ModeMatchConverter stored under this exact key in the control's own
            // Resources dictionary.
            var eH = mlCmb.Resources["EventHandlFacde"] as ModeMatchConverter;
            // Enum.Parse matches the new Mode text to a MainMode member by exact, case-sensitive
            // name, or accepts a numeric string, and the result goes to SetMode.
            eH.SetMode( (MainMode)Enum.Parse( typeof( MainMode ), mlCmb.Mode ) );
        }

        /// <summary>
        /// Assigning through this setter also triggers OnTypeChanged, but only if the value
        /// differs; setting the same mode text again raises no callback.
        /// </summary>
        public string Mode {
            get { return (string)this.GetValue( ModeProperty ); }
            set { this.SetValue( ModeProperty, value ); }
        }

        /// <summary>
        /// MainMode is stored apart from Mode; setting either one never updates the other.
        /// </summary>
        public MainMode MainMode {
            get { return (MainMode)this.GetValue( MainModeProperty ); }
            set { this.SetValue( MainModeProperty, value ); }
        }

        /// <summary>
        /// No default is given in the metadata, so MainTextNull reads as null until it is assigned.
        /// </summary>
        public string MainTextNull {
            get { return (string)this.GetValue( MainTextNullProperty ); }
            set { this.SetValue( MainTextNullProperty, value ); }
        }

        /// <summary>
        /// Reads 50 from the registered metadata until something sets it; the type is int, so
        /// fractional widths cannot be stored.
        /// </summary>
        public int MaxTextWidth {
            get { return (int)this.GetValue( MaxTextWidthProperty ); }
            set { this.SetValue( MaxTextWidthProperty, value ); }
        }
        #endregion
    }
}
