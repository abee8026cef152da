/*
 * Breaks a vertex-and-primitive mesh for DirectContext3D into pieces of at most a given number of
 * vertices, and computes the mesh's bounding Outline. SplitData cuts the vertex list into
 * consecutive chunks and gives each chunk the primitives whose vertices all fall inside it, with
 * their indices rebased to the chunk. Primitives that straddle two chunks are set aside, rebuilt
 * as a smaller mesh of only the vertices they use, and split again recursively. Each primitive
 * type (line, point, triangle) is handled by a dispatcher that switches on the concrete type and
 * throws ArgumentOutOfRangeException for any other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;

namespace WizardPickObjects.DirectContext.Data
{
    /// <summary>
    /// Holds a vertex list and a list of primitives whose indices point into that vertex list.
    /// </summary>
    public class VisualisationData
    {
        /// <summary>
        /// Hidden in the debugger because the public properties expose the same lists.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IList<Vertex> _vertices;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IList<IndexPrimitive> _primitives;

        /// <summary>
        /// Stores both lists as passed in; each primitive index is expected to be a valid position
        /// in vertices.
        /// </summary>
        public VisualisationData(IList<Vertex> vertices, IList<IndexPrimitive> primitives)
        {
            _vertices = vertices;
            _primitives = primitives;
        }

        public IList<Vertex> Vertices => _vertices;

        public IList<IndexPrimitive> Primitives => _primitives;

        /// <summary>
        /// Expects a positive countPerGroup, since chunk numbers come from integer division by it;
        /// the result is the chunked pieces followed by the pieces rebuilt from the straddling
        /// primitives.
        /// </summary>
        public IList<VisualisationData> SplitData(int countPerGroup)
        {
            IList<VisualisationData> result;
            // Only a strictly smaller vertex count skips splitting, so a mesh of exactly
            // countPerGroup vertices still goes through the split and comes out as one chunk.
            if (Vertices.Count < countPerGroup)
                result = new List<VisualisationData> { this };
            else
            {
                var (parts, notFilledData) = SplitDataInternal(countPerGroup);
                if (notFilledData == null)
                    result = parts;
                else
                {
                    // Primitives crossing a chunk boundary get their own compacted mesh, which is
                    // split again and appended after the full chunks.
                    var splittedNotFilledData = SplitData(notFilledData, countPerGroup);
                    result = parts.Concat(splittedNotFilledData).ToList();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the per-chunk pieces and the primitives that cross chunks, or null for the
        /// latter when none do.
        /// </summary>
        private (IList<VisualisationData>, IList<IndexPrimitive>) SplitDataInternal(int countPerGroup)
        {
            // Vertex i goes to chunk i / countPerGroup; with 3 per group, vertices 0..6 form
            // chunks [0,1,2], [3,4,5] and [6].
            var verticesParts = Vertices
                .Select((vertex, index) => (vertex, index))
                .GroupBy(data => data.index / countPerGroup)
                .Select(group => group.Select(data => data.vertex).ToList())
                .ToList();
            // Each primitive is keyed by the chunk all its vertices share, or -1 when they fall in
            // different chunks.
            var primitivesParts = Primitives
                .GroupBy(primitive => GetStartIndexOfPrimitide(primitive, countPerGroup))
                .ToList();
            // For each chunk key, the primitives are rebased so their indices start at zero within
            // that chunk.
            var primitivesDictionary = primitivesParts
                .Where(group => group.Key != -1)
                .ToDictionary(
                    group => group.Key,
                    group => ResizePrimitivesData(group, countPerGroup));
            var result = new List<VisualisationData>();
            for (var verticesPartIndex = 0;
                 verticesPartIndex < verticesParts.Count;
                 verticesPartIndex++)
            {
                var vertices = verticesParts[verticesPartIndex];
                // A chunk with no primitive of its own is dropped, so vertices used only by
                // straddling primitives reach the result only through the rebuilt mesh.
                if (!primitivesDictionary.ContainsKey(verticesPartIndex))
                    continue;
                var indexes = primitivesDictionary[verticesPartIndex];
                var visualisationData = new VisualisationData(vertices, indexes);
                result.Add(visualisationData);
            }

            var notFilledIndexesList = primitivesParts.FirstOrDefault(group => group.Key == -1)?.ToList();
            return (result, notFilledIndexesList);
        }

        /// <summary>
        /// The offset to subtract is the chunk's first vertex index, key times countPerGroup; chunk
        /// 2 with 3 per group gives 6.
        /// </summary>
        private IList<IndexPrimitive> ResizePrimitivesData(IGrouping<int, IndexPrimitive> group, int countPerGroup)
        {
            var index = group.Key;
            var primitives = ResizePrimitivesData(group.ToList(), index * countPerGroup);
            return primitives;
        }

        /// <summary>
        /// Builds a mesh from only the vertices these primitives reference and splits it like any
        /// other mesh.
        /// </summary>
        private IList<VisualisationData> SplitData(IList<IndexPrimitive> indexPrimitives, int countPerGroup)
        {
            var usedIndexes = GetUsedIndexes(indexPrimitives);
            // Maps each old vertex index to its position in usedIndexes; for used indexes [2, 3]
            // it maps 2 to 0 and 3 to 1.
            var verticesDictionary = usedIndexes
                .Select((index, indexOfIndex) => (index, indexOfIndex))
                .ToDictionary(
                    data => data.index,
                    data => data.indexOfIndex);
            var normilizedPrimitives = indexPrimitives
                .Select(primitive => ReplaceIndexesInPrimitive(primitive, verticesDictionary))
                .ToList();
            // Vertices are taken in the same order as usedIndexes, so each remapped index points
            // at the same vertex as before.
            var vertices = usedIndexes.Select(index => Vertices[index]).ToList();
            var result = new VisualisationData(vertices, normilizedPrimitives).SplitData(countPerGroup);
            return result;
        }

        /// <summary>
        /// Rewrites every index of a primitive through the old-to-new mapping; an index missing
        /// from the mapping makes the dictionary lookup throw.
        /// </summary>
        private IndexPrimitive ReplaceIndexesInPrimitive(
            IndexPrimitive primitive,
            IDictionary<int, int> mappingDictionary)
        {
            IndexPrimitive result;
            if (primitive is IndexLine indexLine)
                result = ReplaceIndexesInPrimitive(indexLine, mappingDictionary);
            else if (primitive is IndexPoint indexPoint)
                result = ReplaceIndexesInPrimitive(indexPoint, mappingDictionary);
            else if (primitive is IndexTriangle indexTriangle)
                result = ReplaceIndexesInPrimitive(indexTriangle, mappingDictionary);
            else
                throw new ArgumentOutOfRangeException(nameof(primitive));

            return result;
        }

        private IndexPrimitive ReplaceIndexesInPrimitive(
            IndexTriangle sourcePrimitive,
            IDictionary<int, int> mappingDictionary)
        {
            var result = new IndexTriangle(
                mappingDictionary[sourcePrimitive.Index0],
                mappingDictionary[sourcePrimitive.Index1],
                mappingDictionary[sourcePrimitive.Index2]);
            return result;
        }

        private IndexPrimitive ReplaceIndexesInPrimitive(
            IndexPoint sourcePrimitive,
            IDictionary<int, int> mappingDictionary)
        {
            var result = new IndexPoint(
                mappingDictionary[sourcePrimitive.Index]);
            return result;
        }

        private IndexPrimitive ReplaceIndexesInPrimitive(
            IndexLine sourcePrimitive,
            IDictionary<int, int> mappingDictionary)
        {
            var result = new IndexLine(
                mappingDictionary[sourcePrimitive.Index0],
                mappingDictionary[sourcePrimitive.Index1]);
            return result;
        }

        /// <summary>
        /// Collects every vertex index referenced by the group, with duplicates removed through the
        /// HashSet.
        /// </summary>
        private IList<int> GetUsedIndexes(IList<IndexPrimitive> group)
        {
            var usedIndexes = group
                .SelectMany(GetUsedIndexes)
                .ToHashSet()
                .ToList();
            return usedIndexes;
        }

        private IList<int> GetUsedIndexes(IndexPrimitive indexPrimitive)
        {
            IList<int> indexes;
            if (indexPrimitive is IndexLine indexLine)
                indexes = GetUsedIndexes(indexLine);
            else if (indexPrimitive is IndexPoint indexPoint)
                indexes = GetUsedIndexes(indexPoint);
            else if (indexPrimitive is IndexTriangle indexTriangle)
                indexes = GetUsedIndexes(indexTriangle);
            else
                throw new ArgumentOutOfRangeException(nameof(indexPrimitive));

            return indexes;
        }

        private IList<int> GetUsedIndexes(IndexTriangle primitive)
        {
            var indexes = new List<int>
            {
                primitive.Index0,
                primitive.Index1,
                primitive.Index2,
            };
            return indexes;
        }

        private IList<int> GetUsedIndexes(IndexPoint primitive)
        {
            var indexes = new List<int>
            {
                primitive.Index
            };
            return indexes;
        }

        private IList<int> GetUsedIndexes(IndexLine primitive)
        {
            var indexes = new List<int>
            {
                primitive.Index0,
                primitive.Index1
            };
            return indexes;
        }

        /// <summary>
        /// An offset of zero, as for chunk 0, returns the same list instead of building a new one.
        /// </summary>
        private IList<IndexPrimitive> ResizePrimitivesData(
            IList<IndexPrimitive> primitives,
            int countPerGroup)
        {
            var result = countPerGroup == 0
                ? primitives
                : primitives.Select(primitive => ResizePrimitiveData(primitive, countPerGroup)).ToList();
            return result;
        }

        private IndexPrimitive ResizePrimitiveData(IndexPrimitive source, int countPerGroup)
        {
            IndexPrimitive result;
            if (source is IndexLine indexLine)
                result = ResizePrimitiveData(indexLine, countPerGroup);
            else if (source is IndexPoint indexPoint)
                result = ResizePrimitiveData(indexPoint, countPerGroup);
            else if (source is IndexTriangle indexTriangle)
                result = ResizePrimitiveData(indexTriangle, countPerGroup);
            else
                throw new ArgumentOutOfRangeException(nameof(source));

            return result;
        }

        /// <summary>
        /// Subtracts the chunk offset from all three indices; with offset 3, triangle (3,4,5)
        /// becomes (0,1,2).
        /// </summary>
        private IndexPrimitive ResizePrimitiveData(IndexTriangle source, int countPerGroup)
        {
            source.Index0 -= countPerGroup;
            source.Index1 -= countPerGroup;
            source.Index2 -= countPerGroup;
            var result = source;
            return result;
        }

        private IndexPrimitive ResizePrimitiveData(IndexPoint source, int countPerGroup)
        {
            source.Index -= countPerGroup;
            var result = source;
            return result;
        }

        private IndexPrimitive ResizePrimitiveData(IndexLine source, int countPerGroup)
        {
            source.Index0 -= countPerGroup;
            source.Index1 -= countPerGroup;
            var result = source;
            return result;
        }

        /// <summary>
        /// The key is a chunk number when the whole primitive lies in one chunk, else -1, which
        /// SplitDataInternal treats as crossing a boundary.
        /// </summary>
        private int GetStartIndexOfPrimitide(IndexPrimitive primitive, int countPerGroup)
        {
            int result;
            if (primitive is IndexLine indexLine)
                result = GetStartIndexOfPrimitide(indexLine, countPerGroup);
            else if (primitive is IndexPoint indexPoint)
                result = GetStartIndexOfPrimitide(indexPoint, countPerGroup);
            else if (primitive is IndexTriangle indexTriangle)
                result = GetStartIndexOfPrimitide(indexTriangle, countPerGroup);
            else
                throw new ArgumentOutOfRangeException(nameof(primitive));

            return result;
        }

        private int GetStartIndexOfPrimitide(IndexPoint primitive, int countPerGroup)
        {
            var result = primitive.Index / countPerGroup;
            return result;
        }

        /// <summary>
        /// With 3 per group, line (3,5) is keyed 1, while line (2,3) gets -1 because 2 / 3 is 0 and
        /// 3 / 3 is 1.
        /// </summary>
        private int GetStartIndexOfPrimitide(IndexLine primitive, int countPerGroup)
        {
            var beginIndexGroup = primitive.Index0 / countPerGroup;
            var endIndexGroup = primitive.Index1 / countPerGroup;
            var result = beginIndexGroup != endIndexGroup
                ? -1
                : beginIndexGroup;
            return result;
        }

        /// <summary>
        /// All three vertices must share chunk Index0's chunk; a mismatch at Index1 or at Index2
        /// yields -1.
        /// </summary>
        private int GetStartIndexOfPrimitide(IndexTriangle primitive, int countPerGroup)
        {
            var beginIndexGroup = primitive.Index0 / countPerGroup;
            var endIndexGroup = primitive.Index1 / countPerGroup;
            var result = beginIndexGroup != endIndexGroup
                ? -1
                : primitive.Index2 / countPerGroup != beginIndexGroup
                    ? -1
                    : beginIndexGroup;
            return result;
        }

        /// <summary>
        /// Returns null for a mesh with no vertices, so callers must handle a missing outline.
        /// </summary>
        public Outline GetOutline()
        {
            bool isNotEmpty = Vertices.Any();
            var result = isNotEmpty
                ? GetOutlineInternal()
                : null;
            return result;
        }

        /// <summary>
        /// Builds an axis-aligned box from the smallest and largest X, Y and Z over all vertices
        /// that have a known position.
        /// </summary>
        private Outline GetOutlineInternal()
        {
            var points = Vertices
                .Select(GetPosition)
                .Where(position => position != null)
                .ToList();
            var minX = points.Min(point => point.X);
            var minY = points.Min(point => point.Y);
            var minZ = points.Min(point => point.Z);
            var maxX = points.Max(point => point.X);
            var maxY = points.Max(point => point.Y);
            var maxZ = points.Max(point => point.Z);
            var result = new Outline(
                new XYZ(minX, minY, minZ),
                new XYZ(maxX, maxY, maxZ));
            return result;
        }

        /// <summary>
        /// Reads the position from the four vertex types that carry one; any other vertex yields
        /// null and is left out of the outline.
        /// </summary>
        private XYZ GetPosition(Vertex vertex)
        {
            XYZ result;
            if (vertex is VertexPosition position)
                result = position.Position;
            else if (vertex is VertexPositionColored positionColored)
                result = positionColored.Position;
            else if (vertex is VertexPositionNormal positionColored1)
                result = positionColored1.Position;
            else if (vertex is VertexPositionNormalColored positionColored2)
                result = positionColored2.Position;
            else
                result = null;

            return result;
        }
    }
}
