/*
 * Turns the triangles of a topography mesh into Revit faces, one face per usable triangle. Each
 * triangle's three vertices are deduplicated through the injected R-tree comparer, and triangles
 * left with fewer than three distinct points are dropped. A kept triangle is closed into a curve
 * loop and extruded along Z. The planar face whose normal points most nearly downward is kept;
 * this is the cap lying on the triangle itself. Any geometry error yields null, and nulls are
 * filtered out, so the result can be shorter than the triangle count.
 */
using Autodesk.Revit.DB.Architecture;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using ArgumentOutOfRangeException = System.ArgumentOutOfRangeException;
using Curve = Autodesk.Revit.DB.Curve;
using Mesh = Autodesk.Revit.DB.Mesh;
using Exception = System.Exception;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopographyTopFacesDefinerNS;

internal class TopographyTopFacesDefiner : ITopographyTopFacesDefiner
{
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    public TopographyTopFacesDefiner(IRTreeXYZComparer rTreeXyzComparer)
    {
        _rTreeXyzComparer = rTreeXyzComparer;
    }

    public IList<Face> Get(TopographySurface topo)
    {
        var mesh = GetMesh(topo);
        return MeshToFaces(mesh);
    }

    public IList<Face> Get(Mesh mesh)
    {
        // A null mesh gives an empty list rather than an exception.
        if (mesh == null) return new List<Face>();
        return MeshToFaces(mesh);
    }

    private Mesh? GetMesh(TopographySurface topo)
    {
        var geometry = topo.get_Geometry(new Options());
        return geometry.FirstOrDefault(x => x is Mesh) as Mesh;
    }

    private IList<Face> MeshToFaces(Mesh mesh)
    {
        // Every triangle index from 0 to NumTriangles-1 is fetched and converted in order.
        var faces = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).Select(ToFace);
        return faces.Where(x => x != null).ToList();
    }

    private Face? ToFace(MeshTriangle meshTriangle)
    {
        Face? result;
        try
        {
            var points = Enumerable.Range(0, 3).Select(meshTriangle.get_Vertex).ToList();

            // Fewer than three distinct vertices means a degenerate triangle, which cannot form a
            // closed loop.
            if (_rTreeXyzComparer.InitialiseAndDistinct(points, 5, true).Count < 3) return null;
            CurveLoop crvLoop = new CurveLoop();
            for (int index = 0; index < points.Count; index++)
            {
                // The last index wraps to 0, giving the edges 0→1, 1→2 and 2→0 that close the
                // loop.
                int num = index == points.Count - 1 ? 0 : index + 1;
                crvLoop.Append( Line.CreateBound(points[index],points[num]));
            }

            // Side faces score 0 against -Z and the top cap scores negative, so the last face
            // after ordering is the downward-facing bottom cap.
            result = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> {crvLoop}, XYZ.BasisZ, 7).Faces.Cast<Face>().Where(x => x is PlanarFace).Cast<PlanarFace>().OrderBy(x => x.FaceNormal.DotProduct(XYZ.BasisZ.Negate())).LastOrDefault();
        }
        catch
        {
            // Geometry creation failures are swallowed here, and the null is removed by the filter
            // in MeshToFaces.
            result = null;
        }
        return result;
    }
}
