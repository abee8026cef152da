/*
 * Filters the vertex list in place, removing every vertex for which isPointInsidePerimeter, given
 * a copy of the perimeter curves and maxX, returns false.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using static GeometryUtil;

namespace telreDex
{
    public static class OutsidePerimeterPointsDeleter
    {
        public static void Run(List<XYZ> vertices, List<Curve> perimeter, double maxX)
        {
            List<Curve> bs = perimeter.Select(xxx => xxx).ToList();
            _ = vertices.RemoveAll(p => !p.isPointInsidePerimeter(bs, maxX));
        }
    }
}
