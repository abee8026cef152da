/*
 * Reads the colour and visibility of a fixed set of categories in one Revit view and holds the
 * render buffers drawn with those colours. The constructor records each category's visibility and
 * its projection line colour override, falling back to the category's line colour. It also creates
 * one empty buffer list per BufferType. AddTriangles, SetEdgeBuffer and UpdateIsogyps replace
 * whole lists using the region colour, the edge colour or a per-category colour, and the getters
 * return those lists. Reset drops the view and the buffer dictionary, after which IsViewValid is
 * false.
 */
using Autodesk.Revit.DB;
using MeshProcessing.Entities.DirectContextVisualisatorNS;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;

internal sealed partial class ViewCategoryColors
{
    private View _view;

    /// <summary>
    /// Has an entry for every category in _categories, visible or hidden. ToDictionary throws on a
    /// repeated key, so each category may appear in that list only once.
    /// </summary>
    private Dictionary<BuiltInCategory, Color> _overridenColor;

    /// <summary>
    /// Категории для анализа, среди них ищем цвета
    /// https://knowledge.autodesk.com/ru/search-result/caas/CloudHelp/cloudhelp/2022/RUS/Revit-API/files/GUID-AECDAE69-7DC4-46C4-80C3-1FE53EFF67CF-htm.html
    /// </summary>
    private IList<BuiltInCategory> _categories =
        new List<BuiltInCategory>()
        {
            (BuiltInCategory)(-2001342),
            (BuiltInCategory)(-2001081),
            (BuiltInCategory)(-2001082),
            (BuiltInCategory)(-2001080),
            (BuiltInCategory)(-2001085),
            (BuiltInCategory)(-2001083),
            (BuiltInCategory)(-2001084)
        };

    /// <summary>
    /// Only categories not hidden in the view; UpdateIsogyps drops isogyps of any other category.
    /// </summary>
    private HashSet<BuiltInCategory> _categoriesForAnalysis;


    /// <summary>
    /// В этом поле список хранится список изократ скомпонованных или по типу линий + под какой-то цвет
    /// Или тупо силошной список
    /// Или пустые списки
    /// </summary>
    private Dictionary<BufferType, IList<MultiCachedBuffer>> _MultiCachedBuffers;

    /// <summary>
    /// Light grey until UpdateProjectionColor replaces it. AddTriangles reads it at call time, so a
    /// later change only affects buffers built afterwards.
    /// </summary>
    private Color _regionColor;
    private IColorResolver _normalizer;
    private FloorTypeProvider _floorType;

    /// <summary>
    /// Readonly, so the edge colour is fixed when the instance is built and never follows later
    /// view changes.
    /// </summary>
    private readonly Color _colorForInvalidRevitEdge;

    private bool _isRegionsVisible;

    public ViewCategoryColors(View view)
    {
        LoadViewBody(view);

        // Later steps read the _view and _floorType fields rather than the view parameter.
        var overridenColorInfo = GetOverridenColorInfo(_view);

        _categoriesForAnalysis = GetCategoriesForAnalysis(overridenColorInfo);

        _overridenColor = GetOverridenColor(overridenColorInfo);

        _MultiCachedBuffers = GenerateDictionaryOfMultiCachedBuffers();

        _regionColor = new Color(240, 240, 240);

        _colorForInvalidRevitEdge = GetColorForInvalidRevitEdge();

        _isRegionsVisible = false;
    }
   
    private Color GetColorForInvalidRevitEdge()
    {
        return _floorType.Identify() switch
        {
            PlacementOptions.TopographySurface => GetOverridenColorInfo((BuiltInCategory)(-2001340), _view),
            PlacementOptions.Toposolid => GetOverridenColorInfo((BuiltInCategory)(-2001083), _view),
            _ => GetOverridenColorInfo((BuiltInCategory)(-2001340), _view)
        };
    }

    private Dictionary<BufferType, IList<MultiCachedBuffer>> GenerateDictionaryOfMultiCachedBuffers()
    {
        // Every BufferType value gets its own empty list, so the getters and indexer assignments
        // never meet a missing key.
        return Enum.GetValues(typeof(BufferType))
            .Cast<BufferType>()
            .ToDictionary(e => e, _ => (IList<MultiCachedBuffer>) new List<MultiCachedBuffer>());
    }

    private Dictionary<BuiltInCategory, Color> GetOverridenColor(IList<BuiltInCategoryInfo> overridenColorInfo)
    {
        return overridenColorInfo.ToDictionary(e => e.BuiltInCategory, e => e.Color);
    }

    private HashSet<BuiltInCategory> GetCategoriesForAnalysis(IList<BuiltInCategoryInfo> overridenColorInfo)
    {
        return overridenColorInfo
            .Where(e => e.IsVisible)
            .Select(e => e.BuiltInCategory)
            .ToHashSet();
    }

    private IList<BuiltInCategoryInfo> GetOverridenColorInfo(View view)
    {
        return _categories
            .Select(e => GetBuiltInCategoryInfo(e, view))
            .ToList();
    }

    private Color GetOverridenColorInfo(BuiltInCategory builtInCategory, View view)
    {
        // The override wins; when none is usable, the category's default line colour from the
        // document settings is used.
        return GetOptionalOverridenColor(builtInCategory, view) ?? GetDefaultColor(builtInCategory, view);
    }

    private BuiltInCategoryInfo GetBuiltInCategoryInfo(BuiltInCategory builtInCategory, View view)
    {
        return new BuiltInCategoryInfo(IsVisible(builtInCategory, view), GetOverridenColorInfo(builtInCategory, view), builtInCategory);
    }

