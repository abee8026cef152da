/*
 * Prepares every open view for topography editing. The topography, viewer and generic model
 * categories are unhidden. Every other category found in the open views is drawn in halftone. The
 * stored topography surface and toposolid get 60 percent surface transparency.
 * GetOverrideCategories collects the categories, and SetViewsTransparent applies all changes using
 * the document and UI document held in GlobalSettings.
 */
using ModifyTopographyEntities = ModifyTopography.Common.Entities.ModifyTopographyEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ModifyTopography.Common.Entities;
using ModifyTopography.Common.Settings;

namespace ModifyTopography.Visual 
{
    static class ViewChanger
    {
        public static void SetViewsTransparent()
        {
            List<Category> categories = GetOverrideCategories();

            List<View> views = GlobalSettings.UIdocument.GetOpenUIViews().Select(x => x.ViewId)
                .Select(x => GlobalSettings.Document.GetElement(x) as View).ToList();
            
            List<Category> showCategories = new List<Category>()
            {
                Category.GetCategory(GlobalSettings.Document, BuiltInCategory.OST_TopographySurface),
                Category.GetCategory(GlobalSettings.Document, BuiltInCategory.OST_Viewers),
                Category.GetCategory(GlobalSettings.Document, BuiltInCategory.OST_GenericModel)
            };

            // Unhiding runs over every open view before the override pass. A view or category that
            // rejects the change throws, and the exception is dropped so the loop moves on.
            foreach (View view in views) 
            {
                foreach (Category category in showCategories) 
                {
                    try 
                    {
                        view.SetCategoryHidden(category.Id, false);
                    }
                    catch { }
                }
            }
            
            foreach (View view in views) 
            {
                if (!view.AreGraphicsOverridesAllowed())
                    continue;

                foreach (Category category in categories) 
                {
                    // A fresh settings object per category means any earlier override on that
                    // category in the view is replaced by halftone alone.
                    OverrideGraphicSettings overrideSettings = new OverrideGraphicSettings();
                    overrideSettings = overrideSettings.SetHalftone(true);

                    try 
                    {
                        view.SetCategoryOverrides(category.Id, overrideSettings);
                    }
                    catch { }
                }

                if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true) 
                    try
                    {
                        // The element's current overrides are read and only transparency is
                        // changed, so its other overrides survive. The value 60 lies in the 0 to
                        // 100 range that surface transparency accepts.
                        OverrideGraphicSettings originalOverride = view.GetElementOverrides(ModifyTopographyEntities.TopoContainer.TopographySurface.Id);
                        originalOverride.SetSurfaceTransparency(60);
                        view.SetElementOverrides(ModifyTopographyEntities.TopoContainer.TopographySurface.Id, originalOverride);
                    }
                    catch { }

                if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                    try 
                    {
                        OverrideGraphicSettings originalOverride = view.GetElementOverrides(ModifyTopographyEntities.TopoContainer.Toposolid.Id);
                        originalOverride.SetSurfaceTransparency(60);
                        view.SetElementOverrides(ModifyTopographyEntities.TopoContainer.Toposolid.Id, originalOverride);
                    }
                    catch { }
            }
        }

        public static List<Category> GetOverrideCategories() 
        {
            // Schedules and views that refuse graphic overrides are skipped, so only elements
            // visible in the remaining views feed the category list.
            List<View> views = GlobalSettings.UIdocument.GetOpenUIViews().Select(x => x.ViewId)
                .Select(x => GlobalSettings.Document.GetElement(x) as View)
                .Where(x => !(x is ViewSchedule)).Where(x => x.AreGraphicsOverridesAllowed()).ToList();

            List<Element> elements = new List<Element>();
            
            foreach (View view in views)
            {
                List<Element> _elements = new FilteredElementCollector(GlobalSettings.Document, view.Id).WhereElementIsNotElementType().ToList();
                elements.AddRange(_elements);
            }

            // Elements visible in several views are kept once by id. Those without a real category
            // are dropped before categories are taken.
            elements = elements.GroupBy(x => x.Id).Select(x => x.First()).ToList().Where(x => x.Category != null).
                Where(x => x.Category.Id != null).Where(x => !x.Category.Id.Equals(ElementId.InvalidElementId)).ToList();

            // Categories are again made unique by id. The one named Generic Models is left out, so
            // SetViewsTransparent unhides it but never halftones it.
            List<Category> categories = elements.Select(x => x.Category).GroupBy(x => x.Id).
                Select(x => x.First()).ToList().Where(x => !x.Name.Equals("Generic Models")).ToList();

            return categories;
        }
    }
}
