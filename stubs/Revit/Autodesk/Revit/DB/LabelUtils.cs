// Stand-in for the host (Revit API): the user-visible names of the host's enumerations; a category's is its name without the OST_ prefix.
namespace Autodesk.Revit.DB
{
    public static class LabelUtils
    {
        public static string GetLabelFor(BuiltInCategory category) => category.ToString().Replace("OST_", string.Empty);
    }
}