    private bool IsVisible(BuiltInCategory builtInCategory, View view)
    {
        var categoryId = new ElementId(builtInCategory);

        // A category that cannot be hidden counts as visible.
        if (!view.CanCategoryBeHidden(categoryId)) return true;
        return !view.GetCategoryHidden(categoryId);
    }

    /// <summary>
    /// Получить Optional переопределенный цвет категории
    /// </summary>
    /// <param name="builtInCategory"></param>
    /// <param name="view"></param>
    /// <returns></returns>
    private Color GetOptionalOverridenColor(BuiltInCategory builtInCategory, View view)
    {
        // Returns null when overrides are not allowed, the category is not overridable, there are
        // no settings, or the projection line colour is not set (IsValid false).
        if (!view.AreGraphicsOverridesAllowed()) return null;

        var categoryId = new ElementId(builtInCategory);

        if (!view.IsCategoryOverridable(categoryId)) return null;

        var overrideGraphicSettings = view.GetCategoryOverrides(categoryId);

        if (overrideGraphicSettings is null) return null;

        var color = overrideGraphicSettings.ProjectionLineColor;

        return !color.IsValid ? null : color;
    }

    private Color GetDefaultColor(BuiltInCategory builtInCategory, View view)
    {
        var categories = view.Document.Settings.Categories;

        return categories[builtInCategory].LineColor;
    }

    #region FastFlags

    /// <summary>
    /// After this the buffer methods have no dictionary to use, so callers should check IsViewValid
    /// first.
    /// </summary>
    public void Reset()
    {
        _view = null;

        _overridenColor = null;

        _categories = null;

        _categoriesForAnalysis = null;

        _MultiCachedBuffers = null;
    }

    public bool IsViewValid()
    {
        return _view is not null && _view.IsValidObject;
    }

    #endregion

    public void AddTriangles(IList<VisualisationData> triangles)
    {
        // Replaces the whole triangle list with one buffer in the current region colour.
        _MultiCachedBuffers[BufferType.Triangle] = new List<MultiCachedBuffer>()
        {
            new(triangles, true, _regionColor, 0.5)
        };
    }

    public void UpdateProjectionColor(Document document, ElementId elIdColorScheme, ElementId elIdColorSchemeDef)
    {
        // Needs _view, so it cannot be called after Reset.
        _regionColor = GetColor(document, _view.Id, elIdColorScheme, elIdColorSchemeDef);
    }

    private Color GetColor(Document document, ElementId viewId, ElementId elIdColorScheme, ElementId elIdColorSchemeDef)
    {
        return _normalizer.ResolveColor(document, viewId, elIdColorScheme, elIdColorSchemeDef);
    }

  

    public void SetEdgeBuffer(IList<VisualisationData> edges)
    {
        _MultiCachedBuffers[BufferType.Edge] = new List<MultiCachedBuffer>()
        {
            new(edges, false, _colorForInvalidRevitEdge)
        };
    }

    public void UpdateIsogyps(
        IList<(BuiltInCategory builtInCategory, IList<VisualisationData> triangles)> isogyps)
    {

        _MultiCachedBuffers[BufferType.Isogyps] = isogyps
            .Where(MaskAsVisibleOrNot)
            .Select(GetMultiCachedBuffer)
            .ToList();
    }

    /// <summary>
    /// Сами регионы и рёбра регионов должны быть отрисованы по разному
    /// </summary>
    /// <returns></returns>
    public IList<MultiCachedBuffer> GetEdgeBuffers()
    {
        // Edges are returned when their category is visible in the view or when
        // SetForceEdgeBuffer(true) was called.
        var res = IsTopoEdgeCategoryVisibleInView() || _isRegionsVisible;

        return res
            ? _MultiCachedBuffers[BufferType.Edge]
            : new List<MultiCachedBuffer>();
    }

    private bool IsTopoEdgeCategoryVisibleInView()
    {
        // Placement kinds other than the two listed report the category as hidden, so edges then
        // show only when forced.
        return _floorType.Identify() switch
        {
            PlacementOptions.TopographySurface => !_view.GetCategoryHidden(new ElementId((BuiltInCategory)(-2001341))),
            PlacementOptions.Toposolid         => !_view.GetCategoryHidden(new ElementId((BuiltInCategory)(-2001083))),
            _                                  => false
        };
    }

    public void SetForceEdgeBuffer(bool val)
    {
        _isRegionsVisible = val;
    }

    public IList<MultiCachedBuffer> GetTriangleBuffers()
    {
        return _MultiCachedBuffers[BufferType.Triangle];
    }

    public IList<MultiCachedBuffer> GetIsogypBuffers()
    {
        return _MultiCachedBuffers[BufferType.Isogyps];
    }

    public void ClearBuffer(BufferType bufferType)
    {
        // Stores a new empty list rather than clearing the old one, so lists handed out earlier
        // keep their contents.
        _MultiCachedBuffers[bufferType] = new List<MultiCachedBuffer>();
    }

    private bool MaskAsVisibleOrNot((BuiltInCategory builtInCategory, IList<VisualisationData> triangles) e)
    {
        return _categoriesForAnalysis.Contains(e.builtInCategory);
    }

    private MultiCachedBuffer GetMultiCachedBuffer((BuiltInCategory builtInCategory, IList<VisualisationData> triangles) e)
    {
        var bool_ = false;
        
        // The lookup cannot miss, because the visibility filter passes only categories taken from
        // _categories, and all of them are keys here.
        return new MultiCachedBuffer(e.triangles, bool_, _overridenColor[e.builtInCategory]);
    }
}
