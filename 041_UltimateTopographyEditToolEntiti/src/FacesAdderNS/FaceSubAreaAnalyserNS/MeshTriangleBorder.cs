/*
 * Represents one edge of a Revit mesh triangle, running from the vertex at a given index to the
 * next one, and projects both ends onto a face to get UV coordinates. From those UVs it builds a
 * UVLine segment and a Rectangle from the RectangleCreator. Equality and hashing use the mesh
 * vertex indexes, so the same edge found in two triangles compares equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS
{
    internal class MeshTriangleBorder
    {
        private readonly IList<XYZ> _points;

        private readonly IList<uint> _indexes;

        private readonly IList<UV> _uvs;

        public IList<UV> UVs => _uvs.ToList();

        public Rectangle Rectangle { get; }

        public UVLine UVLine { get; }

        public bool IsValid()
        {
            return _uvs.Count == 2 && Rectangle != null;
        }

        public MeshTriangleBorder(MeshTriangle meshTriangle, int index, Face face)
        {
            // Edges wrap around: index 2 pairs with 0, so indexes 0, 1 and 2 give the edges 0-1,
            // 1-2 and 2-0.
            var nextIndex = index == 2 ? 0 : index + 1;
            _indexes = GetIndexes(meshTriangle, index, nextIndex);
            _points = GetPoints(meshTriangle, index, nextIndex);
            // Ends whose projection onto the face fails are dropped, so _uvs may hold fewer than
            // two points; IsValid and CreateUvLine both require exactly two.
            _uvs = GetUVs(_points, face);
            UVLine = CreateUvLine();
            Rectangle = IoCContainer.RectangleCreator.GetRectangle(_uvs);
        }

        private UVLine CreateUvLine()
        {
            if (_uvs.Count != 2)
            {
                return null;
            }

            return new UVLine(_uvs[0], _uvs[1]);
        }

        private IList<UV> GetUVs(IList<XYZ> points, Face face)
        {
            return points.Select(s => face.Project(s))
                .Select(s => s?.UVPoint)
                .Where(x => x != null)
                .ToList();
        }

        private IList<uint> GetIndexes(MeshTriangle meshTriangle, int index, int nextIndex)
        {
            return new List<uint> { meshTriangle.get_Index(index), meshTriangle.get_Index(nextIndex) };
        }

        private IList<XYZ> GetPoints(MeshTriangle meshTriangle, int index, int nextIndex)
        {
            return new List<XYZ> { meshTriangle.get_Vertex(index), meshTriangle.get_Vertex(nextIndex) };
        }

        public override bool Equals(object obj)
        {
            if (!(obj is MeshTriangleBorder meshTriangleBorder))
            {
                return false;
            }

            // Direction is ignored: an edge with indexes (5, 3) equals one with (3, 5), so a
            // shared edge matches from either neighbouring triangle.
            return _indexes.All(x => meshTriangleBorder._indexes.Any(y => y.Equals(x)));
        }

        public override int GetHashCode()
        {
            // The product is the same in either order, e.g. 3 * 5 = 15 for both directions, which
            // keeps the hash consistent with Equals.
            return (int)_indexes.Aggregate((x, y) => x * y);
        }
    }
}
