/*
 * Declares a tool entry point that returns named success and create flags.
 */
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.PointsAdderNS
{
    interface IPointsAdder
    {
        (bool success, bool create) Start(UIApplication uiApp);
    }
}
