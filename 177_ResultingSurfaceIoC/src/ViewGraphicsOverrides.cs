using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.InterfaceManagerNS;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Представляет класс по установке параметров
/// визуализации поверхности на видах
/// </summary>
internal sealed class ViewGraphicsOverrides : IViewColorizer
{
    private Document _document;
    private ElementId _solidFillPatternElementId;
    private IList<View> _views;
    /// <summary>
    /// Maps element id to view id to the overrides saved before highlighting, so HideElement can
    /// restore each view separately.
    /// </summary>
    private Dictionary<ElementId, Dictionary<ElementId, OverrideGraphicSettings>> _idElementAndDictionaryElementView;
    private Color _selectionColor;
    private bool _selectionSemitransparent;
    private Color _existingSurfaceColor;
    private UIApplication _uiApplication;

    public void ApplyColor(View view, ElementId elementId, System.Drawing.Color color)
    {
        OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(elementId);
        Color RevitColor = ColorExt.ToRevitColor(color);
        overrideGraphicSettings.SetSurfaceForegroundPatternColor(RevitColor);
        // The foreground pattern is set to the solid fill found in Initialize; if the document has
        // none, this is the invalid id.
        overrideGraphicSettings.SetSurfaceForegroundPatternId(_solidFillPatternElementId);
        //применяем сплошной образец линий проекции
        overrideGraphicSettings.SetProjectionLinePatternId(Autodesk.Revit.DB.LinePatternElement.GetSolidPatternId());
        overrideGraphicSettings.SetProjectionLineColor(RevitColor);
        view.SetElementOverrides(elementId, overrideGraphicSettings);
    }

    public void Initialize(UIApplication uiApplication)
    {
        _uiApplication = uiApplication;
        _document = uiApplication.ActiveUIDocument.Document;
        // The solid fill id is looked up once per session and reused by every override call.
        _solidFillPatternElementId = GetBaseSurfaceFill();
        // Only views open at Initialize time are tracked; templates are excluded because they
        // cannot carry element overrides the user sees.
        _views = GetOpenedViews();
        _idElementAndDictionaryElementView = new System.Collections.Generic.Dictionary<ElementId, System.Collections.Generic.Dictionary<ElementId, OverrideGraphicSettings>>();
        _selectionColor = ColorOptions.GetColorOptions().SelectionColor;
        _selectionSemitransparent = ColorOptions.GetColorOptions().SelectionSemitransparent;
        // Taken from the first projection graphics style in the document; it may be null if there
        // is none.
        _existingSurfaceColor = GetExistingSurfaceColor();
    }

