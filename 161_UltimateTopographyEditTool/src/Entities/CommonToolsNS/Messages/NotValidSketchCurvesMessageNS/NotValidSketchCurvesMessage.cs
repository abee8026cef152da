/*
 * Draws invalid sketch curve loops as generic-model direct shapes inside a transaction and posts
 * an error failure that names them, offering a resolution that deletes them. Post tells the caller
 * to continue or apply by checking which shapes still exist after the commit. The created ids stay
 * in a field, so GetValidDirShapeIds can later return those still present in the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using Document = Autodesk.Revit.DB.Document;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NotValidSketchCurvesMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

internal class NotValidSketchCurvesMessage : INotValidSketchCurvesMessage
{
    /// <summary>
    /// Post sets this field, and it is null until Post has run, so GetValidDirShapeIds needs Post
    /// to be called first.
    /// </summary>
    private IList<ElementId>? _dirShapeIdsToDelete;

    /// <summary>
    /// A new Guid is built on each read, but it always has the same value, so Init and Post refer
    /// to one failure definition.
    /// </summary>
    private Guid _guid => new Guid("F2D5C7A9-4B3E-4E9D-A010-F01BDE2E5A7C");

    /// <summary>
    /// Registers the error once with a DeleteElements resolution, and Post relies on this
    /// definition already existing.
    /// </summary>
    public void Init()
    {
        var container = IoCContainer.ResolveMain<IMultiLangManager>();

        FailureDefinition.CreateFailureDefinition(
            new FailureDefinitionId(_guid),
            FailureSeverity.Error,
            container.GetValue(MultiLangKey.Err007)
        )
        .AddResolutionType(FailureResolutionType.DeleteElements, container.GetValue(MultiLangKey.Txt03), typeof(DeleteElements));
    }

    public NotValidSketchCurvesMessageResult Post(Document doc, IList<IList<Curve>> curves)
    {
        using Transaction transaction = new(doc);
        
        transaction.Start("PostFailures");

        _dirShapeIdsToDelete = CreateDirectShapes(doc, curves);

        var failureMessage = new FailureMessage(new FailureDefinitionId(_guid));

        // The resolution deletes exactly the shapes just created, one for each curve loop.
        failureMessage.AddResolution(FailureResolutionType.DeleteElements, DeleteElements.Create(doc, _dirShapeIdsToDelete));
        doc.PostFailure(failureMessage);
        failureMessage.SetFailingElements(_dirShapeIdsToDelete.ToList());
        
        var transactionStatus = transaction.Commit();

        // A rolled-back commit undoes the shape creation, so it counts as Apply.
        if (transactionStatus.Equals(TransactionStatus.RolledBack))
        {
            return NotValidSketchCurvesMessageResult.Apply;
        }

        // For example, three loops give three shapes: if the delete resolution removed all of
        // them, no id is valid and the result is Apply, but if any one remains, the result is
        // Continue.
        return (_dirShapeIdsToDelete.Any(x => IsValidId(doc, x))) ? 
                NotValidSketchCurvesMessageResult.Continue : NotValidSketchCurvesMessageResult.Apply;
    }

    private IList<ElementId> CreateDirectShapes(Document doc, IList<IList<Curve>> curves)
    {
        return curves.Select(s => CreateDirectShape(doc, s)).ToList();
    }

    public IList<ElementId> GetValidDirShapeIds(Document doc)
    {
        return _dirShapeIdsToDelete.Where(x => IsValidId(doc, x)).ToList();
    }

    private bool IsValidId(Document doc, ElementId id)
    {
        // Invalid ids, ids with no element and elements that are no longer valid all count as
        // gone.
        if (id.Equals(ElementId.InvalidElementId))
        {
            return false;
        }

        var element = doc.GetElement(id);

        if (element is null)
        {
            return false;
        }

        return element.IsValidObject;
    }

    /// <summary>
    /// Each list of curves becomes one DirectShape in the Generic Models category, with those
    /// curves as its geometry.
    /// </summary>
    private ElementId CreateDirectShape(Document doc, IList<Curve> curves)
    {
        DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        ds.SetShape(curves.Cast<GeometryObject>().ToList());
        return ds.Id;
    }
}
