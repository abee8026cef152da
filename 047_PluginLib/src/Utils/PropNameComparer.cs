/*
 * Treats two Revit parameters as equal when their definition names match, so sets and Distinct
 * keep one parameter per name.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PluginLib.Utils
{
    public class PropNameComparer : IEqualityComparer<Parameter>
    {
        public bool Equals(Parameter x, Parameter y)
        {
            return x.Definition.Name == y.Definition.Name;
        }

        public int GetHashCode(Parameter obj)
        {
            return (obj.Definition.Name != null) ? obj.Definition.Name.GetHashCode() : 0;
        }
    }
}
