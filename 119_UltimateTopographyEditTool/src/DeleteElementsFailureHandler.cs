/*
 * Creates one generic-model DirectShape per curve list inside a transaction, posts a failure that
 * offers deleting those shapes, and after commit reports whether the transaction rolled back, any
 * shape survived, or all were removed. The ids from the last run stay in a field, so the overload
 * taking only a document must be called after the curve overload has run.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DeleteElementsFailureHandler : IElementCollector2
{
    IList<ElementId> createdIds;

    private Guid GetFailureGuid()
    {
        return new Guid("1d9a30e3-ed7a-437d-b5d9-e530ce1038ee");
    }

    public DeleteResult DataCopierOperation(Document doc, IList<IList<Curve>> curves)
    {
        using (var t = new Transaction(doc))
        {
            t.Start("Find Data");
            var groupFailedMessage = new FailureMessage(new FailureDefinitionId(this.GetFailureGuid()));
            // The shapes are created first because the delete resolution and the failing-element
            // list both need their ids.
            this.createdIds = this.PlaceElement(doc, curves);
            groupFailedMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, this.createdIds));
            groupFailedMessage.SetFailingElements(this.createdIds);
            doc.PostFailure(groupFailedMessage);

            var status = t.Commit();
            if (status.Equals(TransactionStatus.RolledBack))
                return DeleteResult.RolledBack;

            // at least one created element must still be valid to count
            if (this.createdIds.Any(id => this.IsValid(doc, id)))
                return DeleteResult.Kept;

            return DeleteResult.Deleted;
        }
    }
    private IList<ElementId> PlaceElement(Document doc, IList<IList<Curve>> curves)
    {
        return curves.Select(c => this.PlaceElement(doc, c)).ToList();
    }
    public IList<ElementId> DataCopierOperation(Document doc)
    {
        return this.createdIds.Where(id => this.IsValid(doc, id)).ToList();
    }
    private bool IsValid(Document doc, ElementId id)
    {
        // An invalid id, an id with no element, or an element no longer valid all count as not
        // valid.
        return !id.Equals(ElementId.InvalidElementId) ? doc.GetElement(id)?.IsValidObject == true : false;
    }
    private ElementId PlaceElement(Document doc, IList<Curve> curves)
    {
        var ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        ds.SetShape(curves.Cast<GeometryObject>().ToList());

        return ds.Id;
    }
}
