/*
 * Changes Revit view settings so that content shows fully: it detaches view templates, removes
 * view filters and unhides categories, raises a plan's cut plane to a given elevation, hides
 * topography triangulation lines and makes hidden worksets visible. The public methods share no
 * state; each acts only on the view passed in or, for TurnOnMassCategory, on every view open in
 * the UI. All of them modify views, so callers need an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InsertCivilData.Entities.InterfaceManagerNS
{
    internal class InterfaceManager : IInterfaceManager
    {

        public InterfaceManager()
        {
        }

        /// <summary>
        /// For each open view the template is cleared and filters removed before the Mass category
        /// and its subcategories are unhidden, so those settings no longer override the visibility
        /// set here.
        /// </summary>
        public void TurnOnMassCategory(UIDocument uiDoc)
        {
            IList<View> views = GetActiveViews(uiDoc);
            IList<ElementId> massCategories = CollectMassCategories(uiDoc);
            foreach (View view in views)
            {
                ResetTemplate(view);
                RemoveAllFilters(view);
                foreach (ElementId categoryId in massCategories)
                {
                    TurnOnCategoryOnViewById(view, categoryId);
                }
            }
        }
        /// <summary>
        /// Collects every top-level category of the document plus their direct subcategories;
        /// deeper levels are not walked.
        /// </summary>
        public void TurnOnAllCategories(View view)
        {
            List<Category> categories =
                view.Document.Settings.Categories.Cast<Category>().ToList();
            List<ElementId> commonIds = categories
                .Select(s => s.Id)
                .ToList();
            List<ElementId> subCatIds = categories
                .SelectMany(s => s.SubCategories
                .Cast<Category>()
                .Select(x => x.Id))
                .ToList();
            List<ElementId> categoryIds = commonIds.Concat(subCatIds).ToList();
            ResetTemplate(view);
            RemoveAllFilters(view);
            // Categories that cannot be hidden in this view are skipped by
            // TurnOnCategoryOnViewById instead of raising an error.
            foreach (ElementId categoryId in categoryIds)
            {
                TurnOnCategoryOnViewById(view, categoryId);
            }
        }

        public void SetUnlimitedViewRangeOnHeight(
        ViewPlan viewPlan, double maxElevation)
        {
            PlanViewRange viewRange = viewPlan.GetViewRange();
            ElementId primaryLevelId = viewRange.GetLevelId(
                PlanViewPlane.CutPlane);
            Level level = viewPlan.Document.GetElement(primaryLevelId) as Level;
            // The cut plane offset is measured from its level, so subtracting the level's
            // elevation puts the cut at maxElevation; for example a level at 10 and maxElevation
            // 35 give an offset of 25.
            double cutPlaneOffset = maxElevation - level?.ProjectElevation ?? 0;
            viewRange.SetOffset(
                PlanViewPlane.CutPlane, cutPlaneOffset);
            // Every plane except the cut plane loses its level association by being set to
            // InvalidElementId.
            foreach (PlanViewPlane planeId in Enum.GetValues(typeof(PlanViewPlane))
                .Cast<PlanViewPlane>()
                .Where(x => !x.Equals(PlanViewPlane.CutPlane))
                .ToList())
            {
                viewRange.SetLevelId(planeId, ElementId.InvalidElementId);
            }
            viewPlan.SetViewRange(viewRange);
        }

        public void TurnOffTopoTriangulation(View view)
        {
            Category mainCategory = view.Document.Settings.Categories.get_Item(
                BuiltInCategory.OST_TopographyTriangulation);
            // Returns unchanged when the triangulation category cannot be hidden or is already
            // hidden in the view, or when the lines subcategory is absent or cannot be hidden.
            if (!view.CanCategoryBeHidden(mainCategory.Id))
            {
                return;
            }
            if (!mainCategory.get_Visible(view))
            {
                return;
            }
            Category cat = mainCategory.SubCategories.Cast<Category>()
                .FirstOrDefault(
                x => x.Id.Equals(new ElementId(
                    BuiltInCategory.OST_TopographyTriangulationLines)));
            if (cat == null)
            {
                return;
            }
            if (!view.CanCategoryBeHidden(cat.Id))
            {
                return;
            }
            view.SetCategoryHidden(cat.Id, true);
        }

        public void MakeVisibleAllWorksets(View view)
        {
            FilteredWorksetCollector collector =
                new FilteredWorksetCollector(view.Document);
            ICollection<WorksetId> worksetIds = collector.ToWorksetIds();
            foreach (WorksetId worksetId in worksetIds)
            {
                // Only hidden worksets are changed; visible ones are skipped.
                bool isVisible = view.IsWorksetVisible(worksetId);
                if (isVisible)
                {
                    continue;
                }
                view.SetWorksetVisibility(worksetId,
                    WorksetVisibility.Visible);
            }
        }
        private IList<ElementId> CollectMassCategories(UIDocument uiDocument)
        {
            Category massCategory = uiDocument.Document.Settings.Categories.get_Item(
                BuiltInCategory.OST_Mass);
            List<ElementId> subCatIds = massCategory.SubCategories.Cast<Category>()
                .Select(s => s.Id)
                .ToList();
            return new List<ElementId> { massCategory.Id }.Concat(subCatIds).ToList();
        }
        private void ResetTemplate(View view)
        {
            view.ViewTemplateId = ElementId.InvalidElementId;
        }

        private void TurnOnCategoryOnViewById(View view, ElementId catId)
        {
            if (!view.CanCategoryBeHidden(catId))
            {
                return;
            }
            view.SetCategoryHidden(catId, false);
        }
        /// <summary>
        /// The element behind each open UI view is cast to View, so the result follows the order of
        /// GetOpenUIViews.
        /// </summary>
        private IList<View> GetActiveViews(UIDocument uiDoc)
        {
            return uiDoc.GetOpenUIViews()
                .Select(s => s.ViewId)
                .Select(uiDoc.Document.GetElement)
                .Cast<View>()
                .ToList();
        }
        private void RemoveAllFilters(View view)
        {
            foreach (ElementId filterId in view.GetFilters())
            {
                view.RemoveFilter(filterId);
            }
        }
    }
}
