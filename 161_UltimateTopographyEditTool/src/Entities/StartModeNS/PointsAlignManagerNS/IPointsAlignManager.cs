/*
 * Declares a single Align call that takes the UIApplication.
 */
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsAlignManagerNS
{
    interface IPointsAlignManager
    {
        void Align(UIApplication uiApplication);
    }
}
