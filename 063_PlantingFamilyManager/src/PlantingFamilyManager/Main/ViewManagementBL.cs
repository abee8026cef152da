/*
 * Sets up three named preview views in a Revit document and manages the temporary preview
 * instances placed in them. ConfigurePreviewViews(Document) finds or creates the 3D family view,
 * the 3D groups view and the floor plan, and strips each one to a blank canvas. It returns their
 * ids together with per-view dictionaries that the UpdatePreviewElements overloads read. Those
 * overloads place instances through FamilesBL in a target view, hide them in a second view, and
 * return the new ids without writing them back. Detail level, display style and the delete methods
 * then act on the ids held in EnvTempViews.
 */
using Autodesk.Revit.DB;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities;
using PlantingFamilyManager.Handlers;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlantingFamilyManager.Main
{
    public static class ViewManagementBL
    {
        /// <summary>
        /// Categories hidden in every preview view at setup: views, levels, sections, viewers,
        /// CLines, dimensions and text notes.
        /// </summary>
        private static readonly List<ElementId> atp = new List<ElementId>() 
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
        /// Reuses existing views matched by exact name and creates only the missing ones, all in
        /// one transaction. Item1 holds the three view ids. Item2 and Item3 map each 3D view id to
        /// empty lists of placed instance ids and symbol ids. The plan view gets no dictionary
        /// entry.
        /// </summary>
        public static Tuple<EnvTempViews, Dictionary<ElementId, List<ElementId>>, Dictionary<ElementId, List<ElementId>>> ConfigurePreviewViews(Document doc)
        {
            string atq = ApplicationSettings.TempView3DName;
            string ats = ApplicationSettings.TempView2DName;
            string att = ApplicationSettings.TempViewGroups3DName;

            View view3d = null;
            View view2d = null;
            View viewGroups3d = null;

            using (var tr = new Transaction(doc))
            {
                tr.Start(Cmd.key0012());

                // A view of the right class but with another name is ignored, so renaming a
                // preview view makes the next call create a fresh one.
                view3d = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(p => p.Name == atq);
                view2d = new FilteredElementCollector(doc).OfClass(typeof(ViewPlan)).Cast<ViewPlan>().FirstOrDefault(p => p.Name == ats);
                viewGroups3d = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().FirstOrDefault(p => p.Name == att);

                if (view3d == null || view2d == null || viewGroups3d == null)
                {
                    if (view3d == null)
                    {
                        view3d = View3D.CreateIsometric(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(p => p.ViewFamily == ViewFamily.ThreeDimensional)?.Id);
                        view3d.Name = atq;
                        view3d.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME).Set(0);
                        // InvalidElementId leaves the view with no phase filter.
                        view3d.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER).Set(ElementId.InvalidElementId);
                        view3d.DisplayStyle = DisplayStyle.RealisticWithEdges; //Realistic w/ edges
                        view3d.PartsVisibility = PartsVisibility.ShowPartsAndOriginal;
                    }

                    if (viewGroups3d == null)
                    {
                        // Gets the same settings as the family 3D view, so both 3D previews start
                        // out alike.
                        viewGroups3d = View3D.CreateIsometric(doc, new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(p => p.ViewFamily == ViewFamily.ThreeDimensional)?.Id);
                        viewGroups3d.Name = att;
                        viewGroups3d.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME).Set(0);
                        viewGroups3d.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER).Set(ElementId.InvalidElementId);
                        viewGroups3d.DisplayStyle = DisplayStyle.RealisticWithEdges; //Realistic w/ edges
                        viewGroups3d.PartsVisibility = PartsVisibility.ShowPartsAndOriginal;
                    }

                    if (view2d == null)
                    {
                        // The document must hold at least one Level and one floor-plan
                        // ViewFamilyType, since both results are dereferenced without a null
                        // check. The plan is placed on the level with the lowest elevation.
                        var firstLevel = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().OrderBy(p => p.Elevation).FirstOrDefault();
                        var floorPlanViewType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(p => p.ViewFamily == ViewFamily.FloorPlan);

                        view2d = ViewPlan.Create(doc, floorPlanViewType.Id, firstLevel.Id);
                        view2d.Name = ats;
                        view2d.get_Parameter(BuiltInParameter.VIEW_PHASE_FILTER).Set(ElementId.InvalidElementId);
                    }

                    // Runs whenever any of the three views was missing, so an existing plan also
                    // has its view range reset in that case. The 50 becomes the top clip offset.
                    if (view2d is ViewPlan viewPlan)
                    {
                        ConfigurePreviewViews(viewPlan, 50);
                    }
                }

                // Every call reapplies setup to all three views. The hide step takes every element
                // present at that moment, so any preview instances already placed would be hidden
                // too. This must therefore run before instances are placed.
                ConfigurePreviewViews(view3d);
                ConfigurePreviewViews(viewGroups3d);
                ConfigurePreviewViews(view2d);

                tr.Commit();
            }
            
            // The returned ids are what the update, delete, detail-level and display-style methods
            // later resolve through doc.GetElement.
            var result = new EnvTempViews()
            {
                View3DFamilyId = view3d.Id,
                View2DFamilyId = view2d.Id,
                View3DGroupsId = viewGroups3d.Id
            };

            var allPreviewElements = new Dictionary<ElementId, List<ElementId>>();
            var allPreviewSymbols = new Dictionary<ElementId, List<ElementId>>();

            if (result.View3DFamilyId != ElementId.InvalidElementId)
            {
                allPreviewElements.Add(result.View3DFamilyId, new List<ElementId>());
                allPreviewSymbols.Add(result.View3DFamilyId, new List<ElementId>());
            }

            if (result.View3DGroupsId != ElementId.InvalidElementId)
            {
                allPreviewElements.Add(result.View3DGroupsId, new List<ElementId>());
                allPreviewSymbols.Add(result.View3DGroupsId, new List<ElementId>());
            }

            return Tuple.Create(result, allPreviewElements, allPreviewSymbols);
        }

        private static void ConfigurePreviewViews(View viewToSetup)
        {
            viewToSetup.Scale = 100;

            // Runs before the hides so the view no longer has a template or filters when its own
            // visibility settings are changed.
            ConfigurePreviewsViewTemplate(viewToSetup);

            ElementId hideAnnotationCategoryGroupId = new ElementId(BuiltInCategory.OST_AnnotationCategories);

            // Passes the ids of elements that can be hidden in this view into HideElements. Any
            // exception is swallowed by the empty catch.
            var allCategoriesNotAnnotation = viewToSetup.Document.GetAllElements().Where(p => p.Category != null && p.Category.Id.IntegerValue != hideAnnotationCategoryGroupId.IntegerValue && p.CanBeHidden(viewToSetup))
                .Select(p => p.Id).ToList();

            // HideElements is called only with a non-empty list.
            if (allCategoriesNotAnnotation.Any())
            {
                try { viewToSetup.HideElements(allCategoriesNotAnnotation); }
                catch { }
            }

            viewToSetup.get_Parameter(BuiltInParameter.VIS_GRAPHICS_ANNOTATION).Set(0);

            // Categories in atp are hidden through a temporary hide and then made permanent, so
            // they stay hidden after the temporary hide/isolate mode ends.
            viewToSetup.HideCategoriesTemporary(atp);
            viewToSetup.ConvertTemporaryHideIsolateToPermanent();
        }

        /// <summary>
        /// Detaches any view template, removes all view filters, and un-hides each annotation
        /// category that allows visibility control in this view. A null view returns at once.
        /// </summary>
        private static void ConfigurePreviewsViewTemplate(View viewToSetup)
        {
            if (viewToSetup == null) { return; }

            if (!viewToSetup.ViewTemplateId.Equals(ElementId.InvalidElementId)) { viewToSetup.ViewTemplateId = ElementId.InvalidElementId; }

            // ToList snapshots the filter ids before RemoveFilter changes the view's filter set
            // during the loop.
            viewToSetup.GetFilters().ToList().ForEach(viewToSetup.RemoveFilter);

            // The catch wraps the whole chain, so one failing category stops the remaining ones
            // from being un-hidden.
            try { viewToSetup.Document.Settings.Categories.Cast<Category>().Where(p => p.CategoryType == CategoryType.Annotation).Where(p => p.get_AllowsVisibilityControl(viewToSetup)).ToList().ForEach(p => viewToSetup.SetCategoryHidden(p.Id, false)); } catch (Exception) { }
        }

        /// <summary>
        /// Offsets are in Revit internal units (feet) from the plan's level: cut plane 100, top
        /// clip topClipPlaneOffset, view depth and bottom clip -50. If SetViewRange rejects these
        /// values, the exception is swallowed and the previous range stays.
        /// </summary>
        private static void ConfigurePreviewViews(ViewPlan p, int topClipPlaneOffset)
        {
            try
            {
                var plan = p.GetViewRange();
                plan.SetOffset(PlanViewPlane.CutPlane, 100);
                plan.SetOffset(PlanViewPlane.TopClipPlane, topClipPlaneOffset);
                plan.SetOffset(PlanViewPlane.ViewDepthPlane, -50);
                plan.SetOffset(PlanViewPlane.BottomClipPlane, -50);
                p.SetViewRange(plan);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rebuilds the preview instances of targetViewId only when the set of symbol ids differs
        /// from the set recorded in allPreviewSymbols. Order and duplicates are ignored: an old
        /// list [A, B] and a new list [B, A, A] compare equal, and the stored instance ids are
        /// returned untouched. Neither dictionary is updated here, so the next comparison uses
        /// whatever the caller stores from this result.
        /// </summary>
        public static List<ElementId> UpdatePreviewElements(Document doc, ElementId targetViewId, ElementId otherViewId, Dictionary<ElementId, List<ElementId>> allPreviewElements, 
            Dictionary<ElementId, List<ElementId>> allPreviewSymbols, List<ElementId> newSymbolIds)
        {
            var oldSymbolIds = allPreviewSymbols.ContainsKey(targetViewId) ? allPreviewSymbols[targetViewId] : new List<ElementId>();

            // A null list is treated as empty, which deletes the old instances and returns an
            // empty list.
            newSymbolIds = newSymbolIds ?? new List<ElementId>();

            var oldIdsSet = new HashSet<ElementId>(oldSymbolIds);
            var newIdsSet = new HashSet<ElementId>(newSymbolIds);

            if (oldIdsSet.SetEquals(newIdsSet)) { return allPreviewElements.ContainsKey(targetViewId) ? allPreviewElements[targetViewId] : new List<ElementId>(); }

            var oldIds = allPreviewElements.ContainsKey(targetViewId) ? allPreviewElements[targetViewId] : new List<ElementId>();
            // Deletion, placement and hiding run in three separately committed transactions, so a
            // failure during placement leaves the old instances already deleted.
            if (oldIds.Any())
            {
                using (var tr = new Transaction(doc, Cmd.key0013()))
                {
                    tr.Start();
                    doc.Delete(allPreviewElements[targetViewId]);
                    tr.Commit();
                }
            }

            var newIds = new List<ElementId>();

            if (!newSymbolIds.Any()) { return newIds; }

            using (var tr = new Transaction(doc, Cmd.key0014()))
            {
                tr.Start();

                // Instances are lined up along X from the point FamilesBL.GetFarPoint returns, 5
                // units apart. For example, the third symbol (step 2) goes at firstLocation + (10,
                // 0, 0).
                var firstLocation = FamilesBL.GetFarPoint(doc);
                var stepSize = new XYZ(5, 0, 0);

                int step = 0;
                foreach (var symbolId in newSymbolIds)
                {
                    var newLocation = firstLocation + stepSize * step;
                    var id = FamilesBL.CreateLevelBasedFamily(doc, symbolId, newLocation);

                    // step still advances when placement returns null, so a failed symbol leaves a
                    // gap in the row rather than shifting the later ones.
                    if (id != null) { newIds.Add(id); }

                    step++;
                }

                tr.Commit();
            }

            if (newIds.Any())
            {
                // Hiding the new instances in otherViewId keeps them visible only in the target
                // view. If that id does not resolve to a View, this step is skipped.
                if (doc.GetElement(otherViewId) is View otherView)
                {
                    using (var tr = new Transaction(doc, Cmd.key0015()))
                    {
                        tr.Start();
                        otherView.HideElements(newIds);
                        tr.Commit();
                    }
                }
            }

            return newIds;
        }

        /// <summary>
        /// Same delete-place-hide sequence as the overload above, but with no set comparison: the
        /// old instances are always deleted. Each symbol key is placed once at every XYZ in its
        /// list, so {A: [p1, p2], B: [p3]} yields three instances. An empty map returns an empty
        /// list after the deletion.
        /// </summary>
        public static List<ElementId> UpdatePreviewElements(Document doc, ElementId targetViewId, ElementId otherViewId, Dictionary<ElementId, List<ElementId>> allPreviewElements, Dictionary<ElementId, List<XYZ>> newDenseSymbols)
        {
            var oldIds = allPreviewElements.ContainsKey(targetViewId) ? allPreviewElements[targetViewId] : new List<ElementId>();
            if (oldIds.Any())
            {
                using (var tr = new Transaction(doc, Cmd.key0013()))
                {
                    tr.Start();
                    doc.Delete(allPreviewElements[targetViewId]);
                    tr.Commit();
                }
            }

            var newIds = new List<ElementId>();

            if (!newDenseSymbols.Any()) { return newIds; }

            using (var tr = new Transaction(doc, Cmd.key0014()))
            {
                tr.Start();

                foreach (var symbol in newDenseSymbols)
                {
                    foreach (var location in symbol.Value)
                    {
                        var id = FamilesBL.CreateLevelBasedFamily(doc, symbol.Key, location);

                        if (id != null) { newIds.Add(id); }
                    }
                }

                tr.Commit();
            }

            if (newIds.Any())
            {
                if (doc.GetElement(otherViewId) is View otherView)
                {
                    using (var tr = new Transaction(doc, Cmd.key0015()))
                    {
                        tr.Start();
                        otherView.HideElements(newIds);
                        tr.Commit();
                    }
                }
            }

            return newIds;
        }

        /// <summary>
        /// Deletes every view's instance list in one transaction. Each list has its own try, so a
        /// failure in one list does not stop the others. The dictionary itself is left unchanged
        /// and still holds the deleted ids.
        /// </summary>
        public static void DeletePreviewElements(Document doc, Dictionary<ElementId, List<ElementId>> allPreviewElements)
        {
            using (var tr = new Transaction(doc))
            {
                tr.Start(Cmd.key0016());
                foreach (var previousId in allPreviewElements)
                {
                    try { doc.Delete(previousId.Value); }
                    catch (Exception) { }
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// The whole list goes to a single Delete call. Any exception is ignored and the
        /// transaction still commits.
        /// </summary>
        public static void DeletePreviewElements(Document doc, List<ElementId> allPreviewElements)
        {
            using (var tr = new Transaction(doc))
            {
                tr.Start(Cmd.key0016());
                try { doc.Delete(allPreviewElements); }
                catch (Exception) { }
                tr.Commit();
            }
        }

        /// <summary>
        /// With forGroups false, both family views change together, and only if both ids resolve to
        /// View elements. With forGroups true, only the groups view changes. SystemName is assigned
        /// directly as the detail level.
        /// </summary>
        public static void UpdateViewDetailLevel(Document doc, EnvViewDetailLevel selectedDetailLevel, EnvTempViews tempViews, bool forGroups)
        {
            if (!forGroups)
            {
                if (doc.GetElement(tempViews.View3DFamilyId) is View view3d && doc.GetElement(tempViews.View2DFamilyId) is View view2d)
                {
                    using (var tr = new Transaction(doc))
                    {
                        tr.Start(Cmd.key0017());
                        view3d.DetailLevel = selectedDetailLevel.SystemName;
                        view2d.DetailLevel = selectedDetailLevel.SystemName;
                        tr.Commit();
                    }
                }
            }
            else
            {
                if (doc.GetElement(tempViews.View3DGroupsId) is View view3dGroups)
                {
                    using (var tr = new Transaction(doc))
                    {
                        tr.Start(Cmd.key0017());
                        view3dGroups.DetailLevel = selectedDetailLevel.SystemName;
                        tr.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors UpdateViewDetailLevel for display style: with forGroups false, both family views
        /// change or neither does; with forGroups true, only the groups view changes.
        /// </summary>
        public static void UpdateViewDisplayStyle(Document doc, EnvViewDisplayStyle selectedDisplayStyle, EnvTempViews tempViews, bool forGroups)
        {
            if (!forGroups)
            {
                if (doc.GetElement(tempViews.View3DFamilyId) is View view3d && doc.GetElement(tempViews.View2DFamilyId) is View view2d)
                {
                    using (var tr = new Transaction(doc))
                    {
                        tr.Start(Cmd.key0018());
                        view3d.DisplayStyle = selectedDisplayStyle.SystemName;
                        view2d.DisplayStyle = selectedDisplayStyle.SystemName;
                        tr.Commit();
                    }
                }
            }
            else
            {
                if (doc.GetElement(tempViews.View3DGroupsId) is View view3dGroups)
                {
                    using (var tr = new Transaction(doc))
                    {
                        tr.Start(Cmd.key0018());
                        view3dGroups.DisplayStyle = selectedDisplayStyle.SystemName;
                        tr.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Each view is deleted in its own try, so a view already removed does not block deletion
        /// of the others. All three share one transaction. Preview instances are not deleted here.
        /// </summary>
        public static void DeleteTempViews(Document doc, EnvTempViews tempViews)
        {
            using (var tr = new Transaction(doc))
            {
                tr.Start(Cmd.key0019());

                try { doc.Delete(tempViews.View3DFamilyId); }
                catch (Exception) { }

                try { doc.Delete(tempViews.View3DGroupsId); }
                catch (Exception) { }

                try { doc.Delete(tempViews.View2DFamilyId); }
                catch (Exception) { }

                tr.Commit();
            }
        }
    }
}
