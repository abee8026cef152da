/*
 * Partial Revit command holding a helper that lets the user pick one element and returns it as a
 * TopographySurface.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.TestCommandsNS
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public partial class TopoBordersTest : IExternalCommand
    {
        public TopoBordersTest() { }

        private TopographySurface PickTopographySurface(UIDocument uiDocument)
        {
            try
            {
                var topoReferemce = uiDocument.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element);
                return uiDocument.Document.GetElement(topoReferemce) as TopographySurface;
            }
            catch
            {
                // Any exception, including the one PickObject raises when the user cancels, yields
                // null. A picked element of another type also gives null through the as cast.
                return default;
            }
        }
    }
}
