/*
 * Computes padded bounding rectangles for points, curves, faces, triangles and segments, and loads
 * them into R-trees for spatial lookup. Padding comes from one of two sources. The one-argument
 * overloads read the shared tolerance settings and span three axes. The overloads given an
 * explicit tolerance mostly fix the third axis to the range 0 to 1, so they give flat boxes for 2D
 * queries. CreateBounds(Curve, double?) briefly changes the shared minimum distance to reuse the
 * settings-based overload and then restores it. All numeric results pass through float, so
 * rectangles and outlines carry single precision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CGALDotNetGeometry.Shapes;
using RTree;
using XYZ = Autodesk.Revit.DB.XYZ;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#nullable disable
internal sealed partial class SpatialIndexBuilder : ISpatialIndexer
{
  /// <summary>
  /// Shared with other users of the settings; CreateBounds(Curve, double?) writes to it
  /// temporarily, so a reader running during that call sees the substituted distance.
  /// </summary>
  private readonly IToleranceSettings toleranceSettings;

  public SpatialIndexBuilder(IToleranceSettings toleranceSettings) => this.toleranceSettings = toleranceSettings;

  public Rectangle CreateBounds(MeshTriangle triangle)
  {
    // Collects the triangle's three vertices, indices 0 to 2, and sends them to the one-argument
    // point overload, so the box is padded by the minimum distance on all three axes.
    return this.CreateBounds((IList<XYZ>) Enumerable.ToList<XYZ>(Enumerable.Select<int, XYZ>(Enumerable.Range(0, 3), new Func<int, XYZ>(triangle.get_Vertex))));
  }

  public Rectangle CreateBounds(Triangle3d triangle)
  {
    return this.CreateBounds((IList<XYZ>) new List<XYZ>()
    {
      PointConversionExtensions.ToXYZ(triangle.A),
      PointConversionExtensions.ToXYZ(triangle.B),
      PointConversionExtensions.ToXYZ(triangle.C)
    });
  }

  /// <summary>
  /// All vertices of all faces are flattened into one list, so the result is a single box enclosing
  /// every face; an empty face list gives null.
  /// </summary>
  public Rectangle CreateBounds(IList<Face> faces)
  {
    IList<XYZ> vertices = this.GetFaceVertices(faces);
    return this.CreateBounds(vertices);
  }

  private IList<XYZ> GetFaceVertices(IList<Face> faces)
  {
    return (IList<XYZ>) Enumerable.ToList<XYZ>(Enumerable.SelectMany<Face, XYZ>((IEnumerable<Face>) faces, GeometryDelegateCache.FaceVertices ?? (GeometryDelegateCache.FaceVertices = new Func<Face, IEnumerable<XYZ>>(GeometryDelegateCache.Instance.fgu))));
  }

  /// <summary>
  /// Returns null for an empty list. Each bound is the min or max of a per-point selector, widened
  /// by the minimum distance, and the third axis is fixed to 0 to 1.
  /// </summary>
  public Rectangle CreateBounds(IList<Autodesk.Revit.DB.UV> points)
  {
    if (!Enumerable.Any<Autodesk.Revit.DB.UV>((IEnumerable<Autodesk.Revit.DB.UV>) points))
      return (Rectangle) null;
    // Example: if the selector values are 2 and 5 and the minimum distance is 0.01, the lower
    // bound is 1.99 and the upper 5.01.
    float minU = (float) (Enumerable.Min<Autodesk.Revit.DB.UV>((IEnumerable<Autodesk.Revit.DB.UV>) points, GeometryDelegateCache.UvMinU ?? (GeometryDelegateCache.UvMinU = new Func<Autodesk.Revit.DB.UV, double>(GeometryDelegateCache.Instance.fgu))) - (double) this.toleranceSettings.GetMinimumDistance());
    float maxU = (float) (Enumerable.Max<Autodesk.Revit.DB.UV>((IEnumerable<Autodesk.Revit.DB.UV>) points, GeometryDelegateCache.UvMaxU ?? (GeometryDelegateCache.UvMaxU = new Func<Autodesk.Revit.DB.UV, double>(GeometryDelegateCache.Instance.fgv))) + (double) this.toleranceSettings.GetMinimumDistance());
    float minV = (float) (Enumerable.Min<Autodesk.Revit.DB.UV>((IEnumerable<Autodesk.Revit.DB.UV>) points, GeometryDelegateCache.UvMinV ?? (GeometryDelegateCache.UvMinV = new Func<Autodesk.Revit.DB.UV, double>(GeometryDelegateCache.Instance.fgw))) - (double) this.toleranceSettings.GetMinimumDistance());
    float maxV = (float) (Enumerable.Max<Autodesk.Revit.DB.UV>((IEnumerable<Autodesk.Revit.DB.UV>) points, GeometryDelegateCache.UvMaxV ?? (GeometryDelegateCache.UvMaxV = new Func<Autodesk.Revit.DB.UV, double>(GeometryDelegateCache.Instance.fgx))) + (double) this.toleranceSettings.GetMinimumDistance());
    return new Rectangle(minU, minV, maxU, maxV, 0.0f, 1f);
  }

  /// <summary>
  /// Unlike the CreateBounds overloads there is no empty check, so an empty list makes
  /// Enumerable.Min throw InvalidOperationException. The padding comes from a different settings
  /// getter than GetMinimumDistance.
  /// </summary>
  public Outline CreateOutline(IList<XYZ> points)
  {
    float minX = (float) (Enumerable.Min<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.OutlineMinX ?? (GeometryDelegateCache.OutlineMinX = new Func<XYZ, double>(GeometryDelegateCache.Instance.fgu))) - (double) this.toleranceSettings.__nf19b534254b732a939dec69e());
    float maxX = (float) (Enumerable.Max<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.OutlineMaxX ?? (GeometryDelegateCache.OutlineMaxX = new Func<XYZ, double>(GeometryDelegateCache.Instance.fgv))) + (double) this.toleranceSettings.__nf19b534254b732a939dec69e());
    float minY = (float) (Enumerable.Min<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.OutlineMinY ?? (GeometryDelegateCache.OutlineMinY = new Func<XYZ, double>(GeometryDelegateCache.Instance.fgw))) - (double) this.toleranceSettings.__nf19b534254b732a939dec69e());
    float maxY = (float) (Enumerable.Max<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.OutlineMaxY ?? (GeometryDelegateCache.OutlineMaxY = new Func<XYZ, double>(GeometryDelegateCache.Instance.fgx))) + (double) this.toleranceSettings.__nf19b534254b732a939dec69e());
    float minZ = (float) (Enumerable.Min<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.OutlineMinZ ?? (GeometryDelegateCache.OutlineMinZ = new Func<XYZ, double>(GeometryDelegateCache.Instance.fgy))) - (double) this.toleranceSettings.__nf19b534254b732a939dec69e());
    float maxZ = (float) (Enumerable.Max<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.OutlineMaxZ ?? (GeometryDelegateCache.OutlineMaxZ = new Func<XYZ, double>(GeometryDelegateCache.Instance.fgz))) + (double) this.toleranceSettings.__nf19b534254b732a939dec69e());
    // The corners are built from float values, so precision is lost: 1234567.891 becomes
    // 1234567.875 before it returns to double.
    return new Outline(new XYZ((double) minX, (double) minY, (double) minZ), new XYZ((double) maxX, (double) maxY, (double) maxZ));
  }

  public Rectangle CreateBounds(Segment2D segment)
  {
    return this.CreateBounds((IList<Autodesk.Revit.DB.UV>) new List<Autodesk.Revit.DB.UV>()
    {
      segment.GetStart(),
      segment.GetEnd()
    });
  }

  /// <summary>
  /// Each curve gets a full three-axis box through the tolerance-swapping overload, unlike
  /// BuildCurveTree, which builds flat boxes.
  /// </summary>
  public RTree<Curve> BuildCurveTree2(IList<Curve> curves, double tolerance = 0.001)
  {
    RTree<Curve> tree = new RTree<Curve>();
    foreach (Curve curve in (IEnumerable<Curve>) curves)
      tree.Add(this.CreateBounds(curve, new double?(tolerance)), curve);
    return tree;
  }

  /// <summary>
  /// Each point becomes a cube of half-width tolerance, including Z, through CreateBounds(XYZ,
  /// double).
  /// </summary>
  public RTree<XYZ> BuildCurveTree2(IList<XYZ> points, double tolerance = 0.001)
  {
    RTree<XYZ> tree = new RTree<XYZ>();
    foreach (XYZ point in (IEnumerable<XYZ>) points)
      tree.Add(this.CreateBounds(point, tolerance), point);
    return tree;
  }

  /// <summary>
  /// Faces whose triangulation yields no vertices get null bounds and are left out of the tree.
  /// </summary>
  public RTree<Face> BuildFaceTree(IList<Face> faces)
  {
    RTree<Face> tree = new RTree<Face>();
    foreach (Face face in (IEnumerable<Face>) faces)
    {
      Rectangle bounds = this.GetFaceBounds(face);
      if (bounds != null)
        tree.Add(bounds, face);
    }
    return tree;
  }

  /// <summary>
  /// Uses CreatePointBounds, so every point gets a flat box with Z fixed to 0 to 1, unlike
  /// BuildCurveTree2 for points.
  /// </summary>
  public RTree<XYZ> BuildCurveTree(IList<XYZ> points, double tolerance = 0.001)
  {
    RTree<XYZ> tree = new RTree<XYZ>();
    foreach (XYZ point in (IEnumerable<XYZ>) points)
    {
      Rectangle bounds = this.CreatePointBounds(point, tolerance);
      if (bounds != null)
        tree.Add(bounds, point);
    }
    return tree;
  }

  /// <summary>
  /// Curves are tessellated and boxed flat with the explicit tolerance; a null box is skipped.
  /// </summary>
  public RTree<Curve> BuildCurveTree(IList<Curve> curves, double tolerance = 0.001)
  {
    RTree<Curve> tree = new RTree<Curve>();
    foreach (Curve curve in (IEnumerable<Curve>) curves)
    {
      Rectangle bounds = this.CreateCurveBounds(curve, tolerance);
      if (bounds != null)
        tree.Add(bounds, curve);
    }
    return tree;
  }

  /// <summary>
  /// Example: point (1, 2, 7) with tolerance 0.001 gives X 0.999 to 1.001, Y 1.999 to 2.001, and
  /// the fixed Z range 0 to 1, whatever the point's Z.
  /// </summary>
  public Rectangle CreatePointBounds(XYZ point, double tolerance = 0.001)
  {
    float minX = (float) (point.X - tolerance);
    float maxX = (float) (point.X + tolerance);
    float minY = (float) (point.Y - tolerance);
    float maxY = (float) (point.Y + tolerance);
    return new Rectangle(minX, minY, maxX, maxY, 0.0f, 1f);
  }

  /// <summary>
  /// Pads by the explicit tolerance and ignores the shared settings; returns null for an empty
  /// list, and the third axis is fixed to 0 to 1.
  /// </summary>
  public Rectangle CreateBounds(IList<XYZ> points, double tolerance = 0.001)
  {
    if (!Enumerable.Any<XYZ>((IEnumerable<XYZ>) points))
      return (Rectangle) null;
    float minX = (float) (Enumerable.Min<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.PointMinX ?? (GeometryDelegateCache.PointMinX = new Func<XYZ, double>(GeometryDelegateCache.Instance.fha))) - tolerance);
    float maxX = (float) (Enumerable.Max<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.PointMaxX ?? (GeometryDelegateCache.PointMaxX = new Func<XYZ, double>(GeometryDelegateCache.Instance.fhb))) + tolerance);
    float minY = (float) (Enumerable.Min<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.PointMinY ?? (GeometryDelegateCache.PointMinY = new Func<XYZ, double>(GeometryDelegateCache.Instance.fhc))) - tolerance);
    float maxY = (float) (Enumerable.Max<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.PointMaxY ?? (GeometryDelegateCache.PointMaxY = new Func<XYZ, double>(GeometryDelegateCache.Instance.fhd))) + tolerance);
    return new Rectangle(minX, minY, maxX, maxY, 0.0f, 1f);
  }

  /// <summary>
  /// Despite the name this builds a tree: each crease line is stored under the box its own
  /// GetBoundingBox returns.
  /// </summary>
  public RTree<CreaseLine> CreateBounds(IList<CreaseLine> creaseLines)
  {
    RTree<CreaseLine> tree = new RTree<CreaseLine>();
    foreach (CreaseLine creaseLine in (IEnumerable<CreaseLine>) creaseLines)
      tree.Add(creaseLine.GetBoundingBox(), creaseLine);
    return tree;
  }

  /// <summary>
  /// There is no default tolerance here; each vertex position becomes a cube through
  /// CreateBounds(XYZ, double).
  /// </summary>
  public RTree<SlabShapeVertex> BuildCurveTree2(
    IList<SlabShapeVertex> vertices,
    double tolerance)
  {
    RTree<SlabShapeVertex> tree = new RTree<SlabShapeVertex>();
    foreach (SlabShapeVertex vertex in (IEnumerable<SlabShapeVertex>) vertices)
    {
      Rectangle bounds = this.CreateBounds(vertex.Position, tolerance);
      tree.Add(bounds, vertex);
    }
    return tree;
  }

  public Rectangle CreateCurveBounds(Curve curve, double tolerance = 0.001)
  {
    // The curve is reduced to its tessellation points, so the box encloses those points and not
    // necessarily every point on the curve between them.
    IList<XYZ> points = curve.Tessellate();
    return this.CreateBounds(points, tolerance);
  }

  private Rectangle GetFaceBounds(Face face)
  {
    // A null triangulation is replaced by an empty list, which makes the point overload return
    // null; BuildFaceTree relies on that to skip the face.
    return this.CreateBounds((IList<XYZ>) (face.Triangulate()?.Vertices ?? new List<XYZ>()));
  }

  public Rectangle CreateBounds(IList<Curve> curves)
  {
    List<XYZ> points = Enumerable.ToList<XYZ>(Enumerable.SelectMany<Curve, XYZ>((IEnumerable<Curve>) curves, GeometryDelegateCache.CurvePoints ?? (GeometryDelegateCache.CurvePoints = new Func<Curve, IEnumerable<XYZ>>(GeometryDelegateCache.Instance.fgu))));
    // The points from every curve are combined into one box, padded by the shared minimum
    // distance.
    return this.CreateBounds((IList<XYZ>) points);
  }

  public Rectangle GetSinglePointBounds(XYZ point)
  {
    // With one argument this resolves to the settings-padded overload, not the one with the 0.001
    // default.
    return this.CreateBounds((IList<XYZ>) new List<XYZ>()
    {
      point
    });
  }

  public Rectangle CreateBounds(XYZ point, double tolerance)
  {
    // Builds a cube: point (1, 2, 3) with tolerance 0.5 gives corners (0.5, 1.5, 2.5) and (1.5,
    // 2.5, 3.5).
    return new Rectangle((float) (point.X - tolerance), (float) (point.Y - tolerance), (float) (point.X + tolerance), (float) (point.Y + tolerance), (float) (point.Z - tolerance), (float) (point.Z + tolerance));
  }

  /// <summary>
  /// C# prefers this overload over the one with an optional tolerance whenever a single list is
  /// passed, so every one-argument call in this class lands here.
  /// </summary>
  public Rectangle CreateBounds(IList<XYZ> points)
  {
    if (!Enumerable.Any<XYZ>((IEnumerable<XYZ>) points))
      return (Rectangle) null;
    float minX = (float) (Enumerable.Min<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.BoxMinX ?? (GeometryDelegateCache.BoxMinX = new Func<XYZ, double>(GeometryDelegateCache.Instance.fhe))) - (double) this.toleranceSettings.GetMinimumDistance());
    float maxX = (float) (Enumerable.Max<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.BoxMaxX ?? (GeometryDelegateCache.BoxMaxX = new Func<XYZ, double>(GeometryDelegateCache.Instance.fhf))) + (double) this.toleranceSettings.GetMinimumDistance());
    float minY = (float) (Enumerable.Min<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.BoxMinY ?? (GeometryDelegateCache.BoxMinY = new Func<XYZ, double>(GeometryDelegateCache.Instance.fhg))) - (double) this.toleranceSettings.GetMinimumDistance());
    float maxY = (float) (Enumerable.Max<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.BoxMaxY ?? (GeometryDelegateCache.BoxMaxY = new Func<XYZ, double>(GeometryDelegateCache.Instance.fhh))) + (double) this.toleranceSettings.GetMinimumDistance());
    float minZ = (float) (Enumerable.Min<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.BoxMinZ ?? (GeometryDelegateCache.BoxMinZ = new Func<XYZ, double>(GeometryDelegateCache.Instance.fhi))) - (double) this.toleranceSettings.GetMinimumDistance());
    float maxZ = (float) (Enumerable.Max<XYZ>((IEnumerable<XYZ>) points, GeometryDelegateCache.BoxMaxZ ?? (GeometryDelegateCache.BoxMaxZ = new Func<XYZ, double>(GeometryDelegateCache.Instance.fhj))) + (double) this.toleranceSettings.GetMinimumDistance());
    return new Rectangle(minX, minY, maxX, maxY, minZ, maxZ);
  }

  public Rectangle CreateBounds(Curve curve, double? tolerance = null)
  {
    // The current minimum distance is saved so that it can be written back after the tessellated
    // points are boxed with the substituted value.
    double previousTolerance = this.toleranceSettings.GetMinimumDistance();
    if (tolerance.HasValue)
      this.toleranceSettings.SetMinimumDistance(tolerance.Value);
    IList<XYZ> points = curve.Tessellate();
    Rectangle bounds = this.CreateBounds(points);
    if (tolerance.HasValue)
      this.toleranceSettings.SetMinimumDistance(previousTolerance);
    return bounds;
  }

  [Serializable]
  private sealed partial class GeometryDelegateCache
  {
    /// <summary>
    /// Each static delegate field below starts null and is filled on first use by the ??
    /// assignments in SpatialIndexBuilder, so later calls reuse the same delegate instead of
    /// allocating a new one.
    /// </summary>
    public static readonly SpatialIndexBuilder.GeometryDelegateCache Instance = new SpatialIndexBuilder.GeometryDelegateCache();
    public static Func<Face, IEnumerable<XYZ>> FaceVertices;
    public static Func<Autodesk.Revit.DB.UV, double> UvMinU;
    public static Func<Autodesk.Revit.DB.UV, double> UvMaxU;
    public static Func<Autodesk.Revit.DB.UV, double> UvMinV;
    public static Func<Autodesk.Revit.DB.UV, double> UvMaxV;
    public static Func<XYZ, double> OutlineMinX;
    public static Func<XYZ, double> OutlineMaxX;
    public static Func<XYZ, double> OutlineMinY;
    public static Func<XYZ, double> OutlineMaxY;
    public static Func<XYZ, double> OutlineMinZ;
    public static Func<XYZ, double> OutlineMaxZ;
    public static Func<XYZ, double> PointMinX;
    public static Func<XYZ, double> PointMaxX;
    public static Func<XYZ, double> PointMinY;
    public static Func<XYZ, double> PointMaxY;
    public static Func<Curve, IEnumerable<XYZ>> CurvePoints;
    public static Func<XYZ, double> BoxMinX;
    public static Func<XYZ, double> BoxMaxX;
    public static Func<XYZ, double> BoxMinY;
    public static Func<XYZ, double> BoxMaxY;
    public static Func<XYZ, double> BoxMinZ;
    public static Func<XYZ, double> BoxMaxZ;
  }
}
