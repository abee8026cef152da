using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Forms;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvancedData;
using WallCastCreator.Common;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater
{
    /// <summary>
    /// What the wall change updater's checkers, handlers and runners share: the groups of walls
    /// joined through their instances, the walls' tracked state and their insert point.
    /// </summary>
    internal static class Utility
    {
        /// <summary>
        /// One cutting per chain of walls that an instance of a changed wall serves (the ids its storage
        /// holds, in chain order, "@" between them); each wall comes with the instances that depend on it.
        /// An instance with no stored walls is passed over; a chain is added once.
        /// </summary>
        internal static void GenerateWallInstanceList(CuttingManager groups, Document doc, List<Wall> damaged)
        {
            var filter = new ElementClassFilter(typeof(FamilyInstance));
            foreach (var fi in damaged.SelectMany(w => w.GetDependentElements(filter)).Distinct()
                         .Select(doc.GetElement).OfType<FamilyInstance>())
            {
                var ids = new ElementStorage(fi).VRead(SFN.FI.wallIds);
                if (ids == string.Empty) continue;
                var walls = Fn.ToElements(Fn.ToListOfString(ids, '@'), doc).OfType<Wall>().ToList();
                if (walls.Count == 0 || groups.GetWalls().Any(w => w.Id == walls[0].Id)) continue;
                var cutting = new Cutting();
                walls.ForEach(w => cutting.wallAndFis.Add((w, w.GetDependentElements(filter)
                    .Select(doc.GetElement).OfType<FamilyInstance>().ToList())));
                groups.Add(cutting);
            }
        }

        /// <summary>The wall profile of each cutting's chain of walls, in the cuttings' order.</summary>
        internal static List<WallProfileCreator> GetPoints(CuttingManager cuttingManager) =>
            cuttingManager.listCutting.Select(c => new WallProfileCreator(c.wallAndFis.Select(w => w.wall).ToList())).ToList();

        /// <summary>The free start of the chain of walls.</summary>
        internal static XYZ GetInsertPoint(List<Wall> walls) => Fn.GetStartPoint(walls);

        /// <summary>The first of the tracked points, where the tracked chain started.</summary>
        internal static XYZ GetInsertPoint(List<XYZ> pnts) => pnts[0];

        /// <summary>The wall's tracked state; a wall with none throws.</summary>
        internal static WallTracker ReadWallTracker(this Wall wall)
        {
            var data = new ElementStorage(wall).VRead(SFN.Wll.tracker);
            if (data.Trim() == string.Empty) throw new System.Exception();
            return new WallTracker(data);
        }

        internal static frmProgress RunForm() => Forms.Utility.RunForm();
    }
}
