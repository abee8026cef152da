/*
 * Backs the edit-mode panel for several selected segments. It shows their count and one slope box
 * formatted in the project's slope unit. A typed slope is parsed and checked against a maximum
 * angle before it reaches the controller. The controller side pushes values back through
 * UpdateSegmentSlopeField. A button starts segment interpolation.
 */
using Autodesk.Revit.DB;
using AlignmentCreator.Others;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Geometry;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection
{
    /// <summary>
    /// Interaction logic for EditModeMultiSegmentPanel.xaml
    /// </summary>
    public partial class EditModeMultiSegmentPanel : UserControl
    {
        private Document doc;
        private Common.Modes.EditMode.Management.EditMode editMode;

        public EditModeMultiSegmentPanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
        {
            this.doc = doc;
            this.editMode = editMode;

            InitializeComponent();
            SetDefaultData();
        }

        public void SetSelectedSegmentsCount(int count)
        {
            txtSelectCount.Text = count.ToString();
        }
        /// <summary>
        /// Shows a slope of 0 in the project's slope format, in its editing form.
        /// </summary>
        public void SetDefaultData()
        {
            //Segment Slope
            slopeStableTxtBox.Text = UnitFormatUtils.Format(
                AlignmentSetup.Units, 
                SpecTypeId.Slope, 
                0d, true);
        }

        private void CloseKeyboard(object sender, MouseEventArgs e)
        {
            // When mouse leave the window, the textbox is not updated
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(slopeStableTxtBox), null);
            Keyboard.ClearFocus();
        }
        /// <summary>
        /// The text is parsed with the project's slope format, and the result is converted to
        /// degrees for the range check. A failed parse, or a slope steeper than
        /// GeometrySettings.MaximumSlopeInDegrees in either direction, blinks the box and leaves
        /// the controller unchanged. For example, with a 45-degree limit a value reading as -30
        /// degrees passes and 50 degrees fails.
        /// </summary>
        private void ValidateInputField(object sender, RoutedEventArgs e)
        {
            bool success = UnitFormatUtils.TryParse(
                AlignmentSetup.Units,
                SpecTypeId.Slope,
                slopeStableTxtBox.Text.Replace(',', '.'),
                out double parsedInput);

            if (!success)
            {
                WindowTools.BlinkError(slopeStableTxtBox);
            }
            else
            {
                double slopeDegrees = UnitUtils.ConvertFromInternalUnits(parsedInput, UnitTypeId.SlopeDegrees);

                if (Math.Abs(slopeDegrees) <= GeometrySettings.MaximumSlopeInDegrees)
                {
                    slopeStableTxtBox.Text = UnitFormatUtils.Format(
                        AlignmentSetup.Units,
                        SpecTypeId.Slope,
                        parsedInput, true);

                    // Stored in internal slope units, the form that UpdateSegmentSlopeField
                    // receives back.
                    editMode._controller.SegmentSlope = parsedInput;
                }
                else
                {
                    WindowTools.BlinkError(slopeStableTxtBox);
                }
            }
        }
        private void SelectTextBoxContent(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// The string holds an internal slope in invariant-culture form or the status text.
        /// Unparsable text falls back to a slope of 0, and the status text is shown as is.
        /// </summary>
        public void UpdateSegmentSlopeField(string stringValue)
        {
            if (this == null) return;

            if (!stringValue.Equals(AlignmentSetup.StatusTextPrimary))
            {
                double internalValue = 0;
                try
                {
                    internalValue = double.Parse(stringValue.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch { }

                slopeStableTxtBox.Text = UnitFormatUtils.Format(
                        AlignmentSetup.Units,
                        SpecTypeId.Slope,
                        internalValue, true);
            }
            else
            {
                slopeStableTxtBox.Text = stringValue;
            }
        }
        
        /// <summary>
        /// Acts only while the UI is in edit mode. The operation is set before the selection is
        /// cancelled with true.
        /// </summary>
        private void OnInterpolateSegments(object sender, RoutedEventArgs e)
        {
            if (!UIControlHandler.ActiveMode.Equals(UIAlignmentModes.EditMode)) return;

            editMode.Operation = EditModeOperation.InterpolateSegments;
            WindowTools.CancelSelection(true);
        }
    }
}
