using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Turns each triangle of a topography mesh into one planar face, dropping triangles whose corners
/// collapse together.
/// </summary>
internal sealed class TopographyFaceExtractor : IFaceProvider
{
    private readonly IRTreeXYZComparer _comparer;

    public TopographyFaceExtractor(IRTreeXYZComparer rTreeComparer)
    {
        _comparer = rTreeComparer;
    }

    public IList<Face> GetFaces(TopographySurface topography) => ExtractFaces(GetMesh(topography));
    public IList<Face> GetMeshFaces(Mesh mesh)
    {
        if (mesh is null)
            return new List<Face>();

        return ExtractFaces(mesh);
    }

    /// <summary>
    /// Takes the first Mesh in the geometry; when there is none the result is null.
    /// </summary>
    private Mesh GetMesh(TopographySurface topography) => topography.get_Geometry(new Options()).FirstOrDefault(x => x is Mesh) as Mesh;

    private IList<Face> ExtractFaces(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles) // Define index for each triangle found in topography
           .Select(mesh.get_Triangle) // Get triangle
           .Select(triangle => GetFace(triangle)) // Get face for triangle
           .Where(face => face != null)
           .ToList(); // To define return type
    }

    
    /// <summary>
    /// Returns null for a degenerate triangle or when any geometry call throws, so the caller can
    /// filter it out.
    /// </summary>
    private Face GetFace(MeshTriangle triangle)
    {
        try
        {
            var points = Enumerable.Range(0, 3)
                .Select(triangle.get_Vertex)
                .ToList();

            // 0.0032808398950131233 feet is 1 mm in Revit's internal units; vertices closer than
            // that count as one, so fewer than 3 distinct means a collapsed triangle.
            if (_comparer.InitialiseAndDistinct(points, 0.0032808398950131233, false) // Compare and distinct triangle vertexes
                .Count < 3) // If less than 3 - deny triangle
            {
                return null;
            }

            var loop = new CurveLoop();

            for (int i = 0; i < points.Count; i++)
            {
                // Wraps the last vertex back to the first so the loop closes: 0→1, 1→2, 2→0.
                int next = i == points.Count - 1 ? 0 : i + 1;
                loop.Append(Line.CreateBound(points[i], points[next]));
            }

            // Try resolve extrusion
            IEnumerable<Face> solidFaces = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop>() { loop }, XYZ.BasisZ, 1).Faces
                .Cast<Face>(); // Get faces from solid
            // A unit extrusion gives top, bottom and side faces; a planar face whose normal matches
            // the triangle's normal is taken as the triangle's cap.
            XYZ normal = (points[1] - points[0]).CrossProduct(points[2] - points[0]).Normalize();
            return solidFaces
                .Where(x => x is PlanarFace)
                .Cast<PlanarFace>()
                .Where(x => x.FaceNormal.IsAlmostEqualTo(normal) || x.FaceNormal.IsAlmostEqualTo(normal.Negate()))
                .OrderBy(x => x.Area)
                .LastOrDefault();
        }
        catch
        {
            return null;
        }
    }
}
