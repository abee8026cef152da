/*
 * Takes a Toposolid and an XYZ list named finPoints and returns nothing.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidElevationManagerNS
{
    internal interface IToposolidElevationManager
    {
        void CheckElevation(Toposolid toposolid, IList<XYZ> finPoints);
    }
}