    private Color GetExistingSurfaceColor()
    {
        return new FilteredElementCollector(_document)
            .OfClass(typeof(GraphicsStyle))
            .Cast<GraphicsStyle>()
            .FirstOrDefault(gs => (gs).GraphicsStyleType == GraphicsStyleType.Projection)?.GraphicsStyleCategory.LineColor;
    }
    /// <summary>
    /// Метод для получения открытых видов
    /// </summary>
    /// <returns></returns>
    private System.Collections.Generic.IList<View> GetOpenedViews()
    {
        return new UIDocument(_document).
            GetOpenUIViews().Select(x => x.ViewId).Select(_document.GetElement).OfType<View>().Where(v => v.IsTemplate == false).ToList();
    }
    /// <summary>
    /// Метод для получения стандартного сплошного заполнения
    /// </summary>
    /// <returns></returns>
    private ElementId GetBaseSurfaceFill()
    {
        FillPatternElement solidFillPatternElement =new FilteredElementCollector(_document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(filPatt =>filPatt.GetFillPattern().IsSolidFill);
        return solidFillPatternElement != null ? solidFillPatternElement.Id : ElementId.InvalidElementId;
    }
    public Color GetColor()
    {
        return ColorOptions.GetColorOptions().BackgroundColor;
    }
    /// <summary>
    /// Метод для сброса шаблона вида. Иначе внесение оверрайдов не имеет смысла. 
    /// Также включаем все категории и удаляем все возможные фильтры
    /// </summary>
    /// <param name="view"></param>
    public  void Refresh(View view)
    {
        // The template is removed first, because while a template controls the view, category
        // visibility and filter changes from the steps below are blocked or overridden.
        ResetViewTemplate(view);
        ShowAllElementsFromViewCategories(view);
        ClearViewFilters(view);
    }
    /// <summary>
    /// Метод для скрытия элементов модели на виде
    /// </summary>
    /// <param name="createdElementId"></param>
    public void ApplyToView(View view, System.Collections.Generic.IList<ElementId> createdElementId)
    {

        // Hides every model element except site elements, so only topography stays visible;
        // elements without a category would fail on the Category access.
        IList<ElementId> applyElements = new FilteredElementCollector(view.Document, view.Id).WhereElementIsNotElementType().Where(x => x.Category.CategoryType == CategoryType.Model).Where(x => x.Category.BuiltInCategory != BuiltInCategory.OST_Site).Select(x => x.Id).ToList();
        view.HideElements(applyElements);
    }
    /// <summary>
    /// Метод для сохранения исходных настроек отображения элемента по всем видам
    /// </summary>
    /// <param name="element"></param>
    public void HighlightElement(Element element)
    {
        foreach (View view in _views)
        {
            OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(element.Id);
            // Saves the current overrides before any highlight, so HideElement can put them back
            // later.
            if (overrideGraphicSettings == null)
            {
                continue;
            }
            if (!_idElementAndDictionaryElementView.ContainsKey(element.Id))
            {
                _idElementAndDictionaryElementView.Add(element.Id, new Dictionary<ElementId, OverrideGraphicSettings>());
            }
            if (!_idElementAndDictionaryElementView[element.Id].ContainsKey(view.Id))
            {
                _idElementAndDictionaryElementView[element.Id].Add(view.Id, null);
            }
            // A repeated call overwrites the saved overrides, so it must run before the element is
            // recoloured, or the highlight itself becomes the restored state.
            _idElementAndDictionaryElementView[element.Id][view.Id] = overrideGraphicSettings;

        }
    }

    public void HighlightElement(Element element, SurfaceSource surfaceType)
    {

        //создаем цвет выделения
        Color selectionColor = GetSurfaceElementColor(surfaceType);

        //пробелжаемся по всем видам
        foreach (View view in _views)
        {
            //получаем оверрайды
            OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(element.Id);

            if (overrideGraphicSettings == null)
            {
                continue;
            }
            //устанавливаем цвета
            overrideGraphicSettings.SetSurfaceForegroundPatternColor(selectionColor);
            overrideGraphicSettings.SetSurfaceBackgroundPatternColor(selectionColor);
            overrideGraphicSettings.SetCutBackgroundPatternColor(selectionColor);
            overrideGraphicSettings.SetCutForegroundPatternColor(selectionColor);
            //устанавливаем твердый фон для контура среза
            overrideGraphicSettings.SetCutBackgroundPatternId(_solidFillPatternElementId);
            //устанавливаем твердый фон для контура среза
            overrideGraphicSettings.SetCutForegroundPatternId(_solidFillPatternElementId);
            //устанавливаем твердый фон для поверхности
            overrideGraphicSettings.SetSurfaceBackgroundPatternId(_solidFillPatternElementId);
            //устанавливаем твердый фон для поверхности
            overrideGraphicSettings.SetSurfaceForegroundPatternId(_solidFillPatternElementId);
            //видимость контура среза
            overrideGraphicSettings.SetCutBackgroundPatternVisible(true);
            //видимость контура среза
            overrideGraphicSettings.SetCutForegroundPatternVisible(true);
            //видимость поверхности
            overrideGraphicSettings.SetSurfaceBackgroundPatternVisible(true);
            //видимость поверхности
            overrideGraphicSettings.SetSurfaceForegroundPatternVisible(true);

            // Halftone is only switched on here and never switched off, so a reused override
            // object keeps it.
            if (_selectionSemitransparent)
            {
                overrideGraphicSettings.SetHalftone(true);
            }

            view.SetElementOverrides(element.Id, overrideGraphicSettings);
        }
    }

    /// <summary>
    /// Метод для получения цвета подсветки поверхности
    /// </summary>
    /// <returns></returns>
    private Color GetSurfaceElementColor(SurfaceSource surfaceState)
    {
        switch (surfaceState)
        {
            case SurfaceSource.Selection:
                return _selectionColor;
            case SurfaceSource.ExistingSurface:
                return _existingSurfaceColor;
            default:
                // Any new SurfaceSource value must get its own colour here, or highlighting
                // throws.
                throw new ArgumentOutOfRangeException(nameof(surfaceState), surfaceState, null);
        }
    }
    /// <summary>
    /// Метод для возвращения к исходным настройкам визуализации поверхности
    /// </summary>
    /// <param name="element"></param>
    public void HideElement(Element element)
    {
        //пооебегаем по всем видам
        foreach (View view in _views)
        {
            //если нет ключа, то идем дальше
            if(!_idElementAndDictionaryElementView.ContainsKey(element.Id))
            {
                continue;
            }
            //если нет ключа, то идем дальше
            if (!_idElementAndDictionaryElementView[element.Id].ContainsKey(view.Id))
            {
                continue;
            }
            //получаем оверрайды
            OverrideGraphicSettings overrideGraphicSettings = _idElementAndDictionaryElementView[element.Id][view.Id];
            if (overrideGraphicSettings == null)
            {
                continue;
            }
            // Restores only the views where overrides were saved; other views keep whatever is set
            // now.
            view.SetElementOverrides(element.Id, overrideGraphicSettings);
        }
    }

    private void ShowAllElementsFromViewCategories(View view)
    {
        //в цикле просмотриваем все категории внутри проекта
        foreach (Category category in view.Document.Settings.Categories.Cast<Category>().ToList())
        {
            ShowCategory(view, category);
            //в цикле просмотриваем все подкатегории внутри проекта
            foreach (Category subCategory in category.SubCategories.Cast<Category>().ToList())
            {
                ShowCategory(view, subCategory);
            }
        }
    }
    /// <summary>
    /// Метод для включения категории
    /// </summary>
    /// <param name="view"></param>
    /// <param name="category"></param>
    private void ShowCategory(View view, Category category)
    {
        //если нельзя скрывать категорию, выходим 
        if (!view.CanCategoryBeHidden(category.Id))
        {
            return;
        }
        //включаем видимость категории в виде
        view.SetCategoryHidden(category.Id, false);
    }
    /// <summary>
    /// Метод для очистки фильтров
    /// </summary>
    /// <param name="view"></param>
    private void ClearViewFilters(View view)
    {
        // Filters are fetched before removal; each id comes from that fetched collection.
        foreach (ElementId filter in view.GetFilters())
        {
            view.RemoveFilter(filter);
        }
    }
    /// <summary>
    /// Метод для сброса шаблона вида.
    /// </summary>
    /// <param name="view"></param>
    private void ResetViewTemplate(View view)
    {
        view.ViewTemplateId = ElementId.InvalidElementId;
    }



    public void ClearElements(IList<ElementId> initialSelectedElement)
    {
        foreach (View view in _views)
        {
            foreach (ElementId elementId in initialSelectedElement)
            { 
            ResetFill(view, elementId);

            }
        }
    }
    private void ResetFill(View view, ElementId elementId)
    {
        OverrideGraphicSettings overrideGraphicSettings = view.GetElementOverrides(elementId);
        // Elements that already have some transparency are left as they are; only those at 0 are
        // set to 1.
        if (overrideGraphicSettings.Transparency != 0)
        {
            return;
        }
        overrideGraphicSettings.SetSurfaceTransparency(1);
        view.SetElementOverrides(elementId, overrideGraphicSettings);
    }
}
