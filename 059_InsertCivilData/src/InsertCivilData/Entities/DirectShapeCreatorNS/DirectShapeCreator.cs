/*
 * Creates DirectShape elements in the document set by Init, which must be called first. The plain
 * Create overloads expect the caller to have a transaction open, while CreateWithTransaction opens
 * and commits its own.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.DirectShapeCreatorNS;

internal class DirectShapeCreator : IDirectShapeCreator
{
    private Document _doc;
    /// <summary>
    /// Default category for the overloads that take none: Generic Model.
    /// </summary>
    private ElementId _catElemId = new ElementId(BuiltInCategory.OST_GenericModel);

    public DirectShapeCreator()
    {
    }
    
    public ElementId Create(IList<GeometryObject> geomObjects)
    {
        var element = DirectShape.CreateElement(_doc, _catElemId);
        element.SetShape(geomObjects);

        var elementId = element.Id;
        return elementId;
    }

    public ElementId Create(IList<GeometryObject> geomObjects, ElementId categoryId)
    {
        var element = DirectShape.CreateElement(_doc, categoryId);
        element.SetShape(geomObjects);

        var elementId = element.Id;
        return elementId;
    }

    /// <summary>
    /// Wraps the single object in a list and uses the default category.
    /// </summary>
    public ElementId Create(GeometryObject geomObject)
    {
        var elementId = Create(new List<GeometryObject> { geomObject });
        return elementId;
    }
    
    public void Init(Document doc)
    {
        _doc = doc;
    }
    
    public ElementId CreateWithTransaction(IList<GeometryObject> geomObjects)
    {
        using var transaction = new Transaction(_doc);
        transaction.Start("InReact");
        
        var elementId = Create(geomObjects);

        transaction.Commit();

        return elementId;
    }
}
