/*
 * Declares a single Start entry point taking a Revit UIApplication.
 */
namespace UltimateTopographyEditTool.Entities.AddLinesNS
{
    internal interface IAddLinesSelectionProvider
    {
        void Start(Autodesk.Revit.UI.UIApplication uiApp);
    }
}
