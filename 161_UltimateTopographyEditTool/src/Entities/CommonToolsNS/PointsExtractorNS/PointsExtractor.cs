/*
 * Routes point requests for a Revit element to one of three injected extractors chosen by the
 * element's kind. If no extractor fits, it returns an empty list. Each public method asks
 * GetExtractor for a delegate and, when one is found, passes the same element to the matching
 * method on it. The class keeps no state beyond its four injected collaborators, and the alignment
 * test runs before the TopographySurface and Toposolid type checks.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.AlignmentPointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.ToposolidPointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.TopographysurfacePointsExtractorNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS
{
    /// <summary>
    /// It implements the same interface that each delegate is returned as, so callers can use it in
    /// place of any single extractor.
    /// </summary>
    internal class PointsExtractor : IPointsExtractor
    {
        private readonly IToposolidPointsExtractor _toposolidPointsExtractor;
        private readonly ITopographysurfacePointsExtractor _topographysurfacePointsExtractor;
        /// <summary>
        /// Used only to decide whether an element counts as an alignment, while type checks cover
        /// the other two kinds.
        /// </summary>
        private readonly IFiltersFactory _filtersFactory;
        private readonly IAlignmentPointsExtractor _alignmentPointsExtractor;

        public PointsExtractor(IToposolidPointsExtractor toposolidPointsExtractor,
            ITopographysurfacePointsExtractor topographysurfacePointsExtractor, IFiltersFactory filtersFactory,
            IAlignmentPointsExtractor alignmentPointsExtractor)
        {
            _toposolidPointsExtractor = toposolidPointsExtractor;
            _topographysurfacePointsExtractor = topographysurfacePointsExtractor;
            _filtersFactory = filtersFactory;
            _alignmentPointsExtractor = alignmentPointsExtractor;
        }

        public IList<XYZ> GetReferenceSurfacePoints(Element element)
        {
            var extractor = GetExtractor(element);
            // An unsupported element yields a new empty list rather than null, so callers can
            // enumerate the result without checking it.
            if (extractor == null)
            {
                return new List<XYZ>();
            }

            return extractor.GetReferenceSurfacePoints(element);
        }

        public IList<XYZ> GetCurrentElemPoints(Element elem)
        {
            var extractor = GetExtractor(elem);
            if (extractor == null)
            {
                return new List<XYZ>();
            }

            return extractor.GetCurrentElemPoints(elem);
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateFromSavedPoints(Element elem)
        {
            var extractor = GetExtractor(elem);
            if (extractor == null)
            {
                return new List<XYZ>();
            }
            
            return extractor.GetReferenceSurfacePointsForCreateFromSavedPoints(elem);
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateNew(Element elem)
        {
            var extractor = GetExtractor(elem);
            if (extractor == null)
            {
                return new List<XYZ>();
            }

            return extractor.GetReferenceSurfacePointsForCreateNew(elem);
        }

        /// <summary>
        /// Returns null for any element that is neither an alignment nor a TopographySurface nor a
        /// Toposolid, and every public method turns that null into an empty list.
        /// </summary>
        private IPointsExtractor GetExtractor(Element element)
        {
            // This test runs first, so an element the filter accepts as an alignment goes to the
            // alignment extractor even if it is also one of the types below.
            if (IsAlignment(element))
            {
                return _alignmentPointsExtractor;
            }

            if (element is TopographySurface)
            {
                return _topographysurfacePointsExtractor;
            }

            if (element is Toposolid)
            {
                return _toposolidPointsExtractor;
            }

            return null;
        }

        private bool IsAlignment(Element element)
        {
            return _filtersFactory.IsAlignment(element);
        }
    }
}
