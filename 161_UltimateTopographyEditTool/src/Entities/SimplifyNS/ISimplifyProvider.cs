/*
 * Declares a single Start call that takes the Revit UIApplication.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.SimplifyNS
{
    interface ISimplifyProvider
    {
        void Start(UIApplication uiApplication);
    }
}
