namespace AlignToSurface.Entities.TopoSimplifierNS
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;

    /// <summary>
    /// A lighter copy of a topography surface's mesh, for highlighting it.
    /// </summary>
    public interface ITopoSimplifier
    {
        /// <summary>
        /// The mesh with the points closer than the tolerance in plan merged.
        /// </summary>
        Mesh Simplify(TopographySurface topo, double tolerance);

        /// <summary>
        /// The geometry of the mesh merged until fewer than pointsCount points are left.
        /// </summary>
        IList<GeometryObject> Simplify(TopographySurface topo, int pointsCount);
    }
}
