/*
 * Static helpers over the Revit API. Two of them read the name and the unique id of the symbol
 * behind a geometry instance. The third builds creation options for a text-typed external
 * parameter definition.
 */
using Autodesk.Revit.DB;

namespace prjDWGRCSConnectorBefore23
{
    public class Before23
    {
        public static string GeometryInstanceSymbolName(GeometryInstance geometryInstance)
        {
            string result;
            // A null argument throws here, because nothing checks for it.
            result = geometryInstance.Symbol.Name;
            return result;
        }

        public static string GeometryInstanceSymbolUniqueId(GeometryInstance geometryInstance)
        {
            string result;
            result = geometryInstance.Symbol.UniqueId;
            return result;
        }

        public static ExternalDefinitionCreationOptions GetParameterDefiniotion(string name)
        {
            ExternalDefinitionCreationOptions result;
            // The data type is fixed to text, so callers choose only the name.
            result = new ExternalDefinitionCreationOptions(name, ParameterType.Text);
            return result;
        }
    }
}
