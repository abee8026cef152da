/*
 * Declares conversions between screen and model coordinates. Two overloads return an XYZ, taking
 * either a screen Point or raw doubles with a UIView and a View.
 */
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.CoordinateTransformerNS
{
    interface ICoordinateTransformer
    {
        XYZ FromScreenToRevit(UIDocument uiDocument, Point p);
        XYZ FromScreenToRevit(UIView uiView, View view, double x, double y);
        /// <summary>
        /// Returns Point? rather than Point, so every caller must handle a null result.
        /// </summary>
        Point? FromRevitToScreen(UIDocument uiDocument, XYZ point);
    }
}
