/*
 * Returns an ElementId using the given UIApplication.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoSelectorNS
{
    internal interface ITopoSelector
    {
        ElementId GetElementId(UIApplication uiapp);
    }
}
