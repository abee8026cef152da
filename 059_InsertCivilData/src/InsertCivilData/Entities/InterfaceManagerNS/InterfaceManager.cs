/*
 * Adjusts view visibility: it unhides categories on views, stretches a plan's view range and hides
 * a topography subcategory. The unhide paths first drop the view template and every view filter,
 * so these no longer govern the categories. They then unhide each category that the view allows to
 * be hidden. All methods change view settings, so callers need an open transaction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace InsertCivilData.Entities.InterfaceManagerNS;

internal class InterfaceManager : IInterfaceManager
{
    public InterfaceManager()
    {
    }
    
    public void TurnOnMassCategory(UIDocument uiDoc)
    {
        // Applies to every open view of the document, not only the active one, and covers Mass and
        // all its subcategories.
        var views = GetActiveViews(uiDoc);
        var catIds = CollectMassCategories(uiDoc);

        foreach (var view in views)
        {
            ResetTemplate(view);
            RemoveAllFilters(view);

            foreach (var catId in catIds)
            {
                TurnOnCategoryOnViewById(view, catId);
            }
        }
    }

    public void TurnOnAllCategories(View view)
    {
        var categories = view.Document.Settings.Categories.Cast<Category>().ToList();
        var catIds = categories.Select(s => s.Id).ToList();
        var subCatId = categories.SelectMany(s => s.SubCategories.Cast<Category>().Select(x => x.Id)).ToList();
        var allCatIds = catIds.Concat(subCatId).ToList();
        
        ResetTemplate(view);
        RemoveAllFilters(view);
        
        foreach (var catId in allCatIds)
        {
            TurnOnCategoryOnViewById(view, catId);
        }
    }

    public void SetUnlimitedViewRangeOnHeight(ViewPlan viewPlan, double maxElevation)
    {
        var viewRange = viewPlan.GetViewRange();
        var plane = PlanViewPlane.CutPlane;

        var id = viewRange.GetLevelId(plane);
        var level = viewPlan.Document.GetElement(id) as Level;
        // The cut plane offset is measured from its level: maxElevation 30 and level elevation 10
        // give 20. A missing level makes the offset null, and the offset then becomes 0.
        var revitOffset = maxElevation - level?.ProjectElevation;
        
        viewRange.SetOffset(plane, revitOffset ?? 0);

        // Every plane other than the cut plane has its level set to InvalidElementId. Nothing in
        // the view changes until SetViewRange is called.
        var allPlanes = Enum.GetValues(typeof(PlanViewPlane)).Cast<PlanViewPlane>()
            .Where(x => !x.Equals(PlanViewPlane.CutPlane)).ToList();

        foreach (var item in allPlanes)
        {
            viewRange.SetLevelId(item, ElementId.InvalidElementId);
        }

        viewPlan.SetViewRange(viewRange);
    }

    public void TurnOffTopoTriangulation(View view)
    {
        var mainCategory = view.Document.Settings.Categories[BuiltInCategory.OST_Topography];
        // Leaves the view untouched when topography cannot be hidden or is already hidden.
        if (!view.CanCategoryBeHidden(mainCategory.Id)) return;
        if (!mainCategory.get_Visible(view)) return;

        // Hides only the major index contour subcategory, and only when it exists and can be
        // hidden.
        var subCategory = mainCategory.SubCategories.Cast<Category>().FirstOrDefault(x =>
            x.Id.Equals(new ElementId(BuiltInCategory.OST_TopographyMajorIndexContour)));

        if (subCategory is null) return;
        if (!view.CanCategoryBeHidden(subCategory.Id)) return;

        view.SetCategoryHidden(subCategory.Id, true);
    }
    
    private IList<ElementId> CollectMassCategories(UIDocument uiDocument)
    {
        var massCategory = uiDocument.Document.Settings.Categories[BuiltInCategory.OST_Mass];
        var ids = massCategory.SubCategories
            .Cast<Category>()
            .Select(s => s.Id)
            .ToList();
        // The Mass category id comes first, followed by its subcategory ids.
        var catIds = new List<ElementId>
            {
                massCategory.Id
            }
            .Concat(ids)
            .ToList();

        return catIds;
    }

    private void ResetTemplate(View view)
    {
        view.ViewTemplateId = ElementId.InvalidElementId;
    }

    private void TurnOnCategoryOnViewById(View view, ElementId catId)
    {
        var canHide = view.CanCategoryBeHidden(catId);
        // Categories the view cannot hide are skipped, so SetCategoryHidden is never called on
        // them.
        if (!canHide) return;
        view.SetCategoryHidden(catId, false);
    }
    
    private IList<View> GetActiveViews(UIDocument uiDoc)
    {
        var viewIds = uiDoc.GetOpenUIViews().Select(s => s.ViewId);
        var views = viewIds
            .Select(uiDoc.Document.GetElement)
            .Cast<View>()
            .ToList();

        return views;
    }
    
    private void RemoveAllFilters(View view)
    {
        // Views that disallow graphics overrides keep their filters.
        if (!view.AreGraphicsOverridesAllowed()) return;
        var filterIds = view.GetFilters();
        
        foreach (var elemId in filterIds)
        {
            view.RemoveFilter(elemId);
        }
    }
}
