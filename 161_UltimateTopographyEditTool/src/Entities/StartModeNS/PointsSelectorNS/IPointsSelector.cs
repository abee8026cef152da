/*
 * Declares a selector entry point that takes the fully qualified UIApplication and returns success
 * and create flags.
 */
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS
{
    interface IPointsSelector
    {
        (bool success, bool create) Start(Autodesk.Revit.UI.UIApplication uiapp);
    }
}
