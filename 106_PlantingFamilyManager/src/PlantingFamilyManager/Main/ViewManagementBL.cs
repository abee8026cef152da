/*
 * Creates and maintains three temporary preview views in a Revit document: an isometric 3D view
 * for families, a second isometric 3D view for groups, and a floor plan. It also manages the
 * family instances placed in them for previewing. ConfigurePreviewViews reuses views found by
 * their configured names or creates and strips them, then hands back their ids with empty tracking
 * dictionaries. Callers pass those dictionaries into UpdatePreviewElements, which deletes a view's
 * previous instances, places new ones through FamilesBL and hides them in the other view. Detail
 * level and display style are changed either on the family 3D/plan pair or on the groups view
 * alone. DeletePreviewElements and DeleteTempViews remove everything and swallow per-item
 * failures. The public methods start their own Transactions, so none of them can be called while
 * another transaction is open on the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities;
using PluginLib.Extensions; // GetAllElements, which 047 holds

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Holds no per-document state beyond the category list. Everything else travels through the
    /// Document, EnvTempViews and the dictionaries built by ConfigurePreviewViews.
    /// </summary>
    public static class ViewManagementBL
    {

        /// <summary>
        /// These categories are hidden last in Configure2dPreviewView, as a temporary hide that is
        /// then made permanent. This happens after every existing element has already been hidden
        /// one by one.
        /// </summary>
        private static readonly List<ElementId> _CategoriesToHideIDs = new List<ElementId>()
        {
            new ElementId(BuiltInCategory.OST_Views),
            new ElementId(BuiltInCategory.OST_Levels),
            new ElementId(BuiltInCategory.OST_Sections),
            new ElementId(BuiltInCategory.OST_Viewers),
            new ElementId(BuiltInCategory.OST_CLines),
            new ElementId(BuiltInCategory.OST_Dimensions),
            new ElementId(BuiltInCategory.OST_TextNotes)
        };

        /// <summary>
        /// Item1 holds the three view ids. Item2 and Item3 get the same keys, the family 3D view id
        /// and the groups 3D view id, each mapped to a new empty list. The plan view gets no entry
        /// in either dictionary.
        /// </summary>
        public static Tuple<EnvTempViews, Dictionary<ElementId, List<ElementId>>, Dictionary<ElementId, List<ElementId>>> ConfigurePreviewViews(Document doc)
        {
            // The names are the only lookup key, so any existing view with a matching name and
            // class is reused as it stands.
            string _3dViewName = PlantingFamilyManager.Handlers.ApplicationSettings.TempView3DName;
            string _2dViewName = PlantingFamilyManager.Handlers.ApplicationSettings.TempView2DName;
            string _3dViewGroupsName = PlantingFamilyManager.Handlers.ApplicationSettings.TempViewGroups3DName;


            //Create Temporary Views
            View view3d = null;
            View view2d = null;
            View view3D_groups = null;

            EnvTempViews tempViews;

            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Создание временных видов для размещения семейств");

                //Try find existed views for temporary
                view3d = new FilteredElementCollector(doc)
                    .OfClass(typeof(View3D))
                    .Cast<View3D>()
                    .FirstOrDefault(v => v.Name == _3dViewName);

                // The plan is looked up only among ViewPlan elements and the 3D views only among
                // View3D, so a name match in another view class does not count.
                view2d = new FilteredElementCollector(doc)
                    .OfClass(typeof(ViewPlan))
                    .Cast<ViewPlan>()
                    .FirstOrDefault(v => v.Name == _2dViewName);

                view3D_groups = new FilteredElementCollector(doc)
                    .OfClass(typeof(View3D))
                    .Cast<View3D>()
                    .FirstOrDefault(v => v.Name == _3dViewGroupsName);

                //If views not exisist then create new
                if (view3d == null || view2d == null || view3D_groups == null)
                {
                    // Create preview view
                    if (view3d == null)
                    {
                        // Uses the first ThreeDimensional view family type the collector returns.
                        view3d = View3D.CreateIsometric(doc,
                            new FilteredElementCollector(doc)
                            .OfClass(typeof(ViewFamilyType))
                            .Cast<ViewFamilyType>()
                            .FirstOrDefault(v => v.ViewFamily == ViewFamily.ThreeDimensional)?.Id);

                        view3d.Name = _3dViewName;

                        // Setting this parameter to 0 hides the crop region boundary in the
                        // preview.
                        view3d.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE)
                            .Set(0);

                        view3d.get_Parameter(BuiltInParameter.VIEW_FILTERS)
                            .Set(ElementId.InvalidElementId);

                        view3d.DisplayStyle = DisplayStyle.Realistic;

                        // Shows both parts and their original elements, so instances built from
                        // parts still appear.
                        view3d.PartsVisibility = PartsVisibility.ShowPartsAndOriginal; 
                    }

                    if (view3D_groups == null)
                    {
                        // Gets exactly the same settings as the family 3D view, so the two 3D
                        // previews start out identical.
                        view3D_groups = View3D.CreateIsometric(doc,
                            new FilteredElementCollector(doc)
                            .OfClass(typeof(ViewFamilyType))
                            .Cast<ViewFamilyType>()
                            .FirstOrDefault(v => v.ViewFamily == ViewFamily.ThreeDimensional)?.Id);

                        view3D_groups.Name = _3dViewGroupsName;

                        view3D_groups.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE)
                            .Set(0);

                        view3D_groups.get_Parameter(BuiltInParameter.VIEW_FILTERS)
                            .Set(ElementId.InvalidElementId);

                        view3D_groups.DisplayStyle = DisplayStyle.Realistic;

                        view3D_groups.PartsVisibility = PartsVisibility.ShowPartsAndOriginal;
                    }



                    // Create plan view
                    if (view2d == null)
                    {

                        // The new plan is hosted on the lowest level by elevation.
                        var lower_level = new FilteredElementCollector(doc)
                            .OfClass(typeof(Level))
                            .Cast<Level>()
                            .OrderBy(l => l.Elevation)
                            .FirstOrDefault();


                        ViewFamilyType floorType = new FilteredElementCollector(doc)
                            .OfClass(typeof(ViewFamilyType))
                            .Cast<ViewFamilyType>()
                            .FirstOrDefault(vt => vt.ViewFamily == ViewFamily.FloorPlan);

                        // Uses the first FloorPlan view family type found for the new plan.
                        ViewPlan viewPlan = ViewPlan.Create(doc, floorType.Id, lower_level.Id);
                        view2d = viewPlan;

                        viewPlan.Name = _2dViewName;

                        viewPlan.get_Parameter(BuiltInParameter.VIEW_FILTERS)
                            .Set(ElementId.InvalidElementId);

                        // Plan preview view range with top offset 50
                        if (viewPlan is ViewPlan vP)
                        {
                            // Passes 50 as the top clip offset; Plan_view sets the other planes
                            // itself.
                            Plan_view(vP, 50);
                        }
                    }

                    // Configure settings for preview views

                    // General
                    Configure2dPreviewView(view3d);
                    // This runs for all three views, reused ones included, but only when at least
                    // one view had to be created. If all three were found by name, none of them is
                    // reconfigured.
                    Configure2dPreviewView(view3D_groups);
                    Configure2dPreviewView(view2d);
                }

                // Creation and configuration are committed together, so a failure before this
                // point leaves none of the new views in the document.
                transaction.Commit();
            }


            // Return object with views
            tempViews = new EnvTempViews
            {
                View3DFamilyId = view3d.Id,
                View2DFamilyId = view2d.Id,
                View3DGroupsId = view3D_groups.Id
            };

            // Both dictionaries start with identical keys and empty lists. UpdatePreviewElements
            // later reads one as the recorded symbols and one as the placed elements, depending on
            // what the caller passes.
            var symbolsPerView = new Dictionary<ElementId, List<ElementId>>();
            var symbolsPerViewReal = new Dictionary<ElementId, List<ElementId>>();

            // An entry is added only for a valid id, so callers must expect a key to be missing.
            if (tempViews.View3DFamilyId != ElementId.InvalidElementId)
            {
                symbolsPerView.Add(tempViews.View3DFamilyId, new List<ElementId>());
                symbolsPerViewReal.Add(tempViews.View3DFamilyId, new List<ElementId>());
            }

            if (tempViews.View3DGroupsId != ElementId.InvalidElementId)
            {
                symbolsPerView.Add(tempViews.View3DGroupsId, new List<ElementId>());
                symbolsPerViewReal.Add(tempViews.View3DGroupsId, new List<ElementId>());
            }

            // Return object with views
            var tupleReturn = Tuple.Create(tempViews, symbolsPerView, symbolsPerViewReal);
            return tupleReturn;
        }

        /// <summary>
        /// Applied to the 3D views as well as the plan. The order matters: the template, filters
        /// and categories are cleared first, then every element present at this moment is hidden,
        /// then the category list. Instances placed later by UpdatePreviewElements are not in the
        /// hidden-element list, which is why they stay visible.
        /// </summary>
        private static void Configure2dPreviewView(View view)
        {
            view.Scale = 100;

            // Hide categories, but not hide symbol elements
            Hide2dPreviewViewCategories(view);

            // Hide another elements
            var elemenstToHide = view
                .Document
                .GetAllElements()
                .Where(el => el.Category != null && el.CanBeHidden(view) && view.CanElementBeHidden(el.Id))
                .Select(el => el.Id)
                .Where(id => id.IntegerValue >= 0)
                .ToList();

            // Negative ids were filtered out above. HideElements is only attempted when AnyEx
            // reports elements, and a throw from the batch is swallowed, which leaves those
            // elements visible.
            if (elemenstToHide.AnyEx())
            {
                try
                {
                    view.HideElements(elemenstToHide);
                }
                catch { }
            }

            // Hiding of element categories is below, which can hide other elements (added family symbols)
            view.get_Parameter(BuiltInParameter.VIEWER_SUN_SETTINGS).Set(0);
            // Hides the fixed list only temporarily. The call on the next line then turns every
            // temporary hide or isolate into a permanent view setting, so it survives when the
            // tool closes.
            view.HideCategoriesTemporary(_CategoriesToHideIDs);

            view.ConvertTemporaryHideIsolateToPermanent();


        }

        /// <summary>
        /// Does nothing for a null view. Hides every category the view allows hiding, except
        /// Internal ones.
        /// </summary>
        private static void Hide2dPreviewViewCategories(View view)
        {
            if (view == null)
                return;

            // Detaches any view template so that the view's own category and filter settings below
            // take effect instead of the template's.
            if (!view.ViewTemplateId.Equals(ElementId.InvalidElementId))
            {
                view.ViewTemplateId = ElementId.InvalidElementId;
            }

            // ToList copies the filter ids first, so the view's filter collection is not changed
            // while it is being enumerated.
            view.GetFilters().ToList().ForEach(view.RemoveFilter);

            // A single throw stops the ForEach. Categories hidden before it stay hidden and the
            // rest keep their state.
            try
            {
                view.Document.Settings.Categories.Cast<Category>()
                    .Where(category => view.CanCategoryBeHidden(category.Id) && category.CategoryType != CategoryType.Internal)
                    .ToList()
                    .ForEach(category => view.SetCategoryHidden(category.Id, true));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Offsets are in Revit internal units. With depth 50 from ConfigurePreviewViews, the top
        /// clip sits 50 above its reference level and the view depth and bottom planes sit 50 below
        /// it. Any exception is swallowed, leaving the plan with its previous range.
        /// </summary>
        private static void Plan_view(ViewPlan plan, int depth)
        {
            try
            {
                PlanViewRange range = plan.GetViewRange();

                range.SetOffset(PlanViewPlane.CutPlane, 100d);

                range.SetOffset(PlanViewPlane.TopClipPlane, depth);

                range.SetOffset(PlanViewPlane.ViewDepthPlane, -50d);
                
                range.SetOffset(PlanViewPlane.BottomClipPlane, -50d);

                plan.SetViewRange(range);
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Reads but never writes either dictionary, so the caller must store the returned ids and
        /// the new symbol list itself. Comparison works on sets: old [A,B] against new [B,A,A]
        /// counts as unchanged and returns the stored elements. Otherwise the old elements are
        /// deleted and new ones placed.
        /// </summary>
        public static List<ElementId> UpdatePreviewElements(
            Document doc,
            ElementId targetViewId,
            ElementId otherViewId,
            Dictionary<ElementId, List<ElementId>> allPreviewElements,
            Dictionary<ElementId, List<ElementId>> allPreviewSymbols,
            List<ElementId> newSymbolIds)
        {
            List<ElementId> resultIds;

            var symbolIds = allPreviewSymbols.ContainsKey(targetViewId)
                    ? allPreviewSymbols[targetViewId]
                    : new List<ElementId>();

            // A null list is treated as empty. If the stored symbols are also empty, nothing is
            // deleted or placed.
            var newIds = newSymbolIds ?? new List<ElementId>();

            var symbolSet = new HashSet<ElementId>(symbolIds);
            var newSet = new HashSet<ElementId>(newIds);

            // Если состав не изменился — не пересоздаём
            if (symbolSet.SetEquals(newSet))
            {
                // With the same symbol set, the existing instances are returned as they are, and
                // no transaction is opened.
                resultIds = allPreviewElements.ContainsKey(targetViewId)
                    ? allPreviewElements[targetViewId]
                    : new List<ElementId>();
            }
            else
            {
                // Удаляем старые элементы на целевом виде
                var elementIds = allPreviewElements.ContainsKey(targetViewId)
                    ? allPreviewElements[targetViewId]
                    : new List<ElementId>();

                if (elementIds.AnyEx())
                {
                    using (var transaction = new Transaction(doc, "Обновление превью-элементов"))
                    {
                        transaction.Start();
                        // Deletes the stored list itself. That list still holds these now-deleted
                        // ids until the caller replaces it with the returned result.
                        doc.Delete(allPreviewElements[targetViewId]);
                        transaction.Commit();
                    }
                }

                var result = new List<ElementId>();

                if (!newIds.AnyEx())
                {
                    resultIds = result;
                }
                else
                {
                    using (var transaction = new Transaction(doc, "Обновление превью-элементов"))
                    {
                        transaction.Start();

                        // Instances are laid out in a row along X, 5 units apart, starting at
                        // FamilesBL.GetFarPoint. Index 0 goes at the start point and index 2 at
                        // start plus (10,0,0). Duplicate ids each get their own instance.
                        var xpoint = FamilesBL.GetFarPoint(doc);
                        var offsetStep = new XYZ(5, 0, 0);

                        int index = 0;
                        foreach (var it in newSymbolIds)
                        {
                            var placePoint = xpoint + offsetStep * index;

                            var seId = FamilesBL.CreateLevelBasedFamily(doc, it, placePoint);

                            // A null id from placement is skipped, but index still advances, which
                            // leaves a gap in the row.
                            if (seId != null)
                                result.Add(seId);

                            index++;
                        }

                        transaction.Commit();
                    }

                    // Скрываем созданные на другом виде
                    if (result.AnyEx())
                    {
                        // If otherViewId does not resolve to a View, the new instances stay
                        // visible in both views.
                        var otherElement = doc.GetElement(otherViewId);

                        if (otherElement is View otherView)
                        {
                            // Hiding uses its own transaction after placement has been committed,
                            // so a failure here does not undo the placed instances.
                            using (var transaction = new Transaction(doc, "Обновление превью-элементов"))
                            {
                                transaction.Start();
                                otherView.HideElements(result);
                                transaction.Commit();
                            }
                        }
                    }

                    resultIds = result;
                }
            }
            return resultIds;
        }

        /// <summary>
        /// Always deletes the stored elements for the target view and places new ones, with no
        /// comparison. Each key is a symbol id and each XYZ is one placement point. For example,
        /// {A:[p1,p2], B:[p3]} yields up to three instances. The dictionaries are not updated here.
        /// </summary>
        public static List<ElementId> UpdatePreviewElements(
            Document doc,
            ElementId targetViewId,
            ElementId otherViewId,
            Dictionary<ElementId, List<ElementId>> allPreviewElements,
            Dictionary<ElementId, List<XYZ>> newDenseSymbols)
        {
            var result = allPreviewElements.ContainsKey(targetViewId)
                ? allPreviewElements[targetViewId]
                : new List<ElementId>();

            if (result.AnyEx())
            {
                using (var transaction = new Transaction(doc, "Обновление превью-элементов"))
                {
                    transaction.Start();
                    doc.Delete(allPreviewElements[targetViewId]);
                    transaction.Commit();
                }
            }

            result = new List<ElementId>();

            // With no symbols requested, the old instances are gone and an empty list comes back.
            if (!newDenseSymbols.Any())
                return result;

            using (var transaction = new Transaction(doc, "Обновление превью-элементов"))
            {
                transaction.Start();

                // Ставим новые элементы
                foreach (var keyValue in newDenseSymbols)
                {
                    foreach (var point in keyValue.Value)
                    {
                        // Placement is at the supplied point, not in a row as in the other
                        // overload.
                        var seId = FamilesBL.CreateLevelBasedFamily(doc, keyValue.Key, point);

                        if (seId != null)
                            result.Add(seId);
                    }
                }

                transaction.Commit();
            }

            // Скрываем созданные на другом виде
            if (result.AnyEx())
            {
                // Same rule as the other overload: the instances are hidden in the other view only
                // when its id resolves to a View.
                var otherElement = doc.GetElement(otherViewId);

                if (otherElement is View otherView)
                {
                    using (var transaction = new Transaction(doc, "Обновление превью-элементов"))
                    {
                        transaction.Start();
                        otherView.HideElements(result);
                        transaction.Commit();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes every list in one transaction. A throw for one list is ignored, so the remaining
        /// lists are still deleted. The dictionary itself is left unchanged.
        /// </summary>
        public static void DeletePreviewElements(Document doc, Dictionary<ElementId, List<ElementId>> allPreviewElements)
        {
            // Remove preview symbol
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Удаление превью-элементов");

                foreach (var dict in allPreviewElements)
                {
                    try
                    {
                        doc.Delete(dict.Value);
                    }
                    catch (Exception)
                    {
                        //ignored
                    }
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// One Delete call for the whole list. A throw is swallowed and the transaction is still
        /// committed.
        /// </summary>
        public static void DeletePreviewElements(Document doc, List<ElementId> allPreviewElements)
        {
            // Remove preview symbol
            using (var transaction = new Transaction(doc))
            {
                transaction.Start("Удаление превью-элементов");

                try
                {
                    doc.Delete(allPreviewElements);
                }
                catch (Exception)
                {
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// With forGroups set, only the groups 3D view changes. Otherwise both the family 3D view
        /// and the plan change, and only if both ids resolve to views; if either is missing,
        /// neither is changed.
        /// </summary>
        public static void UpdateViewDetailLevel(Document doc, Views.PlantingFamilyManagerView.ViewEntities.EnvViewDetailLevel selectedDetailLevel, EnvTempViews tempViews, bool forGroups)
        {
            if(!forGroups)
            {
                // Get temp views
                var view3d = doc.GetElement(tempViews.View3DFamilyId) as View;
                var view2d = doc.GetElement(tempViews.View2DFamilyId) as View;

                if (view3d != null && view2d != null)
                {
                    // Set detail level
                    using (var transaction = new Transaction(doc))
                    {
                        transaction.Start("Обновление вида отображения");

                        view3d.DetailLevel = selectedDetailLevel.SystemName;
                        view2d.DetailLevel = selectedDetailLevel.SystemName;

                        transaction.Commit();
                    }
                }
            }
            else
            {
                // Get temp views
                var view3d_groups = doc.GetElement(tempViews.View3DGroupsId) as View;

                if (view3d_groups != null)
                {
                    // Set detail level
                    using (var transaction = new Transaction(doc))
                    {
                        transaction.Start("Обновление вида отображения");

                        view3d_groups.DetailLevel = selectedDetailLevel.SystemName;
                        
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same view selection and missing-view rule as UpdateViewDetailLevel, applied
        /// to DisplayStyle.
        /// </summary>
        public static void UpdateViewDisplayStyle(Document doc, Views.PlantingFamilyManagerView.ViewEntities.EnvViewDisplayStyle selectedDisplayStyle, EnvTempViews tempViews, bool forGroups)
        {
            if(!forGroups)
            {
                // Get temp views
                var view3d = doc.GetElement(tempViews.View3DFamilyId) as View;
                var view2d = doc.GetElement(tempViews.View2DFamilyId) as View;

                if (view3d != null && view2d != null)
                {
                    // Set display style
                    using (var transaction = new Transaction(doc))
                    {
                        transaction.Start("Обновление вида отображения");

                        view3d.DisplayStyle = selectedDisplayStyle.SystemName;
                        view2d.DisplayStyle = selectedDisplayStyle.SystemName;

                        transaction.Commit();
                    }
                }
            }
            else
            {
                // Get temp views
                var view3d_groups= doc.GetElement(tempViews.View3DGroupsId) as View;

                if (view3d_groups != null)
                {
                    // Set display style
                    using (var transaction = new Transaction(doc))
                    {
                        transaction.Start("Обновление вида отображения");

                        view3d_groups.DisplayStyle = selectedDisplayStyle.SystemName;
                        
                        transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Each view is deleted inside its own try, so a missing or undeletable view does not stop
        /// the other deletions. All three deletions share one committed transaction.
        /// </summary>
        public static void DeleteTempViews(Document doc, EnvTempViews tempViews)
        {
            using (var tran = new Transaction(doc))
            {
                tran.Start("Удаление временных видов");

                try
                {
                    doc.Delete(tempViews.View3DFamilyId);
                }
                catch (Exception)
                {
                }
                try
                {
                    doc.Delete(tempViews.View3DGroupsId);
                }
                catch (Exception)
                {
                }
                try
                {
                    doc.Delete(tempViews.View2DFamilyId);
                }
                catch (Exception)
                {
                    // ignored
                }

                tran.Commit();
            }
        }
    }
}
