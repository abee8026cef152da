/*
 * Code-behind for the edit-mode segment panel, which shows and commits a segment slope and an arc
 * radius typed by the user. When a box loses focus, its text is parsed with the Revit units in
 * AlignmentSetup.Units, checked, re-formatted and written to the edit mode's controller. The
 * Update methods push controller values back into the boxes. The panel shares the Revit document
 * and the EditMode with a CurveSettingsViewModel2 that becomes its DataContext, and a mouse
 * handler clears focus so a pending edit is committed through the same LostFocus path.
 */
using Autodesk.Revit.DB;
using AlignmentCreator.Common.Modes.EditMode.Data.Profile;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels
{
	/// <summary>
	/// Логика взаимодействия для EditModeSegmentPanel.xaml
	/// </summary>
	public partial class EditModeSegmentPanel : UserControl
	{
		Document _pDoc;
		Common.Modes.EditMode.Management.EditMode _editMode;

		internal CurveSettingsViewModel2 viewModel;


		public EditModeSegmentPanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
		{
			_pDoc = doc;
			_editMode = editMode;

			// Must run before SetDefaultData below, because that method writes into the named text
			// boxes created here.
			InitializeComponent();

			viewModel = new CurveSettingsViewModel2(doc, editMode);
			DataContext = viewModel;
			SetDefaultData();
		}

		public void SetDefaultData()
		{
			// A zero length is converted to display units, so both boxes start out showing a
			// formatted zero.
			double iValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_pDoc, 0, InternalUnitType.Length);

			// ToString may produce a decimal comma under some cultures, so it is turned into a
			// period before the text is formatted.
			arcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(iValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);

			segmentSlopeTextBox.Text = UnitFormatUtils.Format(
			AlignmentSetup.Units, SpecTypeId.Slope, 0, true);
		}

		/// <summary>
		/// Clearing both logical and keyboard focus makes a focused text box raise LostFocus, which
		/// commits whatever the user typed.
		/// </summary>
		private void LostFocus_FreeFocus(object sender, MouseEventArgs e)
		{
			FocusManager.SetFocusedElement(FocusManager.GetFocusScope(segmentSlopeTextBox), null);
			Keyboard.ClearFocus();
		}

		private void segmentSlopeTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// A comma is accepted as the decimal separator by replacing it before parsing;
			// unparsable text makes the box blink and leaves the controller untouched.
			bool bIsPrased = UnitFormatUtils.TryParse(AlignmentSetup.Units, SpecTypeId.Slope, segmentSlopeTextBox.Text.Replace(',', '.'), out double iValue);

			if (!bIsPrased)
			{
				Others.WindowTools.BlinkError(segmentSlopeTextBox);
				return;
			}

			// The parsed slope is converted to degrees so it can be compared with the limit
			// whatever display unit the project uses.
			double dValueInDegrees = UnitUtils.ConvertFromInternalUnits(iValue, UnitTypeId.SlopeDegrees);

			// The limit is inclusive and applies to both signs, so a slope exactly at the maximum
			// is accepted.
			if(!(Math.Abs(dValueInDegrees) <= Geometry.GeometrySettings.MaximumSlopeInDegrees))
			{
				Others.WindowTools.BlinkError(segmentSlopeTextBox);
				return;
			}

			segmentSlopeTextBox.Text = UnitFormatUtils.Format(
						AlignmentSetup.Units, SpecTypeId.Slope, iValue, true);

			// The box is re-formatted first so the user sees the normalized value, then the
			// controller receives the parsed value.
			_editMode._controller.SegmentSlope = iValue;
		}

		private void TextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			(sender as TextBox).SelectAll();
		}

		public void UpdateSegmentSlopeField(double value)
		{
			if (this is null) return;

			segmentSlopeTextBox.Text = UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, value, true);
		}

		public void UpdateArcRadiusField(double value)
		{
			// Uses the mode's own document for conversion, and the box is rewritten only when the
			// formatted text actually differs.
			double iValue = AlignmentSetup.Connector.ConvertFromInternalUnits(_editMode.ModeDocument, value, InternalUnitType.Length);

			string sText = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(iValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);

			if (!arcRadiusTextBox.Text.Equals(sText))
			{
				arcRadiusTextBox.Text = sText;
			}
		}



		private void OnArcRadiusLostFocus(object sender, RoutedEventArgs e)
		{
			TextBox sender_tb = sender as TextBox;

			//Parse value from string into internal units
			double iValue = 0;
			// TryParse writes the value into iValue in internal length units, leaving it at 0 on
			// failure.
			bool bIsValidNumber = AlignmentSetup.Connector.TryParse(sender_tb.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref iValue);

			if (sender_tb.Name.Equals(arcRadiusTextBox.Name))
			{
			   if (!bIsValidNumber) 
			   {
				   Others.WindowTools.BlinkError(arcRadiusTextBox);
				   return; 
			   }

			   // A negative radius is taken by magnitude, so -50 becomes 50.
			   if (iValue < 0)
			   {
				   iValue = Math.Abs(iValue);
			   }
			}


			// The value is re-displayed in project units and the caret is placed at the end with
			// nothing selected.
			sender_tb.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(AlignmentSetup.Connector.ConvertFromInternalUnits(_pDoc, iValue, InternalUnitType.Length).ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
			sender_tb.SelectionStart = sender_tb.Text.Length;
			sender_tb.SelectionLength = 0;

			if (sender_tb.Name.Equals(arcRadiusTextBox.Name))
			{
				// This first assignment applies the radius to whatever element is currently
				// selected.
				_editMode._controller.ControlPointArcRadius = iValue;


				// When the selection is a segment's shape, the radius is also applied to the
				// control point lying on that segment.
				if (_editMode?._controller?.SelectedDirectShape?.IsValidObject == true)
				{
					//Find curve segment
					AlignmentSegment? pSegment = _editMode.GetEnvAlignment().Structure.Segments.FirstOrDefault(a => a.Element.Id.Equals(_editMode._controller.SelectedDirectShape.Id));

					// The selected shape may not belong to any segment, in which case only the
					// first assignment stands.
					if (pSegment is null) return;

					//Find ControlPoint assigned on the segment
					Common.Modes.EditMode.Data.Trajectory.ControlPoint? pInBetweenVertex = _editMode.GetEnvAlignment().Structure.ControlPoints.FirstOrDefault( cp => cp.BaseVertexPoints.Any(vp => pSegment.BaseGuids.Contains(vp.Guid)) );

					// The control point is matched by sharing any base vertex point guid with the
					// segment's BaseGuids.
					if(pInBetweenVertex?.Element?.IsValidObject != true) return;

					// The control point becomes the selection before the radius is assigned again,
					// so this second assignment targets it.
					_editMode._controller.SelectedDirectShape = pInBetweenVertex.Element;
					_editMode._controller.ControlPointArcRadius = iValue;
				}

			}
		}


		private void OpenManualInputPanel_click(object sender, RoutedEventArgs e)
		{
			// Does nothing unless the DataContext is the expected view model.
			if (!(DataContext is CurveSettingsViewModel2 vm)) return;
			vm.CallCurveSettingsWindow();
		}
	}
}
