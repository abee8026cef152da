using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using PasteCurb.Common.Filters;

namespace PasteCurb.Common
{
    /// <summary>
    /// Checks the railing type handler makes on curbs, their openings and lists.
    /// </summary>
    public static class CurbExtensions
    {
        public static bool IsCurb(this Element element) => element != null && FiltersFactory.CurbFilter.PassesFilter(element);

        public static bool AnyItems<T>(this IEnumerable<T> items) => items != null && items.Any();

        /// <summary>
        /// True for the category itself and for its subcategories.
        /// </summary>
        public static bool IsClassOrSubClassOf(this Category category, BuiltInCategory builtInCategory)
        {
            var id = new ElementId(builtInCategory);
            return category != null && (category.Id.Equals(id) || (category.Parent != null && category.Parent.Id.Equals(id)));
        }
    }
}
