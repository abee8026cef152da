using Autodesk.Revit.DB;
using System.Collections.Generic;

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
    /// <summary>
    /// Replaces the geometry already held by the shape.
    /// </summary>
    void AssignGeometry(DirectShape directShape, IList<GeometryObject> geometry);
}
