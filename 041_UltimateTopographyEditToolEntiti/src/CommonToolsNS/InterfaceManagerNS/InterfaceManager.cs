/*
 * Creates and applies temporary display settings for a topography edit session in Revit. Init must
 * run first: it captures the active document and its open views, reads the application's selection
 * and background colours, and creates or reuses Generic Models subcategories and a dashed line
 * pattern whose graphics styles become the line styles for sketch curves. It then passes those
 * style categories to the view-state provider. Later calls either restyle curves from that table,
 * or change per-view element overrides on the views captured at Init. Hiding and unhiding go
 * through the provider.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IniViewStateProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;

/// <summary>
/// Holds state set up by Init; every other public member reads fields that Init fills, so calling
/// them first finds null fields.
/// </summary>
internal class InterfaceManager : IInterfaceManager
{
    private readonly IIniViewStateProvider _iniViewStateProvider;
    private UIDocument _uidoc;
    private Document _doc;
    /// <summary>
    /// Captured once in Init from the open UI views, so a view opened afterwards gets no overrides
    /// until Init runs again.
    /// </summary>
    private IList<View> _views;
    /// <summary>
    /// Read from the application colour options in Init, before the line styles are built, because
    /// the highlight and move styles take their colour from it.
    /// </summary>
    private (Color HighlightColor, Color BackgroundColor, bool Blending) _highlightSettings;

    private const string MoveLineStyleName = "LorriRenMoveLineStyle";
    private const string HighlightLineStyleName = "LorriRenHighlightLineStyle";
    private const string CreaseLineStyleName = "LorriRenCreaseLineStyle";
    private const string PrehighlightCreaseLineStyleName = "LorriRenPrehighlightCreaseLineStyle";
    private const string MoveLinePatternName = "LorriRenMoveLinePattern";

    /// <summary>
    /// Maps each inner style to a GraphicsStyle id, or to InvalidElementId when no matching style
    /// was found.
    /// </summary>
    private Dictionary<InnerLineStyle, ElementId> _lineStyleDict;
    private ElementId _solidFillPatternId;

    public InterfaceManager(IIniViewStateProvider iniViewStateProvider)
    {
        _iniViewStateProvider = iniViewStateProvider;
    }

    /// <summary>
    /// Order matters: the document is needed to collect views, and the highlight colour is needed
    /// to create styles. Init adds subcategories and a line pattern when they are missing, so it
    /// must run while the document can be modified, that is, inside a transaction. A null category
    /// id skips the provider setup.
    /// </summary>
    public void Init(UIApplication uiapp, ElementId topoElemCategoryId)
    {
        IniateVariables(uiapp);
        _views = CollectActiveViews();
        _highlightSettings = GetHighlightSettings();
        _lineStyleDict = InitLineStyleDict();
        _solidFillPatternId = GetSolidFillPatterId();
        if (topoElemCategoryId != null)
        {
            _iniViewStateProvider.SetViews(_doc, _views, GetCategoryesIds(), topoElemCategoryId);
        }
    }

    /// <summary>
    /// Turns the line-style ids back into their style categories for the view-state provider. An
    /// invalid id yields a null element, which the GraphicsStyle type test drops, so the list can
    /// hold fewer entries than the dictionary.
    /// </summary>
    private IList<ElementId> GetCategoryesIds()
    {
        var elements = _lineStyleDict
            .Select(s => s.Value)
            .Select(_doc.GetElement);
        var cats = elements
            .Where(x => x is GraphicsStyle)
            .Cast<GraphicsStyle>();
        var res = cats
            .Select(s => s.GraphicsStyleCategory.Id).ToList();
        return res;
    }

    /// <summary>
    /// Returns the first fill pattern whose pattern is a solid fill, or InvalidElementId when the
    /// document has none. The surface pattern overrides use this value.
    /// </summary>
    private ElementId GetSolidFillPatterId()
    {
        var res = new FilteredElementCollector(_doc)
            .OfClass(typeof(FillPatternElement))
            .Cast<FillPatternElement>()
            .FirstOrDefault(x => x.GetFillPattern().IsSolidFill);
        if (res != null)
        {
            return res.Id;
        }
        return ElementId.InvalidElementId;
    }

    /// <summary>
    /// Two entries reuse built-in line categories. The other four come from custom subcategories
    /// that are found by name or created, so repeated Init calls on one document reuse them instead
    /// of adding duplicates.
    /// </summary>
    private Dictionary<InnerLineStyle, ElementId> InitLineStyleDict()
    {
        return new Dictionary<InnerLineStyle, ElementId>
        {
            {
                InnerLineStyle.Sketch, GetLineStyleId(new ElementId(BuiltInCategory.OST_DemolishedLines))
            },
            {
                InnerLineStyle.Move, GetMoveLineStyleId()
            },
            {
                InnerLineStyle.Highlight,GetHighlightLineStyleId()
            },
            {
                InnerLineStyle.Crease,GetCreaseLineStyleId()
            },
            {
                InnerLineStyle.PrehighlightCrease,GetPrehighlightCreaseLineStyleId()
            },
            {
                InnerLineStyle.TopographyMap,GetLineStyleId(new ElementId(BuiltInCategory.OST_SketchLines))
            }
        };

    }

    /// <summary>
    /// Fixed RGB colour, solid pattern, weight 5. The colour is set only when the subcategory is
    /// first created.
    /// </summary>
    private ElementId GetPrehighlightCreaseLineStyleId()
    {
        var cat = CreateHighlightLineStyle(
            LineStyleSettings.GetSolidLineStyleSettings(
                PrehighlightCreaseLineStyleName,
                new Color((byte)171, (byte)100, (byte)234)));

        return GetLineStyleId(cat.Id);
    }

    private ElementId GetCreaseLineStyleId()
    {
        var cat = CreateHighlightLineStyle(
            LineStyleSettings.GetSolidLineStyleSettings(
                CreaseLineStyleName,
                new Color((byte)99, (byte)235, (byte)236)));

        return GetLineStyleId(cat.Id);
    }

    /// <summary>
    /// Uses the selection colour read at Init; if the subcategory already exists, its stored colour
    /// is kept even when the selection colour has changed since.
    /// </summary>
    private ElementId GetHighlightLineStyleId()
    {
        var cat = CreateHighlightLineStyle(
            LineStyleSettings.GetSolidLineStyleSettings(
                HighlightLineStyleName,
                _highlightSettings.HighlightColor));

        return GetLineStyleId(cat.Id);
    }

    /// <summary>
    /// Looks up a Generic Models subcategory by exact name and returns it unchanged if found.
    /// Otherwise it creates one with the given colour, line pattern and weight, all for projection
    /// graphics.
    /// </summary>
    private Category CreateHighlightLineStyle(LineStyleSettings lineStyleSettings)
    {
        var cats = _doc.Settings.Categories;
        var parentCat = cats[BuiltInCategory.OST_GenericModel];
        var subCat = parentCat.SubCategories
            .Cast<Category>()
            .FirstOrDefault(x => x.Name.Equals(lineStyleSettings.Name));
        if (subCat != null)
        {
            return subCat;
        }
        var linePatterId = lineStyleSettings.LinePatterId;
        var newCat = cats.NewSubcategory(parentCat, lineStyleSettings.Name);
        newCat.LineColor = lineStyleSettings.Color;
        newCat.SetLinePatternId(linePatterId, GraphicsStyleType.Projection);
        newCat.SetLineWeight(lineStyleSettings.Weight, GraphicsStyleType.Projection);
        return newCat;
    }

    /// <summary>
    /// Assigns the mapped style to each curve in turn. A key missing from the dictionary throws,
    /// and an empty list does nothing.
    /// </summary>
    public void SetLineStyle(IList<Curve> curves, InnerLineStyle innerLineStyle)
    {
        var id = _lineStyleDict[innerLineStyle];
        foreach (var curve in curves)
        {
            curve.SetGraphicsStyleId(id);
        }
    }

    public void SetLineStyle(Curve curve, InnerLineStyle lineStyle)
    {
        SetLineStyle(new List<Curve> { curve }, lineStyle);
    }

    /// <summary>
    /// Starts from each view's current overrides for the element, so earlier settings not touched
    /// by SetCommonSettings stay in place. Views that disallow overrides are skipped.
    /// </summary>
    public void SetHighlightingSettings(ElementId id)
    {
        foreach (var view in _views)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                OverrideGraphicSettings settings = view.GetElementOverrides(id);
                SetCommonSettings(settings);
                view.SetElementOverrides(id, settings);
            }
        }
    }

    /// <summary>
    /// Paints lines and both surface layers in the highlight colour using the solid fill pattern,
    /// and makes surfaces opaque. Halftone is turned off only when the application does not show
    /// selections semitransparent; otherwise the existing halftone state stays.
    /// </summary>
    private void SetCommonSettings(OverrideGraphicSettings overrideGraphicSettings)
    {
        overrideGraphicSettings.SetProjectionLineColor(_highlightSettings.HighlightColor);
        overrideGraphicSettings.SetCutLineColor(_highlightSettings.HighlightColor);
        overrideGraphicSettings.SetSurfaceBackgroundPatternId(_solidFillPatternId);
        overrideGraphicSettings.SetSurfaceForegroundPatternColor(_highlightSettings.HighlightColor);
        if (!_highlightSettings.Blending)
        {
            overrideGraphicSettings.SetHalftone(false);
        }
        overrideGraphicSettings.SetSurfaceForegroundPatternId(_solidFillPatternId);
        overrideGraphicSettings.SetSurfaceBackgroundPatternColor(_highlightSettings.HighlightColor);
        overrideGraphicSettings.SetSurfaceTransparency(0);
    }

    /// <summary>
    /// Same as SetHighlightingSettings, except that halftone is always turned off first, whatever
    /// the blending setting.
    /// </summary>
    public void SetTopoPointsHighlightingSettings(ElementId id)
    {
        foreach (var view in _views)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                OverrideGraphicSettings settings = view.GetElementOverrides(id);
                settings.SetHalftone(false);
                SetCommonSettings(settings);
                view.SetElementOverrides(id, settings);
            }
        }
    }

    /// <summary>
    /// Replaces the element's overrides with a fresh default set, which also drops any halftone,
    /// transparency or line changes made by other methods here.
    /// </summary>
    public void ClearHighlightSettings(ElementId id)
    {
        foreach (var view in _views)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                view.SetElementOverrides(id, new OverrideGraphicSettings());
            }
        }
    }

    public void SetPreHighlightOverrides(ElementId id)
    {
        foreach (var view in _views)
        {
            SetPreHighlightOverridesForView(view, id);
        }
    }

    /// <summary>
    /// Transparency 100 makes the element's surfaces fully see-through while its other overrides
    /// remain.
    /// </summary>
    public void SetIniTopoSettings(ElementId elemId)
    {
        if (elemId.Equals(ElementId.InvalidElementId))
        {
            return;
        }

        foreach (var view in _views)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(elemId);
                overrideGraphicSettings.SetSurfaceTransparency(100);
                view.SetElementOverrides(elemId, overrideGraphicSettings);
            }
        }
    }

    /// <summary>
    /// Works on one given view only. It gives the work plane a surface transparency of 1 and lines
    /// in the background colour.
    /// </summary>
    public void SetSettingsForWorkPlane(ElementId workPlaneId, View view)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }
        OverrideGraphicSettings settings = view.GetElementOverrides(workPlaneId);
        settings.SetSurfaceTransparency(1);
        settings.SetProjectionLineColor(_highlightSettings.BackgroundColor);
        view.SetElementOverrides(workPlaneId, settings);
    }

    public void RemoveHalfTone(ElementId elemId)
    {
        foreach (var view in _views)
        {
            RemoveHalfToneOnView(view, elemId);
        }
    }

    public void HideElementOnAllOpenedViews(Element elem)
    {
        foreach (var view in _views)
        {
            HideElementOnView(view, elem);
        }
    }

    public void SetHalftone(ElementId elemId)
    {
        foreach (var view in _views)
        {
            SetHalfToneOnView(view, elemId);
        }
    }

    /// <summary>
    /// Loops over views and then over ids, so each id is checked once per captured view.
    /// </summary>
    public void SetTransparancy(IList<ElementId> getDependentIds)
    {
        foreach (var view in _views)
        {
            foreach (var item in getDependentIds)
            {
                SetTransparancyOnView(view, item);
            }
        }
    }

    public Color GetHighlightColor()
    {
        return _highlightSettings.HighlightColor;
    }

    /// <summary>
    /// Changes only the stored colour used by later overrides; line styles already created keep
    /// their colour.
    /// </summary>
    public void SetHighlightColor(Color color)
    {
        _highlightSettings.HighlightColor = color;
    }

    /// <summary>
    /// Casts the id's value to a built-in category, so the id is expected to be a built-in category
    /// id.
    /// </summary>
    public void UnHideCategory(ElementId categoryId)
    {
        if (categoryId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        var cat = (BuiltInCategory)categoryId.Value;
        _iniViewStateProvider.UnhideCategoryOnEachView(cat);
    }

    public void UnHideElement(ElementId elemeId)
    {
        if (elemeId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        _iniViewStateProvider.UnhideElementOnEachView(elemeId);
    }

    public void HideElement(ElementId elemeId)
    {
        if (elemeId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        _iniViewStateProvider.HideElementOnEachView(elemeId);
    }

    /// <summary>
    /// Views that disallow overrides are skipped here, before the per-view helper runs.
    /// </summary>
    public void SetOvverridesForTransparentSolid(Element directShape)
    {
        foreach (var view in _views)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                SetOvverridesForTransparentSolidOnView(view, directShape);
            }
        }
    }

    /// <summary>
    /// The given number becomes the projection line weight on each view that allows overrides.
    /// </summary>
    public void SetProjectLineThicknessOverride(DirectShape directShape, int i)
    {
        foreach (var view in _views)
        {
            SetProjectLineThicknessOverrideOnView(view, directShape, i);
        }
    }

    public void HideOnEachViewExcept(ElementId elemId,
        View view)
    {
        if (elemId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        _iniViewStateProvider.HideElementOnEachViewExcept(elemId, view);
    }

    private void SetProjectLineThicknessOverrideOnView(View view, DirectShape directShape, int i)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }
        var settings = view.GetElementOverrides(directShape.Id);
        settings.SetProjectionLineWeight(i);
        view.SetElementOverrides(directShape.Id, settings);
    }

    /// <summary>
    /// Gives the element a near-opaque surface, weight 5 projection lines and the highlight colour.
    /// </summary>
    private void SetOvverridesForTransparentSolidOnView(View view, Element directShape)
    {
        OverrideGraphicSettings graphicSettings = view.GetElementOverrides(directShape.Id);
        if (graphicSettings == null)
        {
            return;
        }
        graphicSettings.SetSurfaceTransparency(1);
        graphicSettings.SetProjectionLineWeight(5);
        graphicSettings.SetProjectionLineColor(_highlightSettings.HighlightColor);
        view.SetElementOverrides(directShape.Id, graphicSettings);
    }

    /// <summary>
    /// Changes only elements whose surface transparency is still 0, raising it to 1. A value
    /// already set elsewhere, such as 100 from SetIniTopoSettings, is kept.
    /// </summary>
    private void SetTransparancyOnView(View view, ElementId elementId)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }
        OverrideGraphicSettings graphicSettings = view.GetElementOverrides(elementId);

        if (graphicSettings.Transparency != 0) { 
            return;
        }
        graphicSettings.SetSurfaceTransparency(1);
        view.SetElementOverrides(elementId, graphicSettings);
    }

    private void SetHalfToneOnView(View view, ElementId elemId)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }
        OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(elemId);
        overrideGraphicSettings.SetHalftone(true);
        view.SetElementOverrides(elemId, overrideGraphicSettings);
    }

    public void SetViewsVisibility(ElementId categoryId)
    {
    }

    /// <summary>
    /// Skips elements that this view cannot hide or already hides, so HideElements only receives
    /// elements it can act on.
    /// </summary>
    private void HideElementOnView(View view, Element elem)
    {
        if (!elem.CanBeHidden(view))
        {
            return;
        }
        if (elem.IsHidden(view))
        {
            return;
        }

        view.HideElements(new List<ElementId> { elem.Id });
    }

    private void RemoveHalfToneOnView(View view, ElementId elemId)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }
        OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(elemId);
        overrideGraphicSettings.SetHalftone(false);
        view.SetElementOverrides(elemId, overrideGraphicSettings);
    }

    /// <summary>
    /// Solid lines of weight 4 in the highlight colour for both projection and cut; surface
    /// settings stay unchanged.
    /// </summary>
    private void SetPreHighlightOverridesForView(View view, ElementId elementId)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        var settings = view.GetElementOverrides(elementId);
        settings.SetProjectionLinePatternId(LinePatternElement.GetSolidPatternId());
        settings.SetProjectionLineColor(_highlightSettings.HighlightColor);
        settings.SetCutLinePatternId(LinePatternElement.GetSolidPatternId());
        settings.SetProjectionLineWeight(4);
        settings.SetCutLineColor(_highlightSettings.HighlightColor);
        settings.SetCutLineWeight(4);
        view.SetElementOverrides(elementId, settings);
    }

    private void IniateVariables(UIApplication uiapp)
    {
        _uidoc = uiapp.ActiveUIDocument;
        _doc = uiapp.ActiveUIDocument.Document;
    }

    /// <summary>
    /// Resolves each open UI view of the active document to its View element and drops anything
    /// that is not a View.
    /// </summary>
    private IList<View> CollectActiveViews()
    {
        var openedViews = _uidoc.GetOpenUIViews();
        var elems = openedViews.Select(s => s.ViewId).Select(_doc.GetElement);
        return elems.Where(x => x is View).Cast<View>().ToList();
    }

    /// <summary>
    /// Returns the id of the first GraphicsStyle found by the filter for the given category,
    /// falling back to InvalidElementId when nothing is found.
    /// </summary>
    private ElementId GetLineStyleId(ElementId elementId)
    {
        var res = new FilteredElementCollector(_doc)
            .OfClass(typeof(GraphicsStyle))
            .Cast<GraphicsStyle>()
            .FirstOrDefault(x =>
            {
                var cat = x.GraphicsStyleCategory;
                return cat == null ? true : cat.Id.Equals(elementId);
            });
        var cat2 = res == null ? null : res.Id;
        if (cat2 == null)
        {

            cat2 = ElementId.InvalidElementId;
        }
        return cat2;
    }

    private ElementId GetMoveLineStyleId()
    {
        var category = CreateMoveLineStyle();
        return GetLineStyleId(category.Id);
    }

    /// <summary>
    /// Same lookup-or-create approach as CreateHighlightLineStyle, but it uses a dashed pattern and
    /// the selection colour, and sets no line weight.
    /// </summary>
    private Category CreateMoveLineStyle()
    {
        var categories = _doc.Settings.Categories;
        var parentCat = categories[BuiltInCategory.OST_GenericModel];
        var subCat = parentCat.SubCategories
            .Cast<Category>()
            .FirstOrDefault(x => x.Name.Equals(MoveLineStyleName));
        if (subCat != null)
        {
            return subCat;
        }
        var linePattern = CreateLinePattern();
        var newCat = categories.NewSubcategory(parentCat, MoveLineStyleName);
        newCat.LineColor = _highlightSettings.HighlightColor;
        newCat.SetLinePatternId(linePattern.Id, GraphicsStyleType.Projection);
        
        return newCat;
    }

    /// <summary>
    /// Reuses the pattern by name. Otherwise it builds two dash and space pairs, each segment 1
    /// Revit internal unit long, and adds the result to the document.
    /// </summary>
    private LinePatternElement CreateLinePattern()
    {
        var res = LinePatternElement.GetLinePatternElementByName(_doc, MoveLinePatternName);
        if (res != null)
        {
            return res;
        }
        var linePattern = new LinePattern(MoveLinePatternName);
        linePattern.SetSegments(new List<LinePatternSegment>
        {
            new LinePatternSegment(LinePatternSegmentType.Dash, 1),
            new LinePatternSegment(LinePatternSegmentType.Space,1),
            new LinePatternSegment(LinePatternSegmentType.Dash, 1),
            new LinePatternSegment(LinePatternSegmentType.Space,1)
        });

        return LinePatternElement.Create(_doc, linePattern);
    }

    /// <summary>
    /// Reads application-wide colour options rather than per-document ones: the selection colour,
    /// the background colour, and whether selections are shown semitransparent.
    /// </summary>
    public (Color HighlightColor, Color BackgroundColor, bool Blending) GetHighlightSettings()
    {
        ColorOptions colorOptions = ColorOptions.GetColorOptions();
        return (colorOptions.SelectionColor, colorOptions.BackgroundColor, colorOptions.SelectionSemitransparent);
    }

    /// <summary>
    /// Immutable settings for a custom line subcategory. The only factory fixes the pattern to
    /// solid and the weight to 5.
    /// </summary>
    private class LineStyleSettings
    {
        public string Name { get; }
        public Color Color { get; }
        public ElementId LinePatterId { get; }
        public int Weight { get; }

        private LineStyleSettings(string name, Color color, ElementId linePatterId, int weight)
        {
            Name = name;
            Color = color;
            LinePatterId = linePatterId;
            Weight = weight;
        }

        public static LineStyleSettings GetSolidLineStyleSettings(string name, Color color)
        {
            return new LineStyleSettings(name, color, LinePatternElement.GetSolidPatternId(), 5);
        }
    }
}
