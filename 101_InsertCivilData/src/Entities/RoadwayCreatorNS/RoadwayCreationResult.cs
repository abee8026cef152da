/*
 * Carries the element ids of a created roadway and its map from solid key to cross-section name.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.RoadwayCreatorNS
{
    internal class RoadwayCreationResult
    {
        public RoadwayCreationResult(IDictionary<string, string> solidToCrossSectionNameDictionary, IList<ElementId> elementIds)
        {
            SolidToCrossSectionNameDictionary = solidToCrossSectionNameDictionary;
            ElementIds = elementIds;
        }

        public IList<ElementId> ElementIds { get; }
        public IDictionary<string, string> SolidToCrossSectionNameDictionary { get; }

        /// <summary>
        /// The failure result holds an empty map and a single InvalidElementId, so callers can tell
        /// it apart from an empty id list.
        /// </summary>
        public static RoadwayCreationResult GetInvalid()
        {
            return new RoadwayCreationResult(new Dictionary<string, string>(), new List<ElementId> { ElementId.InvalidElementId });
        }
    }
}
