// The maker's dimension library: reads the dimensions that measure elements and redraws them on a replacing element.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using EnvDimensionManager.DimensionClass;
using EnvDimensionManager.TagClass;

namespace EnvDimensionManager
{
    public static class DimensionManager
    {
        /// <summary>
        /// Takes as the new element of each dimension's and tag's measured elements the nearest element of its kind among
        /// the new ones: regions among the regions, ground lines among the lines of the same style.
        /// </summary>
        public static void ApplyNewPoolOfElementsToDimensionsReferences(List<object> dimensionsData, List<ElementId> filledRegions,
            List<ElementId> frontLines, List<ElementId> backLines, List<ElementId> existingLines)
        {
            foreach (var data in dimensionsData)
            {
                var (document, places) = data is EnvDimension dimension ? (dimension.Document, dimension.Measured)
                    : data is EnvTag tag ? (tag.Document, new List<ElementPlace> { tag.Tagged })
                    : (null, new List<ElementPlace>());
                foreach (var place in places)
                {
                    var pool = place.Kind == ElementPlace.ElementKind.FilledRegion ? filledRegions
                        : place.Kind == ElementPlace.ElementKind.FrontLine ? frontLines
                        : place.Kind == ElementPlace.ElementKind.BackLine ? backLines
                        : existingLines;
                    place.Apply(document, pool);
                }
            }
        }

        /// <summary>
        /// Draws each read dimension again with the receiver in place of the elements it measured.
        /// Returns the ids of the new dimensions.
        /// </summary>
        public static List<ElementId> CreateAllDimensionsIfPossibleOrReturnIds(Document document, Element receiver, List<object> dimensionsData, bool deleteOld, double tolerance = 0)
        {
            var ids = new List<ElementId>();
            foreach (var (dimension, measured) in dimensionsData.OfType<(Dimension, List<ElementId>)>().Where(d => d.Item1.IsValidObject))
            {
                var references = new ReferenceArray();
                foreach (Reference reference in dimension.References)
                    references.Append(measured.Contains(reference.ElementId) ? new Reference(receiver) : reference);
                ids.Add(document.AddElement(new Dimension(dimension.View, (Line)dimension.Curve, references)).Id);
                if (deleteOld)
                    document.Delete(dimension.Id);
            }
            return ids;
        }

        /// <summary>
        /// Draws again each read dimension and tag whose every measured element found its new one (a region's among the
        /// new regions); returns the ids of what was drawn.
        /// </summary>
        public static List<ElementId> CreateDimensionsForFilledRegionsOrCurvesIfPossibleOrReturnIds(Document document, List<ElementId> filledRegions, List<object> dimensionsData)
        {
            bool found(ElementPlace place) => place.NewId != ElementId.InvalidElementId
                && (place.Kind != ElementPlace.ElementKind.FilledRegion || filledRegions.Contains(place.NewId));
            var ids = new List<ElementId>();
            foreach (var data in dimensionsData)
            {
                if (data is EnvDimension dimension && dimension.Measured.All(found) && document.GetElement(dimension.ViewId) is View view)
                {
                    var references = new ReferenceArray();
                    foreach (var place in dimension.Measured)
                        references.Append(new Reference(document.GetElement(place.NewId)));
                    var created = document.Create.NewDimension(view, dimension.Line, references);
                    if (dimension.TypeId != ElementId.InvalidElementId)
                        created.ChangeTypeId(dimension.TypeId);
                    ids.Add(created.Id);
                }
                else if (data is EnvTag tag && found(tag.Tagged))
                {
                    var created = IndependentTag.Create(document, tag.ViewId, new Reference(document.GetElement(tag.Tagged.NewId)),
                        tag.HasLeader, TagMode.TM_ADDBY_CATEGORY, tag.Orientation, tag.HeadPosition);
                    if (tag.TypeId != ElementId.InvalidElementId)
                        created.ChangeTypeId(tag.TypeId);
                    ids.Add(created.Id);
                }
            }
            return ids;
        }

        public static List<object> GetAllDimensionsDataFromElements(Document document, ElementId elementId) =>
            GetAllDimensionsDataFromElements(document, new List<ElementId> { elementId });

        /// <summary>Each dimension of the document that measures any of the elements, with those elements.</summary>
        public static List<object> GetAllDimensionsDataFromElements(Document document, List<ElementId> elementIds) =>
            new FilteredElementCollector(document).OfClass(typeof(Dimension)).Cast<Dimension>()
                .Where(d => d.References.Cast<Reference>().Any(r => elementIds.Contains(r.ElementId)))
                .Select(d => (object)(d, elementIds.ToList())).ToList();

        /// <summary>
        /// The dimensions and tags of the wall layout that measure or point at any of the elements: its wall regions and
        /// its ground lines, told apart by the names of their line styles (front, back, existing). A dimension is read
        /// when every element it measures is one of these (EnvDimension), a tag when it points at one (EnvTag).
        /// </summary>
        public static List<object> GetAllDimensionsDataFromElementsWallLayout(Document document, IEnumerable<ElementId> elementIds, (string, string, string) lineStyleNames)
        {
            var ids = new HashSet<ElementId>(elementIds);
            var result = new List<object>();
            foreach (var dimension in new FilteredElementCollector(document).OfClass(typeof(Dimension)).Cast<Dimension>())
            {
                var references = dimension.References.Cast<Reference>().ToList();
                if (!(dimension.Curve is Line line) || !references.Any(r => ids.Contains(r.ElementId)))
                    continue;
                var measured = references.Select(r => ElementPlace.Of(document.GetElement(r.ElementId), lineStyleNames)).ToList();
                if (measured.All(m => m != null))
                    result.Add(new EnvDimension { Id = dimension.Id, Document = document, ViewId = dimension.OwnerViewId, TypeId = dimension.GetTypeId(), Line = line, Measured = measured });
            }
            foreach (var tag in new FilteredElementCollector(document).OfClass(typeof(IndependentTag)).Cast<IndependentTag>())
            {
                var tagged = tag.GetTaggedReferences().FirstOrDefault(r => ids.Contains(r.ElementId));
                var place = tagged == null ? null : ElementPlace.Of(document.GetElement(tagged.ElementId), lineStyleNames);
                if (place != null)
                    result.Add(new EnvTag { Id = tag.Id, Document = document, ViewId = tag.OwnerViewId, TypeId = tag.GetTypeId(), HeadPosition = tag.TagHeadPosition, HasLeader = tag.HasLeader, Orientation = tag.TagOrientation, Tagged = place });
            }
            return result;
        }
    }
}
