// Stand-in for the host (Revit API): the labels that the user interface shows for the host's enumerations, units and symbols; a category's is its name without the OST_ prefix.
namespace Autodesk.Revit.DB
{
    public static class LabelUtils
    {
        public static string GetLabelFor(BuiltInCategory category) => category.ToString().Replace("OST_", string.Empty);

        /// <summary>A parameter's label is its name.</summary>
        public static string GetLabelFor(BuiltInParameter parameter) => parameter.ToString();

        /// <summary>A group's label is its name without the PG_ prefix.</summary>
        public static string GetLabelFor(BuiltInParameterGroup group) => group.ToString().Replace("PG_", string.Empty);

        /// <summary>A group's label is the name its type id carries.</summary>
        public static string GetLabelForGroup(ForgeTypeId groupTypeId) => groupTypeId?.TypeId ?? string.Empty;

        public static string GetLabelForSymbol(ForgeTypeId symbolTypeId) => SymbolTypeId.Text(symbolTypeId);
    }
}
