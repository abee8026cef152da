/*
 * Declares grouping of start/end XYZ segments, given as named tuples, into a list of segment
 * lists.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.LinesCollectorNS
{
    interface ILinesCollector
    {
        List<List<(XYZ start, XYZ end)>> Collect(IList<(XYZ start, XYZ end)> lines);
    }
}
