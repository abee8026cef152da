/*
 * Code-behind for a panel that edits a control point's arc radius and elevation. The constructor
 * fills both boxes with a formatted zero and then sets an ElevationEditViewModel as DataContext.
 * When a box loses focus, its text is parsed, rewritten in display format and sent to the
 * controller's ControlPointArcRadius or ControlPointElevation. UpdateArcRadiusField and
 * UpdateControlPointElevationField write controller values back. Elevations are shown relative to
 * SelectedElevationBase: the base is added when sending and subtracted when displaying.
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

namespace AlignmentCreator.MVVM.Views.UserControls.Panels
{
    /// <summary>
    /// Interaction logic for EditModeControlPointPanel.xaml
    /// </summary>
    public partial class EditModeControlPointPanel : UserControl
    {
        /// <summary>
        /// Document used to convert values for display.
        /// </summary>
        Document _doc;
        private Common.Modes.EditMode.Management.EditMode _editMode;
        internal ElevationEditViewModel ViewModel;

        public EditModeControlPointPanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
        {
            _doc = doc;
            _editMode = editMode;
            InitializeComponent();
            // SetDefaultData touches only the text boxes, so it can run before the view model
            // exists.
            SetDefaultData();

            ViewModel = new ElevationEditViewModel(doc, editMode);
            DataContext = ViewModel;
        }

        public void SetDefaultData()
        {
            double d = AlignmentSetup.Connector.ConvertFromInternalUnits(_doc, 0, InternalUnitType.Feet);
            ArcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(d.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet);
            ElevationTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(d.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet);
        }

        public void UpdateArcRadiusField(double value)
        {

            // value is in internal units; once converted and formatted, it is written to the box
            // only when it differs from the current text, so an unchanged field is left alone.
            double a = AlignmentSetup.Connector.ConvertFromInternalUnits(_editMode.ModeDocument, value, InternalUnitType.Feet);

            string toShow = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(a.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet);

            bool notEqual = !ArcRadiusTextBox.Text.Equals(toShow);
            if (notEqual)
                ArcRadiusTextBox.Text = toShow;
        }



        private void textBox_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears logical and keyboard focus when the pointer leaves, which ends the edit so
            // the focus-loss handler can apply it.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(ElevationTextBox), null);
            Keyboard.ClearFocus();
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbs = sender as TextBox;

            double value = 0;
            // There is no status-text check here, so any text the parser rejects leads to the
            // error blink below.
            bool succeed = AlignmentSetup.Connector.TryParse(tbs.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet, ref value);

            if (tbs.Name.Equals(ArcRadiusTextBox.Name))
            {
                if (!succeed)
                {
                    WindowTools.BlinkError(ArcRadiusTextBox);
                    return;
                }

                // Negative radius entries are applied as their absolute value, so -2.5 becomes
                // 2.5.
                if (value < 0)
                {
                    value = Math.Abs(value);
                }

            }
                
            else if (tbs.Name.Equals(ElevationTextBox.Name))
            {
                if (!succeed)
                {
                    WindowTools.BlinkError(ElevationTextBox);
                    return;
                }
            }


            // The box is rewritten in display form and the caret is placed at the end before the
            // value is sent on.
            double dvalue = AlignmentSetup.Connector.ConvertFromInternalUnits(_doc, value, InternalUnitType.Feet);
            tbs.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(dvalue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet);
            tbs.SelectionStart = tbs.Text.Length;
            tbs.SelectionLength = 0;

            if (tbs.Name.Equals(ArcRadiusTextBox.Name))
                _editMode._controller.ControlPointArcRadius = value;
            else if (tbs.Name.Equals(ElevationTextBox.Name))
            {
                // The typed elevation is relative to the selected base: 4 over a base of 20 sends
                // 24, and with no base the typed value is sent as is.
                var a = value;
                if (DataContext is ElevationEditViewModel vm)
                {
                    if (vm?.SelectedElevationBase?.Elevation is not null && vm?.SelectedElevationBase?.Elevation is double el)
                        a = a + el;
                }
                _editMode._controller.ControlPointElevation = a;
            }
        }

        private void textBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        public void UpdateControlPointElevationField(double value)
        {
            // Returns without change when there is no DataContext.
            if (this is null || DataContext is null)
                return;

            // Subtracts the base so the box shows the elevation relative to it, so a controller
            // value of 24 over a base of 20 shows 4; a DataContext of another type makes the cast
            // throw, which is swallowed and leaves value absolute.
            try
            {
                var envElevations = (ElevationEditViewModel)DataContext;
                if (envElevations?.SelectedElevationBase?.Elevation is not null)
                    value -= (double)envElevations?.SelectedElevationBase?.Elevation;
            }
            catch { }


            var a = AlignmentSetup.Connector.ConvertFromInternalUnits(_doc, value, InternalUnitType.Feet);
            string toShow = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(a.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Feet);

            bool notEqual = !ElevationTextBox.Text.Equals(toShow);
            if (notEqual)
                ElevationTextBox.Text = toShow;

        }

        private void ibt_RearrangeLocalData_Click(object sender, RoutedEventArgs e)
        {
            // Only acts when DataContext is an ElevationEditViewModel, which does the rearranging.
            if (DataContext is not ElevationEditViewModel viewModel)
                return;

            viewModel.RearrangeLocalData();
        }
    }
}
