using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
