/*
 * Revit selection filter that, on each element test during a pick, first processes any pending
 * point selection, then highlights at the screen cursor, and leaves the accept or reject decision
 * to the selection filter factory. References are always accepted.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CursorTrackingSelectionFilter : ISelectionFilter
{
    private readonly ISelectionFilterFactory _selectionFilterFactory;
    private readonly IInitializer2 _highlighter;
    private readonly IPointSelectorEventHandler _pointSelectionHandler;

    public bool AllowElement(Element element)
    {
        if (_pointSelectionHandler.HasPendingSelection())
            _pointSelectionHandler.ProcessPendingSelection();

        // Cursor.Position is the mouse position in screen pixel coordinates, not model
        // coordinates.
        _highlighter.HighlightAtPoint(Cursor.Position);
        return _selectionFilterFactory.IsElementAllowed(element);
    }

    public bool AllowReference(Reference reference, global::Autodesk.Revit.DB.XYZ position)
    {
        return true;
    }
}
