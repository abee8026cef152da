/*
 * Single query that takes the Revit UIApplication and returns the region borders as a list of XYZ
 * points.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace UltimateTopographyEditTool.Entities.StartModeNS.SpecifySurfaceRegionNS.SpecifySurfaceRegionBordersManagerNS
{
    internal interface ISpecifySurfaceRegionBordersManager
    {
        IList<XYZ> GetBorders(UIApplication uiapp);
    }
}
