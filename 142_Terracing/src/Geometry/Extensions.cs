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
            // A detail level of exactly -1.0 selects the default triangulation.
            if (detailLevel.Equals(-1.0))
                m = face.Triangulate();
            else 
                m = face.Triangulate( detailLevel );
            DMesh3Builder builder = new DMesh3Builder();
            builder.Meshes.Add(new DMesh3(true, false, false, false)); // Vertex Normals Only
            builder.SetActiveMesh(0);

            // Each triangle appends three new vertices, so shared corners are duplicated rather
            // than welded.
            for (int i = 0; i < m.NumTriangles; i++)
            {
                MeshTriangle t = m.get_Triangle(i);
                int v1 = builder.AppendVertex(t.get_Vertex(0).X, t.get_Vertex(0).Y, t.get_Vertex(0).Z);
                int v2 = builder.AppendVertex(t.get_Vertex(1).X, t.get_Vertex(1).Y, t.get_Vertex(1).Z);
                int v3 = builder.AppendVertex(t.get_Vertex(2).X, t.get_Vertex(2).Y, t.get_Vertex(2).Z);

                builder.AppendTriangle(v1, v2, v3);
            }

            DMesh3 input = builder.Meshes.First();
            input = new DMesh3(input, true, true, true, true);
            Reducer r = new Reducer(input);
            r.SetExternalConstraints(new MeshConstraints());
            // Fixing boundary edges keeps the face outline unchanged while the interior is
            // reduced.
            MeshConstraintUtil.FixAllBoundaryEdges(r.Constraints, input);
            // Targets half the original count, e.g. 40 triangles reduce to 20; integer division
            // rounds down.
            r.ReduceToTriangleCount(m.NumTriangles / 2);

            // Copies the reduced mesh with fresh normals, colors, UVs and groups before
            // conversion.
            input = new DMesh3(r.Mesh, true, true, true, true);

            return SolidFunctions.CreateTessellatedFaces(new List<DMesh3>() { input });
        }
    }
}
