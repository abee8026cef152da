/*
 * Keeps per-view colors and render buffers for drawing a topography surface: triangles, edges and
 * per-category isogyp lines. At construction it reads a fixed list of categories from the view
 * once, recording which are visible and what line color each has (a view override if set, else the
 * category's own line color), and picks an edge color by surface kind. Callers then fill buffers
 * through the Set methods and read them back through the Get methods. Hidden categories are
 * filtered out when isogyp buffers are set, while edge visibility is checked each time edges are
 * read. Reset drops the view and collections, after which IsValid reports false.
 */
using UltimateTopographyEditTool.GlobalNS;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace Converters
{
  internal sealed partial class CategoryColorMap
  {
    private Autodesk.Revit.DB.View view;
    /// <summary>
    /// Line color for each category in the fixed list; isogyp buffers take their color from here.
    /// </summary>
    private Dictionary<Autodesk.Revit.DB.BuiltInCategory, Autodesk.Revit.DB.Color> categoryColors;
    /// <summary>
    /// Categories read from the view at construction. The seven entries are distinct, so building
    /// the color map keyed by category cannot hit a duplicate key.
    /// </summary>
    private IList<Autodesk.Revit.DB.BuiltInCategory> categories = (IList<Autodesk.Revit.DB.BuiltInCategory>) new List<Autodesk.Revit.DB.BuiltInCategory>()
    {
      (Autodesk.Revit.DB.BuiltInCategory) (-2001342),
      (Autodesk.Revit.DB.BuiltInCategory) (-2001081),
      (Autodesk.Revit.DB.BuiltInCategory) (-2001082),
      (Autodesk.Revit.DB.BuiltInCategory) (-2001080),
      (Autodesk.Revit.DB.BuiltInCategory) (-2001085),
      (Autodesk.Revit.DB.BuiltInCategory) (-2001083),
      (Autodesk.Revit.DB.BuiltInCategory) (-2001084)
    };
    /// <summary>
    /// Subset of the listed categories that are not hidden in the view, captured once at
    /// construction; later visibility changes in the view do not update it.
    /// </summary>
    private HashSet<Autodesk.Revit.DB.BuiltInCategory> visibleCategories;
    /// <summary>
    /// One buffer list per BufferType; each Set method replaces a whole list rather than appending
    /// to it.
    /// </summary>
    private Dictionary<BufferType, IList<MultiCachedBuffer>> buffers;
    /// <summary>
    /// Color for the triangle buffer. It starts as light gray (240, 240, 240) and is replaced by
    /// UpdateColor, and it is read only when SetTriangleBuffer runs.
    /// </summary>
    private Autodesk.Revit.DB.Color triangleColor;
    private IColorResolver colorResolver;
    private IToolViewController viewController;
    private readonly Autodesk.Revit.DB.Color edgeColor;
    /// <summary>
    /// When true, GetEdgeBuffers returns the stored edge buffers even if the edge category is
    /// hidden.
    /// </summary>
    private bool forceEdges;

    public CategoryColorMap(Autodesk.Revit.DB.View view)
    {
      this.Initialize(view);
      // Styles are read once and feed both the visible set and the color map, so every visible
      // category also has a color entry.
      IList<CategoryStyle> categoryStyles = this.CollectCategoryStyles(this.view);
      this.visibleCategories = this.CollectVisibleCategories(categoryStyles);
      this.categoryColors = this.CreateColorMap(categoryStyles);
      this.buffers = this.CreateBuffers();
      this.triangleColor = new Autodesk.Revit.DB.Color((byte) 240, (byte) 240, (byte) 240);
      // The edge color is fixed here and the field is readonly, so later category or override
      // changes in the view never reach edge buffers.
      this.edgeColor = this.ResolveEdgeColor();
      this.forceEdges = false;
    }

    private Autodesk.Revit.DB.Color ResolveEdgeColor()
    {
      // Each surface kind takes the resolved color of one category; any other kind falls back to
      // the same category as TopographySurface.
      switch (this.viewController.GetSurfaceKind())
      {
        case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface:
          return this.ResolveColor(Autodesk.Revit.DB.BuiltInCategory.OST_Topography, this.view);
        case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid:
          return this.ResolveColor((Autodesk.Revit.DB.BuiltInCategory) (-2001083), this.view);
        default:
          return this.ResolveColor(Autodesk.Revit.DB.BuiltInCategory.OST_Topography, this.view);
      }
    }

    /// <summary>
    /// Seeds an empty list for every BufferType value, so the Get methods and ClearBuffer find
    /// their key.
    /// </summary>
    private Dictionary<BufferType, IList<MultiCachedBuffer>> CreateBuffers() => ((IEnumerable) Enum.GetValues(typeof (BufferType))).Cast<BufferType>().ToDictionary<BufferType, BufferType, IList<MultiCachedBuffer>>((Func<BufferType, BufferType>) (x => x), (Func<BufferType, IList<MultiCachedBuffer>>) (_ => (IList<MultiCachedBuffer>) new List<MultiCachedBuffer>()));

    private Dictionary<Autodesk.Revit.DB.BuiltInCategory, Autodesk.Revit.DB.Color> CreateColorMap(
      IList<CategoryStyle> categoryPaints)
    {
      return categoryPaints.ToDictionary<CategoryStyle, Autodesk.Revit.DB.BuiltInCategory, Autodesk.Revit.DB.Color>((Func<CategoryStyle, Autodesk.Revit.DB.BuiltInCategory>) (x => x.Category), (Func<CategoryStyle, Autodesk.Revit.DB.Color>) (x => x.Color));
    }

    private HashSet<Autodesk.Revit.DB.BuiltInCategory> CollectVisibleCategories(IList<CategoryStyle> categoryPaints) => categoryPaints.Where<CategoryStyle>((Func<CategoryStyle, bool>) (x => x.IsVisible)).Select<CategoryStyle, Autodesk.Revit.DB.BuiltInCategory>((Func<CategoryStyle, Autodesk.Revit.DB.BuiltInCategory>) (x => x.Category)).ToHashSet<Autodesk.Revit.DB.BuiltInCategory>();

    private IList<CategoryStyle> CollectCategoryStyles(Autodesk.Revit.DB.View view)
    {
      // Each category gets its visibility and color from the same view, in list order.
      List<CategoryStyle> list = this.categories.Select<Autodesk.Revit.DB.BuiltInCategory, CategoryStyle>((Func<Autodesk.Revit.DB.BuiltInCategory, CategoryStyle>) (x => new CategoryStyle(x, this.IsCategoryVisible(x, view), this.ResolveColor(x, view)))).ToList<CategoryStyle>();
      return (IList<CategoryStyle>) list;
    }

    private Autodesk.Revit.DB.Color ResolveColor(
      Autodesk.Revit.DB.BuiltInCategory categoryId,
      Autodesk.Revit.DB.View view)
    {
      // An override line color wins; when GetOverrideColor yields null at any of its checks, the
      // category's own line color is used.
      return this.GetOverrideColor(categoryId, view) ?? this.GetCategoryLineColor(categoryId, view);
    }

    private bool IsCategoryVisible(Autodesk.Revit.DB.BuiltInCategory categoryId, Autodesk.Revit.DB.View view)
    {
      Autodesk.Revit.DB.ElementId id = new Autodesk.Revit.DB.ElementId(categoryId);
      // A category the view cannot hide counts as visible; otherwise it is visible only when it is
      // not hidden.
      return !view.CanCategoryBeHidden(id) || !view.GetCategoryHidden(id);
    }

    private Autodesk.Revit.DB.Color GetOverrideColor(
      Autodesk.Revit.DB.BuiltInCategory categoryId,
      Autodesk.Revit.DB.View view)
    {
      // Each check returns null instead of throwing, so ResolveColor can fall back. Overrides are
      // read only when the view allows them and the category accepts them.
      if (!view.AreGraphicsOverridesAllowed())
        return (Autodesk.Revit.DB.Color) null;
      Autodesk.Revit.DB.ElementId id = new Autodesk.Revit.DB.ElementId(categoryId);
      if (!view.IsCategoryOverridable(id))
        return (Autodesk.Revit.DB.Color) null;
      Autodesk.Revit.DB.OverrideGraphicSettings categoryOverrides = view.GetCategoryOverrides(id);
      if (categoryOverrides == null)
        return (Autodesk.Revit.DB.Color) null;
      Autodesk.Revit.DB.Color projectionLineColor = categoryOverrides.ProjectionLineColor;
      // An override without a projection line color yields an invalid color, which is treated the
      // same as having no override.
      return !projectionLineColor.IsValid ? (Autodesk.Revit.DB.Color) null : projectionLineColor;
    }

    private Autodesk.Revit.DB.Color GetCategoryLineColor(
      Autodesk.Revit.DB.BuiltInCategory categoryId,
      Autodesk.Revit.DB.View view)
    {
      return view.Document.Settings.Categories.get_Item(categoryId).LineColor;
    }

    public void Reset()
    {
      // Clears the view and collections, so IsValid then reports false; the triangle color and
      // edge flag keep their values.
      this.view = (Autodesk.Revit.DB.View) null;
      this.categoryColors = (Dictionary<Autodesk.Revit.DB.BuiltInCategory, Autodesk.Revit.DB.Color>) null;
      this.categories = (IList<Autodesk.Revit.DB.BuiltInCategory>) null;
      this.visibleCategories = (HashSet<Autodesk.Revit.DB.BuiltInCategory>) null;
      this.buffers = (Dictionary<BufferType, IList<MultiCachedBuffer>>) null;
    }

    public bool IsValid()
    {
      Autodesk.Revit.DB.View view = this.view;
      // True only when a view is held and Revit still considers it a live object; for example, it
      // is false after Reset or once the view has been deleted.
      return (view != null ? (view.IsValidObject ? 1 : 0) : 0) != 0;
    }

    public void SetTriangleBuffer(IList<VisualisationData> visualisationDatas)
    {
      // Replaces the triangle buffer with a single buffer using the current triangleColor, so
      // UpdateColor must run first for a new material color to show.
      this.buffers[BufferType.Triangle] = (IList<MultiCachedBuffer>) new List<MultiCachedBuffer>()
      {
        new MultiCachedBuffer(visualisationDatas, true, this.triangleColor, new double?(0.5))
      };
    }

    /// <summary>
    /// Resolves the color through colorResolver with the held view's id; it changes only the stored
    /// color, not any triangle buffer already built.
    /// </summary>
    public void UpdateColor(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.ElementId topologyId, Autodesk.Revit.DB.ElementId materialId) => this.triangleColor = this.ResolveMaterialColor(doc, this.view.Id, topologyId, materialId);

    private Autodesk.Revit.DB.Color ResolveMaterialColor(
      Autodesk.Revit.DB.Document doc,
      Autodesk.Revit.DB.ElementId viewId,
      Autodesk.Revit.DB.ElementId topologyId,
      Autodesk.Revit.DB.ElementId materialId)
    {
      return this.colorResolver.ResolveColor(doc, viewId, topologyId, materialId);
    }

    public void SetEdgeBuffer(IList<VisualisationData> visualisationDatas) => this.buffers[BufferType.Edge] = (IList<MultiCachedBuffer>) new List<MultiCachedBuffer>()
    {
      // The edge buffer always uses the edge color fixed at construction.
      new MultiCachedBuffer(visualisationDatas, false, this.edgeColor)
    };

    public void SetIsogypBuffers(
      IList<(Autodesk.Revit.DB.BuiltInCategory, IList<VisualisationData>)> visualisationDatas)
    {
      // Pairs whose category is hidden are dropped, and each remaining pair becomes its own
      // buffer. For example, three pairs with one hidden category give two buffers, and two pairs
      // of the same category give two separate buffers.
      this.buffers[BufferType.Isogyps] = (IList<MultiCachedBuffer>) visualisationDatas.Where(this.IsVisibleCategory).Select(this.CreateIsogypBuffer).ToList<MultiCachedBuffer>();
    }

    public IList<MultiCachedBuffer> GetEdgeBuffers()
    {
      // Visibility is checked on every call, so toggling the edge category in the view takes
      // effect without rebuilding. When edges are hidden and not forced, a new empty list is
      // returned and the stored buffer is kept.
      if (this.AreEdgesVisible() || this.forceEdges)
        return this.buffers[BufferType.Edge];
      return (IList<MultiCachedBuffer>) new List<MultiCachedBuffer>();
    }

    private bool AreEdgesVisible()
    {
      // Edges count as visible when the kind's edge category is not hidden; any other surface kind
      // shows edges only through forceEdges.
      switch (this.viewController.GetSurfaceKind())
      {
        case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.TopographySurface:
          return !this.view.GetCategoryHidden(new Autodesk.Revit.DB.ElementId((Autodesk.Revit.DB.BuiltInCategory) (-2001341)));
        case UltimateTopographyEditTool.Common.EnumsNS.TopoElemType.Toposolid:
          return !this.view.GetCategoryHidden(new Autodesk.Revit.DB.ElementId((Autodesk.Revit.DB.BuiltInCategory) (-2001083)));
        default:
          return false;
      }
    }

    public void SetForceEdges(bool isHighLight) => this.forceEdges = isHighLight;

    public IList<MultiCachedBuffer> GetTriangleBuffers() => this.buffers[BufferType.Triangle];

    public IList<MultiCachedBuffer> GetIsogypBuffers() => this.buffers[BufferType.Isogyps];

    /// <summary>
    /// Replaces the list with an empty one rather than removing the key, so later Get calls still
    /// find it.
    /// </summary>
    public void ClearBuffer(BufferType edgeType) => this.buffers[edgeType] = (IList<MultiCachedBuffer>) new List<MultiCachedBuffer>();

    private bool IsVisibleCategory(
      (Autodesk.Revit.DB.BuiltInCategory, IList<VisualisationData>) schedule)
    {
      return this.visibleCategories.Contains(schedule.Item1);
    }

    /// <summary>
    /// The pair was already checked against visibleCategories, a subset of the color map's keys, so
    /// this lookup finds a color.
    /// </summary>
    private MultiCachedBuffer CreateIsogypBuffer((Autodesk.Revit.DB.BuiltInCategory, IList<VisualisationData>) schedule) => new MultiCachedBuffer(schedule.Item2, false, this.categoryColors[schedule.Item1]);
  }
}
