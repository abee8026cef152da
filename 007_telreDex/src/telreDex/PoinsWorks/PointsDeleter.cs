/*
 * Removes reper points that crowd each other or a boundary point, recording each removed point, as
 * a clone, against the point that stands in for it. The in-list pass runs first, so close reper
 * points collapse before boundary matching; all distances compare Z00 values against 0.5.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;


namespace telreDex.PoinsWorks
{
    public static class PointsDeleter
    {
        public static void DeleteNearbyReperPoints(List<XYZ> vertReper, List<XYZ> vertBoundary, ref Dictionary<XYZ, XYZ> DeletedvertReper)
        {
            Deleter_In_List(vertReper, ref DeletedvertReper);
            Deleter_Out_List(vertReper, vertBoundary, ref DeletedvertReper);
        }

        static private void Deleter_Out_List(List<XYZ> vertReper, List<XYZ> vertBoundary, ref Dictionary<XYZ, XYZ> DeletedvertReper)
        {
            for (int i = 0; i < vertReper.Count; i++)
            {
                List<XYZ> Points = vertBoundary.Select(xx => xx).ToList();
                XYZ p = vertReper[i].Z00();
                IEnumerable<XYZ> who = Points.Where(xx => xx.Z00().DistanceTo(p) < 0.5);
                if (who.Any())
                {
                    DeletedvertReper.Add(vertReper[i].Clone(), who.First());
                    vertReper.RemoveAt(i);
                    i--;
                }
            }
        }
        static private void Deleter_In_List(List<XYZ> vertReper, ref Dictionary<XYZ, XYZ> DeletedvertReper)
        {
            List<XYZ> Scanned = new List<XYZ>();
            // The bound Count - 1 means the last point is never removed here, so each close
            // cluster keeps its final member: for A, B, C all within 0.5, A then B are removed and
            // C stays.
            for (int i = 0; i < vertReper.Count - 1; i++)
            {
                XYZ p = vertReper[i];
                IEnumerable<XYZ> who = vertReper.Where(xx => xx != p &&  xx.Z00().DistanceTo(p.Z00()) < 0.5);
                if (who.Any())
                {
                    Scanned.Add(vertReper[i].Clone());
                    vertReper.RemoveAt(i);
                    i--;
                }
            }
            // Each removed point is mapped to a surviving neighbour; if its neighbours were all
            // removed too (A near B, B near C, A far from C), it gets no entry.
            for (int i = 0; i < Scanned.Count; i++)
            {
                XYZ p = Scanned[i];
                IEnumerable<XYZ> who = vertReper.Where(xx => xx != p && xx.Z00().DistanceTo(p.Z00()) < 0.5);
                if (who.Any())
                {
                    DeletedvertReper.Add(p.Clone(), who.First());
                }
            }
        }
    }
}
