/*
 * Backs the edit-mode panel for several selected control points, with one box for a shared arc
 * radius and one for an elevation measured from a chosen base. A CurveSettingsViewModel3 is the
 * DataContext and supplies that base, SelectedElevationBase. User edits go through
 * ValidateInputField, which writes internal values to the edit mode's controller. The controller
 * side pushes values back through UpdateArcRadiusField and UpdateElevationField as
 * invariant-culture internal numbers or the status text. The elevation base is added on the way in
 * and subtracted on the way out, so the box always shows a height relative to that base.
 */
using Autodesk.Revit.DB;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlignmentCreator.Others;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection
{
    /// <summary>
    /// Interaction logic for EditModeMultiControlPointPanel.xaml
    /// </summary>
    public partial class EditModeMultiControlPointPanel : UserControl
    {
        private Document doc;
        private Common.Modes.EditMode.Management.EditMode editMode;
        /// <summary>
        /// The same instance is set as DataContext; OnAutoFitClicked and the elevation methods read
        /// it back from DataContext.
        /// </summary>
        internal CurveSettingsViewModel3 viewModel;

        public EditModeMultiControlPointPanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
        {
            this.doc = doc;
            this.editMode = editMode;

            InitializeComponent();
            viewModel = new CurveSettingsViewModel3(doc, editMode);
            DataContext = viewModel;
       
            // Runs after the XAML controls and the DataContext exist, since it writes two text
            // boxes.
            SetDefaultData();
        }

        public void SetSelectedControlPointsCount(int count)
        {
            txtSelectCount.Text = count.ToString();
        }

        /// <summary>
        /// Shows a length of 0 in both boxes, formatted in the project's length unit.
        /// </summary>
        public void SetDefaultData()
        {
            //Arc Radius
            double true0 = AlignmentSetup.Connector.ConvertFromInternalUnits(doc, 0, InternalUnitType.Length);

            arcStableRadius.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(true0.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);

            //Elevation
            double true1 = AlignmentSetup.Connector.ConvertFromInternalUnits(doc, 0, InternalUnitType.Length);

            signedViewElevationTxtBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(true1.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
        }

        private void CloseKeyboard(object sender, MouseEventArgs e)
        {
            // When mouse leave the window, the textbox is not updated
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(signedViewElevationTxtBox), null);
            Keyboard.ClearFocus();
        }
        private void SelectTextBoxContent(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// Both boxes share this handler and are told apart by Name. A failed parse blinks that box
        /// and changes nothing. A negative radius is made positive, while a negative elevation is
        /// kept as entered.
        /// </summary>
        private void ValidateInputField(object sender, RoutedEventArgs e)
        {
            TextBox txtBox = sender as TextBox;

            // If the user don't modify the control box text, the event is not applied
            if (txtBox.Text.ToLower().Equals(AlignmentSetup.StatusTextPrimary.ToLower())) return;


            double inputValue = 0;
            bool success = AlignmentSetup.Connector.TryParse(txtBox.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref inputValue);

            // Radius branch: for example, "-300" parses and continues as a positive 300 in
            // internal length.
            if (arcStableRadius.Name.Equals(txtBox.Name))
            {
                if (!success)
                {
                    //Failed to parse user input: the control value is cancelled
                    WindowTools.BlinkError(arcStableRadius);
                    return;
                }
                else
                {
                    //if the radius value is negative, the radius of the arc is set to positive
                    if (inputValue < 0)
                    {
                        inputValue = Math.Abs(inputValue);
                    }
                }
            }
            // Elevation branch: only a parse failure stops it, so values below the base are
            // allowed.
            if (signedViewElevationTxtBox.Name.Equals(txtBox.Name))
            {
                if (!success)
                {
                    //Failed to parse user input: the control value is cancelled
                    WindowTools.BlinkError(signedViewElevationTxtBox);
                    return;
                }
            }

            // Rewrites the accepted input in project units, so the box shows the normalized value,
            // including the sign removed from a radius.
            double unitValue = AlignmentSetup.Connector.ConvertFromInternalUnits(doc, inputValue, InternalUnitType.Length);

            txtBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(unitValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
            txtBox.SelectionStart = txtBox.Text.Length;
            txtBox.SelectionLength = 0;

            if (arcStableRadius.Name.Equals(txtBox.Name))
            {
                editMode._controller.ControlPointArcRadius = inputValue;
            }
            else if (signedViewElevationTxtBox.Name.Equals(txtBox.Name))
            {
                // The controller gets an absolute elevation: the typed value plus the selected
                // base. For example, a typed 2 with a base at 10 sends 12, both in internal units.
                double value = inputValue;

                CurveSettingsViewModel3 asViewModel = DataContext as CurveSettingsViewModel3;
                if (asViewModel != null)
                {
                    if (asViewModel?.SelectedElevationBase?.Elevation != null)
                    {
                        value += asViewModel.SelectedElevationBase.Elevation;
                    }
                }

                editMode._controller.ControlPointElevation = value;


                // A valid elevation enables the view-type combo box; UpdateElevationField disables
                // it again when the status text is shown.
                signedViewTypeComboBox.IsEnabled = true;
            }
        }
        /// <summary>
        /// The string holds an internal length in invariant-culture form or the status text.
        /// Unparsable text falls back to 0, and the status text is shown as is. disableField
        /// centers the text and disables the box.
        /// </summary>
        public void UpdateArcRadiusField(string stringValue, bool disableField = false)
        {
            if (!stringValue.Equals(AlignmentSetup.StatusTextPrimary))
            {
                double internalValue = 0;

                try
                {
                    internalValue = double.Parse(stringValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch { }

                // Converts with the edit mode's ModeDocument instead of the doc field, for example
                // showing an internal 1.0 as 304.8 in a millimeter project.
                double unitValue = AlignmentSetup.Connector.ConvertFromInternalUnits(editMode.ModeDocument, internalValue, InternalUnitType.Length);

                arcStableRadius.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(unitValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
            }
            else
            {
                arcStableRadius.Text = stringValue;
            }

            arcStableRadius.TextAlignment = disableField ? TextAlignment.Center : TextAlignment.Right;
            arcStableRadius.IsEnabled = !disableField;
        }
        /// <summary>
        /// Does the reverse of the elevation branch in ValidateInputField by subtracting the
        /// selected base: an absolute 12 with a base at 10 shows as 2.
        /// </summary>
        public void UpdateElevationField(string stringValue, bool disableField = false)
        {
            if (!stringValue.Equals(AlignmentSetup.StatusTextPrimary))
            {
                double internalValue = 0;

                try
                {
                    internalValue = double.Parse(stringValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch { }

                // With no DataContext the method returns here, before the text, alignment or
                // enabled state change.
                if (this == null || DataContext == null) return;

                try
                {
                    CurveSettingsViewModel3 panelVM = (CurveSettingsViewModel3)DataContext ;
                    if (panelVM?.SelectedElevationBase?.Elevation != null)
                    {
                        internalValue -= panelVM?.SelectedElevationBase?.Elevation ?? 0;
                    }
                }
                catch { }

                double unitValue = AlignmentSetup.Connector.ConvertFromInternalUnits(doc, internalValue, InternalUnitType.Length);

                signedViewElevationTxtBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(unitValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
                signedViewTypeComboBox.IsEnabled = true;
            }
            else
            {
                signedViewElevationTxtBox.Text = stringValue;
                // The status text is shown without a value, and the view-type combo box is
                // disabled while it is shown.
                signedViewTypeComboBox.IsEnabled = false;
            }

            signedViewElevationTxtBox.TextAlignment = disableField ? TextAlignment.Center : TextAlignment.Right;
            signedViewElevationTxtBox.IsEnabled = !disableField;
        }

        /// <summary>
        /// Recomputing heights is left entirely to the view model; nothing happens if the
        /// DataContext is not a CurveSettingsViewModel3.
        /// </summary>
        private void OnAutoFitClicked(object sender, RoutedEventArgs e)
        {
            CurveSettingsViewModel3 viewModel = DataContext as CurveSettingsViewModel3;
            if (viewModel == null) return;

            viewModel.AutoFitHeights();
        }
    }
}
