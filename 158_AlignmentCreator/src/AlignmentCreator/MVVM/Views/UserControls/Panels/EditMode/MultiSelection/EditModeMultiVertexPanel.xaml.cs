using AlignmentCreator.Common.Modes.EditMode.Data.Alignment;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Geomagic;
using AlignmentCreator.Common.Modes.EditMode.Geomagic.Trajectory;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlignmentCreator.Common.Data.Enums;
using WindowTools = AlignmentCreator.Others.WindowTools;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection
{
    /// <summary>
    /// Interaction logic for EditModeMultiVertexPanel.xaml
    /// </summary>
    public partial class EditModeMultiVertexPanel : UserControl
    {
        private Document _document;
        private Common.Modes.EditMode.Management.EditMode _editMode;
        internal ElevationSettingsViewModel _dataContext;
        /// <summary>
        /// Builds the panel for a multi-vertex selection. The view model is created after
        /// InitializeComponent so the named controls exist, and SetDefaultData runs last so the
        /// fields start at zero.
        /// </summary>
        public EditModeMultiVertexPanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
        {
            _document = doc;
            _editMode = editMode;

            InitializeComponent();

            _dataContext = new ElevationSettingsViewModel(doc, editMode);
            this.DataContext = _dataContext;
            SetDefaultData();
        }

        /// <summary>
        /// Shows the number of selected vertices
        /// </summary>
        /// <param name="count">Number of selected vertices</param>
        public void SetSelectedVerticesCount(int count)
        {
            txt_SelectedVerticesCount.Text = count.ToString();
        }

        /// <summary>
        /// Updates panel text boxes values to default
        /// </summary>
        /// input parameters : none
        /// output parameters : none
        /// exceptions : none
        public void SetDefaultData()
        {
            // Zero converts to zero in any unit; the conversion only gives the text the same
            // display format as a real value.
            double convertValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, 0, InternalUnitType.UT_Length);
            tb_ArcRadius.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(convertValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);


            // Reuses the zero from above, so elevation and arc radius start with the same
            // formatted text.
            tb_Elevation.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(convertValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);
        }

        /// <summary>
        /// Handles the MouseLeave event.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The event arguments.</param>
        private void MouseLeave_EventHandler(object sender, MouseEventArgs e)
        {
            // Clearing focus when the mouse leaves raises LostFocus on a text box being edited, so
            // a typed value is applied without pressing Enter or Tab.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this.tb_Elevation), null); //clear keyboard focus
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// Handles the MouseDoubleClick event for the specified object.
        /// </summary>
        private void MouseDoubleClick_EventHandler(object a, System.Windows.Input.MouseButtonEventArgs b)
        {
            (a as TextBox).SelectAll();
        }
        /// <summary>
        /// Handles the LostFocus event for the specified object.
        /// </summary>
        /// <param name="a">The object on which the event was triggered.</param>
        /// <param name="b">The event arguments.</param>
        private void LostFocus_EventHandler(object a, RoutedEventArgs b)
        {
            TextBox tb = a as TextBox;

            // The status text is shown when the selected vertices differ; leaving such a field
            // must not parse it or overwrite the controller value.
            if (tb.Text.ToLower().Equals(AlignmentSetup.StatusTextPrimary.ToLower()))
            { return; }


            double value = 0;
            // Commas become dots so both decimal separators are accepted; the parsed value is in
            // internal units.
            bool valueParsed = AlignmentSetup.Connector.TryParse(tb.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length, out value);

            if (tb.Name.Equals(tb_ArcRadius.Name))
            {
                if (!valueParsed)
                {
                    WindowTools.BlinkError(tb_ArcRadius);
                    return;
                }

                // A negative radius is stored as its magnitude, so "-5" becomes 5.
                if (value < 0)
                {
                    value = Math.Abs(value);
                }
            }
            else if (tb.Name.Equals(tb_Elevation.Name))
            {
                if (!valueParsed)
                {
                    WindowTools.BlinkError(tb_Elevation);
                    return;
                }
            }

            // Update Textbox
            double convertValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, value, InternalUnitType.UT_Length);
            // The text is rewritten from the parsed value, so the field always shows the
            // normalized display format.
            tb.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(convertValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);
            tb.SelectionStart = tb.Text.Length; // Force focus on last character in the text box
            tb.SelectionLength = 0;

            // Update the translation parameter value
            if (tb.Name.Equals(tb_ArcRadius.Name))
            {
                // Only one branch runs because the handler is shared and the sender's name decides
                // which field it came from.
                _editMode._controller.VertexArcRadius = value;
            }
            else if (tb.Name.Equals(tb_Elevation.Name))
            {
                // Convert elevation input from project base point to reference elevation
                double elevation = value; // Value parameter argument is in internal units (feet)
                ElevationSettingsViewModel viewModel = this.DataContext as ElevationSettingsViewModel;
                if (viewModel != null && viewModel.SelectedElevationBase?.Elevation != null)
                {
                    // Display elevation is relative to the chosen base; adding the base elevation
                    // gives the stored value. With a base at 10 ft, typing 2 ft stores 12 ft.
                    elevation = elevation + viewModel.SelectedElevationBase.Elevation; // We add because the value in the tb arg is relative to the PBP
                }
                _editMode._controller.VertexElevation = elevation;

                // A valid elevation replaces any status text, so the base selector can be used
                // again.
                cb_ElevationBase.IsEnabled = true;
            }
        }

        /// <summary>
        /// Update Arc radius of the selected vertices
        /// </summary>
        /// <param name="stringValue">String representation of radius in feet</param>
        public void UpdateArcRadiusField(string stringValue, bool disableField = false)
        {
            // The status text is shown as it is and disables nothing on its own; only the
            // disableField argument disables the field.
            if (!stringValue.Equals(AlignmentSetup.StatusTextPrimary))
            {
                double value = 0;
                // A string that cannot be parsed falls back to 0 without an error.
                try { value = Double.Parse(stringValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture); } catch { }
                double convertValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_editMode.Document, value, InternalUnitType.UT_Length);
                tb_ArcRadius.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(convertValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);
            }
            else
            {
                tb_ArcRadius.Text = stringValue;
            }

            tb_ArcRadius.TextAlignment = disableField ? TextAlignment.Center : TextAlignment.Right;
            tb_ArcRadius.IsEnabled = !disableField;
        }

        /// <summary>
        /// Updates the elevation field with the specified value.
        /// </summary>
        /// <param name="stringValue">The value to update the elevation field with.</param>
        /// <param name="disableField">Specifies whether to disable the field.</param>
        /// input parameters : string stringValue, bool disableField = false
        /// output parameters : none
        /// exceptions : none
        public void UpdateElevationField(string stringValue, bool disableField = false)
        {
            if (!stringValue.Equals(AlignmentSetup.StatusTextPrimary))
            {
                double value = 0;
                try { value = Double.Parse(stringValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture); } catch { }

                // Without a data context the elevation field is left unchanged, including its
                // alignment and enabled state.
                if (this.DataContext == null) { return; }

                try
                {
                    // Convert elevation input to project base point relative elevation
                    double elevation = value; // Value parameter argument is in internal units (feet)
                    ElevationSettingsViewModel viewModel = this.DataContext as ElevationSettingsViewModel;
                    if (viewModel != null && viewModel.SelectedElevationBase?.Elevation != null)
                    {
                        // This is the inverse of LostFocus: the base elevation is subtracted to
                        // show a relative value. A stored 12 ft with a base at 10 ft shows 2 ft.
                        value = elevation - (double)viewModel.SelectedElevationBase?.Elevation;
                    }
                }
                catch { }

                double convertValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, value, InternalUnitType.UT_Length);
                tb_Elevation.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(convertValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);

                cb_ElevationBase.IsEnabled = true;
            }
            else
            {
                tb_Elevation.Text = stringValue;
                // A status text means mixed elevations, so changing the base would have no single
                // value to convert.
                cb_ElevationBase.IsEnabled = false;
            }

            tb_Elevation.TextAlignment = disableField ? TextAlignment.Center : TextAlignment.Right;
            tb_Elevation.IsEnabled = !disableField;
        }

        private void InterpolateButton_Click(object sender, RoutedEventArgs e)
        {
            // Interpolation is only started in edit mode; clicks in other modes are ignored.
            if (!UIControlHandler.ActiveMode.Equals(UIAlignmentModes.EditMode)) return;

            _editMode.Operation = Common.Data.Enums.EditModeOperation.InterpolateVertices;
            // Clears the current selection so that the next pick starts the interpolation.
            WindowTools.CancelSelection(true);
        }
        /// <summary>
        /// Handles the click event of the Apply button.
        /// </summary>
        /// <param name="a">The object that triggered the event.</param>
        /// <param name="b">The event arguments.</param>
        private void Apply_EventHandler(object a, RoutedEventArgs b)
        {
            ElevationSettingsViewModel viewModel = this.DataContext as ElevationSettingsViewModel;
            // Apply does nothing until the data context is an ElevationSettingsViewModel.
            if (viewModel == null) { return; }

            viewModel.EditCurveSettings();
        }
    }
}
