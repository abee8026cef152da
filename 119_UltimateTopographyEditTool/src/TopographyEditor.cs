/*
 * Edits a Revit topography element through a profile-editing interface. It can change point
 * elevations, move points, remove points and rebuild the boundary, holding the element in a
 * surface wrapper and the document handles in fields. Most edits run in the same order: change the
 * wrapper, register the points with the segment manager, move the profile points inside a
 * transaction, convert their lines, then restore the face collector. When the failure processor
 * asks for a message about points outside the boundary and the user accepts it, the surface is
 * cloned and the edit is repeated on the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.PointsOutsideTheBoundaryMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopographyEditor : IProfileEditor
{
    /// <summary>
    /// The readonly collaborators are all injected by the constructor, and every operation below
    /// delegates to them.
    /// </summary>
    private readonly IFaceCollector faceCollector;
    private readonly ISegmentManager segmentManager;
    private readonly FailureProcessorBase failureProcessor;
    private readonly IPointsOutsideTheBoundaryMessage pointsOutsideTheBoundaryMessage;
    private readonly ITransformer transformer;
    private readonly ISolidFactory solidFactory;
    private readonly ICurveValidator curveValidator;
    private readonly IRTreeXYZComparer rTreeXYZComparer;
    private readonly ICurveIndex curveIndex;
    private readonly ISpatialIndexer spatialIndexer;
    private readonly IPointFactory pointFactory;
    private readonly ICurveWriter curveWriter;
    /// <summary>
    /// The document and UI document handles are used for transactions, element lookup and view
    /// refresh, so they must be set before any method that reaches those calls.
    /// </summary>
    private Document document;
    private UIDocument uiDocument;
    /// <summary>
    /// The current surface wrapper. Most public methods first check it with HasSurface or
    /// IsSurfaceReady, both of which treat null as absent.
    /// </summary>
    private ITopographyElement surface;
    private UIApplication uiApplication;

    public TopographyEditor(IFaceCollector faceCollector, ISegmentManager segmentManager, FailureProcessorBase failureProcessor, IPointsOutsideTheBoundaryMessage pointsOutsideTheBoundaryMessage, ITransformer transformer, ISolidFactory solidFactory, ICurveValidator curveValidator, IRTreeXYZComparer rTreeXYZComparer, ICurveIndex curveIndex, ISpatialIndexer spatialIndexer, IPointFactory pointFactory, ICurveWriter curveWriter)
    {
        this.faceCollector = faceCollector;
        this.segmentManager = segmentManager;
        this.failureProcessor = failureProcessor;
        this.pointsOutsideTheBoundaryMessage = pointsOutsideTheBoundaryMessage;
        this.transformer = transformer;
        this.solidFactory = solidFactory;
        this.curveValidator = curveValidator;
        this.rTreeXYZComparer = rTreeXYZComparer;
        this.curveIndex = curveIndex;
        this.spatialIndexer = spatialIndexer;
        this.pointFactory = pointFactory;
        this.curveWriter = curveWriter;
    }

    /// <summary>
    /// Replaces the working wrapper. The out-of-boundary paths call this with a clone, so later
    /// steps act on the copy.
    /// </summary>
    private void SetSurface(ITopographyElement value)
    {
        surface = value;
    }

    /// <summary>
    /// Only points whose target elevation differs from their current Z go through the pipeline. The
    /// surface wrapper is updated first, then the profile points are moved, converted and the face
    /// collector is restored.
    /// </summary>
    public void ApplyElevations(IList<IProfilePoint> points, IList<double> elevations)
    {
        (IList<IProfilePoint> changedPoints, IList<double> changedElevations) = FilterChangedElevations(points, elevations);
        if (!changedPoints.Any())
            return;

        SetSurfaceElevations(changedPoints, changedElevations);
        AddSegments(changedPoints.ToList());
        UpdateElevations(changedPoints, changedElevations);
        ConvertPoints(changedPoints);
        faceCollector.Restore();
    }

    /// <summary>
    /// The loop runs over points.Count, so elevations needs at least as many entries as points. For
    /// example, Z=10.0 with target 10.000005 differs by 5e-6, is under 1e-5 and is dropped; a
    /// target of 10.5 is kept.
    /// </summary>
    private (IList<IProfilePoint> Points, IList<double> Elevations) FilterChangedElevations(IList<IProfilePoint> points, IList<double> elevations)
    {
        List<IProfilePoint> list = new List<IProfilePoint>();
        List<double> list2 = new List<double>();
        for (int i = 0; i < points.Count; i++)
        {
            IProfilePoint point = points[i];
            double elevation = elevations[i];
            if (!(Math.Abs(point.GetPosition().Z - elevation) < 1E-05))
            {
                list.Add(point);
                list2.Add(elevation);
            }
        }
        return (list, list2);
    }

    /// <summary>
    /// Builds one copy of height per point, so every point is brought to the same level through
    /// ApplyElevations. Points already at that height are skipped there.
    /// </summary>
    public void ApplyUniformElevation(IList<IProfilePoint> points, double height)
    {
        List<double> list = Enumerable.Range(0, points.Count).Select(index => height).ToList();
        ApplyElevations(points, list);
    }

    /// <summary>
    /// Without a valid surface, the wrapper step is skipped while the caller still moves the
    /// profile points.
    /// </summary>
    private void SetSurfaceElevations(IList<IProfilePoint> points, IList<double> elevations)
    {
        if (!HasSurface())
            return;

        surface.SetPointElevations(points, elevations);
    }

    /// <summary>
    /// Takes the distinct points of every command held by the face collector and tries to move them
    /// all by the offset. It returns TryMovePoints' result.
    /// </summary>
    public bool ContainsPoint(XYZ offset)
    {
        List<IProfilePoint> list = faceCollector.GetCommands().SelectMany(command => command.Points).Distinct().ToList();
        return TryMovePoints(list, offset);
    }

    /// <summary>
    /// Returns false for a zero offset, for no points, or when the surface move is refused. The
    /// boundary lines are read before anything moves, so UpdateBoundary can still find lines ending
    /// at the old positions.
    /// </summary>
    public bool TryMovePoints(IList<IProfilePoint> points, XYZ offset)
    {
        if (offset.IsZeroLength())
            return false;

        if (!points.Any())
            return false;

        IList<Line> boundaryLines = curveIndex.GetBoundaryLines();
        if (!MoveSurfacePoints(points, offset))
            return false;

        AddSegments(points.ToList());
        MovePoints(points, offset);
        ConvertPoints(points);
        faceCollector.Restore();
        // Boundary lines are rebuilt only for wrappers that are not TopographyMeshEditor.
        if (!(surface is TopographyMeshEditor))
            UpdateBoundary(boundaryLines, points, offset);

        return true;
    }

    /// <summary>
    /// The points have already moved, so translating their positions by the negated offset gives
    /// their old positions. The dictionary maps old to new: with offset (2,0,0), a point now at
    /// (5,1,0) is keyed by (3,1,0). Two points with the same old position would make ToDictionary
    /// throw.
    /// </summary>
    private void UpdateBoundary(IList<Line> boundaryLines, IList<IProfilePoint> points, XYZ offset)
    {
        Transform translation = Transform.CreateTranslation(offset.Negate());
        Dictionary<XYZ, XYZ> dictionary = points.Select(point => point.GetPosition()).ToDictionary(position => translation.OfPoint(position), position => position);
        List<XYZ> list = dictionary.Select(pair => pair.Key).ToList();
        IList<Line> list2 = FindLinesThroughPoints(boundaryLines, list);
        IList<Line> inputBoundary = RemapLines(list2, dictionary);
        // The remapped lines are applied without adding missing points.
        TrySetBoundary(inputBoundary.Cast<Curve>().ToList(), false);
    }

    /// <summary>
    /// The R-tree gives coarse candidates within 0.001. Each candidate is kept only if one of its
    /// endpoints lies within 1e-5 of a queried point. The set keeps a line found from several
    /// points only once, and only Line instances are returned.
    /// </summary>
    private IList<Line> FindLinesThroughPoints(IList<Line> boundaryLines, IList<XYZ> points)
    {
        RTree.RTree<Curve> rTree = spatialIndexer.BuildCurveTree2(boundaryLines.Cast<Curve>().ToList(), 0.001);
        HashSet<Curve> hashSet = new HashSet<Curve>();
        foreach (XYZ xYZ in points)
        {
            RTree.Rectangle item = spatialIndexer.CreateBounds(xYZ, 0.001);
            foreach (Curve value in rTree.Intersects(item)
                         .Where(curve => !hashSet.Contains(curve))
                         .Where(curve => HasEndPointAt(curve, xYZ))
                         .ToList())
            {
                if (!hashSet.Contains(value))
                    hashSet.Add(value);
            }
        }
        return hashSet.OfType<Line>().ToList();
    }

    /// <summary>
    /// Checks both endpoints (index 0 and 1) against the 1e-5 distance.
    /// </summary>
    private bool HasEndPointAt(Curve curve, XYZ point)
    {
        return (from i in Enumerable.Range(0, 2)
                select curve.GetEndPoint(i)).Any(endPoint => endPoint.DistanceTo(point) < 1e-05);
    }

    /// <summary>
    /// Indexes the old positions, then rewrites each line's endpoints. Lines that RemapLine rejects
    /// come back as null and are filtered out.
    /// </summary>
    private IList<Line> RemapLines(IList<Line> boundaryLines, Dictionary<XYZ, XYZ> dictionary)
    {
        RTree.RTree<XYZ> rTree = spatialIndexer.BuildCurveTree2(dictionary.Select(pair => pair.Key).ToList(), 0.001);
        List<Line> list = (from Line line in boundaryLines
                           select RemapLine(line, rTree, dictionary)).ToList();

        return list.Where(line => line != null).ToList();
    }

    /// <summary>
    /// An endpoint that matches an old position within 1e-5 is replaced by that point's new
    /// position; any other endpoint stays where it is. If both ends move onto nearly the same spot,
    /// the result is shorter than 0.00328 and the line is dropped instead of being built.
    /// </summary>
    private Line RemapLine(Line line, RTree.RTree<XYZ> rTree, Dictionary<XYZ, XYZ> dictionary)
    {
        List<XYZ> list = (from i in Enumerable.Range(0, 2)
                          select line.GetEndPoint(i)).ToList();
        List<XYZ> list2 = new List<XYZ>();
        foreach (XYZ point in list)
        {
            RTree.Rectangle rectangle = spatialIndexer.CreateBounds(point, 0.001);
            XYZ xYZ = (from candidate in rTree.Intersects(rectangle)
                       where candidate.DistanceTo(point) < 1e-05
                       select candidate).FirstOrDefault();
            if (xYZ == null)
            {
                list2.Add(point);
            }
            else
            {
                list2.Add(dictionary[xYZ]);
            }
        }
        if (list2.Count != 2)
            return null;

        if (list2[0].DistanceTo(list2[1]) < 0.0032808398950131233)
            return null;

        return Line.CreateBound(list2[0], list2[1]);
    }

    /// <summary>
    /// With no surface there is nothing to move on the element, so the move counts as successful.
    /// Otherwise the result depends on whether a failure message is needed and whether it is
    /// accepted.
    /// </summary>
    private bool MoveSurfacePoints(IList<IProfilePoint> points, XYZ offset)
    {
        if (!HasSurface())
            return true;

        surface.MovePoints2(points, offset);
        return !failureProcessor.IsMessagePostingNeeded || PostOutsideBoundaryMessage(points, offset);
    }

    /// <summary>
    /// Adds the current positions to the surface and posts the failing points. A declined message
    /// returns false and stops the move; an accepted one clones the surface and repeats the move on
    /// the clone. The inner result is not checked.
    /// </summary>
    private bool PostOutsideBoundaryMessage(IList<IProfilePoint> points, XYZ offset)
    {
        List<XYZ> listOfPoints = points.Select(point => point.GetPosition()).ToList();
        AddSurfacePoints(listOfPoints);
        if (!pointsOutsideTheBoundaryMessage.Post(document, failureProcessor.FailingPoints))
            return false;

        ITopographyElement clonedSurface = CloneSurface();
        SetSurface(clonedSurface);
        MoveSurfacePoints(points, offset);
        return true;
    }

    /// <summary>
    /// Removes the points, clears the face collector's commands, then refreshes the collector
    /// against the document.
    /// </summary>
    public void DeletePoints(IList<IProfilePoint> points)
    {
        RemovePoints(points);
        ResetCommands();
        faceCollector.Refresh(document);
    }

    /// <summary>
    /// The command list is cleared once inside a named transaction and once more after it commits.
    /// </summary>
    private void ResetCommands()
    {
        using (Transaction transaction = new Transaction(document))
        {
            transaction.Start(StringResolver.Lookup2(-1193607428));
            faceCollector.SetCommands(new List<IEditCommand>());
            transaction.Commit();
        }
        faceCollector.SetCommands(new List<IEditCommand>());
    }

    /// <summary>
    /// Tries the direct route first; if the surface refuses the points, it falls back to deleting
    /// the surface and writing the points as profile points.
    /// </summary>
    private void RemovePoints(IList<IProfilePoint> points)
    {
        if (TryRemovePointsDirectly(points))
            return;

        RemovePointsFromSurface(points);
    }

    private void RemovePointsFromSurface(IList<IProfilePoint> points)
    {
        DeleteActiveSurface();
        AddSegments(points);
        WritePoints(points);
    }

    /// <summary>
    /// Deletion happens only when a valid surface exists.
    /// </summary>
    private void DeleteActiveSurface()
    {
        if (!HasActiveSurface())
            return;

        surface.DeleteSurface(document);
    }

    /// <summary>
    /// Returns false for a null or invalid id, or for an id with no element; otherwise it returns
    /// the element's IsValidObject.
    /// </summary>
    private bool IsElementValid(ElementId id)
    {
        if (id != null && !id.Equals(ElementId.InvalidElementId))
        {
            return document.GetElement(id)?.IsValidObject ?? false;
        }
        return false;
    }

    /// <summary>
    /// Uses the same test as HasSurface.
    /// </summary>
    public bool HasActiveSurface()
    {
        return HasSurface();
    }

    /// <summary>
    /// An empty list does nothing. Otherwise the work branches on whether a valid surface exists.
    /// </summary>
    public void HandlePointRemoval(IList<IProfilePoint> points)
    {
        if (!points.Any())
            return;

        if (!HasSurface())
        {
            HandlePointRemovalWithoutSurface(points);
            return;
        }
        HandlePointRemovalOnSurface(points);
    }

    /// <summary>
    /// Without a valid surface, accepted points are only converted inside SplitBySegmentValidity,
    /// the segment manager's pending points go to the wrapper, and rejected points are written as
    /// profile points.
    /// </summary>
    private void HandlePointRemovalWithoutSurface(IList<IProfilePoint> points)
    {
        List<IProfilePoint> rejected = SplitBySegmentValidity(points).Rejected;
        IList<IProfilePoint> pendingPoints = segmentManager.GetPendingPoints();
        surface.AddPoints(pendingPoints);
        WritePoints(rejected);
    }

    /// <summary>
    /// Accepted points are added to the surface by position and rejected ones are written out. If
    /// the failure processor then asks for a message, the accepted points go to
    /// PostPointsOutsideMessage.
    /// </summary>
    private void HandlePointRemovalOnSurface(IList<IProfilePoint> points)
    {
        (List<IProfilePoint> accepted, List<IProfilePoint> rejected) = SplitBySegmentValidity(points);
        List<XYZ> positions = accepted.Select(point => point.GetPosition()).ToList();
        AddSurfacePoints(positions);
        WritePoints(rejected);
        if (failureProcessor.IsMessagePostingNeeded)
            PostPointsOutsideMessage(accepted);
    }

    private void AddSurfacePoints(List<XYZ> points)
    {
        if (CollectionHelper.IsNullOrEmpty(points))
            return;

        surface.AddPoints(points);
    }

    /// <summary>
    /// If the message is declined, the points are written as profile points. If it is accepted, the
    /// surface is cloned and the whole removal is rerun on the clone with the same points.
    /// </summary>
    private void PostPointsOutsideMessage(IList<IProfilePoint> points)
    {
        segmentManager.AddSegments(points);
        if (!pointsOutsideTheBoundaryMessage.Post(document, failureProcessor.FailingPoints))
        {
            WritePoints(points);
            return;
        }
        ITopographyElement clonedSurface = CloneSurface();
        SetSurface(clonedSurface);
        HandlePointRemoval(points);
    }

    private ITopographyElement CloneSurface()
    {
        return transformer.Clone(surface);
    }

    /// <summary>
    /// Points are handled from lowest to highest Z, so Z values 3, 1, 2 are processed as 1, 2, 3.
    /// Each valid point has its lines converted on its own, in that order, before the next point is
    /// checked.
    /// </summary>
    private (List<IProfilePoint> Accepted, List<IProfilePoint> Rejected) SplitBySegmentValidity(IList<IProfilePoint> points)
    {
        List<IProfilePoint> list = new List<IProfilePoint>();
        List<IProfilePoint> list2 = new List<IProfilePoint>();
        foreach (IProfilePoint item in points.OrderBy(point => point.GetPosition().Z).ToList())
        {
            if (segmentManager.IsValidSegment(item))
            {
                segmentManager.ConvertLines(new List<IProfilePoint>
                {
                    item
                });
                list.Add(item);
            }
            else
                list2.Add(item);
        }
        return (list, list2);
    }

    /// <summary>
    /// Returns InvalidElementId when no valid surface is loaded.
    /// </summary>
    public ElementId GetSurfaceId()
    {
        if (!HasSurface())
            return ElementId.InvalidElementId;

        return surface.Id;
    }

    /// <summary>
    /// Always false without a valid surface.
    /// </summary>
    public bool ContainsSurfacePoint(XYZ point)
    {
        return HasSurface() && surface.IsBoundaryPoint2(point);
    }

    public bool IsSurfaceValid()
    {
        return surface.IsSurfaceValid();
    }

    public IList<Curve> GetBoundaryCurves()
    {
        return surface.GetBoundaryCurves();
    }

    public ITopographyElement GetSurface()
    {
        return surface;
    }

    /// <summary>
    /// Only acts when the wrapper reports no valid surface; then the curve endpoints are pushed
    /// through HandlePointRemoval as new points.
    /// </summary>
    private void UpdateBoundaryPoints(IList<Curve> curves)
    {
        if (surface.HasValidSurface())
            return;

        AddBoundaryPoints(curves);
    }

    private void AddBoundaryPoints(IList<Curve> curves)
    {
        IList<IProfilePoint> points = CreatePointsFromCurves(curves);
        HandlePointRemoval(points);
    }

    /// <summary>
    /// Collects both endpoints of every curve and merges those within 0.00328 of each other before
    /// creating points. Two lines sharing a corner give four endpoints but three points.
    /// </summary>
    private IList<IProfilePoint> CreatePointsFromCurves(IList<Curve> curves)
    {
        List<XYZ> points = curves.SelectMany(curve => Enumerable.Range(0, 2).Select(curve.GetEndPoint)).ToList();
        return rTreeXYZComparer.InitialiseAndDistinct(points, 0.0032808398950131233, false).Select(CreatePoint).ToList();
    }

    public void DeleteSurface()
    {
        DeleteActiveSurface();
    }

    /// <summary>
    /// Wraps the element with this id in the model that matches kind. Any kind other than
    /// TopographySurface takes the Toposolid path. An element of the wrong class is passed on as
    /// null by the as cast.
    /// </summary>
    public void LoadSurface(int id, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType kind)
    {
        ElementId elementId = new ElementId(id);
        surface = CreateSurface(elementId, kind);
    }

    /// <summary>
    /// Returns false without a valid surface, when the surface is not ready, or for an empty curve
    /// list; otherwise it applies the boundary and returns true.
    /// </summary>
    public bool TrySetBoundary(IList<Curve> curves, bool addMissingPoints)
    {
        if (!HasSurface())
            return false;

        if (!IsSurfaceReady())
            return false;

        if (!curves.Any())
            return false;

        SetBoundary(curves, addMissingPoints);
        return true;
    }

    /// <summary>
    /// Curves become point lists through GetPolylines. Optional missing points are added first,
    /// then each point list is turned into consecutive lines that are passed to the surface.
    /// </summary>
    private void SetBoundary(IList<Curve> curves, bool addMissingPoints)
    {
        if (!curves.Any())
            return;

        IList<IList<XYZ>> polylines = GetPolylines(curves);
        if (addMissingPoints)
            AddMissingPoints(curves, polylines);

        List<Line> lines = polylines.SelectMany(CreateLines).ToList();
        surface.AddPoints(lines);
    }

    /// <summary>
    /// Collects the document's DirectShape elements, keeping only non-null, valid objects.
    /// </summary>
    private IList<Element> GetDirectShapes()
    {
        return new FilteredElementCollector(document)
            .OfClass(typeof(DirectShape))
            .Where(element => element != null)
            .Where(element => element.IsValidObject)
            .ToList();
    }

    /// <summary>
    /// Merges all polyline points with the finer 0.000328 tolerance and keeps those the segment
    /// manager accepts. It creates them as silent points and routes them through HandlePointRemoval
    /// like any other added points.
    /// </summary>
    private void AddMissingPoints(IList<Curve> curves, IList<IList<XYZ>> polylines)
    {
        IList<XYZ> distinctPoints = rTreeXYZComparer.InitialiseAndDistinct(polylines.SelectMany(polyline => polyline).ToList(), 0.00032808398950131233, true);
        IList<XYZ> validPoints = FilterValidPoints(distinctPoints);
        if (validPoints.Any())
        {
            IList<IProfilePoint> createdPoints = CreateSilentPoints(validPoints);
            HandlePointRemoval(createdPoints);
        }
    }

    /// <summary>
    /// A transaction is started only when the document is not already modifiable, because Revit
    /// does not allow a new transaction while one is open. Otherwise the points are created inside
    /// the caller's transaction.
    /// </summary>
    private IList<IProfilePoint> CreateSilentPoints(IList<XYZ> points)
    {
        bool startTransaction = !document.IsModifiable;
        using (Transaction transaction = new Transaction(document))
        {
            if (startTransaction)
                transaction.Start(StringResolver.Lookup2(-1193607474));

            List<IProfilePoint> createdPoints = points.Select(CreateSilentPoint).ToList();
            if (startTransaction)
                transaction.Commit();

            return createdPoints;
        }
    }

    /// <summary>
    /// Near-duplicate points are merged first, so no line joins two almost coincident points. A
    /// polyline with n distinct points gives n-1 lines, and one with fewer than two gives none.
    /// </summary>
    private IList<Line> CreateLines(IList<XYZ> polyline)
    {
        List<Line> lines = new List<Line>();
        IList<XYZ> distinctPoints = rTreeXYZComparer.InitialiseAndDistinct(polyline, 0.0032808398950131233, false);
        for (int i = 0; i < distinctPoints.Count - 1; i++)
        {
            lines.Add(Line.CreateBound(distinctPoints[i], distinctPoints[i + 1]));
        }
        return lines;
    }

    private IList<XYZ> FilterValidPoints(IList<XYZ> points)
    {
        return points.Where(IsValidPoint).ToList();
    }

    /// <summary>
    /// Returns false when there is no ready surface; otherwise the curve validator checks the curve
    /// against the surface's boundary lines.
    /// </summary>
    public bool IsCurveWithinBoundary(Curve curve)
    {
        if (!HasSurface())
            return false;

        if (!IsSurfaceReady())
            return false;

        IList<Line> boundaryLines = surface.GetBoundaryLines();
        return curveValidator.IsValidCurve(curve, boundaryLines);
    }

    /// <summary>
    /// Returns an empty list rather than null when no ready surface exists.
    /// </summary>
    public IList<CreaseLine> GetCreaseLines()
    {
        if (!HasSurface())
            return new List<CreaseLine>();

        if (!IsSurfaceReady())
            return new List<CreaseLine>();

        return surface.GetCreaseLines();
    }

    /// <summary>
    /// Skips empty input and surfaces that are missing or not ready.
    /// </summary>
    public void EvaluateLines(IList<Line> lines)
    {
        if (!lines.Any())
            return;

        if (!HasSurface())
            return;

        if (!IsSurfaceReady())
            return;

        surface.Evaluate(lines);
    }

    /// <summary>
    /// Reports 0 when no surface is active.
    /// </summary>
    public int GetPointCount()
    {
        if (!HasActiveSurface())
            return 0;

        return surface.GetPointCount();
    }

    public void OffsetSurface(double offset)
    {
        if (!HasActiveSurface())
            return;

        surface.SetElevationOffset(offset);
    }

    /// <summary>
    /// Returns an empty list rather than null when no valid surface exists.
    /// </summary>
    public IList<XYZ> GetPoints()
    {
        if (!HasSurface())
            return new List<XYZ>();

        return surface.GetPoints();
    }

    public IList<IList<Curve>> GetCurveLoops()
    {
        if (!HasActiveSurface())
            return new List<IList<Curve>>();

        return surface.GetCurveLoops();
    }

    /// <summary>
    /// Null-safe; a missing wrapper counts as not ready. This checks IsSurfaceValid, while
    /// HasSurface checks HasValidSurface.
    /// </summary>
    private bool IsSurfaceReady()
    {
        return surface?.IsSurfaceValid() ?? false;
    }

    private ITopographyElement CreateSurface(ElementId id, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType kind)
    {
        Element element = document.GetElement(id);
        switch (kind)
        {
            case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface:
                return new TopographySurfaceModel(document, element as TopographySurface);
            case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid:
                return solidFactory.CreateSolid(document, element as Toposolid, true);
            default:
                return solidFactory.CreateSolid(document, element as Toposolid, true);
        }
    }

    /// <summary>
    /// Null-safe; a missing wrapper counts as no surface.
    /// </summary>
    private bool HasSurface()
    {
        return surface?.HasValidSurface() ?? false;
    }

    /// <summary>
    /// An empty list counts as handled, so RemovePoints does not fall back to deleting the surface.
    /// </summary>
    private bool TryRemovePointsDirectly(IList<IProfilePoint> points)
    {
        if (!points.Any())
            return true;

        if (!CanRemovePoints(points))
            return false;

        AddSegments(points.ToList());
        WritePoints(points.ToList());
        return true;
    }

    /// <summary>
    /// Without an active surface, removal is allowed. Otherwise the result of adding the points to
    /// the surface decides.
    /// </summary>
    private bool CanRemovePoints(IList<IProfilePoint> points)
    {
        if (!HasActiveSurface())
            return true;

        return surface.AddPoints(points);
    }

    /// <summary>
    /// Writes the points through the curve writer and refreshes every open view so the change shows
    /// at once.
    /// </summary>
    private void WritePoints(IList<IProfilePoint> points)
    {
        curveWriter.WriteProfilePoints(document, points);
        uiDocument.UpdateAllOpenViews();
    }

    private void ConvertPoints(IList<IProfilePoint> points)
    {
        segmentManager.ConvertLines(points.ToList());
    }

    private void AddSegments(IList<IProfilePoint> points)
    {
        segmentManager.AddSegments(points);
    }

    /// <summary>
    /// The surface edit scope wraps the transaction. Each point moves only vertically, by target
    /// minus current Z: Z=10 with target 12.5 moves by BasisZ*2.5.
    /// </summary>
    private void UpdateElevations(IList<IProfilePoint> points, IList<double> elevations)
    {
        using (surface.BeginEdit())
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringResolver.Lookup2(-1193607465));
                for (int i = 0; i < points.Count; i++)
                {
                    IProfilePoint item = points[i];
                    item.Move(surface, XYZ.BasisZ * (elevations[i] - item.GetPosition().Z));
                }
                transaction.Commit();
            }
        }
    }

    /// <summary>
    /// Uses the same edit scope and transaction name as UpdateElevations, but every point moves by
    /// the same offset.
    /// </summary>
    private void MovePoints(IList<IProfilePoint> points, XYZ pointOffset)
    {
        using (surface.BeginEdit())
        {
            using (Transaction transaction = new Transaction(document))
            {
                transaction.Start(StringResolver.Lookup2(-1193607465));
                foreach (IProfilePoint item in points)
                {
                    item.Move(surface, pointOffset);
                }
                transaction.Commit();
            }
        }
    }

    public void SetSurfaceElement(ElementId id)
    {
        surface.OnSurfaceChanged(id);
    }

    /// <summary>
    /// Notifies the wrapper, then redraws all open views.
    /// </summary>
    public void RefreshSurface()
    {
        surface.Notify();
        uiDocument.UpdateAllOpenViews();
    }

    /// <summary>
    /// Quietly ignored when no wrapper is loaded.
    /// </summary>
    public void SetSurfaceType(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType value)
    {
        if (surface == null)
            return;

        surface.Type = value;
    }

    /// <summary>
    /// Uses the point factory with its last flag false; CreateSilentPoint passes true.
    /// </summary>
    private IProfilePoint CreatePoint(XYZ position)
    {
        return pointFactory.CreatePoint(document, position, false);
    }

    private IProfilePoint CreateSilentPoint(XYZ position)
    {
        return pointFactory.CreatePoint(document, position, true);
    }

    private bool IsValidPoint(XYZ position)
    {
        return segmentManager.IsValidPoint(position);
    }
}
