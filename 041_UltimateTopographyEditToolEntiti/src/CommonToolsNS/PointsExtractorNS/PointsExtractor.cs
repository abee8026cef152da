/*
 * Picks a point extractor for a Revit element and forwards each of the four point queries to it.
 * GetExtractor tests the element in a fixed order: first alignment, as decided by the filters
 * factory, then TopographySurface, then Toposolid. The first match wins, so an element the filter
 * calls an alignment goes to the alignment extractor whatever its Revit type. When nothing
 * matches, each query returns a new empty list instead of throwing, so callers can treat
 * unsupported elements as having no points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.AlignmentPointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.ToposolidPointsExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.TopographysurfacePointsExtractorNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS
{
    /// <summary>
    /// Holds one extractor per supported element kind and forwards every query to the one chosen
    /// for the element.
    /// </summary>
    internal class PointsExtractor : IPointsExtractor
    {
        private readonly IToposolidPointsExtractor _toposolidPointsExtractor;
        private readonly ITopographysurfacePointsExtractor _topographysurfacePointsExtractor;
        private readonly IFiltersFactory _filtersFactory;
        private readonly IAlignmentPointsExtractor _alignmentPointsExtractor;

        public PointsExtractor(IToposolidPointsExtractor toposolidPointsExtractor,
            ITopographysurfacePointsExtractor topographysurfacePointsExtractor,
            IFiltersFactory filtersFactory,
            IAlignmentPointsExtractor alignmentPointsExtractor)
        {
            _toposolidPointsExtractor = toposolidPointsExtractor;
            _topographysurfacePointsExtractor = topographysurfacePointsExtractor;
            _filtersFactory = filtersFactory;
            _alignmentPointsExtractor = alignmentPointsExtractor;
        }

        /// <summary>
        /// Returns an empty list for elements that are not alignments, topography surfaces or
        /// toposolids. The three methods below repeat the same null check.
        /// </summary>
        public IList<XYZ> GetReferenceSurfacePoints(Element element)
        {
            var extractor = GetExtractor(element);
            return extractor == null
                ? new List<XYZ>()
                : extractor.GetReferenceSurfacePoints(element);
        }

        public IList<XYZ> GetCurrentElemPoints(Element elem)
        {
            var extractor = GetExtractor(elem);
            return extractor == null
                ? new List<XYZ>()
                : extractor.GetCurrentElemPoints(elem);
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateFromSavedPoints(Element elem)
        {
            var extractor = GetExtractor(elem);
            return extractor == null
                ? new List<XYZ>()
                : extractor.GetReferenceSurfacePointsForCreateFromSavedPoints(elem);
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateNew(Element elem)
        {
            IPointsExtractor pointsExtractor = GetExtractor(elem);
            return pointsExtractor == null
                ? new List<XYZ>()
                : pointsExtractor.GetReferenceSurfacePointsForCreateNew(elem);
        }

        /// <summary>
        /// Returns null for any other element. The alignment test runs before the type checks, so
        /// an element that passes it never reaches the surface or solid extractor even if it is one
        /// of those types.
        /// </summary>
        private IPointsExtractor GetExtractor(Element element)
        {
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
