/*
 * Manages the drawing-mode panel: two buttons pick the line or tangent-arc drawing tool, and a
 * text box holds the arc radius. The constructor fills that box with a default radius picked from
 * the project's length unit. Each edit of the box is parsed, clamped and re-formatted. The radius
 * is stored in internal units on InternalAlignmentDrawer.AlignmentDrawer.ArcRadius. The buttons
 * write their tool choice to the shared DrawingMode object, so the panel and the drawing logic
 * read and change the same state.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.DrawingMode.Data;
using AlignmentCreator.Others;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels;

public partial class DrawingModePanel : UserControl
{
    /// <summary>
    /// Document used only to convert the radius from internal units back to model units for
    /// display.
    /// </summary>
    private readonly Document doc;
    
    /// <summary>
    /// Shared drawing-mode state; the button handlers read ActiveState and ActiveDrawingTool from
    /// it and write ToolSelection and ActiveDrawingTool to it.
    /// </summary>
    public Common.Modes.DrawingMode.Management.DrawingMode DrawingMode;

    #region Constructor
    public DrawingModePanel(Document doc, Common.Modes.DrawingMode.Management.DrawingMode drawingMode)
    {
        this.doc = doc;
        DrawingMode = drawingMode;
        InitializeComponent();
        // Runs after InitializeComponent because it writes to arcRadiusTextBox, which exists only
        // once the XAML is loaded.
        SetDefaultData();
    }
    #endregion

    #region Event Execution

    private void LineCurveButtonOnClick(object sender, RoutedEventArgs e)
    {
        // A new tool is set when the mode is waiting or a different tool is active; clicking Lines
        // while Lines is already active outside the waiting state only hands focus back to Revit.
        bool set = DrawingMode.ActiveState.Equals(DrawingModeState.WaitingState) ||
                   !DrawingMode.ActiveDrawingTool.Equals(ToolCurveType.Lines);
        
        if (set)
        {
            DrawingMode.ToolSelection = true;
            // Read before ActiveDrawingTool is overwritten, so SwitchTools is true only when some
            // tool other than None was already active and is being replaced.
            InternalAlignmentDrawer.AlignmentDrawer.SwitchTools =
                !DrawingMode.ActiveDrawingTool.Equals(ToolCurveType.None);
            DrawingMode.ActiveDrawingTool = ToolCurveType.Lines;
            // The current selection is cancelled unless end-point selection mode is on.
            if (!DrawingMode.SelectionEndPointsMode)
                WindowTools.CancelSelection(ignoreChanges: false);
        }
        else
        {
            WindowTools.SetFocusToRevit();
        }
    }

    private void ArcCurveButtonOnClick(object sender, RoutedEventArgs e)
    {
        // Same rule as the Lines button, applied to TangentArcs.
        bool set = DrawingMode.ActiveState.Equals(DrawingModeState.WaitingState) ||
                   !DrawingMode.ActiveDrawingTool.Equals(ToolCurveType.TangentArcs);
        
        if (set)
        {
            DrawingMode.ToolSelection = true;
            InternalAlignmentDrawer.AlignmentDrawer.SwitchTools =
                !DrawingMode.ActiveDrawingTool.Equals(ToolCurveType.None);
            DrawingMode.ActiveDrawingTool = ToolCurveType.TangentArcs;
            if (!DrawingMode.SelectionEndPointsMode)
                WindowTools.CancelSelection(ignoreChanges: false);
        }
        else
        {
            WindowTools.SetFocusToRevit();
        }
    }

    #endregion

    #region Events Handlers

    private void OnMouseLeaveBorder(object sender, MouseEventArgs e)
    {
        // Clears both logical focus in the text box's focus scope and keyboard focus, so the text
        // box loses focus when the pointer leaves the border.
        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(arcRadiusTextBox), null);
        Keyboard.ClearFocus();
    }

    public void SetDefaultData()
    {
        // Stays 0 when the unit matches none of the checks or when the lookup throws.
        int defaultMetric = 0;
        
        try
        {
            var format = AlignmentSetup.Units?.GetFormatOptions(SpecTypeId.Length);
            // If Units or its format options are null, unitId is null and the Contains call below
            // throws; the empty catch then leaves defaultMetric at 0.
            string unitId = format?.GetUnitTypeId().TypeId.ToLower();

            // Matches on substrings of the lowercased unit id, in this order; for example, a unit
            // id containing "centimeters" but not "millimeters" gives 60.
            if (unitId.Contains("millimeters"))
                defaultMetric = 20;
            else if (unitId.Contains("millimeters*bai"))
                defaultMetric = 6000;
            else if (unitId.Contains("centimeters"))
                defaultMetric = 60;
            else if (unitId.Contains("centimeters*bai"))
                defaultMetric = 6;
        }
        catch
        {
            // ignored
        }

        // The default is formatted as display text, and that text is then parsed back, so
        // ArcRadius holds the same value the box shows, in internal units.
        arcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(
            defaultMetric.ToString().Replace(',', '.'),      
            AlignmentSetup.Units, 
            InternalUnitType.POINT);

        double metricDouble = 0;
        AlignmentSetup.Connector.TryParse(
            arcRadiusTextBox.Text.Replace(',', '.'), 
            AlignmentSetup.Units, 
            InternalUnitType.POINT, 
            out metricDouble);
        InternalAlignmentDrawer.AlignmentDrawer.ArcRadius = metricDouble;
    }

    private void OnMetricTextboxLostFocus(object sender, RoutedEventArgs e)
    {
        double metricInInternal = 0;
        bool canParse = AlignmentSetup.Connector.TryParse(
            arcRadiusTextBox.Text.Replace(',', '.'), 
            AlignmentSetup.Units, 
            InternalUnitType.POINT, 
            out metricInInternal);

        // Text that does not parse and negative values both become 0; for example, "-5" leaves the
        // box showing a formatted zero and sets ArcRadius to 0.
        if (!canParse || metricInInternal < 0)
            metricInInternal = 0;
        
        // Converted back to model units so the box is rewritten in the project's display format
        // rather than left as typed.
        double metricInModelUnits = AlignmentSetup.Connector.ConvertFromInternalUnits(
            doc, 
            metricInInternal, 
            InternalUnitType.POINT);

        arcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(
            metricInModelUnits.ToString().Replace(',', '.'),      
            AlignmentSetup.Units, 
            InternalUnitType.POINT);
        // Puts the caret at the end of the new text with nothing selected.
        arcRadiusTextBox.SelectionStart = arcRadiusTextBox.Text.Length;
        arcRadiusTextBox.SelectionLength = 0;
        InternalAlignmentDrawer.AlignmentDrawer.ArcRadius = metricInInternal;
    }

    private void SelectAllTextboxOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is TextBox textbox)
            textbox.SelectAll();
    }

    #endregion
}
