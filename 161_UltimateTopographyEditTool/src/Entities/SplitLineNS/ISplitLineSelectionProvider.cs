/*
 * Declares a single Start entry point that takes the UIApplication.
 */
namespace UltimateTopographyEditTool.Entities.SplitLineNS
{
    interface ISplitLineSelectionProvider
    {
        void Start(Autodesk.Revit.UI.UIApplication uiApp);
    }
}
