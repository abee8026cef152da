// Stand-in for the host (Revit API): which parameters a filter can test on elements of some categories.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class ParameterFilterUtilities
    {
        /// <summary>The built-in parameters (as ids) that the document's elements of every one of the categories carry.</summary>
        public static ICollection<ElementId> GetFilterableParametersInCommon(Document document, ICollection<ElementId> categories)
        {
            IEnumerable<BuiltInParameter> common = null;
            foreach (ElementId categoryId in categories)
            {
                var parameters = new FilteredElementCollector(document).OfCategoryId(categoryId)
                    .SelectMany(e => e.GetOrderedParameters())
                    .Select(p => p.Definition).OfType<InternalDefinition>()
                    .Select(d => d.BuiltInParameter).Where(b => b != BuiltInParameter.INVALID).Distinct().ToList();
                common = common == null ? parameters : common.Intersect(parameters).ToList();
            }
            return (common ?? Enumerable.Empty<BuiltInParameter>()).Select(b => new ElementId((long)b)).ToList();
        }
    }
}
