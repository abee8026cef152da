/*
 * Captures the geometry of a topography surface or toposolid (points, top faces, edges, meshes,
 * creases) together with a user sketch, and prepares the point sets used to rebuild the element
 * inside that sketch. The public constructor reads everything from an ITopoElement. Callers then
 * adjust the sketch or points through ReCalculateSketchCurves, CheckDoReferencePointsCoverSketch,
 * AddToAllPoints and CalculateData. When points are added, RecalculateFormFromNew builds a
 * throwaway element inside a rolled-back transaction and copies its faces, edges and meshes back,
 * so the geometry matches the new points. CalculateWereReferenceSurfacePointsWereChanged compares
 * the result with the element's stored state.
 */
using UltimateTopographyEditTool.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurveLoopsUniterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.CutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.FailureProssorFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.CanNotRebuildOpeningsMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.RebuildSketchMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtrapolatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchManagerWithOpeningsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchTessellationPointElevatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidSketchIntersectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.MainSelectionProviderNS
{
    class ReferenceGeometry
    {
        private readonly IPointsExtrapolator _pointsExtrapolator;
        private readonly IRTreeXYZComparer _rTreeXyzComparer;
        private IList<XYZ> _allPointsInsideSketch;
        private Document _doc;
        private readonly IIsPointInsideDefiner _isPointInsideDefiner;
        private readonly IToposolidSketchIntersector _toposolidSketchIntersector;
        private readonly SketchTessellationPointElevator _sketchTessellationPointElevator;
        private IReferenceToposolidCreator _referenceToposolidCreator;
        private readonly ISketchPreviewCreator _sketchPreviewCreator;
        private readonly IFailureProcessorFactory _failureProcessorFactory;
        private IList<XYZ> _externalReferenceSurfacePoints;
        private readonly IPropertiesManager _propertiesManager;
        private readonly IPointsComparer _pointsComparer;
        private readonly IExternalPointsStorage _externalPointsStorage;
        private readonly ICutManager _cutManager;
        private readonly IRebuildSketchMessage _rebuildSketchMessage;
        private readonly ISketchManagerWithOpenings _sketchManagerWithOpenings;
        private readonly ICanNotRebuildOpeningsMessage _canNotRebuildOpeningsMessage;
        private readonly IToposolidElementCreator _toposolidElementCreator;
        /// <summary>
        /// Points supplied by the caller at construction; DidPointsChange compares them with
        /// ReferenceSurfacePoints in both directions. They stay null for instances made by
        /// GetInvalid.
        /// </summary>
        private readonly IList<XYZ> _initialPoints;
        private readonly ICurveLoopsUniter _curveLoopsUniter;
        private readonly IConvexHullCreator _convexHullCreator;
        private readonly IMainViewModelManager _mainViewModelManager;

        /// <summary>
        /// Every point used to build the element; grows as extrapolated, outside, tessellation and
        /// intersection points are merged in with tolerance.
        /// </summary>
        public IList<XYZ> AllPoints { get; private set; }
        /// <summary>
        /// Starts as a copy of AllPoints and only receives points meant to shape the surface, which
        /// AllPoints may hold more of.
        /// </summary>
        public IList<XYZ> ReferenceSurfacePoints { get; private set; }
        public IList<Curve> CurveEdges { get; private set; }
        public IList<Face> TopFaces { get; private set; }
        /// <summary>
        /// False when both lists are empty, which is the case after GetInvalid, MakeNotValid or a
        /// Cancel answer.
        /// </summary>
        public bool IsValid() => AllPoints.Any() || SketchCurves.Any();
        /// <summary>
        /// Starts true; the public constructor replaces it with the preview creator's flag, and
        /// ChangeBoundary sets it back to true.
        /// </summary>
        public bool WasSketchPossiblyChanged { get; private set; }
        public IList<Curve> SketchCurves { get; private set; }
        public IList<Curve> BorderEdges { get; private set; }
        public IList<Mesh> Meshes { get; private set; }
        public ElementId InitialElementId { get; private set; }
        public IList<CurveLoop> SketchLoops { get; private set; }
        public TopoElemType TopoElemType { get; }
        public IList<XYZ> AllPointsInsideSketch => _allPointsInsideSketch;
        public IList<XYZ> ExternalReferenceSurfacePoints => _externalReferenceSurfacePoints;
        public bool WereReferencePointsChanged { get; private set; }
        public IList<Line> Creases { get; private set; }
        public IList<Line> CreasesInsideSketch { get; private set; }
        /// <summary>
        /// Gives every list an empty value and resolves all services from the container, so that an
        /// instance whose constructor returns early can still be read without null lists.
        /// </summary>
        private ReferenceGeometry()
        {
            AllPoints = new List<XYZ>();
            ReferenceSurfacePoints = new List<XYZ>();
            CurveEdges = new List<Curve>();
            _rTreeXyzComparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();

            _externalReferenceSurfacePoints = new List<XYZ>();
            _pointsExtrapolator = IoCContainer.ResolveMain<IPointsExtrapolator>();
            _toposolidElementCreator = IoCContainer.ResolveMain<IToposolidElementCreator>();
            _curveLoopsUniter = IoCContainer.ResolveMain<ICurveLoopsUniter>();
            SketchLoops = new List<CurveLoop>();
            TopoElemType = TopoElemType.Invalid;
            WereReferencePointsChanged = false;
            _allPointsInsideSketch = new List<XYZ>();

            SketchCurves = new List<Curve>();
            BorderEdges = new List<Curve>();
            TopFaces = new List<Face>();
            WasSketchPossiblyChanged = true;

            _failureProcessorFactory = IoCContainer.ResolveMain<IFailureProcessorFactory>();
            _propertiesManager = IoCContainer.ResolveMain<IPropertiesManager>();
            _cutManager = IoCContainer.ResolveMain<ICutManager>();
            _rebuildSketchMessage = IoCContainer.ResolveMain<IRebuildSketchMessage>();
            _sketchManagerWithOpenings = IoCContainer.ResolveMain<ISketchManagerWithOpenings>();
            _canNotRebuildOpeningsMessage = IoCContainer.ResolveMain<ICanNotRebuildOpeningsMessage>();
            _referenceToposolidCreator = IoCContainer.ResolveMain<IReferenceToposolidCreator>();
            _sketchPreviewCreator = IoCContainer.ResolveMain<ISketchPreviewCreator>();
            _toposolidSketchIntersector = IoCContainer.ResolveMain<IToposolidSketchIntersector>();
            _sketchTessellationPointElevator = IoCContainer.ResolveMain<SketchTessellationPointElevator>();
            _isPointInsideDefiner = IoCContainer.ResolveMain<IIsPointInsideDefiner>();
            Meshes = new List<Mesh>();
            InitialElementId = ElementId.InvalidElementId;
            _pointsComparer = IoCContainer.ResolveMain<IPointsComparer>();
            _externalPointsStorage = IoCContainer.ResolveMain<IExternalPointsStorage>();
            _convexHullCreator = IoCContainer.ResolveMain<IConvexHullCreator>();
            _mainViewModelManager = IoCContainer.ResolveMain<IMainViewModelManager>();
            Creases = new List<Line>();
            CreasesInsideSketch = new List<Line>();
        }

        /// <summary>
        /// A null topElement returns right after the private constructor, leaving type Invalid,
        /// InitialElementId invalid, _doc null and _initialPoints unset; GetInvalid and
        /// RecalculateFormFromNew both depend on this. Initialise runs first because later steps
        /// read _doc.
        /// </summary>
        public ReferenceGeometry(ITopoElement topElement, ElementId initialElementId, IList<Curve> sketchCurves,
            IList<XYZ> initialPoints) : this()
        {
            if (topElement == null)
                return;
            Initialise(topElement);
            _initialPoints = initialPoints;
            InitialElementId = initialElementId;
            AllPoints = topElement.GetPoints().ToList();
            ReferenceSurfacePoints = AllPoints.ToList();
            TopFaces = topElement.GetCopyOfTopFaces();
            CurveEdges = GetCurveEdges(topElement);
            WasSketchPossiblyChanged = _sketchPreviewCreator.WasPossiblyEverChanged;
            SketchCurves = sketchCurves;
            BorderEdges = GetBorderEdges(topElement);
            Meshes = GetMeshes(topElement);
            TopoElemType = _mainViewModelManager.GetCurrentTopoElementType();
            Creases = topElement.GetCreasesAsLines();
        }

        /// <summary>
        /// Topography surfaces expose their own meshes; every other type gets them by triangulating
        /// the copied top faces, so TopFaces must already be set when this runs.
        /// </summary>
        private IList<Mesh> GetMeshes(ITopoElement topElement)
        {
            if (topElement.Type.Equals(TopoElemType.TopographySurface) == false)
                return GetMeshesFromTopFaces();
            return topElement.GetTopMeshes();
        }

        private IList<Mesh> GetMeshesFromTopFaces()
        {
            return TopFaces.Select(s => s.Triangulate()).ToList();
        }

        private IList<Curve> GetBorderEdges(ITopoElement topElement)
        {
            if (topElement.Type.Equals(TopoElemType.TopographySurface) == false)
                return GetBorderEdgesFromTopFaces();
            IList<IList<Curve>> curveLists = topElement.GetCurveBorders();
            return curveLists.SelectMany(s=>s).ToList();
        }

        /// <summary>
        /// An edge counts as a border when at least one of its two adjacent faces, GetFace(0) and
        /// GetFace(1), is not a top face. An edge shared by two top faces is interior and is
        /// skipped. Edges are first made distinct through a HashSet, so an edge that appears in the
        /// loops of two faces is examined once.
        /// </summary>
        private IList<Curve> GetBorderEdgesFromTopFaces()
        {
            var allEdges = TopFaces
                .Select(s => s.EdgeLoops).SelectMany(s => s.Cast<EdgeArray>())
                .SelectMany(s => s.Cast<Edge>());
            var changedEdges = allEdges.ToHashSet().ToList();
            HashSet<Face> topFaces = TopFaces.ToHashSet();
            IList<Curve> curves = new List<Curve>();
            foreach (Edge edge in changedEdges)
            {
                IEnumerable<Face> faces = Enumerable.Range(0, 2).Select(edge.GetFace);
                bool isValid = faces.All(topFaces.Contains);
                if (isValid == false)
                {
                    curves.Add(edge.AsCurve());
                }
            }
            return curves;
        }

        private IList<Curve> GetCurveEdges(ITopoElement topElement)
        {
            if (topElement.Type.Equals(TopoElemType.TopographySurface) == false)
                return GetCurveEdgesFromTopFaces();
            return topElement.GetCurveEdges();
        }

        /// <summary>
        /// Returns every distinct edge of the top faces as a cloned curve, including interior ones,
        /// unlike GetBorderEdgesFromTopFaces.
        /// </summary>
        private IList<Curve> GetCurveEdgesFromTopFaces()
        {
            return TopFaces.SelectMany(s => s.EdgeLoops.Cast<EdgeArray>().SelectMany(x=>x.Cast<Edge>()))
                .ToHashSet().Select(s=>s.AsCurve()).Select(s=>s.Clone()).ToList();
        }

        /// <summary>
        /// Runs only when the element exists, has cuts to repeat, and the user picks Repeat in the
        /// rebuild message. The sketch is then extended with openings and the data recalculated. If
        /// non-vertical openings block the rebuild, the instance is emptied instead so IsValid
        /// reports false.
        /// </summary>
        public void ReCalculateSketchCurves()
        {
            if (ConsiderCuts(TopoElemType) == false)
                return;
            if (CheckForNotVerticalOpenings(TopoElemType) == false)
            {
                MakeNotValid();
                return;
            }

            SketchCurves = GetCurvesWithOpenings(TopoElemType);
            CalculateData();
        }

        private void MakeNotValid()
        {
            SketchCurves = new List<Curve>();
            AllPoints = new List<XYZ>();
        }

        /// <summary>
        /// With no failing ids it returns true at once. Otherwise it posts the message inside its
        /// own transaction and returns whether that transaction committed.
        /// </summary>
        private bool CheckForNotVerticalOpenings(TopoElemType topoElementType)
        {
            IList<ElementId> ids = _cutManager.GetFailingIds(_doc.GetElement(InitialElementId), topoElementType);
            if (ids.Any() == false)
                return true;
            using var tr = new Transaction(_doc);
            tr.Start("Info Message");
            _canNotRebuildOpeningsMessage.Post(_doc, ids);
            var result = tr.Commit();
            return result.Equals(TransactionStatus.Committed);
        }

        private IList<Curve> GetCurvesWithOpenings(TopoElemType topoElementType)
        {
            Element el = _doc.GetElement(InitialElementId);
            // Only topography surfaces are treated as sloped when openings are added to the
            // sketch.
            bool isSloped = topoElementType.Equals(TopoElemType.TopographySurface);
            return _sketchManagerWithOpenings.AddOpenings(el, SketchCurves, isSloped);
        }

        private bool ConsiderCuts(TopoElemType topElementType)
        {
            if (IsElemValid(InitialElementId) == false)
                return false;
            if (HasAnyCuts(InitialElementId, topElementType) == false)
                return false;
            return _rebuildSketchMessage.Post().Equals(SketchRetrievingMethod.Repeat);
        }

        private bool HasAnyCuts(ElementId initialElementId, TopoElemType topoElemType)
        {
            return _cutManager.AnyCutsToRepeat(_doc.GetElement(initialElementId), topoElemType);
        }

        /// <summary>
        /// Checks, in order, for the invalid id, a missing element and a deleted object, so the
        /// element is never read in an unusable state.
        /// </summary>
        private bool IsElemValid(ElementId initialElementId)
        {
            if (initialElementId.Equals(ElementId.InvalidElementId))
                return false;
            Element element = _doc.GetElement(InitialElementId);
            if (element == null)
                return false;

            return element.IsValidObject;
        }

        private void Initialise(ITopoElement topoElement)
        {
            _doc = topoElement.Document;
        }

        /// <summary>
        /// An empty sketch returns the input list itself. In that case the callers' Except produces
        /// no external points, and AllPointsInsideSketch becomes the same list as AllPoints.
        /// </summary>
        private IList<XYZ> CalculatePointsInsideSketch(IList<XYZ> iniPoints)
        {
            if (SketchCurves.Any() == false)
                return iniPoints;
            IList<XYZ> pointsInside =  _isPointInsideDefiner
                .GetPointsInsideOrOnBorderWithPointChangeElevation(iniPoints, SketchCurves);
            return pointsInside;
        }

        /// <summary>
        /// Groups the sketch curves into ordered chains and turns each chain into a CurveLoop.
        /// </summary>
        private IList<CurveLoop> CollectSketchLoops()
        {
            IList<IList<Curve>> curveLoopsLists = SketchCurves.OrderCurves2();
            return curveLoopsLists.Select(CurveLoop.Create).ToList();
        }

        /// <summary>
        /// Passes a null element, so the constructor keeps all defaults: empty lists, type Invalid
        /// and an invalid element id.
        /// </summary>
        public static ReferenceGeometry GetInvalid()
        {
            return new ReferenceGeometry(null, ElementId.InvalidElementId, new List<Curve>(), new List<XYZ>());
        }

        /// <summary>
        /// Does nothing without a sketch. Otherwise it marks the reference points as changed for
        /// every answer, including Cancel, before applying the chosen fix.
        /// </summary>
        public void CheckDoReferencePointsCoverSketch(NotCoverResult fixMethod, IList<XYZ> points)
        {
            if (SketchCurves.Any() == false)
                return;
            WereReferencePointsChanged =true;
            switch (fixMethod)
            {
                case NotCoverResult.ChangeBoundary:
                    ChangeBoundary();
                    break;
                case NotCoverResult.ExtrapolatePointsAndAddToReferenceSurface:
                    ExtrapolatePoints(true, points);
                    break;
                case NotCoverResult.ExtrapolatePoints:
                    ExtrapolatePoints(false, points);
                    break;
                // Cancel empties both the points and the sketch, which makes IsValid false.
                case NotCoverResult.Cancel:
                    AllPoints = new List<XYZ>();
                    SketchCurves = new List<Curve>();
                    break;
                case NotCoverResult.ContinueWithoutExtrapolating:
                    AddOutsideSketchPointsToAllPoints(points);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The outside points go into both AllPoints and ReferenceSurfacePoints. The geometry is
        /// rebuilt only if there was at least one point, because an empty merge leaves the form
        /// unchanged.
        /// </summary>
        private void AddOutsideSketchPointsToAllPoints(IList<XYZ> outsidePoints)
        {
            AllPoints = AddPointsWithTolerance(AllPoints, outsidePoints);
            ReferenceSurfacePoints = AddPointsWithTolerance(ReferenceSurfacePoints, outsidePoints);
            if (outsidePoints.Any())
            {
                RecalculateFormFromNew();
            }
        }

        /// <summary>
        /// Extrapolated points always join AllPoints but join ReferenceSurfacePoints only when
        /// addToReference is true. That choice is what separates the two extrapolating answers in
        /// CheckDoReferencePointsCoverSketch.
        /// </summary>
        private void ExtrapolatePoints(bool addToReference, IList<XYZ> points)
        {
            IList<XYZ> extrapolatedPoints = GetExtrapolatedPoints(points);
            AllPoints = AddPointsWithTolerance(AllPoints, extrapolatedPoints);
            if (addToReference)
            {
                ReferenceSurfacePoints = AddPointsWithTolerance(ReferenceSurfacePoints, extrapolatedPoints);
            }
            if (extrapolatedPoints.Any())
            {
                RecalculateFormFromNew();
            }
        }

        /// <summary>
        /// Temporary point mode is switched on before the element is created, and the failure
        /// processor is attached before Start. Regenerate makes the new element's geometry readable
        /// before a second ReferenceGeometry reads it. The rollback discards the element, and the
        /// temporary points are removed afterwards. For an Invalid type, CreateNewTopoElement
        /// returns null, so the copied geometry is empty.
        /// </summary>
        private void RecalculateFormFromNew()
        {
            using var transaction = new Transaction(_doc);
            ITemporaryPointsStorage storage = IoCContainer.ResolveMain<ITemporaryPointsStorage>();
            storage.SetTemporaryMode(true);
            SetFailureProceesor(transaction);
            transaction.Start("123");
            ITopoElement topoElement = CreateNewTopoElement();
            _doc.Regenerate();
            ReferenceGeometry newReferenceGeometry =
                new ReferenceGeometry(topoElement, InitialElementId, SketchCurves, _initialPoints);
            GetGeometryForm(newReferenceGeometry);

            transaction.RollBack();
            storage.SetTemporaryMode(false);

            storage.RemoveTemporaryPoints();
        }

        private void SetFailureProceesor(Transaction transaction)
        {
            _failureProcessorFactory.Get(TopoElemType).Set(transaction);
        }

        /// <summary>
        /// Copies only the derived geometry; points, sketch and type of this instance are kept.
        /// </summary>
        private void GetGeometryForm(ReferenceGeometry newReferenceGeometry)
        {
            CurveEdges = newReferenceGeometry.CurveEdges;
            TopFaces = newReferenceGeometry.TopFaces;
            BorderEdges = newReferenceGeometry.BorderEdges;
            Meshes = newReferenceGeometry.Meshes;
        }

        /// <summary>
        /// Any type other than the two handled ones returns null, which the ReferenceGeometry
        /// constructor treats as an empty instance.
        /// </summary>
        private ITopoElement CreateNewTopoElement()
        {
            switch (TopoElemType)
            {
                case TopoElemType.TopographySurface:
                    return CreateNewTopographySurfaceElement();
                case TopoElemType.Toposolid:
                    return CreateNewToposolidElement();
            }

            return null;
        }

        /// <summary>
        /// A topography surface is built from ReferenceSurfacePoints only, so points that were
        /// added to AllPoints alone do not shape it.
        /// </summary>
        private ITopoElement CreateNewTopographySurfaceElement()
        {
            TopographySurface topographySurface = TopographySurface.Create(_doc, ReferenceSurfacePoints);
            return new TopographySurfaceElement(_doc, topographySurface);
        }

        /// <summary>
        /// Refreshes SketchLoops, then builds the toposolid from AllPoints with an empty loop list;
        /// the sketch does not bound this temporary solid.
        /// </summary>
        private ITopoElement CreateNewToposolidElement()
        {
            SketchLoops = CollectSketchLoops();
            Toposolid toposolid =
                _referenceToposolidCreator.SmartCreate(_doc, AllPoints, new List<CurveLoop>());
            ITopoElement element = _toposolidElementCreator.Create(_doc, toposolid, false);
            return element;
        }

        /// <summary>
        /// Points are extrapolated from the current meshes and then reduced to distinct ones within
        /// the minimum gap.
        /// </summary>
        private IList<XYZ> GetExtrapolatedPoints(IList<XYZ> points)
        {
            IList<XYZ> extrapolatedPoints = _pointsExtrapolator.GetExtrapolatedPointsFromPoints(points, Meshes);
            return _rTreeXyzComparer.InitialiseAndDistinct(extrapolatedPoints,
                UniversalVariables.MinimumGabForPointToBeDifferentInFeet, true);
        }

        /// <summary>
        /// Builds the convex hull of the reference points and flattens it to the Z of the first
        /// sketch curve's start point. Near-duplicate hull points are dropped, the hull is closed
        /// into lines, and it is united with the existing sketch so the sketch grows to cover the
        /// reference surface.
        /// </summary>
        private void ChangeBoundary()
        {
            WasSketchPossiblyChanged = true;
            if (SketchCurves.Any() == false)
                return;
            Curve firstCurve = SketchCurves.FirstOrDefault();
            double elevation = firstCurve == null ? 0 : firstCurve.GetEndPoint(0).Z;
            if (SketchCurves.Any())
            {
                var convexHullPoints = _convexHullCreator.Get(_doc, ReferenceSurfacePoints)
                    .Select(s => s.SetElevation(elevation)).ToList();
                IList<XYZ> points = _rTreeXyzComparer.InitialiseAndDistinct(convexHullPoints,
                    UniversalVariables.MinimumGabForPointToBeDifferentInFeet, false);
                IList<Curve> curves = CreateLinesFromPoints(points);
                SketchCurves = _curveLoopsUniter.Unite(_doc, SketchCurves, curves);
                return;
            }
            ReferenceSurfacePoints = new List<XYZ>();
            AllPoints = new List<XYZ>();
        }

        private IList<Curve> CreateLinesFromPoints(IList<XYZ> points)
        {
            var result = new List<Curve>();
            for (int i = 0; i < points.Count; i += 1)
            {
                int end = i == points.Count - 1 ? 0 : i + 1;
                result.Add(Line.CreateBound(points[i], points[end]));
            }

            return result;
        }

        /// <summary>
        /// Returns the points that need extrapolating, found from the sketch curves and the top
        /// faces. An empty result means the reference covers the sketch.
        /// </summary>
        public IList<XYZ> CheckAreAnySketchPointsOutsideTheReference()
        {
            return _pointsExtrapolator.GetPointsForExtrapolating(SketchCurves, TopFaces);
        }

        /// <summary>
        /// Invalid is a no-op, so instances from GetInvalid can pass through safely. Any other
        /// unknown type throws.
        /// </summary>
        public void CalculateData()
        {
            switch (TopoElemType)
            {
                case TopoElemType.TopographySurface:
                    CalculateDataForTopographySurface();
                    break;
                case TopoElemType.Toposolid:
                    CalculateDataForToposolid();
                    break;
                case TopoElemType.Invalid:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(TopoElemType), TopoElemType, null);
            }
        }

        /// <summary>
        /// The inside points are taken before tessellation and intersection points are merged, so
        /// AllPointsInsideSketch does not contain them. SketchLoops and CreasesInsideSketch are
        /// refreshed first because both later helpers receive this instance.
        /// </summary>
        private void CalculateDataForToposolid()
        {
            SketchLoops = CollectSketchLoops();
            _externalReferenceSurfacePoints =
                ReferenceSurfacePoints.Except(CalculatePointsInsideSketch(ReferenceSurfacePoints)).ToList();
            _allPointsInsideSketch = CalculatePointsInsideSketch(AllPoints);
            CreasesInsideSketch = _toposolidSketchIntersector
                .SplitLinesAndGetPartsInsideCurves(Creases, SketchCurves);
            AddSketchTessellationPoints();
            AddSketchIntersectionPoints();
        }

        private void AddSketchTessellationPoints()
        {
            IList<XYZ> points = _sketchTessellationPointElevator.GetPoints(this);
            AllPoints = AddPointsWithTolerance(AllPoints, points);
        }

        private void AddSketchIntersectionPoints()
        {
            IList<XYZ> points = _toposolidSketchIntersector.GetIntersectionPoints(this);
            AllPoints = AddPointsWithTolerance(AllPoints, points);
        }

        /// <summary>
        /// Merges newPoints into points, treating any point within
        /// MinimumGabForPointToBeDifferentInFeet of an existing one as already present; the result
        /// replaces the stored list.
        /// </summary>
        private IList<XYZ> AddPointsWithTolerance(IList<XYZ> points, IList<XYZ> newPoints)
        {
            return _rTreeXyzComparer
                .AddPointsWithTolerance(points, newPoints, UniversalVariables.MinimumGabForPointToBeDifferentInFeet);
        }

        /// <summary>
        /// Both point lists are made distinct within the minimum gap before the inside and external
        /// sets are derived from them, so those sets contain no near-duplicates.
        /// </summary>
        private void CalculateDataForTopographySurface()
        {
            SketchLoops = CollectSketchLoops();
            AllPoints = _rTreeXyzComparer
                .InitialiseAndDistinct(AllPoints, UniversalVariables.MinimumGabForPointToBeDifferentInFeet, true).ToList();
            _allPointsInsideSketch = CalculatePointsInsideSketch(AllPoints);
            ReferenceSurfacePoints = _rTreeXyzComparer
                .InitialiseAndDistinct(ReferenceSurfacePoints, UniversalVariables.MinimumGabForPointToBeDifferentInFeet, true).ToList();
            _externalReferenceSurfacePoints =
                ReferenceSurfacePoints.Except(CalculatePointsInsideSketch(ReferenceSurfacePoints)).ToList();
        }

        /// <summary>
        /// Empty input is ignored; otherwise points are merged with tolerance.
        /// </summary>
        public void AddToAllPoints(IList<XYZ> points)
        {
            if (points.Any() == false)
                return;
            AllPoints = AddPointsWithTolerance(AllPoints, points);
        }

        public void CalculateWereReferenceSurfacePointsWereChanged()
        {
            WereReferencePointsChanged = CheckWereReferencePointsChanged();
        }

        /// <summary>
        /// The checks short-circuit in order: an existing flag, no source element, no stored points
        /// entity, a changed element type, a changed curve-edge setting, and finally a point
        /// comparison. The invalid-id check comes before any use of _doc, so instances from
        /// GetInvalid return true without reading the document.
        /// </summary>
        private bool CheckWereReferencePointsChanged()
        {
            if (WereReferencePointsChanged)
                return true;
            if (InitialElementId.Equals(ElementId.InvalidElementId))
                return true;
            if (HaveStorages() == false)
                return true;
            if (CheckDidTypeChange())
                return true;
            if (CheckDidCurveTypeChange())
                return true;
            return DidPointsChange();
        }

        /// <summary>
        /// Passes only when the element still exists and carries an extensible storage entity of
        /// the external points schema.
        /// </summary>
        private bool HaveStorages()
        {
            Element toposolid = _doc.GetElement(InitialElementId);
            if (toposolid == null || toposolid.IsValidObject == false)
                return false;

            var filter = new ExtensibleStorageFilter(_externalPointsStorage.Guid);
            bool hasStorage = filter.PassesFilter(toposolid);

            return hasStorage;
        }

        /// <summary>
        /// True when either list has a point missing from the other, meaning the point sets differ
        /// in either direction.
        /// </summary>
        private bool DidPointsChange()
        {
            return _pointsComparer.GetMissed(_initialPoints, ReferenceSurfacePoints, false).Any() ||
                   _pointsComparer.GetMissed(ReferenceSurfacePoints, _initialPoints, false).Any();
        }

        /// <summary>
        /// Only toposolids are compared; any other element reports no change.
        /// </summary>
        private bool CheckDidCurveTypeChange()
        {
            if (_doc.GetElement(InitialElementId) is not Toposolid toposolid)
                return false;
            int curvType = GetCurveEdgeType(toposolid);
            int curr = GetCurrentCurveEdge();
            return curvType != curr;
        }

        private int GetCurrentCurveEdge()
        {
            return _propertiesManager.GetCurrentProperties().CurveEdgeCondition;
        }

        /// <summary>
        /// A missing parameter or a value of 0 is read as 2. For example, a parameter holding 0
        /// gives 2, so it equals a current setting of 2.
        /// </summary>
        private int GetCurveEdgeType(Toposolid elem)
        {
            Parameter parameter = elem.get_Parameter(BuiltInParameter.ALTERNATION_TYPE);
            int value = parameter == null ? 2 : parameter.AsInteger();
            if (value == 0)
                value = 2;
            return value;
        }

        private bool CheckDidTypeChange()
        {
            Element iniElem = _doc.GetElement(InitialElementId);
            TopoElemType iniType = GetIniType(iniElem);
            return iniType.Equals(TopoElemType) == false;
        }

        /// <summary>
        /// Throws for any element that is neither a topography surface nor a toposolid, so callers
        /// must have confirmed the source element's kind first.
        /// </summary>
        private TopoElemType GetIniType(Element iniElem)
        {
            if (iniElem is TopographySurface)
                return TopoElemType.TopographySurface;
            if (iniElem is Toposolid)
                return TopoElemType.Toposolid;
            throw new Exception();
        }
    }
}
