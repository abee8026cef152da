/*
 * Declares a splitter in which Split takes only an elevation, so the ITopoElement it works on can
 * only come from Init.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.TopographySplitterNS
{
    interface ITopographySplitter
    {
        List<List<(XYZ start, XYZ end)>> Split(double elevation);
        void Init(ITopoElement topo);
    }
}
