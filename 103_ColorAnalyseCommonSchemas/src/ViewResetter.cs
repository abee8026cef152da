using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// Сервис сброса настроек видов
/// </summary>
internal sealed partial class ViewResetter : ViewConfigurator
{
    /// <summary>
    /// Сервис сброса шаблонов видов, фильтров и видимости категории формообразующих элементов для открытых видов
    /// </summary>
    public void ResetOpenViews(UIDocument x)
    {
        // Only views currently open in the UI are reset; other views keep their settings.
        var views = GetOpenViews(x);
        var categoryIds = GetMassCategoryIds(x);
        foreach (var view in views)
        {
            //сброс шаблона вида
            ResetViewTemplate(view);
            //сброс применённых фильтров
            RemoveFilters(view);
            //включение видимости категорий
            foreach (var categoryId in categoryIds)
            {
                // Categories that cannot be hidden are skipped inside ShowCategory, so no call
                // fails on them.
                ShowCategory(view, categoryId);
            }
        }
    }
    /// <summary>
    /// Сервис сброса шаблона вида, фильтров и скрытия всех категорий и подкатегорий вида
    /// </summary>
    public void ResetViewOverrides(View x)
    {
        var categories = x.Document.Settings.Categories
            .Cast<Category>().ToList();
        var allCategoryIds = categories
            .Select(item => item.Id)
            .ToList();
        var allSubCategoryIds = categories
            .SelectMany(item => item.SubCategories.Cast<Category>()
                .Select(subCategory => subCategory.Id))
            .ToList();
        // Subcategories are listed separately, because unhiding a category does not unhide its
        // hidden subcategories.
        var allIds = allCategoryIds.Concat(allSubCategoryIds).ToList();
        ResetViewTemplate(x);
        RemoveFilters(x);
        foreach (var id in allIds)
        {
            ShowCategory(x, id);
        }
    }
    /// <summary>
    /// Сервис установки смещения верхней границы диапазона вида относительно её уровня
    /// * Остальные границы диапазона вида отвязываются от уровней
    /// </summary>
    public void SetPlanViewOffset(ViewPlan x, double y)
    {
        var viewRange = x.GetViewRange();
        var levelId = viewRange.GetLevelId(PlanViewPlane.TopClipPlane);
        var level = x.Document.GetElement(levelId) as Level;
        // The offset is measured from the level's project elevation. Example: target 12.0 and
        // level at 10.0 give an offset of 2.0. With no level, the result is null and the offset
        // becomes 0.
        var offset = y - level?.ProjectElevation;
        viewRange.SetOffset(PlanViewPlane.TopClipPlane, offset ?? 0);
        // Every plane except the top clip and cut planes is unbound from its level, and the view range is
        // written back only once, at the end.
        foreach (var key in System.Enum
            .GetValues(typeof(PlanViewPlane)).Cast<PlanViewPlane>()
            .Where(item => item != PlanViewPlane.TopClipPlane && item != PlanViewPlane.CutPlane).ToList())
        {
            viewRange.SetLevelId(key, ElementId.InvalidElementId);
        }

        x.SetViewRange(viewRange);
    }

    /// <summary>
    /// Сервис скрытия подкатегории топографии
    /// </summary>
    public void HideHidableSubcategory(View x)
    {
        var topographyCategory = x.Document.Settings.Categories[BuiltInCategory.OST_Topography];
        //если переопределение видимости категории запрещено
        if (!x.CanCategoryBeHidden(topographyCategory.Id))
        {
            // Exits early when the view does not allow hiding this category, or when topography is
            // already off, so no change is needed.
            return;
        }
        //если категория отключена
        if (!topographyCategory.get_Visible(x))
        {
            return;
        }

        // Only the first subcategory matching IsHidableSubcategory is hidden.
        var subCategory = topographyCategory.SubCategories.Cast<Category>()
            .FirstOrDefault(IsHidableSubcategory);
        //если подкатегория не найдена
        if (subCategory == null)
        {
            return;
        }
        //если переопределение видимости категории запрещено
        if (!x.CanCategoryBeHidden(subCategory.Id))
        {
            return;
        }
        //отключить подкатегорию
        x.SetCategoryHidden(subCategory.Id, true);
    }
    /// <summary>
    /// Сервис сброса переопределения видимости рабочих наборов
    /// * Включает видимость скрытых рабочих наборов
    /// </summary>
    public void ShowAllWorksets(View x)
    {
        var collector = new FilteredWorksetCollector(x.Document);
        var worksetIds = collector.ToWorksetIds();
        foreach (var id in worksetIds)
        {
            // Only worksets that are not visible are changed; visible ones keep their current
            // setting.
            if (!x.IsWorksetVisible(id))
            {
                x.SetWorksetVisibility(id, WorksetVisibility.Visible);
            }
        }
    }

    /// <summary>
    /// Сервис получения категории формообразующих элементов и её подкатегорий
    /// * Категории подвергаются сбросу в рамках скрипта
    /// </summary>
    private IList<ElementId> GetMassCategoryIds(UIDocument x)
    {
        var massCategory = x.Document.Settings.Categories[BuiltInCategory.OST_Mass];
        var massSubCategories = massCategory.SubCategories.Cast<Category>()
            .Select(item => item.Id)
            .ToList();
        var list = new List<ElementId>{ massCategory.Id };
        var result = list.Concat(massSubCategories);
        return result.ToList();
    }

    /// <summary>
    /// Сервис сброса шаблона вида
    /// </summary>
    private void ResetViewTemplate(View x)
    {
        // Setting this to InvalidElementId detaches the view from any template.
        x.ViewTemplateId = ElementId.InvalidElementId;
    }
    /// <summary>
    /// Сервис включения видимости категории
    /// </summary>
    private void ShowCategory(View x, ElementId y)
    {
        if (!x.CanCategoryBeHidden(y))
        {
            return;
        }

        x.SetCategoryHidden(y, false);
    }

    //сервисы вспомогательные

    /// <summary>
    /// Сервис получения открытых видов в проекте
    /// </summary>
    private IList<View> GetOpenViews(UIDocument x)
    {
        // The cast assumes that every open UI view resolves to a View element.
        return x.GetOpenUIViews()
            .Select(item => item.ViewId)
            .Select(item => x.Document.GetElement(item))
            .Cast<View>()
            .ToList();
    }
    /// <summary>
    /// Сервис сброса применённых фильтров
    /// </summary>
    private void RemoveFilters(View x)
    {
        foreach (var id in x.GetFilters())
        {
            x.RemoveFilter(id);
        }
    }

    public void MakeElementsTransparent(UIDocument x, IList<ElementId> y)
    {
        // With no ids there is nothing to override, so the open views are not even fetched.
        if (!y.Any())
        {
            return;
        }
        foreach (var view in GetOpenViews(x)
            .Where(item => item.AreGraphicsOverridesAllowed()))
        {
            foreach (var id in y)
            {
                var sd = view.GetElementOverrides(id);
                if (sd == null)
                {
                    continue;
                }
                // Transparency is on a 0–100 scale, so 1 is the lowest non-zero setting, not full
                // transparency. Other existing overrides are kept.
                sd.SetSurfaceTransparency(1);
                view.SetElementOverrides(id, sd);
            }
        }
    }
}
