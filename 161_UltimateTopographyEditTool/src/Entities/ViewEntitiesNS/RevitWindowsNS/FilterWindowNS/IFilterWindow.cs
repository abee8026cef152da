/*
 * Single Show call that takes the UIApplication and returns nothing.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.FilterWindowNS
{
    internal interface IFilterWindow
    {
        void Show(UIApplication uiApplication);
    }
}
