/*
 * Sets wall bottom and top elevations from absolute Z values. The list overload pairs each wall,
 * by index, with its values and its WallFlatness entry. The per-wall overload chooses the sides to
 * change from flatnessSides. The core overload writes each side in its own transaction, with
 * failures routed to FailureProcessing. ReadPreviousWallThickness and WriteWallThickness work on
 * the wall's top, not its thickness, and use the unconnected height or the top-level offset
 * depending on which one is writable.
 */
using Autodesk.Revit.DB;


using System.Collections.Generic;

using System.Linq;

using System.Numerics;

using WalEditorAdvanced.Common;

using WalEditorAdvanced.Enums;

using WalEditorAdvanced.StorageWork;

using WalEditorAdvancedData;



namespace WalEditorAdvanced.WallWork

{
    static class WallResizer

    {

        public static void Change(List<Wall> walls, List<double> topValue, List<double> botValue, FlatnessSides flatnessSide, List<WallFlatness> wallFlatnesses, double factor = 0.1)

        {

            // topValue and botValue must hold at least walls.Count entries, and First throws if a
            // wall has no WallFlatness entry.
            for (int i = 0; i < walls.Count; ++i)

            {

                var flatness = wallFlatnesses.Where(x => x.wall.Id == walls[i].Id).First();

                Change(walls[i], topValue[i], botValue[i], flatness, factor);



            }

        }



        /// <summary>
        /// Top changes only the top, and Bottom changes only the bottom, after lowering bot by
        /// attitude (bot 10 with attitude 0.1 writes 9.9). Both does the bottom, then the top. Any
        /// other value passes the first two tests and changes the top, then the bottom.
        /// </summary>
        public static void Change(Wall wall, double top, double bot, WallFlatness wallFlatness, double attitude = 0)

        {

            if (wallFlatness.flatnessSides != FlatnessSides.Both && wallFlatness.flatnessSides != FlatnessSides.Bottom)

            {

                Change(wall, top, TopBottom.Top, isBoth: false, 0);

            }



            if (wallFlatness.flatnessSides != FlatnessSides.Both && wallFlatness.flatnessSides != FlatnessSides.Top)

            {

                bot -= attitude;

                Change(wall, bot, TopBottom.Bottom, isBoth: false, attitude);

            }



            if (wallFlatness.flatnessSides == FlatnessSides.Both)

            {

                // Bottom goes first with isBoth, which places a provisional top one unit above the
                // new base; the real top is written next.
                Change(wall, bot, TopBottom.Bottom, isBoth: true, 0);

                Change(wall, top, TopBottom.Top, isBoth: false, 0);

            }

        }
        

    





        /// <summary>
        /// One transaction per call. For Bottom, the base offset is set to newValue minus the base
        /// level elevation. An unconnected wall then gets its height rewritten so that its old
        /// absolute top stays in place. Top writes newValue through WriteWallThickness.
        /// </summary>
        public static void Change(

            Wall wall, double newValue, TopBottom topBot, bool isBoth = false, double attitude = 0)

        {

            Document doc = wall.Document;



            using Transaction t = new Transaction(doc, TransactionN.UnconnectTransactionName);

            var failureOption = t.GetFailureHandlingOptions();

            failureOption.SetFailuresPreprocessor(new FailureProcessing());

            failureOption.SetClearAfterRollback(true);

            t.SetFailureHandlingOptions(failureOption);

            t.Start();



            if (topBot == TopBottom.Bottom)

            {

                // Read before the base offset changes, because it holds the old height used below
                // to rebuild the old absolute top.
                var topZ = ReadPreviousWallThickness(wall, doc);

                var botZ = newValue;



                var baseOffsetLevelParameter = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);

                var bot = baseOffsetLevelParameter.AsDouble();



                var levelTobase = (doc.GetElement(wall.LevelId) as Level).ProjectElevation;



                // Example: base level at 10 and newValue 12 give a base offset of 2.
                baseOffsetLevelParameter.Set(botZ - levelTobase);



                if (isBoth)

                {

                    WriteWallThickness(newValue + 1, wall, doc);

                }

                else

                {

                    var heightLevel = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);



                    var previousUnconnectedHeight = ReadPreviousWallThickness(wall, doc);



                    // Old top = old height + old base offset + level elevation. With height 5,
                    // base offset 0 and level 10, the old top is 15, and WriteWallThickness then
                    // sets the height to 15 − 2 − 10 = 3, so the top stays at 15.
                    if (heightLevel.IsReadOnly)

                        WriteWallThickness(topZ + bot + levelTobase, wall, doc);

                }

            }



            if (topBot == TopBottom.Top)

            {

                WriteWallThickness(newValue, wall, doc);

            }



            // The method returns normally whatever status Commit reports.
            if (t.Commit(failureOption) != TransactionStatus.Committed)

            {

                t.ToString();

            }



        }

        /// <summary>
        /// Returns the wall's height above its base when WALL_TOP_OFFSET is read-only, and
        /// otherwise the offset from the top constraint level; neither is an absolute Z.
        /// </summary>
        static double ReadPreviousWallThickness(Wall wall, Document doc)

        {

            var heightLevelConnetedParameter = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);



            if (heightLevelConnetedParameter.IsReadOnly)

                return wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();



            return heightLevelConnetedParameter.AsDouble();



        }



        /// <summary>
        /// Converts an absolute top Z into whichever parameter drives the top. It reads the current
        /// base offset, so it must run after any base change. Example for a connected wall: top
        /// level at 14 and topZ 15 give a top offset of 1.
        /// </summary>
        static void WriteWallThickness(double topZ, Wall wall, Document doc)

        {

            var topZWith = topZ;



            var heightLevelConnetedParameter = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET);



            if (heightLevelConnetedParameter.IsReadOnly)

            {

                var baseOffsetLevelParameter = wall.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);

                var levelTobase = (doc.GetElement(wall.LevelId) as Level).ProjectElevation;

                var bot = baseOffsetLevelParameter.AsDouble();





                wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).Set(topZ - bot - levelTobase);

            }

            else

            {

                // WALL_HEIGHT_TYPE holds the id of the top constraint level, whose elevation turns
                // absolute Z into the offset.
                var topLevelId = wall.get_Parameter(BuiltInParameter.WALL_HEIGHT_TYPE).AsElementId();

                var levelTopHeight = (doc.GetElement(topLevelId) as Level).ProjectElevation;

                heightLevelConnetedParameter.Set(topZWith - levelTopHeight);

            }

        }



    }

}
