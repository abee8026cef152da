using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Finds geometry from references and points.
/// </summary>
internal interface IGeometryFinder
{
    void FindGeometry(Document document);
    /// <summary>
    /// Returns the geometry object nearest the point on the referenced element.
    /// </summary>
    GeometryObject FindGeometry(Document document, Reference reference, XYZ point);
    void FindGeometry();
    /// <summary>
    /// Returns an index of the curves in the referenced geometry.
    /// </summary>
    RTree.RTree<Curve> FindGeometry(Reference reference);
}
