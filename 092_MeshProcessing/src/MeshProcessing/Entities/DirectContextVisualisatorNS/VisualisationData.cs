/*
 * Splits a mesh, given as a vertex list plus point, line and triangle primitives that index into
 * it, into smaller pieces, and computes its bounding outline. SplitData cuts the vertex list into
 * consecutive chunks of countPerGroup vertices and keeps every primitive whose indexes all fall in
 * one chunk with that chunk, rebasing its indexes to start at zero. Primitives that straddle
 * chunks are collected, given a compacted vertex list of just the vertices they use, and split
 * again by the same method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.DirectContext3D;

namespace MeshProcessing.Entities.DirectContextVisualisatorNS
{
    public class VisualisationData
    {
        /// <summary>
        /// Vertex list that the indexes of every primitive in _primitives refer to by position.
        /// </summary>
        private readonly IList<Vertex> _vertices;
        private readonly IList<IndexPrimitive> _primitives;

        public VisualisationData(IList<Vertex> vertices,
            IList<IndexPrimitive> primitives)
        {
            _vertices = vertices;
            _primitives = primitives;
        }

        public IList<Vertex> Vertices => _vertices;

        public IList<IndexPrimitive> Primitives => _primitives;

        /// <summary>
        /// Returns this object unchanged when it has fewer vertices than countPerGroup; otherwise
        /// the per-chunk pieces followed by the pieces built from straddling primitives.
        /// </summary>
        public IList<VisualisationData> SplitData(int countPerGroup)
        {
            if (Vertices.Count < countPerGroup) return new List<VisualisationData> { this };
            // Example with countPerGroup 3 and seven vertices: the chunks are {0,1,2}, {3,4,5} and
            // {6}; a triangle (3,4,5) lands in chunk 1 and becomes (0,1,2), while a triangle
            // (2,3,4) spans chunks 0 and 1 and comes back in primitives.
            var (visDatas, primitives) = Group(countPerGroup);
            if (primitives == null) return visDatas;
            var restData = Group(primitives, countPerGroup);
            return visDatas.Concat(restData).ToList();
        }

        /// <summary>
        /// Signal, that data is not able to be grouped.
        /// </summary>
        /// <returns>Null if data could be group. List of faulty primitives otherwise</returns>
        private (IList<VisualisationData> groupedData, IList<IndexPrimitive> faulty) Group(int countPerGroup)
        {
            /* Implementation Notes
             *
             * This algorithm could fail if data is not good. Meaning that there exist primitives spanning the different
             * groups. For now, it is fine.
             */
            var verticesGroup = Vertices
                .Select((v, i) => (v, i))
                .GroupBy(t => t.i / countPerGroup)
                .Select(grouped => grouped.Select(t => t.v).ToList())
                .ToList();

            // The key is the chunk number shared by all of a primitive's indexes, or -1 when they
            // differ, so every straddling primitive ends up in one group.
            var primitiveGroups = Primitives
                .GroupBy(p => GetUniquePrimitiveHash(p, countPerGroup))
                .ToList();

            // Rebases each chunk's primitives so their indexes count from the first vertex of that
            // chunk.
            var primitivesGroupDict = primitiveGroups.Where(p => p.Key >= 0).ToDictionary(p => p.Key, p => Group(p, countPerGroup));

            var groupedData = new List<VisualisationData>();
            for (var i = 0; i < verticesGroup.Count; i++)
            {
                var vertices = verticesGroup[i];
                // A chunk with no primitive wholly inside it produces no piece, so the result can
                // be shorter than the chunk count.
                if (!primitivesGroupDict.ContainsKey(i)) continue;

                var primitives = primitivesGroupDict[i];
                var data = new VisualisationData(vertices, primitives);
                groupedData.Add(data);
            }

            // Only the key -1 is negative, so there is at most one leftover group; when there is
            // none, the second tuple item is null and SplitData stops there.
            var rest = primitiveGroups.FirstOrDefault(g => g.Key < 0);
            var returnValue = (IList<VisualisationData>)groupedData;
            var restValue = (IList<IndexPrimitive>?)rest?.ToList();
            return (returnValue, restValue);
        }

        private IList<IndexPrimitive> Group(IGrouping<int, IndexPrimitive> group, int countPerGroup)
        {
            var groupOffset = group.Key;

            // Chunk k starts at vertex countPerGroup * k; for chunk 0 the offset is zero and the
            // primitives are returned as they are.
            return AggregateIndexes(group.ToList(), countPerGroup * groupOffset);
        }

        private IList<VisualisationData> Group(IList<IndexPrimitive> primitives, int countPerGroup)
        {
            // Distinct vertex indexes used by the leftover primitives; each index maps to its
            // position in this list, so with list order 2, 3, 4 they become 0, 1, 2.
            var obsoleteIndexes = AggregateUniqueVertexIndexes(primitives);
            var newIndexesDict = obsoleteIndexes
                .Select((p, i) => (p, i))
                .ToDictionary(k => k.p, v => v.i);

            // These rewrites build new primitive objects rather than changing the originals.
            var newPrimitives = primitives.Select(p => ReplaceIndexes(p, newIndexesDict)).ToList();

            // The compacted data holds only the vertices the leftovers use and goes through
            // SplitData again, so it comes back whole when it has fewer than countPerGroup
            // vertices.
            return new VisualisationData(
                    obsoleteIndexes.Select(i => Vertices[i]).ToList(),
                    newPrimitives)
                .SplitData(countPerGroup);
        }

        /// <summary>
        /// Dispatches on the primitive's runtime type; any other IndexPrimitive subtype throws
        /// ArgumentOutOfRangeException, and an index missing from dict throws KeyNotFoundException.
        /// </summary>
        private IndexPrimitive ReplaceIndexes(IndexPrimitive p, Dictionary<int, int> dict)
        {
            switch (p)
            {
                case IndexLine line: return ReplaceIndexes(line, dict);
                case IndexPoint point: return ReplaceIndexes(point, dict);
                case IndexTriangle triangle: return ReplaceIndexes(triangle, dict);
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private IndexPrimitive ReplaceIndexes(IndexTriangle triangle, Dictionary<int, int> dict)
        {
            var newIndexes = new[] { triangle.Index0, triangle.Index1, triangle.Index2 }
                .Select(i => dict[i]).ToArray();
            return new IndexTriangle(newIndexes[0], newIndexes[1], newIndexes[2]);
        }

        private IndexPrimitive ReplaceIndexes(IndexPoint point, Dictionary<int, int> dict)
        {
            return new IndexPoint(dict[point.Index]);
        }

        private IndexPrimitive ReplaceIndexes(IndexLine line, Dictionary<int, int> dict)
        {
            return new IndexLine(dict[line.Index0], dict[line.Index1]);
        }

        /// <summary>
        /// Collects each vertex index named by any primitive once, through a HashSet.
        /// </summary>
        private IList<int> AggregateUniqueVertexIndexes(IList<IndexPrimitive> indexPrimitives)
        {
            return indexPrimitives
                .SelectMany(UniqueVertexIndexes)
                .ToHashSet()
                .ToList();
        }

        private IList<int> UniqueVertexIndexes(IndexPrimitive p)
        {
            switch (p)
            {
                case IndexLine line: return UniqueVertexIndexes(line);
                case IndexPoint point: return UniqueVertexIndexes(point);
                case IndexTriangle triangle: return UniqueVertexIndexes(triangle);
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private IList<int> UniqueVertexIndexes(IndexTriangle i) => new List<int> { i.Index0, i.Index1, i.Index2 };

        private IList<int> UniqueVertexIndexes(IndexPoint i) => new List<int> { i.Index };

        private IList<int> UniqueVertexIndexes(IndexLine i) => new List<int> { i.Index0, i.Index1 };

        private IList<IndexPrimitive> AggregateIndexes(IList<IndexPrimitive> group, int offset)
        {
            if (offset == 0) return group; // No aggregation is needed.
            return group.Select(p => ReplaceIndexes(p, offset)).ToList();
        }

        /// <summary>
        /// Unlike the dictionary overloads, these subtract the offset from the indexes of the
        /// primitive passed in and return that same object.
        /// </summary>
        private IndexPrimitive ReplaceIndexes(IndexPrimitive p, int offset)
        {
            switch (p)
            {
                case IndexLine line: return ReplaceIndexes(line, offset);
                case IndexPoint point: return ReplaceIndexes(point, offset);
                case IndexTriangle triangle: return ReplaceIndexes(triangle, offset);
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private IndexPrimitive ReplaceIndexes(IndexTriangle i, int offset)
        {
            i.Index0 -= offset;
            i.Index1 -= offset;
            i.Index2 -= offset;
            return i;
        }

        private IndexPrimitive ReplaceIndexes(IndexPoint i, int offset)
        {
            i.Index -= offset;
            return i;
        }

        private IndexPrimitive ReplaceIndexes(IndexLine i, int offset)
        {
            i.Index0 -= offset;
            i.Index1 -= offset;
            return i;
        }

        /// <summary>
        /// Returns the chunk number, index / groupCount, shared by all of a primitive's indexes, or
        /// -1 when they fall in different chunks; a point has one index, so it always yields its
        /// chunk.
        /// </summary>
        private int GetUniquePrimitiveHash(IndexPrimitive p, int groupCount)
        {
            switch (p)
            {
                case IndexLine line: return GetUniquePrimitiveHash(line, groupCount);
                case IndexPoint point: return GetUniquePrimitiveHash(point, groupCount);
                case IndexTriangle triangle: return GetUniquePrimitiveHash(triangle, groupCount);
                default: throw new ArgumentOutOfRangeException();
            }
        }

        private int GetUniquePrimitiveHash(IndexPoint p, int groupCount)
        {
            return p.Index / groupCount;
        }

        private int GetUniquePrimitiveHash(IndexLine p, int groupCount)
        {
            var firstPart = p.Index0 / groupCount;
            var secondPart = p.Index1 / groupCount;

            // Example with groupCount 3: line (4,5) gives 1 and 1, so 1; line (2,3) gives 0 and 1,
            // so -1.
            return firstPart != secondPart
                ? -1
                : firstPart;
        }

        private int GetUniquePrimitiveHash(IndexTriangle t, int groupCount)
        {
            var firstPart = t.Index0 / groupCount;
            var secondPart = t.Index1 / groupCount;

            // The third index is checked only once the first two agree.
            if (firstPart != secondPart) return -1;

            var thirdPart = t.Index2 / groupCount;

            if (thirdPart != firstPart) return -1;
            return firstPart;
        }

        /// <summary>
        /// Returns the XYZ outline of the Vertices.
        /// </summary>
        public Outline GetOutline()
        {
            // No vertices means no outline, so null is returned.
            if (!Vertices.Any()) 
                return null;
            
            // Vertices of a type ToPoint does not handle give null and are dropped before the
            // extremes are taken.
            var points = Vertices.Select(ToPoint).Where(v => v != null).ToList();
            var minX = points.Min(p => p.X);
            var minY = points.Min(p => p.Y);
            var minZ = points.Min(p => p.Z);
            var maxX = points.Max(p => p.X);
            var maxY = points.Max(p => p.Y);
            var maxZ = points.Max(p => p.Z);
            // The corners are the per-axis minimum and maximum, giving the axis-aligned box around
            // all kept points.
            return new Outline(new XYZ(minX, minY, minZ), new XYZ(maxX, maxY, maxZ));
        }
        
        /// <summary>
        /// Reads Position from the four positional vertex types; any other vertex type yields null.
        /// </summary>
        private XYZ ToPoint(Vertex v)
        {
            switch (v)
            {
                case VertexPosition p1: return p1.Position;
                case VertexPositionColored p2: return p2.Position;
                case VertexPositionNormal p3: return p3.Position;
                case VertexPositionNormalColored p4: return p4.Position;
                default: return null;
            }
        }
    }
}
