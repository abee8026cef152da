/*
 * Holds curve geometry grouped by graphics style and builds a spatial index over it.
 * GetGeometryForReference resolves a picked reference to its geometry object, finds the group for
 * that object's style, and asks that group for the nearest point. GetCurveIndex builds an RTree
 * from all grouped curves on first call and caches it.
 */
using Autodesk.Revit.DB;
using RTree;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class GeometryCurveIndex
{
    private readonly IDictionary<ElementId, GeometryCurveGrouper> curveGroups;
    private RTree<Curve> curveIndex;
    private readonly IRTreeBuilder treeBuilder;
    private readonly GeometryElement geometry;

    /// <summary>
    /// Flattens recursively: curves and polylines are kept, nested elements and instance geometry
    /// are expanded, and every other object is dropped.
    /// </summary>
    private IList<GeometryObject> FlattenGeometry(GeometryElement element)
    {
        var objects = element.SelectMany(FlattenGeometry).ToList();
        return objects;
    }

    private IList<GeometryObject> FlattenGeometry(GeometryObject geometryObject)
    {
        switch (geometryObject)
        {
            case Autodesk.Revit.DB.Curve curve:
                return new List<GeometryObject>() { curve };
            case GeometryElement element:
                return FlattenGeometry(element);
            case GeometryInstance instance:
                return FlattenGeometry(instance.GetInstanceGeometry());
            case PolyLine polyLine:
                return new List<GeometryObject>() { polyLine };
            default:
                return new List<GeometryObject>();
        }
    }

    public GeometryObject GetGeometryForReference(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Reference reference, XYZ point)
    {
        var geometryObject = document.GetElement(reference)?.GetGeometryObjectFromReference(reference);
        // When the element or geometry object is missing, InvalidElementId becomes the lookup key.
        var styleId = geometryObject?.GraphicsStyleId ?? ElementId.InvalidElementId;

        if(!this.curveGroups.TryGetValue(styleId, out var group))
            return null;

        return group.FindNearestPoint(geometryObject, point);
    }

    /// <summary>
    /// Built once and cached, so curves added to the groups afterwards are not indexed.
    /// </summary>
    public RTree<Curve> GetCurveIndex() => this.curveIndex ?? (this.curveIndex = BuildCurveIndex());

    private RTree<Curve> BuildCurveIndex()
    {
        var curves = this.curveGroups.SelectMany(pair => pair.Value.GetAllCurves()).ToList();
        // The index is built over the curves of every group, with 0.001 passed to the builder.
        var index = this.treeBuilder.BuildIndex(curves, 0.001);
        return index;
    }

    public void ReleaseGeometry()
    {
        this.geometry?.Dispose();
    }
}
