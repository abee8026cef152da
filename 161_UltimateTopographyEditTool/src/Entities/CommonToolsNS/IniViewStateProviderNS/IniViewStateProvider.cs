/*
 * Prepares a set of views for editing a topography element, then shows or hides categories and
 * single elements across all of them. SetViews must be called first: it stores the document, views
 * and line category ids that every other method reads, and then sets up each view in turn. For
 * each view it detaches the template, shows the line and contour categories, halftones the other
 * categories, and halftones each element of the topo category. These calls change view settings,
 * which Revit allows only inside an open transaction.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Autodesk.Revit.DB;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IniViewStateProviderNS
{
    internal class IniViewStateProvider : IIniViewStateProvider
    {
        public void SetViews(Document doc, IList<View> views, IList<ElementId> lineCatIds, ElementId topoElemCategoryId)
        {
            _views = views;

            _doc = doc;

            _lineCatIds = lineCatIds;

            // The topo category joins Lines and TopographyContours, so these are not halftoned as
            // whole categories. Topo elements are instead halftoned one by one in
            // SetHalfToneToTopoelementsCategory.
            _catIdsWithoutHalfTone = _baseCatIdsWithoutHalfTone.Append(topoElemCategoryId).ToList();

            SetIni(topoElemCategoryId);
        }

        public void UnhideCategoryOnEachView(BuiltInCategory builtInCategory)
        {
            foreach (var mainview in _views)
            {
                SetCategoryVisible(mainview, builtInCategory);
            }
        }

        public void UnhideElementOnEachView(ElementId elemeId) 
        {
            var elem = _doc.GetElement(elemeId);
            foreach (var mainview in _views)
            {
                UnhideElementOnView(mainview, elem);
            }
        }

        public void HideElementOnEachView(ElementId elemeId)
        {
            var elem = _doc.GetElement(elemeId);
            foreach (var mainview in _views)
            {
                HideElementOnView(mainview, elem);
            }
        }

        public void HideElementOnEachViewExcept (ElementId elemeId, View mainView) 
        {

            var elem = _doc.GetElement(elemeId);
            foreach (var mainview in _views)
            {
                // Views are matched by Id, so mainView does not need to be the same object as the
                // stored view.
                if (mainView.Id.Equals(mainview.Id))
                    continue;

                HideElementOnView(mainview, elem);
            }
        }

        /// <summary>
        /// Elements that cannot be hidden in this view are skipped, and so are elements that are
        /// already hidden. Skipping them keeps HideElements from being called for no change.
        /// </summary>
        private void HideElementOnView (View view, Element elem)
        {
            if (!elem.CanBeHidden(view))
                return;

            if (elem.IsHidden(view))
                return;

            view.HideElements(new List<ElementId>() {elem.Id});
        }

        private void UnhideElementOnView(View view, Element elem)
        {
            if (!elem.CanBeHidden(view))
                return;

            if (!elem.IsHidden(view))
                return;

            view.UnhideElements(new List<ElementId>() { elem.Id });
        }



        private void SetIni(ElementId topoElemCategoryId)
        {
            foreach (var view in _views)
            {
                // The template is cleared first so that the view's own visibility and override
                // settings can be changed by the steps below.
                RemoveTemplate(view);

                GetLineCatVisible(view);


                GetDirShapeCategoryVisible(view);

                SetHalftone(view);

                SetHalfToneToTopoelementsCategory(view, topoElemCategoryId);

            }
        }

        private void SetHalfToneToTopoelementsCategory (View view, ElementId topoElemCategoryId)
        {
            if (!view.AreGraphicsOverridesAllowed())
                return;

            // The collector is scoped to the view, so only the topo elements shown in this view
            // are halftoned. The cast assumes the id is a built-in category id.
            var elemIds = new FilteredElementCollector(_doc, view.Id).OfCategory((BuiltInCategory)topoElemCategoryId.Value)
                .Select(s => s.Id).ToList();


            foreach (var elemId in elemIds)
            {
                SetHalftoneToElementOnView(view, elemId);
            }

        }

        private void SetHalftoneToElementOnView (View view, ElementId elemId)
        {
            var settings = view.GetElementOverrides(elemId);


            // Only the halftone flag is added, and any other overrides already set on the element
            // are kept.
            var newSettings = settings.SetHalftone(true);

            view.SetElementOverrides(elemId, newSettings);
        }

        private void GetLineCatVisible(View view)
        {
            var cat = _doc.Settings.Categories[BuiltInCategory.OST_Lines];
            // A hidden Lines category is turned on with all the subcategories it allows hidden.
            // The loop below then shows only the ids in _lineCatIds. If Lines was already visible,
            // its subcategories are left as they are.
            if (view.GetCategoryHidden(cat.Id))
            {
                view.SetCategoryHidden(cat.Id, false);
                foreach (Category subCat in cat.SubCategories)
                {
                    if (view.CanCategoryBeHidden(subCat.Id))
                        view.SetCategoryHidden(subCat.Id, true);
                }
            }

            foreach (var catId in _lineCatIds)
            {
                if (view.CanCategoryBeHidden(catId))
                    view.SetCategoryHidden(catId, false);
            }

        }

        private void SetHalftone (View view) 
        {
            if (!view.AreGraphicsOverridesAllowed())
                return;

            foreach (Category cat in _doc.Settings.Categories)
            {
                var catId = cat.Id;
                // An exception on one category is caught so the loop goes on to the next category.
                if (!this._catIdsWithoutHalfTone.Contains(catId))
                    try
                    {
                        SetHalfToneToCategory(cat, view);
                    }
                    catch
                    {

                    }
            }
        }

        private void SetHalfToneToCategory(Category cat, View view)
        {
            // Categories in _lineCatIds are returned from before the recursion, so their
            // subcategories keep their look as well.
            if (_lineCatIds.Contains(cat.Id))
                return;

            var catOverrides = view.GetCategoryOverrides(cat.Id);

            catOverrides = catOverrides.SetHalftone(true);

            // Project information is given 50 percent surface transparency as well as halftone.
            if (cat.Id.Equals(new ElementId(BuiltInCategory.OST_ProjectInformation)))
            {
                catOverrides.SetSurfaceTransparency(50);
            }

            if (view.IsCategoryOverridable(cat.Id))
                view.SetCategoryOverrides(cat.Id, catOverrides);
            


            // Recursion applies the same rules to each subcategory, including the skip for line
            // category ids.
            foreach (var subCat in cat.SubCategories)
            {
                SetHalfToneToCategory(subCat as Category, view);
            }

        }

        private void RemoveTemplate(View view)
        {
            view.ViewTemplateId = ElementId.InvalidElementId;
        }

        private void GetDirShapeCategoryVisible(View view)
        {
            SetCategoryVisible(view, BuiltInCategory.OST_TopographyContours);
        }

        private void SetCategoryVisible(View view, BuiltInCategory builtInCategory)
        {
            var cat = _doc.Settings.Categories[builtInCategory];
            // Nothing happens unless the category is hidden and can be shown.
            if (view.GetCategoryHidden(cat.Id))
            {
                if (view.CanCategoryBeHidden(cat.Id)) 
                {
                    view.SetCategoryHidden(cat.Id, false);

                    // Once the category is shown, every element of it in the view is hidden. After
                    // that, only the elements later unhidden one by one appear.
                    HideAllGenericModelElements(view, builtInCategory);
                }

                    
            }

          
        }

        private void HideAllGenericModelElements(View view, BuiltInCategory builtInCategory) 
        {
            var elemIdsToHide = new FilteredElementCollector(_doc, view.Id)
                 .OfCategory(builtInCategory)
                 .Where(x => x.CanBeHidden(view))
                 .Where(x => x.IsHidden(view) == false)
                 .Select(s => s.Id).ToList();

            if (elemIdsToHide.Any())
                view.HideElements(elemIdsToHide);
        }

        /// <summary>
        /// These categories are never halftoned as a whole category. SetViews adds the topo
        /// category to this list.
        /// </summary>
        private List<ElementId> _baseCatIdsWithoutHalfTone = new List<ElementId>() { new ElementId(BuiltInCategory.OST_Lines), new ElementId(BuiltInCategory.OST_TopographyContours) };

        private IList<View> _views;

        private Document _doc;


        private IList<ElementId> _lineCatIds;

        private IList<ElementId> _catIdsWithoutHalfTone;
    }
}
