/*
 * Contract that maps an Arrows value and the active Revit View to an XYZ direction.
 */
using UltimateTopographyEditTool.Common.EnumsNS;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByArrowDirectionDefinerNS
{
    internal interface IMoveByArrowDirectionDefiner
    {
        XYZ GetDirection(Arrows arrow, View activeView);
    }
}
