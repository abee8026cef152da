/*
 * Edits the slope shared by several selected segments. Revit's UnitFormatUtils parses and formats
 * the slope for the project units. On lost focus, a valid slope within the geometry limit goes to
 * the edit-mode controller. A slope that fails to parse or lies outside the limit makes the box
 * blink. The apply button works only in edit mode: it queues a segment-interpolation operation and
 * then ends the selection.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.UIController;
using AlignmentCreator.Geometry;
using AlignmentCreator.Others;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels.EditMode.MultiSelection;

public partial class EditModeMultiSegmentPanel : UserControl
{
    #region Public and Private Properties
    private readonly Document doc;
    private readonly Common.Modes.EditMode.Management.EditMode editMode;
    #endregion
    
    #region Constructor
    public EditModeMultiSegmentPanel(Document doc, Common.Modes.EditMode.Management.EditMode editMode)
    {
        this.doc = doc;
        this.editMode = editMode;

        InitializeComponent();
        SetDefaultData();
    }
    #endregion
    
    public void SetSelectedSegmentsCount(int count) => SelectedSegmentsNumberTextBlock.Text = count.ToString();
    
    public void SetDefaultData() =>
        slopeTextBox.Text =
            UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, 0, true);
    
    #region Events Handlers
    private void OnMouseLeaveBorder(object sender, MouseEventArgs e)
    {
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(slopeTextBox), null);
        Keyboard.ClearFocus();
    }

    private void OnEditModeTextboxLostFocus(object sender, RoutedEventArgs e)
    {
        // Commas are turned into dots before parsing, so both decimal separators are accepted.
        bool isParsed = UnitFormatUtils.TryParse(AlignmentSetup.Units, 
            SpecTypeId.Slope, 
            slopeTextBox.Text.Replace(',', '.'), 
            out double slopeResult);
        
        if (!isParsed)
        {
            WindowTools.BlinkError(slopeTextBox);
            return;
        }
        
        // The limit is defined in degrees, so the internal slope value is converted before it is
        // compared.
        var valueInDegrees = UnitUtils.ConvertFromInternalUnits(slopeResult, UnitTypeId.SlopeDegrees);

        // Check if param result is within the allowed range
        if (Math.Abs(valueInDegrees) <= GeometrySettings.MaximumSlopeInDegrees)
        {
            slopeTextBox.Text =
                UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, slopeResult, true);
            // The internal-unit slope is stored; an out-of-range value leaves both the text and
            // the controller unchanged.
            editMode._controller.SegmentSlope = slopeResult;
        }
        else
        {
            WindowTools.BlinkError(slopeTextBox);
        }
    }
    
    private void SelectAllTextboxOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is TextBox textbox)
            textbox.SelectAll();
    }
    
    /// <summary>
    /// Shows an internal slope given as invariant-culture text, or the status text as it is; a
    /// number that fails to parse is shown as zero slope.
    /// </summary>
    public void UpdateSegmentSlopeField(string stringValue)
    {
        if (this == null)
            return;
        
        if (!stringValue.Equals(AlignmentSetup.StatusTextPrimary))
        {
            double internalUnitDouble = 0;

            try
            {
                internalUnitDouble = double.Parse(stringValue.Replace(',', '.'),  
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                // ignored
            }
            
            slopeTextBox.Text = UnitFormatUtils.Format(AlignmentSetup.Units, SpecTypeId.Slope, internalUnitDouble, true);
        }
        else
        {
            slopeTextBox.Text = stringValue;
        }
    }

    private void ApplyButtonOnClick(object sender, RoutedEventArgs e)
    {
        // Does nothing unless edit mode is the active UI mode.
        bool isEditMode = UIControlHandler.ActiveMode.Equals(UIAlignmentModes.EditMode);
        if (!isEditMode)
            return;
        
        // The operation is set before the selection is cancelled, which is the step that hands
        // control back with ignoreChanges set to true, unlike the other panels.
        editMode.Operation = EditModeOperation.InterpolateSegments;
        WindowTools.CancelSelection(ignoreChanges: true);
    }
    #endregion
}
