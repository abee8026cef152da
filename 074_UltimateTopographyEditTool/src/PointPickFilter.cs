/*
 * Selection filter that uses reference checks as a point-picking hook: elements in the view
 * manager's circle-and-text list are excluded, every reference is accepted, and each reference
 * check hands the position and the active view's direction to the plane consumer, then optionally
 * changes the view inside its own transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// <see cref="ISelectionFilter"/>
/// </summary>
internal sealed class PointPickFilter : ISelectionFilter
{
    private readonly IList<ElementId> CirclesAndTextElements;
    private readonly Document document;
    private readonly XYZ viewDirection;
    private readonly IPlaneConsumer selector;
    private readonly bool changeView;
    public PointPickFilter(UIDocument document, XYZ viewDirection, IPlaneConsumer selector, bool changeView, UIDocument uIDocument)
    {
        this.document = document.Document;
        this.viewDirection = viewDirection;
        this.selector = selector;
        this.changeView = changeView;
        // The list is taken from the view manager once, at construction.
        CirclesAndTextElements = ServiceLocator.GetViewManager().GetCirclesAndTextElements();
        this.uIDocument = uIDocument;
    }

    public bool AllowElement(Element elem)
    {
        return !CirclesAndTextElements.Contains(elem.Id);
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
      
        selector.ProcessPlane(position, uIDocument.ActiveView.ViewDirection);
        ChangeView(position);
        // Always true: the check exists for its side effects, not to filter anything out.
        return true;
    }

    private void ChangeView(XYZ newViewDirection)
    {
        if (newViewDirection == null) return;
        if (!changeView) return;
        // The view change runs in its own transaction, so no other transaction may be open on the
        // document at this point.
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start("Ультимативный инструмент рельефа. Транзакция изменения вида.");
            ServiceLocator.GetViewManager().ChangeView(viewDirection, newViewDirection);
            transaction.Commit();
        }
    }
    private readonly UIDocument uIDocument;
}
