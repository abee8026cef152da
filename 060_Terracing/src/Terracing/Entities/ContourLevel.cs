/*
 * Holds one elevation's contour loops, each flagged true when it is not a hole.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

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
            // The list must not be empty, since First throws on an empty sequence.
            Z = Contours.First().Item1.First().GetEndPoint(0).Z;
            AreaNonHoles = Contours.Where(x => x.Item2).Sum(x => x.Item1.GetExactArea());
        }
        
    }
}
