/*
 * Drives the tool's visual feedback in Revit. Init captures the active document, its open views,
 * the user's selection colors and a set of line styles. The public methods then read each
 * element's graphic overrides in every open view, change them and write them back; they also
 * assign line styles to curves and pass hide and show requests to the injected category filter.
 * Line styles come from subcategories of the Lines category, which are found by name or created on
 * first use. Init must run before the other public methods, because they rely on the views, colors
 * and style ids it stores.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class HighlightManager : IInterfaceManager
{
    private readonly ICategoryFilter _categoryFilter;
    private UIDocument _uiDocument;
    private Document _document;
    private IList<View> _openViews;
    private (Color SelectionColor, Color BackgroundColor, bool IsSemitransparent) _colorSettings;
    private Dictionary<InnerLineStyle, ElementId> _lineStyles;
    private ElementId _solidFillPatternId;

    public HighlightManager(ICategoryFilter categoryFilter)
    {
        _categoryFilter = categoryFilter;
    }

    public void Init(UIApplication application, ElementId elementId)
    {
        // The document must be set first, since every later step reads it.
        SetDocuments(application);
        _openViews = GetOpenViews();
        // Colors are read before the line styles are built, because the highlight and move
        // subcategories take SelectionColor when they are created.
        _colorSettings = GetColorSettings();
        _lineStyles = CreateLineStyles();
        _solidFillPatternId = FindSolidFillPatternId();
        if (elementId != null)
        {
            // Passes the graphics-style categories of the tool's own line styles to the filter,
            // together with the element, for every open view. This needs _lineStyles, so it runs
            // last.
            _categoryFilter.HideCategories(_document, _openViews, GetLineStyleCategoryIds(), elementId);
        }
    }

    private IList<ElementId> GetLineStyleCategoryIds()
    {
        // Any style id that does not resolve to a GraphicsStyle, including InvalidElementId from a
        // failed lookup, is dropped by the type filter rather than throwing.
        return _lineStyles
            .Select(pair => pair.Value)
            .Select(_document.GetElement)
            .Where(element => element is GraphicsStyle)
            .Cast<GraphicsStyle>()
            .Select(style => style.GraphicsStyleCategory.Id)
            .ToList();
    }

    private ElementId FindSolidFillPatternId()
    {
        // Takes the first fill pattern in the document that is a solid fill. If there is none,
        // InvalidElementId is stored and used in the surface pattern overrides.
        var pattern = new FilteredElementCollector(_document)
            .OfClass(typeof(FillPatternElement))
            .Cast<FillPatternElement>()
            .FirstOrDefault(element => element.GetFillPattern().IsSolidFill);
        if (pattern != null)
        {
            return pattern.Id;
        }

        return ElementId.InvalidElementId;
    }

    private Dictionary<InnerLineStyle, ElementId> CreateLineStyles()
    {
        // Sketch and HiddenLine reuse the built-in categories' styles. The other four come from
        // named Lines subcategories, which may be created here. Creating them changes the
        // document, so a Revit transaction must be open. A style missing from this map makes
        // SetLineStyle throw KeyNotFoundException.
        return new Dictionary<InnerLineStyle, ElementId>
        {
            { InnerLineStyle.Sketch, FindGraphicsStyleId(new ElementId(BuiltInCategory.OST_SketchLines)) },
            { InnerLineStyle.Move, GetMoveLineStyleId() },
            { InnerLineStyle.Highlight, GetHighlightLineStyleId() },
            { InnerLineStyle.Crease, GetCreaseLineStyleId() },
            { InnerLineStyle.PrehighlightCrease, GetPrehighlightCreaseLineStyleId() },
            { InnerLineStyle.HiddenLine, FindGraphicsStyleId(new ElementId(BuiltInCategory.OST_HiddenLines)) }
        };
    }

    private ElementId GetPrehighlightCreaseLineStyleId()
    {
        var category = GetOrCreateSubCategory(SubCategoryDefinition.Create(StringResolver.Lookup2(-1193621627), new Color(0, 59, 189)));
        return FindGraphicsStyleId(category.Id);
    }

    private ElementId GetCreaseLineStyleId()
    {
        var category = GetOrCreateSubCategory(SubCategoryDefinition.Create(StringResolver.Lookup2(-1193621897), new Color(20, 200, 255)));
        return FindGraphicsStyleId(category.Id);
    }

    private ElementId GetHighlightLineStyleId()
    {
        var category = GetOrCreateSubCategory(SubCategoryDefinition.Create(StringResolver.Lookup2(-1193621971), _colorSettings.SelectionColor));
        return FindGraphicsStyleId(category.Id);
    }

    private Category GetOrCreateSubCategory(SubCategoryDefinition definition)
    {
        var categories = _document.Settings.Categories;
        var linesCategory = categories[BuiltInCategory.OST_Lines];
        // Matching is by exact name. An existing subcategory is returned as it is, so its color,
        // pattern and weight are not updated to the definition's values.
        var existing = linesCategory.SubCategories
            .Cast<Category>()
            .FirstOrDefault(category => category.Name == definition.Name);
        if (existing != null)
        {
            return existing;
        }

        var linePatternId = definition.GetLinePatternId();
        var subCategory = categories.NewSubcategory(linesCategory, definition.Name);
        subCategory.LineColor = definition.GetColor();
        // Pattern and weight are set for projection graphics only.
        subCategory.SetLinePatternId(linePatternId, GraphicsStyleType.Projection);
        subCategory.SetLineWeight(definition.GetLineWeight(), GraphicsStyleType.Projection);
        return subCategory;
    }

    public void SetLineStyle(IList<Curve> curves, InnerLineStyle lineStyle)
    {
        // Every curve in the list gets the same style id. An empty list does nothing.
        var styleId = _lineStyles[lineStyle];
        foreach (var curve in curves)
        {
            curve.SetGraphicsStyleId(styleId);
        }
    }

    public void SetLineStyle(Curve curve, InnerLineStyle lineStyle)
    {
        SetLineStyle(new List<Curve> { curve }, lineStyle);
    }

    public void SetHighlightingSettings(ElementId elementId)
    {
        foreach (var view in _openViews)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                // Reads the current overrides and writes them back, so properties these steps do
                // not touch keep their earlier values. Views that do not allow overrides are
                // skipped.
                var overrides = view.GetElementOverrides(elementId);
                ApplyHighlightOverrides(overrides);
                view.SetElementOverrides(elementId, overrides);
            }
        }
    }

    private void ApplyHighlightOverrides(OverrideGraphicSettings overrides)
    {
        overrides.SetProjectionLineColor(_colorSettings.SelectionColor);
        overrides.SetSurfaceBackgroundPatternColor(_colorSettings.SelectionColor);
        overrides.SetSurfaceForegroundPatternColor(_colorSettings.SelectionColor);
        overrides.SetSurfaceBackgroundPatternId(_solidFillPatternId);
        overrides.SetSurfaceForegroundPatternId(_solidFillPatternId);
        if (_colorSettings.IsSemitransparent)
        {
            overrides.SetHalftone(true);
        }

        // Sets surface transparency to 1. EnsureTransparency treats that as already set.
        overrides.SetSurfaceTransparency(1);
    }

    public void SetTopoPointsHighlightingSettings(ElementId elementId)
    {
        foreach (var view in _openViews)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                var overrides = view.GetElementOverrides(elementId);
                ApplyHighlightOverrides(overrides);
                // Same as the general highlight, but halftone is forced off even when the
                // selection is semitransparent.
                overrides.SetHalftone(false);
                view.SetElementOverrides(elementId, overrides);
            }
        }
    }

    public void ClearHighlightSettings(ElementId elementId)
    {
        foreach (var view in _openViews)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                // Replaces the overrides with defaults, so every override on the element is
                // discarded, including transparency from SetIniTopoSettings or SetTransparancy.
                view.SetElementOverrides(elementId, new OverrideGraphicSettings());
            }
        }
    }

    public void SetPreHighlightOverrides(ElementId elementId)
    {
        foreach (var view in _openViews)
        {
            ApplyPreHighlight(view, elementId);
        }
    }

    public void SetIniTopoSettings(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        foreach (var view in _openViews)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                var overrides = view.GetElementOverrides(elementId);
                // Transparency 60, compared with 1 for highlight and 100 for the work plane.
                overrides.SetSurfaceTransparency(60);
                view.SetElementOverrides(elementId, overrides);
            }
        }
    }

    /// <summary>
    /// Acts only on the view passed in, not on the open views.
    /// </summary>
    public void SetSettingsForWorkPlane(ElementId elementId, View view)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        var overrides = view.GetElementOverrides(elementId);
        overrides.SetSurfaceTransparency(100);
        // Fully transparent surface and background-colored lines for the element in that view.
        overrides.SetProjectionLineColor(_colorSettings.BackgroundColor);
        view.SetElementOverrides(elementId, overrides);
    }

    public void RemoveHalfTone(ElementId elementId)
    {
        foreach (var view in _openViews)
        {
            RemoveHalftone(view, elementId);
        }
    }

    public void HideElementOnAllOpenedViews(Element element)
    {
        foreach (var view in _openViews)
        {
            HideElement(view, element);
        }
    }

    public void SetHalftone(ElementId elementId)
    {
        foreach (var view in _openViews)
        {
            ApplyHalftone(view, elementId);
        }
    }

    /// <summary>
    /// For every view and then every id. An element that already has a nonzero transparency keeps
    /// it.
    /// </summary>
    public void SetTransparancy(IList<ElementId> elementIds)
    {
        foreach (var view in _openViews)
        {
            foreach (var elementId in elementIds)
            {
                EnsureTransparency(view, elementId);
            }
        }
    }

    public Color GetHighlightColor()
    {
        return _colorSettings.SelectionColor;
    }

    public void SetHighlightColor(Color color)
    {
        // Changes only the stored color. Subcategories already created and overrides already
        // applied keep the old color; overrides set by later calls use the new one.
        _colorSettings.SelectionColor = color;
    }

    public void UnHideCategory(ElementId categoryId)
    {
        if (categoryId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        // Casts the numeric id to BuiltInCategory, which gives a meaningful value only for
        // built-in categories, whose ids equal their enum values.
        var category = (BuiltInCategory)categoryId.Value;
        _categoryFilter.HideCategory(category);
    }

    public void UnHideElement(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        _categoryFilter.HideCategory(elementId);
    }

    public void HideElement(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        _categoryFilter.ShowCategory(elementId);
    }

    public void SetOvverridesForTransparentSolid(Element element)
    {
        foreach (var view in _openViews)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                ApplyTransparentSolidOverrides(view, element);
            }
        }
    }

    public void SetProjectLineThicknessOverride(DirectShape shape, int lineWeight)
    {
        foreach (var view in _openViews)
        {
            ApplyProjectionLineWeight(view, shape, lineWeight);
        }
    }

    /// <summary>
    /// The invalid id is ignored. Otherwise the element id and the view are passed to the filter.
    /// </summary>
    public void HideOnEachViewExcept(ElementId elementId, View view)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        _categoryFilter.HideCategory(elementId, view);
    }

    private void ApplyProjectionLineWeight(View view, DirectShape shape, int lineWeight)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        var overrides = view.GetElementOverrides(shape.Id);
        overrides.SetProjectionLineWeight(lineWeight);
        view.SetElementOverrides(shape.Id, overrides);
    }

    /// <summary>
    /// The caller has already checked that the view allows overrides.
    /// </summary>
    private void ApplyTransparentSolidOverrides(View view, Element element)
    {
        var overrides = view.GetElementOverrides(element.Id);
        if (overrides == null)
        {
            return;
        }

        overrides.SetSurfaceTransparency(100);
        // Fully transparent surfaces, projection lines of weight 5 in the selection color.
        overrides.SetProjectionLineWeight(5);
        overrides.SetProjectionLineColor(_colorSettings.SelectionColor);
        view.SetElementOverrides(element.Id, overrides);
    }

    private void EnsureTransparency(View view, ElementId elementId)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        var overrides = view.GetElementOverrides(elementId);
        // Only elements with zero transparency are touched: 0 becomes 1, and a value such as 60
        // stays 60.
        if (overrides.Transparency != 0)
        {
            return;
        }

        overrides.SetSurfaceTransparency(1);
        view.SetElementOverrides(elementId, overrides);
    }

    private void ApplyHalftone(View view, ElementId elementId)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        var overrides = view.GetElementOverrides(elementId);
        overrides.SetHalftone(true);
        view.SetElementOverrides(elementId, overrides);
    }

    private void HideElement(View view, Element element)
    {
        // Hiding an element that cannot be hidden in the view would fail, and hiding one that is
        // already hidden is unnecessary, so both cases return early.
        if (!element.CanBeHidden(view))
        {
            return;
        }

        if (element.IsHidden(view))
        {
            return;
        }

        view.HideElements(new List<ElementId> { element.Id });
    }

    private void RemoveHalftone(View view, ElementId elementId)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        var overrides = view.GetElementOverrides(elementId);
        overrides.SetHalftone(false);
        view.SetElementOverrides(elementId, overrides);
    }

    private void ApplyPreHighlight(View view, ElementId elementId)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        // Projection and cut lines get the selection color, a solid pattern and weight 4, so the
        // element stands out whether it is seen or cut.
        var overrides = view.GetElementOverrides(elementId);
        overrides.SetProjectionLineColor(_colorSettings.SelectionColor);
        overrides.SetProjectionLinePatternId(LinePatternElement.GetSolidPatternId());
        overrides.SetProjectionLineWeight(4);
        overrides.SetCutLineColor(_colorSettings.SelectionColor);
        overrides.SetCutLinePatternId(LinePatternElement.GetSolidPatternId());
        overrides.SetCutLineWeight(4);
        view.SetElementOverrides(elementId, overrides);
    }

    private void SetDocuments(UIApplication application)
    {
        _uiDocument = application.ActiveUIDocument;
        _document = application.ActiveUIDocument.Document;
    }

    private IList<View> GetOpenViews()
    {
        // Only open UI views whose ids resolve to View elements are kept. The list is fixed at
        // Init, so views opened later are not affected.
        return _uiDocument.GetOpenUIViews()
            .Select(uiView => uiView.ViewId)
            .Select(_document.GetElement)
            .Where(element => element is View)
            .Cast<View>()
            .ToList();
    }

    private ElementId FindGraphicsStyleId(ElementId categoryId)
    {
        // Returns the first GraphicsStyle whose category id matches, or InvalidElementId when none
        // matches. The null-conditional skips styles that have no category.
        return new FilteredElementCollector(_document)
            .OfClass(typeof(GraphicsStyle))
            .Cast<GraphicsStyle>()
            .FirstOrDefault(style => style.GraphicsStyleCategory?.Id == categoryId)?.Id ?? ElementId.InvalidElementId;
    }

    private ElementId GetMoveLineStyleId()
    {
        var category = GetOrCreateMoveSubCategory();
        return FindGraphicsStyleId(category.Id);
    }

    private Category GetOrCreateMoveSubCategory()
    {
        var categories = _document.Settings.Categories;
        var linesCategory = categories[BuiltInCategory.OST_Lines];
        var existing = linesCategory.SubCategories
            .Cast<Category>()
            .FirstOrDefault(category => category.Name == StringResolver.Lookup2(-1193621591));
        if (existing != null)
        {
            return existing;
        }

        var linePattern = GetOrCreateDashPattern();
        var subCategory = categories.NewSubcategory(linesCategory, StringResolver.Lookup2(-1193621591));
        subCategory.LineColor = _colorSettings.SelectionColor;
        subCategory.SetLinePatternId(linePattern.Id, GraphicsStyleType.Projection);
        return subCategory;
    }

    private LinePatternElement GetOrCreateDashPattern()
    {
        // The dash pattern is looked up by name first, so it is created at most once for each
        // document name.
        var existing = LinePatternElement.GetLinePatternElementByName(_document, StringResolver.Lookup2(-1193622012));
        if (existing != null)
        {
            return existing;
        }

        var pattern = new LinePattern(StringResolver.Lookup2(-1193622012));
        // Four segments of 0.003 internal length units each, alternating dash and space.
        pattern.SetSegments(new List<LinePatternSegment>
        {
            new LinePatternSegment(LinePatternSegmentType.Dash, 0.003),
            new LinePatternSegment(LinePatternSegmentType.Space, 0.003),
            new LinePatternSegment(LinePatternSegmentType.Dash, 0.003),
            new LinePatternSegment(LinePatternSegmentType.Space, 0.003)
        });
        return LinePatternElement.Create(_document, pattern);
    }

    public (Color, Color, bool) GetColorSettings()
    {
        // Reads Revit's current color options. Init stores them once, so later changes in Revit
        // are not picked up until Init runs again.
        var colorOptions = ColorOptions.GetColorOptions();
        return (colorOptions.SelectionColor, colorOptions.BackgroundColor, colorOptions.SelectionSemitransparent);
    }

    private sealed partial class SubCategoryDefinition
    {
        /// <summary>
        /// The name is matched against existing Lines subcategories. The other fields are only used
        /// when a new subcategory is created.
        /// </summary>
        private readonly string _name;
        private readonly Color _color;
        private readonly ElementId _linePatternId;
        private readonly int _lineWeight;

        private SubCategoryDefinition(string name, Color color, ElementId linePatternId, int lineWeight)
        {
            _name = name;
            _color = color;
            _linePatternId = linePatternId;
            _lineWeight = lineWeight;
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
