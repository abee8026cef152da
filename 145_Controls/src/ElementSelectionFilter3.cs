/*
 * Decides, during an interactive pick, which elements and references the user may select, and
 * reports the cursor position and picked points along the way. An element passes only when it is
 * marked, or when it is the stored direct shape and isExcludeConstrain is set. Every reference
 * passes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class ElementSelectionFilter3 : ISelectionFilter
{
    private readonly ElementId id;
    private readonly Document doc;
    private readonly IElementMarker existingFamilyTypeRecorder;
    private System.Drawing.Point cursorPosition;
    private readonly IViewManipulator existingTopoIds;
    private readonly UIDocument existingUIDocument;
    private DirectShape directShape;
    private readonly ITopoElementWrapper topoElement;
    private readonly IViewPointResolver existingKiffsGeneratorPointSets;
    private readonly IAppLifecycle rightFootCorner;
    private bool isExcludeConstrain;
    private readonly IPointDragHandler existingProgressBar;

    public bool AllowElement(Element element)
    {
        // When EndDrag reports true it is called a second time before the element is checked.
        if (existingProgressBar.EndDrag())
        {
            existingProgressBar.EndDrag();
        }
        if (existingFamilyTypeRecorder.IsMarked(element)) return true;

        // Runs for every element that is not marked, including the ones rejected just below.
        rightFootCorner.OnPointChanged(System.Windows.Forms.Cursor.Position);

        if (existingTopoIds.IsExcluded(element)) return false;

        if (element.Id.Equals(directShape.Id) && isExcludeConstrain) return true;
        HighlightedPointCheck();
        return false;
    }

    public bool AllowReference(Reference reference, XYZ xyz)
    {
        // Each picked point is recorded before the reference is accepted.
        AddHighlightedPoint(xyz);
        return true;
    }
}
