/*
 * Produces a Revit toposolid from a ReferenceGeometry, either by building a new one or by editing
 * an existing one in place. Create first captures the active document, turns on a dialog
 * suppressor and reads a version flag. GetFinalToposolid then branches. If the initial element is
 * not a live toposolid, a new one is built from sketch loops and points, creases are inserted,
 * corner points are lifted to the top faces, properties are set, and curve edge conditions are
 * applied last. Otherwise CheckForModify chooses between editing the existing element's sketch,
 * points and creases, or recalculating the geometry and creating anew. One injected failure
 * preprocessor is attached to the transactions, and its IsSlabShapeEditorFailed flag, read after a
 * commit, decides whether work continues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.FinishToposolidModifierNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ModifyOrCreateCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidCoordinateSystemAndPointsSaverNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS.ToposolidFinalPropertiesSetterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.LineComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS.TopoPointsFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VersionCheckerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainSelectionProviderNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS.PointsAlignerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorNS;

/// <summary>
/// Coordinates the injected helpers and holds only per-call state: the document and the version
/// flag captured at the start of Create, which every private method relies on.
/// </summary>
internal class TopoSolidFinishCreator : IToposolidFinishTopoCreator, IFinishTopoCreator
{
    private readonly ICreaseInTopoElemStorage _creaseInTopoElemStorage;
    private readonly IConvexHullCreator _convexHullCreator;
    private readonly ICurrentState _currentState;
    private readonly IDialogBoxesSupressor _dialogBoxesSupressor;
    private readonly IRTreeXYZComparer _rTreeXyzComparer;
    private readonly IFinishToposolidModifier _finishToposolidModifier;
    private readonly ILineComparer _lineComparer;
    private readonly IModifyOrCreateChecker _modifyOrCreateChecker;
    private readonly IToposolidCoordinateSystemAndPointsSaver _toposolidCoordinateSystemAndPointsSaver;
    private readonly IToposolidFinalPropertiesSetter _toposolidFinalPropertiesSetter;
    private readonly IReferenceToposolidCreator _referenceToposolidCreator;
    private readonly IPointsAligner _pointsAligner;
    /// <summary>
    /// Wraps a Toposolid in an ITopoElement, through which creases, points and the sketch are read
    /// and edited.
    /// </summary>
    private readonly IToposolidElementCreator _toposolidElementCreator;
    private readonly IToposolidMarkStorage _toposolidMarkStorage;
    private readonly IVersionChecker _versionChecker;
    private readonly ITopoPointsFactory _topoPointsFactory;
    /// <summary>
    /// Shared by the transactions below; its IsSlabShapeEditorFailed flag is what the create and
    /// edge-condition steps test after committing.
    /// </summary>
    private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;

    /// <summary>
    /// Set on every Create call; when true, CheckForModify returns true without consulting the
    /// current state or the checker, so an existing toposolid is always edited.
    /// </summary>
    private bool _isPluralAddingPointsAvailable;
    /// <summary>
    /// Active document captured by Initialise; all transactions, regenerations and element lookups
    /// use it.
    /// </summary>
    private Document _doc;


    /// <summary>
    /// The constructor only stores collaborators; no document is known until Create runs.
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
        _pointsAligner = pointsAligner;
        _referenceToposolidCreator = referenceToposolidCreator;
        _finishToposolidModifier = finishToposolidModifier;
        _toposolidMarkStorage = toposolidMarkStorage;
        _toposolidCoordinateSystemAndPointsSaver = toposolidCoordinateSystemAndPointsSaver;
        _toposolidFinalPropertiesSetter = toposolidFinalPropertiesSetter;
        _toposolidFailurePreProcessor = toposolidFailurePreProcessor;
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
    /// Entry point. Returns the id of the created or modified toposolid, or InvalidElementId when
    /// no usable element results; Finalise runs in every case, so the dialog suppressor is always
    /// switched off.
    /// </summary>
    public ElementId Create(UIApplication uiApp, ReferenceGeometry referenceGeometry)
    {
        // Must come before GetFinalToposolid, since every later step reads _doc; the suppressor
        // turned on here is turned off again in Finalise.
        Initialise(uiApp);

        try
        {
            Toposolid toposolid = GetFinalToposolid(referenceGeometry);

            // GetFinalToposolid returns null when creation reports a failure, when recalculated
            // geometry is invalid, or when point modification fails; IsValidObject also rejects an
            // element that is no longer valid.
            bool isElemValid = IsElemValid(toposolid);
            if (!isElemValid)
                return ElementId.InvalidElementId;

            return toposolid.Id;
        }
        finally
        {
            Finalise();
        }
    }

    private void Finalise()
    {
        _dialogBoxesSupressor.DisActivate();
    }

    /// <summary>
    /// Called inside an already started transaction on both paths; type and properties come first,
    /// then the saved points and coordinate system, then the mark.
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
    /// Null gives false; otherwise the result is Revit's own IsValidObject flag.
    /// </summary>
    private bool IsElemValid(Toposolid toposolid)
    {
        if (toposolid == null)
            return false;

        return toposolid.IsValidObject;
    }

    /// <summary>
    /// An invalid id, a missing element or any non-toposolid element always leads to a fresh
    /// creation; only an existing toposolid reaches the modify-or-create decision.
    /// </summary>
    private Toposolid GetFinalToposolid(ReferenceGeometry referenceGeometry)
    {
        bool isElemToposolid = IsElemTopoSolid(referenceGeometry.InitialElementId);
        if (!isElemToposolid)
            return CreateNew(referenceGeometry);

        return ModifyOrCreateNew(referenceGeometry);
    }

    /// <summary>
    /// Returns null when the creation transaction reported a failure; edge conditions are applied
    /// only after every other step has committed.
    /// </summary>
    private Toposolid CreateNew(ReferenceGeometry referenceGeometry)
    {
        Toposolid topoSolid = CreateNewWithoutSettingCurveEdgeConditions(referenceGeometry);

        bool isElemValid = IsElemValid(topoSolid);
        if (!isElemValid)
            return null;

        SetCurveEdgeConditionsWithTransGroup(topoSolid);

        return topoSolid;
    }

    /// <summary>
    /// The group lets a failed edge-condition change be undone as a unit: on success Assimilate
    /// merges it into one undo entry, and on failure RollBack discards the committed inner
    /// transaction. Failure handling for the group is set non-modal.
    /// </summary>
    private void SetCurveEdgeConditionsWithTransGroup(Toposolid toposolid)
    {
        if (toposolid == null)
            return;

        using (TransactionGroup transGroup = new TransactionGroup(_doc))
        {
            transGroup.IsFailureHandlingForcedModal = false;
            transGroup.Start("SetCurveEdgeConditions");

            bool isSuccessful = SetCurveEdgeConditions(toposolid);

            if (isSuccessful)
            {
                transGroup.Assimilate();
                return;
            }

            transGroup.RollBack();
        }
    }

    /// <summary>
    /// The preprocessor is attached before Start so that it sees failures raised during Commit; the
    /// inner transaction commits even when the slab shape editor fails, and the returned flag tells
    /// the group to roll back.
    /// </summary>
    private bool SetCurveEdgeConditions(Toposolid toposolid)
    {
        using (Transaction trans = new Transaction(_doc))
        {
            _toposolidFailurePreProcessor.Set(trans);

            trans.Start("SetCurveEdgeConditions");
            _toposolidFinalPropertiesSetter.SetCurveEdgeConditions(toposolid);
            trans.Commit();

            bool isSuccessful = !_toposolidFailurePreProcessor.IsSlabShapeEditorFailed;

            return isSuccessful;
        }
    }

    /// <summary>
    /// Runs create, creases, corner elevation and final properties as separate commits on one
    /// Transaction object, each finishing before the next begins. The preprocessor is attached
    /// once, and only the first commit's failure flag is tested here.
    /// </summary>
    private Toposolid CreateNewWithoutSettingCurveEdgeConditions(ReferenceGeometry referenceGeometry)
    {
        using (Transaction trans = new Transaction(_doc))
        {
            Toposolid toposolid;

            SetFailurePreprocessor(trans);

            trans.Start("Create topoSolid");
            toposolid = CreateTopoSolidFromLoopsAndPoints(referenceGeometry);
            trans.Commit();

            // Read after Commit because the preprocessor records the failure while the commit is
            // being processed; on a reported failure no further edits are made.
            bool isFailureOccured = _toposolidFailurePreProcessor.IsSlabShapeEditorFailed;
            if (isFailureOccured)
                return null;

            // Regenerates so the new element's geometry is current before it is wrapped and its
            // points are read.
            _doc.Regenerate();
            ITopoElement toposolidElement = _toposolidElementCreator.Create(_doc, toposolid, false);

            trans.Start("Create creases");
            InsertCreases(toposolidElement, referenceGeometry);
            trans.Commit();

            trans.Start("Elevate points");
            ElevateCornerPoints(toposolidElement, referenceGeometry);
            trans.Commit();

            // Runs in its own transaction on the same Transaction object, as on the modify path.
            trans.Start("SetFinalProperties");
            SetFinalProperties(toposolid, referenceGeometry);
            trans.Commit();

            return toposolid;
        }
    }

    private void InsertCreases(ITopoElement toposolidElement, ReferenceGeometry referenceGeometry)
    {
        toposolidElement.InsertLinesAsCreases(referenceGeometry.CreasesInsideSketch);
    }


    /// <summary>
    /// Only corner points are changed, and only those for which the aligner returns a value; the
    /// rest keep their elevation. The indices map back into cornerPoints, so Align is expected to
    /// return one entry per corner point in the same order. It returns early when there are no top
    /// faces, no corners, or only null results.
    /// </summary>
    private void ElevateCornerPoints(ITopoElement toposolidElement, ReferenceGeometry referenceGeometry)
    {
        bool isAnyTopFace = referenceGeometry.TopFaces.Any();
        if (!isAnyTopFace)
            return;

        IList<XYZ> cornerPoints = toposolidElement.GetCornerPoints(toposolidElement.GetPoints());
        bool isAnyCornerPoints = cornerPoints.Any();
        if (!isAnyCornerPoints)
            return;

        IList<double?> elevations = _pointsAligner.Align(cornerPoints, referenceGeometry.TopFaces);

        // Pairs each elevation with its position before filtering, so kept entries still point at
        // the right corner. Example: elevations [5.0, null, 3.2] keep (5.0, 0) and (3.2, 2), so
        // corners 0 and 2 move to 5.0 and 3.2.
        List<(double? s, int index)> pointIndexes = elevations
            .Select((s, index) => (s, index))
            .Where(x => x.s != null)
            .ToList();

        bool isAnyPointIndex = pointIndexes.Any();
        if (!isAnyPointIndex)
            return;

        List<ITopoPoint> pointsToChange = pointIndexes
            .Select(s => cornerPoints[s.index])
            .Select(s => _topoPointsFactory.GetTopoPoint(_doc, s, false))
            .ToList();

        // Only non-null entries survive the filter, so Value always has a value here, and the list
        // lines up one-to-one with pointsToChange.
        List<double> finalElevations = pointIndexes.Select(s => elevations[s.index].Value).ToList();

        toposolidElement.ChangePointsElevation(pointsToChange, finalElevations);
    }

    /// <summary>
    /// Regenerates inside the open transaction so the returned element's geometry is current before
    /// the commit.
    /// </summary>
    private Toposolid CreateTopoSolidFromLoopsAndPoints(ReferenceGeometry referenceGeometry)
    {
        Toposolid toposolid = CreateTopoSolid(referenceGeometry);
        _doc.Regenerate();
        return toposolid;
    }

    private Toposolid CreateTopoSolid(ReferenceGeometry referenceGeometry)
    {
        return _referenceToposolidCreator.SmartCreate(_doc, referenceGeometry.AllPointsInsideSketch,
            referenceGeometry.SketchLoops);
    }

    /// <summary>
    /// Editing keeps the existing element; the other branch builds a new one from recalculated
    /// geometry.
    /// </summary>
    private Toposolid ModifyOrCreateNew(ReferenceGeometry referenceGeometry)
    {
        bool isModify = CheckForModify(referenceGeometry);

        if (!isModify)
            return CreateNewWithCheckForUnrepeatableOpenings(referenceGeometry);

        return Modify(referenceGeometry);
    }

    /// <summary>
    /// The existing element is not edited here. Sketch curves and derived data are recomputed
    /// first, and nothing is created (null) when IsValid fails.
    /// </summary>
    private Toposolid CreateNewWithCheckForUnrepeatableOpenings(ReferenceGeometry referenceGeometry)
    {
        referenceGeometry.ReCalculateSketchCurves();
        referenceGeometry.CalculateData();

        bool isValid = referenceGeometry.IsValid();
        if (!isValid)
            return null;

        return CreateNew(referenceGeometry);
    }

    /// <summary>
    /// The order is sketch, then points, then creases, then final properties. If ModifyPoints
    /// fails, null is returned and creases and properties are left untouched, though any sketch
    /// change has already been applied. The element is fetched again by id afterwards so that
    /// properties are set on the document's current object.
    /// </summary>
    private Toposolid Modify(ReferenceGeometry referenceGeometry)
    {
        ITopoElement toposolidElement = CreateTopoSolidElement(referenceGeometry);

        ModifySketch(toposolidElement, referenceGeometry);

        bool isPointsModified = ModifyPoints(toposolidElement, referenceGeometry);
        if (!isPointsModified)
            return null;

        ModifyCreases(toposolidElement, referenceGeometry);

        Toposolid toposolid = _doc.GetElement(toposolidElement.Id) as Toposolid;

        return SetFinalPropertiesWithTrans(toposolid, referenceGeometry);
    }

    /// <summary>
    /// Two-pass diff, where GetMissed returns items of its second list that are absent from the
    /// first. First, sketch creases not yet on the element are inserted. Then the element's creases
    /// are read again after insertion, and those not in the sketch are deleted, so deletion
    /// compares against the current set.
    /// </summary>
    private void ModifyCreases(ITopoElement toposolidElement, ReferenceGeometry referenceGeometry)
    {
        IList<Line> creasesOnDocument = toposolidElement.GetCreasesAsLines();
        IList<Line> creasesInsideSketch = referenceGeometry.CreasesInsideSketch;

        IList<Line> creasesToInsert = _lineComparer.GetMissed(creasesOnDocument, creasesInsideSketch);
        toposolidElement.InsertLinesAsCreases(creasesToInsert);

        IList<Line> creasesOnDocumentAfterInsert = toposolidElement.GetCreasesAsLines();
        IList<Line> creasesToDelete = _lineComparer.GetMissed(creasesInsideSketch, creasesOnDocumentAfterInsert);
        toposolidElement.DeleteCreases(creasesToDelete);
    }

    /// <summary>
    /// The failure flag is not checked after this commit. Edge conditions follow in their own
    /// group, so a failure there rolls back only that group and leaves the final properties
    /// committed.
    /// </summary>
    private Toposolid SetFinalPropertiesWithTrans(Toposolid toposolid, ReferenceGeometry referenceGeometry)
    {
        using (Transaction trans = new Transaction(_doc))
        {
            SetFailurePreprocessor(trans);

            trans.Start("SetFinalProperties");
            SetFinalProperties(toposolid, referenceGeometry);
            trans.Commit();
        }

        SetCurveEdgeConditionsWithTransGroup(toposolid);

        return toposolid;
    }


    /// <summary>
    /// A possible sketch change also triggers point modification; when neither flag is set, nothing
    /// is modified and true is returned so Modify continues.
    /// </summary>
    private bool ModifyPoints(ITopoElement topoSolidElement, ReferenceGeometry referenceGeometry)
    {
        if (!referenceGeometry.WereReferencePointsChanged && !referenceGeometry.WasSketchPossiblyChanged)
            return true;

        return _finishToposolidModifier.ModifyPoints(topoSolidElement, referenceGeometry);
    }

    /// <summary>
    /// When the sketch may have changed but has no curves, the outline is built from the reference
    /// surface points instead.
    /// </summary>
    private void ModifySketch(ITopoElement topoSolidElement, ReferenceGeometry referenceGeometry)
    {
        if (!referenceGeometry.WasSketchPossiblyChanged)
            return;

        IList<Curve> sketchCurves = referenceGeometry.SketchCurves;

        bool isAnySketch = sketchCurves.Any();
        if (!isAnySketch)
        {
            IList<XYZ> convexHull = referenceGeometry.ReferenceSurfacePoints;
            sketchCurves = CollectCurvesFromConvexHull(convexHull);
        }

        topoSolidElement.ModifySketch(sketchCurves);
    }

    /// <summary>
    /// Takes the convex hull of the points, flattens it to elevation 0, and drops near-duplicates
    /// within TopoEps using the r-tree comparer. The remaining points are then joined into a closed
    /// loop.
    /// </summary>
    private IList<Curve> CollectCurvesFromConvexHull(IList<XYZ> points)
    {
        IList<XYZ> outlinePoints = _convexHullCreator.Get(_doc, points);

        List<XYZ> outlinePointsFlat = outlinePoints
            .Select(s => GeomUtils.SetElevation(s, 0))
            .ToList();

        IList<XYZ> outlinePointsDistincted =
            _rTreeXyzComparer.InitialiseAndDistinct(outlinePointsFlat, GlobalConstantsNS.GlobalConstants.TopoEps, true);

        return CreateLinesFromPoints(outlinePointsDistincted);
    }

    /// <summary>
    /// Produces one segment per point, so the loop is closed. Example: four points give 0-1, 1-2,
    /// 2-3 and 3-0; an empty list gives no lines.
    /// </summary>
    private IList<Curve> CreateLinesFromPoints(IList<XYZ> points)
    {
        List<Curve> lines = new List<Curve>();

        for (int index = 0; index < points.Count; index++)
        {
            // The last point wraps to index 0 to close the outline.
            int secondIndex = index == points.Count - 1 ? 0 : index + 1;
            Line line = Line.CreateBound(points[index], points[secondIndex]);

            lines.Add(line);
        }

        return lines;
    }

    /// <summary>
    /// Reached only after IsElemTopoSolid confirmed the element is a toposolid, so the cast yields
    /// the existing element.
    /// </summary>
    private ITopoElement CreateTopoSolidElement(ReferenceGeometry referenceGeometry)
    {
        Toposolid initialToposolid = _doc.GetElement(referenceGeometry.InitialElementId) as Toposolid;
        return _toposolidElementCreator.Create(_doc, initialToposolid, false);
    }


    /// <summary>
    /// Decision order: the version flag first, then the stored FinishCreationType when it is not
    /// Undefined, and only then the checker.
    /// </summary>
    private bool CheckForModify(ReferenceGeometry referenceGeometry)
    {
        if (_isPluralAddingPointsAvailable)
            return true;

        FinishCreationType finishCreationType = _currentState.FinishCreationType;
        if (!finishCreationType.Equals(FinishCreationType.Undefined))
        {
            finishCreationType = _currentState.FinishCreationType;
            return finishCreationType.Equals(FinishCreationType.ModifyingElement);
        }

        // The checker runs inside a committed transaction with the preprocessor attached, so any
        // document changes it makes are kept.
        using (Transaction trans = new Transaction(_doc))
        {
            SetFailurePreprocessor(trans);

            bool result;
            trans.Start("CheckForModify");
            result = _modifyOrCreateChecker.IsModify(_doc, referenceGeometry);
            trans.Commit();

            return result;
        }
    }


    /// <summary>
    /// Returns false for InvalidElementId, for an id with no element or an invalid one, and for any
    /// element that is not a Toposolid.
    /// </summary>
    private bool IsElemTopoSolid(ElementId initialElementId)
    {
        bool isInitialElemIdValid = !initialElementId.Equals(ElementId.InvalidElementId);
        if (!isInitialElemIdValid)
            return false;

        var elem = _doc.GetElement(initialElementId);
        if (elem == null || !elem.IsValidObject)
            return false;

        return elem is Toposolid;
    }

    /// <summary>
    /// Runs on every Create call, so the document and version flag always reflect the current
    /// active document.
    /// </summary>
    private void Initialise(UIApplication uiApp)
    {
        _doc = uiApp.ActiveUIDocument.Document;
        _dialogBoxesSupressor.Activate();
        _isPluralAddingPointsAvailable = _versionChecker.IsPluralAddingPointsAvailable();
    }

    /// <summary>
    /// Every transaction here attaches the same injected preprocessor, so its failure flag reflects
    /// whichever transaction was committed most recently.
    /// </summary>
    private void SetFailurePreprocessor(Transaction trans)
    {
        _toposolidFailurePreProcessor.Set(trans);
    }
}
