using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WalEditorAdvanced.FamilyWork
{
    /// <summary>
    /// Opens a new family document from the add-in's family template.
    /// </summary>
    internal static class FamilyDocCreator
    {
        public static Document Create(UIApplication uiapp, string pathToRFT) => uiapp.Application.NewFamilyDocument(pathToRFT);
    }
}
