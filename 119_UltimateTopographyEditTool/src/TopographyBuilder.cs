/*
 * Builds the edited state of one topography host, either a TopographySurface or a Toposolid, and
 * keeps it in mutable fields that its methods share through private setters. The constructor takes
 * points, faces, meshes, edges, loops and inner lines from the view model. ApplyEdit then reshapes
 * the surface points, extra points and working curves for the chosen BuildResult.
 * ApplyTopographyChanges checks the host, deletes the elements the copier reports for it,
 * refetches the working curves and calls ApplyKindChanges, which fills the trimmed, excluded and
 * modified-line results. RefreshState marks the builder skipped when the host no longer matches
 * the snapshot, so call order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Converters;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using SurfaceKind = UltimateTopographyEditTool.Common.EnumsNS.TopoElemType; // SurfaceKind is 161's TopoElemType under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopographyBuilder
{
    /// <summary>
    /// Built-in parameter cast from a raw integer. GetParameterValue reads it as an integer and
    /// HasParameterChanged compares it against the editor settings.
    /// </summary>
    private const BuiltInParameter ComparedParameter = (BuiltInParameter)(-1001603);

    private readonly IPointSampler _pointSampler;
    private readonly IRTreeXYZComparer _comparer;
    /// <summary>
    /// Set only by ModifyToposolid or ModifyTopography, so it stays null until ApplyKindChanges has
    /// run for a valid kind.
    /// </summary>
    private IList<XYZ> _trimmedPoints;
    private Document _doc;
    private readonly IPointListTrimmer _pointListTrimmer;
    private readonly ICurveLoopConverter _curveLoopConverter;
    private readonly ToposolidPointsBuilder _toposolidPointsBuilder;
    private IToposolidEditor _toposolidEditor;
    private readonly IInnerLineSetter _innerLineSetter;
    private readonly IElementSettingsAccessor _settingsAccessor;
    /// <summary>
    /// Extra points that the trimmer's extended list no longer contains. It is filled at the same
    /// time as _trimmedPoints.
    /// </summary>
    private IList<XYZ> _excludedPoints;
    private readonly IElementEditor _elementEditor;
    private readonly IPointPathBuilder _pointPathBuilder;
    private readonly ITopographyPointSource _pointSource;
    private readonly IElementCopier _elementCopier;
    private readonly IProvider _provider;
    private readonly ICurveFetcher2 _curveFetcher;
    private readonly IElementDeleter _elementDeleter;
    private readonly ISolidFactory _solidFactory;
    /// <summary>
    /// Mesh points captured at construction. HavePointsChanged compares the current extra points
    /// against them in both directions.
    /// </summary>
    private readonly IList<XYZ> _initialPoints;
    private readonly ICurveJoiner _curveJoiner;
    private readonly IPointTransformer _pointTransformer;
    private readonly IToolViewController _toolViewController;
    private readonly ICurveSetMatcher _curveSetMatcher;
    private readonly IList<Curve> _finalEdges;
    /// <summary>
    /// Main point set. ApplyEdit, AppendLines and the kind-specific modifiers grow or clear it, and
    /// CollectPointsToAddIfTopographyHost trims it into _trimmedPoints.
    /// </summary>
    private IList<XYZ> _surfacePoints;
    /// <summary>
    /// Starts as a separate copy of the surface points, so edits to one list never show in the
    /// other.
    /// </summary>
    private IList<XYZ> _extraPoints;
    private IList<Curve> _sourceCurves;
    private IList<Face> _faces;
    private bool _hasChanges;
    private IList<Curve> _workingCurves;
    private IList<Curve> _resultCurves;
    private IList<Mesh> _faceMeshes;
    private ElementId _hostId;
    private IList<CurveLoop> _curveLoops;
    private readonly SurfaceKind _kind;
    /// <summary>
    /// Once true, IsOutdated returns true at its first check, so RefreshState keeps it true.
    /// </summary>
    private bool _skipped;
    private IList<Line> _baseLines;
    private IList<Line> _modifiedLines;
    private bool _hasEdits;
    private IList<Line> _cutLines;

    /// <summary>
    /// Faces must be set before the edge and mesh collectors run, because the Toposolid branches of
    /// those collectors read GetFaces rather than the view model.
    /// </summary>
    public TopographyBuilder(ITopographyElement pointsViewModel, ElementId targetId, IList<Curve> initialBoundaryEdges, IList<XYZ> meshPoints, IList<Curve> finalEdges)
      : this()
    {
        // A null view model leaves every field without a value set here; CreateEmpty relies on
        // this early return.
        if (pointsViewModel == null) return;
        Initialise(pointsViewModel);
        _initialPoints = meshPoints;
        _finalEdges = finalEdges;
        SetHostId(targetId);
        SetSurfacePoints(pointsViewModel.GetPoints().ToList());
        SetExtraPoints(GetSurfacePoints().ToList());
        SetFaces(pointsViewModel.GetFaces());
        SetSourceCurves(CollectMeshSideEdges(pointsViewModel));
        SetBaseLines(_innerLineSetter.GetInnerLines());
        SetWorkingCurves(initialBoundaryEdges);
        SetResultCurves(CollectEdgesToSnapIfTopographyHost(pointsViewModel));
        SetFaceMeshes(CollectMeshes(pointsViewModel));
        _kind = _toolViewController.GetSurfaceKind();
        SetCurveLoops(pointsViewModel.GetCurveLoops());
        // HasEdits becomes true when the inner lines, compared as curves, do not match the final
        // edges passed in.
        SetHasEdits(!_curveSetMatcher.AreCurvesMatching(GetBaseLines().Cast<Curve>().ToList(), finalEdges));
    }

    public IList<XYZ> GetSurfacePoints()
    {
        return _surfacePoints;
    }

    private void SetSurfacePoints(IList<XYZ> points)
    {
        _surfacePoints = points;
    }

    public IList<XYZ> GetExtraPoints()
    {
        return _extraPoints;
    }

    private void SetExtraPoints(IList<XYZ> points)
    {
        _extraPoints = points;
    }

    public IList<Curve> GetSourceCurves()
    {
        return _sourceCurves;
    }

    private void SetSourceCurves(IList<Curve> curves)
    {
        _sourceCurves = curves;
    }

    public IList<Face> GetFaces()
    {
        return _faces;
    }

    private void SetFaces(IList<Face> faces)
    {
        _faces = faces;
    }

    /// <summary>
    /// Null-safe on both lists, so an empty builder made by CreateEmpty answers false instead of
    /// throwing.
    /// </summary>
    public bool HasAnyGeometry()
    {
        return (GetSurfacePoints()?.Any() ?? false) || (GetWorkingCurves()?.Any() ?? false);
    }

    public bool HasChanges()
    {
        return _hasChanges;
    }

    private void SetHasChanges(bool value)
    {
        _hasChanges = value;
    }

    public IList<Curve> GetWorkingCurves()
    {
        return _workingCurves;
    }

    private void SetWorkingCurves(IList<Curve> curves)
    {
        _workingCurves = curves;
    }

    public IList<Curve> GetResultCurves()
    {
        return _resultCurves;
    }

    private void SetResultCurves(IList<Curve> curves)
    {
        _resultCurves = curves;
    }

    public IList<Mesh> GetFaceMeshes()
    {
        return _faceMeshes;
    }

    private void SetFaceMeshes(IList<Mesh> meshes)
    {
        _faceMeshes = meshes;
    }

    public ElementId GetHostId()
    {
        return _hostId;
    }

    private void SetHostId(ElementId hostId)
    {
        _hostId = hostId;
    }

    public IList<CurveLoop> GetCurveLoops()
    {
        return _curveLoops;
    }

    private void SetCurveLoops(IList<CurveLoop> curveLoops)
    {
        _curveLoops = curveLoops;
    }

    public SurfaceKind GetKind()
    {
        return _kind;
    }

    public IList<XYZ> GetTrimmedPoints()
    {
        return _trimmedPoints;
    }

    public IList<XYZ> GetExcludedPoints()
    {
        return _excludedPoints;
    }

    public bool IsSkipped()
    {
        return _skipped;
    }

    private void SetSkipped(bool value)
    {
        _skipped = value;
    }

    public IList<Line> GetBaseLines()
    {
        return _baseLines;
    }

    private void SetBaseLines(IList<Line> lines)
    {
        _baseLines = lines;
    }

    public IList<Line> GetModifiedLines()
    {
        return _modifiedLines;
    }

    private void SetModifiedLines(IList<Line> lines)
    {
        _modifiedLines = lines;
    }

    public bool HasEdits()
    {
        return _hasEdits;
    }

    private void SetHasEdits(bool value)
    {
        _hasEdits = value;
    }

    public IList<Line> GetCutLines()
    {
        return _cutLines;
    }

    private void SetCutLines(IList<Line> lines)
    {
        _cutLines = lines;
    }

    /// <summary>
    /// TopographySurface hosts supply ready meshes. Any other kind triangulates each stored face,
    /// one mesh per face.
    /// </summary>
    private IList<Mesh> CollectMeshes(ITopographyElement pointsViewModel)
    {
        if (!pointsViewModel.Type.Equals(SurfaceKind.TopographySurface))
        {
            return CollectMeshesFromTopoSolid();
        }

        return pointsViewModel.GetMeshes();
    }

    private IList<Mesh> CollectMeshesFromTopoSolid()
    {
        return GetFaces().Select(x => x.Triangulate()).ToList();
    }

    private IList<Curve> CollectEdgesToSnapIfTopographyHost(ITopographyElement pointsViewModel)
    {
        // A TopographyMeshEditor is tested before Type, so it always uses the view model's edges
        // whatever kind it reports.
        if (pointsViewModel is TopographyMeshEditor)
        {
            return pointsViewModel.GetEdges().SelectMany(x => x).ToList();
        }
        if (!pointsViewModel.Type.Equals(SurfaceKind.TopographySurface))
        {
            return CollectEdgesToSnapIfToposolidHost();
        }

        return pointsViewModel.GetEdges().SelectMany(x => x).ToList();
    }

    /// <summary>
    /// Keeps only the edges on the rim of the collected face set. An edge is kept when either of
    /// its two adjacent faces, GetFace(0) or GetFace(1), is outside the set. For example, an edge
    /// shared by two collected top faces is dropped, while an edge between a top face and an
    /// uncollected side face is kept.
    /// </summary>
    private IList<Curve> CollectEdgesToSnapIfToposolidHost()
    {
        HashSet<Face> faces = GetFaces().ToHashSet();
        // Edges are reached once from each adjacent face, so repeated Edge entries are removed
        // before the test.
        List<Edge> allEdges =
            GetFaces()
                .Select(x => x.EdgeLoops)
                .SelectMany(x => x.Cast<EdgeArray>())
                .SelectMany(x => x.Cast<Edge>())
                .ToHashSet()
                .ToList();
        List<Curve> boundaryCurves = new List<Curve>();
        foreach (Edge edge in allEdges)
        {
            if (!Enumerable.Range(0, 2).Select(edge.GetFace).All(faces.Contains))
            {
                boundaryCurves.Add(edge.AsCurve());
            }
        }

        return boundaryCurves;
    }

    private IList<Curve> CollectMeshSideEdges(ITopographyElement pointsViewModel)
    {
        if (pointsViewModel is TopographyMeshEditor)
        {
            return pointsViewModel.GetCurves();
        }
        if (!pointsViewModel.Type.Equals(SurfaceKind.TopographySurface))
        {
            return CollectMeshSideEdgesIfToposolid();
        }

        return pointsViewModel.GetCurves();
    }

    /// <summary>
    /// Unlike the rim collector, this returns every edge of every face, each as a cloned curve.
    /// </summary>
    private IList<Curve> CollectMeshSideEdgesIfToposolid()
    {
        return GetFaces()
            .SelectMany(x => x.EdgeLoops.Cast<EdgeArray>().SelectMany(loop => loop.Cast<Edge>()))
            .ToHashSet()
            .Select(x => x.AsCurve())
            .Select(x => x.Clone())
            .ToList();
    }

    /// <summary>
    /// Works only when the host is valid, matches the kind and the provider reports Deleted. If
    /// deleting the existing elements fails, the working geometry is cleared so that stale curves
    /// are not reused.
    /// </summary>
    public void ApplyTopographyChanges()
    {
        if (!DeleteElementAndGenerateNewOne(GetKind()))
        {
            return;
        }

        if (!DeleteExistingElements(GetKind()))
        {
            ClearWorkingGeometry();
            return;
        }

        // The curves must be refetched from the host after the deletion and before
        // ApplyKindChanges builds loops and points from them.
        SetWorkingCurves(CreateTargetMeshEdges(GetKind()));
        ApplyKindChanges();
    }

    private void ClearWorkingGeometry()
    {
        SetWorkingCurves(new List<Curve>());
        SetSurfacePoints(new List<XYZ>());
    }

    /// <summary>
    /// Returns true when there is nothing to delete. Otherwise it returns true only when the
    /// transaction commit returns Committed.
    /// </summary>
    private bool DeleteExistingElements(SurfaceKind kind)
    {
        IList<ElementId> existingIds = _elementCopier.GetElementsOfCategory(_doc.GetElement(GetHostId()), kind);

        if (!existingIds.Any())
        {
            return true;
        }

        Transaction transaction = new Transaction(_doc);
        try
        {
            transaction.Start(StringResolver.Lookup2(-1193622779));
            _elementDeleter.DeleteElements(_doc, existingIds);
            TransactionStatus status = transaction.Commit();
            return status.Equals(TransactionStatus.Committed);
        }
        finally
        {
            // Disposing in finally releases the transaction even if DeleteElements or Commit
            // throws.
            transaction.Dispose();
        }
    }

    private IList<Curve> CreateTargetMeshEdges(SurfaceKind hostType)
    {
        Element element = _doc.GetElement(GetHostId());
        // Only TopographySurface hosts ask the fetcher for boundary edges.
        bool areEdgesBoundary = hostType.Equals(SurfaceKind.TopographySurface);
        return _curveFetcher.GetCurves(element, GetWorkingCurves(), areEdgesBoundary);
    }

    private bool DeleteElementAndGenerateNewOne(SurfaceKind hostType)
    {
        if (!DoesElementExist(GetHostId()))
        {
            return false;
        }

        if (!AreTheSame(GetHostId(), hostType))
        {
            return false;
        }

        return _provider.Provide().Equals(OperationStatus.Deleted);
    }

    private bool AreTheSame(ElementId id, SurfaceKind kind)
    {
        return _elementCopier.IsOfCategory(_doc.GetElement(id), kind);
    }

    private bool DoesElementExist(ElementId id)
    {
        // The invalid id is rejected before any document lookup. A deleted or missing element then
        // yields false through the null-conditional.
        if (id.Equals(ElementId.InvalidElementId))
        {
            return false;
        }

        return _doc.GetElement(GetHostId())?.IsValidObject ?? false;
    }

    private void Initialise(ITopographyElement pointsViewModel)
    {
        _doc = pointsViewModel.Document;
    }

    /// <summary>
    /// With no working curves the given list is returned unchanged. Otherwise the trimmer extends
    /// it along the working curves.
    /// </summary>
    private IList<XYZ> CollectPointsToAddIfTopographyHost(IList<XYZ> existingPoints)
    {
        if (!GetWorkingCurves().Any())
        {
            return existingPoints;
        }
        return _pointListTrimmer.ExtendPoints(existingPoints, GetWorkingCurves());
    }

    /// <summary>
    /// OrderCurves2 groups the working curves into ordered sequences, and each sequence becomes one
    /// CurveLoop.
    /// </summary>
    private IList<CurveLoop> CreateMergedTopoCurveLoops()
    {
        IEnumerable<IList<Curve>> sortedLoops = UltimateTopographyEditTool.Tools.GeomUtils.OrderCurves2(GetWorkingCurves());
        IEnumerable<CurveLoop> curveLoops = sortedLoops.Select(CurveLoop.Create);
        return curveLoops.ToList();
    }

    /// <summary>
    /// Passing a null view model makes the constructor body return at once, so all lists stay null
    /// and the host id is left unset.
    /// </summary>
    public static TopographyBuilder CreateEmpty()
    {
        return new TopographyBuilder(
            null,
            ElementId.InvalidElementId,
            new List<Curve>(),
            new List<XYZ>(),
            new List<Curve>()
        );
    }

    public void ApplyEdit(BuildResult nature, IList<XYZ> verticallyProjectedSideOtherVertices)
    {
        // Does nothing when the working curves are null or empty. Otherwise the builder is marked
        // skipped before any branch runs, so a later RefreshState keeps it skipped.
        if (!(GetWorkingCurves()?.Any() ?? false))
        {
            return;
        }

        SetSkipped(true);
        switch (nature)
        {
            case BuildResult.MatchToEditedSideFace:
                PlaceAtEdgeElevation();
                break;
            case BuildResult.MatchToAllSideFaces:
                PreserveElevationOfEditedSideFaceAndHeightWithAllSideFaces(true, verticallyProjectedSideOtherVertices);
                break;
            case BuildResult.MatchToOtherSideFaces:
                PreserveElevationOfEditedSideFaceAndHeightWithAllSideFaces(false, verticallyProjectedSideOtherVertices);
                break;
            case BuildResult.Flat:
                SetSurfacePoints(new List<XYZ>());
                SetWorkingCurves(new List<Curve>());
                break;
            case BuildResult.PostDataCopyModification:
                MergeVertices(verticallyProjectedSideOtherVertices);
                break;
            default:
                // Any BuildResult value not listed here throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Merges the vertices into both point lists using the shared tolerance. The loops are
    /// reassigned only when at least one vertex was supplied.
    /// </summary>
    private void MergeVertices(IList<XYZ> vertices)
    {
        SetSurfacePoints(AddPointsWithTolerance(GetSurfacePoints(), vertices));
        SetExtraPoints(AddPointsWithTolerance(GetExtraPoints(), vertices));
        if (vertices.Any())
        {
            ReAssignToposolidLoops();
        }
    }

    private void PreserveElevationOfEditedSideFaceAndHeightWithAllSideFaces(bool includeEditedSideFace, IList<XYZ> otherSideVertices)
    {
        IList<XYZ> verticallyProjectedSideOtherVertices = ProjectVerticesToNeighboursIfNotThere(otherSideVertices);
        SetSurfacePoints(AddPointsWithTolerance(GetSurfacePoints(), verticallyProjectedSideOtherVertices));
        // Only MatchToAllSideFaces passes true, which adds the projected vertices to the extra
        // points as well as the surface points.
        if (includeEditedSideFace)
        {
            SetExtraPoints(AddPointsWithTolerance(GetExtraPoints(), verticallyProjectedSideOtherVertices));
        }

        if (verticallyProjectedSideOtherVertices.Any())
        {
            ReAssignToposolidLoops();
        }
    }

    private IList<XYZ> ProjectVerticesToNeighboursIfNotThere(IList<XYZ> editedVertices)
    {
        // The edited vertices are first sampled onto the face meshes, then reduced to distinct
        // points within the fixed tolerance.
        IList<XYZ> sampledVertices = _pointSampler.SamplePoints(editedVertices, GetFaceMeshes());
        return _comparer.InitialiseAndDistinct(sampledVertices, 0.0032808398950131233, true);
    }

    private void PlaceAtEdgeElevation()
    {
        // HasChanges is set even when there are no working curves to place.
        SetHasChanges(true);
        if (!GetWorkingCurves().Any())
        {
            return;
        }

        // Every extra point takes the Z of the first working curve's start point. For example, if
        // that curve starts at Z 12.5, a transformed point (3, 4, 9) becomes (3, 4, 12.5).
        double elevation = GetWorkingCurves().FirstOrDefault()?.GetEndPoint(0).Z ?? 0d;
        List<XYZ> elevatedVertices = _pointTransformer.TransformPoints(_doc, GetExtraPoints())
            .Select(x => new XYZ(x.X, x.Y, elevation))
            .ToList();
        IList<XYZ> distinctVertices = _comparer.InitialiseAndDistinct(elevatedVertices, 0.0032808398950131233, false);
        IList<Curve> verticesAsCurves = CreateLinesFromPoints(distinctVertices);
        SetWorkingCurves(_curveJoiner.JoinCurves(_doc, GetWorkingCurves(), verticesAsCurves));
        // If joining leaves no curves, both point lists are cleared so that points without edges
        // are not kept.
        if (GetWorkingCurves().Any())
        {
            return;
        }

        SetExtraPoints(new List<XYZ>());
        SetSurfacePoints(new List<XYZ>());
    }

    /// <summary>
    /// Builds a closed ring in which the last point links back to the first. Points A, B and C give
    /// AB, BC and CA, and an empty list gives no lines.
    /// </summary>
    private IList<Curve> CreateLinesFromPoints(IList<XYZ> highestLine)
    {
        List<Curve> lines = new List<Curve>();
        for (int i = 0; i < highestLine.Count; i++)
        {
            int next = i == highestLine.Count - 1 ? 0 : i + 1;
            lines.Add(Line.CreateBound(highestLine[i], highestLine[next]));
        }

        return lines;
    }

    public IList<XYZ> GetPointsWithinFaces()
    {
        return _pointSampler.SamplePoints(GetWorkingCurves(), GetFaces());
    }

    public void ApplyKindChanges()
    {
        // Invalid does nothing. Any value other than the three listed throws.
        switch (GetKind())
        {
            case SurfaceKind.TopographySurface:
                ModifyTopography();
                break;
            case SurfaceKind.Toposolid:
                ModifyToposolid();
                break;
            case SurfaceKind.Invalid:
                return;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.Lookup2(-1193610671), GetKind(), null);
        }
    }

    /// <summary>
    /// The loops are rebuilt from the working curves first. The loop converter and the toposolid
    /// points builder then receive this builder with those loops set, and their points are merged
    /// into the surface points before trimming.
    /// </summary>
    private void ModifyToposolid()
    {
        SetCurveLoops(CreateMergedTopoCurveLoops());
        AddConvertedLoopPoints();
        AddToposolidPoints();
        _trimmedPoints = CollectPointsToAddIfTopographyHost(GetSurfacePoints());
        _excludedPoints = GetExtraPoints().Except(CollectPointsToAddIfTopographyHost(GetExtraPoints())).ToList();
        // The inner lines are converted against the working curves to give the modified lines.
        // ModifyTopography has no such step.
        SetModifiedLines(_curveLoopConverter.ConvertLines(GetBaseLines(), GetWorkingCurves()));
    }

    private void AddToposolidPoints()
    {
        IList<XYZ> toposolidPoints = _toposolidPointsBuilder.GetPointsOf(this);
        SetSurfacePoints(AddPointsWithTolerance(GetSurfacePoints(), toposolidPoints));
    }

    private void AddConvertedLoopPoints()
    {
        IList<XYZ> loopPoints = _curveLoopConverter.ConvertToPoints(this);
        SetSurfacePoints(AddPointsWithTolerance(GetSurfacePoints(), loopPoints));
    }

    /// <summary>
    /// Every merge in this class goes through here with the same fixed tolerance.
    /// </summary>
    private IList<XYZ> AddPointsWithTolerance(IList<XYZ> existingPoints, IList<XYZ> newPoints)
    {
        return _comparer.AddPointsWithTolerance(existingPoints, newPoints, 0.0032808398950131233);
    }

    /// <summary>
    /// Unlike the Toposolid path, this adds no converted points. Both lists are only reduced to
    /// distinct points before trimming.
    /// </summary>
    private void ModifyTopography()
    {
        SetCurveLoops(CreateMergedTopoCurveLoops());
        SetSurfacePoints(
          _comparer.InitialiseAndDistinct(
              GetSurfacePoints(), 0.0032808398950131233, true
          ).ToList()
        );
        SetExtraPoints(
          _comparer.InitialiseAndDistinct(
              GetExtraPoints(), 0.0032808398950131233, true
          ).ToList()
        );
        _trimmedPoints = CollectPointsToAddIfTopographyHost(GetSurfacePoints());
        _excludedPoints = GetExtraPoints().Except(CollectPointsToAddIfTopographyHost(GetExtraPoints())).ToList();
    }

    /// <summary>
    /// Empty input is ignored. Other points are merged with tolerance rather than appended
    /// outright.
    /// </summary>
    public void AppendLines(IList<XYZ> points)
    {
        if (!points.Any())
        {
            return;
        }

        SetSurfacePoints(AddPointsWithTolerance(GetSurfacePoints(), points));
    }

    public void RefreshState()
    {
        SetSkipped(IsOutdated());
    }

    /// <summary>
    /// The checks run in this order on purpose. HasStoredPoints rejects a missing or invalid host
    /// before HasKindChanged reads its kind, which throws for any element that is neither kind.
    /// </summary>
    private bool IsOutdated()
    {
        if (IsSkipped())
        {
            return true;
        }
        if (GetHostId().Equals(ElementId.InvalidElementId))
        {
            return true;
        }
        if (!HasStoredPoints())
        {
            return true;
        }
        if (HasKindChanged())
        {
            return true;
        }
        if (HasParameterChanged())
        {
            return true;
        }
        return HavePointsChanged();
    }

    private bool HasStoredPoints()
    {
        Element element = _doc.GetElement(GetHostId());
        if (!(element?.IsValidObject == true))
        {
            return false;
        }
        // The host counts as having stored points only if it carries extensible storage under the
        // point source's schema id.
        return new ExtensibleStorageFilter(_pointSource.PointSetId()).PassesFilter(element);
    }

    private bool HavePointsChanged()
    {
        // A path built in either direction, using the small fixed tolerance, means the extra
        // points differ from the captured mesh points.
        return _pointPathBuilder.BuildPath(_initialPoints, GetExtraPoints(), false, 0.0003).Any()
            || _pointPathBuilder.BuildPath(GetExtraPoints(), _initialPoints, false, 0.0003).Any();
    }

    private bool HasParameterChanged()
    {
        // Only Toposolid hosts are compared. A TopographySurface never counts as a parameter
        // change.
        Toposolid toposolid = _doc.GetElement(GetHostId()) as Toposolid;
        if (toposolid == null)
        {
            return false;
        }

        int current = GetParameterValue(toposolid);
        int expected = GetExpectedParameterValue();
        return current != expected;
    }

    private int GetExpectedParameterValue()
    {
        return _elementEditor.GetSettings().GetValue();
    }

    private int GetParameterValue(Toposolid toposolid)
    {
        // A missing parameter and a stored 0 both read as 2. So a stored 0 matches a settings
        // value of 2, and no change is reported.
        int value = toposolid.get_Parameter(ComparedParameter)?.AsInteger() ?? 2;
        if (value == 0)
        {
            value = 2;
        }
        return value;
    }

    private bool HasKindChanged()
    {
        Element element = _doc.GetElement(GetHostId());
        return !GetSurfaceKind(element).Equals(GetKind());
    }

    private SurfaceKind GetSurfaceKind(Element element)
    {
        if (element is TopographySurface)
        {
            return SurfaceKind.TopographySurface;
        }
        if (element is Toposolid)
        {
            return SurfaceKind.Toposolid;
        }
        // Any element that is neither a TopographySurface nor a Toposolid throws here.
        throw new Exception();
    }

    /// <summary>
    /// Unlike the point overload, this replaces the cut lines outright instead of merging into
    /// them.
    /// </summary>
    public void AppendLines(IList<Line> lines)
    {
        SetCutLines(lines);
    }
}
