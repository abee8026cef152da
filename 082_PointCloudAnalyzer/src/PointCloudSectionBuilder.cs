/*
 * Turns the Revit point cloud points that lie inside the session's selected solid into a
 * deduplicated point set in ResultPoints, and does all of that work inside the constructor. The
 * constructor shows a progress window and starts RunProcessing on a background task. It then keeps
 * the calling thread in a repeated object pick until UIControlHandler.EscSentProgrammatically
 * turns true, and waits for the task. RunProcessing calls CollectSections, which queries the cloud
 * inside an extrusion fitted to the solid's bottom outline and, when adaptive spacing is on, hands
 * oversized regions on as grid cells. BuildPoints then triangulates each section, meshes it and
 * merges, reduces, thins and deduplicates the vertices. The stages poll the progress window's
 * IsCanceled flag, and a cancel leaves ResultPoints empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using g3;
using PointCloudAnalyzer.PointCloudToTopography.Handlers;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

internal sealed partial class PointCloudSectionBuilder
{
  private Autodesk.Revit.DB.Document document;
  private Autodesk.Revit.UI.UIDocument uiDocument;
  private Autodesk.Revit.DB.BoundingBoxXYZ sectionBox;
  /// <summary>
  /// Source of the point cloud instance and of the point query; CollectSections raises its
  /// NumberOfPoints only for the duration of one query.
  /// </summary>
  private PointCloudAnalyzer.Analysis.PointCloudAnalysis analysis;
  /// <summary>
  /// Spacing passed to PointCloudInstance.GetPoints in CollectSectionsInBox; 0.0328084 is one
  /// hundredth of the 3.28084 factor that MetersToFeet applies.
  /// </summary>
  private double pointSpacing = 0.0328084;
  /// <summary>
  /// Cell count used when a region holds too many points. SplitSolid halves it to get the grid
  /// side, so 4 gives a 2 by 2 grid. SplitBox needs an even value and makes 2 columns by count/2
  /// rows, which is also 4 cells.
  /// </summary>
  private int splitCount = 4;
  /// <summary>
  /// A region with this many points or fewer yields no section when splitting is on: 1000 points
  /// are dropped and 1001 are kept.
  /// </summary>
  private int minimumPointCount = 1000;
  /// <summary>
  /// Point count above which a region is split instead of becoming one section: 800001 points
  /// split, 800000 do not.
  /// </summary>
  private int maximumPointCount = 800000;
  /// <summary>
  /// Upper bound on the points one cloud query may return; it is also written into
  /// analysis.NumberOfPoints while FindPoints runs.
  /// </summary>
  private int pointLimit = 999999;
  /// <summary>
  /// Numerator of the adaptive spacing densityFactor / sqrt(Density): a section with Density 9 gets
  /// spacing 1.0, and one with Density 4 gets 1.5.
  /// </summary>
  private int densityFactor = 3;
  /// <summary>
  /// Caps the adaptive spacing. With densityFactor 3, any section whose Density is below about
  /// 0.836, which is (3 / 3.28084) squared, is clamped to 3.28084.
  /// </summary>
  private double maximumSpacing = 3.28084;
  /// <summary>
  /// When true, BuildPoints runs PointThinner over the merged points with thinNeighborCount and
  /// thinRadius, before the final deduplication.
  /// </summary>
  private bool thinPoints = false;
  private int thinNeighborCount = 3;
  private double thinRadius = 1.0;
  private bool isComplexMode = false;
  private bool useGroundFilter = false;
  private bool groundFilterApplied = false;
  private bool keepGroundOnly = false;
  /// <summary>
  /// In meshMode 0, each section's mesh is reduced to this fraction of its triangulated points,
  /// truncated: 1000 points give a target of 150.
  /// </summary>
  private double reductionRatio = 0.15;
  /// <summary>
  /// Final point budget from the caller. In meshMode 0 the merged set is reduced to three times
  /// this once it reaches that size. In meshMode 1 it is reduced to the budget itself once it
  /// reaches it.
  /// </summary>
  private int targetPointCount = 20000;
  private int groundPointCount = 20000;
  private CSF.CSF clothFilter = null;
  private PointCloudAnalyzer.UI.ProgressWindow progressWindow = null;
  /// <summary>
  /// Output of the whole build, ready once the constructor returns; the constructor replaces it
  /// with an empty list when the run was canceled.
  /// </summary>
  public List<Autodesk.Revit.DB.XYZ> ResultPoints = new List<Autodesk.Revit.DB.XYZ>();
  /// <summary>
  /// Set by the constructor when the progress window reports a cancel after the worker task has
  /// finished.
  /// </summary>
  public bool WasCancelled = false;
  private int totalSectionCount = 0;
  /// <summary>
  /// 1-based position of the section being built, used for the status text and the progress bar
  /// value.
  /// </summary>
  private int currentSection = 0;
  /// <summary>
  /// 0 reduces each section's mesh and then the merged set toward 3 × targetPointCount; 1 keeps
  /// each section's full triangulation and reduces the merged set to targetPointCount.
  /// </summary>
  private int meshMode = 0;
  /// <summary>
  /// Selects both density-based spacing per section in BuildPoints and the splitting of oversized
  /// regions in CollectSections.
  /// </summary>
  private bool useAdaptiveSpacing = false;

  /// <summary>
  /// Blocks the calling thread until processing ends or is canceled, so ResultPoints and
  /// WasCancelled hold their final values only after this returns.
  /// </summary>
  public PointCloudSectionBuilder(
    PointCloudAnalyzer.Analysis.PointCloudAnalysis analysis,
    bool useAdaptiveSpacing,
    int meshMode,
    int targetPointCount)
  {
    this.analysis = analysis;
    this.useAdaptiveSpacing = useAdaptiveSpacing;
    this.meshMode = meshMode;
    this.targetPointCount = targetPointCount;
    this.clothFilter = null;
    this.progressWindow = null;
    this.useGroundFilter = false;
    this.groundFilterApplied = false;
    this.isComplexMode = SessionState.CurrentEditMode.Equals((object) PointCloudAnalyzer.PointCloudToTopography.Entities.Settings.Enums.EditMode.Complex);
    this.thinPoints = false;
    this.document = analysis.PointCloudInstance.Document;
    // The progress window must exist before the worker starts, because RunProcessing and every
    // later stage read progressWindow.IsCanceled without a null check.
    this.uiDocument = new Autodesk.Revit.UI.UIDocument(this.document);
    this.progressWindow = new PointCloudAnalyzer.UI.ProgressWindow(this.uiDocument.Application);
    this.progressWindow?.Show();
    // Cleared before the worker starts, so a flag left true by an earlier run cannot end the pick
    // loop below at once.
    UIControlHandler.EscSentProgrammatically = false;
    // The point work runs on a thread-pool thread while this thread stays in the pick loop below.
    Task productionTask = Task.Run(new Action(this.RunProcessing));
    // Each PickObject call holds this thread in an interactive pick with nothing selectable. When
    // a pick ends with an exception, such as the one a cancelled pick throws, the catch swallows
    // it and the loop picks again until the flag is set.
    while (!UIControlHandler.EscSentProgrammatically)
    {
      Autodesk.Revit.UI.UIDocument currentDocument = this.uiDocument;
      if (currentDocument != null)
        GeometryExtensions.EnsureActiveView(currentDocument);
      try
      {
        this.uiDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Nothing);
      }
      catch
      {
      }
    }
    // Reset again so the flag is not left set for the next reader.
    UIControlHandler.EscSentProgrammatically = false;
    try
    {
      // A failure while disabling the window is swallowed, so it cannot prevent the wait below.
      this.progressWindow.IsEnabled = false;
    }
    catch
    {
    }
    // Waits for RunProcessing to finish. Its body catches Exception, so a processing failure
    // reaches this point as a normal completion.
    productionTask.Wait();
    // Cancel is read after the worker has finished, so whatever ResultPoints holds at that moment
    // is discarded.
    if (this.progressWindow.IsCanceled)
    {
      this.WasCancelled = true;
      this.ResultPoints = new List<Autodesk.Revit.DB.XYZ>();
    }
    this.CollectGarbage();
    try
    {
      this.progressWindow?.Close();
    }
    catch
    {
    }
  }

  /// <summary>
  /// Forces a full collection and waits for finalizers. It is called between stages and after every
  /// section, so memory from large point lists and meshes is reclaimed before the next allocation.
  /// </summary>
  private void CollectGarbage()
  {
    GC.Collect();
    GC.WaitForPendingFinalizers();
  }

  /// <summary>
  /// Worker body: collects sections for SessionState.SelectedSolid and then builds points from
  /// them. An exception ends the run with ResultPoints still holding its earlier value.
  /// </summary>
  private void RunProcessing()
  {
    try
    {
      // Filled by CollectSections, including any sections its context handlers add.
      List<PointCloudAnalyzer.Analysis.Entities.Section> sections = new List<PointCloudAnalyzer.Analysis.Entities.Section>();
      this.CollectSections(this.analysis.PointCloudInstance, SessionState.SelectedSolid, sections, this.useAdaptiveSpacing);
      if (this.progressWindow.IsCanceled)
        return;
      this.CollectGarbage();
      this.BuildPoints(sections);
    }
    catch (Exception ex)
    {
    }
    finally
    {
      // This call sits in a finally block so it runs even after an exception or an early return
      // on cancel, which is what ends the pick loop in the constructor.
      WindowHelper.PressEscape(true);
    }
  }

  /// <summary>
  /// For each section, reduces or deduplicates the points, triangulates them, turns the
  /// triangulation into a mesh and takes its vertices. It then merges all sections, deduplicates,
  /// optionally reduces again, thins and deduplicates into ResultPoints. A cancel at any check
  /// returns without touching ResultPoints.
  /// </summary>
  private void BuildPoints(List<PointCloudAnalyzer.Analysis.Entities.Section> sections)
  {
    this.progressWindow?.SetProgressBarData(sections.Count);
    List<Autodesk.Revit.DB.XYZ> allPoints = new List<Autodesk.Revit.DB.XYZ>();
    // Sorting by the cached key fixes the order in which sections are processed and numbered in
    // the status text.
    List<PointCloudAnalyzer.Analysis.Entities.Section> list = sections.OrderBy<PointCloudAnalyzer.Analysis.Entities.Section, int>(DelegateCache.SectionSortKey ?? (DelegateCache.SectionSortKey = new Func<PointCloudAnalyzer.Analysis.Entities.Section, int>(DelegateCache.SharedInstance.wc))).ToList<PointCloudAnalyzer.Analysis.Entities.Section>();
    foreach (PointCloudAnalyzer.Analysis.Entities.Section section in list)
    {
      if (this.progressWindow.IsCanceled)
        return;
      // IndexOf on the sorted copy gives the 1-based number; the bar was sized to sections.Count
      // above, so the last section fills it.
      this.currentSection = list.IndexOf(section) + 1;
      this.progressWindow?.UpdateStatus(ResourceStrings.ok(1498863362) + this.currentSection.ToString() + ResourceStrings.ok(1498863377) + list.Count.ToString());
      this.progressWindow?.UpdateProgressBar(this.currentSection);
      List<Autodesk.Revit.DB.XYZ> sectionPoints = new List<Autodesk.Revit.DB.XYZ>();
      if (this.useAdaptiveSpacing)
      {
        // Spacing is densityFactor / sqrt(Density). Density 4 gives 3 / 2 = 1.5, and Density 0.25
        // gives 6, which the next line clamps. Density 0 gives infinity, which is clamped as well.
        float spacing = (float) (1.0 / Math.Sqrt(section.Density) * densityFactor);
        spacing = (double) spacing > this.maximumSpacing ? (float) this.maximumSpacing : spacing;
        sectionPoints = this.uw(spacing, section.Points);
      }
      else
        sectionPoints = GeometryExtensions.DistinctRoundedPlanar((IEnumerable<Autodesk.Revit.DB.XYZ>) section.Points, 3);
      if (this.progressWindow.IsCanceled)
        return;
      // Fewer than three points cannot form a triangle, so such a section adds nothing to
      // allPoints.
      if (sectionPoints.Count >= 3)
      {
        DelaunayTriangulator delaunator = new DelaunayTriangulator(sectionPoints.Select<Autodesk.Revit.DB.XYZ, AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint>(DelegateCache.PointToDelaunay ?? (DelegateCache.PointToDelaunay = new Func<Autodesk.Revit.DB.XYZ, AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint>(DelegateCache.SharedInstance.wc))).ToArray<AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint>());
        if (this.progressWindow.IsCanceled)
          return;
        DMesh3 mesh = (DMesh3) null;
        // meshMode 0 asks ReduceMesh for 15% of the triangulation's points, truncated. meshMode 1
        // converts the triangulation without reduction.
        if (this.meshMode.Equals(0))
          mesh = MeshPlaneSlicer.ReduceMesh(delaunator, (int) (delaunator.GetPoints().Length * this.reductionRatio), false);
        else if (this.meshMode.Equals(1))
          mesh = MeshPlaneSlicer.ToMesh(delaunator);
        if (this.progressWindow.IsCanceled)
          return;
        // The mesh vertices replace the section's points, so allPoints receives the reduced or
        // converted mesh, not the raw input.
        sectionPoints = mesh != null ? mesh.Vertices().Select<Vector3d, Autodesk.Revit.DB.XYZ>(DelegateCache.VertexToXyz ?? (DelegateCache.VertexToXyz = new Func<Vector3d, Autodesk.Revit.DB.XYZ>(DelegateCache.SharedInstance.wc))).ToList<Autodesk.Revit.DB.XYZ>() : (List<Autodesk.Revit.DB.XYZ>) null;
        allPoints.AddRange((IEnumerable<Autodesk.Revit.DB.XYZ>) sectionPoints);
      }
      this.CollectGarbage();
    }
    // Deduplication runs once over the merged list, after every section has added its vertices.
    allPoints = GeometryExtensions.DistinctRounded(allPoints, 3);
    if (!this.progressWindow.IsCanceled)
    {
      if (this.meshMode.Equals(0))
      {
        // With targetPointCount 20000, a merged set of 59999 points passes unchanged, while 60000
        // or more points are reduced toward 60000.
        if (allPoints.Count >= this.targetPointCount * 3)
        {
          DelaunayTriangulator delaunator = new DelaunayTriangulator(allPoints.Select<Autodesk.Revit.DB.XYZ, AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint>(DelegateCache.PointToDelaunayBatch ?? (DelegateCache.PointToDelaunayBatch = new Func<Autodesk.Revit.DB.XYZ, AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint>(DelegateCache.SharedInstance.wd))).ToArray<AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint>());
          if (this.progressWindow.IsCanceled)
            return;
          DMesh3 dmesh3 = MeshPlaneSlicer.ReduceMesh(delaunator, this.targetPointCount * 3, false);
          if (this.progressWindow.IsCanceled)
            return;
          allPoints = dmesh3.Vertices().Select<Vector3d, Autodesk.Revit.DB.XYZ>(DelegateCache.VertexToXyzBatch ?? (DelegateCache.VertexToXyzBatch = new Func<Vector3d, Autodesk.Revit.DB.XYZ>(DelegateCache.SharedInstance.wd))).ToList<Autodesk.Revit.DB.XYZ>();
        }
      }
      else if (this.meshMode.Equals(1) && allPoints.Count >= this.targetPointCount)
      {
        DelaunayTriangulator delaunator = new DelaunayTriangulator(allPoints.Select<Autodesk.Revit.DB.XYZ, AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint>(DelegateCache.PointToDelaunayRaw ?? (DelegateCache.PointToDelaunayRaw = new Func<Autodesk.Revit.DB.XYZ, AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint>(DelegateCache.SharedInstance.we))).ToArray<AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint>());
        if (this.progressWindow.IsCanceled)
          return;
        DMesh3 dmesh3 = MeshPlaneSlicer.ReduceMesh(delaunator, this.targetPointCount, false);
        if (this.progressWindow.IsCanceled)
          return;
        allPoints = dmesh3.Vertices().Select<Vector3d, Autodesk.Revit.DB.XYZ>(DelegateCache.VertexToXyzRaw ?? (DelegateCache.VertexToXyzRaw = new Func<Vector3d, Autodesk.Revit.DB.XYZ>(DelegateCache.SharedInstance.we))).ToList<Autodesk.Revit.DB.XYZ>();
      }
      if (this.progressWindow.IsCanceled)
        return;
      if (this.thinPoints)
      {
        // The thinner gets thinNeighborCount 3 and thinRadius 1.0 unless those fields are changed.
        PointThinner thinner = new PointThinner();
        thinner.NeighborCount = this.thinNeighborCount;
        thinner.SearchRadius = this.thinRadius;
        allPoints = thinner.ThinPoints(allPoints);
      }
      if (this.progressWindow.IsCanceled)
        return;
      // ResultPoints is assigned only here, after the last cancel check, so any early return
      // leaves it as it was.
      this.ResultPoints = GeometryExtensions.DistinctRoundedPlanar((IEnumerable<Autodesk.Revit.DB.XYZ>) allPoints, 3);
    }
  }

  /// <summary>
  /// Builds a query region for the solid, fetches the cloud points in it, keeps those the context
  /// filter accepts and turns them into sections. With splitLargeSections true, an oversized region
  /// is cut into grid cells that are passed to the context's handler, and a region with too few
  /// points is dropped.
  /// </summary>
  private void CollectSections(
    Autodesk.Revit.DB.PointCloudInstance instance,
    Autodesk.Revit.DB.Solid solid,
    List<PointCloudAnalyzer.Analysis.Entities.Section> sections,
    bool splitLargeSections)
  {
    PointCloudSectionBuilder.CollectContext context = new PointCloudSectionBuilder.CollectContext();
    context.Owner = this;
    context.Instance = instance;
    context.Sections = sections;
    context.SplitLargeSections = splitLargeSections;
    if (this.progressWindow.IsCanceled)
      return;
    Autodesk.Revit.DB.BoundingBoxXYZ boundingBoxXyz = solid.GetBoundingBox();
    // Bottom and top come from the bounding box corners mapped to model coordinates. Corners at Z
    // 2 and 7 give an extrusion that starts at 2 and rises 5.
    double bottom = boundingBoxXyz.Transform.OfPoint(boundingBoxXyz.Min).Z;
    double top = boundingBoxXyz.Transform.OfPoint(boundingBoxXyz.Max).Z;
    double height = Math.Abs(top - bottom);
    this.progressWindow?.UpdateStatus(ResourceStrings.ok(1498863385) + context.Sections.Count.ToString());
    context.BoundaryPoints = SolidFamilyBuilder.GetBottomOutlinePoints(solid);
    // A clone of the solid is the fallback query region: if building the rectangle extrusion
    // throws, the catch leaves this clone in place.
    Autodesk.Revit.DB.Solid extrusionGeometry = Autodesk.Revit.DB.SolidUtils.Clone(solid);
    try
    {
      // The outline points are projected to 2D, MinimalBoundingBox.Calculate fits a rectangle
      // around them, and the rectangle's corners come back as XYZ for the curve loop.
      List<Autodesk.Revit.DB.XYZ> points = AlignmentCreator.Others.MinimumBoundingBox.MinimalBoundingBox.Calculate(context.BoundaryPoints.Select<Autodesk.Revit.DB.XYZ, AlignmentCreator.Others.MinimumBoundingBox.Vector2d>(DelegateCache.XyzToVector2d ?? (DelegateCache.XyzToVector2d = new Func<Autodesk.Revit.DB.XYZ, AlignmentCreator.Others.MinimumBoundingBox.Vector2d>(DelegateCache.SharedInstance.bby))).ToArray<AlignmentCreator.Others.MinimumBoundingBox.Vector2d>()).Points.Select<AlignmentCreator.Others.MinimumBoundingBox.Vector2d, Autodesk.Revit.DB.XYZ>(DelegateCache.Vector2dToXyz ?? (DelegateCache.Vector2dToXyz = new Func<AlignmentCreator.Others.MinimumBoundingBox.Vector2d, Autodesk.Revit.DB.XYZ>(DelegateCache.SharedInstance.wc))).ToList<Autodesk.Revit.DB.XYZ>();
      Autodesk.Revit.DB.CurveLoop curveLoop = GeometryExtensions.MoveLoopToZ(SolidFamilyBuilder.BuildCurveLoop(points), bottom);
      extrusionGeometry = Autodesk.Revit.DB.GeometryCreationUtilities.CreateExtrusionGeometry((IList<Autodesk.Revit.DB.CurveLoop>) new List<Autodesk.Revit.DB.CurveLoop>()
      {
        curveLoop
      }, Autodesk.Revit.DB.XYZ.BasisZ, height);
    }
    catch
    {
    }
    if (this.progressWindow.IsCanceled)
      return;
    int numberOfPoints = this.analysis.NumberOfPoints;
    // NumberOfPoints is raised to pointLimit only for this query and restored right after, so the
    // analysis keeps its own setting.
    this.analysis.NumberOfPoints = this.pointLimit;
    List<Autodesk.Revit.DB.XYZ> foundPoints = this.analysis?.FindPoints(extrusionGeometry).CloudPointsInRevitModel;
    this.analysis.NumberOfPoints = numberOfPoints;
    if (this.progressWindow.IsCanceled)
      return;
    // The raw box query can return points outside the actual solid; this filter keeps only those
    // inside the solid's bottom outline, which BoundaryPoints holds until the filtered points replace it.
    context.BoundaryPoints = foundPoints.Where<Autodesk.Revit.DB.XYZ>(new Func<Autodesk.Revit.DB.XYZ, bool>(context.wn)).ToList<Autodesk.Revit.DB.XYZ>();
    if (this.progressWindow.IsCanceled)
      return;
    // Carries the constructor's useAdaptiveSpacing flag.
    if (context.SplitLargeSections)
    {
      // Above maximumPointCount, the solid is cut into splitCount grid cells and each cell goes to
      // the context's handler; the points found here do not become a section.
      if (context.BoundaryPoints.Count > this.maximumPointCount)
      {
        List<Autodesk.Revit.DB.Solid> solidList = this.SplitSolid(solid, this.splitCount);
        solidList.ForEach(new Action<Autodesk.Revit.DB.Solid>(context.wn));
      }
      else
      {
        // With splitting on, a region with minimumPointCount points or fewer yields no section.
        if (context.BoundaryPoints.Count <= this.minimumPointCount)
          return;
        PointCloudAnalyzer.Analysis.Entities.Section section = new PointCloudAnalyzer.Analysis.Entities.Section(solid, context.BoundaryPoints);
        context.Sections.Add(section);
      }
    }
    else
    {
      // Without splitting, the region becomes exactly one section whatever its point count, zero
      // included.
      PointCloudAnalyzer.Analysis.Entities.Section section = new PointCloudAnalyzer.Analysis.Entities.Section(solid, context.BoundaryPoints);
      context.Sections.Add(section);
    }
  }

  /// <summary>
  /// Queries the cloud inside the box with pointSpacing and pointLimit, splits the box when the
  /// result exceeds maximumPointCount, and adds one section when the count lies between the two
  /// limits. It returns the same list object it was given.
  /// </summary>
  private List<PointCloudAnalyzer.Analysis.Entities.Section> CollectSectionsInBox(
    Autodesk.Revit.DB.PointCloudInstance instance,
    Autodesk.Revit.DB.BoundingBoxXYZ box,
    List<PointCloudAnalyzer.Analysis.Entities.Section> sections)
  {
    PointCloudSectionBuilder.SectionQueryContext context = new PointCloudSectionBuilder.SectionQueryContext();
    context.Owner = this;
    context.Instance = instance;
    context.Sections = sections;
    Autodesk.Revit.DB.PointClouds.PointCloudFilter filter = this.CreateBoxFilter(box);
    // At most pointLimit points are read. A region dense enough to reach that cap still exceeds
    // maximumPointCount, so it is split.
    List<Autodesk.Revit.DB.PointClouds.CloudPoint> list = context.Instance.GetPoints(filter, this.pointSpacing, this.pointLimit).ToList<Autodesk.Revit.DB.PointClouds.CloudPoint>();
    if (list.Count > this.maximumPointCount)
    {
      List<Autodesk.Revit.DB.BoundingBoxXYZ> boundingBoxXyzList = this.SplitBox(box, this.splitCount);
      boundingBoxXyzList.ForEach(new Action<Autodesk.Revit.DB.BoundingBoxXYZ>(context.vb));
    }
    else if (list.Count > this.minimumPointCount)
    {
      List<Autodesk.Revit.DB.XYZ> points = list.Select<Autodesk.Revit.DB.PointClouds.CloudPoint, Autodesk.Revit.DB.XYZ>(new Func<Autodesk.Revit.DB.PointClouds.CloudPoint, Autodesk.Revit.DB.XYZ>(context.vb)).ToList<Autodesk.Revit.DB.XYZ>();
      // The box is shrunk to the points' extents before it becomes the section's solid;
      // FitBoxToPoints changes the passed box in place.
      Autodesk.Revit.DB.BoundingBoxXYZ boundingBoxXyz = this.FitBoxToPoints(box, points);
      PointCloudAnalyzer.Analysis.Entities.Section section = new PointCloudAnalyzer.Analysis.Entities.Section(GeometryExtensions.BoxSolid(boundingBoxXyz, 0.1), points);
      context.Sections.Add(section);
    }
    return context.Sections;
  }

  /// <summary>
  /// Splits the box in its local frame into 2 columns along X and count/2 rows along Y, each at
  /// full height, and gives every cell the input box's transform so the cells sit where the box
  /// does. An odd count returns an empty list, and count 0 does too because the loops never run.
  /// </summary>
  private List<Autodesk.Revit.DB.BoundingBoxXYZ> SplitBox(
    Autodesk.Revit.DB.BoundingBoxXYZ box,
    int count)
  {
    List<Autodesk.Revit.DB.BoundingBoxXYZ> boundingBoxXyzList = new List<Autodesk.Revit.DB.BoundingBoxXYZ>();
    if (!(count % 2).Equals(0))
      return boundingBoxXyzList;
    Autodesk.Revit.DB.Transform transform = box.Transform;
    // This changes the caller's box. Min and Max stay in local coordinates, so the cell arithmetic
    // below works in that frame.
    box.Transform = Autodesk.Revit.DB.Transform.Identity;
    double width = box.Max.X - box.Min.X;
    double depth = box.Max.Y - box.Min.Y;
    double cellWidth = width / 2.0;
    // count / 2 is integer division: count 6 gives 3 rows, and with width 10 and depth 9 each cell
    // is 5 by 3.
    double cellDepth = depth / (count / 2);
    for (int row = 0; row < count / 2; ++row)
    {
      for (int column = 0; column < 2; ++column)
      {
        double minX = box.Min.X + column * cellWidth;
        double minY = box.Min.Y + row * cellDepth;
        double maxX = minX + cellWidth;
        double maxY = minY + cellDepth;
        Autodesk.Revit.DB.BoundingBoxXYZ cell = new Autodesk.Revit.DB.BoundingBoxXYZ();
        cell.Transform = transform;
        cell.Min = new Autodesk.Revit.DB.XYZ(minX, minY, box.Min.Z);
        cell.Max = new Autodesk.Revit.DB.XYZ(maxX, maxY, box.Max.Z);
        boundingBoxXyzList.Add(cell);
      }
    }
    return boundingBoxXyzList;
  }

  /// <summary>
  /// Cuts the solid through the centre of its bounding box into up to four pieces: half-space cuts
  /// with normals +X and −X give two halves, then +Y and −Y cuts split each half. Failed or
  /// zero-volume cuts are skipped. The quarters pass two cached filters, SplitVolumes separates
  /// disconnected lumps, and two further cached filters decide what is returned.
  /// </summary>
  private List<Autodesk.Revit.DB.Solid> SplitSolidInQuarters(Autodesk.Revit.DB.Solid solid)
  {
    double num = 0.1;
    Autodesk.Revit.DB.BoundingBoxXYZ boundingBoxXyz = solid.GetBoundingBox();
    // The 0.1 margin is added on both sides, so the centre does not move: min (0,0,0) and max
    // (10,4,2) expand to (−0.1,−0.1,−0.1) and (10.1,4.1,2.1), and the centre is still (5,2,1).
    Autodesk.Revit.DB.BoundingBoxXYZ expandedBox = new Autodesk.Revit.DB.BoundingBoxXYZ()
    {
      Min = boundingBoxXyz.Transform.OfPoint(boundingBoxXyz.Min) - new Autodesk.Revit.DB.XYZ(1.0, 1.0, 1.0) * num,
      Max = boundingBoxXyz.Transform.OfPoint(boundingBoxXyz.Max) + new Autodesk.Revit.DB.XYZ(1.0, 1.0, 1.0) * num
    };
    Autodesk.Revit.DB.XYZ center = (expandedBox.Min + expandedBox.Max) / 2.0;
    List<Autodesk.Revit.DB.Solid> halfSolids = new List<Autodesk.Revit.DB.Solid>();
    List<Autodesk.Revit.DB.XYZ> xDirections = new List<Autodesk.Revit.DB.XYZ>();
    xDirections.Add(Autodesk.Revit.DB.XYZ.BasisX);
    xDirections.Add(Autodesk.Revit.DB.XYZ.BasisX.Negate());
    foreach (Autodesk.Revit.DB.XYZ direction in xDirections)
    {
      Autodesk.Revit.DB.Plane plane1 = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(direction, center);
      try
      {
        Autodesk.Revit.DB.Solid cut = Autodesk.Revit.DB.BooleanOperationsUtils.CutWithHalfSpace(solid, plane1);
        if (cut != null && cut.Volume > 0.0)
          halfSolids.Add(cut);
      }
      catch
      {
      }
    }
    List<Autodesk.Revit.DB.Solid> quarterSolids = new List<Autodesk.Revit.DB.Solid>();
    foreach (Autodesk.Revit.DB.Solid halfSolid in halfSolids)
    {
      List<Autodesk.Revit.DB.XYZ> yDirections = new List<Autodesk.Revit.DB.XYZ>();
      yDirections.Add(Autodesk.Revit.DB.XYZ.BasisY);
      yDirections.Add(Autodesk.Revit.DB.XYZ.BasisY.Negate());
      foreach (Autodesk.Revit.DB.XYZ direction in yDirections)
      {
        Autodesk.Revit.DB.Plane plane2 = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(direction, center);
        try
        {
          Autodesk.Revit.DB.Solid cut = Autodesk.Revit.DB.BooleanOperationsUtils.CutWithHalfSpace(halfSolid, plane2);
          if (cut != null && cut.Volume > 0.0)
            quarterSolids.Add(cut);
        }
        catch
        {
        }
      }
    }
    List<Autodesk.Revit.DB.Solid> validQuarters = quarterSolids.Where<Autodesk.Revit.DB.Solid>(DelegateCache.IsValidSolidA ?? (DelegateCache.IsValidSolidA = new Func<Autodesk.Revit.DB.Solid, bool>(DelegateCache.SharedInstance.wc))).Where<Autodesk.Revit.DB.Solid>(DelegateCache.IsValidSolidB ?? (DelegateCache.IsValidSolidB = new Func<Autodesk.Revit.DB.Solid, bool>(DelegateCache.SharedInstance.wd))).ToList<Autodesk.Revit.DB.Solid>();
    List<Autodesk.Revit.DB.Solid> splitSolids = new List<Autodesk.Revit.DB.Solid>();
    foreach (Autodesk.Revit.DB.Solid quarter in validQuarters)
    {
      // A quarter made of several disconnected lumps becomes separate solids here, so one cut
      // region can yield more than one result.
      List<Autodesk.Revit.DB.Solid> volumes = Autodesk.Revit.DB.SolidUtils.SplitVolumes(quarter).ToList<Autodesk.Revit.DB.Solid>();
      splitSolids.AddRange((IEnumerable<Autodesk.Revit.DB.Solid>) volumes);
    }
    List<Autodesk.Revit.DB.Solid> result = splitSolids.Where<Autodesk.Revit.DB.Solid>(DelegateCache.IsValidSolidC ?? (DelegateCache.IsValidSolidC = new Func<Autodesk.Revit.DB.Solid, bool>(DelegateCache.SharedInstance.we))).Where<Autodesk.Revit.DB.Solid>(DelegateCache.IsValidSolidD ?? (DelegateCache.IsValidSolidD = new Func<Autodesk.Revit.DB.Solid, bool>(DelegateCache.SharedInstance.wf))).ToList<Autodesk.Revit.DB.Solid>();
    return result;
  }

  /// <summary>
  /// Intersects the solid with a count/2 by count/2 grid of prisms laid over its bounding box
  /// footprint and returns each non-empty intersection; splitCount 4 yields at most 4 pieces.
  /// </summary>
  private List<Autodesk.Revit.DB.Solid> SplitSolid(Autodesk.Revit.DB.Solid solid, int count)
  {
    PointCloudSectionBuilder.ThicknessContext context = new PointCloudSectionBuilder.ThicknessContext();
    // count now holds the cells per side. Count 5 becomes 2, while count 1 becomes 0, so the loops
    // below never run and the method returns an empty list.
    count /= 2;
    double margin = 0.1;
    Autodesk.Revit.DB.BoundingBoxXYZ boundingBoxXyz = solid.GetBoundingBox();
    // The margin applies to X and Y only (the Z factor is 0), so the grid overhangs the footprint
    // by 0.1 on each side while the prisms keep the solid's height.
    Autodesk.Revit.DB.BoundingBoxXYZ expandedBox = new Autodesk.Revit.DB.BoundingBoxXYZ()
    {
      Min = boundingBoxXyz.Transform.OfPoint(boundingBoxXyz.Min) - new Autodesk.Revit.DB.XYZ(1.0, 1.0, 0.0) * margin,
      Max = boundingBoxXyz.Transform.OfPoint(boundingBoxXyz.Max) + new Autodesk.Revit.DB.XYZ(1.0, 1.0, 0.0) * margin
    };
    double bottom = expandedBox.Min.Z;
    double top = expandedBox.Max.Z;
    // Example: footprint X 0..10 and Y 0..6 becomes −0.1..10.1 and −0.1..6.1, so with 2 cells per
    // side each cell is 5.1 wide and 3.1 deep.
    double cellWidth = Math.Abs(expandedBox.Max.X - expandedBox.Min.X) / count;
    double cellDepth = Math.Abs(expandedBox.Max.Y - expandedBox.Min.Y) / count;
    List<Autodesk.Revit.DB.CurveLoop> curveLoopList = new List<Autodesk.Revit.DB.CurveLoop>();
    Autodesk.Revit.DB.XYZ min = expandedBox.Min;
    for (int row = 0; row < count; ++row)
    {
      for (int column = 0; column < count; ++column)
      {
        Autodesk.Revit.DB.XYZ cellMin = new Autodesk.Revit.DB.XYZ(min.X + column * cellWidth, min.Y + row * cellDepth, min.Z);
        Autodesk.Revit.DB.XYZ cellMax = new Autodesk.Revit.DB.XYZ(cellMin.X + cellWidth, cellMin.Y + cellDepth, expandedBox.Max.Z);
        // The corners run in order around the cell, so consecutive lines close into a loop, and
        // the last line joins corner 3 back to corner 0.
        List<Autodesk.Revit.DB.XYZ> corners = new List<Autodesk.Revit.DB.XYZ>()
        {
          new Autodesk.Revit.DB.XYZ(cellMin.X, cellMin.Y, cellMin.Z),
          new Autodesk.Revit.DB.XYZ(cellMin.X, cellMax.Y, cellMin.Z),
          new Autodesk.Revit.DB.XYZ(cellMax.X, cellMax.Y, cellMin.Z),
          new Autodesk.Revit.DB.XYZ(cellMax.X, cellMin.Y, cellMin.Z)
        };
        try
        {
          List<Autodesk.Revit.DB.Curve> curveList = new List<Autodesk.Revit.DB.Curve>();
          for (int index = 0; index < corners.Count; ++index)
          {
            int nextIndex = index.Equals(corners.Count - 1) ? 0 : index + 1;
            Autodesk.Revit.DB.Curve curve = Autodesk.Revit.DB.Line.CreateBound(corners[index], corners[nextIndex]);
            curveList.Add(curve);
          }
          // The loop is placed at the bottom of the expanded box; a cell whose loop cannot be
          // built is skipped by the catch.
          Autodesk.Revit.DB.CurveLoop curveLoop = GeometryExtensions.MoveLoopToZ(Autodesk.Revit.DB.CurveLoop.Create((IList<Autodesk.Revit.DB.Curve>) curveList), bottom);
          curveLoopList.Add(curveLoop);
        }
        catch
        {
        }
      }
    }
    // Stored on the context that supplies the Select's handler, and assigned before that Select
    // runs.
    context.Thickness = Math.Abs(top - bottom);
    List<Autodesk.Revit.DB.Solid> cellSolids = curveLoopList.Select<Autodesk.Revit.DB.CurveLoop, Autodesk.Revit.DB.Solid>(new Func<Autodesk.Revit.DB.CurveLoop, Autodesk.Revit.DB.Solid>(context.wp)).ToList<Autodesk.Revit.DB.Solid>();
    List<Autodesk.Revit.DB.Solid> solidList = new List<Autodesk.Revit.DB.Solid>();
    foreach (Autodesk.Revit.DB.Solid cellSolid in cellSolids)
    {
      try
      {
        // Each prism intersected with the solid keeps the part of the solid inside that cell.
        // Results with no volume or no faces, and cells whose boolean operation throws, are left
        // out.
        Autodesk.Revit.DB.Solid booleanOperation = Autodesk.Revit.DB.BooleanOperationsUtils.ExecuteBooleanOperation(solid, cellSolid, Autodesk.Revit.DB.BooleanOperationsType.Intersect);
        if (booleanOperation != null && booleanOperation.Volume > 0.0 && booleanOperation.Faces.Cast<Autodesk.Revit.DB.Face>().Any<Autodesk.Revit.DB.Face>())
          solidList.Add(booleanOperation);
      }
      catch (Exception ex)
      {
      }
    }
    return solidList;
  }

  /// <summary>
  /// Sets the box's Min and Max to the per-axis extremes of the points after they pass through
  /// context.wr, and returns the same box object. Mapping the corners through Transform and back
  /// through its inverse leaves them in the box's local frame. points must not be empty, because
  /// LINQ Min and Max throw on an empty sequence; the caller shown passes more than
  /// minimumPointCount points.
  /// </summary>
  private Autodesk.Revit.DB.BoundingBoxXYZ FitBoxToPoints(
    Autodesk.Revit.DB.BoundingBoxXYZ box,
    List<Autodesk.Revit.DB.XYZ> points)
  {
    PointCloudSectionBuilder.BoxContext context = new PointCloudSectionBuilder.BoxContext();
    context.Box = box;
    List<Autodesk.Revit.DB.XYZ> list = points.Select<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ>(new Func<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.XYZ>(context.wr)).ToList<Autodesk.Revit.DB.XYZ>();
    double minX = list.Min<Autodesk.Revit.DB.XYZ>(DelegateCache.MinX ?? (DelegateCache.MinX = new Func<Autodesk.Revit.DB.XYZ, double>(DelegateCache.SharedInstance.bbz)));
    double minY = list.Min<Autodesk.Revit.DB.XYZ>(DelegateCache.MinY ?? (DelegateCache.MinY = new Func<Autodesk.Revit.DB.XYZ, double>(DelegateCache.SharedInstance.bca)));
    double minZ = list.Min<Autodesk.Revit.DB.XYZ>(DelegateCache.MinZ ?? (DelegateCache.MinZ = new Func<Autodesk.Revit.DB.XYZ, double>(DelegateCache.SharedInstance.bcb)));
    double maxX = list.Max<Autodesk.Revit.DB.XYZ>(DelegateCache.MaxX ?? (DelegateCache.MaxX = new Func<Autodesk.Revit.DB.XYZ, double>(DelegateCache.SharedInstance.wf)));
    double maxY = list.Max<Autodesk.Revit.DB.XYZ>(DelegateCache.MaxY ?? (DelegateCache.MaxY = new Func<Autodesk.Revit.DB.XYZ, double>(DelegateCache.SharedInstance.wg)));
    double maxZ = list.Max<Autodesk.Revit.DB.XYZ>(DelegateCache.MaxZ ?? (DelegateCache.MaxZ = new Func<Autodesk.Revit.DB.XYZ, double>(DelegateCache.SharedInstance.wh)));
    Autodesk.Revit.DB.XYZ smallXyz = context.Box.Transform.OfPoint(new Autodesk.Revit.DB.XYZ(minX, minY, minZ));
    Autodesk.Revit.DB.XYZ bigXyz = context.Box.Transform.OfPoint(new Autodesk.Revit.DB.XYZ(maxX, maxY, maxZ));
    context.Box.Min = context.Box.Transform.Inverse.OfPoint(smallXyz);
    context.Box.Max = context.Box.Transform.Inverse.OfPoint(bigXyz);
    return context.Box;
  }

  /// <summary>
  /// Builds six planes through the box's two model-space corners, each with a normal pointing into
  /// the box: +X, +Y and +Z at Min, and −X, −Y and −Z at Max. If any plane creation throws, the
  /// method returns null instead of a filter.
  /// </summary>
  private Autodesk.Revit.DB.PointClouds.PointCloudFilter CreateBoxFilter(
    Autodesk.Revit.DB.BoundingBoxXYZ box)
  {
    List<Autodesk.Revit.DB.Plane> planeList = new List<Autodesk.Revit.DB.Plane>();
    try
    {
      planeList.Add(Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(box.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisX), box.Transform.OfPoint(box.Min)));
      planeList.Add(Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(box.Transform.OfVector(-Autodesk.Revit.DB.XYZ.BasisX), box.Transform.OfPoint(box.Max)));
      planeList.Add(Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(box.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisY), box.Transform.OfPoint(box.Min)));
      planeList.Add(Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(box.Transform.OfVector(-Autodesk.Revit.DB.XYZ.BasisY), box.Transform.OfPoint(box.Max)));
      planeList.Add(Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(box.Transform.OfVector(Autodesk.Revit.DB.XYZ.BasisZ), box.Transform.OfPoint(box.Min)));
      planeList.Add(Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(box.Transform.OfVector(-Autodesk.Revit.DB.XYZ.BasisZ), box.Transform.OfPoint(box.Max)));
    }
    catch
    {
      return (Autodesk.Revit.DB.PointClouds.PointCloudFilter) null;
    }
    return Autodesk.Revit.DB.PointClouds.PointCloudFilterFactory.CreateMultiPlaneFilter((IList<Autodesk.Revit.DB.Plane>) planeList);
  }

  /// <summary>
  /// Makes one plane per face, with the face normal reversed and the face origin as its point, and
  /// builds a multi-plane filter from them. Every face must be a PlanarFace: a curved face makes
  /// the cast throw, and the method then returns null.
  /// </summary>
  private Autodesk.Revit.DB.PointClouds.PointCloudFilter CreateSolidFilter(
    Autodesk.Revit.DB.Solid solid)
  {
    List<Autodesk.Revit.DB.Plane> planeList = new List<Autodesk.Revit.DB.Plane>();
    try
    {
      foreach (Autodesk.Revit.DB.PlanarFace face in solid.Faces.Cast<Autodesk.Revit.DB.PlanarFace>())
      {
        Autodesk.Revit.DB.Plane plane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(face.FaceNormal.Negate(), face.Origin);
        planeList.Add(plane);
      }
    }
    catch
    {
      return (Autodesk.Revit.DB.PointClouds.PointCloudFilter) null;
    }
    return Autodesk.Revit.DB.PointClouds.PointCloudFilterFactory.CreateMultiPlaneFilter((IList<Autodesk.Revit.DB.Plane>) planeList);
  }

  /// <summary>
  /// Area of the X-Y rectangle spanned by the box's two corners in model coordinates: corners at
  /// (1,2) and (4,6) give 3 × 4 = 12. Abs keeps the result positive whichever corner the transform
  /// maps lower.
  /// </summary>
  private double GetBoxArea(Autodesk.Revit.DB.BoundingBoxXYZ box)
  {
    Autodesk.Revit.DB.XYZ min = box.Transform.OfPoint(box.Min);
    Autodesk.Revit.DB.XYZ max = box.Transform.OfPoint(box.Max);
    double depth = Math.Abs(max.Y - min.Y);
    double width = Math.Abs(max.X - min.X);
    return depth * width;
  }

  /// <summary>
  /// Returns 1.0 when no face passes both cached filters or the chosen face has no edge loop.
  /// Otherwise it uses ExporterIFCUtils to compute the area of the first edge loop of the face that
  /// sorts first by the cached key.
  /// </summary>
  private double GetBottomFaceArea(Autodesk.Revit.DB.Solid solid)
  {
    double num = 1.0;
    Autodesk.Revit.DB.PlanarFace planarFace = solid.Faces.Cast<Autodesk.Revit.DB.Face>().Where<Autodesk.Revit.DB.Face>(DelegateCache.IsPlanarCandidate ?? (DelegateCache.IsPlanarCandidate = new Func<Autodesk.Revit.DB.Face, bool>(DelegateCache.SharedInstance.wc))).Cast<Autodesk.Revit.DB.PlanarFace>().Where<Autodesk.Revit.DB.PlanarFace>(DelegateCache.IsPlanarFaceValid ?? (DelegateCache.IsPlanarFaceValid = new Func<Autodesk.Revit.DB.PlanarFace, bool>(DelegateCache.SharedInstance.wc))).OrderBy<Autodesk.Revit.DB.PlanarFace, double>(DelegateCache.PlanarFaceArea ?? (DelegateCache.PlanarFaceArea = new Func<Autodesk.Revit.DB.PlanarFace, double>(DelegateCache.SharedInstance.bcd))).FirstOrDefault<Autodesk.Revit.DB.PlanarFace>();
    Autodesk.Revit.DB.CurveLoop curveLoop = planarFace != null ? planarFace.GetEdgesAsCurveLoops().FirstOrDefault<Autodesk.Revit.DB.CurveLoop>() : (Autodesk.Revit.DB.CurveLoop) null;
    if (curveLoop != null)
      num = Autodesk.Revit.DB.IFC.ExporterIFCUtils.ComputeAreaOfCurveLoops((IList<Autodesk.Revit.DB.CurveLoop>) new List<Autodesk.Revit.DB.CurveLoop>()
      {
        curveLoop
      });
    return num;
  }

  /// <summary>
  /// Multiplies by 3.28084, so 2 gives 6.56168.
  /// </summary>
  private double MetersToFeet(double meters)
  {
    double num = meters * 3.28084;
    return num;
  }

  private sealed partial class CollectContext
  {
    public List<Autodesk.Revit.DB.XYZ> BoundaryPoints;
    public PointCloudSectionBuilder Owner;
    public Autodesk.Revit.DB.PointCloudInstance Instance;
    public List<PointCloudAnalyzer.Analysis.Entities.Section> Sections;
    public bool SplitLargeSections;

    public CollectContext() {}
  }

  private sealed partial class SectionQueryContext
  {
    public PointCloudSectionBuilder Owner;
    public Autodesk.Revit.DB.PointCloudInstance Instance;
    /// <summary>
    /// CollectSectionsInBox adds to this list and returns it, so the caller's list and the return
    /// value are one object.
    /// </summary>
    public List<PointCloudAnalyzer.Analysis.Entities.Section> Sections;

    public SectionQueryContext() {}
  }

  [Serializable]
  private sealed partial class DelegateCache
  {
    /// <summary>
    /// Each field starts null, is filled at its first use site with a delegate bound to
    /// SharedInstance, and is reused on later calls. Because the fields are static, later builder
    /// instances reuse them too.
    /// </summary>
    public static Func<PointCloudAnalyzer.Analysis.Entities.Section, int> SectionSortKey;
    public static Func<Autodesk.Revit.DB.XYZ, AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint> PointToDelaunay;
    public static Func<Vector3d, Autodesk.Revit.DB.XYZ> VertexToXyz;
    public static Func<Autodesk.Revit.DB.XYZ, AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint> PointToDelaunayBatch;
    public static Func<Vector3d, Autodesk.Revit.DB.XYZ> VertexToXyzBatch;
    public static Func<Autodesk.Revit.DB.XYZ, AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces.IPoint> PointToDelaunayRaw;
    public static Func<Vector3d, Autodesk.Revit.DB.XYZ> VertexToXyzRaw;
    public static Func<Autodesk.Revit.DB.XYZ, Autodesk.Revit.DB.PointClouds.CloudPoint> XyzToCloudPoint;
    public static Func<CSF.XYZ, bool> CsfPointFilter;
    public static Func<CSF.XYZ, Autodesk.Revit.DB.XYZ> CsfToXyz;
    public static Func<Autodesk.Revit.DB.XYZ, AlignmentCreator.Others.MinimumBoundingBox.Vector2d> XyzToVector2d;
    public static Func<AlignmentCreator.Others.MinimumBoundingBox.Vector2d, Autodesk.Revit.DB.XYZ> Vector2dToXyz;
    public static Func<Autodesk.Revit.DB.Solid, bool> IsValidSolidA;
    public static Func<Autodesk.Revit.DB.Solid, bool> IsValidSolidB;
    public static Func<Autodesk.Revit.DB.Solid, bool> IsValidSolidC;
    public static Func<Autodesk.Revit.DB.Solid, bool> IsValidSolidD;
    public static Func<Autodesk.Revit.DB.XYZ, double> MinX;
    public static Func<Autodesk.Revit.DB.XYZ, double> MinY;
    public static Func<Autodesk.Revit.DB.XYZ, double> MinZ;
    public static Func<Autodesk.Revit.DB.XYZ, double> MaxX;
    public static Func<Autodesk.Revit.DB.XYZ, double> MaxY;
    public static Func<Autodesk.Revit.DB.XYZ, double> MaxZ;
    public static Func<Autodesk.Revit.DB.Face, bool> IsPlanarCandidate;
    public static Func<Autodesk.Revit.DB.PlanarFace, bool> IsPlanarFaceValid;
    public static Func<Autodesk.Revit.DB.PlanarFace, double> PlanarFaceArea;
    /// <summary>
    /// The single instance whose methods back all the cached delegates.
    /// </summary>
    public static readonly PointCloudSectionBuilder.DelegateCache SharedInstance = new PointCloudSectionBuilder.DelegateCache();

    public DelegateCache() {}
  }

  private sealed partial class ThicknessContext
  {
    /// <summary>
    /// Set in SplitSolid to the expanded box's height before the cell loops are turned into solids.
    /// </summary>
    public double Thickness;

    public ThicknessContext() {}
  }

  private sealed partial class BoxContext
  {
    /// <summary>
    /// The box that FitBoxToPoints edits and returns; it is the caller's own object, not a copy.
    /// </summary>
    public Autodesk.Revit.DB.BoundingBoxXYZ Box;

    public BoxContext() {}
  }
}
