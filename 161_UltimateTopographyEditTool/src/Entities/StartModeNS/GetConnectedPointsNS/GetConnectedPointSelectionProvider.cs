/*
 * Collects the points connected to each supplied point on a topography element, after initialising
 * the splitter with that element once, before any query to the points manager. The results of all
 * queries are merged into one set, so a point reached from several inputs appears only once.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.GetConnectedPointsPointsManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.TopographySplitterNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS;

internal class GetConnectedPointSelectionProvider : IGetConnectedPointSelectionProvider
{
    private readonly IGetConnectedPointsPointsManager _pointsManager;
    private readonly ITopographySplitter _topographySplitter;

    public GetConnectedPointSelectionProvider(IGetConnectedPointsPointsManager pointsManager,
        ITopographySplitter topographySplitter)
    {
        _pointsManager = pointsManager;
        _topographySplitter = topographySplitter;
    }

    public IList<ITopoPoint> Start(ITopoElement topoElement, IList<ITopoPoint> topoPoints)
    {
        // An invalid element yields an empty list and leaves the splitter uninitialised.
        if (!topoElement.IsElemValid())
        {
            return new List<ITopoPoint>();
        }

        this._topographySplitter.Init(topoElement);
        var result = new HashSet<ITopoPoint>();
        foreach (var topoPoint in topoPoints)
        {
            // An input already returned by an earlier query is skipped, which avoids a repeated
            // query.
            if (result.Contains(topoPoint))
            {
                continue;
            }

            var points = this._pointsManager.ProceedPoint(topoPoint.XYZPoint);

            foreach (var item in points.Where(x => result.Contains(x) == false))
            {
                result.Add(item);
            }
        }

        // A HashSet enumerates in no specified order, so the returned list's order is not
        // meaningful.
        return result.ToList();
    }
}
