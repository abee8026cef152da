/*
 * Turns a Revit face into a coarser triangle mesh. The face is triangulated, copied into a g3
 * DMesh3 through a builder, and reduced to half its triangles with the boundary held fixed. The
 * result goes to SolidFunctions.CreateTessellatedFaces, whose list is returned.
 */
using Autodesk.Revit.DB;
using g3;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Terracing.Geometry
{
    static class Extensions
    {

        // https://forums.autodesk.com/t5/revit-api-forum/transform-point-on-face-to-a-mesh-that-fits-the-revit-model/td-p/7609628
        public static List<TessellatedFace> Simplify ( Face face, double detailLevel )
        {
            Mesh m;
            // Exactly -1.0 selects the default triangulation; any other value is passed to
            // Triangulate as the detail level.
            if (detailLevel.Equals(-1.0))
                m = face.Triangulate();
            else 
                m = face.Triangulate( detailLevel );
            DMesh3Builder builder = new DMesh3Builder();
            builder.Meshes.Add(new DMesh3(true, false, false, false)); // Vertex Normals Only
            builder.SetActiveMesh(0);

            // Vertices are appended once from the mesh's shared vertex list, so triangles that
            // share a corner share the same vertex id.
            List<int> vertexIds = new List<int>();
            foreach (XYZ p in m.Vertices)
                vertexIds.Add(builder.AppendVertex(p.X, p.Y, p.Z));

            for (int i = 0; i < m.NumTriangles; i++)
            {
                MeshTriangle t = m.get_Triangle(i);
                // Triangle corner indices refer to positions in m.Vertices, so they are mapped
                // through vertexIds to the builder's vertex ids.
                int v1 = vertexIds[(int)t.get_Index(0)];
                int v2 = vertexIds[(int)t.get_Index(1)];
                int v3 = vertexIds[(int)t.get_Index(2)];

                builder.AppendTriangle(v1, v2, v3);
            }

            DMesh3 input = builder.Meshes.First();
            input = new DMesh3(input, true, true, true, true);
            Reducer r = new Reducer(input);
            r.SetExternalConstraints(new MeshConstraints());
            // Fixing every boundary edge keeps the face outline unchanged, so only interior
            // triangles are collapsed.
            MeshConstraintUtil.FixAllBoundaryEdges(r.Constraints, input);
            // The target uses integer division, so 7 triangles give a target of 3.
            r.ReduceToTriangleCount(m.NumTriangles / 2);

            input = new DMesh3(r.Mesh, true, true, true, true);

            return SolidFunctions.CreateTessellatedFaces(new List<DMesh3>() { input });
        }
    }
}
