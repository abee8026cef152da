using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// InitializeShapes binds the manager to a document, so it comes before the create, delete and set
/// members. The meaning of the bool in the Create members is set by the implementation.
/// </summary>
internal interface IDirectShapeManager
{
    void InitializeShapes(Document doc);

    ElementId CreateShapeFromGeometry(IList<GeometryObject> geometry, ElementId categoryId, bool flag);

    ElementId CreateShapeFromObject(GeometryObject geometryObject, bool flag);

    ElementId CreateShape(GeometryObject geometryObject);

    void DeleteShape(ElementId id);

    Document GetActiveDocument();

    void SetShapeGeometry(DirectShape shape, IList<GeometryObject> geometry);

    void SetShapeVisibility(DirectShape shape, bool visible);
}
