/*
 * Finds the Revit elements under a rectangle in a view, given its two corners as System.Drawing
 * points.
 */
using System.Collections.Generic;
using System.Drawing;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.BoundingBoxIntersectorNS
{
    internal interface IBoundingBoxIntersector
    {
        IList<Autodesk.Revit.DB.Element> GetUnderRectangle(Autodesk.Revit.DB.View view,
            (Point startPoint, Point endPoint) rectanglePoints);
    }
}
