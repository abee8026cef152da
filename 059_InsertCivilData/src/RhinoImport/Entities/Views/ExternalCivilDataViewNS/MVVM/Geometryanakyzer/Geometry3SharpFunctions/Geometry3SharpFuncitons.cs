/*
 * Converts meshes between Revit and g3 and extracts their boundary data. ToDMesh3 builds a g3 mesh
 * from Revit triangles, and ToRevitMesh rebuilds a Revit Mesh through TessellatedShapeBuilder.
 * GetBoundaries turns each boundary edge loop of a DMesh3 into a closed CurveLoop. GetInsidePoints
 * and GetBounadryPoints split the vertices into interior and boundary sets. All point filtering
 * reads ShortCurveTolerance from the static _doc, so _doc must be assigned before any of those
 * three methods is called.
 */
using Autodesk.Revit.DB;
using g3;
using System.Collections.Generic;
using System.Linq;

namespace RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.Geometryanakyzer.Geometry3SharpFunctions
{
    public static class Geometry3SharpFuncitons
    {
        private static XYZ Vector3dToPoint(Vector3d vector3d)
        {
            var result = new XYZ(vector3d.x, vector3d.y, vector3d.z);
            return result;
        }
        /// <summary>
        /// Dropping z projects a point onto the plan plane, for flat outlines.
        /// </summary>
        private static XYZ Vector3dToPointZeroZ(Vector3d vector3d)
        {
            XYZ result = new XYZ(vector3d.x, vector3d.y, 0);
            return result;
        }
        /// <summary>
        /// This document is shared by every caller, and FilterClosestPoints reads its application's
        /// ShortCurveTolerance.
        /// </summary>
        public static Document _doc { get; set; }
        private const double REDUCR_COEFICIENT = 1;



        /// <summary>
        /// The triangles are a subset of mesh. Mesh vertices that coincide, within IsAlmostEqualTo
        /// tolerance, with a vertex of those triangles are copied with their normals. indexDict
        /// maps each kept Revit vertex index to its new g3 index.
        /// </summary>
        public static DMesh3 ToDMesh3(List<Autodesk.Revit.DB.MeshTriangle> triangles, Autodesk.Revit.DB.Mesh mesh)
        {
            DMesh3 result = new DMesh3(true);
            var indexDict = new Dictionary<int, int>();
            var meshVertex = new List<XYZ>();
            foreach (var triangle in triangles)
            {
                for (int i = 0; i < 3; i++)
                {
                    var vertex = triangle.get_Vertex(i);

                    // Each vertex is checked by a linear scan, so deduplication cost grows
                    // quadratically with the number of triangle vertices.
                    if (!meshVertex.Any(x => x.IsAlmostEqualTo(vertex)))
                    {
                        meshVertex.Add(vertex);
                    }

                }
            }

            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                var vertex = mesh.Vertices[i];
                var normal = mesh.GetNormal(i);

                // Vertices are matched by position rather than index, so a coincident vertex is
                // kept even if no listed triangle references its index.
                if (meshVertex.Any(x => x.IsAlmostEqualTo(vertex)))
                {
                    NewVertexInfo newVertexInfo = new NewVertexInfo();
                    newVertexInfo.v = new Vector3d(vertex.X, vertex.Y, vertex.Z);
                    newVertexInfo.n = new Vector3f(normal.X, normal.Y, normal.Z);
                    var index = result.AppendVertex(newVertexInfo);
                    indexDict.Add(i, index);
                }
            }
            foreach (var triangle in triangles)
            {
                // Each vertex of a triangle was collected above, so its own mesh index passed the
                // position match and is present in indexDict.
                var a = indexDict[(int)triangle.get_Index(0)];
                var b = indexDict[(int)triangle.get_Index(1)];
                var c = indexDict[(int)triangle.get_Index(2)];

                result.AppendTriangle(a, b, c);
            }

            Reducer reducer = new(result);
            // The target equals the current count. For example, 120 triangles give a target of
            // 120.
            var trianglesCount = (int)System.Math.Round((double)result.TriangleCount);

