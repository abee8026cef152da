/*
 * Applies temporary display overrides to the views of the active Revit document: highlighting,
 * pre-highlighting, halftone, transparency and hiding of elements. Init must run first. It caches
 * the document, the views that are open at that moment and Revit's selection colour settings, then
 * finds or creates the line-style subcategories under Lines and maps each InnerLineStyle to a
 * graphics style id. Most per-element methods loop over the cached views and skip views that
 * refuse overrides. They read the element's current overrides, change a few fields and write them
 * back, so fields set by other calls are kept. Hiding, unhiding and the initial view setup are
 * delegated to the injected view-state provider.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IniViewStateProviderNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS
{
    //Интерфейсный менеджер
    class InterfaceManager : IInterfaceManager
    {
        //ViewState
        private readonly IIniViewStateProvider _iniViewStateProvider;

        /// <summary>
        /// Null until Init runs, so every other method depends on Init having been called.
        /// </summary>
        private UIDocument _uidoc;
        private Document _doc;

        /// <summary>
        /// A snapshot of the open views taken in Init. Views opened later get no overrides until
        /// Init is called again.
        /// </summary>
        private IList<View> _views;                                                         //активные вьюхи
        /// <summary>
        /// Filled from Revit's ColorOptions in Init. headlightColor is used for all highlight
        /// overrides and also as the colour of line styles created during Init.
        /// </summary>
        private (Color headlightColor, Color backgroundColor, bool semitransparent) _highlightSettings;     //настройки подсветки

        private const string MoveLineStyleName = "LorriRenMoveLineStyle";
        private const string HighlightLineStyleName = "LorriRenHighlightLineStyle";
        private const string CreaseLineStyleName = "LorriRenCreaseLineStyle";
        private const string PrehighlightCreaseLineStyleName = "LorriRenPrehighlightCreaseLineStyle";
        private const string MoveLinePatternName = "LorriRenMoveLinePattern";

        /// <summary>
        /// Maps each InnerLineStyle to a GraphicsStyle id. An entry is InvalidElementId when no
        /// matching style was found.
        /// </summary>
        private Dictionary<InnerLineStyle, ElementId> _lineStyleDict;                       //словарь линий
        /// <summary>
        /// Id of the first solid fill pattern in the document, or InvalidElementId when the
        /// document has none.
        /// </summary>
        private ElementId _solidFillPatternId;                                              //сплошной шаблон заполнения

        //конструктор класса
        public InterfaceManager(IIniViewStateProvider iniViewStateProvider)
        {
            _iniViewStateProvider = iniViewStateProvider;
        }

        /// <summary>
        /// The order matters. The document must be cached before anything is looked up, and the
        /// highlight colours must be read before InitLineStyleDict, because newly created line
        /// styles take headlightColor. The line-style dictionary must also exist before
        /// GetCategoryesIds passes its categories to the provider. Creating subcategories and line
        /// patterns modifies the document, so this call has to happen where the document can be
        /// changed.
        /// </summary>
        public void Init(UIApplication uiapp, ElementId topoElemCategoryId)
        {
            IniateVariables(uiapp);
            _views = CollectActiveViews();
            _highlightSettings = GetHighlightSettings();
            _solidFillPatternId = GetSolidFillPatterId();
            _lineStyleDict = InitLineStyleDict();
            // With a null category id, the provider's view setup is skipped entirely.
            if (topoElemCategoryId != null)
                _iniViewStateProvider.SetViews(_doc, _views, GetCategoryesIds(), topoElemCategoryId);
        }

        //Получает все id категорий линий
        private IList<ElementId> GetCategoryesIds()
        {
            // Entries holding InvalidElementId resolve to null in GetElement and are dropped by
            // the GraphicsStyle filter, so the list can be shorter than the dictionary.
            return _lineStyleDict
                .Select(s => s.Value)
                .Select(_doc.GetElement)
                .Where(x => x is GraphicsStyle)
                .Cast<GraphicsStyle>()
                .Select(s => s.GraphicsStyleCategory.Id)
                .ToList();
        }

        //Инициализирует переменные
        private void IniateVariables(UIApplication uiapp)
        {
            _uidoc = uiapp.ActiveUIDocument;
            _doc = uiapp.ActiveUIDocument.Document;
        }

        //Собирает активные вьюхи
        private IList<View> CollectActiveViews()
        {
            // Only the views that have a UI window open are collected. Ids that do not resolve to
            // a View are dropped.
            return _uidoc
                .GetOpenUIViews()
                .Select(s => s.ViewId)
                .Select(_doc.GetElement)
                .Where(x => x is View)
                .Cast<View>()
                .ToList();
        }

        //выставляет настройки подсветки
        public void SetHighlightingSettings(ElementId id)
        {
            foreach (var view in _views)
            {
                if (!view.AreGraphicsOverridesAllowed())
                    continue;
                // The existing overrides are read and written back, so only the highlight fields
                // change and earlier overrides survive.
                OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(id);
                SetCommonSettings(overrideGraphicSettings);
                view.SetElementOverrides(id, overrideGraphicSettings);
            }
        }

        private void SetCommonSettings(OverrideGraphicSettings overrideGraphicSettings)
        {
            // Line colour, both surface pattern colours and both surface patterns are set to the
            // highlight colour with a solid fill, so surfaces appear fully coloured. Transparency
            // is forced to 0, which makes them opaque.
            overrideGraphicSettings.SetProjectionLineColor(_highlightSettings.headlightColor);
            overrideGraphicSettings.SetSurfaceForegroundPatternColor(_highlightSettings.headlightColor);
            // Halftone is only ever switched on here. When Revit's selection is not
            // semitransparent, any existing halftone is left as it was.
            if (_highlightSettings.semitransparent)
                overrideGraphicSettings.SetHalftone(true);
            overrideGraphicSettings.SetSurfaceForegroundPatternId(GetSolidFillPatterId());
            overrideGraphicSettings.SetSurfaceBackgroundPatternColor(_highlightSettings.headlightColor);
            overrideGraphicSettings.SetSurfaceBackgroundPatternId(GetSolidFillPatterId());
            overrideGraphicSettings.SetSurfaceTransparency(0);
        }

        //Настройки подсветки для точек
        public void SetTopoPointsHighlightingSettings(ElementId id)
        {
            foreach (var view in _views)
            {
                if (!view.AreGraphicsOverridesAllowed())
                    continue;
                OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(id);
                SetCommonSettings(overrideGraphicSettings);
                // Unlike SetHighlightingSettings, points get halftone whatever the
                // semitransparency setting is.
                overrideGraphicSettings.SetHalftone(true);
                view.SetElementOverrides(id, overrideGraphicSettings);
            }
        }

        //снимает настройки подсветки
        public void ClearHighlightSettings(ElementId id)
        {
            foreach (var view in _views)
            {
                if (!view.AreGraphicsOverridesAllowed())
                    continue;
                // A fresh OverrideGraphicSettings replaces every override on the element in that
                // view. This also removes halftone, transparency or line weights set by the other
                // methods.
                view.SetElementOverrides(id, new OverrideGraphicSettings());
            }
        }

        public void SetPreHighlightOverrides(ElementId id)
        {
            foreach (var view in _views) //Устанавливаем подсветку для каждого активного вида
            {
                // The check for whether overrides are allowed is done inside
                // SetPreHighlightOverridesForView.
                SetPreHighlightOverridesForView(view, id);
            }
        }

        public void SetIniTopoSettings(ElementId elemId)
        {
            // An invalid id is ignored instead of being written as an override.
            if (elemId.Equals(ElementId.InvalidElementId))
                return;

            foreach (var view in _views) //Устанавливаем прозрачность для каждого активного вида
            {
                if (!view.AreGraphicsOverridesAllowed())
                    continue;
                OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(elemId);
                // Transparency runs from 0 to 100, so 98 leaves the surface barely visible while
                // other override fields are kept.
                overrideGraphicSettings.SetSurfaceTransparency(98);
                view.SetElementOverrides(elemId, overrideGraphicSettings);
            }
        }

        /// <summary>
        /// Acts on the single view it is given rather than on the cached views.
        /// </summary>
        public void SetSettingsForWorkPlane(ElementId workPlaneId, View view)
        {
            if (!view.AreGraphicsOverridesAllowed())
                return;
            //Получаем контроллера переопределения для вида
            OverrideGraphicSettings ogs = view.GetElementOverrides(workPlaneId);
            ogs.SetSurfaceTransparency(70);
            // The lines are drawn in the view background colour, so the work plane's edges blend
            // into the background while its surface is 70% transparent.
            ogs.SetProjectionLineColor(_highlightSettings.backgroundColor);
            view.SetElementOverrides(workPlaneId, ogs);
        }

        public void RemoveHalfTone(ElementId elemId)
        {
            foreach (var view in _views)
                RemoveHalfToneOnView(view, elemId);
        }

        public void HideElementOnAllOpenedViews(Element elem)
        {
            foreach (var view in _views)
                HideElementOnView(view, elem);
        }

        //Устанавливает полутоновое отображение для элемена
        public void SetHalftone(ElementId elemId)
        {
            foreach (var view in _views)
                SetHalfToneOnView(view, elemId);
        }

        public void SetTransparancy(IList<ElementId> getDependentIds)
        {
            // Every id in the list is processed in every cached view, so the work grows with the
            // number of views times the number of ids.
            foreach (var view in _views)
            {
                foreach (var elementId in getDependentIds)
                    SetTransparancyOnView(view, elementId);
            }
        }

        public Color GetHighlightColor()
        {
            return _highlightSettings.headlightColor;
        }

        public void SetHighlightColor(Color color)
        {
            // Only later override calls use the new colour. Line styles already created in Init
            // keep the colour they were given then.
            _highlightSettings.headlightColor = color;
        }

        //выставляет прозрачность и контурную линию для DirectShape
        public void SetOvverridesForTransparentSolid(Element directShape)
        {
            foreach (var view in _views)
            {
                if (!view.AreGraphicsOverridesAllowed())
                    continue;
                // The allowed-overrides check is done here, not in the per-view helper.
                SetOvverridesForTransparentSolidOnView(view, directShape);
            }
        }

        public void SetProjectLineThicknessOverride(DirectShape directShape, int i)
        {
            foreach (var view in _views)
                SetProjectLineThicknessOverrideOnView(view, directShape, i);
        }

        public void HideOnEachViewExcept(ElementId elemId, View view)
        {
            if (elemId.Equals(ElementId.InvalidElementId))
                return;
            // The provider decides which views count as "each view". This class only filters out
            // the invalid id.
            _iniViewStateProvider.HideElementOnEachViewExcept(elemId, view);
        }

        private void SetProjectLineThicknessOverrideOnView(View view, DirectShape directShape, int i)
        {
            if (!view.AreGraphicsOverridesAllowed())
                return;
            OverrideGraphicSettings ogs = view.GetElementOverrides(directShape.Id);
            ogs.SetProjectionLineWeight(i);
            view.SetElementOverrides(directShape.Id, ogs);
        }

        private void SetOvverridesForTransparentSolidOnView(View view, Element directShape)
        {
            OverrideGraphicSettings ogs = view.GetElementOverrides(directShape.Id);
            // Views returning no override object are skipped.
            if (ogs == null)
                return;
            ogs.SetSurfaceTransparency(70);
            // Gives the solid a weight-4 outline in the highlight colour while its surface is 70%
            // transparent.
            ogs.SetProjectionLineWeight(4);
            ogs.SetProjectionLineColor(_highlightSettings.headlightColor);
            view.SetElementOverrides(directShape.Id, ogs);
        }

        private void SetTransparancyOnView(View view, ElementId elementId)
        {
            if (!view.AreGraphicsOverridesAllowed())
                return;
            OverrideGraphicSettings ogs = view.GetElementOverrides(elementId);
            // Only elements with no transparency are touched. For example, an element at 0 becomes
            // 1, while an element already at 98 from SetIniTopoSettings stays at 98.
            if (ogs.Transparency != 0)
                return;
            ogs.SetSurfaceTransparency(1);
            view.SetElementOverrides(elementId, ogs);
        }

        private void SetHalfToneOnView(View view, ElementId elemId)
        {
            if (!view.AreGraphicsOverridesAllowed())
                return;
            OverrideGraphicSettings ogs = view.GetElementOverrides(elemId);
            ogs.SetHalftone(true);
            view.SetElementOverrides(elemId, ogs);
        }

        public void SetViewsVisibility(ElementId categoryId)
        {
        }

        private void HideElementOnView(View view, Element elem)
        {
            // Elements that cannot be hidden in this view, or are already hidden, are skipped, so
            // HideElements is only called when it has work to do.
            if (!elem.CanBeHidden(view))
                return;

            if (elem.IsHidden(view))
                return;

            view.HideElements(new List<ElementId>{ elem.Id });
        }

        //Убирает полутоновое отображение для элемента для окна
        private void RemoveHalfToneOnView(View view, ElementId elemId)
        {
            if (!view.AreGraphicsOverridesAllowed())
                return;
            OverrideGraphicSettings ogs = view.GetElementOverrides(elemId);
            ogs.SetHalftone(false);
            view.SetElementOverrides(elemId, ogs);
        }

        //Устанавливает предподсветку элемента для вида
        private void SetPreHighlightOverridesForView(View view, ElementId elementId)
        {
            if (!view.AreGraphicsOverridesAllowed())
                return;
            OverrideGraphicSettings ogs = view.GetElementOverrides(elementId);
            ogs.SetProjectionLineColor(_highlightSettings.headlightColor);
            ogs.SetCutLineColor(_highlightSettings.headlightColor);
            // Projection and cut lines both get weight 5, a solid pattern and the highlight
            // colour, so the outline looks the same whether the element is cut or seen in
            // projection.
            ogs.SetProjectionLineWeight(5);
            ogs.SetCutLineWeight(5);
            ogs.SetProjectionLinePatternId(LinePatternElement.GetSolidPatternId());
            ogs.SetCutLinePatternId(LinePatternElement.GetSolidPatternId());
            view.SetElementOverrides(elementId, ogs);
        }

        public void UnHideCategory(ElementId categoryId)
        {
            if (categoryId.Equals(ElementId.InvalidElementId))
                return;
            // The numeric id is cast directly to BuiltInCategory, so only built-in category ids
            // give a meaningful value here.
            BuiltInCategory category = (BuiltInCategory)categoryId.Value;
            _iniViewStateProvider.UnhideCategoryOnEachView(category);
        }

        public void UnHideElement(ElementId elemeId)
        {
            if (elemeId.Equals(ElementId.InvalidElementId))
                return;
            _iniViewStateProvider.UnhideElementOnEachView(elemeId);
        }

        public void HideElement(ElementId elemeId)
        {
            if (elemeId.Equals(ElementId.InvalidElementId))
                return;
            _iniViewStateProvider.HideElementOnEachView(elemeId);
        }

        //Инициализация линий через словарь
        private Dictionary<InnerLineStyle, ElementId> InitLineStyleDict()
        {
            // Sketch and HiddenLine reuse the styles of the built-in Lines and Detail Components
            // categories. The other four entries find or create custom subcategories of Lines.
            return new Dictionary<InnerLineStyle, ElementId>
            {
                {InnerLineStyle.Sketch, GetLineStyleId(new ElementId(BuiltInCategory.OST_Lines))},
                {InnerLineStyle.Move, GetMoveLineStyleId()},
                {InnerLineStyle.Highlight, GetHighlightLineStyleId()},
                {InnerLineStyle.Crease, GetCreaseLineStyleId()},
                {InnerLineStyle.PrehighlightCrease,GetPrehighlightCreaseLineStyleId()},
                {InnerLineStyle.HiddenLine, GetLineStyleId(new ElementId(BuiltInCategory.OST_DetailComponents))}
            };
        }

        //создать линию предподсветки
        private ElementId GetPrehighlightCreaseLineStyleId()
        {
            // If a subcategory with this name already exists, it is reused unchanged, so the
            // colour given here only applies when it is first created.
            var lineStyleCategory = CreateHighlightLineStyle(LineStyleSettings.GetSolidLineStyleSettings("ED modification line", new Color(0,100,255)));
            return GetLineStyleId(lineStyleCategory.Id);
        }

        //создать линию подсветки объема
        private ElementId GetCreaseLineStyleId()
        {
            var lineStyleCategory = CreateHighlightLineStyle(LineStyleSettings.GetSolidLineStyleSettings("ED volume line", new Color(19, 235, 236)));
            return GetLineStyleId(lineStyleCategory.Id);
        }

        //получить HighlightLine
        private ElementId GetHighlightLineStyleId()
        {
            // The colour is the headlightColor current during Init, taken from Revit's selection
            // colour.
            var lineStyleCategory = CreateHighlightLineStyle(LineStyleSettings.GetSolidLineStyleSettings("Bulldozer highlight line", _highlightSettings.headlightColor));
            return GetLineStyleId(lineStyleCategory.Id);
        }

        //создать линию подсветки
        private Category CreateHighlightLineStyle(LineStyleSettings lineStyleSettings)
        {
            Categories categories = _doc.Settings.Categories;
            var parentCategory = categories[BuiltInCategory.OST_Lines];
            // Matching is by exact, case-sensitive name among the subcategories of Lines.
            var lineStyleCategory = parentCategory.SubCategories.Cast<Category>().FirstOrDefault(x => x.Name.Equals(lineStyleSettings.Name));

            if (lineStyleCategory is not null)
                return lineStyleCategory;

            // A new subcategory gets its colour, pattern and weight for projection lines only; cut
            // settings are not set.
            var lpId = lineStyleSettings.LinePatterId;
            lineStyleCategory = categories.NewSubcategory(parentCategory, lineStyleSettings.Name);
            lineStyleCategory.LineColor = lineStyleSettings.Color;
            lineStyleCategory.SetLinePatternId(lpId, GraphicsStyleType.Projection);
            lineStyleCategory.SetLineWeight(lineStyleSettings.Weight, GraphicsStyleType.Projection);
            return lineStyleCategory;
        }

        //Получает id линий
        private ElementId GetLineStyleId(ElementId elementId)
        {
            // Returns the first GraphicsStyle in the document whose category is the given one. If
            // none matches, InvalidElementId is returned instead of null.
            var lineStyle = new FilteredElementCollector(_doc)
                .OfClass(typeof(GraphicsStyle))
                .Cast<GraphicsStyle>()
                .FirstOrDefault(x =>
                {
                    var styleCat = x.GraphicsStyleCategory;
                    if (styleCat is null)
                        return false;
                    return styleCat.Id.Equals(elementId);
                });
            var retId = lineStyle?.Id;
            if (retId is null)
                retId = ElementId.InvalidElementId;
            return retId;
        }

        //Инициализация линий линии тропы
        private ElementId GetMoveLineStyleId()
        {
            var moveLineStyle = CreateMoveLineStyle();
            return GetLineStyleId(moveLineStyle.Id);
        }

        //Создать линии тропы
        private Category CreateMoveLineStyle()
        {
            Categories categories = _doc.Settings.Categories;
            var parentCategory = categories[BuiltInCategory.OST_Lines];
            // Found or created under the fixed name "Move line style", independently of the
            // subcategories made by CreateHighlightLineStyle.
            var moveLineStyles = parentCategory.SubCategories.Cast<Category>().FirstOrDefault(x => x.Name.Equals("Move line style"));
            if (moveLineStyles is not null)
                return moveLineStyles;

            LinePatternElement linePattern = CreateLinePattern();

            moveLineStyles = categories.NewSubcategory(parentCategory, "Move line style");
            moveLineStyles.LineColor = _highlightSettings.headlightColor;
            // Only the colour and a dashed pattern are set on a new subcategory; the line weight
            // is left at its default.
            moveLineStyles.SetLinePatternId(linePattern.Id, GraphicsStyleType.Projection);
            return moveLineStyles;
        }

        //Создать образец линии
        private LinePatternElement CreateLinePattern()
        {
            // A pattern named "Highlight Pattern" is reused if present, so repeated Init calls do
            // not create duplicates.
            var linePattern = LinePatternElement.GetLinePatternElementByName(_doc, "Highlight Pattern");
            if (linePattern is not null)
                return linePattern;
            LinePattern lp = new LinePattern("Highlight Pattern");
            // Four segments of length 1, alternating dash and space, give an evenly dashed line.
            lp.SetSegments(new List<LinePatternSegment>
                {
                    new LinePatternSegment(LinePatternSegmentType.Dash, 1),
                    new LinePatternSegment(LinePatternSegmentType.Space, 1),
                    new LinePatternSegment(LinePatternSegmentType.Dash, 1),
                    new LinePatternSegment(LinePatternSegmentType.Space, 1)
                });
            return LinePatternElement.Create(_doc, lp);
        }

        //получает id сплошного шаблона заполнения
        private ElementId GetSolidFillPatterId()
        {
            // The first fill pattern flagged as solid is used. This method runs in Init and on
            // every SetCommonSettings call.
            FillPatternElement fillPatternElement = new FilteredElementCollector(_doc).OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>()
                .FirstOrDefault(x => x.GetFillPattern().IsSolidFill);
            if (fillPatternElement is not null)
                return fillPatternElement.Id;

            return ElementId.InvalidElementId;
        }

        //Устанавливает линию на кривую
        public void SetLineStyle(IList<Curve> curves, InnerLineStyle innerLineStyle)
        {
            // The dictionary indexer throws KeyNotFoundException for a style that
            // InitLineStyleDict did not add, and the dictionary is null before Init. An
            // InvalidElementId entry is assigned to the curves as it is.
            ElementId lineStyleId = _lineStyleDict[innerLineStyle];
            foreach (var curve in curves)
            {
                curve.SetGraphicsStyleId(lineStyleId);
            }
        }
        public void SetLineStyle(Curve curve, InnerLineStyle lineStyle)
        {
            // Wraps the single curve in a list and reuses the list overload.
            SetLineStyle(new List<Curve>{curve}, lineStyle);
        }

        //Инициализирует цвета подсветки
        public (Color, Color, bool) GetHighlightSettings()
        {
            // Reads Revit's application-wide selection colour, background colour and
            // semitransparent-selection flag.
            ColorOptions colorOptions = ColorOptions.GetColorOptions();
            return (colorOptions.SelectionColor, colorOptions.BackgroundColor, colorOptions.SelectionSemitransparent);
        }

        //Класс описывает настройки стиля линии(в частности сплошной)
        private class LineStyleSettings
        {
            public string Name { get; }
            public Color Color { get; }
            public ElementId LinePatterId { get; }
            public int Weight { get; }

            /// <summary>
            /// The constructor is private, so instances only come from GetSolidLineStyleSettings,
            /// which always gives a solid pattern and weight 1.
            /// </summary>
            private LineStyleSettings(string name, Color color, ElementId linePatterId, int weight)
            {
                Name = name;
                Color = color;
                LinePatterId = linePatterId;
                Weight = weight;
            }

            public static LineStyleSettings GetSolidLineStyleSettings(string name, Color color)
            {
                return new LineStyleSettings(name, color, LinePatternElement.GetSolidPatternId(),1);
            }

        }
        
    }
}
