/*
 * Produces a finished Revit Toposolid from a ReferenceGeometry, either by building a new element
 * or by editing the toposolid the geometry came from. Create reads the document and a version flag
 * into fields, and GetFinalToposolid then picks the path. If the initial element is not a
 * toposolid, a new one is created; otherwise the modify check decides between editing in place and
 * recalculating the geometry to build a new one. Both paths set type and properties, save points
 * and coordinate system, mark the element and bring creases in line. Curve edge conditions are
 * then set in a separate transaction group that is rolled back when the slab shape editor fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.FinishToposolidModifierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidCoordinateSystemAndPointsSaverNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidFinalPropertiesSetterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.LineComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS
{
    /// <summary>
    /// Collaborators are only held here; the per-call state is _doc and
    /// _isPluralAddingPointsAvailable, and every Create call overwrites both before any helper
    /// reads them.
    /// </summary>
    internal class TopoSolidFinishCreator : IToposolidFinishTopoCreator
    {
        private readonly IModifyOrCreateChecker _modifyOrCreateChecker;
        private readonly IReferenceToposolidCreator _referenceToposolidCreator;
        private readonly IFinishToposolidModifier _finishToposolidModifier;
        private readonly IToposolidMarkStorage _toposolidMarkStorage;
        private readonly IToposolidCoordinateSystemAndPointsSaver _toposolidCoordinateSystemAndPointsSaver;
        private readonly IToposolidFinalPropertiesSetter _toposolidFinalPropertiesSetter;
        private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
        private readonly IPointsAligner _pointsAligner;
        private readonly IDialogBoxesSupressor _dialogBoxesSupressor;
        private readonly IToposolidElementCreator _toposolidElementCreator;
        private readonly ICreaseInTopoElemStorage _creaseInTopoElemStorage;
        private readonly ILineComparer _lineComparer;
        private readonly ICurrentState _currentState;
        private readonly IConvexHullCreator _convexHullCreator;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        private readonly IVersionChecker _versionChecker;
        private readonly ITopoPointsFactory _topoPointsFactory;
        /// <summary>
        /// Null until the first Create call; every transaction, regeneration and element lookup
        /// below goes through it.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// When false, CheckForModify answers true without consulting the checker, so an existing
        /// toposolid is edited in place rather than recreated.
        /// </summary>
        private bool _isPluralAddingPointsAvailable;

        /// <summary>
        /// Only stores the injected references; nothing is validated or called here.
        /// </summary>
        public TopoSolidFinishCreator(IModifyOrCreateChecker modifyOrCreateChecker,
            IReferenceToposolidCreator referenceToposolidCreator,
            IFinishToposolidModifier finishToposolidModifier,
            IToposolidMarkStorage toposolidMarkStorage,
            IToposolidCoordinateSystemAndPointsSaver toposolidCoordinateSystemAndPointsSaver,
            IToposolidFinalPropertiesSetter toposolidFinalPropertiesSetter,
            IToposolidFailurePreProcessor toposolidFailurePreProcessor,
            IPointsAligner pointsAligner,
            IDialogBoxesSupressor dialogBoxesSupressor,
            IToposolidElementCreator toposolidElementCreator,
            ICreaseInTopoElemStorage creaseInTopoElemStorage,
            ILineComparer lineComparer,
            ICurrentState currentState,
            IConvexHullCreator convexHullCreator,
            IRTreeXYZComparer rTreeXyzComparer,
            IVersionChecker versionChecker,
            ITopoPointsFactory topoPointsFactory)
        {
            _modifyOrCreateChecker = modifyOrCreateChecker;
            _referenceToposolidCreator = referenceToposolidCreator;
            _finishToposolidModifier = finishToposolidModifier;
            _toposolidMarkStorage = toposolidMarkStorage;
            _toposolidCoordinateSystemAndPointsSaver = toposolidCoordinateSystemAndPointsSaver;
            _toposolidFinalPropertiesSetter = toposolidFinalPropertiesSetter;
            _toposolidFailurePreProcessor = toposolidFailurePreProcessor;
            _pointsAligner = pointsAligner;
            _dialogBoxesSupressor = dialogBoxesSupressor;
            _toposolidElementCreator = toposolidElementCreator;
            _creaseInTopoElemStorage = creaseInTopoElemStorage;
            _lineComparer = lineComparer;
            _currentState = currentState;
            _convexHullCreator = convexHullCreator;
            _rTreeXyzComparer = rTreeXyzComparer;
            _versionChecker = versionChecker;
            _topoPointsFactory = topoPointsFactory;
        }



        /// <summary>
        /// Returns ElementId.InvalidElementId when the chosen path yields null or an element whose
        /// IsValidObject is false, for example when the geometry fails IsValid or ModifyPoints
        /// reports failure.
        /// </summary>
        public ElementId Create(UIApplication uiApp, ReferenceGeometry referenceGeometry)
        {
            // Each call resets the document and version flag from the given application, so one
            // instance can serve calls on different documents. The dialog suppressor turned on
            // here is turned off by Finalise in every case.
            Initialise(uiApp);
            try
            {
                Toposolid toposolid = GetFinalToposolid(referenceGeometry);
                if (!IsElemValid(toposolid)) return ElementId.InvalidElementId;

                return toposolid.Id;
            }
            finally
            {
                Finalise();
            }
        }

        /// <summary>
        /// Counterpart of the Activate call in Initialise.
        /// </summary>
        private void Finalise()
        {
            _dialogBoxesSupressor.DisActivate();
        }

        #region Work with toposolid

        /// <summary>
        /// Callers must already have a started transaction:
        /// CreateNewWithoutSettingCurveEdgeConditions and SetFinalPropertiesWithTrans both call
        /// this between Start and Commit.
        /// </summary>
        private void SetFinalProperties(Toposolid toposolid, ReferenceGeometry referenceGeometry)
        {
            SetTypeAndProperties(toposolid);
            SavePointsAndCoordinateSystem(toposolid, referenceGeometry);
            MarkToposolid(toposolid);
        }



        private void MarkToposolid(Toposolid toposolid)
        {
            _toposolidMarkStorage.Mark(toposolid);
        }

        private void SavePointsAndCoordinateSystem(Toposolid toposolid, ReferenceGeometry referenceGeometry)
        {
            _toposolidCoordinateSystemAndPointsSaver.Save(toposolid, referenceGeometry);
        }

        private void SetTypeAndProperties(Toposolid toposolid)
        {
            _toposolidFinalPropertiesSetter.Set(toposolid);
        }

        /// <summary>
        /// The null check comes first because reading IsValidObject on a null reference would
        /// throw.
        /// </summary>
        private bool IsElemValid(Toposolid toposolid)
        {
            if (toposolid == null) return false;
            return toposolid.IsValidObject;
        }

        /// <summary>
        /// An initial element that is missing, deleted or of another category always leads to a
        /// fresh toposolid; only an existing toposolid goes through the modify-or-recreate
        /// decision.
        /// </summary>
        private Toposolid GetFinalToposolid(ReferenceGeometry referenceGeometry)
        {
            if (!IsElemTopoSolid(referenceGeometry.InitialElementId)) return CreateNew(referenceGeometry);

            return ModifyOrCreateNew(referenceGeometry);
        }

        /// <summary>
        /// Edge conditions are applied only after the creating transaction has committed, so a
        /// failure while setting them cannot undo the creation itself.
        /// </summary>
        private Toposolid CreateNew(ReferenceGeometry referenceGeometry)
        {
            var toposolid = CreateNewWithoutSettingCurveEdgeConditions(referenceGeometry);

            if (!IsElemValid(toposolid)) return null;

            SetCurveEdgeConditionsWithTransGroup(toposolid);

            return toposolid;
        }

        /// <summary>
        /// With modal failure handling forced, Assimilate merges the inner transaction into one
        /// undo step when it succeeds, and RollBack discards the edge conditions otherwise; the
        /// toposolid stays in the document either way.
        /// </summary>
        private void SetCurveEdgeConditionsWithTransGroup(Toposolid toposolid)
        {
            if (toposolid == null) return;

            using (var transGr = new TransactionGroup(_doc))
            {
                transGr.IsFailureHandlingForcedModal = true;
                transGr.Start("TransGr");

                if (SetCurveEdgeConditions(toposolid))
                    transGr.Assimilate();
                else transGr.RollBack();
            }
        }

        /// <summary>
        /// Returns true when the preprocessor recorded no slab shape editor failure during this
        /// transaction.
        /// </summary>
        private bool SetCurveEdgeConditions(Toposolid toposolid)
        {
            bool isSlabShapeEditorFailed;

            using (var trans = new Transaction(_doc))
            {
                // The preprocessor is attached before Start so it is in place for failures raised
                // while the transaction runs and commits.
                _toposolidFailurePreProcessor.Set(trans);
                trans.Start($"{MarkedToposolidSelectionFilter.ZennerenTab}.{MarkedToposolidSelectionFilter.ZennerenGroupName}");
                _toposolidFinalPropertiesSetter.SetCurveEdgeConditions(toposolid);
                trans.Commit();

                // Read only after Commit, once failure processing for the transaction has taken
                // place.
                isSlabShapeEditorFailed = _toposolidFailurePreProcessor.IsSlabShapeEditorFailed;
            }

            return !isSlabShapeEditorFailed;
        }

        /// <summary>
        /// Every creation step runs inside one transaction; if a step throws, the transaction is
        /// disposed without Commit and Revit rolls the whole creation back.
        /// </summary>
        private Toposolid CreateNewWithoutSettingCurveEdgeConditions(ReferenceGeometry referenceGeometry)
        {
            using (var trans = new Transaction(_doc))
            {
                SetFailurePreprocessor(trans);

                Toposolid toposolid = null;
                ITopoElement toposolidElement = null;

                    #region creation

                    trans.Start($"{MarkedToposolidSelectionFilter.ZennerenTab}.{MarkedToposolidSelectionFilter.ZennerenGroupName}");
                    toposolid = CreateTopoSolidFromLoopsAndPoints(referenceGeometry);
                    toposolidElement = _toposolidElementCreator.Create(_doc, toposolid, true);

                    // When the preprocessor has already flagged a slab shape editor failure, the
                    // corner points are raised onto the reference top faces before the final
                    // regeneration.
                    if (_toposolidFailurePreProcessor.IsSlabShapeEditorFailed)
                        ElevateCornerPoints(toposolidElement, referenceGeometry);

                    // Regenerates so the elevated points and new geometry are current before
                    // properties are set and creases inserted.
                    _doc.Regenerate();
                    SetFinalProperties(toposolid, referenceGeometry);
                    InsertCreases(toposolidElement, referenceGeometry);
                    trans.Commit();
                    #endregion

                return toposolid;
            }
        }

        private void InsertCreases(ITopoElement toposolidElement, ReferenceGeometry referenceGeometry)
        {
            toposolidElement.InsertLinesAsCreases(referenceGeometry.CreasesInsideSketch);
        }

        /// <summary>
        /// Does nothing when there are no top faces, no corner points, or no corner point that the
        /// aligner could place.
        /// </summary>
        private void ElevateCornerPoints(ITopoElement toposolidElement, ReferenceGeometry referenceGeometry)
        {
            if (!referenceGeometry.TopFaces.Any()) return;

            var cornerPoints = toposolidElement.GetCornerPoints(toposolidElement.GetPoints());
            if (!cornerPoints.Any()) return;

            // The aligner is expected to return one nullable elevation per corner point, in the
            // same order, since positions are used to pair them below.
            var elevations = _pointsAligner.Align(cornerPoints, referenceGeometry.TopFaces);


            // Pairs each elevation with its position and drops those without a value; for
            // elevations [5, null, 7] this keeps (5, 0) and (7, 2).
            var indexedFloats = elevations
                .Select((s, index) => (s, index))
                .Where(x => x.s.HasValue)
                .ToList();

            if (!indexedFloats.Any()) return;

            // Uses the kept positions to pick the matching corner points; in the example,
            // cornerPoints[0] and cornerPoints[2] become topo points.
            var indexedCornerPoints = indexedFloats.Select(s => cornerPoints[s.index])
                .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, true))
                .ToList();


            // Builds elevations in the same order as indexedCornerPoints, so the example sends 5
            // and 7 to the two points by position.
            var yy = indexedFloats.Select(s => elevations[s.index].Value).ToList();

            toposolidElement.ChangePointsElevation(indexedCornerPoints, yy);
        }

        /// <summary>
        /// Regenerates straight after creation so the new element's geometry exists before the
        /// element wrapper is built from it.
        /// </summary>
        private Toposolid CreateTopoSolidFromLoopsAndPoints(ReferenceGeometry referenceGeometry)
        {
            var toposolid = CreateTopoSolid(referenceGeometry);
            _doc.Regenerate();
            return toposolid;
        }

        private Toposolid CreateTopoSolid(ReferenceGeometry referenceGeometry)
        {
            return _referenceToposolidCreator.SmartCreate(_doc, referenceGeometry.AllPointsInsideSketch,
                referenceGeometry.SketchLoops);
        }

        private Toposolid ModifyOrCreateNew(ReferenceGeometry referenceGeometry)
        {
            if (!CheckForModify(referenceGeometry)) return CreateNewWithCheckForUnrepeatableOpenings(referenceGeometry);

            return Modify(referenceGeometry);
        }

        /// <summary>
        /// Sketch curves and derived data are recalculated before IsValid; an invalid result
        /// returns null, which Create turns into InvalidElementId.
        /// </summary>
        private Toposolid CreateNewWithCheckForUnrepeatableOpenings(ReferenceGeometry referenceGeometry)
        {
            referenceGeometry.ReCalculateSketchCurves();
            referenceGeometry.CalculateData();

            if (!referenceGeometry.IsValid()) return null;

            return CreateNew(referenceGeometry);
        }

        /// <summary>
        /// Edits go through the wrapper in order: sketch, then points, then creases. A failed point
        /// edit returns null before creases or properties are touched. The element is then fetched
        /// again by id so the final steps work on the document's current Toposolid.
        /// </summary>
        private Toposolid Modify(ReferenceGeometry referenceGeometry)
        {
            var toposolidElement = CreateTopoSolidElement(referenceGeometry);
            ModifySketch(toposolidElement, referenceGeometry);
            if (!ModifyPoints(toposolidElement, referenceGeometry)) return null;
            ModifyCreases(toposolidElement, referenceGeometry);
            var toposolidToReturn = _doc.GetElement(toposolidElement.Id) as Toposolid;
            return SetFinalPropertiesWithTrans(toposolidToReturn, referenceGeometry);
        }

        /// <summary>
        /// The first comparison's result is inserted and the second's deleted, with the argument
        /// order swapped. Creases are read again after insertion so the deletion compares against
        /// what the element now holds.
        /// </summary>
        private void ModifyCreases(ITopoElement toposolidElement, ReferenceGeometry referenceGeometry)
        {
            var initialGeometry = toposolidElement.GetCreasesAsLines();
            var currentGeometry = referenceGeometry.CreasesInsideSketch;
            var overRepeatingLines = _lineComparer.GetMissed(initialGeometry, currentGeometry);
            toposolidElement.InsertLinesAsCreases(overRepeatingLines);
            var newGeometry = toposolidElement.GetCreasesAsLines();
            var linesToDelete = _lineComparer.GetMissed(currentGeometry, newGeometry);
            toposolidElement.DeleteCreases(linesToDelete);
        }

        /// <summary>
        /// Properties are committed in their own transaction before edge conditions are attempted,
        /// so a later edge-condition rollback leaves the properties in place.
        /// </summary>
        private Toposolid SetFinalPropertiesWithTrans(Toposolid toposolid, ReferenceGeometry referenceGeometry)
        {
            using (var trans = new Transaction(_doc))
            {
                SetFailurePreprocessor(trans);
                trans.Start($"{MarkedToposolidSelectionFilter.ZennerenTab}.{MarkedToposolidSelectionFilter.ZennerenGroupName}");
                SetFinalProperties(toposolid, referenceGeometry);
                trans.Commit();
            }
            
            SetCurveEdgeConditionsWithTransGroup(toposolid);

            return toposolid;
        }

        /// <summary>
        /// If neither the reference points nor the sketch may have changed, there is nothing to
        /// edit and the method reports success.
        /// </summary>
        private bool ModifyPoints(ITopoElement topoSolidElement, ReferenceGeometry referenceGeometry)
        {
            if (!referenceGeometry.WereReferencePointsChanged && !referenceGeometry.WasSketchPossiblyChanged) return true;
            return _finishToposolidModifier.ModifyPoints(topoSolidElement, referenceGeometry);
        }

        /// <summary>
        /// An empty SketchCurves list falls back to an outline built from the convex hull of the
        /// reference surface points.
        /// </summary>
        private void ModifySketch(ITopoElement topoSolidElement, ReferenceGeometry referenceGeometry)
        {
            if (!referenceGeometry.WasSketchPossiblyChanged) return;

            var curvesToUse = referenceGeometry.SketchCurves;

            if (!curvesToUse.Any()) curvesToUse = CollectCurvesFromConvexHull(referenceGeometry.ReferenceSurfacePoints);

            topoSolidElement.ModifySketch(curvesToUse);
        }

        /// <summary>
        /// The hull points are flattened to elevation 0 and passed with 5 to the comparer's
        /// InitialiseAndDistinct before being joined into a loop.
        /// </summary>
        private IList<Curve> CollectCurvesFromConvexHull(IList<XYZ> points)
        {
            var hullPoints = _convexHullCreator.Get(_doc, points);

            var list = hullPoints.Select(s => s.SetElevation(0)).ToList();

            var pointsToUse = _rTreeXyzComparer.InitialiseAndDistinct(list, 5);

            return CreateLinesFromPoints(pointsToUse);
        }

        /// <summary>
        /// Builds a closed loop in which each point links to the next and the last links back to
        /// the first. With three points the lines run 0-1, 1-2 and 2-0; empty input gives an empty
        /// list.
        /// </summary>
        private IList<Curve> CreateLinesFromPoints(IList<XYZ> points)
        {
            var curvesToReturn = new List<Curve>();

            for (var i = 0; i < points.Count; i++)
            {
                var secondIndex = i == points.Count - 1 ? 0 : i + 1;
                var line = Line.CreateBound(points[i], points[secondIndex]);
                curvesToReturn.Add(line);
            }

            return curvesToReturn;
        }

        /// <summary>
        /// The id was already confirmed to refer to a Toposolid by IsElemTopoSolid before this path
        /// is taken.
        /// </summary>
        private ITopoElement CreateTopoSolidElement(ReferenceGeometry referenceGeometry)
        {
            Toposolid initTopoSolid = _doc.GetElement(referenceGeometry.InitialElementId) as Toposolid;

            return _toposolidElementCreator.Create(_doc, initTopoSolid, true);
        }

        #endregion

        #region helpers

        /// <summary>
        /// Returns true, meaning edit in place, without consulting the checker when plural point
        /// adding is unavailable or the creation type is RecreateOneFromPolyline. Otherwise the
        /// checker runs inside a transaction that is committed, so any document changes it makes
        /// remain.
        /// </summary>
        private bool CheckForModify(ReferenceGeometry referenceGeometry)
        {
            if (!_isPluralAddingPointsAvailable) return true;
            if (_currentState.FinishCreationType.Equals(FinishCreationType.RecreateOneFromPolyline)) return true;
            
            using (var trans = new Transaction(_doc))
            {
                SetFailurePreprocessor(trans);
                trans.Start($"{MarkedToposolidSelectionFilter.ZennerenTab}.{MarkedToposolidSelectionFilter.ZennerenGroupName}");
                var b = _modifyOrCreateChecker.IsModify(_doc, referenceGeometry);
                trans.Commit();

                return b;
            }
        }

        /// <summary>
        /// Returns false for an invalid id, a missing or no longer valid element, or an element of
        /// any other type.
        /// </summary>
        private bool IsElemTopoSolid(ElementId initialElementId)
        {
            if (initialElementId.Equals(ElementId.InvalidElementId)) return false;

            var element = _doc.GetElement(initialElementId);
            if (element == null || !element.IsValidObject) return false;

            return element is Toposolid;
        }

        /// <summary>
        /// The document comes from the active UI document; the version flag is refreshed on each
        /// call, and the suppressor turned on here stays active until Finalise.
        /// </summary>
        private void Initialise(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
            _isPluralAddingPointsAvailable = _versionChecker.IsPluralAddingPointsAvailable();
            _dialogBoxesSupressor.Activate();
        }

        /// <summary>
        /// Must be called before the transaction starts, which every caller here does.
        /// </summary>
        private void SetFailurePreprocessor(Transaction trans)
        {
            _toposolidFailurePreProcessor.Set(trans);
        }

        #endregion

    }
}
