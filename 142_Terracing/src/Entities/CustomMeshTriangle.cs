/*
 * Wraps a Revit mesh triangle with its index, its three vertices copied out in order, and the
 * caller's edge list. It also carries a position flag that starts as OutsideBoundingBox.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Terracing.Entities
{
    class CustomMeshTriangle
    {
        public MeshTriangle MeshTriangle;
        public int MeshTriangleId;
        public List<XYZ> Vertexes;
        public List<TriangleEdge> Edges;
        public PositionTriangle PositionTriangle;

        public CustomMeshTriangle(int meshTriangleId, MeshTriangle meshTriangle, List<TriangleEdge> triangleEdges)
        {
            // These defaults are overwritten below except Vertexes, which is filled, and
            // PositionTriangle.
            MeshTriangle = null;
            MeshTriangleId = 0;
            Vertexes = new List<XYZ>();
            Edges = new List<TriangleEdge>();
            PositionTriangle = PositionTriangle.OutsideBoundingBox;

            MeshTriangleId = meshTriangleId;
            MeshTriangle = meshTriangle;
            // The list reference is stored, not copied, so later changes by the caller show here.
            Edges = triangleEdges;

            for(int i = 0; i < 3; i ++)
            {
                XYZ vertex = meshTriangle.get_Vertex(i);
                Vertexes.Add(vertex);
            }
        }
    }
}
