/*
 * Collects the solids with positive volume from a Toposolid's top-level geometry. Other geometry
 * objects are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal static class SolidGeometry
{
    internal static List<GeometryObject> GetSolids(Toposolid toposolid)
    {
        Options options = new Options();
        // References are computed so that each returned solid carries references to its faces and
        // edges.
        options.ComputeReferences = true;
        options.IncludeNonVisibleObjects = false;
        // The predicate is built on first use and then cached in a static field, so later calls
        // reuse the same delegate. Nested geometry instances are not expanded, so only top-level
        // objects are tested.
        return toposolid.get_Geometry(options).Where(SolidFilter.solidPredicate ?? (SolidFilter.solidPredicate = new Func<GeometryObject, bool>(SolidFilter.Instance.IsSolid))).ToList();
    }
    [Serializable]
    private sealed class SolidFilter
    {
        public static Func<GeometryObject, bool> solidPredicate;

        public static readonly SolidFilter Instance = new SolidFilter();

        public SolidFilter()
        {
        }

        internal bool IsSolid(GeometryObject geometryObject)
        {
            Solid solid = geometryObject as Solid;
            // A non-solid object, or a solid with zero volume, is rejected.
            return solid != null && solid.Volume > 0.0;
        }
    }
}
