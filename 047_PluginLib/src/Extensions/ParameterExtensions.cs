/*
 * Finds a parameter by name on an element, then falls back to its type: a family instance's
 * symbol, or otherwise the element behind its type id. A null element or no match returns null.
 */
using Autodesk.Revit.DB;

namespace PluginLib.Extensions
{
    public static class ParameterExtensions
    {
        public static Parameter GetParameter(this Element e, string name)
        {
            var par = e?.LookupParameter(name);
            if (par == null)
            {
                if (e is FamilyInstance inst)
                    par = inst.Symbol.LookupParameter(name);
                else
                {
                    if (e != null)
                    {
                        var elm = e.Document.GetElement(e.GetTypeId());
                        if (elm != null)
                            par = elm.LookupParameter(name);
                    }
                }
            }

            return par;
        }
    }
}
