using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The geometry of an element as a flat list: the objects of its geometry, an instance's objects placed where the
/// instance stands.
/// </summary>
internal static class ElementGeometryExtensions
{
    public static IList<GeometryObject> GetGeometryObjectsFromElement(this Element element)
    {
        var geometry = element.get_Geometry(new Options());
        if (geometry == null)
            return new List<GeometryObject>();
        return geometry.SelectMany(Flatten).ToList();
    }

    private static IEnumerable<GeometryObject> Flatten(GeometryObject geometryObject) =>
        geometryObject is GeometryInstance instance
            ? instance.GetInstanceGeometry().SelectMany(Flatten)
            : new[] { geometryObject };
}
