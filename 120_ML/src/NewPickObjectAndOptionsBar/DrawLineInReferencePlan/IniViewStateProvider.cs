/*
 * Prepares views for drawing lines. SetViews stores the document, the views and the category ids
 * to keep visible, then applies the setup to each view at once. It changes view settings, so it
 * must run inside an open transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ML.NewPickObjectAndOptionsBar.Common;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    using View = Autodesk.Revit.DB.View;

    public class IniViewStateProvider
    {
        private IList<View> _views;
        private Document _doc;
        private IList<ElementId> _labelClassesIds;

        public IniViewStateProvider()
        {
        }

        public void SetViews(Document doc, IList<View> views, IList<ElementId> lineCatIds)
        {
            _views = views;
            _doc = doc;
            _labelClassesIds = lineCatIds;
            Initialize();
        }
        #region Initialize

        /// <summary>
        /// For each view, the template is removed first, so the visibility changes that follow are
        /// made on the view itself.
        /// </summary>
        private void Initialize()
        {
            foreach (var view in _views)
            {
                UnsetViewTemplate(view);
                HideModelLines(view);
                ShowAllClasses(view);
            }
        }

        /// <summary>
        /// Only when the Lines category is hidden: shows it, then hides each subcategory that can
        /// be hidden. The listed ids are then unhidden, so in that case only the listed
        /// subcategories remain visible. When Lines is already visible, only the listed ids are
        /// touched.
        /// </summary>
        private void HideModelLines(View viewPlan)
        {
            var doc = _doc;
            var category = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
            if (viewPlan.GetCategoryHidden(category.Id))
            {
                // Show the category.
                viewPlan.SetCategoryHidden(category.Id, false);
                // Hide its subategories.
                foreach (var subcategory in category.SubCategories)
                {
                    var cat = (Autodesk.Revit.DB.Category) subcategory;
                    if (viewPlan.CanCategoryBeHidden(cat.Id))
                    {
                        viewPlan.SetCategoryHidden(cat.Id, true);
                    }
                }
            }

            foreach (var cat in _labelClassesIds)
            {
                if (viewPlan.CanCategoryBeHidden(cat))
                {
                    viewPlan.SetCategoryHidden(cat, false);
                }
            }
        }

        private void UnsetViewTemplate(View viewPlan)
        {
            viewPlan.ViewTemplateId = ElementId.InvalidElementId;
        }

        /// <summary>
        /// Unhides the Lines category wherever the view allows that category to be hidden or shown.
        /// </summary>
        private void ShowAllClasses(View viewPlan)
        {
            var doc = _doc;
            var lineCategory = doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);

            var isHidden = viewPlan.GetCategoryHidden(lineCategory.Id);
            var canHide = viewPlan.CanCategoryBeHidden(lineCategory.Id);
            if (canHide)
            {
                viewPlan.SetCategoryHidden(lineCategory.Id, false);
            }
        }

        /// <summary>
        /// Hides generic-model elements in the view that are not already hidden, have a category
        /// and lack the named tag. HideElements is called only when there is at least one element
        /// to hide.
        /// </summary>
        private void HideNonCrossAxisElements(View viewPlan)
        {
            var elementsToHideCollector = new FilteredElementCollector(_doc, viewPlan.Id)
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .Where(e => e.HasTagWithName("Cross-Axis Line") == false)
                .Where(e => e.IsHidden(viewPlan) == false && e.Category != null)
                .Select(e=>e.Id)
                .ToList();

            bool hasElementsToHide = elementsToHideCollector.Count > 0;
            if (hasElementsToHide)
            {
                viewPlan.HideElements(elementsToHideCollector);
            }
        }
        #endregion
    }
}
