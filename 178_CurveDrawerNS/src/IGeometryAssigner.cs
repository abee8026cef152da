using System.Linq;
using Autodesk.Revit.DB;
using System.Collections.Generic;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Writes geometry onto elements.
/// </summary>
internal interface IGeometryAssigner
{
    void AssignGeometry(Document document);
    /// <summary>
    /// Returns the id of the element that now holds the geometry.
    /// </summary>
    ElementId AssignGeometry(IList<GeometryObject> geometry, ElementId elementId);
    /// <summary>
    /// A single geometry object gets its own element.
    /// </summary>
    ElementId AssignGeometry(GeometryObject geometryObject);
    ElementId BuildShape(IList<GeometryObject> geometryObjects);
    /// <summary>
    /// Replaces the geometry already held by the shape.
    /// </summary>
    void AssignGeometry(DirectShape directShape, IList<GeometryObject> geometry);


    ElementId CreateShapeFromObject(GeometryObject geometryObject, ElementId categoryId);

    IList<GeometryObject> SplitUnboundCurves(IList<GeometryObject> geometryObjects);
}
