/*
 * Finds isogypsum curves in a Revit document and reads the data their extensible-storage entity
 * records. An isogypsum is any element passing the factory's isogypsum filter, treated as a curve
 * element, whose entity of the isogypsum schema holds a parent-id field naming the floor it was
 * generated for. The public methods query that set for the whole document, for a given set of
 * floors, for missing parents, or grouped by parent floor. GetParentId is the shared step that
 * reads the parent link.
 */
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;
using AI.RevitFloorIsogypsumGenerator.Properties;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Schema = Autodesk.Revit.DB.ExtensibleStorage.Schema;


namespace AI.RevitFloorIsogypsumGenerator.Entities.Model
{
    public class RevitIsogypsumsCollector : IIsogypsumsCollector
    {
        /// <summary>
        /// Supplies the element filter that defines which elements count as isogypsums; both
        /// collection paths use it.
        /// </summary>
        private readonly IModelQueryFactory modelQueryFactory;


        public RevitIsogypsumsCollector(IModelQueryFactory modelQueryFactory)
        {
            this.modelQueryFactory = modelQueryFactory;
        }

        public IList<ElementId> FindIsogypsums(Document document)
        {
            var isogypsumIds =
                GetIsogypsums(document)
                    .Select(cl => cl.Id)
                    .ToList();

            return isogypsumIds;
        }

        public IList<ElementId> FindIsogypsums(Document document, IEnumerable<HostObject> floors)
        {
            // A hash set makes each parent check constant time, and duplicate floors in the input
            // collapse to one id.
            var floorIds =
                new HashSet<ElementId>(
                    floors.Select(f => f.Id));
            var collector =
                new FilteredElementCollector(document);
            var result = collector
                .WherePasses(modelQueryFactory.CreateIsogypsumsFilter())
                .Where(c => floorIds.Contains(GetParentId(c)))
                .Select(l => l.Id)
                .ToList();

            return result;
        }

        public IList<ElementId> FindOrphanedIsogypsums(Document document)
        {
            var schema = Schema.Lookup(new System.Guid(Resources.IsogypsumSchemaId));
            // If the schema is not registered in this session, no element can hold its data, so an
            // empty list is returned without running the collector.
            var result = schema == null
                ? new List<ElementId>(0)
                : GetIsogypsums(document)
                    .Where(IsOrphanedIsogypsum)
                    .Select(cl => cl.Id)
                    .ToList();

            return result;
        }

        public IIsogypsumsParentFloorsCollection FindIsogypsumsParentFloors(Document document)
        {
            var result = new IsogypsumsParentFloorsCollection();
            var schema = Schema.Lookup(new System.Guid(Resources.IsogypsumSchemaId));
            var isogypsums = GetIsogypsums(document);
            foreach (var isogypsum in isogypsums)
            {
                var parentId = GetParentId(isogypsum);
                // Only the first isogypsum found for each parent supplies the elevation, line
                // style and base plane; later curves of the same floor are skipped, so all curves
                // of one floor are taken to share these values. Curves with no parent are ignored.
                if (parentId != ElementId.InvalidElementId && !result.Contains(parentId))
                {
                    var entity = isogypsum.GetEntity(schema);
                    // The stored elevation is read back in feet, Revit's internal length unit.
                    var elevation = entity.Get<double>(ResourceNames.ElevationFieldName, UnitTypeId.Feet);
                    var elevationBasePlane = CurveSchemaStore.LoadValue(isogypsum);
                    result.Add(parentId, elevation, isogypsum.LineStyle.Id, elevationBasePlane);
                }
            }

            return result;
        }
        

        private static bool IsOrphanedIsogypsum(Element element)
        {
            return GetParentId(element) == ElementId.InvalidElementId;
        }

        /// <summary>
        /// The schema is looked up on every call; an invalid element id returned here is what marks
        /// a curve as orphaned.
        /// </summary>
        private static ElementId GetParentId(Element element)
        {
            var schema = Schema.Lookup(new System.Guid(Resources.IsogypsumSchemaId));
            var entity = element.GetEntity(schema);
            var parentId = entity.Get<ElementId>(FieldNames.ParentIdFieldName);

            return parentId;
        }

        /// <summary>
        /// Lazy query: the collector runs each time the sequence is enumerated, and Cast treats
        /// every element passing the isogypsum filter as a curve element.
        /// </summary>
        private IEnumerable<CurveElement> GetIsogypsums(Document document)
        {
            var collector = new FilteredElementCollector(document);
            var result = collector
                .WherePasses(modelQueryFactory.CreateIsogypsumsFilter())
                .Cast<CurveElement>();

            return result;
        }
    }
}
