/*
 * Groups the loops that share one elevation and caches that height and the summed area of loops
 * whose flag is false.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Terracing.CurveFunctions;

namespace Terracing.Entities
{
    public class ContourLevel
    {
        public List<(CurveLoop, bool)> Contours = new List<(CurveLoop, bool)>();
        public double AreaNonHoles = 0;
        public double Z = 0;

        public ContourLevel(List<(CurveLoop, bool)> contours)
        {
            Contours = contours;
            // The height is read from the first curve of the first loop, so all loops are assumed
            // planar at one Z; an empty list makes First throw.
            Z = contours.First().Item1.First().GetEndPoint(0).Z;
            AreaNonHoles = contours.Where(x => !x.Item2).Sum(x => CurveFunctions.CurveFunctions.GetArea(x.Item1));
        }
    }
}
