using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.FamilyWork.InterfaceCreateAndLoad;
using WalEditorAdvanced.Forms;
using WalEditorAdvanced.FreeFormWork;
using WalEditorAdvanced.OldInstancesWork;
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

        /// <summary>
        /// Rebuilds each chain's cutting instances from its new profile (pnts[i] belongs to listCutting[i]):
        /// the top and bottom voids are built from the profile's left and right sides, put into the family of
        /// the chain's instances in place of its old voids (unless keepOldVoids), the family is reloaded, and
        /// every wall of the chain is cut by those instances (unless keepCuts). A chain with no instance gets
        /// one at the origin, like the editor's, of the family Copier loads for it (unless onlyExisting).
        /// </summary>
        internal static void RebuildAndCreateFi(UIApplication app, List<WallProfileCreator> pnts, CuttingManager cuttingManager,
            bool onlyExisting, bool keepOldVoids, bool keepCuts)
        {
            var doc = app.ActiveUIDocument.Document;
            for (int i = 0; i < System.Math.Min(pnts.Count, cuttingManager.listCutting.Count); i++)
            {
                var walls = cuttingManager.listCutting[i].wallAndFis.Select(w => w.wall).ToList();
                var fis = cuttingManager.listCutting[i].wallAndFis.SelectMany(w => w.fis)
                    .Where(f => f.Symbol?.Family != null).GroupBy(f => f.Id).Select(g => g.First()).ToList();
                if (fis.Count == 0)
                {
                    if (onlyExisting) continue;
                    TransmitterInit.Run(app);
                    var fi = InstanceCreator.Create(doc, Copier.GetFam(walls), walls[0].Id.ToString(), ProjectOrFamily.Project, XYZ.Zero, XYZ.Zero);
                    new ElementStorage(fi).Save<IList<ElementId>>(SFN.FI.wallIds, walls.Select(w => w.Id).ToList());
                    fis.Add(fi);
                }

                var p = pnts[i];
                var voids = new LstPairSolid();
                voids.Add(PairSolidCreator.Run(doc, p.LeftTopProfile, p.RightTopProfile, p.LeftBottomProfile, p.RightBottomProfile));
                foreach (var family in fis.Select(f => f.Symbol.Family).Distinct().ToList())
                {
                    var loader = new CreateAndLoadOnlyMain(doc.EditFamily(family), string.Empty);
                    loader.FFCleaner(true, keepOldVoids ? IsDeleteExistFF.No : IsDeleteExistFF.Yes);
                    loader.FFCreator(voids);
                    loader.ReloadAndClose(doc);
                }

                if (keepCuts) continue;
                using var transaction = new Transaction(doc, nameof(RebuildAndCreateFi));
                transaction.Start();
                foreach (var wall in walls)
                    foreach (var fi in fis.Where(f => !InstanceVoidCutUtils.InstanceVoidCutExists(wall, f)))
                        InstanceVoidCutUtils.AddInstanceVoidCut(doc, wall, fi);
                transaction.Commit();
            }
        }
    }
}
