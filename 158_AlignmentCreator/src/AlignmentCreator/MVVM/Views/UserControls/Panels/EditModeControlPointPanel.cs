using AlignmentCreator.Common.Modes.EditMode.Data.Alignment;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Common.UIController;
using Autodesk.Revit.DB;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WindowTools = AlignmentCreator.Others.WindowTools;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Common.Data.Enums;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels
{
    /// <summary>
    /// Interaction logic for EditModeControlPointPanel.xaml
    /// </summary>
    public partial class EditModeControlPointPanel : UserControl
    {
        private Document _document;
        private Common.Modes.EditMode.Management.EditMode _editMode;
        internal CurveTypeEditorViewModel ViewModel;
        /// <summary>
        /// Unlike the multi-vertex panel, SetDefaultData runs before the view model is set, so it
        /// must not depend on DataContext.
        /// </summary>
        public EditModeControlPointPanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
        {
            _document = doc;
            _editMode = editMode;

            InitializeComponent();
            SetDefaultData();

            ViewModel = new CurveTypeEditorViewModel(doc, editMode);
            this.DataContext = ViewModel;
        }

        /// <summary>
        /// Updates panel text boxes values to default
        /// </summary>
        /// input parameters : none
        /// output parameters : none
        /// exceptions : none
        public void SetDefaultData()
        {
            double convertValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, 0, InternalUnitType.UT_Length);
            ElevationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(convertValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);


            ArcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(convertValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);
        }

        /// <summary>
        /// Update Arc radius of the control point
        /// </summary>
        /// <param name="value">Radius in internal units (feet)</param>
        public void UpdateArcRadiusField(double value)
        {
            double convertValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_editMode.Document, value, InternalUnitType.UT_Length);
            string valueString = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(convertValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);

            // The text is only assigned when it changed, so repeated updates do not reset the
            // caret or the user's selection.
            if (!ArcRadiusTextBox.Text.Equals(valueString))
            {
                ArcRadiusTextBox.Text = valueString;
            }
        }

        /// <summary>
        /// Handles the Apply button click event.
        /// </summary>
        /// <param name="a">The object that triggered the event.</param>
        /// <param name="b">The event arguments.</param>
        private void Apply_EventHandler(object a, RoutedEventArgs b)
        {
            CurveTypeEditorViewModel viewModel = this.DataContext as CurveTypeEditorViewModel;
            if (viewModel == null) { return; }

            viewModel.EditCurveSettings();
        }
        
        /// <summary>
        /// Handles the MouseLeave event.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The event arguments.</param>
        private void MouseLeave_EventHandler(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Clearing focus raises LostFocus, which commits a value being typed when the mouse
            // leaves the panel.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this.ElevationTextBox), null); //clear keyboard focus
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// Handles the LostFocus event for the specified object.
        /// </summary>
        /// <param name="a">The object on which the event was triggered.</param>
        /// <param name="b">The event arguments.</param>
        private void LostFocus_EventHandler(object a, RoutedEventArgs b)
        {
            TextBox tb = a as TextBox;

            double value = 0;
            // Commas are read as dots; TryParse yields internal units. Unlike the multi-vertex
            // panel, status text is not skipped here.
            bool valueParsed = AlignmentSetup.Connector.TryParse(tb.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length, out value);

            if (tb.Name.Equals(ArcRadiusTextBox.Name))
            {
                if (!valueParsed)
                {
                    WindowTools.BlinkError(ArcRadiusTextBox);
                    return;
                }

                // Negative radius input is stored as its magnitude.
                if (value < 0)
                {
                    value = Math.Abs(value);
                }
            }
            else if (tb.Name.Equals(ElevationTextBox.Name))
            {
                if (!valueParsed)
                {
                    WindowTools.BlinkError(ElevationTextBox);
                    return;
                }
            }

            // Update Textbox
            double convertValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, value, InternalUnitType.UT_Length);
            tb.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(convertValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);
            tb.SelectionStart = tb.Text.Length; // Force focus on last character in the text box
            tb.SelectionLength = 0;


            // Update the translation parameter value
            if (tb.Name.Equals(ArcRadiusTextBox.Name))
            {
                _editMode._controller.ControlPointArcRadius = value;
            }
            else if (tb.Name.Equals(ElevationTextBox.Name))
            {
                // Convert elevation input from project base point to reference elevation
                double elevation = value; // Value parameter argument is in internal units (feet)
                CurveTypeEditorViewModel viewModel = this.DataContext as CurveTypeEditorViewModel;
                if (viewModel != null && viewModel.SelectedElevationBase?.Elevation != null)
                {
                    // Typed elevation is relative to the selected base, so the base is added
                    // before storing it. With a base at 3 ft, typing 1 ft stores 4 ft.
                    elevation = elevation + viewModel.SelectedElevationBase.Elevation; // We add because the value in the tb arg is relative to the PBP
                }
                _editMode._controller.ControlPointElevation = elevation;
            }
        }

        /// <summary>
        /// Handles the MouseDoubleClick event for the specified object.
        /// </summary>
        private void MouseDoubleClick_EventHandler(object a, System.Windows.Input.MouseButtonEventArgs b)
        {
            (a as TextBox).SelectAll();
        }

        /// <summary>
        /// Updates the control point elevation field in the user interface.
        /// </summary>
        /// <param name="value">The new value of the control point elevation.</param>
        public void UpdateControlPointElevationField(double value)
        {
            // Without a data context nothing is written, so the field keeps its last text.
            if (this != null && this.DataContext != null)
            {
                try
                {
                    // Convert elevation input to project base point relative elevation
                    double elevation = value; // Value parameter argument is in internal units (feet)
                    CurveTypeEditorViewModel viewModel = this.DataContext as CurveTypeEditorViewModel;
                    if (viewModel != null && viewModel.SelectedElevationBase?.Elevation != null)
                    {
                        // Subtracts the base to show the stored elevation relative to it. A stored
                        // 4 ft with a base at 3 ft shows 1 ft.
                        value = elevation - (double)viewModel.SelectedElevationBase?.Elevation;
                    }
                }
                catch { }

                double convertValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, value, InternalUnitType.UT_Length);
                string valueString = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(convertValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.UT_Length);

                // Assigning only on change keeps the caret where it is during repeated refreshes.
                if (!ElevationTextBox.Text.Equals(valueString))
                {
                    ElevationTextBox.Text = valueString;
                }
            }
        }
    }
}
