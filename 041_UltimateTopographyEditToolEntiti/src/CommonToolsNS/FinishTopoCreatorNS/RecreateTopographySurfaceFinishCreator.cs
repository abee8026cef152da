/*
 * Builds a finished topography surface from a ReferenceGeometry inside a single Revit transaction
 * and stores the data derived from it. Create recalculates the sketch curves and returns
 * InvalidElementId without opening a transaction if the geometry is not valid. Otherwise it
 * attaches the failure preprocessor, starts the transaction and builds the surface, rolling back
 * when the result is InvalidElementId and committing otherwise. Once the surface exists, a
 * coordinate system is derived from it and passed to the injected storages along with the sketch
 * curves, the point differences and the creases. Initialise must run first because the private
 * methods read _doc and _uiApp from it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.TopographyBySketchCutterNS.TopographyCoordinateSystemDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.NotEditableTopographyCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CurvesStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.StoragesNS.TopographyCoordinateSystemStorageNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS
{
    internal class RecreateTopographySurfaceFinishCreator : ITopographyFinishTopoCreator
    {
        private readonly INotEditableTopographyCreator _notEditableTopographyCreator;
        private readonly ITopographyCoordinateSystemDefiner _topographyCoordinateSystemDefiner;
        private readonly ICurvesStorage _curvesStorage;
        private readonly IPointsComparer _pointsComparer;
        private readonly IExternalPointsStorage _externalPointsStorage;
        private readonly ITopographyCoordinateSystemStorage _topographyCoordinateSystemStorage;
        private readonly ITopoFailurePreProccesors _topoFailurePreProccesors;
        private readonly ICreaseInTopoElemStorage _creaseInTopoElemStorage;
        /// <summary>
        /// Set on every Create call rather than in the constructor, so a reused instance keeps the
        /// values from its latest call.
        /// </summary>
        private Document _doc;
        private UIApplication _uiApp;

        public RecreateTopographySurfaceFinishCreator(INotEditableTopographyCreator notEditableTopographyCreator,
            ITopographyCoordinateSystemDefiner topographyCoordinateSystemDefiner, ICurvesStorage curvesStorage,
            IPointsComparer pointsComparer, IExternalPointsStorage externalPointsStorage,
            ITopographyCoordinateSystemStorage topographyCoordinateSystemStorage,
            ITopoFailurePreProccesors topoFailurePreProccesors, ICreaseInTopoElemStorage creaseInTopoElemStorage)
        {
            _notEditableTopographyCreator = notEditableTopographyCreator;
            _topographyCoordinateSystemDefiner = topographyCoordinateSystemDefiner;
            _curvesStorage = curvesStorage;
            _pointsComparer = pointsComparer;
            _externalPointsStorage = externalPointsStorage;
            _topographyCoordinateSystemStorage = topographyCoordinateSystemStorage;
            _topoFailurePreProccesors = topoFailurePreProccesors;
            _creaseInTopoElemStorage = creaseInTopoElemStorage;
        }

        public ElementId Create(UIApplication uiApp, ReferenceGeometry referenceGeometry)
        {
            Initialise(uiApp);
            // Recalculated before IsValid so that validity is judged on the current sketch curves.
            referenceGeometry.ReCalculateSketchCurves();
            if (!referenceGeometry.IsValid())
            {
                return ElementId.InvalidElementId;
            }

            using Transaction trans = new(_doc);
            // The preprocessor is attached before Start, so it is already in place for everything
            // done inside this transaction.
            SetFailurePreProccesor(trans);
            trans.Start("CreateFinalTopo");
            ElementId res = CreateFinalTopo(referenceGeometry);
            // Rolling back on an invalid id discards anything the creation step added before it
            // gave up.
            if (res.Equals(ElementId.InvalidElementId))
            {
                trans.RollBack();
            }
            else
            {
                trans.Commit();
            }

            return res;
        }

        private void Initialise(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
            _uiApp = uiApp;
        }

        private ElementId CreateFinalTopo(ReferenceGeometry referenceGeometry)
        {
            // A null surface ends the work here, so nothing is saved to any storage for a failed
            // creation.
            TopographySurface? topo = CreateFinalTopoFromMeshAndSketchCurves(referenceGeometry);
            if (topo is null)
            {
                return ElementId.InvalidElementId;
            }

            // The coordinate system depends on the new surface, so it has to come after creation
            // and before every save that uses it.
            TopographyCoordinateSystem topographyCoordinateSystem = CreateCoordinateSystem(topo);
            SaveCurvesToStorage(topo, referenceGeometry.SketchCurves, topographyCoordinateSystem);
            SaveExternalPoints(topo, topographyCoordinateSystem, referenceGeometry);
            SaveCreases(topo, topographyCoordinateSystem, referenceGeometry);
            return topo.Id;
        }

        private void SaveCreases(TopographySurface topo, TopographyCoordinateSystem topographyCoordinateSystem,
            ReferenceGeometry referenceGeometry)
        {
            // Each crease is transformed into the surface's system, and OfType<Line> keeps only
            // the results that are lines. Any other curve type is left out of the stored creases.
            List<Line> resCreases = referenceGeometry.Creases
                .Select(topographyCoordinateSystem.TransformToSystem)
                .OfType<Line>()
                .ToList();
            _creaseInTopoElemStorage.Save(topo, resCreases);
        }

        private TopographyCoordinateSystem CreateCoordinateSystem(TopographySurface topo)
        {
            return _topographyCoordinateSystemDefiner.Get(topo);
        }

        private void SaveCurvesToStorage(TopographySurface makeNotEditable, IList<Curve> curves,
            TopographyCoordinateSystem topographyCoordinateSystem)
        {
            _curvesStorage.Save(makeNotEditable, curves, topographyCoordinateSystem);
        }

        private void SaveExternalPoints(TopographySurface topo, TopographyCoordinateSystem topographyCoordinateSystem,
            ReferenceGeometry referenceGeometry)
        {
            // GetMissed is called twice with its arguments swapped: topo points against reference
            // points, then reference points against topo points. The first result is passed on
            // both raw and transformed, and the second only transformed.
            IList<XYZ> missed = _pointsComparer.GetMissed(topo.GetPoints(), referenceGeometry.ReferenceSurfacePoints);
            List<XYZ> allMissed = _pointsComparer.GetMissed(referenceGeometry.ReferenceSurfacePoints, topo.GetPoints())
                .Select(topographyCoordinateSystem.TransformToSystem).ToList();
            List<XYZ> missedTransformed = missed.Select(topographyCoordinateSystem.TransformToSystem).ToList();
            // The coordinate system is stored on the surface next to the points that were
            // transformed with it.
            _topographyCoordinateSystemStorage.Save(topo, topographyCoordinateSystem);
            _externalPointsStorage.Set(topo, missed, missedTransformed, allMissed);
        }

        private TopographySurface? CreateFinalTopoFromMeshAndSketchCurves(ReferenceGeometry referenceGeometry)
        {
            // An empty Meshes collection yields null, which Create turns into InvalidElementId and
            // a rollback.
            if (referenceGeometry.Meshes.FirstOrDefault() is null)
            {
                return null;
            }

            // The whole ReferenceGeometry is handed over, so the creator reads whatever it needs
            // from it.
            return _notEditableTopographyCreator.ThrowSiteSubregion(_uiApp, referenceGeometry);
        }

        private void SetFailurePreProccesor(Transaction trans)
        {
            _topoFailurePreProccesors.Set(trans);
        }
    }
}
