/*
 * Collects point lists for topography surfaces, and returns a new empty list for any other
 * element. The two reference queries merge points saved in external storage, mapped out of the
 * surface's stored coordinate system, with the surface's current points. They then drop every
 * merged point that lies within 0.000001 of a saved form point, comparing in flat mode. The
 * create-new and current-point queries return the surface's own points directly.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtractorNS.TopographysurfacePointsExtractorNS
{
    class TopographysurfacePointsExtractor :ITopographysurfacePointsExtractor
    {
        private readonly ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;
        private readonly IExternalPointsStorage _externalPointsStorage;
        private readonly IPointsComparer _pointsComparer;

        public TopographysurfacePointsExtractor(ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage, IExternalPointsStorage externalPointsStorage, IPointsComparer pointsComparer)
        {
            _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
            _pointsComparer = pointsComparer;
            _externalPointsStorage = externalPointsStorage;
        }

        public IList<XYZ> GetReferenceSurfacePoints (Element element)
        {
            if (element is not TopographySurface elem)
                return new List<XYZ>();

            var coordinateSystem = GetCoordinateSystem(elem);
            // Saved points and form points go through the same coordinate system. When that system
            // is invalid, both come back empty and only the surface's own points remain to be
            // filtered.
            var savedPoints = GetPointsFromStorage(elem,coordinateSystem); 
            var topoPoints = GetPointsFromTopo(elem);
            var formPoints = GetFormPoints(elem, coordinateSystem);

            var allPoints = savedPoints.Concat(topoPoints).ToList();
            // Form points serve as the reference set, so a merged point is kept only if no form
            // point lies within 0.000001 of it. A point held both in storage and on the surface
            // appears twice in the result.
            return _pointsComparer.GetMissed(formPoints,allPoints, true, 0.000001);
        }

        private IList<XYZ> GetFormPoints(TopographySurface elem, TopographyCoordinateSystem topographyCoordinateSystem)
        {
            if (!topographyCoordinateSystem.IsValid)
                return new List<XYZ>();

            return _externalPointsStorage
                .GetLocalFormPoints(elem)
                .Select(topographyCoordinateSystem.TransformFromSystem)
                .ToList();
        }

        private TopographyCoordinateSystem GetCoordinateSystem(TopographySurface elem)
        {
            return _topographyCoordinateSystemStorage.Get(elem);
        }

        public IList<XYZ> GetCurrentElemPoints(Element elem)
        {
            if (elem is not TopographySurface topo)
                return new List<XYZ>();

            // Unlike GetPointsFromTopo, this returns GetPoints directly, with no null guard.
            return topo.GetPoints();
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateFromSavedPoints(Element element)
        {
            if (element is not TopographySurface elem)
                return new List<XYZ>();

            var coordinateSystem = GetCoordinateSystem(elem);
            var savedPoints = GetPointsFromStorage(elem, coordinateSystem);
            var topoPoints = GetPointsFromTopo(elem);
            var formPoints = GetFormPoints(elem, coordinateSystem);

            var allPoints = savedPoints.Concat(topoPoints).ToList();
            // Uses the same merge and form-point filter as GetReferenceSurfacePoints.
            return _pointsComparer.GetMissed(formPoints, allPoints, true, 0.000001);
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateNew(Element element)
        {
            if (element is not TopographySurface elem)
                return new List<XYZ>();
            
            // Returns only the surface's current points; storage is not consulted.
            return GetPointsFromTopo(elem);
        }

        private IList<XYZ> GetPointsFromTopo(TopographySurface elem)
        {
            // A null result is replaced with an empty list, so the Concat in the reference queries
            // never receives null.
            var topoPoints = elem?.GetPoints();

            if (topoPoints == null)
                topoPoints = new List<XYZ>();

            return topoPoints;
        }

        private IList<XYZ> GetPointsFromStorage(TopographySurface elem, TopographyCoordinateSystem topographyCoordinateSystem)
        {
            // Without a valid coordinate system the stored local points cannot be mapped out, so
            // none are returned.
            if (!topographyCoordinateSystem.IsValid)
                return new List<XYZ>();

            return _externalPointsStorage
                .GetLocalPoints(elem)
                .Select(topographyCoordinateSystem.TransformFromSystem)
                .ToList();
        }
    }
}
