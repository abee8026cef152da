/*
 * Declares intersection of one Curve against a list of Curves, returning the results as doubles
 * rather than points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsLinesIntersectorNS
{
    interface IInsertMidPointsLinesIntersector
    {
        IList<double> GetIntersectionPoints(IList<Curve> topo, Curve curve);
    }
}
