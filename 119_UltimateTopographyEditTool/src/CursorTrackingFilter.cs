/*
 * Selection filter that uses each hover test as a cursor hook: before answering, it may show the
 * point-selector handler and asks the initializer to highlight at the cursor's screen position,
 * then leaves the verdict to the factory's IsSelectable check; references always pass.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Windows;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CursorTrackingFilter : ISelectionFilter
{
    private readonly ISelectionFilterFactory manager;
    private readonly IInitializer2 dispetcher;
    private readonly IPointSelectorEventHandler descriptorses;


    public CursorTrackingFilter(ISelectionFilterFactory manager, IInitializer2 dispetcher, IPointSelectorEventHandler descriptorses)
    {
        this.manager = manager;
        this.dispetcher = dispetcher;
        this.descriptorses = descriptorses;
    }

    public bool AllowElement(Element element)
    {          
        // Runs on every hover test, so show is called again each time while getShow stays true.
        if (descriptorses.getShow())
            descriptorses.show();

        dispetcher.HighlightAtPoint(System.Windows.Forms.Cursor.Position);
        return manager.IsSelectable(element);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }

}
