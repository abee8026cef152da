using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <summary>
/// Pairs a reference with geometry objects grouped by element id.
/// </summary>
internal sealed class ReferenceGeometryMap
{
    readonly Dictionary<ElementId, List<GeometryObject>> geometryByElement;
    readonly Reference reference;

    public ReferenceGeometryMap(Reference geometryReference, Dictionary<ElementId, List<GeometryObject>> geometry)
    {
        // Stores the dictionary it is given, not a copy, so later changes by the caller show here.
        geometryByElement = geometry;
        reference = geometryReference;
    }
}
