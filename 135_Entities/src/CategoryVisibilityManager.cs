/*
 * Detaches each given view from its template, makes the Generic Models category and the passed
 * category ids visible in it, and, when Generic Models was hidden beforehand, hides that
 * category's existing elements one by one instead. HideInViews stores its arguments in fields, and
 * Show walks the views, recording each view's original Generic Models state before
 * ChangeModelCategoryVisibilityByView and ShowElementCategories change it.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

internal class CategoryVisibilityManager : IViewElementHider
{
    private IList<View> _views;
    private Document _document;
    private IList<ElementId> _documentElementIds;
    /// <summary>
    /// Per-view flag written in Show before any change; ShowElementCategories reads it after the
    /// category has already been unhidden.
    /// </summary>
    private bool _genericModelsHidden;

    public void HideInViews(Document document, IList<View> viewDatas, IList<ElementId> categoryIds)
    {
        _views = viewDatas;
        _document = document;
        _documentElementIds = categoryIds;
        Show();
    }

    private void Show()
    {
        foreach (View? view in _views)
        {
            ResetTemplateForView(view);
            _genericModelsHidden = view.GetCategoryHidden(_document.Settings.Categories[BuiltInCategory.OST_GenericModel].Id);
            ChangeModelCategoryVisibilityByView(view);
            ShowElementCategories(view);
        }
    }

    private void ChangeModelCategoryVisibilityByView(View view)
    {
        Category? genericModels = _document.Settings.Categories[BuiltInCategory.OST_GenericModel];

        // Only when the whole category was hidden: the parent is unhidden and every subcategory
        // that permits it is hidden, so the parent is on while its subcategories stay off.
        if (view.GetCategoryHidden(genericModels.Id))
        {
            view.SetCategoryHidden(genericModels.Id, false);
            foreach (Category? subCategory in genericModels.SubCategories)
            {
                if (view.CanCategoryBeHidden(subCategory.Id))
                    view.SetCategoryHidden(subCategory.Id, true);
            }
        }

        foreach (ElementId elementId in _documentElementIds)
        {
            if (view.CanCategoryBeHidden(elementId))
                view.SetCategoryHidden(elementId, false);
        }
    }

    private void ResetTemplateForView(View view)
    {
        // Clearing the template lets the view's own category settings be changed by the steps that
        // follow.
        view.ViewTemplateId = ElementId.InvalidElementId;
    }

    private void ShowElementCategories(View view)
    {
        Category? genericModels = _document.Settings.Categories[BuiltInCategory.OST_GenericModel];

        // Read before any unhiding so we know whether generic models were hidden originally.
        bool genericModelsShow = _genericModelsHidden;

        if (view.CanCategoryBeHidden(genericModels.Id))
            view.SetCategoryHidden(genericModels.Id, false);

        if (!genericModelsShow)
            return;


        // Only elements that exist now are collected, so generic models added later are not in
        // this hidden set.
        IList<ElementId> elementsToHide = new FilteredElementCollector(_document, view.Id)
            .OfCategory(BuiltInCategory.OST_GenericModel)
            .Where(element => element.CanBeHidden(view))
            .Where(element => !element.IsHidden(view))
            .Select(element => element.Id)
            .ToList();

        if (elementsToHide.Any())
            view.HideElements(elementsToHide);
    }
}
