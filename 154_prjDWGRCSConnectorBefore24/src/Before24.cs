/*
 * Static helpers over the Revit API: two read the name and unique id of a geometry instance's
 * symbol, and one builds external parameter definition options.
 */
using Autodesk.Revit.DB;

namespace prjDWGRCSConnectorBefore24
{
    public static class Before24
    {
        public static string GeometryInstanceSymbolName(GeometryInstance geometryInstance)
        {
            return geometryInstance.Symbol.Name;
        }

        public static string GeometryInstanceSymbolUniqueId(GeometryInstance geometryInstance)
        {
            return geometryInstance.Symbol.UniqueId;
        }

        public static ExternalDefinitionCreationOptions GetParameterDefiniotion(string name)
        {
            // The spec type is fixed to text, so every definition built here holds string values.
            return new ExternalDefinitionCreationOptions(name, SpecTypeId.String.Text);
        }
    }
}
