/*
 * Declares one entry point that takes the UIApplication and an ElementId.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.MainSelectionProviderNS
{
    interface IMainSelectionProvider
    {
        void Start(UIApplication uiApplication, ElementId topoElementId);
    }
}
