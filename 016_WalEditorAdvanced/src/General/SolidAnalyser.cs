/*
 * Works out a Correlation for walls paired with their solid lists by passing them with a top or
 * bottom location to CorelationGetter and returning its result unchanged.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Enums;
using WalEditorAdvanced.FamilyWork;

namespace WalEditorAdvanced.General
{
    internal static class SolidAnalyser
    {
        public static Correlation Run(
            List<(Wall, List<Solid>, List<Solid>)> wallsData,
            ISolidLocation solidLocation)
        {
            var correlation = CorelationGetter.Run(wallsData, solidLocation);

            return correlation;
        }

        /// <summary>
        /// Compares the direction from the first wall's midpoint to the last wall's midpoint with
        /// the direction from the first point to the last point, both after Z00. A negative dot
        /// product means opposite directions, so the list is reversed in place. Example: midpoints
        /// (0,0) to (10,0) and points (10,0) to (0,0) give -100, so the walls are reversed.
        /// </summary>
        private static void ReverseWallsIfCoordinateReverse(List<Wall> walls, List<XYZ> pts)
        {
            // Fewer than two walls give no direction to compare.
            if (walls.Count < 2)return;
            var vectorpts = 
                new iCurve(
                    walls.ZeroElem().ToiCurve().MidPoint().Z00(),
                    walls.LastElem().ToiCurve().MidPoint().Z00()).GetVector();

            var vectorBtm =
                new iCurve(
                    pts.ZeroElem().Z00(),
                    pts.LastElem().Z00()).GetVector();

            if(vectorpts.DotProduct(vectorBtm) < 0) walls.Reverse();
        }
    }
}
