/*
 * Declares a selection step that receives an ITopoElement and a list of ITopoPoint and returns
 * another list of ITopoPoint.
 */
using System.Collections.Generic;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS
{
    interface IGetConnectedPointSelectionProvider
    {
        IList<ITopoPoint> Start(ITopoElement topoElement, IList<ITopoPoint> topoPoints);
    }
}
