/*
 * Outline helpers that grow an outline along given directions and find its midpoint.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PluginLib.Extensions
{
    public static class OutlineExtensions
    {
        public static Outline _ExtendOutline(this Outline @out, double dist, params XYZ[] directions)
        {
            // Each corner is shifted by dist along every direction, and all points feed
            // GetOutlineByPoints. For example, (0,0,1) with dist 2 adds both corners raised by 2.
            // Directions that aren't unit length scale dist.
            var tmppoints = new List<XYZ>() {@out.MaximumPoint, @out.MinimumPoint};

            var points = new List<XYZ>()
            {
                tmppoints[0], tmppoints[1],
            };
            foreach (var dst in directions)
                foreach (var point in tmppoints)
                {
                    points.Add(point.Add(dst * dist));
                }

            var outline = points.GetOutlineByPoints();

            return outline;
        }

        public static XYZ Mid(this Outline @out)
        {
            var line = Line.CreateBound(@out.MaximumPoint, @out.MinimumPoint);
            var mid = line.Midpoint();
            return mid;
        }
    }
}
