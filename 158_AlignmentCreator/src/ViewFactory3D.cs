/*
 * Finds a 3D view by the cached name or creates an isometric one, then resets it so the given
 * elements and topography are visible. The reset clears the section and crop boxes, the template
 * and the filters. It opens its own transaction only when the document is not already modifiable.
 * Otherwise it works inside the caller's transaction and leaves committing to the caller.
 */
using System.Collections.Generic;
using System.Linq;

internal static class ViewFactory3D
{
    /// <summary>
    /// The same name is used for the lookup and is assigned to the view at the end, so a later call
    /// finds the view this call made.
    /// </summary>
    private static string cachedTemporaryViewName = "";

    public static Autodesk.Revit.DB.View3D GetOrCreateView3D(Autodesk.Revit.DB.Document doc, System.Collections.Generic.List<Autodesk.Revit.DB.Element> elements)
    {
        // Elements without a category are dropped first, because their category cannot be
        // unhidden.
        elements = elements.Where(x => x.Category != null).ToList();
        Autodesk.Revit.DB.View3D view = null;
        var transaction = new Autodesk.Revit.DB.Transaction(doc);
        //Start transaction if the document does not running
        if (!doc.IsModifiable) transaction.Start("TemporaryManualHandler");
        view = new Autodesk.Revit.DB.FilteredElementCollector(doc).
        OfClass(typeof(Autodesk.Revit.DB.View3D)).Cast<Autodesk.Revit.DB.View3D>().
        FirstOrDefault(x => x.Name.Equals(cachedTemporaryViewName));
        if (view == null)
        {
            var viewFamilyType = new Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.ViewFamilyType)).
                Cast<Autodesk.Revit.DB.ViewFamilyType>().FirstOrDefault(x => x.ViewFamily == Autodesk.Revit.DB.ViewFamily.ThreeDimensional);
            // Uses the first ViewFamilyType of the ThreeDimensional family.
            view = Autodesk.Revit.DB.View3D.CreateIsometric(doc, viewFamilyType.Id);
        }
        try
        {
            if (view.CanModifyDetailLevel())
            {
                view.DetailLevel = Autodesk.Revit.DB.ViewDetailLevel.Fine;
            }
        }
        catch { }
        // Section box, crop box and template are cleared so no earlier state of a reused view
        // limits what it shows.
        view.IsSectionBoxActive = false;
        view.CropBoxActive = false;
        view.CropBoxVisible = false;
        view.ViewTemplateId = Autodesk.Revit.DB.ElementId.InvalidElementId;
        // Each filter is removed on its own, so one that fails does not stop the others.
        foreach (var filterId in view.GetFilters())
        {
            try
            {
                view.RemoveFilter(filterId);
            }
            catch { }
        }
        //Включаем видимость категорий переданных элементов в этом виде
        foreach (var element in elements)
        {
            if (element.Category != null)
                view.SetCategoryHidden(element.Category.Id, false);
        }
        //Включаем видимость категории топографии
        var bicList = new List<Autodesk.Revit.DB.BuiltInCategory>
            {
                Autodesk.Revit.DB.BuiltInCategory.OST_Topography
            };
        // Topography is unhidden even when none of the given elements is in that category. A
        // failed lookup is ignored.
        foreach (var currentBic in bicList)
        {
            try
            {
                var category = Autodesk.Revit.DB.Category.GetCategory(doc, currentBic);
                view.SetCategoryHidden(category.Id, false);
            }
            catch { }
        }
        // Unhides the elements themselves, on top of their categories.
        view.UnhideElements(elements.Select(e => e.Id).ToList());

        //Установить название для 3д вида и обновить
        try
        {
            // If renaming fails, the view keeps its current name.
            view.Name = cachedTemporaryViewName;
        }
        catch { }
        doc.Regenerate();
        // Commits only a transaction started here.
        if (transaction.HasStarted())
            transaction.Commit();
        return view;
    }
}
