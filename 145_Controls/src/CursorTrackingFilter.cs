using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Filter used to follow the cursor during selection. Every hover over an element reports the
/// screen position.
/// </summary>
internal sealed class CursorTrackingFilter : ISelectionFilter {
    private readonly ISelectionFilterFactory filterFactory;
    private readonly IAppLifecycle appLifecycle;
    private readonly IPointDragHandler dragHandler;

    public bool AllowElement(Element elem) {
        if (dragHandler.CheckDrag()) dragHandler.CheckDrag();
        // Cursor.Position is in screen coordinates, not model coordinates.
        appLifecycle.OnPointChanged(Cursor.Position);
        return filterFactory.CanEdit(elem);
    }

    public bool AllowReference(Reference _1, XYZ _2) => true;
}
