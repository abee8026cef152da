/*
 * Declares Init with a UIApplication, and Select, which returns a Revit Reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.CadSelectorNS
{
    internal interface ICadSelector
    {
        void Init(UIApplication uiApp);
        Reference Select();
    }
}
