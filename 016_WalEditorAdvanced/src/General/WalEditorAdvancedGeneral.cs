/*
 * Drives the wall edit. Input walls with their top and bottom solids are grouped into sequences.
 * For each sequence the old instances are deleted, a family is taken, old instances are converted
 * to new, new instances are placed and stored for each wall, and the old instances that remain are
 * deleted. At the end the document is regenerated in one transaction if it changed. Other helpers
 * rebuild walls from point lists, collect the walls that an instance void-cuts, merge wall lists
 * by element id and check whether a wall's solid has a top face, to choose a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.LineWall;
using WalEditorAdvanced.OldInstancesWork;
using WalEditorAdvanced.PointsWork;
using WalEditorAdvanced.PointsWork.InterfaceRecalculator;
using WalEditorAdvanced.Sequence;
using WalEditorAdvancedData;
using Finder;

namespace WalEditorAdvanced.General
{
    internal static class WalEditorAdvancedGeneral
    {
        private static void ResolvedAddingInstance(Wall wall)
        {
            Options options = new Options();
            options.ComputeReferences = true;
            // Non-visible objects are included, and the first solid with positive volume is used;
            // zero-volume solids are skipped.
            options.IncludeNonVisibleObjects = true;

            GeometryElement geoElement = wall.get_Geometry(options);

            Solid solid = null;

            foreach (GeometryObject geoObject in geoElement)
            {
                if (geoObject is Solid solid_ && solid_.Volume > 0)
                {
                    solid = solid_;
                    break;
                }
            }

            if (solid != null)
            {
                // If a face is found the warning is shown; if there is no face or no solid the
                // design error is shown.
                var face = GetTopXYmax(solid);

                if(face != null)
                {
                    MessageBox.Show(
                        "Your Data Folder Was Rebuild!",
                        $"{nameof(WalEditorAdvanced)} default version 2024",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(
                        $"The wall's design is't suitable for tool {nameof(WalEditorAdvanced)}.",
                        "Design Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show(
                    $"The wall's design is't suitable for tool {nameof(WalEditorAdvanced)}.",
                    "Design Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Among faces whose normal at the centre of their UV box points up (Z &gt; 0), keeps the
        /// one with the largest middle V. Example: upward faces with middle V 1.0 and 3.0 give the
        /// 3.0 face. maxV starts at double.MinValue, so the first upward face always wins the first
        /// comparison.
        /// </summary>
        private static Face GetTopXYmax(Solid solid)
        {
            BoundingBoxUV bb; // Bounding box of UV

            PlanarFace topXYmax = null;
            var maxV = double.MinValue; // Initialize comparison value

            foreach (Face f in solid.Faces)
            {
                bb = f.GetBoundingBox();

                XYZ normal = f.ComputeNormal(
                    new UV((bb.Min.U + bb.Max.U) / 2, (bb.Min.V + bb.Max.V) / 2)); // Calculate normal vector on face

                var midV = (bb.Min.V + bb.Max.V) / 2; // Calculate middle of V-coordinate

                if (normal.Z > 0 && midV > maxV) // We are choosing a top face
                {
                    // A winning face that is not planar becomes null through the as cast, and
                    // later faces are compared against its V.
                    topXYmax = f as PlanarFace; // Replace top face
                    maxV = midV; // Replace comparison value
                }
            }

            return topXYmax;
        }

        /// <summary>
        /// Rebuilds each wall from its point list with Correlation.New. Created walls are added to
        /// walls through the ref.
        /// </summary>
        public static void Run(
            List<(Wall, List<XYZ>)> wallAndPts, IRecalculator recalculator, ref List<Wall> walls)
        {
            allocEachWallAndPointsToPairLeftRightPoints(
                wallAndPts, Correlation.New, ref walls);
        }

        private static void allocEachWallAndPointsToPairLeftRightPoints(
            List<(Wall, List<XYZ>)> wallAndPts, Correlation mode, ref List<Wall> walls)
        {
            foreach (var wallAndPt in wallAndPts)
            {
                LineWallCreator.Create(wallAndPt.Item1, wallAndPt.Item2, ref walls);
            }

            // The source walls are deleted only after all of them have been recreated, in one
            // call, and not at all when the input is empty.
            if (wallAndPts.Count > 0)
            {
                LineWallCreator
                    .DeleteOldWalls(
                        wallAndPts.Select(x => x.Item1).Cast<Wall>().ToList());
            }
        }

        private static void allocEachElementPairLeftRightPointsForFlats(
            PairLftRghtAndWall pairLftRghtAndWall, IRecalculator recalculator, Correlation mode)
        {
        }

        private static void allocEachWallPairLeftRightPointsForFlats(
            List<PairLftRghtAndWall> pairLftRghtAndWalls, IRecalculator recalculator, Correlation mode)
        {
            pairLftRghtAndWalls.ForEach(
                elem => allocEachElementPairLeftRightPointsForFlats(elem, recalculator, mode));
        }

        /// <summary>
        /// Deletes the given ids in a transaction of its own, so the caller must not have one open.
        /// An empty list returns before a transaction is started.
        /// </summary>
        private static void SafeMode(Document document, List<ElementId> oldInstancesIds)
        {
            if (oldInstancesIds.Count() == 0) return;

            Transaction t = new Transaction(document, "WalEditor");

            t.Start();

            var ids = oldInstancesIds;

            if (ids.Count > 0)
            {
                document.Delete(ids);
            }

            t.Commit();
        }

        /// <summary>
        /// Each sequence is processed fully, from deletion to placement and clean-up, before the
        /// next one starts.
        /// </summary>
        internal static void Run(
            List<(Wall, List<Solid>, List<Solid>)> wallsData,
            IRecalculator recalculator)
        {
            ISolidLocation top = new TopSolidLocation();
            ISolidLocation btm = new BottomSolidLocation();

            var seqs = Sequences.GetAllSecuences(wallsData);

            foreach (var seq in seqs)
            {
                // seq[0] requires every sequence to have at least one entry; the whole sequence is
                // assumed to be in that wall's document.
                var document = seq[0].Item1.Document;

                // The top and bottom lists are taken from the sequence before any instance is
                // deleted or converted.
                var topPoints = top.GetList(seq);
                var bottomPoints = btm.GetList(seq);

                List<ElementId> oldInstancesIds = 
                    GetWallsCommand.GetOldInstanceIds(document, seq.Select(x => x.Item1).ToList());

                // Old instance ids from GetWallsCommand are deleted first, each in its own
                // committed transaction.
                SafeMode(document, oldInstancesIds);

                List<Family> insertedFamilies;

                var froFutureFam = Copier.GetFam(seq, out insertedFamilies);

                OldInstances.ChangeOldInstancesToNew(document, seq, froFutureFam, insertedFamilies);

                // Old instances are read only after the conversion, so this list reflects the
                // converted state.
                var oldInstances = OldInstances.GetOldInstances(seq);

                // Top and bottom placement share the same ref family, so a family that the top
                // pass replaces is the one the bottom pass uses.
                allocTopBottomPointsToPairLeftRightPointsForChesness(topPoints, ref froFutureFam, Correlation.New);
                allocTopBottomPointsToPairLeftRightPointsForChesness(bottomPoints, ref froFutureFam, Correlation.New);

                // Invalid ids are dropped so that only real elements reach the second delete.
                oldInstances = oldInstances.Where(x => x != ElementId.InvalidElementId).ToList();

                if (oldInstances.Count > 0)
                {
                    SafeMode(document, oldInstances);
                }
            }

            if (seqs.Count > 0)
            {
                // Only the document of the first sequence's first wall is checked and regenerated.
                if (seqs[0][0].Item1.Document.IsModified)
                {
                    Transaction t = new Transaction(seqs[0][0].Item1.Document, "WalEditor");

                    t.Start();

                    seqs[0][0].Item1.Document.Regenerate();

                    t.Commit();
                }
            }
        }

        /// <summary>
        /// For each wall an instance is obtained or created at the origin, together with its solid
        /// location. Storage is then written for the wall and the instance, and for the wall
        /// tracker.
        /// </summary>
        private static void allocTopBottomPointsToPairLeftRightPointsForChesness(
            List<(Wall, List<Solid>, List<Solid>)> topSolids, ref Family topFam, Correlation mode)
        {
            foreach (var tuple in topSolids)
            {
                var p = new XYZ(0, 0, 0);

                GetNewOrExistorMixedFi.Run(
                    ref topFam,
                    tuple,
                    p,
                    mode, out var wTop, out var wTop1);

                Wall wall = tuple.Item1;

                // The instance call above has already run when a wall with no top and no bottom
                // solids is skipped here; only its storage writes are skipped.
                if ((tuple.Item2 == null || tuple.Item2.Count == 0) &&
                    (tuple.Item3 == null || tuple.Item3.Count == 0)) continue;

                SaveToStorageAfterCreateInstanceNewOrExist.Run(wall, wTop, wTop1);

                wall.SaveToStorage();
            }
        }

        /// <summary>
        /// Scans every wall in the instance's document and keeps those that fTop void-cuts. When
        /// any are found, the result is the input merged with them without duplicates, as a new
        /// list. Otherwise the input list itself is returned.
        /// </summary>
        public static List<Wall> AddWallsFromStorage(this List<Wall> walls, FamilyInstance fTop)
        {
            var document = fTop.Document;

            List<Wall> wallsOut = new List<Wall>();

            var allWalls = (new FilteredElementCollector(document)).OfClass(typeof(Wall));

            foreach (var item in allWalls)
            {
                var wall = (Wall)item;

                var exist = InstanceVoidCutUtils.InstanceVoidCutExists(wall, fTop);

                if (exist)
                {
                    wallsOut.Add(wall);
                }
            }

            if(wallsOut.Count > 0)
            {
                walls = UnionWithoutDuplicates(walls,wallsOut);
            }

            return walls;
        }

        /// <summary>
        /// Keeps the first wall for each element id, with list1's order before list2's, and also
        /// drops duplicates within a single list. Example: [A,B,A] and [B,C] give [A,B,C].
        /// </summary>
        public static List<Wall> UnionWithoutDuplicates(List<Wall> list1, List<Wall> list2)
        {
            var result = new List<Wall>();
            var seenIds = new HashSet<ElementId>();
            // Добавляем элементы из первого списка, исключая дубликаты
            foreach (var wall in list1)
            {
                if (seenIds.Add(wall.Id))
                {
                    result.Add(wall);
                }
            }
            // Добавляем элементы из второго списка, исключая дубликаты
            foreach (var wall in list2)
            {
                if (seenIds.Add(wall.Id))
                {
                    result.Add(wall);
                }
            }
            return result;
        }
    }
}
