/*
 * Replaces a topography surface with a not-editable copy built from sketch curves, then records
 * the curves, the surface's coordinate system and point differences in storages. Modify takes the
 * document from the given surface, then CutByCurves creates the copy, regenerates, derives the
 * coordinate system, saves the curves and deletes the original, all in one transaction. After the
 * commit, SaveExternalPoints compares the new surface's points with the reference points in both
 * directions and stores them with their coordinate-system copies. GetExternalPoints separately
 * finds collected topo points lying outside the curve contour, keeping their elevations.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS.TopographyCoordinateSystemDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.NotEditableTopographyCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.UserMessageStorageNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS
{
    internal class TopographyBySketchCutter : ITopographyBySketchCutter
    {
        private readonly INotEditableTopographyCreator _notEditableTopographyCreator;
        private readonly ICurvesStorage _curvesStorage;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly ITopographyCoordinateSystemDefiner _topographyCoordinateSystemDefiner;
        private readonly IIsPointInsideDefiner _isPointInsideDefiner;
        private readonly IExternalPointsStorage _externalPointsStorage;
        private readonly ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;
        private readonly IPointsComparer _pointsComparer;
        /// <summary>
        /// Set only by Initialise at the start of each Modify call; CutByCurves reads it to open
        /// its transaction and to regenerate and delete elements.
        /// </summary>
        private Document _doc;

        public TopographyBySketchCutter(INotEditableTopographyCreator notEditableTopographyCreator,
            ICurvesStorage curvesStorage, ITopoPointsCollector topoPointsCollector,
            ITopographyCoordinateSystemDefiner topographyCoordinateSystemDefiner,
            IIsPointInsideDefiner isPointInsideDefiner, IExternalPointsStorage externalPointsStorage,
            ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage,
            IPointsComparer pointsComparer)
        {
            _notEditableTopographyCreator = notEditableTopographyCreator;
            _curvesStorage = curvesStorage;
            _topoPointsCollector = topoPointsCollector;
            _topographyCoordinateSystemDefiner = topographyCoordinateSystemDefiner;
            _isPointInsideDefiner = isPointInsideDefiner;
            _externalPointsStorage = externalPointsStorage;
            _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
            _pointsComparer = pointsComparer;
        }

        /// <summary>
        /// Returns the id of the new surface; after this call the element passed as topo has been
        /// deleted.
        /// </summary>
        public ElementId Modify(UIApplication uiApp, TopographySurface topo, IList<Curve> sketchCurves,
            ReferenceGeometry referenceGeometry)
        {
            // Must run first, because CutByCurves builds its transaction on _doc.
            Initialise(topo);
            
            return CutByCurves(uiApp, topo, sketchCurves, referenceGeometry);
        }

        private ElementId CutByCurves(UIApplication uiApplication, TopographySurface topo, IList<Curve> curves, ReferenceGeometry referenceGeometry)
        {
            // The using declaration disposes the transaction at method end, so a failure before
            // Commit leaves the creation and deletion uncommitted.
            using var _ = new Transaction(_doc);
            _.Start(UserMessageStorage.Get(UserMessageStorage.TaskDialogs.TransactionNameFinishTopoCutting));

            var makeNotEditable = _notEditableTopographyCreator.MakeNotEditable(uiApplication, topo, curves);
            
            // Regenerates so the new surface's geometry is current before its coordinate system is
            // derived from it.
            _doc.Regenerate();

            TopographyCoordinateSystem topographyCoordinateSystem = _topographyCoordinateSystemDefiner.Get(makeNotEditable);
            SaveCurvesToStorage(makeNotEditable, curves, topographyCoordinateSystem);

            // The original is deleted only after the copy exists and the curves are saved, so both
            // changes land in one committed transaction.
            _doc.Delete(topo.Id);
            _.Commit();

            ElementId topoId = makeNotEditable.Id;

            // Runs after the commit, using the new surface and the coordinate system computed
            // inside the transaction.
            SaveExternalPoints(makeNotEditable, topographyCoordinateSystem, referenceGeometry);

            return topoId;
        }

        private void SaveCurvesToStorage(TopographySurface makeNotEditable, IList<Curve> curves,
            TopographyCoordinateSystem topographyCoordinateSystem)
        {
            _curvesStorage.Save(makeNotEditable, curves, topographyCoordinateSystem);
        }

        private void SaveExternalPoints(TopographySurface topo, TopographyCoordinateSystem topographyCoordinateSystem, 
            ReferenceGeometry referenceGeometry)
        {
            // The first call passes the new surface's points before the reference points. These
            // missed points are kept both raw and transformed into the surface's coordinate
            // system.
            IList<XYZ> missedPoints = _pointsComparer.GetMissed(topo.GetPoints(), referenceGeometry.ReferenceSurfacePoints);
            List<XYZ> missedPointsTransformed = missedPoints.Select(topographyCoordinateSystem.TransformToSystem).ToList();
            // The same comparison with the arguments swapped. Only the transformed form of this
            // result is stored.
            List<XYZ> oldPointsInSystem = _pointsComparer.GetMissed(referenceGeometry.ReferenceSurfacePoints, topo.GetPoints())
                .Select(topographyCoordinateSystem.TransformToSystem)
                .ToList();
              
            _topographyCoordinateSystemStorage.Save(topo, topographyCoordinateSystem);
            _externalPointsStorage.Set(topo, missedPoints, missedPointsTransformed, oldPointsInSystem);
        }

        /// <summary> Определить точки, которые не попадают в контур и на ребра. </summary>
        private IList<XYZ> GetExternalPoints(IList<Curve> curves)
        {
            // Curves are flattened and null entries are dropped before the inside test.
            IList<Curve> flatCurves = GeomUtils.FlatCurves(curves);
            List<Curve> allCurve = flatCurves.Where(x => x != null).ToList();
            IList<ITopoPoint> allTopoPoints = _topoPointsCollector.GetAllPoints();
            List<XYZ> allPoints = allTopoPoints.Select(s => s.XYZPoint).ToList();
            // Maps each point at elevation 0 back to its original point. For example, (3,4,10)
            // becomes the key (3,4,0), so the 2D test can run while the elevation is restored
            // later.
            var dict = allPoints.ToDictionary(x => GeomUtils.SetElevation(x, 0), x => x);
            List<XYZ> allPointsFlat = dict.Select(s => s.Key).ToList();
            IList<XYZ> innerPointsFlat = _isPointInsideDefiner.GetPointsInsideOrOnBorder(allPointsFlat, allCurve);
            // Flat points found inside or on the border are removed. Each remaining key is looked
            // up to return the original 3D point, so an outside (3,4,0) comes back as (3,4,10).
            return allPointsFlat.Except(innerPointsFlat).Select(s => dict[s]).ToList();
        }

        private void Initialise(TopographySurface topo)
        {
            _doc = topo.Document;
        }
    }
}
