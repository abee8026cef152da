/*
 * Declares a single Start entry point that takes the fully qualified UIApplication.
 */
namespace UltimateTopographyEditTool.Entities.SlopePathNS
{
    interface ISlopePathFromPointProvider
    {
        void Start(Autodesk.Revit.UI.UIApplication uiapp);
    }
}
