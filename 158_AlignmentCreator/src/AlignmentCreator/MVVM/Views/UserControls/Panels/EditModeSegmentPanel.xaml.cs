/*
 * Code-behind for a segment editing panel that moves values between text boxes and the edit mode's
 * controller. The constructor stores the document and edit mode, makes a CurveSettingsEditor the
 * DataContext, then fills the arc radius and slope boxes with zero values. When a box loses focus,
 * its handler reads the typed text with commas turned into points. A parse failure or an
 * out-of-range slope makes the box blink and changes nothing. Otherwise the text is rewritten in
 * the display format and the value goes to the controller. UpdateSegmentSlopeField and
 * UpdateArcRadiusField run the other way, showing controller values in the boxes.
 */
using System;
using System.Linq;
using System.Resources;
using AlignmentCreator.Common.Modes.EditMode.Management;
using AlignmentCreator.Geometry;
using AlignmentCreator.MVVM.ViewModels.EditModeViewModels;
using AlignmentCreator.Others;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlignmentCreator.Common.Modes.EditMode.Data.Trajectory;
using AlignmentCreator.Enum;
using AlignmentCreator.Properties;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels;

/// <summary>
/// Interaction logic for EditModeSegmentPanel.xaml
/// </summary>
public partial class EditModeSegmentPanel : UserControl
{
    private Document _document;
    private EditMode _editMode;
    internal CurveSettingsEditor SegmentViewModel;

    public EditModeSegmentPanel(Document doc, EditMode editMode)
    {
        _document = doc;
        _editMode = editMode;
        InitializeComponent();
        SegmentViewModel = new CurveSettingsEditor(doc, editMode);
        DataContext = SegmentViewModel;
        SetDefaultData();
    }

    public void SetDefaultData()
    {
        // Converting an internal zero gives a zero in display units, so both boxes start at zero
        // in the current unit format.
        var r_ = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, 0);
        // Commas are replaced with points so that a value written with a comma decimal separator
        // reaches the formatter as, for example, 12.5 rather than 12,5.
        ArcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(r_.ToString().Replace(',', '.'), AlignmentSetup.Units);
        segmentSlopeTextBox.Text = UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, 0, true);
    }


    /// <summary>
    /// Clearing both logical focus in the box's focus scope and keyboard focus moves focus off the
    /// slope box, which raises its LostFocus event as soon as the pointer leaves.
    /// </summary>
    private void segmentSlopeTextBox_OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(segmentSlopeTextBox), null);
        Keyboard.ClearFocus();
    }

    private void segmentSlopeTextBox_OnLostFocus(object sender, RoutedEventArgs _) 
    {
        // The slope is parsed with the project units into an internal slope value; the text is
        // normalised to point decimals first.
        var parseResult = UnitFormatUtils.TryParse(AlignmentSetup.Units, SpecTypeId.Slope,
            segmentSlopeTextBox.Text.Replace(',', '.'), out var result);

        if (!parseResult)
        {
            WindowTools.BlinkError(segmentSlopeTextBox);
            return;
        }

        // The parsed internal slope is converted to degrees so that it can be compared with
        // MaximumSlopeInDegrees.
        var resultInDegrees = UnitUtils.ConvertFromInternalUnits(result, UnitTypeId.SlopeDegrees);
        // A slope exactly at the maximum is accepted; only values steeper than it, up or down, are
        // rejected.
        var isWithinLimits = Math.Abs(resultInDegrees) <= GeometrySettings.MaximumSlopeInDegrees;
        if (isWithinLimits)
        {
            // An accepted slope is echoed back in the canonical display format before the
            // controller's SegmentSlope is set.
            segmentSlopeTextBox.Text = UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, result, true);
            _editMode._controller.SegmentSlope = result;
        }
        else
        {
            WindowTools.BlinkError(segmentSlopeTextBox);
            return;
        }
    }

    private void TextBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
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
        // Converts an internal length to display units and writes it only when it differs from
        // what the box already shows.
        var valueInExternalUnits = AlignmentSetup.Connector.ConvertFromInternalUnits(_editMode.Document, value);
        var updatedText = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(valueInExternalUnits.ToString().Replace(',', '.'), AlignmentSetup.Units);
        if (!ArcRadiusTextBox.Text.Equals(updatedText))
            ArcRadiusTextBox.Text = updatedText;
    }


    /// <summary>
    /// Shared lost-focus handler. Only ArcRadiusTextBox is parsed; any other box routed here keeps
    /// result at 0 and is rewritten as a formatted zero.
    /// </summary>
    private void TextBoxNumbers_OnLostFocus(object sender, RoutedEventArgs e)
    {
        var posSlopeCtrl = sender as TextBox;
        bool isSucessful;
        double result = 0;

        if (posSlopeCtrl.Name.Equals(ArcRadiusTextBox.Name))
        {
            string txt = ArcRadiusTextBox.Text.Replace(',', '.');
            isSucessful = AlignmentSetup.Connector.TryParse(txt, AlignmentSetup.Units, InternalUnitType.Length, ref result);
            if (!isSucessful)
            {
                WindowTools.BlinkError(ArcRadiusTextBox);
                return;
            }

            // A negative radius is stored as its magnitude, so typing -25 gives 25.
            if (result < 0)
                result = Math.Abs(result);
        }

        // The parsed internal length is converted back to display units and rewritten, so the box
        // always shows the normalised form of what was accepted.
        var resultInMeters = AlignmentSetup.Connector.ConvertFromInternalUnits(_document, result);
        posSlopeCtrl.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(resultInMeters.ToString().Replace(',', '.'), AlignmentSetup.Units);
        // Puts the caret after the last character with nothing selected.
        posSlopeCtrl.SelectionStart = posSlopeCtrl.Text.Length;
        posSlopeCtrl.SelectionLength = 0;
        if (posSlopeCtrl.Name.Equals(ArcRadiusTextBox.Name))
        {
            // Radius changes are pushed only while the controller holds a selected DirectShape
            // that is still a valid Revit object.
            if (!(_editMode?._controller?.SelectedDirectShape?.IsValidObject ?? false))
                return;

            // Finds the alignment segment whose element is the currently selected DirectShape; if
            // none matches, the radius is not applied.
            var profileSegmentsStructure = _editMode.GetEnvAlignment().Structure.Segments;
            var modelSegment =
                profileSegmentsStructure.FirstOrDefault(item =>
                    item.Element.Id.Equals(_editMode._controller.SelectedDirectShape.Id));
            if (modelSegment is null)
                return;

            // The control point is the one on one of the segment's vertex points; it is made the
            // selection before the radius is assigned to it.
            var controlPoint =
                _editMode.GetEnvAlignment()
                    .Structure.ControlPoints.FirstOrDefault(item => item.BaseVertexPoints.Any(vp => modelSegment.BaseGuids.Contains(vp.Guid)));

            if (!(controlPoint?.Element?.IsValidObject ?? false))
                return;

            _editMode._controller.SelectedDirectShape = controlPoint.Element;
            _editMode._controller.ControlPointArcRadius = result;
        }
    }


    /// <summary>
    /// Opens the curve settings editing for the segment
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CollapseButton_Click(object sender, RoutedEventArgs e) 
    {
        // If DataContext is not a CurveSettingsEditor, the click does nothing.
        var context = DataContext as CurveSettingsEditor;
        if (context is null)
            return;
        context.EditCurveSettings();
    }
}
