/*
 * Prepares a set of Revit views for topography editing and then hides or unhides single elements
 * or categories in every one of them. SetViews stores the document, the views and the line style
 * category ids, and it must be called before any other public method because they all read that
 * state. For each view it removes the template, makes the generic model category visible but
 * empty, sets most categories to halftone, shows only the chosen line styles, and sets every
 * element of the topography category in that view to halftone. After this setup, the public hide
 * and unhide methods act on the stored views.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System;
using System.Linq;
using UltimateTopographyEditTool.Entities.TopoFullModeNS.CommonNS;
using Autodesk.Revit.DB.ExtensibleStorage;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IniViewStateProviderNS;

internal class IniViewStateProvider : IIniViewStateProvider
    {
        public void SetViews(Autodesk.Revit.DB.Document doc, IList<View> views, IList<ElementId> lineCatIds, ElementId topoElemCategoryId)
        {
            _views = views;
            _doc = doc;
            _lineCatIds = lineCatIds;
            // The excluded list is rebuilt on every call from the fixed base list, so the
            // topography category from an earlier call is not carried over.
            _catIdsWithoutHalfTone = _baseCatIdsWithoutHalfTone.Append(topoElemCategoryId).ToList();
            SetIni(topoElemCategoryId);
        }

        private IList<ElementId> _baseCatIdsWithoutHalfTone = new List<ElementId>()
        {
            new ElementId(BuiltInCategory.OST_Lines),
            new ElementId(BuiltInCategory.OST_GenericModel)
        };

        private IList<View> _views;
        private Document _doc;
        private IList<ElementId> _lineCatIds;
        private IList<ElementId> _catIdsWithoutHalfTone;


        public void UnhideCategoryOnEachView(BuiltInCategory builtInCategory)
        {
            foreach (var view in _views)
            {
                this.SetCategoryVisible(view, builtInCategory);
            }
        }

        public void UnhideElementOnEachView(ElementId elemeId)
        {
            var elem = _doc.GetElement(elemeId);
            foreach (var view in _views)
            {
                UnhideElementOnView(view, elem);
            }
        }


        public void HideElementOnEachView(ElementId elemeId)
        {
            var elem = _doc.GetElement(elemeId);
            foreach (var view in _views)
            {
                this.HideElementOnView(view, elem);
            }
        }

        public void HideElementOnEachViewExcept(ElementId elemeId, View mainView)
        {
            var elem = _doc.GetElement(elemeId);
            foreach (var view in _views)
            {
                if (!mainView.Id.Equals(view.Id))
                {
                    HideElementOnView(view, elem);
                }
            }
        }

        /// <summary>
        /// Hides only elements that the view allows to be hidden and that are still visible, so
        /// each call can be repeated without effect; UnhideElementOnView mirrors this in reverse.
        /// </summary>
        private void HideElementOnView(View view, Element elem)
        {
            if (!elem.CanBeHidden(view))
            {
                return;
            }

            if (elem.IsHidden(view))
            {
                return;
            }

            view.HideElements(new List<ElementId>() { elem.Id });
           
        }

        private void UnhideElementOnView(View view, Element elem)
        {
            if (!elem.CanBeHidden(view))
            {
                return;
            }

            if (!elem.IsHidden(view))
            {
                return;
            }

            view.UnhideElements(new List<ElementId>() { elem.Id });
        }

        private void SetIni(ElementId topoElemCategoryId)
        {
            // The steps run in a fixed order for each view. The template is removed first, because
            // the visibility and override changes that follow would otherwise be governed by the
            // template.
            foreach (var view in _views)
            {
                RemoveTemplate(view);
                GetDirShapeCategoryVisible(view);
                SetHalftone(view);
                GetLineCatVisible(view);
                SetHalfToneToTopoelementsCategory(view, topoElemCategoryId);
            }
        }

        private void SetHalfToneToTopoelementsCategory(View view, ElementId topoElemCategoryId)
        {
            if (!view.AreGraphicsOverridesAllowed())
            {
                return;
            }
            // The category id is cast to a BuiltInCategory, so it must be a built-in category id;
            // the collector only returns elements that are visible in this view.
            var elems = new FilteredElementCollector(_doc, view.Id).OfCategory((BuiltInCategory)topoElemCategoryId.Value);
            var ids = elems.Select(s => s.Id).ToList();

            foreach (var elemId in ids)
            {
                SetHalftoneToElementOnView(view, elemId);
            }
        }

        private void SetHalftoneToElementOnView(View view, ElementId elemId)
        {
            var ovSet = view.GetElementOverrides(elemId);

            // If a single element cannot take an override, the exception is ignored and the loop
            // continues with the next element.
            try
            {
                ovSet.SetHalftone(true);
                view.SetElementOverrides(elemId, ovSet);
            }
            catch
            {

            }
            
        }

        private void GetLineCatVisible(View view)
        {
            var cat = _doc.Settings.Categories.get_Item(BuiltInCategory.OST_Lines);
            // Only when Lines is hidden is it unhidden while every subcategory is hidden, so that
            // the loop below reveals just the listed line styles; if Lines is already visible, its
            // subcategories are left as they are.
            if (view.GetCategoryHidden(cat.Id))
            {
                view.SetCategoryHidden(cat.Id, false);

                foreach (Category subcat in cat.SubCategories)
                {
                    if (view.CanCategoryBeHidden(subcat.Id))
                    {
                        view.SetCategoryHidden(subcat.Id, true);
                    }

                }
            }

            foreach (var lineCatId in _lineCatIds)
            {
                if (view.CanCategoryBeHidden(lineCatId))
                {
                    view.SetCategoryHidden(lineCatId, false);
                }
            }
        }

        private void SetHalftone(View view)
        {
            if (!view.AreGraphicsOverridesAllowed())
            {
                return;
            }

            foreach (Category cat in _doc.Settings.Categories)
            {
                var id = cat.Id;

                // Lines, generic models and the topography category keep their normal display;
                // every other category is set to halftone, and an error on one category does not
                // stop the loop.
                if (_catIdsWithoutHalfTone.Contains(id))
                {
                    continue;
                }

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
            // Line style ids in _lineCatIds are skipped, here and in the recursion, so the
            // selected line styles keep full tone.
            if (_lineCatIds.Contains(cat.Id))
            {
                return;
            }

            var ovSet = view.GetCategoryOverrides(cat.Id);
            ovSet = ovSet.SetHalftone(true);

            // Topography surfaces additionally receive 40 percent surface transparency on top of
            // the halftone.
            if (cat.Id.Equals(new ElementId(BuiltInCategory.OST_TopographySurface)))
            {
                ovSet.SetSurfaceTransparency(40);
            }

            if (view.IsCategoryOverridable(cat.Id))
            {
                view.SetCategoryOverrides(cat.Id, ovSet);
            }

            // The recursion applies the same override to every subcategory; an exception in one
            // subcategory ends the work for the rest of that parent category.
            foreach (var subcat in cat.SubCategories)
            {
                SetHalfToneToCategory(subcat as Category, view);
            }
        }


        private void RemoveTemplate(View view)
        {
            view.ViewTemplateId = ElementId.InvalidElementId;
        }

        private void GetDirShapeCategoryVisible(View view)
        {
            SetCategoryVisible(view, BuiltInCategory.OST_GenericModel);            
        }

        /// <summary>
        /// Does nothing when the category is already visible or cannot be hidden. Otherwise it
        /// unhides the category and then hides each of its elements in the view, so the category
        /// shows nothing until single elements are unhidden through UnhideElementOnEachView.
        /// </summary>
        private void SetCategoryVisible(View view, BuiltInCategory builtInCategory)
        {
            var cat = _doc.Settings.Categories.get_Item(builtInCategory);

            if (!view.GetCategoryHidden(cat.Id))
            {
                return;
            }

            if (!view.CanCategoryBeHidden(cat.Id))
            {
                return;
            }

            view.SetCategoryHidden(cat.Id, false);
            HideAllGenericModelElements(view, builtInCategory);
        }

        private void HideAllGenericModelElements(View view, BuiltInCategory builtInCategory)
        {
            // Although the method name refers to generic models, it filters by the category it is
            // given.
            var elems = new FilteredElementCollector(_doc, view.Id).OfCategory(builtInCategory).Where(x => x.CanBeHidden(view))
                .Where(x => x.IsHidden(view) == false);

            var ids = elems.Select(s => s.Id).ToList();
            if (ids.Any())
            {
                view.HideElements(ids);
            }
        }
    }
