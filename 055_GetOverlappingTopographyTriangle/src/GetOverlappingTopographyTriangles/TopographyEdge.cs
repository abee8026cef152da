/*
 * Represents one edge of an indexed mesh triangle by its two endpoint positions and vertex
 * indices, together with the triangle it came from and string keys used for grouping. Equality
 * depends only on the two vertex indices, in either order, so the same edge seen from two
 * triangles compares equal and hashes alike. Positions, label and triangle are ignored when
 * comparing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace GetOverlappingTopographyTriangles
{
    internal sealed class TopographyEdge
    {
        public XYZ firstPoint;
        public XYZ secondPoint;

        public uint firstIndex;
        public uint secondIndex;

        public IndexedMeshTriangle triangle;

        public string label = string.Empty;
        public string sortedKey = string.Empty;
        public string triangleKey = string.Empty;

        public List<IndexedMeshTriangle> triangles = new List<IndexedMeshTriangle>();

        // TopoLines groups the edges by their direction-free key, so an edge shared by two
        // triangles is one group, and reads the edge's triangle under triInt.
        public string groupId => sortedKey;
        public IndexedMeshTriangle triInt => triangle;

        public TopographyEdge(
            XYZ location1,  XYZ location2,
            uint index1, uint index2,
            IndexedMeshTriangle triangle, string identity)
        {
            this.firstPoint = location1;
            this.secondPoint = location2;
            this.firstIndex = index1;
            this.secondIndex = index2;

            this.triangle = triangle;
            this.label = identity;

            // Sorting makes the key independent of direction: identity "T" with indices 7 and 3
            // gives "T 3 7" either way round, and each index carries a leading space.
            this.sortedKey = identity + // leading space here
               new List<uint> { index1, index2 }
                           .OrderBy(i => i)
                           .Select(i => " " + i.ToString())
                           .Aggregate((a, b) => a + b);

            // The triangle's indices keep their stored order, so this key identifies the triangle
            // rather than the edge.
            this.triangleKey = identity + // leading space here
                Enumerable.Range(0, 3)
                    .Select(i => triangle.get_Index(i))
                    .Select(i => " " + i.ToString())
                    .Aggregate((a, b) => a + b);
        }

        public override int GetHashCode()
        {
            // The product is the same whichever index comes first, so edges that are equal under
            // SameEdge share a hash code.
            int hashCode = (int)(firstIndex * secondIndex);
            return hashCode;
        }

        public bool SameEdge(TopographyEdge other)
        {
            bool bln =
                this.firstIndex.Equals(other.firstIndex) && this.secondIndex.Equals(other.secondIndex) ||
                this.firstIndex.Equals(other.secondIndex) && this.secondIndex.Equals(other.firstIndex);

            return bln;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this == obj)
            {
                return true;
            }

            // Only an object of exactly this runtime type can be equal, and then only by its
            // vertex indices.
            return obj.GetType().Equals(this.GetType()) && this.SameEdge((TopographyEdge)obj);
        }
    }
}
