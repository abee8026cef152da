/*
 * Creates an isometric 3D view showing only the given floors. It uses the document's default 3D
 * view type, removes the template, filters and hidden user worksets, then permanently isolates the
 * floors. It modifies the document, so it must run inside an open transaction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps.Entities.Holes.Vertices
{
    public class RevitSearchViewFactory : ISearchViewFactory
    {
        public View3D Create(Document document, ICollection<ElementId> floors)
        {
            var viewId = document.GetDefaultElementTypeId(ElementTypeGroup.ViewType3D);
            var view = View3D.CreateIsometric(document, viewId);
            // The view template is removed so it cannot override the display settings set below.
            view.ViewTemplateId = ElementId.InvalidElementId;
            view.DisplayStyle = DisplayStyle.ShadingWithEdges;
            view.AreAnalyticalModelCategoriesHidden = true;
            view.AreAnnotationCategoriesHidden = true;
            view.AreModelCategoriesHidden = false;
            view.IsSectionBoxActive = false;

            ClearFilters(view);
            // Filters and hidden user worksets could otherwise hide the floors that are about to
            // be isolated.
            DeactivateWorksetsVisibility(view);

            // The Floors category is unhidden so the isolated floors are not hidden by a category
            // setting.
            const BuiltInCategory noViewBuiltInCategory = BuiltInCategory.OST_Floors;
            var noViewId = new ElementId(noViewBuiltInCategory);
            view.SetCategoryHidden(noViewId, false);
            view.IsolateElementsTemporary(floors);
            // Makes the temporary isolation permanent, so the other elements are hidden in the
            // view itself.
            view.ConvertTemporaryHideIsolateToPermanent();
            // Regenerates so the new view settings are applied before the caller uses the view.
            document.Regenerate();

            return view;
        }

        /// <summary>
        /// Removes every filter applied to the view.
        /// </summary>
        public static void ClearFilters(View view)
        {
            foreach (var filterId in view.GetFilters())
            {
                view.RemoveFilter(filterId);
            }
        }

        private static void DeactivateWorksetsVisibility(View view)
        {
            var doc = view.Document;
            if (!doc.IsWorkshared)
                return;

            // User worksets are made visible here so the floors on them are shown in this view.
            var worksets = new FilteredWorksetCollector(doc).OfKind(WorksetKind.UserWorkset);
            foreach (var workset in worksets)
            {
                view.SetWorksetVisibility(workset.Id, WorksetVisibility.Visible);
            }
        }
    }
}
