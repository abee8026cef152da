/*
 * Code-behind for a panel that edits the arc radius and elevation of several selected vertices at
 * once. The constructor sets a MultiVertexViewModel as DataContext and fills both boxes with a
 * formatted zero. When a box loses focus, its text is parsed, rewritten in display format and
 * pushed to the edit mode's controller. UpdateArcRadiusField and UpdateElevationField work the
 * other way, showing controller values or the status text. Elevations are shown relative to the
 * view model's SelectedElevationBase: the base is added when a value is sent and subtracted when
 * it is displayed.
 */
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using static AlignmentCreator.Common.UIController.UIControlHandler;
using AlignmentCreator.Common.Data.Enums;


namespace AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection
{
    /// <summary>
    /// Interaction logic for EditModeMultiVertexPanel.xaml
    /// </summary>
    public partial class EditModeMultiVertexPanel : UserControl
    {
        /// <summary>
        /// Document used for unit conversion when the box text is formatted.
        /// </summary>
        Document _doc;
        /// <summary>
        /// Edit mode whose controller receives the entered radius and elevation, and whose
        /// Operation the interpolate button switches.
        /// </summary>
        private Common.Modes.EditMode.Management.EditMode _editMode;
        internal MultiVertexViewModel ViewModel;


        public EditModeMultiVertexPanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
        {
            _doc = doc;
            _editMode = editMode;
            InitializeComponent();
            ViewModel = new MultiVertexViewModel(doc, editMode);
            DataContext = ViewModel;
            SetDefaultData();
        }

        private void textBox_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clearing logical focus in the boxes' focus scope and then keyboard focus ends
            // editing as soon as the pointer leaves, so a focus-loss handler such as
            // textBox_LostFocus can apply the entry without a click elsewhere.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(ElevationTextBox), null);
            Keyboard.ClearFocus();
        }

        public void SetSelectedVerticesCount(int count)
        {
            // The count is shown as plain text, with no unit formatting.
            VertexCountText.Text = count.ToString();
        }

        public void SetDefaultData()
        {
            // Zero, converted from internal feet and formatted in the current units, is the
            // starting text of both boxes; commas become dots so the formatter always gets a dot
            // decimal separator, whatever ToString produced for the culture.
            double d = AlignmentSetup.Connector.ConvertFromInternalUnits(_doc, 0, InternalUnitType.Feet);
            ArcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(d.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet);
            ElevationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(d.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet);
        }

        private void textBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox sdr = sender as TextBox;
            // When the field shows AlignmentSetup.StatusTextPrimary (compared ignoring case), there is no
            // number to apply, so nothing is parsed or sent to the controller.
            bool isDefalutValue = sdr.Text.ToLower().Equals(AlignmentSetup.StatusTextPrimary.ToLower());

            if (isDefalutValue)
                return;

            double value = 0;
            // Commas are turned into dots first, so 2,5 is read the same as 2.5; value is then
            // treated as internal units by the conversion below.
            bool succeed = AlignmentSetup.Connector.TryParse(sdr.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet, ref value);


            if (sdr.Name.Equals(ArcRadiusTextBox.Name))
            {
                // An unparsable radius only blinks the box: its text stays as typed and the
                // controller is not updated.
                if (!succeed)
                {
                    WindowTools.BlinkError(ArcRadiusTextBox);
                    return;
                }

                // The sign of a radius is dropped, so an entry of -5 is applied as 5.
                if (value < 0)
                {
                    value = Math.Abs(value);
                }

            }
            else if (sdr.Name.Equals(ElevationTextBox.Name))
            {
                if (!succeed)
                {
                    WindowTools.BlinkError(ElevationTextBox);
                    return;
                }
            }

            // The parsed value is converted back and formatted, which replaces the user's text
            // with the display form; the caret is then moved to the end.
            double dvalue = AlignmentSetup.Connector.ConvertFromInternalUnits(_doc, value, InternalUnitType.Feet);
            sdr.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(dvalue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet);
            sdr.SelectionStart = sdr.Text.Length;
            sdr.SelectionLength = 0;

