// Stand-in for the host (Revit API): the labels that the user interface shows for units and symbols.
namespace Autodesk.Revit.DB
{
    public static class LabelUtils
    {
        public static string GetLabelForSymbol(ForgeTypeId symbolTypeId) => SymbolTypeId.Text(symbolTypeId);
    }
}
