/*
 * Wraps a single category filter that tells whether an element lies outside the camera, section
 * box and volume-of-interest categories.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace AlignmentCreator.ViewsProcessing
{
    public class FiltersFactory
    {
        /// <summary>
        /// The true argument inverts the filter, so elements of these three categories fail and all
        /// others pass.
        /// </summary>
        private ElementFilter filter = new ElementMulticategoryFilter((ICollection<BuiltInCategory>)new List<BuiltInCategory>()
    {
      BuiltInCategory.OST_Cameras,
      BuiltInCategory.OST_SectionBox,
      BuiltInCategory.OST_VolumeOfInterest
    }, true);

        public bool IsElementsBoundingBoxProper(Element element)
        {
            bool flag = this.filter.PassesFilter(element);
            return flag;
        }

    }
}
