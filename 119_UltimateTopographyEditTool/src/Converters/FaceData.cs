/*
 * Represents one face as a region that points can be tested against. Boundary edges are indexed in
 * an R-tree over the face's UV space, and IsInside combines a normal-orientation check, a
 * ray-crossing parity test and an on-edge test. Vertices come from triangulating the face at the
 * current layer density, and that density is stored so matching requests can reuse the held
 * vertices. Profile points are made by moving each vertex along the face normal by the density's
 * height and passing it to a point factory; ExecuteProfilePoints then runs them in list order.
 */
using UltimateTopographyEditTool.GlobalNS;
using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Converters
{
  internal sealed class FaceData : IGeometryTester
  {
    /// <summary>
    /// Boundary edges only; interior edges shared by two triangles are excluded by
    /// FindBoundaryEdges.
    /// </summary>
    private readonly IList<EdgeAdjacency> edges;
    /// <summary>
    /// Spatial index over edge bounds, used to narrow the ray and point tests to nearby edges.
    /// </summary>
    private readonly RTree<EdgeAdjacency> edgeTree;
    private IList<XYZ> vertices;
    private IList<MeshTriangleInfo> triangles;
    private readonly IList<Solid> solids;
    private ElementId elementId;
    private readonly Document document;
    private IList<IProfilePoint> profilePoints;
    private readonly GeometryObject geometryObject;
    /// <summary>
    /// Density of the last collection. GetVertices compares against it to decide whether the held
    /// vertices can be reused; it is null before the first collection.
    /// </summary>
    private LayerDensity density;
    private readonly Autodesk.Revit.DB.Face face;
    private readonly IPointFactory pointFactory;
    /// <summary>
    /// Orientation of the first triangle, used as the face's key in MatchesOrientation.
    /// </summary>
    private readonly FaceOrientation orientation;

    public FaceOrientation GetNormalKey() => this.orientation;

    private IList<Solid> CollectSolids()
    {
      return (IList<Solid>) this.triangles.Select<MeshTriangleInfo, Solid>((Func<MeshTriangleInfo, Solid>) (x => x.Solid)).Where<Solid>((Func<Solid, bool>) (x => x != null)).ToList<Solid>();
    }

    private RTree<EdgeAdjacency> BuildEdgeTree()
    {
      // Each edge is added to one shared tree under its own bounding rectangle.
      return this.edges.Aggregate<EdgeAdjacency, RTree<EdgeAdjacency>>(new RTree<EdgeAdjacency>(), (Func<RTree<EdgeAdjacency>, EdgeAdjacency, RTree<EdgeAdjacency>>) ((a, x) =>
      {
        Rectangle bounds = x.GetBounds();
        a.Add(bounds, x);
        return a;
      }));
    }

    private FaceOrientation GetOrientation(IList<MeshTriangleInfo> triangles)
    {
      // Orientation comes from the first triangle alone, and First throws on an empty list.
      return triangles.First<MeshTriangleInfo>().GetOrientation();
    }

    private IList<EdgeAdjacency> FindBoundaryEdges(IList<MeshTriangleInfo> triangles)
    {
      // Groups edges by equality and keeps those seen exactly once, because an edge shared by two
      // triangles is interior. For example, two triangles sharing one side give six edges; the
      // shared one appears twice, leaving four boundary edges.
      return (IList<EdgeAdjacency>) triangles.SelectMany<MeshTriangleInfo, EdgeAdjacency>((Func<MeshTriangleInfo, IEnumerable<EdgeAdjacency>>) (x => x.Edges)).GroupBy<EdgeAdjacency, EdgeAdjacency>((Func<EdgeAdjacency, EdgeAdjacency>) (x => x)).Where<IGrouping<EdgeAdjacency, EdgeAdjacency>>((Func<IGrouping<EdgeAdjacency, EdgeAdjacency>, bool>) (x => x.Count<EdgeAdjacency>() == 1)).SelectMany<IGrouping<EdgeAdjacency, EdgeAdjacency>, EdgeAdjacency>((Func<IGrouping<EdgeAdjacency, EdgeAdjacency>, IEnumerable<EdgeAdjacency>>) (x => x.Take<EdgeAdjacency>(1))).ToList<EdgeAdjacency>();
    }

    public bool CheckValid() => this.IsElementValid();

    private IList<XYZ> CollectVertices()
    {
      LayerDensity layerDensity = this.GetDensity();
      // Density is fetched before GetVertices but stored only afterwards, so GetVertices compares
      // against the previous density.
      List<XYZ> insideVertices = this.GetVertices(layerDensity).Where<XYZ>(new Func<XYZ, bool>(this.IsInside)).ToList<XYZ>();
      this.density = layerDensity;
      return (IList<XYZ>) insideVertices;
    }

    private IList<XYZ> GetVertices(LayerDensity visualisationDataDensity)
    {
      // With no earlier density, the face is triangulated. With a matching density, the held
      // vertices are returned. Otherwise the face is triangulated again at the new density.
      return this.density == null ? this.face.Triangulate(visualisationDataDensity.Density).Vertices : (visualisationDataDensity.DensityMatches(this.density) ? this.vertices : (IList<XYZ>) this.face.Triangulate(visualisationDataDensity.Density).Vertices.ToList<XYZ>());
    }

    private LayerDensity GetDensity()
    {
      return ServiceContainer.GetDensityProvider().GetDensity();
    }

    private void ExecuteProfilePoints()
    {
      foreach (IProfilePoint profilePoint in (IEnumerable<IProfilePoint>) this.profilePoints)
        ((IEditCommand) profilePoint).Execute();
    }

    private IList<IProfilePoint> CreateProfilePoints()
    {
      // Vertices whose projection fails get null from OffsetPoint and are dropped before any
      // profile point is made.
      return (IList<IProfilePoint>) this.vertices.Select<XYZ, XYZ>(new Func<XYZ, XYZ>(this.OffsetPoint)).Where<XYZ>((Func<XYZ, bool>) (x => x != (XYZ) null)).Select<XYZ, IProfilePoint>(new Func<XYZ, IProfilePoint>(this.CreateProfilePoint)).ToList<IProfilePoint>();
    }

    private XYZ OffsetPoint(XYZ point)
    {
      UV uv = this.ProjectToUV(point);
      if (uv == (UV) null)
        return (XYZ) null;
      XYZ normal = this.face.ComputeNormal(uv).Normalize();
      double height = ServiceContainer.GetDensityProvider().GetDensity().GetHeight();
      // Moves the point along the unit normal by the density height; for example, point (0, 0, 10)
      // with normal (0, 0, 1) and height 2 gives (0, 0, 12).
      return point + normal * height;
    }

    public IList<IProfilePoint> GetProfilePoints() => this.profilePoints;

    public ElementId GetElementId() => this.elementId;

    private UV ProjectToUV(XYZ xyz)
    {
      // Null when the projection fails, which callers treat as outside.
      return this.face.Project(xyz)?.UVPoint;
    }

    public bool IsInside(XYZ checkPoint)
    {
      UV point = this.ProjectToUV(checkPoint);
      if (point == (UV) null)
        return false;
      // Points on the boundary count as inside even when the ray parity misses them.
      return this.MatchesOrientation(point) && (this.IsInsideByRay(point) || this.IsOnEdge(point));
    }

    public bool IsIncluded(ElementId elementId) => this.elementId.Equals((object) elementId);

    public bool Intersects(GeometryObject geometryObject) => this.geometryObject == geometryObject;

    private bool IsOnEdge(UV point)
    {
      // A rectangle around the single point selects candidate edges, and Contains then does the
      // exact test.
      Rectangle rectangle = ServiceContainer.GetRectangleBuilder().Build((IList<UV>) new List<UV>() { point });
      return this.edgeTree.Intersects(rectangle).ToList<EdgeAdjacency>().Any<EdgeAdjacency>((Func<EdgeAdjacency, bool>) (edge => edge.Contains(point)));
    }

    private bool IsInsideByRay(UV point)
    {
      // The ray ends one unit past the tree's largest first-dimension bound, so it runs beyond
      // every indexed edge.
      float x = this.edgeTree.getBounds().get(0).Value.max + 1f;
      Segment2D ray = new Segment2D(point, new UV((double) x, point.V));
      Rectangle rectangle = ServiceContainer.GetRectangleBuilder().Build(ray);
      // An odd crossing count means inside. For example, a point inside a square crosses only its
      // far side once, while a point left of the square crosses two sides.
      return this.edgeTree.Intersects(rectangle).ToList<EdgeAdjacency>().Count<EdgeAdjacency>((Func<EdgeAdjacency, bool>) (edge => edge.Intersects(ray))) % 2 == 1;
    }

    private bool MatchesOrientation(UV point)
    {
      FaceOrientation pointOrientation = this.GetOrientationAt(point);
      // Rejects points where the local normal's Z sign differs from the face key.
      return SignHelpers.MatchesState(this.GetNormalKey(), pointOrientation);
    }

    private FaceOrientation GetOrientationAt(UV point) => SignHelpers.ClassifySign(this.face.ComputeNormal(point).Normalize().Z);

    private bool IsElementValid()
    {
      // A null or invalid id, or an id with no element in the document, gives false.
      if (this.elementId != (ElementId) null && !this.elementId.Equals((object) ElementId.InvalidElementId))
        return this.document.GetElement(this.elementId)?.IsValidObject ?? false;
      return false;
    }

    private IProfilePoint CreateProfilePoint(XYZ point) => this.pointFactory.Create(this.document, point, true);
  }
}
