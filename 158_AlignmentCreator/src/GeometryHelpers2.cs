using DirectShapeGeometry = AlignmentCreator.GeometryConverter; // 068's GeometryConverter (the tool's static geometry conversions), the same class
using AlignmentCreator.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using g3;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace AlignmentCreator; // the tool's own geometry helpers: their mesh conversions (ToXYZ, ToVector3d, ToIndex3i, ToDMesh3) would make the global MeshGeometryExtensions' calls ambiguous

internal static class GeometryHelpers2
{
    // Methods which perform reccuring geometric operations
    public static XYZ BisectorDirection(XYZ a, XYZ b, XYZ c)
    {
        // Find the point D on AC that divides it in the ratio AB:BC and return the direction from B to D
        double disec = a.DistanceTo(b), distbc = b.DistanceTo(c), ratio = disec / distbc;

        double x = (ratio * c.X + a.X) / (ratio + 1);
        double y = (ratio * c.Y + a.Y) / (ratio + 1);
        double z = (ratio * c.Z + a.Z) / (ratio + 1);

        XYZ dp = new XYZ(x, y, z);

        XYZ bd = dp.Subtract(b).Normalize(); // Direction Vector
        return bd;
    }
    public static bool CurveListsAlmostEqual(List<Curve> curveSetA, List<Curve> curveSetB)
    {
        if (curveSetA.Count != curveSetB.Count)
        {
            return false; //Return early if the sets do not have the same amounts 
        }

        for (int i = 0; i < curveSetA.Count; i++)
        {
            // Use evaluate to see if the setA[i] is almost equal to the setB[i], return false if not
            if (!curveSetA[i].Evaluate(0.5, true).IsAlmostEqualTo(curveSetB[i].Evaluate(0.5, true)))
            {
                return false;
            }
        }

        // If all elements were equal, return true
        return true;
    }
    public static double SolidExtent(List<Solid> solids, bool returnMax)
    {
        var xyzLst = solids.SelectMany(a => a.Edges.OfType<Edge>()).SelectMany(a => a.Tessellate()).ToList();
        return returnMax ? xyzLst.Max(a => a.Z) : xyzLst.Min(a => a.Z);
    }
    public static double PolarAngleFrom(this XYZ xyz, XYZ other)
    {
        double startAngle = Math.Atan2(other.Y, other.X) - Math.Atan2(xyz.Y, xyz.X);
        if (startAngle < 0)
        {
            startAngle += 2 * Math.PI; // If the angle is negative, adjust it to be between 0 and 2*PI
        }
        return startAngle;
    }

    public static List<List<XYZ>> GetTriangleVertices(List<Mesh> meshes)
    {
        ConcurrentBag<List<XYZ>> triangles = new ConcurrentBag<List<XYZ>>();
        // Meshes are read in parallel, so the order of triangles in the bag, and in the returned
        // list, follows no fixed pattern. Callers must not rely on index order.
        Parallel.For(0, meshes.Count, i =>
        {
            Mesh currentMesh = meshes[i];
            IEnumerable<MeshTriangle> meshTriangles = Enumerable.Range(0, currentMesh.NumTriangles).Select(t => currentMesh.get_Triangle(t));
            foreach (var meshTriangle in meshTriangles)
            {
                List<XYZ> verts = System.Linq.Enumerable.Range(0, 3).Select(j => meshTriangle.get_Vertex(j)).ToList();
                triangles.Add(verts.ToList());
            }
        });
        return triangles.ToList();
    }
    public static XYZ FindNearestIntersection(XYZ PointToBeSnapped, List<List<XYZ>> triangles)
    {
        // Distance is measured in plan (both points flattened to Z = 0), so the nearest vertex is
        // chosen by XY alone. Null is returned when there are no triangles at all.
        XYZ nearestVertex = triangles
            .SelectMany(t => t)
            .OrderBy(v => PointToBeSnapped.Flat(0)
            .DistanceTo(v.Flat(0))).FirstOrDefault();

        if (nearestVertex is null)
        {
            return null;
        }

        // Only triangles sharing the nearest vertex are tested. A point lying inside a large
        // triangle whose corners are all far away can therefore miss and return null.
        List<List<XYZ>> triangles2Check = triangles.Where(t => t.Any(v => v.IsAlmostEqualTo(nearestVertex))).ToList();

        double tolerance = 0.001;
        XYZ outp = null;
        foreach (var t in triangles2Check)
        {
            bool isInTriangle = IsPointInTriangle(PointToBeSnapped, t[0], t[1], t[2], tolerance);
            if (isInTriangle)
            {
                XYZ Norm = GetTriangleNormal(t);
                // A vertical line through the point is intersected with the triangle's plane,
                // which lifts or drops the point onto the surface. The first triangle that yields
                // a hit wins.
                outp = GeometryHelpers.LinePlaneIntersection(PointToBeSnapped, XYZ.BasisZ, Norm, t[0]);
                if (outp != null)
                {
                    break;
                }
            }
        }
        return outp;
    }
    // Method to check if a point lies within a triangle
    private static bool IsPointInTriangle(XYZ pt, XYZ v1, XYZ v2, XYZ v3, double tol)
    {
        // This is the doubled signed area of the triangle in XY. It is zero for a triangle that is
        // degenerate in plan, and the division then gives infinity or NaN. A NaN fails every
        // comparison, so the point counts as outside.
        double denominator = ((v2.Y - v3.Y)
            * (v1.X - v3.X) + (v3.X - v2.X)
            * (v1.Y - v3.Y));

        double a = ((v2.Y - v3.Y)
            * (pt.X - v3.X) + (v3.X - v2.X)
            * (pt.Y - v3.Y)) / denominator;

        double b = ((v3.Y - v1.Y)
            * (pt.X - v3.X) + (v1.X - v3.X)
            * (pt.Y - v3.Y)) / denominator;

        // The three barycentric weights sum to 1. Allowing each to reach -tol accepts points just
        // past an edge, so a point on a shared edge is found in either neighbouring triangle.
        double c = 1 - a - b;

        return a >= -tol && b >= -tol && c >= -tol;
    }

