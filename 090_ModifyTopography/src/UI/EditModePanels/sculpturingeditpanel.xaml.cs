/*
 * Edits the sculpturing settings shared through EditingSettings.SculpturingSettings. The
 * constructor reads the operation type and point density, fills the gain and shape-size boxes,
 * then sets the radio buttons and slider, whose handlers write straight back to the settings. Each
 * text box goes through the same cycle: PreviewTextInput rejects non-numeric characters; GotFocus
 * re-parses the text and shows a bare converted number for editing; LostFocus or MouseLeave parse
 * it again, replace bad input, show the formatted value and store it. The gain box accepts a minus
 * sign and keeps a minimum magnitude, while the shape-size box allows no minus and falls back to
 * its default.
 */
using MLED;
using System.Windows;
using System.Windows.Controls;
using ModifyTopography.Common.Settings;
using ModifyTopography.Common.Entities;
using ModifyTopography.Extensions;
using ModifyTopography.Others;

namespace ModifyTopography.UI.EditModePanels
{
    public partial class SculpturingEditPanel : UserControl
    {
        public SculpturingEditPanel()
        {
            // Both values are captured before InitializeComponent, because control setup may fire
            // the slider and radio handlers that write these same settings.
            var sculpturingOperationType = EditingSettings.SculpturingSettings.OperationType;
            var pointDensity = EditingSettings.SculpturingSettings.PointDensity;

            InitializeComponent();
            SetDefaultGridDataInPanel();

            // Any operation type other than Gain selects SmoothOut. Checking a button fires
            // RadioButton_Checked, which writes the same type back.
            if (sculpturingOperationType.Equals(SculpturingOperationType.Gain))
            {
                radioButtonGain.IsChecked = true;
            }
            else
            {
                radioButtonSmoothOut.IsChecked = true;
            }

            // If this changes the slider value, sliderPointDensity_ValueChanged stores it,
            // truncated to int.
            sliderPointDensity.Value = pointDensity;
        }

        /// <summary>
        /// A value of -1 marks a setting that has not been set yet, and it is replaced by its
        /// default. For example, a GainValue of -1 becomes DefaultGainValue before it is formatted.
        /// </summary>
        public void SetDefaultGridDataInPanel()
        {
            EditingSettings.SculpturingSettings.GainValue = EditingSettings.SculpturingSettings.GainValue.Equals(-1) ?
                EditingSettings.SculpturingSettings.DefaultGainValue : EditingSettings.SculpturingSettings.GainValue;

            // Both boxes are shown through UnitsConverter.FormatingWithConvert for the current
            // document, the same formatter the update methods use on commit.
            gainValueTextBox.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document,
                EditingSettings.SculpturingSettings.GainValue);

            EditingSettings.SculpturingSettings.ShapeSize = EditingSettings.SculpturingSettings.ShapeSize.Equals(-1) ?
                EditingSettings.SculpturingSettings.DefaultShapeSize : EditingSettings.SculpturingSettings.ShapeSize;

