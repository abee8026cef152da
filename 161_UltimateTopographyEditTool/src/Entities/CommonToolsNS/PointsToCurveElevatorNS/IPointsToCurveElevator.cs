/*
 * Elevate takes points and curves and returns a list of nullable doubles, so callers must handle
 * null entries.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsToCurveElevatorNS
{
    internal interface IPointsToCurveElevator
    {
        IList <double?> Elevate(IList<XYZ> points, IList <Curve> curves);
    }
}