    // Method to get computed normal of triangle
    private static XYZ GetTriangleNormal(List<XYZ> verts)
    {
        if (verts.Count < 3) return null; // Triangle requires at least three vertices

        // U runs from vertex 1 to vertex 0, so the sign of the normal depends on the winding. Only
        // the plane matters for the line-plane intersection, not which way the normal points.
        XYZ U = verts[0].Subtract(verts[1]).Normalize();
        XYZ V = verts[2].Subtract(verts[0]).Normalize();
        XYZ N = (U.CrossProduct(V)).Normalize();

        return N;
    }

    // Method to get intersection of line and triangle
    public static XYZ RayMeshHitPoint(Line line, Mesh tMesh)
    {
        try
        {
            DMesh3 dmesh = tMesh.ToDMesh3();
            DMeshAABBTree3 pBspacial = new DMeshAABBTree3(dmesh, true);
            Ray3d ray = new g3.Ray3d(line.Origin.ToVector3d(), line.Direction.ToVector3d());
            // The result is -1 when the ray hits no triangle. The tree was built from this single
            // mesh, so the build cost is paid on every call.
            int hit_tid = pBspacial.FindNearestHitTriangle(ray);

            if (hit_tid == -1) return null;

            IntrRay3Triangle3 pIntersectionPoint
                = MeshQueries.TriangleIntersection(dmesh, hit_tid, ray);

            // The hit point is taken from the ray parameter, so it lies on the ray itself rather
            // than being snapped to a vertex.
            XYZ pIntersection = ray.PointAt(pIntersectionPoint.RayParameter).ToXYZ();

            return pIntersection;
        }
        catch
        {
            return null;
        }
    }

    public static DMesh3 ToDMesh3(this Mesh mesh)
    {
        try
        {
            IList<Vector3d> vertices = GetVertices(mesh);
            IList<Index3i> triangles = GetIndicies(mesh);

            // Revit vertex indices are used directly as triangle indices, so the order of the
            // vertex list must match mesh.Vertices.
            DMesh3 outmesh = DMesh3Builder.Build<Vector3d, Index3i, Vector3d>(vertices, triangles);

            return outmesh;
        }
        catch
        {
            return null;
        }
    }

    public static Vector3d ToVector3d(this XYZ p)
    {
        return new Vector3d(p.X, p.Y, p.Z);
    }

    public static XYZ ToXYZ(this Vector3d p)
    {
        return new XYZ(p.x, p.y, p.z);
    }

    private static IList<Vector3d> GetVertices(Mesh mesh)
    {
        return mesh.Vertices.Select(ver => ver.ToVector3d()).ToList();
    }

