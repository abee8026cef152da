/*
 * Collects the parameters found on elements of one category, each parameter name once, sorted by
 * name.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using PluginLib.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace PluginLib.Utils
{
    public static class RevitGet
    {

        public static List<Parameter> GetCategoryParameters(BuiltInCategory cat, Document doc)
        {
            // Elements are deduplicated by name through DistinctT, all their parameters are
            // gathered, and those are deduplicated by definition name before sorting, so
            // same-named parameters from different elements appear once.
            List<Parameter> paramArray = doc.GetCollector(cat).ToElements().ToList()
                .DistinctT(d => d.Name)
                .SelectMany(d => d.Parameters.Cast<Parameter>())
                .DistinctT(d => d.Definition.Name)
                .OrderBy(d => d.Definition.Name)
                .ToList();
            return paramArray;
        }
    }
}
