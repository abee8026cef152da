/*
 * Builds a Revit Toposolid from a list of triangles. Build stores the document in a field that
 * every helper reads, so it has to run before any of them. It then chains boundary loops from the
 * triangles' edges and shifts the triangles vertically so their lowest point lands on the selected
 * level's elevation. Next it creates the toposolid from the points inside those loops, moves its
 * shape vertices to heights sampled from the triangles, and draws split lines along boundary
 * lines. Last, the height offset parameter receives the negated shift, and each phase is wrapped
 * in logger steps whose counts match the child steps started inside them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own global classes, with 177's: other parts hold global classes of the same names

#nullable disable

internal sealed partial class ToposolidSurfaceBuilder : ToposolidBuilderBase
{
  /// <summary>
  /// Built-in parameter written by SetHeightOffset and read back by GetBaseElevation, so vertex
  /// offsets and the final offset go through the same value.
  /// </summary>
  private const BuiltInParameter HeightOffsetParameter = (BuiltInParameter) (-1155255);

  private readonly ITriangleTransformer triangleTransformer;
  private readonly IPointMerger pointMerger;
  private readonly ISpatialIndexFactory spatialIndexFactory;
  private readonly IElevationSampler elevationSampler;
  private readonly IBoundaryExtractor boundaryExtractor;
  private readonly IPointConverter pointConverter;
  private readonly ICurveLoopBuilder curveLoopBuilder;
  private readonly IEdgeProvider edgeProvider;
  private readonly ICancellationChecker cancellationChecker;
  private readonly INewLogger logger;
  private Document document;
  /// <summary>
  /// Used both when building the vertex R-tree in DrawSplitLines and for each query rectangle in
  /// FindNearestVertex; a line endpoint with no slab vertex inside that range gets no split line.
  /// </summary>
  private double searchTolerance = 0.16666666666666666;

  public ToposolidSurfaceBuilder(
    ITriangleTransformer triangleTransformer,
    IPointMerger pointMerger,
    ISpatialIndexFactory spatialIndexFactory,
    IElevationSampler elevationSampler,
    IBoundaryExtractor boundaryExtractor,
    IPointConverter pointConverter,
    ICurveLoopBuilder curveLoopBuilder,
    IEdgeProvider edgeProvider,
    ICancellationChecker cancellationChecker,
    INewLogger logger)
  {
    // All ten services are stored as given; the document is not known here and arrives later
    // through Build.
    this.triangleTransformer = triangleTransformer;
    this.pointMerger = pointMerger;
    this.spatialIndexFactory = spatialIndexFactory;
    this.elevationSampler = elevationSampler;
    this.boundaryExtractor = boundaryExtractor;
    this.pointConverter = pointConverter;
    this.curveLoopBuilder = curveLoopBuilder;
    this.edgeProvider = edgeProvider;
    this.cancellationChecker = cancellationChecker;
    this.logger = logger;
  }

  /// <summary>
  /// Returns null for an empty triangle list, before any document state is set, and also when
  /// creation fails or is cancelled. The 4 given to the outer step matches its four children:
  /// boundary loops, the offset step, CreateAndSplit and SetHeightOffset.
  /// </summary>
  public Element Build(
    Document revitDocument,
    ISurfaceSettings settings,
    IList<ITriangle> triangles)
  {
    if (!triangles.Any<ITriangle>())
      return (Element) null;
    this.SetDocument(revitDocument);
    EnvStep envStep1 = this.logger.StartNewStep(4);
    // Loops come from the original triangles, while creation below works with the shifted ones.
    IList<CurveLoop> boundaryLoops = this.CreateBoundaryLoops(triangles);
    EnvStep envStep2 = this.logger.StartNewStep(1);
    double elevationOffset = this.GetElevationOffset(settings, triangles);
    IList<ITriangle> shiftedTriangles = this.TranslateTriangles(triangles, elevationOffset);
    this.logger.FinishStep(envStep2);
    Toposolid toposolid = this.CreateAndSplit(shiftedTriangles, settings, boundaryLoops);
    if (toposolid == null)
      return (Element) null;
    // Worked example: lowest triangle Z of 10 on a level at 3 gives an offset of -7, so the
    // surface is built with its lowest point at 3 and the parameter is then set to 7.
    this.SetHeightOffset(toposolid, -elevationOffset);
    this.logger.FinishStep(envStep1);
    return (Element) toposolid;
  }

  private IList<CurveLoop> CreateBoundaryLoops(IList<ITriangle> triangles)
  {
    EnvStep envStep = this.logger.StartNewStep(1);
    // Only the line half of each (line, triangle) pair from the edge provider is kept.
    List<IRevitLine> lines = this.edgeProvider.__n81e9fb880666b234d7d814e5(triangles).Select<(IRevitLine, ITriangle), IRevitLine>((Func<(IRevitLine, ITriangle), IRevitLine>) (tuple => tuple.Item1)).ToList<IRevitLine>();
    // Line groups from hcy are kept only when their first start point meets their last end point;
    // each is turned into a polygon loop and dropped if IFC validation rejects it. If none
    // survive, an empty loop list goes on to creation.
    List<CurveLoop> loops = new LineCommitter().hcy((IList<IRevitLine>) lines).Where<IList<IRevitLine>>(new Func<IList<IRevitLine>, bool>(this.IsClosed)).Select<IList<IRevitLine>, CurveLoop>(new Func<IList<IRevitLine>, CurveLoop>(this.ToCurveLoop)).Where<CurveLoop>(new Func<CurveLoop, bool>(this.IsValidLoop)).ToList<CurveLoop>();
    this.logger.FinishStep(envStep);
    return (IList<CurveLoop>) loops;
  }

  private void SetHeightOffset(Toposolid toposolid, double offset)
  {
    EnvStep envStep = this.logger.StartNewStep(1);
    // The null-conditional call leaves the toposolid unchanged when it has no such parameter.
    toposolid.get_Parameter(HeightOffsetParameter)?.Set(offset);
    this.logger.FinishStep(envStep);
  }

  private Toposolid CreateAndSplit(
    IList<ITriangle> triangles,
    ISurfaceSettings settings,
    IList<CurveLoop> boundaryLoops)
  {
    // Two children: creation under envStep2, and DrawSplitLines.
    EnvStep envStep1 = this.logger.StartNewStep(2);
    EnvStep envStep2 = this.logger.StartNewStep(1);
    Toposolid toposolid = this.CreateToposolid(triangles, settings, boundaryLoops);
    if (toposolid == null)
    {
      this.logger.FinishStep(envStep2);
      this.logger.FinishStep(envStep1);
      return (Toposolid) null;
    }
    // Regeneration comes before splitting, so the shape editor in DrawSplitLines reads vertices
    // after the elevation edits.
    this.document.Regenerate();
    this.logger.FinishStep(envStep2);
    this.DrawSplitLines(toposolid, triangles);
    // A cancel inside DrawSplitLines leaves split lines partly drawn; this check turns it into a
    // null result for Build.
    if (this.IsCancelled())
      return (Toposolid) null;
    return toposolid;
  }

  private void DrawSplitLines(Toposolid toposolid, IList<ITriangle> triangles)
  {
    EnvStep envStep1 = this.logger.StartNewStep(2);
    IList<Line> lines = this.GetBoundaryLines(triangles);
    // One child step per boundary line, each started around its SplitAlongLine call.
    EnvStep envStep2 = this.logger.StartNewStep(lines.Count);
    using (SlabShapeEditor slabShapeEditor = toposolid.GetSlabShapeEditor())
    {
      List<SlabShapeVertex> list = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList<SlabShapeVertex>();
      // The index is built once from the current vertices; split lines drawn in the loop add
      // nothing to it, so every lookup sees only the vertices present before the loop.
      RTree.RTree<SlabShapeVertex> tree = this.spatialIndexFactory.__n8fdc364f70661d7a5c866a38((IList<SlabShapeVertex>) list, this.searchTolerance);
      foreach (Line line in (IEnumerable<Line>) lines)
      {
        // Cancellation is checked before each line; on cancel both open steps are closed and the
        // remaining lines are skipped.
        if (this.IsCancelled())
        {
          this.logger.FinishStep(envStep2);
          this.logger.FinishStep(envStep1);
          return;
        }
        EnvStep envStep3 = this.logger.StartNewStep(1);
        this.SplitAlongLine(slabShapeEditor, tree, line);
        this.logger.FinishStep(envStep3);
      }
    }
    this.logger.FinishStep(envStep2);
    this.logger.FinishStep(envStep1);
  }

  private bool IsCancelled() => this.cancellationChecker.__n566f9f8fc236c7748b510de2();

  private void SplitAlongLine(
    SlabShapeEditor slabShapeEditor,
    RTree.RTree<SlabShapeVertex> tree,
    Line line)
  {
    // Both endpoints are mapped to their nearest slab vertex, misses are dropped, and Distinct
    // collapses two endpoints that hit the same vertex. A split therefore needs two different
    // vertices: a line whose ends both resolve to one vertex yields a one-item list and is
    // skipped.
    List<SlabShapeVertex> list = Enumerable.Range(0, 2).Select<int, XYZ>(new Func<int, XYZ>(line.GetEndPoint)).Select<XYZ, SlabShapeVertex>((Func<XYZ, SlabShapeVertex>) (point => this.FindNearestVertex(point.ToEnvPoint(), tree))).Where<SlabShapeVertex>((Func<SlabShapeVertex, bool>) (vi => vi != null)).Distinct<SlabShapeVertex>().ToList<SlabShapeVertex>();
    if (list.Count != 2)
      return;
    slabShapeEditor.DrawSplitLine(list[0], list[1]);
  }

  private SlabShapeVertex FindNearestVertex(EnvPoint point, RTree.RTree<SlabShapeVertex> tree)
  {
    PointLookupContext context = new PointLookupContext();
    context.Point = point;
    context.Owner = this;
    RTree.Rectangle rectangle = this.spatialIndexFactory.__n8fdc364f70661d7a5c866a38(context.Point, this.searchTolerance, false);
    // Candidates in the rectangle around the point are paired with a distance, filtered by the
    // context, and the closest wins. With no candidate, FirstOrDefault gives a default tuple whose
    // Item1 is null, which SplitAlongLine filters out.
    return tree.Intersects(rectangle).Select<SlabShapeVertex, (SlabShapeVertex, double)>(new Func<SlabShapeVertex, (SlabShapeVertex, double)>(context.ToDistance)).Where<(SlabShapeVertex, double)>(new Func<(SlabShapeVertex, double), bool>(context.IsWithinTolerance)).OrderBy<(SlabShapeVertex, double), double>((Func<(SlabShapeVertex, double), double>) (t => t.Item2)).FirstOrDefault<(SlabShapeVertex, double)>().Item1;
  }

  private IList<Line> GetBoundaryLines(IList<ITriangle> triangles)
  {
    EnvStep envStep = this.logger.StartNewStep(1);
    IList<Line> lines = this.boundaryExtractor.__na7f02d13343a9843024c13ab(this.document, triangles);
    this.logger.FinishStep(envStep);
    return lines;
  }

  private Toposolid CreateToposolid(IList<ITriangle> triangles, ISurfaceSettings settings, IList<CurveLoop> boundaryLoops)
  {
    // Points are merged from the triangles at 1E-08, then only those inside some boundary loop are
    // passed on to creation.
    IList<XYZ> points = this.GetDistinctPoints(triangles);
    IList<XYZ> xyzs = this.FilterPointsInsideLoops(points, boundaryLoops);
    ElementId typeId = settings.TypeId;
    ElementId levelId = this.GetLevelId(settings);
    Toposolid toposolid = this.CreateToposolid(xyzs, boundaryLoops, typeId, levelId);
    if (toposolid == null)
      return (Toposolid) null;
    // Elevations are sampled from the full triangle list even though creation only received the
    // filtered points.
    this.ApplyElevations(toposolid, triangles);
    return toposolid;
  }

  private IList<XYZ> FilterPointsInsideLoops(IList<XYZ> points, IList<CurveLoop> boundaryLoops)
  {
    IList<EnvLoop> loops = this.ToEnvLoops(boundaryLoops);
    // A point is kept if any loop contains it; with no loops every point is dropped, which sends
    // creation down the fewer-than-three-points path.
    return (IList<XYZ>) points.Where<XYZ>((Func<XYZ, bool>) (point => this.IsInsideAnyLoop(point, loops))).ToList<XYZ>();
  }

  private bool IsInsideAnyLoop(XYZ point, IList<EnvLoop> loops)
  {
    PointContext context = new PointContext();
    // The point is wrapped by dwo with a 0.0 argument before being tested against each loop.
    context.Point = new LineCommitter().dwo(point.ToEnvPoint(), 0.0);
    return loops.Any<EnvLoop>(new Func<EnvLoop, bool>(context.IsInside));
  }

  private IList<EnvLoop> ToEnvLoops(IList<CurveLoop> curveLoops)
  {
    List<EnvLoop> list = curveLoops.Select<CurveLoop, EnvLoop>(new Func<CurveLoop, EnvLoop>(this.ToEnvLoop)).ToList<EnvLoop>();
    // The converted loops go through the curve loop builder with the document before use.
    return this.curveLoopBuilder.__nd40424ba271e8b79e91fe51b(this.document, (IList<EnvLoop>) list);
  }

  private EnvLoop ToEnvLoop(CurveLoop curveLoop)
  {
    // Each curve's tessellation includes its end points, so neighbouring curves repeat a point;
    // all points are merged at 1E-05 before being wired into lines.
    List<EnvPoint> points = curveLoop.SelectMany<Curve, XYZ>((Func<Curve, IEnumerable<XYZ>>) (cur => (IEnumerable<XYZ>) cur.Tessellate())).Select<XYZ, EnvPoint>((Func<XYZ, EnvPoint>) (xyz => xyz.ToEnvPoint())).ToList<EnvPoint>();
    List<EnvPoint> mergedPoints = this.pointMerger.__nce832c1c22e848a254f51405((IList<EnvPoint>) points, 1E-05, true);
    IList<EnvLine> lines = this.ToEnvLines(mergedPoints);
    return new EnvLoop(this.document, lines.Cast<IRevitLine>().ToList<IRevitLine>());
  }

  private IList<EnvLine> ToEnvLines(List<EnvPoint> points)
  {
    List<EnvLine> envLineList = new List<EnvLine>();
    for (int index = 0; index < points.Count; ++index)
    {
      // The last index wraps to 0, closing the ring: for 3 points the lines are 0-1, 1-2 and 2-0,
      // and a single point yields one line from itself to itself.
      int num = index == points.Count - 1 ? 0 : index + 1;
      envLineList.Add(new EnvLine(points[index], points[num]));
    }
    return (IList<EnvLine>) envLineList;
  }

  private void ApplyElevations(Toposolid toposolid, IList<ITriangle> triangles)
  {
    using (SlabShapeEditor slabShapeEditor = toposolid.GetSlabShapeEditor())
    {
      LevelOffsetContext context = new LevelOffsetContext();
      // The editor is enabled and the document regenerated, when needed, before its vertices are
      // read.
      if (!slabShapeEditor.IsEnabled)
      {
        slabShapeEditor.Enable();
        this.document.Regenerate();
      }
      // The level's project elevation, or 0.0 without a Level, is stored in the context before
      // IsEditable filters the vertices.
      context.LevelElevation = (this.document.GetElement(toposolid.LevelId) as Level)?.ProjectElevation ?? 0.0;
      List<SlabShapeVertex> vertices = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Where<SlabShapeVertex>((Func<SlabShapeVertex, bool>) (v => v != null)).Where<SlabShapeVertex>(new Func<SlabShapeVertex, bool>(context.IsEditable)).ToList<SlabShapeVertex>();
      Dictionary<SlabShapeVertex, double> elevations = this.SampleElevations(vertices, triangles);
      // With no sampled change the toposolid keeps its shape.
      if (!elevations.Any<KeyValuePair<SlabShapeVertex, double>>())
        return;
      this.ModifyVertices(toposolid, elevations, slabShapeEditor);
    }
  }

  private void ModifyVertices(
    Toposolid toposolid,
    Dictionary<SlabShapeVertex, double> elevations,
    SlabShapeEditor slabShapeEditor)
  {
    // Example: a vertex sampled at Z 5, on a level at 3 with a parameter value of 0.5, gets an
    // offset of 1.5.
    double num = this.GetBaseElevation(toposolid);
    foreach (KeyValuePair<SlabShapeVertex, double> keyValuePair in elevations)
    {
      double offset = keyValuePair.Value - num;
      slabShapeEditor.ModifySubElement(keyValuePair.Key, offset);
    }
  }

  private Dictionary<SlabShapeVertex, double> SampleElevations(
    List<SlabShapeVertex> vertices,
    IList<ITriangle> triangles)
  {
    // Vertices for which the first pass finds no point; they get a second try.
    List<SlabShapeVertex> slabShapeVertexList = new List<SlabShapeVertex>();
    Dictionary<SlabShapeVertex, double> slabShapeVertexDoubleMap = new Dictionary<SlabShapeVertex, double>();
    IElevationSampler sampler = this.elevationSampler;
    try
    {
      // The sampler is loaded with the triangles and then queried once per vertex. A null result
      // defers the vertex, and a result within 0.0032808398950131233 of the vertex's current Z is
      // left out, so only vertices that move are recorded.
      this.elevationSampler.__ncbc9623277a64e5ec1ff9fe0(triangles);
      foreach (SlabShapeVertex slabShapeVertex in vertices)
      {
        EnvPoint point = this.elevationSampler.__ncbc9623277a64e5ec1ff9fe0(slabShapeVertex.Position.ToEnvPoint(), true, true);
        if (point == null)
        {
          slabShapeVertexList.Add(slabShapeVertex);
        }
        else
        {
          if (!(Math.Abs(slabShapeVertex.Position.Z - point.Z) < 0.0032808398950131233))
            slabShapeVertexDoubleMap.Add(slabShapeVertex, point.Z);
        }
      }
    }
    finally
    {
      // The sampler is disposed after each pass, whether or not sampling threw.
      if (sampler != null)
        sampler.Dispose();
    }
    sampler = this.elevationSampler;
    try
    {
      // The second pass loads the sampler with a new list holding the same triangle references and
      // retries only the deferred vertices; those still without a point stay unchanged.
      List<ITriangle> copiedTriangles = triangles.Select<ITriangle, ITriangle>((Func<ITriangle, ITriangle>) (tri => tri)).ToList<ITriangle>();
      this.elevationSampler.__ncbc9623277a64e5ec1ff9fe0((IList<ITriangle>) copiedTriangles);
      foreach (SlabShapeVertex slabShapeVertex in slabShapeVertexList)
      {
        EnvPoint point = this.elevationSampler.__ncbc9623277a64e5ec1ff9fe0(slabShapeVertex.Position.ToEnvPoint(), true, true);
        if (point != null)
        {
          if (!(Math.Abs(slabShapeVertex.Position.Z - point.Z) < 0.0032808398950131233))
            slabShapeVertexDoubleMap.Add(slabShapeVertex, point.Z);
        }
      }
    }
    finally
    {
      if (sampler != null)
        sampler.Dispose();
    }
    return slabShapeVertexDoubleMap;
  }

  private double GetBaseElevation(Toposolid toposolid)
  {
    // Level project elevation, or 0.0 without a Level, plus the parameter's current value; within
    // Build this runs before SetHeightOffset, so it reads the value the new toposolid already has.
    Level element = this.document.GetElement(toposolid.LevelId) as Level;
    double num1 = element == null ? 0.0 : element.ProjectElevation;
    double num2 = toposolid.get_Parameter(HeightOffsetParameter).AsDouble();
    return num1 + num2;
  }

  private Toposolid CreateToposolid(
    IList<XYZ> xyZs,
    IList<CurveLoop> curveLoops,
    ElementId typeId,
    ElementId levelId)
  {
    // Three or more points use Toposolid.Create with points; fewer use the overload without points
    // and add them through the shape editor.
    return xyZs.Count >= 3 ? this.CreateWithPoints(xyZs, curveLoops, typeId, levelId) : this.CreateWithoutPoints(xyZs, curveLoops, typeId, levelId);
  }

  private Toposolid CreateWithPoints(
    IList<XYZ> points,
    IList<CurveLoop> curveLoops,
    ElementId typeId,
    ElementId levelId)
  {
    try
    {
      // Any exception during creation, point adding or regeneration gives null, which Build
      // returns.
      Toposolid t = Toposolid.Create(this.document, curveLoops, points, typeId, levelId);
      // Points that did not become vertices during creation are added afterwards.
      this.AddMissingPoints(t, points);
      this.document.Regenerate();
      return t;
    }
    catch
    {
      return (Toposolid) null;
    }
  }

  private void AddMissingPoints(Toposolid toposolid, IList<XYZ> points)
  {
    using (SlabShapeEditor slabShapeEditor = toposolid.GetSlabShapeEditor())
    {
      if (!slabShapeEditor.IsEnabled)
      {
        slabShapeEditor.Enable();
        this.document.Regenerate();
      }
      // Missing points are found by comparing current vertex positions with the candidates through
      // the point converter at 1E-05.
      List<XYZ> existing = slabShapeEditor.SlabShapeVertices.Cast<SlabShapeVertex>().Select<SlabShapeVertex, XYZ>((Func<SlabShapeVertex, XYZ>) (v => v.Position)).ToList<XYZ>();
      IList<XYZ> source = this.GetMissingPoints(existing, points);
      if (!source.Any<XYZ>())
        return;
      this.AddPoints(slabShapeEditor, source);
    }
  }

  private void AddPoints(SlabShapeEditor slabShapeEditor, IList<XYZ> points)
  {
    // The build number decides between AddPoints with retry and one DrawPoint call per point.
    if (this.IsNewerBuild())
    {
      this.AddPointsSkippingFailures(slabShapeEditor, points);
      return;
    }
    this.DrawPoints(slabShapeEditor, points);
  }

  private void DrawPoints(SlabShapeEditor slabShapeEditor, IList<XYZ> points)
  {
    foreach (XYZ slabShapePoint in (IEnumerable<XYZ>) points)
      slabShapeEditor.DrawPoint(slabShapePoint);
  }

  private void AddPointsSkippingFailures(SlabShapeEditor slabShapeEditor, IList<XYZ> points)
  {
    // On failure, the message is parsed for the failing index and the list becomes only the points
    // after it. Example: 5 points failing at index 1 retry with indices 2 to 4 (start 2, count 5 -
    // 1 - 2 + 1 = 3). No parsable index, or a failure at the last index, ends the loop.
    while (points.Any<XYZ>())
    {
      try
      {
        slabShapeEditor.AddPoints(points);
        break;
      }
      catch (Exception ex)
      {
        int? nullable = this.ParseFailedIndex(ex.Message);
        if (!nullable.HasValue || nullable.Value + 1 > points.Count - 1)
          break;
        points = (IList<XYZ>) points.ToList<XYZ>().GetRange(nullable.Value + 1, points.Count - 1 - (nullable.Value + 1) + 1);
      }
    }
  }

  private int? ParseFailedIndex(string message)
  {
    // The message is split on spaces, the first word matching IsIndexSeparator is the marker, and
    // the word after it must parse as an integer. Example: if that word is "3", the result is 3; a
    // marker that is the last word, or a non-numeric next word, gives null.
    List<string> list = message.Split(' ').ToList<string>();
    string marker = list.FirstOrDefault<string>(new Func<string, bool>(CachedDelegates.Instance.IsIndexSeparator));
    if (marker == null)
      return new int?();
    int num = list.IndexOf(marker) + 1;
    if (num > list.Count - 1)
      return new int?();
    int result;
    if (!int.TryParse(list[num], out result))
      return new int?();
    return new int?(result);
  }

  private bool IsNewerBuild()
  {
    // The second dot-separated field of the build string is parsed with the invariant culture. The
    // result is true only when that field parses to a value above 1, and false when it is missing
    // or not an integer.
    string[] strArray = this.document.Application.VersionBuild.Split('.');
    if (strArray.Length < 2)
      return false;
    int? nullable = this.ParseInt(strArray[1]);
    if (!nullable.HasValue)
      return false;
    return nullable.Value > 1;
  }

  private int? ParseInt(string text)
  {
    int result;
    return !int.TryParse(text, NumberStyles.Integer, (IFormatProvider) CultureInfo.InvariantCulture, out result) ? new int?() : new int?(result);
  }

  private IList<XYZ> GetMissingPoints(List<XYZ> existing, IList<XYZ> candidates)
  {
    // Both lists become EnvPoints for the converter, and its result is converted back to XYZ.
    return (IList<XYZ>) this.pointConverter.__nfd976257ea8b1d84dc48408e((IList<EnvPoint>) existing.Select<XYZ, EnvPoint>((Func<XYZ, EnvPoint>) (xyz => xyz.ToEnvPoint())).ToList<EnvPoint>(), (IList<EnvPoint>) candidates.Select<XYZ, EnvPoint>((Func<XYZ, EnvPoint>) (xyz => xyz.ToEnvPoint())).ToList<EnvPoint>(), false, 1E-05).Select<EnvPoint, XYZ>((Func<EnvPoint, XYZ>) (xyz => xyz.ToXYZ())).ToList<XYZ>();
  }

  private Toposolid CreateWithoutPoints(
    IList<XYZ> points,
    IList<CurveLoop> curveLoops,
    ElementId typeId,
    ElementId levelId)
  {
    try
    {
      // Here the toposolid is created from the loops alone; the editor is then enabled and the
      // points, possibly none, are added, and any failure returns null.
      Toposolid t = Toposolid.Create(this.document, curveLoops, typeId, levelId);
      using (SlabShapeEditor slabShapeEditor = t.GetSlabShapeEditor())
      {
        slabShapeEditor.Enable();
        slabShapeEditor.AddPoints(points);
        return t;
      }
    }
    catch
    {
      return (Toposolid) null;
    }
  }

  /// <summary>
  /// Without a selected level, a new Level at elevation 0.0 is created in the document on every
  /// Build call that reaches this point.
  /// </summary>
  private ElementId GetLevelId(ISurfaceSettings settings) => !settings.SelectedLevelId.Equals((object) ElementId.InvalidElementId) ? settings.SelectedLevelId : Level.Create(this.document, 0.0).Id;

  private bool IsValidLoop(CurveLoop curveLoop)
  {
    // The loop is kept only if ValidateCurveLoops, given it alone with XYZ.BasisZ, returns at
    // least one loop.
    return ExporterIFCUtils.ValidateCurveLoops((IList<CurveLoop>) new List<CurveLoop>()
    {
      curveLoop
    }, XYZ.BasisZ).Any<CurveLoop>();
  }

  private CurveLoop ToCurveLoop(IList<IRevitLine> lines)
  {
    // Only bound lines contribute, each by its start point; the merge at 0.004921259842519685 is
    // coarser than the 1E-05 used for loops elsewhere.
    List<EnvPoint> list = lines.Select<IRevitLine, IRevitLine>((Func<IRevitLine, IRevitLine>) (l => l)).Where<IRevitLine>((Func<IRevitLine, bool>) (l => l.IsBound)).Select<IRevitLine, EnvPoint>((Func<IRevitLine, EnvPoint>) (l => l.GetEndPoint(0).ToEnvPoint())).ToList<EnvPoint>();
    List<EnvPoint> mergedPoints = this.pointMerger.__nce832c1c22e848a254f51405((IList<EnvPoint>) list, 0.004921259842519685, true);
    return this.CreateCurveLoop(mergedPoints);
  }

  private CurveLoop CreateCurveLoop(List<EnvPoint> points)
  {
    List<Curve> curveList = new List<Curve>();
    // Points are joined in order, with the last joined back to the first, as in ToEnvLines.
    for (int index = 0; index < points.Count; ++index)
    {
      int num = index == points.Count - 1 ? 0 : index + 1;
      Line line = Line.CreateBound(points[index].ToXYZ(), points[num].ToXYZ());
      curveList.Add((Curve) line);
    }
    return CurveLoop.Create((IList<Curve>) curveList);
  }

  private bool IsClosed(IList<IRevitLine> lines)
  {
    // An empty group is not closed; otherwise the first line's start must lie within 1E-05 of the
    // last line's end.
    if (!lines.Any<IRevitLine>())
      return false;
    IRevitLine revitLine = lines.FirstOrDefault<IRevitLine>();
    return revitLine != null && revitLine.GetEndPoint(0).DistanceTo(lines.LastOrDefault<IRevitLine>()?.GetEndPoint(1)) < 1E-05;
  }

  private IList<ITriangle> TranslateTriangles(IList<ITriangle> triangles, double offset)
  {
    // Offsets below 1E-05 return the same list instance and skip the transformer.
    if (Math.Abs(offset) < 1E-05)
      return triangles;
    EnvTransform translation = EnvTransform.CreateTranslation(EnvPoint.BasisZ * offset);
    return this.triangleTransformer.__n9e370970cfc86469735c8cfb(triangles, translation);
  }

  private IList<XYZ> GetDistinctPoints(IList<ITriangle> triangles)
  {
    // Each ITriangle enumerates its EnvPoints; exact repeats are removed by Distinct, then near
    // repeats are merged at 1E-08.
    List<EnvPoint> points = triangles.SelectMany<ITriangle, EnvPoint>((Func<ITriangle, IEnumerable<EnvPoint>>) (tr => (IEnumerable<EnvPoint>) tr)).Distinct<EnvPoint>().ToList<EnvPoint>();
    return (IList<XYZ>) this.pointMerger.__nce832c1c22e848a254f51405((IList<EnvPoint>) points, 1E-08, true).Select<EnvPoint, XYZ>((Func<EnvPoint, XYZ>) (pts => pts.ToXYZ())).ToList<XYZ>();
  }

  private double GetElevationOffset(ISurfaceSettings settings, IList<ITriangle> triangles)
  {
    IList<XYZ> source = this.GetDistinctPoints(triangles);
    if (!source.Any<XYZ>())
      return 0.0;
    // When the lookup gives no Level, 0.0 is used, matching the elevation GetLevelId gives a new
    // level.
    double projectElevation = (this.document.GetElement(settings.SelectedLevelId) as Level)?.ProjectElevation ?? 0.0;
    // The result is the negated height of the lowest Z above that elevation: a minimum Z of 10 and
    // a level at 3 give -7.
    return -(source.Min<XYZ>((Func<XYZ, double>) (xyz => xyz.Z)) - projectElevation);
  }

  private void SetDocument(Document revitDocument) => this.document = revitDocument;

  private sealed partial class PointLookupContext
  {
    /// <summary>
    /// Query point read by ToDistance and IsWithinTolerance during one FindNearestVertex call.
    /// </summary>
    public EnvPoint Point;
    public ToposolidSurfaceBuilder Owner;
  }

  private sealed partial class LevelOffsetContext
  {
    /// <summary>
    /// Filled in by ApplyElevations before IsEditable runs on any vertex.
    /// </summary>
    public double LevelElevation;
  }

  private sealed partial class CachedDelegates
  {
    /// <summary>
    /// Single shared instance whose IsIndexSeparator is used by ParseFailedIndex.
    /// </summary>
    public static readonly CachedDelegates Instance = new CachedDelegates();
  }

  private sealed partial class PointContext
  {
    /// <summary>
    /// Set before IsInside is tested against each loop.
    /// </summary>
    public EnvPoint Point;
  }
}
