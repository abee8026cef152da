/*
 * Handles a chain break. A wall whose current start, middle or end point lies more than tol from
 * its stored tracker point is treated as removed. Run collects such walls and calls
 * DeleteFamilyInstanceEvent.Run for them. It then splits each cutting into pieces around them,
 * rewrites stored wall ids on the first piece's instances and clears top and bottom solid
 * references. Finally it passes the removed ids to ChanBreakUncutter and returns the split manager
 * with an empty pnts list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System;
using System.Collections.Generic;
using System.Linq;

using WalEditorAdvanced.Common;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvanced.Updaters.WallChangeUpdater.ExternalEventsAndOther;

using WalEditorAdvancedData;

using WallCastCreator.Common;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.Handlers
{
    internal class ChainBreakMetamorphosisHandler
    {
        /// <summary>
        /// Distance tolerance, in the model's internal length units, for treating a tracker point
        /// as still on the wall curve.
        /// </summary>
        private static double tol = 1E-05;
        internal static CuttingManager Run(Document doc, CuttingManager cuttingManager, out List<WallProfileCreator> pnts)
        {
            var wallRemoved = new List<ElementId>();

            for (int i = 0; i < cuttingManager.listCutting.Count; i++)
            {
                var cut = cuttingManager.listCutting[i];

                Update_WR(wallRemoved, cut);
                // The whole growing list is passed on each iteration, so with several cuttings a
                // wall found early is sent to DeleteFamilyInstanceEvent.Run again for every later
                // cutting.
                Update_WR(doc, wallRemoved);
            }

            var cuttingManagerWithoutRemoved = UpdateCuttingManager(cuttingManager, wallRemoved);

            // Update_FIs reads listCutting[0].wallAndFis[0], so at least one piece with one wall
            // must remain; if every wall was removed, this throws.
            Update_FIs(cuttingManagerWithoutRemoved);

            UpdateForTopBottomSolids(doc, wallRemoved, new TopSolidLocation());
            UpdateForTopBottomSolids(doc, wallRemoved, new BottomSolidLocation());

            // pnts is always empty here, so RebuilderEE gets no profiles from a chain break.
            pnts = new List<WallProfileCreator>();

            // The original manager is passed because the removed walls no longer appear in the
            // split one.
            ChanBreakUncutter.Run(cuttingManager, wallRemoved);
            return cuttingManagerWithoutRemoved;
        }

        private static void UpdateForTopBottomSolids(Document doc, List<ElementId> wallRemoved, ISolidLocation solid)
        {
            // Removed walls lose their stored top or bottom instance list on the main solid
            // instance; walls with no main instance are skipped.
            wallRemoved.ForEach(w =>
            {
                var topWall = doc.GetElement(w) as Wall;
                var topMainInstance = MainSolidGetter.Get(topWall, solid);
                if (topMainInstance == null) return;
                var storage = new ElementStorage(topMainInstance);
                storage.Save<IList<ElementId>>(solid.InstanceId, new List<ElementId>());
            });
        }

        private static void Update_FIs(CuttingManager cuttingManager)
        {
            // Only instances of the first wall entry of the first piece get the wall-id list, and
            // it holds every wall of that first piece.
            var fis = cuttingManager.listCutting[0].wallAndFis[0].Item2;
            for (int i0 = 0; i0 < fis.Count; i0++)
            {
                var fi = fis[i0];
                var fiStorage = new ElementStorage(fi);
                var wallIds = new List<ElementId>();
                cuttingManager.listCutting[0].wallAndFis.ForEach(t => wallIds.Add(t.Item1.Id));
                fiStorage.Save(SFN.FI.wallIds, wallIds.ToIList());
            }

            // Pieces after the first get empty top and bottom instance lists on each wall, cutting
            // their link to the earlier solids.
            for (int i = 1; i < cuttingManager.listCutting.Count; i++)
            {
                var cut = cuttingManager.listCutting[i];

                for (int j = 0; j < cut.wallAndFis.Count; j++)
                {
                    var wallParameters = new ElementStorage(cut.wallAndFis[j].Item1);
                    ISolidLocation topLocator = new TopSolidLocation();
                    ISolidLocation bottomLocator = new BottomSolidLocation();
                    wallParameters.Save<IList<ElementId>>(topLocator.InstanceId, new List<ElementId>());
                    wallParameters.Save<IList<ElementId>>(bottomLocator.InstanceId, new List<ElementId>());
                }
            }
        }

        /// <summary>
        /// A removed wall closes the current piece. Each piece stores the sub-range of walls
        /// between removed walls.
        /// </summary>
        private static CuttingManager UpdateCuttingManager(CuttingManager cuttingManager, List<ElementId> wallRemoved)
        {
            var reductedCuttingManager = new CuttingManager();
            for (int i = 0; i < cuttingManager.listCutting.Count; i++)
            {
                var cut = cuttingManager.listCutting[i];

                var cutTemp = new Cutting();
                var start = 0;
                // Example: walls A,B,C,D,E with C removed: at j=2 GetRange(0,2) gives A,B and
                // start becomes 3; at j=4 GetRange(3,2) gives D,E. A removed wall at j=0 adds
                // nothing and sets start to 1. A cutting with only removed walls adds no piece.
                for (int j = 0; j < cut.wallAndFis.Count; j++)
                {
                    if (IsRemoved(cut.wallAndFis[j].Item1, wallRemoved))
                    {
                        if (j > start)
                        {
                            // GetRange copies the references into a new list, so pieces share the
                            // original tuples and wall objects.
                            cutTemp.wallAndFis = cut.wallAndFis.GetRange(start, j - start);
                            reductedCuttingManager.Add(cutTemp);
                            cutTemp = new Cutting();
                        }
                        start = j + 1;
                    }

                    else if (j == cut.wallAndFis.Count - 1)
                    {
                        // The last wall is not removed, so the open piece runs from start through
                        // j inclusive, hence the +1.
                        cutTemp.wallAndFis = cut.wallAndFis.GetRange(start, j - start + 1);
                        reductedCuttingManager.Add(cutTemp);
                    }
                }
            }

            return reductedCuttingManager;
        }
        private static bool IsRemoved(Wall c1, List<ElementId> wallRemoved)
        {
            return wallRemoved.Contains(c1.Id);
        }

        private static void Update_WR(Document doc, List<ElementId> wallRemoved)
        {
            wallRemoved.ForEach(w => DeleteFamilyInstanceEvent.Run(new List<Element>() { doc.GetElement(w) }));
        }

        private static void Update_WR(List<ElementId> wallRemoved, Cutting cut)
        {
            // Every wall of each cutting is checked, so any j from 0 to Count-1 can be marked
            // removed.
            for (int j = 0; j < cut.wallAndFis.Count; j++)
            {
                var wall1 = cut.wallAndFis[j].Item1;
                var tracker1 = Utility.ReadWallTracker(wall1);
                // The tracker must hold at least three points, compared in order with the curve's
                // start, middle and end.
                var c1 = tracker1.pnts[0];
                var c2 = tracker1.pnts[1];
                var c3 = tracker1.pnts[2];
                var curve = Fn.ToiCurve(wall1);
                var pl1 = curve.StartPoint();
                var pl2 = curve.MidPoint();
                var pl3 = curve.EndPoint();

                // A shift beyond tol at any one point marks the wall removed, including a
                // whole-wall move.
                if (c1.DistanceTo(pl1) > tol || c2.DistanceTo(pl2) > tol || c3.DistanceTo(pl3) > tol)
                {
                    wallRemoved.Add(wall1.Id);
                }
            }
        }
    }
}
