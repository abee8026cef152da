/*
 * Selection filter whose hover test deletes profile points. While the user picks, each element
 * under the cursor is checked by the edit factory. The element's first geometry point is mapped to
 * a profile point, and that point is removed through the point remover with the shared models and
 * hatch region before the element is accepted. Along the way it keeps cursor feedback live and
 * clears a pending SelectionStatus flag. The deletion runs inside AllowElement itself, so hovering
 * alone changes the model.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class CurveSnapSelectionFilter : ISelectionFilter
{
    private readonly ISelectionFilterFactory editManager;
    private readonly IList<IProfilePoint> models;
    private readonly HashSet<IProfilePoint> elementsToHide;
    private readonly IProfilePoint descriptors;
    private readonly IList<Curve> hatchRegion;
    private readonly IInitializer2 dispetcher;
    private readonly IPointSelectorEventHandler selectorHandler;

    public CurveSnapSelectionFilter(ISelectionFilterFactory editManager, IList<IProfilePoint> models, HashSet<IProfilePoint> elementsToHide, IProfilePoint descriptors, IList<Curve> hatchRegion, IInitializer2 dispetcher, IPointSelectorEventHandler selectorHandler)
    {
        this.editManager = editManager;
        this.models = models;
        this.elementsToHide = elementsToHide;
        this.descriptors = descriptors;
        this.hatchRegion = hatchRegion;
        this.dispetcher = dispetcher;
        this.selectorHandler = selectorHandler;
    }


    public bool AllowElement(Element element)
    {
        if (selectorHandler.getShow())
        {
            selectorHandler.show();
        }
        // The cast on the next line requires descriptors to also implement IEditCommand, otherwise
        // it throws InvalidCastException.
        dispetcher.HighlightAtPoint(System.Windows.Forms.Cursor.Position);
        ((IEditCommand)descriptors).Cursor_events();
        // A set SelectionStatus flag first resets the remover's deletion state and is then
        // cleared, so the reset happens once per raised flag.
        if (ServiceContainer.GetActiveUIDocument().SelectionStatus)
        {
            ServiceContainer.GetPointRemover().ResetDeletion();
            ServiceContainer.GetActiveUIDocument().SelectionStatus = false;
        }

        if (!editManager.IsEditing(element, elementsToHide, descriptors))
        {
            return false;
        }

        // Elements with no matching profile point are rejected without any deletion.
        IProfilePoint currentPoint = FindDirectPoint(element);
        if (currentPoint == null)
        {
            return false;
        }

        ServiceContainer.GetPointRemover().DeletePoint(
            descriptors,
            currentPoint,
            models,
            hatchRegion);

        // Regenerates so the document reflects the deletion before the cursor position and
        // sub-element state are refreshed.
        element.Document.Regenerate();

        ServiceContainer.GetActiveUIDocument().UpdateCursorPosition(System.Windows.Forms.Cursor.Position);
        ServiceContainer.GetIntersectionFilter().change_subelement();
        return true;
    }
    
    private IProfilePoint FindDirectPoint(Element element)
    {
        // Uses default Options. When the geometry holds no Point, point is null and the locator
        // receives a null coordinate.
        var point = element.get_Geometry(new Options()).FirstOrDefault(entry => entry is Autodesk.Revit.DB.Point) as Autodesk.Revit.DB.Point;

        return ServiceContainer.GetPointLocator().FindPointBy3Dcoords(point?.Coord);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        return true;
    }
}
