/*
 * Filters a Revit pick: an element is accepted unless its id is in the excluded list, and every
 * reference is accepted. Each reference check reports the screen cursor position, then compares it
 * with the last stored position through gzi. Unless that check ends the call early, the check
 * stores the position and projects the hovered point along the active view's direction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class CursorAwareSelectionFilter : ISelectionFilter
{
    private readonly Document document;
    private readonly XYZ origin;
    private readonly IPlaneProcessor planeProcessor;
    private readonly bool isEnabled;
    private readonly IList<ElementId> excludedIds;
    private readonly UIDocument uiDocument;
    private readonly IDocumentUpdater documentUpdater;
    private readonly IPointDragHandler dragHandler;
    /// <summary>
    /// Nullable, so the first check compares against no stored position.
    /// </summary>
    private System.Drawing.Point? lastCursorPosition;
    private readonly IAppLifecycle appLifecycle;

    public bool AllowElement(Element elem)
    {
        // Linear list search; with an empty list every element passes.
        return !excludedIds.Contains(elem.Id);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        if (dragHandler.__n3c12f3c149e9ff86845b83da())
        {
            dragHandler.__n3c12f3c149e9ff86845b83da();
        }
        appLifecycle.OnPointChanged(System.Windows.Forms.Cursor.Position);
        System.Drawing.Point cursorPosition = System.Windows.Forms.Cursor.Position;
        // Returning here leaves lastCursorPosition as it was, so the next call compares against
        // the same older position.
        if (gzi(cursorPosition, lastCursorPosition))
        {
            return true;
        }
        lastCursorPosition = cursorPosition;
        XYZ projected = planeProcessor.__na7dc6cf49f7fe2002730908c(position, uiDocument.ActiveView.ViewDirection);
        gzi(projected);
        // Both exits return true, so this filter never rejects a reference.
        return true;
    }
}
