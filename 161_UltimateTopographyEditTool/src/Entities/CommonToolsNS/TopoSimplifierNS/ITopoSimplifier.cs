/*
 * Three Simplify overloads return a GeometryObject: for a TopographySurface by a double tolerance
 * or an int point count, and for a Mesh by point count.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSimplifierNS
{
    public interface ITopoSimplifier
    {
        GeometryObject Simplify(TopographySurface topo, double tolerance);

        GeometryObject Simplify(TopographySurface topo, int pointsCount);

        GeometryObject Simplify(Mesh mesh, int pointsCount);
    }
}
