/*
 * Revit selection filter that decides what the user may pick. For elements, the styler is
 * consulted first, then the cursor position, and finally the category filter. For references it
 * always returns true, and it reports the picked position through pointPicked unless the cursor
 * has moved away from the last recorded position.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WF = System.Windows.Forms;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ViewSelectionFilter : ISelectionFilter
{
    private System.Drawing.Point? lastCursorPosition;
    private readonly ElementCategoryFilter categoryFilter;
    private readonly UIDocument uiDoc;
    private readonly IElementStyler elementStyler;
    private Action<XYZ> pointPicked;

    public bool AllowElement(Element element)
    {
        // Every element passes through the styler first. An element for which the styler returns
        // true is rejected even when the cursor is near its last position.
        if (elementStyler.StyleElement(element))
        {
            return false;
        }
        if (IsCursorNearLast())
        {
            return true;
        }
        return categoryFilter.PassesFilter(element);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        // When no last position is recorded, the check is skipped, so the picked point is
        // reported.
        if (lastCursorPosition.HasValue && !IsCursorNearLast(WF.Cursor.Position, lastCursorPosition))
        {
            return true;
        }
        pointPicked?.Invoke(position);
        return true;
    }
}