            shapeSizeTextBox.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document,
                EditingSettings.SculpturingSettings.ShapeSize);
        }

        /// <summary>
        /// The parse result is discarded, so the box shows ConvertFromInternalUnits of whatever
        /// gainValue holds after the call, starting from 0. Commas are treated as decimal points
        /// before parsing, and the caret is then put at the end.
        /// </summary>
        private void gainValueTextBox_GotFocus(object sender, RoutedEventArgs args)
        {
            if (gainValueTextBox is null) return;

            double gainValue = 0;

            _ = PluginSettings.clOldConnector.TryParse(gainValueTextBox.Text.Replace(",", "."), PluginSettings.Units, InternalUnitType.qqqqUT_Number, ref gainValue);

            var convertedValue = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document, gainValue, InternalUnitType.qqqqUT_Number);

            gainValueTextBox.Text = convertedValue.ToString().Replace(",", ".");
            gainValueTextBox.SelectionStart = gainValueTextBox.Text.Length;
            gainValueTextBox.SelectionLength = 0;
        }

        private void gainValueTextBox_LostFocus(object sender, RoutedEventArgs args)
        {
            txbGainValue_Update();
        }

        /// <summary>
        /// Commits on mouse leave as well as on focus loss, so the setting is updated even while
        /// the box keeps focus.
        /// </summary>
        private void gainValueTextBox_MouseLeave(object sender, System.Windows.Input.MouseEventArgs args)
        {
            txbGainValue_Update();
        }

        private void txbGainValue_Update()
        {
            double localGain = 0;

            var success = PluginSettings.clOldConnector.TryParse(gainValueTextBox.Text.Replace(",", "."), PluginSettings.Units, InternalUnitType.qqqqUT_Number, ref localGain);

            //Если конвертация не произошла, то ставим дефолтный параметр
            if (!success)
                localGain = EditingSettings.SculpturingSettings.DefaultGainValue;

            // Only the magnitude is compared, so negative input passes if its absolute value
            // reaches MinimumGainValue. A smaller magnitude is replaced by MinimumGainValue
            // multiplied by localGain.GetSign().
            if (System.Math.Abs(localGain) < EditingSettings.SculpturingSettings.MinimumGainValue)
                localGain = localGain.GetSign() * EditingSettings.SculpturingSettings.MinimumGainValue;

            // This conversion uses the clamped localGain, and its result is converted back with
            // ConvertToInternalUnits to become the stored GainValue. The text box instead shows
            // localGain formatted by UnitsConverter.
            var convertedValue = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document, localGain, InternalUnitType.qqqqUT_Number);

            gainValueTextBox.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document, localGain);
            gainValueTextBox.SelectionStart = gainValueTextBox.Text.Length;
            gainValueTextBox.SelectionLength = 0;

            //Сразу обновляем поле Gain в настройках
            EditingSettings.SculpturingSettings.GainValue = PluginSettings.clOldConnector.ConvertToInternalUnits(GlobalSettings.Document, convertedValue, InternalUnitType.qqqqUT_Number);
        }

        /// <summary>
        /// Blocks typed text containing any character other than digits, '.' or '-'. Where '-' or
        /// '.' appear is not checked here, so malformed numbers are left to TryParse on commit.
        /// </summary>
        private void gainValueTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs args)
        {
            if (gainValueTextBox is null) return;

            //Проверяем совпадение с регуляркой
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9.-]");

            //Выставляем значение
            args.Handled = regex.IsMatch(args.Text);

            //Обрезка значения
            if (args.Handled)
            {
                // When a character is rejected, spaces are also stripped from the text already in
                // the box.
                var txt = (TextBox)sender;

                txt.Text = txt.Text.Trim().Replace(" ", string.Empty);
            }
        }

        /// <summary>
        /// Double-click selects all of the text, replacing the caret-at-end placement set on focus.
        /// </summary>
        private void gainValueTextBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs args) =>
            (sender as TextBox).SelectAll();

        /// <summary>
        /// Same focus behaviour as the gain box: the parse result is discarded and a bare converted
        /// number is shown for editing.
        /// </summary>
        private void shapeSizeTextBox_GotFocus(object sender, RoutedEventArgs args)
        {
            if (shapeSizeTextBox is null) return;

            double shapeSize = 0;

            _ = PluginSettings.clOldConnector.TryParse(shapeSizeTextBox.Text.Replace(",", "."), PluginSettings.Units, InternalUnitType.qqqqUT_Number, ref shapeSize);

            var converted = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document, shapeSize, InternalUnitType.qqqqUT_Number);

            shapeSizeTextBox.Text = converted.ToString().Replace(",", ".");
            shapeSizeTextBox.SelectionStart = shapeSizeTextBox.Text.Length;
            shapeSizeTextBox.SelectionLength = 0;
        }

        private void shapeSizeTextBox_LostFocus(object sender, RoutedEventArgs args)
        {
            txbShapeSize_Update();
        }

        private void shapeSizeTextBox_MouseLeave(object sender, System.Windows.Input.MouseEventArgs args)
        {
            txbShapeSize_Update();
        }

        private void txbShapeSize_Update()
        {
            double localShapeSize = 0;

            // Unlike gain, there is no sign handling here. A failed parse or a value below
            // MinimumShapeSize is replaced by DefaultShapeSize, not clamped to the minimum.
            var success = PluginSettings.clOldConnector.TryParse(shapeSizeTextBox.Text.Replace(",", "."), PluginSettings.Units, InternalUnitType.qqqqUT_Number, ref localShapeSize);

            //Если конвертация не произошла или меньше минимального, то ставим дефолтный параметр
            if (!success || localShapeSize < EditingSettings.SculpturingSettings.MinimumShapeSize)
                localShapeSize = EditingSettings.SculpturingSettings.DefaultShapeSize;

            // The stored ShapeSize is localShapeSize converted out of and back into internal
            // units, while the box shows the formatted localShapeSize.
            var convertedValue = PluginSettings.clOldConnector.ConvertFromInternalUnits(GlobalSettings.Document, localShapeSize, InternalUnitType.qqqqUT_Number);

            shapeSizeTextBox.Text = UnitsConverter.FormatingWithConvert(GlobalSettings.Document, localShapeSize);
            shapeSizeTextBox.SelectionStart = shapeSizeTextBox.Text.Length;
            shapeSizeTextBox.SelectionLength = 0;

            //Сразу обновляем поле ShapeSize в настройках
            EditingSettings.SculpturingSettings.ShapeSize = PluginSettings.clOldConnector.ConvertToInternalUnits(GlobalSettings.Document, convertedValue, InternalUnitType.qqqqUT_Number);
        }

        /// <summary>
        /// This pattern leaves out '-', so only digits and '.' can be typed into the shape-size
        /// box.
        /// </summary>
        private void shapeSizeTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs args)
        {
            if (shapeSizeTextBox is null) return;

            //Проверяем совпадение с регуляркой
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9.]");

            //Выставляем значение
            args.Handled = regex.IsMatch(args.Text);

            //Обрезка значения
            if (args.Handled)
            {
                var txt = (TextBox)sender;

                txt.Text = txt.Text.Trim().Replace(" ", string.Empty);
            }
        }

        private void shapeSizeTextBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs args) =>
            (sender as TextBox).SelectAll();

        /// <summary>
        /// The int cast truncates fractional slider values; for example, 3.7 is stored as 3.
        /// </summary>
        private void sliderPointDensity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            EditingSettings.SculpturingSettings.PointDensity = (int)sliderPointDensity.Value;
        }

        /// <summary>
        /// Shared by both radio buttons. Any sender whose Name differs from radioButtonGain's sets
        /// SmoothOut.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs args)
        {
            var btn = (RadioButton)sender;

            if (btn.Name.Equals(radioButtonGain.Name))
            {
                EditingSettings.SculpturingSettings.OperationType = SculpturingOperationType.Gain;
            }
            else
            {
                EditingSettings.SculpturingSettings.OperationType = SculpturingOperationType.SmoothOut;
            }
        }
    }
}
