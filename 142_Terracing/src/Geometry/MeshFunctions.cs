/*
 * Converts meshes between Revit and geometry3Sharp (g3), and turns a g3 mesh back into Revit
 * geometry. A Revit Mesh becomes a DMesh3 in one of two ways: by copying its vertex list and
 * triangle vertex indices directly, or by writing it to an OBJ file and reading that file back. In
 * the other direction, GetRevitTessellatedShape rebuilds the triangles with a
 * TessellatedShapeBuilder and adds each triangle edge as a line. CreateGeometryElement then places
 * that list in the document as a DirectShape.
 */
using Autodesk.Revit.DB;
using g3;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Terracing.Tools;
using Mesh = Autodesk.Revit.DB.Mesh;
using Terracing.Entities;


namespace Terracing.Geometry
{
    static class MeshFunctions
    {
        /// <summary>
        /// Round trip through disk: Exporter writes the mesh to a fixed OBJ file name in the temp
        /// folder, so every call overwrites the same file, and the g3 reader parses it back without
        /// materials. Returns the first mesh the builder produced, or null if it produced none.
        /// </summary>
        public static DMesh3 CreateD3MeshByExport(Mesh mesh)
        {
            var tempPath = Path.Combine(Path.GetTempPath(), "TempObject.obj");

            var cs = new Exporter();

            cs.СonversionMesh(mesh);
            cs.Export(tempPath);

            var objReader = new StandardMeshReader { MeshBuilder = new DMesh3Builder() };
            objReader.Read(tempPath, new ReadOptions { ReadMaterials = false });
            var dMesh = ((DMesh3Builder)objReader.MeshBuilder).Meshes.FirstOrDefault();

            return dMesh;
        }

        /// <summary>
        /// Vertex order is kept, so the indices taken from each Revit triangle point at the same
        /// vertices in the DMesh3.
        /// </summary>
        public static DMesh3 CreateD3Mesh(Mesh mesh)
        {
            var points = GetPoints(mesh);
            var triangles = GetTriangles(mesh);

            var dMesh = DMesh3Builder.Build<Vector3d, Index3i, Vector3d>(points, triangles);

            return dMesh;
        }


        private static IList<Vector3d> GetPoints(Mesh mesh)
        {
            var vertices = mesh.Vertices;
            var points = vertices.Select(ToVector3d).ToList();

            return points;
        }

        private static IList<Index3i> GetTriangles(Mesh mesh)
        {
            // Revit exposes triangles only by index, so each index from 0 to NumTriangles - 1 is
            // fetched with get_Triangle.
            var triangles = Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle);
            var trianglesVertexIndex = triangles.Select(ToIndex3i).ToList();

            return trianglesVertexIndex;
        }



        public static Index3i ToIndex3i(MeshTriangle meshTriangle)
        {
            // MeshTriangle.get_Index returns unsigned vertex indices for corners 0, 1 and 2; they
            // are cast to int because Index3i holds ints.
            var meshTriangleIndices = Enumerable.Range(0, 3).Select(meshTriangle.get_Index).ToList();

            return new Index3i((int)meshTriangleIndices[0],
                (int)meshTriangleIndices[1],
                (int)meshTriangleIndices[2]);
        }

        public static Vector3d ToVector3d(XYZ arg) => new Vector3d(arg.X, arg.Y, arg.Z);

        public static XYZ ToXYZ(Vector3d arg) => new XYZ(arg.x, arg.y, arg.z);

        public static List<GeometryObject> GetRevitTessellatedShape(Document doc, DMesh3 dMesh)
        {
            // A mesh with no triangles yields an empty list without touching the builder.
            if (dMesh.TriangleCount.Equals(0))
                return new List<GeometryObject>();

            var builder = new TessellatedShapeBuilder();
            builder.Target = TessellatedShapeBuilderTarget.AnyGeometry;
            builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
            // Passing true opens the face set as a solid. The Mesh fallback lets the build still
            // return a mesh if the faces do not close into one.
            builder.OpenConnectedFaceSet(true);

            var tetraIndexes = dMesh.TriangleIndices().Select(x => dMesh.GetTriangle(x)).ToList();

            foreach (var item in tetraIndexes)
            {
                var xyz1 = dMesh.GetVertex(item.a);
                var xyz2 = dMesh.GetVertex(item.b);
                var xyz3 = dMesh.GetVertex(item.c);

                var xyz1Rev = new XYZ(xyz1.x, xyz1.y, xyz1.z);
                var xyz2Rev = new XYZ(xyz2.x, xyz2.y, xyz2.z);
                var xyz3Rev = new XYZ(xyz3.x, xyz3.y, xyz3.z);

                // Each triangle becomes its own face with no material (InvalidElementId). Faces
                // the builder rejects as having too few loops or vertices are left out, so one bad
                // triangle does not fail the whole build.
                var tessFace = new TessellatedFace(new List<XYZ>() { xyz1Rev, xyz2Rev, xyz3Rev }, ElementId.InvalidElementId);

                if (builder.DoesFaceHaveEnoughLoopsAndVertices(tessFace))
                    builder.AddFace(tessFace);
            }

            builder.CloseConnectedFaceSet();
            builder.Build();

            var geometries = new List<GeometryObject>();
            var result = builder.GetBuildResult();

            // If reading the build result throws, the list stays empty and only the edge lines
            // added below are returned.
            try   { geometries = result.GetGeometricalObjects().ToList();  }
            catch { }
            
            foreach (var tetraIndex in tetraIndexes)
            {
                var pnts = tetraIndex.array
                    .Select(x => dMesh.GetVertex(x))
                    .Select(x => ToXYZ(x)).ToList();

                // Edges shorter than GlobalVars.ShortCurveTolerance are skipped because
                // Line.CreateBound refuses curves below Revit's short curve tolerance.
                if (pnts[0].DistanceTo(pnts[1]) >= GlobalVars.ShortCurveTolerance)
                {
                    Curve line12 = Line.CreateBound(pnts[0], pnts[1]);
                    geometries.Add(line12);
                }
                if (pnts[1].DistanceTo(pnts[2]) >= GlobalVars.ShortCurveTolerance)
                {
                    Curve line23 = Line.CreateBound(pnts[1], pnts[2]);
                    geometries.Add(line23);
                }
                if (pnts[2].DistanceTo(pnts[0]) >= GlobalVars.ShortCurveTolerance)
                {
                    Curve line31 = Line.CreateBound(pnts[2], pnts[0]);
                    geometries.Add(line31);
                }
            }
            return geometries;
        }

        public static Element CreateGeometryElement(Document doc, List<GeometryObject> geometryObjects)
        {
            try
            {
                // Must run inside an open transaction. Any exception while creating the
                // DirectShape or setting its shape is caught and reported to the caller as null.
                var ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                ds.SetShape(geometryObjects);
                return ds;
            }
            catch (Exception) { }

            return null;
        }
    }
}
