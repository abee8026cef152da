/*
 * Backs the drawing-mode panel, where two tool buttons choose the line or tangent-arc tool on the
 * shared DrawingMode and an arc-radius box sets the radius the drawer uses. Each tool click either
 * arms the chosen tool or, when that tool is already in use, hands focus back to Revit. The radius
 * is kept twice: as formatted text in the box and as an internal length in the static
 * AlignmentDrawer.ArcRadius. SetDefaultData seeds both from the project's length unit, and
 * ArcRadiusFieldLeft keeps them in step after each edit.
 */
using AlignmentCreator.Common.Data.Enums;
using AlignmentCreator.Common.Modes.DrawingMode.Data.InternalAlignmentDrawer;
using AlignmentCreator.Common.Modes.DrawingMode.Management;
using AlignmentCreator.MVVM.Views.UserControls.Controls;
using Autodesk.Revit.DB;
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlignmentCreator.Others;

namespace AlignmentCreator.MVVM.Views.UserControls.Panels
{
    /// <summary>
    /// Interaction logic for DrawingModePanel.xaml
    /// </summary>
    public partial class DrawingModePanel : UserControl
    {
        /// <summary>
        /// Used only to turn the parsed internal radius back into display units when the radius
        /// field is left.
        /// </summary>
        private Document doc;
        /// <summary>
        /// The tool handlers write ToolSelection and ActiveDrawingTool here, so the drawing manager
        /// that shares this object sees the chosen tool.
        /// </summary>
        public Common.Modes.DrawingMode.Management.DrawingMode DrawingMode;

        public DrawingModePanel(Document doc, Common.Modes.DrawingMode.Management.DrawingMode drawingMode)
        {
            this.doc = doc;
            DrawingMode = drawingMode;

            InitializeComponent();
            // Must run after InitializeComponent, because it writes arcRadiusTextBox, which the
            // XAML creates.
            SetDefaultData();
        }
        private void OnMouseLeaveWindow(object sender, MouseEventArgs e)
        {
            // When mouse leave the window, the textbox is not updated
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(arcRadiusTextBox), null);
            Keyboard.ClearFocus();
        }
        private void OnLineToolClicked(object sender, RoutedEventArgs e)
        {
            // The tool is armed when the mode is waiting or another tool is active; clicking Lines
            // while Lines is already drawing only returns focus to Revit.
            if (DrawingMode.ActiveState.Equals(DrawingModeState.WaitingState) || !DrawingMode.ActiveDrawingTool.Equals(ToolCurveType.Lines))
            {
                DrawingMode.ToolSelection = true;
                // Read before ActiveDrawingTool is overwritten, so SwitchTools is true only when
                // some tool (not None) was already chosen; swapping these two lines would always
                // compare against Lines.
                AlignmentDrawer.SwitchTools = !DrawingMode.ActiveDrawingTool.Equals(ToolCurveType.None);
                DrawingMode.ActiveDrawingTool = ToolCurveType.Lines;
                // Outside end-point selection mode, any pending Revit selection is cancelled so
                // the new tool can start.
                if (!DrawingMode.SelectionEndPointsMode) WindowTools.CancelSelection(false);
            }
            else
            {
                WindowTools.SetFocusToRevit();
            }
        }
        private void OnArcToolClicked(object sender, RoutedEventArgs e)
        {
            // Same rule as the line tool, keyed on TangentArcs: for example, with Lines active,
            // clicking here arms arcs and sets SwitchTools to true.
            if (DrawingMode.ActiveState.Equals(DrawingModeState.WaitingState) || !DrawingMode.ActiveDrawingTool.Equals(ToolCurveType.TangentArcs))
            {
                DrawingMode.ToolSelection = true;
                AlignmentDrawer.SwitchTools = !DrawingMode.ActiveDrawingTool.Equals(ToolCurveType.None);
                DrawingMode.ActiveDrawingTool = ToolCurveType.TangentArcs;
                if (!DrawingMode.SelectionEndPointsMode) WindowTools.CancelSelection(false);
            }
            else
            {
                WindowTools.SetFocusToRevit();
            }
        }
        /// <summary>
        /// Picks a round default radius by the name of the project's length unit, formats it for
        /// display, then parses that text back, so the stored internal radius matches what the box
        /// shows.
        /// </summary>
        public void SetDefaultData()
        {
            // Stays 0 when the unit name matches none of the four cases, for example decimeters.
            int radiusValue = 0;

            try
            {
                FormatOptions radiusFormatOptions = AlignmentSetup.Units?.GetFormatOptions(SpecTypeId.Length);
                string name = radiusFormatOptions?.GetUnitTypeId().TypeId.ToLower();

                // Millimeters is tested before meters, because the text "millimeters" also contains
                // "meters". A null unit name throws and is
                // caught, which leaves the radius at 0.
                if (name.Contains("millimeters")) radiusValue = 6000;
                else if (name.Contains("meters")) radiusValue = 20;
                else if (name.Contains("inches")) radiusValue = 60;
                else if (name.Contains("feet")) radiusValue = 6;
            }
            catch { }
            arcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(radiusValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);

            double internalRadilValue = 0.0;
            // For example, in a millimeter project the box shows 6000 mm, and this parse stores
            // that length in Revit's internal unit (feet), about 19.69.
            AlignmentSetup.Connector.TryParse(arcRadiusTextBox.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref internalRadilValue);

            AlignmentDrawer.ArcRadius = internalRadilValue;
        }

        /// <summary>
        /// Runs when the radius box is left: the text is parsed to an internal length, a failed
        /// parse or a negative result becomes 0, and the value is shown again in project units. For
        /// example, "-5" is stored and shown as a radius of 0.
        /// </summary>
        private void ArcRadiusFieldLeft(object sender, RoutedEventArgs e)
        {
            double value = 0;
            bool successParse = AlignmentSetup.Connector.TryParse(arcRadiusTextBox.Text.Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length, ref value);

            if (!successParse || value < 0)
            {
                value = 0;
            }

            double unitValue = AlignmentSetup.Connector.ConvertFromInternalUnits(doc, value, InternalUnitType.Length);

            arcRadiusTextBox.Text = AlignmentSetup.Connector.ChangeTextToExternalUnitFormat(unitValue.ToString().Replace(',', '.'), AlignmentSetup.Units, InternalUnitType.Length);
            // Puts the caret after the last character with nothing selected.
            arcRadiusTextBox.SelectionStart = arcRadiusTextBox.Text.Length;
            arcRadiusTextBox.SelectionLength = 0;

            AlignmentDrawer.ArcRadius = value;
        }

        /// <summary>
        /// Selecting the whole text on the mouse event lets a new value replace the old one by
        /// typing.
        /// </summary>
        private void SelectTextBoxContent(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
    }
}
