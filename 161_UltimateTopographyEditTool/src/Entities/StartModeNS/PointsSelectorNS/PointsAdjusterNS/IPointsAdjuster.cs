/*
 * Adjust maps one XYZ point to another XYZ in the context of a given View.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.PointsAdjusterNS
{
    internal interface IPointsAdjuster
    {
        XYZ Adjust(XYZ point, View view);
    }
}
