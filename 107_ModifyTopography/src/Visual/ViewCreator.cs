/*
 * Builds a new isometric 3D view in which the given elements show. It clears the view template,
 * section box, crop box and filters, unhides the elements' categories and the topography category,
 * unhides the elements themselves, then regenerates. It opens and commits its own transaction
 * unless needTransaction is false; in that case the caller must already have one open.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ModifyTopography.Visual 
{
    static class ViewCreator
    {
        public static View3D CreateView3D(Document doc, List<Element> sourceElements, bool needTransaction = true)
        {
            // Null and deleted elements are dropped first, so later Category and Id reads only
            // touch live elements.
            sourceElements = sourceElements.Where(x => x?.IsValidObject == true).ToList();
            Transaction tr = new Transaction(doc);
            
            if (needTransaction) tr.Start("Create 3D view for rays");

            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(ViewFamilyType));

            IEnumerable<ViewFamilyType> types = collector.Cast<ViewFamilyType>();
            // The first view family type of the three-dimensional family that the collector yields
            // is the one used.
            ViewFamilyType typeOrtho3D = types.FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);

            View3D view3D = View3D.CreateIsometric(doc, typeOrtho3D.Id);

            try
            {
                if (view3D.CanModifyDetailLevel()) view3D.DetailLevel = ViewDetailLevel.Fine;
            }
            catch { }

            view3D.IsSectionBoxActive = false;
            view3D.CropBoxActive = false;
            view3D.CropBoxVisible = false;
            view3D.ViewTemplateId = ElementId.InvalidElementId;

            foreach (ElementId id in view3D.GetFilters())
            {
                try { view3D.RemoveFilter(id); }
                catch { }
            }

            foreach (Element element in sourceElements)
                if (element.Category != null) view3D.SetCategoryHidden(element.Category.Id, false);

            List<BuiltInCategory> builtInCategories = new List<BuiltInCategory>()
            {
                BuiltInCategory.OST_TopographySurface
            };

            foreach (BuiltInCategory builtInCategory in builtInCategories)
            {
                try
                {
                    Category category = Category.GetCategory(doc, builtInCategory);
                    view3D.SetCategoryHidden(category.Id, false);
                }
                catch { }
            }

            view3D.UnhideElements(sourceElements.Select(x => x.Id).ToList());
            // Regenerate applies the visibility changes to the model before the view is handed
            // back.
            doc.Regenerate();
            
            if (needTransaction) tr.Commit();

            return view3D;
        }       
    }
}
