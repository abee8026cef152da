using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Makes direct shapes from geometry in the document it is given.
/// </summary>
internal interface FloorSettings
{
    void SetDocument(Document doc);

    ElementId CreateShape(IList<GeometryObject> gos);

    ElementId CreateShapeInCategory(IList<GeometryObject> gos, ElementId categoryId);

    ElementId CreateShapeFromGeometry(GeometryObject go);

    ElementId CreateShapeUsingTarget(GeometryObject go);

    ElementId CreateShapeForCategory(GeometryObject go, ElementId categoryId);

    IList<GeometryObject> Explode(IList<GeometryObject> geos);

    void SetTargetCategory(ElementId id);

    Document GetDocument();
}
