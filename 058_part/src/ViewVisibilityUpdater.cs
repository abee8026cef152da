/*
 * Prepares each given view so that chosen categories show. For each view it detaches the template,
 * unhides the linked-model category while hiding its hidable subcategories, and unhides every
 * listed category that allows hiding. It also unhides generic models. When generic models were
 * hidden before, the existing visible ones are hidden one by one, so only elements added later
 * appear.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

internal sealed class ViewVisibilityUpdater : ViewProcessorBase
{
    private IList<View> _viewList;
    private Document _document;
    private IList<ElementId> _categories;

    public void UpdateViews(Document document, IList<View> views, IList<ElementId> categories)
    {
        _viewList = views;
        _document = document;
        _categories = categories;
        
        Activate();
    }

    private void Activate()
    {
        foreach (View view in _viewList)
        {
            SetViewTemplateToNull(view);
            IfViewIsElevationUnHideRevitLinks(view);
            HideFEM_Category(view);
        }
    }
    void IfViewIsElevationUnHideRevitLinks(View view)
    {
        Category revitLinkCategory = _document.Settings.Categories.get_Item(BuiltInCategory.OST_RvtLinks);
        bool viewCategoryIsHidden = view.GetCategoryHidden(revitLinkCategory.Id);
        // Only when links were hidden: the link category is turned back on, but each subcategory
        // that can be hidden is switched off.
        if (viewCategoryIsHidden)
        {
            view.SetCategoryHidden(revitLinkCategory.Id, false);
            foreach (Category item in revitLinkCategory.SubCategories)
            {
                bool subCategoryCanBeHidden =
                    view.CanCategoryBeHidden(item.Id);
                if (!subCategoryCanBeHidden) continue;
                view.SetCategoryHidden(item.Id, true);
            }
        }
        
        foreach (ElementId category in _categories)
        {
            // Categories that this view cannot hide are skipped.
            bool canBeHidden = view.CanCategoryBeHidden(category);
            if (canBeHidden)
            {
                view.SetCategoryHidden(category, false);
            }
        }
    }
    
    void SetViewTemplateToNull(View view)
    {
        // Done first because a template that controls visibility would block the per-view category
        // edits that follow.
        view.ViewTemplateId = ElementId.InvalidElementId;
    }
    
    void HideFEM_Category(View view)
    {
        Category FEM_Category = _document.Settings.Categories.get_Item(BuiltInCategory.OST_GenericModel);
            
        // Read before the unhide below, which would otherwise erase the earlier hidden state.
        bool viewCategoryIsHidden = view.GetCategoryHidden(FEM_Category.Id);
        bool canCategoryBeHidden = view.CanCategoryBeHidden(FEM_Category.Id);
        if (canCategoryBeHidden)
        {
            view.SetCategoryHidden(FEM_Category.Id, false);
        }

        if (!viewCategoryIsHidden) return;
        HideElements(view);
    }
    
    

    private void HideElements(View view)
    {
        List<ElementId> hidingElements = GetHidingElements(view);
        if (!hidingElements.Any()) return;
        view.HideElements(hidingElements);
        
    }

    private List<ElementId> GetHidingElements(View view)
    {
        // Keeps only elements the view can hide and that are still visible; an empty result makes
        // HideElements skip the call.
        List<ElementId> elementsToHide = new FilteredElementCollector(_document, view.Id)
            .OfCategory(BuiltInCategory.OST_GenericModel)
            .Where(x => x.CanBeHidden(view))
            .Where(x => !x.IsHidden(view))
            .Select(x => x.Id)
            .ToList();
        return elementsToHide;
    }
}
