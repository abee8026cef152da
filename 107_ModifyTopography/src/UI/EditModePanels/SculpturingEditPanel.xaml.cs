/*
 * Code-behind for a panel that edits the sculpturing settings: gain value, shape size, point
 * density and the choice between gain and smooth-out. The constructor takes the saved operation
 * type and density before the XAML loads, then fills the two text boxes from SculpturingSettings.
 * Each text box holds a unit-formatted string; on focus it is re-parsed into a plain number for
 * editing, and on lost focus or mouse leave it is parsed again, corrected, reformatted and written
 * back to SculpturingSettings in internal units. The slider and radio button handlers write their
 * values straight into SculpturingSettings.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ModifyTopography.Common.Settings;
using static ModifyTopography.Common.Settings.EditingSettings;
using ModifyTopography.Extensions;
using ModifyTopography.Others;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using ModifyTopography.Common.Entities;

namespace ModifyTopography.UI.EditModePanels
{
    public partial class SculpturingEditPanel : UserControl
    {
        public SculpturingEditPanel()
        {
            // Read before InitializeComponent because the slider and radio handlers write to these
            // same settings and could change them while the XAML loads.
            var sculpturingOperationType = SculpturingSettings.OperationType;
            var pointDensity = SculpturingSettings.PointDensity;
            
            InitializeComponent();
            
            SetDefaultGridDataInPanel();

            // Any operation type other than Gain selects smooth-out.
            if (sculpturingOperationType.Equals(SculpturingOperationType.Gain))
                radioButtonGain.IsChecked = true; 
            else
                radioButtonSmoothOut.IsChecked = true;
            
            // Setting the slider raises sliderPointDensity_ValueChanged, which stores the value
            // back as an int.
            sliderPointDensity.Value = pointDensity;
        }
        
        /// <summary>
        /// A stored value of -1 means unset and is replaced by the default before being shown. Both
        /// values are kept in internal units and are formatted for display by UnitsConverter.
        /// </summary>
        public void SetDefaultGridDataInPanel()
        {
            ///////////////// Gain Value ////////////////////////////
            SculpturingSettings.GainValue = SculpturingSettings.GainValue.Equals(-1)
                ? SculpturingSettings.DefaultGainValue
                : SculpturingSettings.GainValue;
            gainValueTextBox.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document,
                SculpturingSettings.GainValue);
            /////////////////// ShapeSize ////////////////////////////
            SculpturingSettings.ShapeSize = SculpturingSettings.ShapeSize.Equals(-1)
                ? SculpturingSettings.DefaultShapeSize
                : SculpturingSettings.ShapeSize;
            shapeSizeTextBox.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document,
                SculpturingSettings.ShapeSize);
        }

        /// <summary>
        /// Replaces the formatted text with a bare number for editing: the parse yields internal
        /// units, and ConvertFromInternalUnits turns that into display units. If parsing fails,
        /// value stays 0 and the box shows 0. The caret is placed at the end.
        /// </summary>
        private void gainValueTextBox_GotFocus(object sender, RoutedEventArgs args)
        {
            
            if (gainValueTextBox == null) return;

            double value = 0;
            PluginSettings.clOldConnector.TryParse(gainValueTextBox.Text.Replace(",", "."),
                PluginSettings.Units,
                InternalUnitType.UT_Distance_Angle, ref value);

            var result = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document,
                value, InternalUnitType.UT_Distance_Angle);
            // ToString follows the current culture, so a comma decimal separator is changed to a
            // dot to match what the parsers and the input filter expect.
            gainValueTextBox.Text = result.ToString().Replace(",", ".");
            gainValueTextBox.SelectionStart = gainValueTextBox.Text.Length;
            gainValueTextBox.SelectionLength = 0;
        }
        
        private void gainValueTextBox_LostFocus(object sender, RoutedEventArgs args)
        {
            txbGainValue_Update();
        }
        
        private void gainValueTextBox_MouseLeave(object sender, MouseEventArgs args)
        {
            txbGainValue_Update();
        }

        /// <summary>
        /// Shared by lost focus and mouse leave, so it can run several times on the same text. It
        /// parses the text and corrects the value, then shows it formatted with units and stores it
        /// in SculpturingSettings.GainValue.
        /// </summary>
        private void txbGainValue_Update()
        {
            double value = 0;
            
            var parseResult = PluginSettings.clOldConnector.TryParse(gainValueTextBox.Text.Replace(",", "."),
                PluginSettings.Units,
                InternalUnitType.UT_Distance_Angle, ref value);
                
            // Unparseable text resets the gain to its default.
            if(!parseResult)
                value = SculpturingSettings.DefaultGainValue;
            
            // Values too close to zero are pushed out to the minimum while keeping their sign, so
            // the gain may be negative; for example, with a minimum of 0.1, -0.05 becomes -0.1.
            if (Math.Abs(value) < SculpturingSettings.MinimumGainValue)
                value = value.GetSign() * SculpturingSettings.MinimumGainValue;
                    
            var result = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document,
                value, InternalUnitType.UT_Distance_Angle);

            gainValueTextBox.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document, value);
            gainValueTextBox.SelectionStart = gainValueTextBox.Text.Length;
            gainValueTextBox.SelectionLength = 0;

            // The stored gain is value converted out of internal units and back again.
            SculpturingSettings.GainValue = PluginSettings.clOldConnector.ConvertToInternalUnits(
                GlobalSettings.Document, result, InternalUnitType.UT_Distance_Angle);
        }

        /// <summary>
        /// Marks typed text as handled, which rejects it, when it holds anything other than digits,
        /// a dot or a minus sign. The minus sign is allowed because the gain can be negative. On a
        /// rejection the existing text also loses its spaces.
        /// </summary>
        private void gainValueTextBox_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            if (gainValueTextBox == null) return;
            
            var regex = new Regex("[^0-9.-]");
            args.Handled = regex.IsMatch(args.Text);
            if (args.Handled)
            {
                var textBox = (TextBox) sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }
        
        private void gainValueTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            (sender as TextBox)!.SelectAll();
        }
 
        /// <summary>
        /// Same edit-mode conversion as gainValueTextBox_GotFocus, applied to the shape size.
        /// </summary>
        private void shapeSizeTextBox_GotFocus(object sender, RoutedEventArgs args)
        {
            if (shapeSizeTextBox == null) return;

            double value = 0;
            PluginSettings.clOldConnector.TryParse(shapeSizeTextBox.Text.Replace(",", "."),
                PluginSettings.Units,
                InternalUnitType.UT_Distance_Angle, ref value);

            var result = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document,
                value, InternalUnitType.UT_Distance_Angle);
            shapeSizeTextBox.Text = result.ToString().Replace(",", ".");
            shapeSizeTextBox.SelectionStart = shapeSizeTextBox.Text.Length;
            shapeSizeTextBox.SelectionLength = 0;
        }
        
        private void shapeSizeTextBox_LostFocus(object sender, RoutedEventArgs args)
        {
            txbShapeSize_Update();
        }
        
        private void shapeSizeTextBox_MouseLeave(object sender, MouseEventArgs args)
        {
            txbShapeSize_Update();
        }

        /// <summary>
        /// Differs from the gain update: the shape size is never negative, and any value below the
        /// minimum is reset to the default instead of being clamped to the minimum.
        /// </summary>
        private void txbShapeSize_Update()
        {
            double value = 0;
            var parseResult = PluginSettings.clOldConnector.TryParse(shapeSizeTextBox.Text.Replace(",", "."),
                                  PluginSettings.Units,
                                  InternalUnitType.UT_Distance_Angle, ref value);
            // For example, if the minimum were 1, a typed 0.5 would not become 1 but the default
            // shape size.
            if(!parseResult || value < SculpturingSettings.MinimumShapeSize)
                value = SculpturingSettings.DefaultShapeSize;
                    
            var result = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document,
                value, InternalUnitType.UT_Distance_Angle);

            shapeSizeTextBox.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document, value);
            shapeSizeTextBox.SelectionStart = shapeSizeTextBox.Text.Length;
            shapeSizeTextBox.SelectionLength = 0;

            SculpturingSettings.ShapeSize = PluginSettings.clOldConnector.ConvertToInternalUnits(
                GlobalSettings.Document, result, InternalUnitType.UT_Distance_Angle);
        }

        private void shapeSizeTextBox_PreviewTextInput(object sender, TextCompositionEventArgs args)
        {
            if (shapeSizeTextBox == null) return;
            
            // Unlike the gain filter, no minus sign is accepted here.
            var regex = new Regex("[^0-9.]");
            args.Handled = regex.IsMatch(args.Text);
            if (args.Handled)
            {
                var textBox = (TextBox) sender;
                textBox.Text = textBox.Text.Trim().Replace(" ", string.Empty);
            }
        }
        
        private void shapeSizeTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            (sender as TextBox)!.SelectAll();
        }

        private void sliderPointDensity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            // The cast truncates a fractional slider value, so 7.9 is stored as 7.
            SculpturingSettings.PointDensity = (int)sliderPointDensity.Value;
        }

        /// <summary>
        /// Shared by both radio buttons. The sender is identified by its Name, and any button other
        /// than radioButtonGain selects smooth-out.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs args)
        {
            var chb = (RadioButton)sender;
            if (chb.Name.Equals(radioButtonGain.Name))
                SculpturingSettings.OperationType = SculpturingOperationType.Gain;
            else
                SculpturingSettings.OperationType = SculpturingOperationType.SmoothOut;
        }
    }
}
