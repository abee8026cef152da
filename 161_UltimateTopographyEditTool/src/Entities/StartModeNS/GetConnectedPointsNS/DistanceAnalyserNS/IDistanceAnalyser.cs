/*
 * Declares the choice of one Line list out of several, given an XYZ point.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.DistanceAnalyserNS
{
    interface IDistanceAnalyser
    {
        IList<Line> GetNearestSet(IList<List<Line>> setOfLines, XYZ point);
    }
}
