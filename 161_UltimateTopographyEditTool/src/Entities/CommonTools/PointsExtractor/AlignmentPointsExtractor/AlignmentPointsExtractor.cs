/*
 * Supplies point lists for alignment elements. Only the saved-points query reads anything: it
 * returns the element's local points from external storage. The other three queries return new
 * empty lists.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.AlignmentPointsExtractorNS
{
    class AlignmentPointsExtractor :IAlignmentPointsExtractor
    {
        private readonly IExternalPointsStorage _externalPointsStorage;

        public AlignmentPointsExtractor(IExternalPointsStorage externalPointsStorage)
        {
            _externalPointsStorage = externalPointsStorage;
        }

        public IList<XYZ> GetReferenceSurfacePoints(Element element)
        {
            return new List<XYZ>();
        }

        public IList<XYZ> GetCurrentElemPoints(Element elem)
        {
            return new List<XYZ>();
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateFromSavedPoints(Element element)
        {
            // The stored points are returned as they are, with no coordinate-system transform
            // applied here.
            return _externalPointsStorage.GetLocalPoints(element);
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateNew(Element element)
        {
            return new List<XYZ>();
        }
    }
}
