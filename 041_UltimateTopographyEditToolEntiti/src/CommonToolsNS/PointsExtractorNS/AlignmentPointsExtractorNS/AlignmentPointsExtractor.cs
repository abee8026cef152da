/*
 * Supplies point lists for the alignment workflow. Only the saved-points variant reads data: it
 * takes the element's local points from external storage as they are, with no coordinate
 * transform.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.AlignmentPointsExtractorNS
{
    internal class AlignmentPointsExtractor : IAlignmentPointsExtractor
    {
        private readonly IExternalPointsStorage _externalPointsStorage;

        public AlignmentPointsExtractor(IExternalPointsStorage externalPointsStorage)
        {
            _externalPointsStorage = externalPointsStorage;
        }
        public IList<XYZ> GetReferenceSurfacePoints(Element element)
        {
            // Returns a new empty list on each call, as do GetCurrentElemPoints and
            // GetReferenceSurfacePointsForCreateNew.
            return new List<XYZ>();
        }
        public IList<XYZ> GetCurrentElemPoints(Element elem)
        {
            return new List<XYZ>();
        }
        public IList<XYZ> GetReferenceSurfacePointsForCreateFromSavedPoints(Element element)
        {
            return _externalPointsStorage.GetLocalPoints(element);
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateNew(Element element)
        {
            return new List<XYZ>();
        }
    }
}
