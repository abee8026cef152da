using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Collects the solids of an element's geometry, including those inside geometry instances.
/// </summary>
internal sealed class SolidCollector : ISolidProvider
{
    public IList<Solid> GetSolids(Element element)
    {
        var geometry = element.get_Geometry(new Options());
        return GetSolids(geometry);
    }

    /// <summary>
    /// Flattens the geometry recursively. Nested geometry elements and instances are expanded, and
    /// anything that is not a solid is dropped.
    /// </summary>
    public IList<Solid> GetSolids(GeometryElement geometry)
    {
        return geometry.SelectMany<GeometryObject, Solid>(CollectFromObject).ToList();
    }

    private IList<Solid> CollectFromObject(GeometryObject geometryObject)
    {
        switch (geometryObject)
        {
            case GeometryElement geometryElement:
                return GetSolids(geometryElement);
            case GeometryInstance geometryInstance:
                // The instance geometry is already transformed into model coordinates, so the
                // solids need no further transform.
                return GetSolids(geometryInstance.GetInstanceGeometry());
            case Solid solid:
                return new List<Solid> { solid };
            default:
                return new List<Solid>();
        }
    }
}
