/*
 * Takes a Toposolid and a list of XYZ points and returns nothing.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMissedPointsAdderNS
{
    internal interface IToposolidMissedPointsAdder
    {
        void AddMissedPoints(Toposolid toposolid, IList<XYZ> points);
    }
}
