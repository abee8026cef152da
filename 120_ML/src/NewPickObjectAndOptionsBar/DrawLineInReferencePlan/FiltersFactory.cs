/*
 * Supplies the selection filter for surface-region picking and a category test for elements.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ISelectionFilter = Autodesk.Revit.UI.Selection.ISelectionFilter;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    public class FiltersFactory
    {
        /// <summary>
        /// The true flag inverts the filter, so it passes elements whose category is not in this
        /// list.
        /// </summary>
        private ElementFilter _mepBoundingBoxFilter = new ElementMulticategoryFilter(new List<BuiltInCategory>
        {
            BuiltInCategory.OST_Cameras,
            (BuiltInCategory)(-2000301),
            (BuiltInCategory)(-2006000)
        }, true);

        public FiltersFactory()
        {
        }

        public ISelectionFilter GetSurfaceRegionSelectionFilter(UIDocument uidoc, SpecifySurfaceRegionPreviewCreator previewCreator)
        {
            ISelectionFilter selection = new SurfaceRegionSelectionFilter(uidoc, previewCreator);
            return selection;
        }

        /// <summary>
        /// True when the element's category is outside the listed categories.
        /// </summary>
        public bool IsElementsBoundingBoxProper(Element element)
        {
            var pass = _mepBoundingBoxFilter.PassesFilter(element);
            return pass;
        }
    }
}
