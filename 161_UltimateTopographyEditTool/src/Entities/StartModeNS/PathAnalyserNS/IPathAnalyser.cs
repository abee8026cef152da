/*
 * Declares one call that takes the UIApplication and an ITopoElement and returns a list of XYZ.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PathAnalyserNS
{
    interface IPathAnalyser
    {
        IList<XYZ> Start(UIApplication uiApplication, ITopoElement topoElement);
    }
}
