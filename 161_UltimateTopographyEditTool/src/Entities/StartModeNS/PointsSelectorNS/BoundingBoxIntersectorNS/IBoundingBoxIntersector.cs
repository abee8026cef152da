/*
 * Declares a lookup of Elements under a screen rectangle in a View, with the rectangle given as a
 * named pair of System.Drawing points.
 */
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.DB;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.BoundingBoxIntersectorNS
{
    interface IBoundingBoxIntersector
    {
        IList<Element> GetUnderRectangle(View view, (Point startPoint, Point endPoint) rectanglePoints);
    }
}