            reducer.ReduceToTriangleCount(trianglesCount);
            return reducer.Mesh;
        }
        /// <summary>
        /// Returns null when the build outcome is not a mesh or when any exception is thrown, so
        /// callers must check for null.
        /// </summary>
        public static Autodesk.Revit.DB.Mesh ToRevitMesh(DMesh3 dmesh3)
        {
            try
            {
                var tessellatedFaces = new List<TessellatedFace>();

                foreach (var triangle in dmesh3.Triangles())
                {
                    var point1 = dmesh3.GetVertex(triangle.a);
                    var point2 = dmesh3.GetVertex(triangle.b);
                    var point3 = dmesh3.GetVertex(triangle.c);
                    var xyzList =
                        new List<XYZ>
                    {
                        Vector3dToPoint(point1),
                        Vector3dToPoint(point2),
                        Vector3dToPoint(point3)
                    };
                    // InvalidElementId leaves the face without a material.
                    var tessellatedFace = new TessellatedFace(xyzList, ElementId.InvalidElementId);
                    tessellatedFaces.Add(tessellatedFace);

                }

                var tessellatedShapeBuilder = new TessellatedShapeBuilder();
                // Target and fallback are both Mesh, so the result is checked below for a Mesh
                // outcome rather than a solid.
                tessellatedShapeBuilder.Fallback = TessellatedShapeBuilderFallback.Mesh;
                tessellatedShapeBuilder.Target = TessellatedShapeBuilderTarget.Mesh;
                tessellatedShapeBuilder.OpenConnectedFaceSet(true);
                foreach (var tessellatedFace in tessellatedFaces)
                {
                    tessellatedShapeBuilder.AddFace(tessellatedFace);
                }
                tessellatedShapeBuilder.CloseConnectedFaceSet();
                tessellatedShapeBuilder.Build();
                var result = tessellatedShapeBuilder.GetBuildResult();
                if (result.Outcome.Equals(TessellatedShapeBuilderOutcome.Mesh))
                {
                    // The as cast yields null if the first geometric object is not a Mesh.
                    var mesh = result.GetGeometricalObjects().First() as Autodesk.Revit.DB.Mesh;
                    return mesh;
                }
            }
            catch (System.Exception e)
            {
                _ = e.Message;
            }
            return null;
        }
        /// <summary>
        /// Drops each point that lies within ShortCurveTolerance of the last kept point, then trims
        /// trailing points within that tolerance of the first. With a tolerance of 0.01, the points
        /// (0,0), (0.005,0), (1,0), (1,1), (0.004,0) become (0,0), (1,0), (1,1). The input must be
        /// non-empty because First() is read. Points are compared in order, not spatially.
        /// </summary>
        private static IList<XYZ> FilterClosestPoints(IList<XYZ> points)
        {
            List<XYZ> newList = new List<XYZ>();

            newList.Add(points.First());

            foreach (var point in points)
            {
                var dist = (point - newList.Last()).GetLength();
                if (dist > _doc.Application.ShortCurveTolerance)
                {
                    newList.Add(point);
                }
            }
            while (newList.Count > 1 && (newList.Last() - newList.First()).GetLength() < _doc.Application.ShortCurveTolerance)
                newList.Remove(newList.Last());
            return newList;
        }
        private static CurveLoop CreateFloorBoundariesFromPoints(IList<XYZ> points)
        {
            CurveLoop curveLoop = new CurveLoop();
            var pointsFilteres = FilterClosestPoints(points);
            for (var i = 0; i < pointsFilteres.Count; i++)
            {
                // The last point wraps to index 0, which closes the loop.
                var j = i.Equals(pointsFilteres.Count - 1) ? 0 : i + 1;
                // Filtering first keeps consecutive points farther apart than ShortCurveTolerance,
                // the length Line.CreateBound rejects.
                curveLoop.Append(Autodesk.Revit.DB.Line.CreateBound(pointsFilteres[i], pointsFilteres[j]));
            }
            // Returns null for an open loop or one with fewer than three segments.
            if (!curveLoop.IsOpen() && !(curveLoop.Count() < 3))
                return curveLoop;
            return null;
        }
        public static List<CurveLoop> GetBoundaries(DMesh3 dMesh, bool IsZeroZ = true)
        {
            var meshBoundaryLoops = new MeshBoundaryLoops(dMesh, true);
            meshBoundaryLoops.Compute();
            var curveLoops = new List<CurveLoop>();
            foreach (var edgeLoop in meshBoundaryLoops)
            {
                CurveLoop curvesLoop = new CurveLoop();
                var points = new List<XYZ>();
                foreach (var index in edgeLoop.Vertices)
                {
                    var vertex = dMesh.GetVertex(index);
                    // With IsZeroZ left at its default of true, loops are projected to z = 0.
                    if (IsZeroZ)
                    {
                        var point = Vector3dToPointZeroZ(vertex);
                        points.Add(point);
                    }
                    else
                        points.Add(new XYZ(vertex.x, vertex.y, vertex.z));
                }
                curvesLoop = CreateFloorBoundariesFromPoints(points);
                // Null results are added as they are, so the list can hold null entries, one entry
                // for each mesh boundary loop.
                curveLoops.Add(curvesLoop);

            }
            return curveLoops;
        }
        public static List<XYZ> GetInsidePoints(DMesh3 dMesh, Document doc)
        {
            List<XYZ> points = new List<XYZ>();

            // Interior vertices are the ones g3 does not flag as boundary vertices, taken in
            // vertex index order.
            foreach (int vid in dMesh.VertexIndices())
            {
                if (!dMesh.IsBoundaryVertex(vid))
                {
                    var p = Vector3dToPoint(dMesh.GetVertex(vid));
                    points.Add(p);
                }
            }
            // The guard is needed because FilterClosestPoints reads First() from its input.
            if (points.Count > 0)
                points = FilterClosestPoints(points).ToList();
            return points;
        }
        public static List<XYZ> GetBounadryPoints(DMesh3 dMesh, Document doc)
        {

            List<XYZ> points = new List<XYZ>();

            foreach (int vid in dMesh.VertexIndices())
            {
                if (dMesh.IsBoundaryVertex(vid))
                {
                    var p = Vector3dToPoint(dMesh.GetVertex(vid));
                    points.Add(p);
                }
            }

            if (points.Count > 0)
                points = FilterClosestPoints(points).ToList();
            return points;
        }
    }
}
