using System.Collections.Generic;
using Autodesk.Revit.DB;

public static class GeometryUtil
{
    /// <summary>
    /// Whether the point lies inside the closed perimeter, by the ray test of isPointInsidePerimeter.
    /// </summary>
    public static bool isPointInsidePerimeter(this XYZ p, List<Curve> perimeter, double maxX) => telreDex.PoinsWorks.isPointInsidePerimeter.Run(p, perimeter, maxX);
}
