using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The model elements of the view under a rectangle drawn on the screen: the rectangle's corners are taken from the
/// view's window to its zoom corners (a plan: the window's left-bottom is the first corner), and the elements whose
/// boxes meet the rectangle, at any height, are given.
/// </summary>
internal sealed class ModelElementCollector : ElementCollector
{
    public IList<Element> FromUidocumentView(View view, (Point, Point) screenCorners)
    {
        Document document = view.Document;
        UIView uiView = new UIDocument(document).GetOpenUIViews().FirstOrDefault(v => v.ViewId == view.Id);
        if (uiView == null)
            return new List<Element>();
        XYZ first = ToModel(uiView, screenCorners.Item1);
        XYZ second = ToModel(uiView, screenCorners.Item2);
        var outline = new Outline(
            new XYZ(Math.Min(first.X, second.X), Math.Min(first.Y, second.Y), double.MinValue / 2),
            new XYZ(Math.Max(first.X, second.X), Math.Max(first.Y, second.Y), double.MaxValue / 2));
        return new FilteredElementCollector(document, view.Id)
            .WhereElementIsNotElementType()
            .WherePasses(new BoundingBoxIntersectsFilter(outline))
            .Where(e => e.Category?.CategoryType == CategoryType.Model)
            .ToList();
    }

    private static XYZ ToModel(UIView uiView, Point point)
    {
        Rectangle window = uiView.GetWindowRectangle();
        IList<XYZ> corners = uiView.GetZoomCorners();
        double u = (point.X - window.Left) / (double)(window.Right - window.Left);
        double v = (window.Bottom - point.Y) / (double)(window.Bottom - window.Top);
        return new XYZ(corners[0].X + u * (corners[1].X - corners[0].X), corners[0].Y + v * (corners[1].Y - corners[0].Y), 0);
    }
}
