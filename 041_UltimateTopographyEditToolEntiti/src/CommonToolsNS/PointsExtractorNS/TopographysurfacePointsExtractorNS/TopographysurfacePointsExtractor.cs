/*
 * Builds the point lists used to rebuild or create a topography surface. Reference points merge
 * two sets: the points saved in external storage, moved into model space through the surface's
 * stored coordinate system, and the surface's current points. Every point that matches a stored
 * form point is then dropped. Every public method returns an empty list for non-topography
 * elements. An invalid coordinate system leaves both stored lists empty, so only the surface's own
 * points enter the comparison.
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
    internal class TopographysurfacePointsExtractor : ITopographysurfacePointsExtractor
    {
        private readonly ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;
        private readonly IExternalPointsStorage _externalPointsStorage;
        private readonly IPointsComparer _pointsComparer;
        public TopographysurfacePointsExtractor(ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage,
            IExternalPointsStorage externalPointsStorage, 
            IPointsComparer pointsComparer)
        {
            _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
            _pointsComparer = pointsComparer;
            _externalPointsStorage = externalPointsStorage;
        }

        public IList<XYZ> GetReferenceSurfacePoints(Element element)
        {
            // The pattern both tests the type and binds topo, so any other element type yields an
            // empty list.
            if (element is TopographySurface topo is false) return new List<XYZ>();

            var topographyCoordinateSystem = GetCoordinateSystem(topo);

            var pointsFromStorage = GetPointsFromStorage(topo,topographyCoordinateSystem);
            var pointsFromTopo = GetPointsFromTopo(topo);
            var formPints = GetFormPoints(topo, topographyCoordinateSystem);
            
            // Stored points come first, then current points.
            var totList = pointsFromStorage.Concat(pointsFromTopo).ToList();
            // Form points act as the reference set, and any stored or current point the comparer
            // matches to a form point within 0.00001, with isFlat set, is dropped from the result.
            return _pointsComparer.GetMissed(formPints, totList,
                isFlat: true, 
                tolerance: 0.00001);
        }

        private IList<XYZ> GetFormPoints(TopographySurface elem, 
            TopographyCoordinateSystem topographyCoordinateSystem)
        {
            // Form points are kept in the storage's local frame, so without a valid coordinate
            // system they cannot be placed and none are returned.
            if (topographyCoordinateSystem.IsValid is false) return new List<XYZ>();

            var localPoints = _externalPointsStorage.GetLocalFormPoints(elem);
            var points = localPoints
                .Select(lp => topographyCoordinateSystem.TransformFromSystem(lp)).ToList();

            return points;
        }

        private TopographyCoordinateSystem GetCoordinateSystem(TopographySurface elem)
        {
           return _topographyCoordinateSystemStorage.Get(elem);
        }

        public IList<XYZ> GetCurrentElemPoints(Element elem)
        {
            if (elem is TopographySurface topo is false)
                return new List<XYZ>();

            // Returns the surface's points as the API reports them, without reading storage.
            return topo.GetPoints();
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateFromSavedPoints(Element element)
        {
            if (element is TopographySurface topo is false) return new List<XYZ>();

            var topographyCoordinateSystem = GetCoordinateSystem(topo);

            var pointsFromStorage = GetPointsFromStorage(topo, topographyCoordinateSystem);
            var pointsFromTopo = GetPointsFromTopo(topo);
            var formPints = GetFormPoints(topo, topographyCoordinateSystem);

            var totList = pointsFromStorage.Concat(pointsFromTopo).ToList();
            // Same steps and tolerance as GetReferenceSurfacePoints.
            return _pointsComparer.GetMissed(formPints, totList,
                isFlat: true,
                tolerance: 0.00001);
        }

        public IList<XYZ> GetReferenceSurfacePointsForCreateNew(Element element)
        {
            if (element is TopographySurface topo is false) return new List<XYZ>();
            // A new surface starts from its current points alone, with no stored or form points
            // involved.
            return GetPointsFromTopo(topo);
        }        

        IList<XYZ> GetPointsFromTopo(TopographySurface? elem)
        {
            // The null-conditional call covers a null surface and the next line covers a null
            // point list, so the result is never null.
            IList<XYZ>? points = elem?.GetPoints();
            if (points is null) points = new List<XYZ>();
            return points;
        }
        IList<XYZ> GetPointsFromStorage(TopographySurface elem, TopographyCoordinateSystem topographyCoordinateSystem)
        {
            // Stored points are also local, so the same validity guard as in GetFormPoints
            // applies.
            if (topographyCoordinateSystem.IsValid is false) return new List<XYZ>();

            var localPoints = _externalPointsStorage.GetLocalPoints(elem);
            var points = localPoints
                .Select(lp => topographyCoordinateSystem.TransformFromSystem(lp)).ToList();

            return points;
        }
           
    }
}