            if (sdr.Name.Equals(ArcRadiusTextBox.Name))
                _editMode._controller.VertexArcRadius = value;

            else if (sdr.Name.Equals(ElevationTextBox.Name))
            {
                // The typed elevation is relative to the selected base, so the base is added
                // before sending: 3 typed over a base of 10 sends 13, and with no base the typed
                // value is sent unchanged.
                var a = value;
                if (DataContext is MultiVertexViewModel vm)
                {
                    if (vm?.SelectedElevationBase?.Elevation is not null && vm?.SelectedElevationBase?.Elevation is double el)
                        a = a + el;
                }

                _editMode._controller.VertexElevation = a;
                // Re-enables the base selector, which UpdateElevationField disables while the box
                // shows the status text.
                ElevationBaseComboBox.IsEnabled = true;
            }


        }

        public void UpdateArcRadiusField(string stringValue, bool disableField = false)
        {
            // isDefaultStringValue is true when the text is not StatusTextPrimary, and only then
            // is the text parsed as an invariant-culture number in internal units; a parse failure
            // is swallowed and leaves val at 0, so the box shows a formatted zero.
            bool isDefaultStringValue = !stringValue.Equals(AlignmentSetup.StatusTextPrimary);
            if (isDefaultStringValue)
            {
                double val = 0;
                try
                {
                    val = double.Parse(stringValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }

                var a = AlignmentSetup.Connector.ConvertFromInternalUnits(_editMode.ModeDocument, val, InternalUnitType.Feet);

                ArcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(a.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet);
            }
            else
            {
                ArcRadiusTextBox.Text = stringValue;
            }

            // With disableField the text is centred and the box disabled; otherwise it is
            // right-aligned and editable.
            ArcRadiusTextBox.TextAlignment = disableField ? TextAlignment.Center : TextAlignment.Right;
            ArcRadiusTextBox.IsEnabled = !disableField;
        }

        public void UpdateElevationField(string stringValue, bool disableField = false)
        {
            bool isDefaultStringValue = !stringValue.Equals(AlignmentSetup.StatusTextPrimary);
            if (isDefaultStringValue)
            {
                double val = 0;
                try
                {
                    val = double.Parse(stringValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                {
                }



                // Without a DataContext the method returns here, so the box's text, alignment and
                // enabled state stay as they were.
                if (this is null || DataContext is null)
                    return;

                // Subtracting the selected base gives the relative value the user edits, the
                // inverse of textBox_LostFocus: 13 over a base of 10 shows 3. If DataContext is
                // not a MultiVertexViewModel, the cast throws, the exception is swallowed and val
                // is shown without adjustment.
                try
                {
                    var envElevations = (MultiVertexViewModel)DataContext;
                    if (envElevations?.SelectedElevationBase?.Elevation is not null)
                        val -= (double)envElevations?.SelectedElevationBase?.Elevation;
                }
                catch 
                { }


                var a = AlignmentSetup.Connector.ConvertFromInternalUnits(_doc, val, InternalUnitType.Feet);
                ElevationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(a.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet);
                ElevationBaseComboBox.IsEnabled = true;
            }
            else
            {
                ElevationTextBox.Text = stringValue;
                // The status text carries no number to rebase, so the base selector stays disabled
                // until a numeric value is shown or entered.
                ElevationBaseComboBox.IsEnabled = false;

            }

            ElevationTextBox.TextAlignment = disableField ? TextAlignment.Center : TextAlignment.Right;
            ElevationTextBox.IsEnabled = !disableField;

        }

        private void ibt_InterpolateVertices_Click(object sender, RoutedEventArgs e)
        {
            // Only acts while the UI is in edit mode.
            if (!ActiveMode.Equals(UIAlignmentModes.EditMode))
                return;

            _editMode.Operation = EditModeOperation.InterpolateVertices;
            WindowTools.CancelSelection(true);

        }

        private void btt_RearrangeLocalData_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless DataContext is a MultiVertexViewModel, which does the
            // rearranging itself.
            if (DataContext is not MultiVertexViewModel viewModel)
                return;

            viewModel.RearrangeLocalData();
        }

        
    }
}
