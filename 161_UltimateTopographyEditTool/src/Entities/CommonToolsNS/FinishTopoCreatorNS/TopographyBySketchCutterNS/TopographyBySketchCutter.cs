/*
 * Replaces a topography surface with one built from sketch curves by another component, then
 * records data about the new surface in several storages. Modify takes the document from the given
 * surface and then runs the cut, so _doc must be set before any transaction starts. Inside one
 * transaction the original is deleted, the replacement is made, its coordinate system is found and
 * the point differences against the reference geometry are stored. The curves are saved only after
 * commit, and the returned id is that of the replacement surface.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS.TopographyCoordinateSystemDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.NotEditableTopographyCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS
{
    class TopographyBySketchCutter : ITopographyBySketchCutter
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
        /// Document of the surface last passed to Modify. Initialise sets it, and it is then used
        /// to open the transaction, delete the original and regenerate.
        /// </summary>
        private Document _doc;
        public TopographyBySketchCutter(INotEditableTopographyCreator notEditableTopographyCreator, ICurvesStorage curvesStorage, ITopoPointsCollector topoPointsCollector, ITopographyCoordinateSystemDefiner topographyCoordinateSystemDefiner, IIsPointInsideDefiner isPointInsideDefiner, IExternalPointsStorage externalPointsStorage, ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage, IPointsComparer pointsComparer)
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

        public ElementId Modify(UIApplication uiApp, TopographySurface topo, IList<Curve> sketchCurves, ReferenceGeometry referenceGeometry)
        {
            Initialise(topo);
            return CutByCurves(uiApp, topo, sketchCurves, referenceGeometry);
        }

        /// <summary>
        /// Deletion, creation and point saving share one transaction, so if an exception occurs
        /// before Commit, disposing the transaction undoes all three together.
        /// </summary>
        private ElementId CutByCurves(UIApplication uiApplication, TopographySurface topo, IList<Curve> curves, ReferenceGeometry referenceGeometry)
        {
            using (var tr = new Transaction(_doc))
            {
                tr.Start("Топоповерхность");
                // The original is deleted before the creator is called, and the creator still
                // receives it together with the curves.
                _doc.Delete(topo.Id);

                var finishing = _notEditableTopographyCreator.MakeNotEditable(uiApplication, topo, curves);

                // The coordinate system comes from the replacement surface and is reused for both
                // storages below, so every stored transformed point shares one frame.
                var topographyCoordinateSystem = _topographyCoordinateSystemDefiner.Get(finishing);

                SaveExternalPoints(finishing, topographyCoordinateSystem, referenceGeometry);

                _doc.Regenerate();

                tr.Commit();
                
                // Runs after Commit and outside the transaction, so curves are stored only once
                // the replacement surface has been committed.
                SaveCurvesToStorage(finishing, curves, topographyCoordinateSystem);
                return finishing.Id;
            }
        }

        private void SaveCurvesToStorage(TopographySurface makeNotEditable, IList<Curve> curves, TopographyCoordinateSystem topographyCoordinateSystem)
        {
            _curvesStorage.Save(makeNotEditable, curves, topographyCoordinateSystem);
        }

        private void SaveExternalPoints(TopographySurface topo, TopographyCoordinateSystem topographyCoordinateSystem, ReferenceGeometry referenceGeometry)
        {
            // Holds the points of the new surface that GetMissed returns when they are compared
            // with the reference surface points. They are stored both untransformed and
            // transformed.
            IList<XYZ> externalPoints = _pointsComparer.GetMissed(topo.GetPoints(), referenceGeometry.ReferenceSurfacePoints);
            // The coordinate system is stored for the surface before the point sets are stored.
            _topographyCoordinateSystemStorage.Save(topo, topographyCoordinateSystem);
            var externalPointsTransformed = externalPoints.Select(topographyCoordinateSystem.TransformToSystem).ToList();
            // Runs the same comparison with the arguments swapped, checking reference points
            // against the new surface. Only the transformed form of this set is stored.
            var referanceSurfacePointsTransformed = _pointsComparer
                .GetMissed(referenceGeometry.ReferenceSurfacePoints, topo.GetPoints())
                .Select(topographyCoordinateSystem.TransformToSystem)
                .ToList();
            _externalPointsStorage.Set(topo, externalPoints, externalPointsTransformed, referanceSurfacePointsTransformed);
        }

        /// <summary>
        /// Returns topography points that lie outside the flattened sketch, judged in plan: each
        /// point is dropped to elevation 0 before the inside test.
        /// </summary>
        private IList<XYZ> GetExternalPoints(IList<Curve> curves)
        {
            var curvesFlat = GeomUtils.FlatCurves(curves);
            // Entries from FlatCurves can be null, so they are removed and the inside test
            // receives only real curves.
            var curvesFlatWithoutNull = curvesFlat.Where(x => x != null).ToList();
            var alltopoPoints = _topoPointsCollector.GetAllPoints();
            var allTopoPointsFlat = alltopoPoints.Select(s => s.XYZPoint).ToList();
            // Maps each flattened point to itself, so the lookup below returns the zero-elevation
            // point, not the original one. ToDictionary throws on a duplicate key, so two points
            // that compare equal after flattening stop the method.
            var allTopoPointsFlatOnZero = allTopoPointsFlat.Select(x => x.SetElevation(0.0))
                .ToDictionary(x => x, x => x);
            var pts = allTopoPointsFlatOnZero.Select(s => s.Key).ToList();
            var insideOrOnBorder = _isPointInsideDefiner.GetPointsInsideOrOnBorder(pts, curvesFlatWithoutNull);
            // Except is a set difference and yields each remaining point once. For example, five
            // points with two inside or on the border leave three, all at elevation 0.
            var outside = pts.Except(insideOrOnBorder).Select(s => allTopoPointsFlatOnZero[s]);
            return outside.ToList();
        }

        /// <summary>
        /// Must run before CutByCurves, because _doc stays null until it is set here.
        /// </summary>
        private void Initialise(TopographySurface topo)
        {
            _doc = topo.Document;
        }
    }
}
