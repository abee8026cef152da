/*
 * Moves and rotates family instances to follow their walls, using the angle and offset held in
 * Transmitter. Run exits when either value is missing or both are below 1e-6. Otherwise it stops
 * the updaters, processes every wall entry of every cutting and restarts them. Each instance not
 * matched in wallRemoved keeps its offset from the wall's reference point and is rotated about a
 * vertical line through the wall's insert point. The wall's tracker is then saved as the new
 * reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using WalEditorAdvanced.Common;
using WalEditorAdvanced.FamilyWork;
using WalEditorAdvanced.General;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvanced.Updaters.WallChangeUpdater.VariantsCheckers;

using WalEditorAdvancedData;

using WallCastCreator.Common;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.Handlers
{
    internal static class PositionAndRotationMetamorphosisHandler
    {
        public static void Run(Document doc, CuttingManager cm, List<ElementId> wallRemoved)
        {
            if (!Transmitter.anglePnR.HasValue || Transmitter.vectOffsetPnR == null)
                return;

            // Only when both angle and offset are near zero is there nothing to do; a non-zero
            // value in either continues.
            if (System.Math.Abs(Transmitter.anglePnR.Value) < 1E-06 && XYZ.Zero.DistanceTo(Transmitter.vectOffsetPnR) < 1E-06)
                return;

            // Updaters stay stopped while instances move and are restarted after the loop.
            Transmitter.listUpdaterController.Stop(doc, false);

            for (int i = 0; i < cm.listCutting.Count; i++)
            {
                var cut = cm.listCutting[i];
                for (int j = 0; j < cut.wallAndFis.Count; j++)
                {
                    var wall = cut.wallAndFis[j].Item1;
                    var walls = new List<Wall>() { wall };
                    for (int n = 0; n < cut.wallAndFis[j].Item2.Count; n++)
                    {
                        var fi = cut.wallAndFis[j].Item2[n];
                        // Contains matches the instance's type id against wallRemoved; on a match
                        // the instance is not moved and only the tracker is saved.
                        if (Contains(fi, wallRemoved))
                        {
                            SaveWallTrackerParametersToStorage.Run(walls);
                        }
                        else
                        {
                            var wallStorage = new ElementStorage(cut.wallAndFis[j].Item1);
                            var wallTracker = new WallTracker(wallStorage.Read(SFN.Wll.tracker));

                            var location = fi.Location as LocationPoint;
                            // Example: tracker point (0,0,0), new insert point (5,0,0), instance
                            // at (2,3,0) gives target (7,3,0).
                            var insertPoint = Utility.GetInsertPoint(walls) - wallTracker.pnts[0] + location.Point;
                            fi.MoveTo(insertPoint, false, false);
                            // Axis from 10 units below the insert point up to it; RotateElement
                            // turns the instance about this vertical line, so rotation is in plan
                            // around the insert point.
                            var normal = Line.CreateBound(Utility.GetInsertPoint(walls) - new XYZ(0, 0, 10), Utility.GetInsertPoint(walls));

                            // An angle between 1e-6 and 1e-5 passes the entry check but gives a
                            // move without rotation.
                            if (System.Math.Abs(Transmitter.anglePnR.Value) > 1E-05)
                            {
                                ElementTransformUtils.RotateElement(doc, fi.Id, normal, Transmitter.anglePnR.Value);
                            }
                        }
                    }

                    // Saved once per wall after all its instances, so each instance was placed
                    // against the old tracker point.
                    SaveWallTrackerParametersToStorage.Run(walls);
                }
            }

            Transmitter.listUpdaterController.Run(doc, false);
        }

        private static bool Contains(FamilyInstance fi, List<ElementId> wallRemoved)
        {
            return wallRemoved.Where(id => fi.GetTypeId() == id).ToList().Count > 0;
        }

        private static Transform GetTransformationForArcs(Arc sourceArc, Arc targetArc)
        {
            XYZ offsetTranslation = targetArc.Center - sourceArc.Center;
            XYZ sourceEnd = sourceArc.GetEndPoint(1);
            XYZ targetEnd = targetArc.GetEndPoint(1);

            XYZ sourceVector = sourceEnd - sourceArc.Center;
            XYZ targetVector = targetEnd - targetArc.Center;

            double angle = sourceVector.AngleTo(targetVector);
            XYZ axis = sourceVector.CrossProduct(targetVector).Normalize();
            return null;
        }

    }
}
