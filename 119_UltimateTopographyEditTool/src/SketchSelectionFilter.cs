/*
 * Selection filter that rejects elements the data writer flags, accepts every other element in
 * views looking straight up or down, and otherwise accepts only elements passing the category
 * filter. AllowReference always accepts, and it raises the point-picked event with the hovered
 * position unless a remembered cursor position exists and the cursor is still within 2 pixels of
 * it.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Cursor = System.Windows.Forms.Cursor;
using Point = System.Drawing.Point;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <inheritdoc />
internal sealed class SketchSelectionFilter : ISelectionFilter {
    private Point? _oldMousePo;
    
    private readonly ElementCategoryFilter _exclusionFilter;
    
    private readonly UIDocument _doc;
    private readonly IElementDataWriter _updater;
    private event Action<XYZ> ChooseSketchElement; 
    
    public void AddPointPickedHandler(Action<XYZ> action) {
        ChooseSketchElement += action;
    }
    
    public void RemovePointPickedHandler(Action<XYZ> action) {
        ChooseSketchElement -= action;
    }
    
    /// <inheritdoc />
    public bool AllowElement(Element elem) {
        // Checked first, so a flagged element is rejected even in a view looking straight up or
        // down.
        if (_updater.PlannarUpdatedElementCheck(elem)) {
            return false;
        }
        if (CheckCurrentDirectionIsU()) {
            return true;
        }
        return _exclusionFilter.PassesFilter(elem);
    }

    private bool CheckCurrentDirectionIsU() {
        XYZ directionOfView = _doc.ActiveGraphicalView.ViewDirection.Normalize();
        // The normalized view direction is compared with +Z and -Z within Revit's default
        // tolerance, so only views looking straight up or down count.
        return directionOfView.IsAlmostEqualTo(XYZ.BasisZ) || directionOfView.IsAlmostEqualTo(XYZ.BasisZ.Negate());
    }

    /// <inheritdoc />
    public bool AllowReference(Reference reference, XYZ position) {
        if (_oldMousePo.HasValue && !CheckIdentity(Cursor.Position, _oldMousePo)) {
            return true;
        }
        // Every subscriber receives the point on the hovered reference under the cursor.
        ChooseSketchElement?.Invoke(position);
        return true;
    }
    
    

    private bool CheckIdentity(Point? a, Point? b) {
        if (!b.HasValue || !a.HasValue) {
            // A missing position on either side counts as moved.
            return true;
        }

        // Moved means more than 2 on either axis: (10,10) to (12,10) has not moved, (10,10) to
        // (13,10) has.
        return Math.Abs(a.Value.X - b.Value.X) > 2 || Math.Abs(a.Value.Y - b.Value.Y) > 2;
    }
}
