/*
 * Drives the splitting of topography surfaces one at a time: Init prepares it, Raise receives a
 * surface together with its border lines, ProceedNext moves on to the next surface, and
 * AddIdsToDelete collects element ids to be deleted.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using InsertCivilData.Entities.TopoBordersSorterNS;

namespace InsertCivilData.Entities.EachTopoSplitEventNS
{
    internal interface IEachTopoSplitEvent
    {
        void Init();

        void Raise((TopographySurface,
            IList<TopoBorder>) topoWithBorderLines); // TopographySurface + its topo borders

        void ProceedNext();

        void AddIdsToDelete(IList<ElementId> ids);
    }
}
