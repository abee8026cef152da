/*
 * Declares three Simplify overloads that return a GeometryObject from a topography surface or a
 * mesh, limited by a tolerance or a point count.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;

namespace NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoSimplifierNS;

public interface ITopoSimplifier {
    GeometryObject Simplify(TopographySurface topo, double tolerance);
    /// <summary>
    /// The overload is picked by argument type: Simplify(topo, 100) binds here, while
    /// Simplify(topo, 100.0) binds to the tolerance overload.
    /// </summary>
    GeometryObject Simplify(TopographySurface topo, int pointsCount);
    GeometryObject Simplify(Mesh mesh, int pointsCount);
}
