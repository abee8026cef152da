/*
 * Turns Revit elements into geometry used for terracing: top faces of host elements, meshes from
 * faces or a topography surface, and the triangles and directed edges inside those meshes.
 * Triangle and edge lists number triangles with one running counter across all meshes, and
 * GetBoundaryTriangleEdges builds on GetTriangleEdges by relying on its fixed order of three edges
 * per triangle. GetCurves turns such edges into lines. Other helpers pad a bounding box, derive a
 * box from face edge loops, or extrude a box's base rectangle into a solid. The floor helpers find
 * the sketch that owns a floor's outline and move its loops to a chosen elevation.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Collections.Generic;
using System.Linq;
using Terracing.Entities;

namespace Terracing.Geometry
{
    static class GeometryFunctions
    {
        public static List<Face> GetTopFaces(Element element)
        {
            // Each top-face reference is resolved against the same host object, and Cast<Face>
            // throws InvalidCastException if a reference resolves to anything other than a Face.
            var topFaces = HostObjectUtils.GetTopFaces(element as HostObject)
                .Select(x => (element as HostObject).GetGeometryObjectFromReference(x))
                .Cast<Face>()
                .ToList();

            return topFaces;
        }

        public static List<Mesh> GetTriangulateMeshes(List<Face> faces, double detailLevel)
        {
            // Produces one mesh per face, in face order, and passes detailLevel unchanged to
            // Revit's triangulation.
            var meshes = faces.Select(x => x.Triangulate(detailLevel)).ToList();
            return meshes;
        }

        public static List<Mesh> GetTriangulateMeshes(List<Face> faces)
        {
            var meshes = faces.Select(x => x.Triangulate()).ToList();
            return meshes;
        }

        public static List<Mesh> GetTriangulateMeshes(TopographySurface topographySurface)
        {
            // IncludeNonVisibleObjects makes hidden geometry part of the result, and only Mesh
            // objects are kept from it.
            var geom = topographySurface.get_Geometry(new Options() { IncludeNonVisibleObjects = true });
            var meshes = geom.Where(x => x is Mesh).Cast<Mesh>().ToList();
            return meshes;
        }

        public static List<MeshTriangle> GetMeshTriangles(List<Mesh> meshes)
        {
            // Triangles are flattened in mesh order and then by triangle index within each mesh.
            List<MeshTriangle> triangles = new List<MeshTriangle>();
            foreach (var mesh in meshes)
            {
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    var mt = mesh.get_Triangle(i);
                    triangles.Add(mt);
                }
            }
            return triangles;
        }
        public static List<CustomMeshTriangle> GetCustomMeshTriangles(List<Mesh> meshes)
        {
            List<CustomMeshTriangle> triangles = new List<CustomMeshTriangle>();
            // The counter is not reset per mesh, so ids are unique across the whole list. For
            // example, meshes with 4 and 3 triangles give ids 0 to 6.
            int count = 0;

            foreach (var mesh in meshes)
            {
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    var mt = mesh.get_Triangle(i);

                    var cmt = new CustomMeshTriangle(count,mt, new List<TriangleEdge>());
                    
                    for(int j = 0; j < 3; j++)
                    {
                        // Wrapping the last vertex back to 0 yields the closed edge sequence
                        // (0,1), (1,2), (2,0).
                        var next = j == 2 ? 0 : j + 1;

                        // The indices are vertex indices within this mesh only, so the same
                        // numbers in two meshes can refer to unrelated vertices.
                        var edge = new TriangleEdge(
                            mt.get_Vertex(j), 
                            mt.get_Vertex(next),
                            mt.get_Index(j), 
                            mt.get_Index(next),
                            mt,
                            count);
                        cmt.Edges.Add(edge);
                    }

                    triangles.Add(cmt);
                    count++;
                }
            }
            return triangles;
        }
        public static List<TriangleEdge> GetTriangleEdges(List<Mesh> meshes)
        {
            // Always emits exactly three edges per triangle, in mesh order.
            // GetBoundaryTriangleEdges depends on this to map edge i back to its mesh.
            List<TriangleEdge> edges = new List<TriangleEdge>();
            int count = 0;
            foreach (var mesh in meshes)
            {
                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    var mt = mesh.get_Triangle(i);

                    for (int j = 0; j < 3; j++)
                    {
                        var next = j == 2 ? 0 : j + 1;

                        var pointA = mt.get_Vertex(j);
                        var pointB = mt.get_Vertex(next);
                        var indexA = mt.get_Index(j);
                        var indexB = mt.get_Index(next);

                        var edge = new TriangleEdge(
                            pointA,
                            pointB,
                            indexA,
                            indexB,
                            mt,
                            count);
                        edges.Add(edge);
                    }                    
                    count++;
                }
            }
            return edges;
        }
        public static List<TriangleEdge> GetBoundaryTriangleEdges(List<Mesh> meshes)
        {
            var edges = GetTriangleEdges(meshes);
            // Boundary detection relies on TriangleEdge equality and hashing: an edge shared by
            // two triangles must compare equal to its twin regardless of direction, so it forms a
            // group of two. Edges appearing exactly once lie on the mesh outline.
            // Vertex indices are local to each mesh, so edges are grouped within their own mesh.
            var meshIds = meshes.SelectMany((m, k) => Enumerable.Repeat(k, m.NumTriangles * 3)).ToList();
            // The anonymous type compares both MeshId and Edge, so twins from different meshes
            // never merge. For example, a square split into two triangles gives six edges, the
            // shared diagonal forms a group of two, and four outline edges remain. Because of
            // AsParallel, the result order is not guaranteed to match the input order.
            var boundaryEdges = edges.Select((x, i) => new { MeshId = meshIds[i], Edge = x })
                .GroupBy(x => x)
                .AsParallel()
                .Where(x => x.Count().Equals(1))
                .Select(x => x.Key.Edge)
                .ToList();

            return boundaryEdges;
        }

        /// <summary>
        /// Modifies the given box in place and returns that same instance. Each axis grows by twice
        /// its offset; offsetX 1 turns X 0..10 into -1..11.
        /// </summary>
        public static BoundingBoxXYZ SetBoundingBoxOffset(BoundingBoxXYZ boundingBoxXYZ, double offsetX = 0, double offsetY = 0, double offsetZ = 0)
        {
            boundingBoxXYZ.Min = new XYZ(boundingBoxXYZ.Min.X - offsetX, boundingBoxXYZ.Min.Y - offsetY, boundingBoxXYZ.Min.Z - offsetZ);
            boundingBoxXYZ.Max = new XYZ(boundingBoxXYZ.Max.X + offsetX, boundingBoxXYZ.Max.Y + offsetY, boundingBoxXYZ.Max.Z + offsetZ);
            return boundingBoxXYZ;
        }

        public static Solid SolidByBoundingBox(BoundingBoxXYZ boundingBoxXYZ)
        {         
            var minPoint = boundingBoxXYZ.Min;
            var maxPoint = boundingBoxXYZ.Max;
           
            // The height is clamped to at least 0.01 so a flat box still extrudes into a solid
            // with real thickness.
            double heigth = System.Math.Abs(maxPoint.Z - minPoint.Z);
            if (heigth < 0.01)
                heigth = 0.01;
            
            // The base rectangle lies at the minimum Z and runs from Min through (minX,maxY),
            // (maxX,maxY) and (maxX,minY) back to Min. Min and Max are used as given, without
            // applying the box's Transform.
            var pointA = new XYZ(minPoint.X, maxPoint.Y, minPoint.Z);
            var pointB = new XYZ(maxPoint.X, maxPoint.Y, minPoint.Z);
            var pointC = new XYZ(maxPoint.X, minPoint.Y, minPoint.Z);

            var lineAB = Line.CreateBound(minPoint, pointA);
            var lineBC = Line.CreateBound(pointA, pointB);
            var lineCD = Line.CreateBound(pointB, pointC);
            var lineDA = Line.CreateBound(pointC, minPoint);

            List<Curve> curves = new List<Curve>(){ lineAB, lineBC, lineCD,lineDA };

            CurveLoop curveLoop = CurveLoop.Create(curves);

            Solid sld = GeometryCreationUtilities
                .CreateExtrusionGeometry(
                    new List<CurveLoop>() { curveLoop },
                    XYZ.BasisZ,
                    heigth);
            return sld;
        }
        
        public static BoundingBoxXYZ GetBoundingBoxByFaces(List<Face> faces)
        {
            // Only the start point of each curve is gathered. In closed loops those start points
            // already cover every vertex.
            var curveLoops = faces
                .Select(x => x.GetEdgesAsCurveLoops().ToList())
                .ToList();


            List<XYZ> points = new List<XYZ>();

            foreach (var Loops in curveLoops)
            {
                foreach (var Loop in Loops)
                {
                    var pts = Loop.Select(x => x.GetEndPoint(0)).ToList();
                    points.AddRange(pts);
                }
            }

            // An empty face list, or faces with no edges, makes Min throw
            // InvalidOperationException.
            double minX = points.Min(x => x.X);
            double minY = points.Min(x => x.Y);
            double minZ = points.Min(x => x.Z);

            // X and Y are always padded by 0.01. Z is padded only when the extent is under 0.01,
            // so a flat face at Z=5 gives a Z range of 5 to 5.01.
            double maxX = points.Max(x => x.X) +0.01;
            double maxY = points.Max(x => x.Y) +0.01;
            double maxZ = points.Max(x => x.Z);
            if (System.Math.Abs(maxZ - minZ) < 0.01)
                maxZ = minZ + 0.01;

            var pmin = new XYZ(minX, minY, minZ);
            var pmax = new XYZ(maxX, maxY, maxZ);

            BoundingBoxXYZ bx = new BoundingBoxXYZ();

            bx.Min = pmin;
            bx.Max = pmax;

            return bx;
        }

        public static List<CurveLoop> GetContourByFloor(this Floor floor)
        {
            ElementClassFilter classFilter1 = new ElementClassFilter(typeof(Sketch), false);
            ElementClassFilter classFilter2 = new ElementClassFilter(typeof(Floor), false);


            // Candidate sketches are first narrowed to elements that depend on the floor. Each
            // candidate is then confirmed by checking that the floor appears among the sketch's
            // own dependents.
            var dependentSketches = floor.GetDependentElements(classFilter1)
                .Select(x => floor.Document.GetElement(x) as Sketch)
                .ToList();

            Sketch sketch = null;

            foreach (var dependentSketch in dependentSketches)
            {
                var dependentFloors = dependentSketch.GetDependentElements(classFilter2).ToList();
                foreach (var df in dependentFloors)
                {
                    if (df.Equals(floor.Id))
                    {
                        sketch = dependentSketch;
                        // The break leaves only the inner loop, so the outer loop keeps scanning
                        // and a later matching sketch replaces an earlier one.
                        break;
                    }
                }
            }

            var curveLoops = new List<CurveLoop>();

            if (sketch != null)
            {
                // Each CurveArray in the sketch profile becomes its own CurveLoop, in profile
                // order.
                foreach (CurveArray curveArray in sketch.Profile)
                {
                    var cl = new CurveLoop();
                    foreach (Curve curve in curveArray)
                        cl.Append(curve);
                    curveLoops.Add(cl);
                }
            }

            // Open loops are dropped. When no sketch is found, the result is an empty list.
            curveLoops = curveLoops.Where(x => !x.IsOpen()).ToList();

            return curveLoops;
        }
    
        public static List<CurveLoop> LowerCurveLoops(List<CurveLoop> curveLoops, double zCoordinate)
        {
            // The shift is measured from the start of the first curve of the first loop, and every
            // loop moves by that same delta. For example, z1 = 3 and zCoordinate = 0 give delta
            // -3. An empty list makes First throw.
            var z1 = curveLoops.First().ToList().First().GetEndPoint(0).Z;
            var delta = zCoordinate - z1;

            var moveTransform = Transform.CreateTranslation(XYZ.BasisZ*delta);
            curveLoops = curveLoops.Select(x => CurveLoop.CreateViaTransform(x, moveTransform)).ToList();

            return curveLoops;
        }
    
        public static List<Curve> GetCurves(List<TriangleEdge> edges)
        {
            List<Curve> curves = new List<Curve>();
            for(int i=0; i< edges.Count; i++)
            {
                var dist = edges[i].PointA.DistanceTo(edges[i].PointB);
                // Edges shorter than the application's short curve tolerance are skipped, because
                // Line.CreateBound rejects lines that short. This means the result can hold fewer
                // curves than there are edges.
                if (dist >= GlobalVars.App.ShortCurveTolerance)
                {
                    var curve = Line.CreateBound(edges[i].PointA, edges[i].PointB);
                    curves.Add(curve);
                }
            }

            return curves;
        }
    }
}
