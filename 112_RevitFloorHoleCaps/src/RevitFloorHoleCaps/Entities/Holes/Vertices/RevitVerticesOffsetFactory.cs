/*
 * Measures, for each slab-shape vertex of a hole cap floor, the vertical distance to one target
 * floor's faces by casting Revit ray intersections in a 3D view. It also picks out the target
 * floor's own shape vertices that lie far from the cap. Both public methods build a
 * ReferenceIntersector restricted to a single element id, then probe upward first and downward
 * second from each vertex position. Upward hits give positive offsets and downward hits negative
 * ones. A vertex with no hit in either direction gets the average of its nearest measured
 * neighbours, walking the vertex list as a closed ring.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitFloorHoleCaps.Utils.Extensions;

namespace RevitFloorHoleCaps.Entities.Holes.Vertices
{
    public class RevitVerticesOffsetFactory : IVerticesOffsetFactory
    {
        public RevitVerticesOffsetFactory()
        {
        }

        /// <summary>
        /// Returns one VertexOffset per cap vertex, in SlabShapeVertices order, or an empty array
        /// when no vertex hit the target floor at all.
        /// </summary>
        public IReadOnlyCollection<VertexOffset> FindVerticesOffsets(Floor holeCap, IFloor targetFloor, View3D searchView)
        {
            var offsets = new List<VertexOffset>();
            var shapeEditorVertices = holeCap.SlabShapeEditor.SlabShapeVertices;

            var badVerticeIndexes = new List<int>();
            // The intersector only sees the target floor, so the cap itself never blocks a ray.
            var reference3DIntersector = CreateReferenceIntersector(searchView, targetFloor.Id);

            for (int i = 0; i < shapeEditorVertices.Size; i++)
            {
                var shapeVertice = shapeEditorVertices[i];

                // Upward ray: FindVerticeOffset keeps the farthest hit, and its proximity becomes
                // a positive offset.
                var firstIntersection =
                    FindVerticeOffset(shapeVertice.Position, reference3DIntersector);

                if (firstIntersection != null)
                {
                    offsets.Add(new VertexOffset(shapeVertice, firstIntersection.Proximity));
                    continue;
                }

                // Reached only when nothing lies above; the nearest hit below is stored with its
                // proximity negated.
                var secondIntersection =
                    FindSecondVerticeOffset(shapeVertice.Position, reference3DIntersector);

                if (secondIntersection != null)
                {
                    offsets.Add(new VertexOffset(shapeVertice, -secondIntersection.Proximity));
                    continue;
                }

                // A null placeholder keeps list indexes aligned with vertex indexes, so the
                // averaging pass can fill the gap in place.
                offsets.Add(null);
                badVerticeIndexes.Add(i);
            }

            // The wrap-around searches in the averaging pass stop only on a non-null entry, so
            // they need at least one measured offset in the list.
            if (offsets.IsEmpty(x => x != null))
            {
                return new VertexOffset[0];
            }

            AverageBadVerticeOffsets(offsets, badVerticeIndexes, shapeEditorVertices);

            return offsets;
        }

        /// <summary>
        /// Yields positions of the target floor's shape vertices whose vertical distance to the
        /// hole cap's faces exceeds 0.1023, and nothing when the floor has no slab shape editor.
        /// The cast throws if the target element is not a Floor.
        /// </summary>
        public IEnumerable<XYZ> FindInternalVertices(Floor holeCap, IFloor targetFloor, View3D searchView)
        {
            var floor = (Floor)targetFloor.Element;
            if (floor.SlabShapeEditor == null)
            {
                return new XYZ[0];
            }

            // Here the filter targets the hole cap, the reverse of FindVerticesOffsets.
            var intersector = CreateReferenceIntersector(searchView, holeCap.Id);

            return floor.SlabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>()
                .Where(x =>
                {
                    var aboveIntersection = FindVerticeOffset(x.Position, intersector);

                    // An upward hit decides the result on its own: a hit within 0.1023 rejects the
                    // vertex without trying the downward ray.
                    if (aboveIntersection != null)
                    {
                        return aboveIntersection.Proximity > 0.1023;
                    }

                    var belongIntersection = FindSecondVerticeOffset(x.Position, intersector);

                    if (belongIntersection != null)
                    {
                        return belongIntersection.Proximity > 0.1023;
                    }

                    // A vertex with no hit in either direction is excluded.
                    return false;
                })
                .Select(x => x.Position)
                .ToList();
        }

        private static ReferenceIntersector CreateReferenceIntersector(View3D searchView, ElementId targetFloorId)
        {
            var elementFilter = CreateElementFilter(targetFloorId);
            return new ReferenceIntersector(elementFilter, FindReferenceTarget.Face, searchView);
        }

        /// <summary>
        /// Returns the farthest upward hit, or null when the ray meets no face of the filtered
        /// element.
        /// </summary>
        private static ReferenceWithContext FindVerticeOffset(XYZ sourcePoint, ReferenceIntersector intersector)
        {
            return intersector.Find(sourcePoint, XYZ.BasisZ).OrderByDescending(x => x.Proximity).FirstOrDefault();
        }

        /// <summary>
        /// Returns the nearest downward hit, or null when there is none.
        /// </summary>
        private static ReferenceWithContext FindSecondVerticeOffset(XYZ sourcePoint, ReferenceIntersector intersector)
        {
            return intersector.Find(sourcePoint, -XYZ.BasisZ).OrderBy(x => x.Proximity).FirstOrDefault();
        }

        /// <summary>
        /// Matches only Floor elements whose element-id parameter equals targetFloorId, so every
        /// hit comes from that one floor.
        /// </summary>
        private static ElementFilter CreateElementFilter(ElementId targetFloorId)
        {
            return new LogicalAndFilter(new ElementClassFilter(typeof(Floor)),
                new ElementParameterFilter(
                    ParameterFilterRuleFactory.CreateEqualsRule(new ElementId(BuiltInParameter.ID_PARAM), targetFloorId)));
        }
        
        /// <summary>
        /// Fills each null slot in index order with the mean of its nearest non-null neighbours on
        /// either side, wrapping across the list ends. Slots filled earlier count as neighbours for
        /// later ones: [2, null, null, 4] becomes [2, 3, 3.5, 4], because index 1 averages 2 and 4,
        /// and index 2 then averages 3 and 4.
        /// </summary>
        private static void AverageBadVerticeOffsets(List<VertexOffset> offsets, IEnumerable<int> badVerticeIndexes, SlabShapeVertexArray shapeVertices)
        {
            foreach (var i in badVerticeIndexes)
            {
                var previousVerticeOffset = GetPreviousVerticeOffsetInfo(offsets, i);
                var nextVerticeOffset = GetNextVerticeOffsetInfo(offsets, i);

                var average = 0.5 * (previousVerticeOffset.Offset + nextVerticeOffset.Offset);
                offsets[i] = new VertexOffset(shapeVertices[i], average);
            }
        }

        /// <summary>
        /// Steps backward from verticeIndex, jumping from index 0 to the last index, until it finds
        /// a non-null entry.
        /// </summary>
        private static VertexOffset GetPreviousVerticeOffsetInfo(List<VertexOffset> offsets, int verticeIndex)
        {
            var previousVerticeOffset = verticeIndex > 0
                ? verticeIndex - 1
                : offsets.Count - 1;

            while (offsets[previousVerticeOffset] == null)
            {
                previousVerticeOffset = previousVerticeOffset > 0
                    ? previousVerticeOffset - 1
                    : offsets.Count - 1;
            }

            return offsets[previousVerticeOffset];
        }

        /// <summary>
        /// Steps forward, wrapping from the last index to 0. With a single measured entry, both
        /// searches return that same entry.
        /// </summary>
        private static VertexOffset GetNextVerticeOffsetInfo(List<VertexOffset> offsets, int verticeIndex)
        {
            var nextVerticeOffset = verticeIndex < offsets.Count - 1
                ? verticeIndex + 1
                : 0;

            while (offsets[nextVerticeOffset] == null)
            {
                nextVerticeOffset = nextVerticeOffset < offsets.Count - 1
                    ? nextVerticeOffset + 1
                    : 0;
            }

            return offsets[nextVerticeOffset];
        }
    }
}