    private static IList<Index3i> GetIndicies(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles).Select(i => mesh.get_Triangle(i)).Select(tri => tri.ToIndex3i()).ToList();
    }

    public static Index3i ToIndex3i(this MeshTriangle mt)
    {
        List<uint> inds = Enumerable.Range(0, 3).Select(i => mt.get_Index(i)).ToList();
        // The uint indices are cast to int. This assumes no mesh has more than int.MaxValue
        // vertices.
        Index3i output = new Index3i((int)inds[0], (int)inds[1], (int)inds[2]);
        return output;
    }

    // Methods to get eligible topgraphy surfaces and return the meshes of their top faces
    public static List<Mesh> GetTopographyMeshes(List<Element> elements)
    {
        List<Mesh> meshes = new List<Mesh>();
        foreach (Element element in elements)
        {
            if (element is TopographySurface ts)
                meshes.AddRange(GetMeshesFromTopographySurface(new List<TopographySurface> { ts }));
            else if (element is HostObject ho)
                meshes.AddRange(tessellatedFacesToMeshes(GetTopFaceList(ho)));
        }
        return meshes;
    }
    private static List<Mesh> GetMeshesFromTopographySurface(List<TopographySurface> topographySurfaces)
    {
        List<Mesh> meshes = new List<Mesh>();
        foreach (var topographySurface in topographySurfaces)
        {
            Mesh mesh = DirectShapeGeometry.CreateReferenceToTopography(topographySurface);
            meshes.Add(mesh);
        }
        return meshes;
    }
    public static List<Face> GetTopFaceList(Element element)
    {
        return HostObjectUtils.GetTopFaces((HostObject)element).Where(r => r != null).Select(r => element.GetGeometryObjectFromReference(r)).Cast<Face>().ToList();
    }

    public static List<Mesh> tessellatedFacesToMeshes(List<Face> faces)
    {
        return faces.Select(a => a.Triangulate()).ToList();
    }

    //Method to close the gap between curve poins
    public static List<XYZ> RemoveStraightVertices(List<XYZ> CurvePoints)
    {
        if (CurvePoints.Count > 2)
        {
            List<XYZ> PointsToBeRemoved = new List<XYZ>(); // Create list of XYZ poins to be delted
            for (int i = 1; i < CurvePoints.Count - 1; i++)
            {
                // 57.29577951308232 converts radians to degrees. The full angle between the two
                // segment directions is compared, so a turn in plan at the same grade also keeps the
                // middle point.
                double diff = 57.29577951308232 * CurvePoints[i].Subtract(CurvePoints[i - 1]).Normalize().AngleTo(CurvePoints[i + 1].Subtract(CurvePoints[i]).Normalize());
                if (diff <= AlignmentCreator.Geometry.GeometrySettings.ElevationTolerance)
                {
                    PointsToBeRemoved.Add(CurvePoints[i]); // If the angle change is within the tolerance, add it to the list of points to be deleted
                }
            }
            // Except removes every equal copy of a point, not just the one at index i.
            // DistinctXYZ(9) then removes duplicates at 9 decimal places. The endpoints are never
            // marked for removal.
            CurvePoints = CurvePoints.Except(PointsToBeRemoved).DistinctXYZ(9).ToList(); // Return result list after deleting
        }
        return CurvePoints;
    }
    //Method to get Line edges of solids
    public static List<Curve> GetTopEdgeCurves(this HostObject HO)
    {
        try
        {
            if (HO?.IsValidObject != true)
            {
                return new List<Curve>();
            }
            //Get main solid geometry out of HostObject
            Solid S = HO.GetGeometryObjects().OfType<Solid>().OrderByDescending(a => a.Volume)
                            .ThenByDescending(a => a.SurfaceArea).FirstOrDefault();
            //Get Top faces to filter out edge lines which are not a subset of the top face
            HashSet<string> HO_Faces = new HashSet<string>(HostObjectUtils.GetTopFaces(HO).Select(r => r.ConvertToStableRepresentation(HO.Document)));
            return S.Edges.Cast<Edge>().ToList().Select(a => CreateEdgeCurve(HO.Document, a, HO_Faces)).Where(a => a != null).ToList();
        }
        catch
        {
            return new List<Curve>();
        }
    }
    public static Curve CreateEdgeCurve(Document doc, Edge ee, HashSet<string> HOfaces)
    {
        try
        {
            // Each edge has at most two faces. An edge is kept only when exactly one of them is a
            // top face, which keeps the outline and drops seams between two top faces and edges
            // with no top face.
            List<Face> intersectFaces = Enumerable.Range(0, 2).Select(i => ee.GetFace(i)).Where(f => f != null)
                                                            .Where(f => HOfaces.Contains(f.Reference.ConvertToStableRepresentation(doc))).ToList();
            if (intersectFaces.Count().Equals(1) is false) return null;
            // The curve follows the top face's orientation, so the outline direction is
            // consistent.
            return ee.AsCurveFollowingFace(intersectFaces.First());
        }
        catch
        {
            return null;
        }
    }
    public static GeometryObject CreateTessellatedFace(IList<XYZ> xyzlst, Material material)
    {
        var tsb = new TessellatedShapeBuilder
        {
            Fallback = TessellatedShapeBuilderFallback.Mesh,
            Target = TessellatedShapeBuilderTarget.AnyGeometry
        };
        // An invalid or null material falls back to InvalidElementId instead of throwing.
        var tf = new TessellatedFace(xyzlst, material?.IsValidObject == true ? material.Id : ElementId.InvalidElementId);
        tsb.OpenConnectedFaceSet(true);
        tsb.AddFace(tf);
        tsb.CloseConnectedFaceSet();
        tsb.Build();
        var result = tsb.GetBuildResult();

        // Any outcome except Nothing is accepted, including a mesh fallback. Only the first
        // geometric object is returned.
        if (!result.Outcome.Equals(TessellatedShapeBuilderOutcome.Nothing))
        {
            return result.GetGeometricalObjects().FirstOrDefault();
        }
        else
        {
            return null;
        }
    }
}
