/*
 * Goes through every wall entry of every cutting and picks entries whose wall id is in
 * wallRemoved. Each family instance of such an entry is passed, with each wall in a freshly built
 * list, to UpdaterSaveEvents.SaveTrackerAndFi. When dependently is true,
 * DeleteFamilyInstanceEventWithRecouping.Run is also called with the instance's type element.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvanced.Updaters.WallChangeUpdater.Handlers;
using WalEditorAdvancedData;
using WallCastCreator.Common;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther
{
    internal static class ChanBreakUncutter
    {
        public static void Run(CuttingManager cManager, List<ElementId> wallRemoved, bool dependently = false)
        {
            for (int i = 0; i < cManager.listCutting.Count; i++)
            {
                for (int j = 0; j < cManager.listCutting[i].wallAndFis.Count; j++)
                {
                    if (wallRemoved.Contains(cManager.listCutting[i].wallAndFis[j].Item1.Id))
                    {
                        for (int n = 0; n < cManager.listCutting[i].wallAndFis[j].Item2.Count; n++)
                        {
                            var fi = cManager.listCutting[i].wallAndFis[j].Item2[n];

                            var doc = fi.Document;
                            // A new list is built for each instance because AddRange changes it;
                            // one shared list would gather GetWalls results again on every pass.
                            List<Wall> walls = wallRemoved.ToElements(doc).ToWalls();
                            walls.AddRange(cManager.GetWalls());
                            Feil(fi, walls, dependently);
                        }
                    }
                }
            }
        }

        private static void Feil(Element fi, List<Wall> walls, bool dependently)
        {
            walls.ForEach(w => { UpdaterSaveEvents.SaveTrackerAndFi(fi, w); 
                // With dependently set, this call repeats for each wall in the list, so it runs
                // several times per instance.
                if (dependently) 
                    DeleteFamilyInstanceEventWithRecouping.Run(new List<Element>() { w.Document.GetElement(fi.GetTypeId()) }); });
        }
    }
}
