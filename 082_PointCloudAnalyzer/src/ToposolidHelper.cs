/*
 * Helpers for Toposolids. FindToposolidType returns the document's first ToposolidType, or null if
 * there is none. SplitToposolid cuts a Toposolid with one line across the middle of its bounding
 * box. When the split returns nothing or throws, it returns the original element in a one-item
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

internal static partial class ToposolidHelper
{

    public static ElementType FindToposolidType(Document a)
    {
        return new FilteredElementCollector(a).OfClass(typeof(ToposolidType)).Cast<ElementType>()
            .FirstOrDefault();
    }


    public static List<Element> SplitToposolid(Element a)
    {
        var b = new List<Element>();
        var c = GeometryExtensions.ToposolidLoops(a);

        // The cutting line is placed at the height of the start point of the first edge of the
        // first loop.
        var d = c.First().First().GetEndPoint(0).Z;

        var e = a.Document;
        var f = a.get_Geometry
            (new Options
                { ComputeReferences = true, IncludeNonVisibleObjects = true }).OfType<Solid>().FirstOrDefault();
        var g = f.GetBoundingBox();

        // The bounding box is widened by 5 internal units on every side so the line reaches past
        // the element. The line then runs along Y through the box's center X.
        var h = 5;
        var j = g.Transform.OfPoint(g.Min) - new XYZ(1, 1, 1) * h;
        var k = g.Transform.OfPoint(g.Max) + new XYZ(1, 1, 1) * h;
        var l = (j + k) / 2;

        var m = new XYZ(l.X, j.Y, d);
        var n = new XYZ(l.X, k.Y, d);

        var o = Line.CreateBound(m, n);
        CurveLoop p = CurveLoop.Create(new List<Curve> { o });
        try
        {
            using (var q = new Transaction(e))
            {
                q.Start(ResourceStrings.GetString(
                    1498865448));

                b = ((Toposolid)a).Split(new List<CurveLoop> { p }).Select(s => e.GetElement(s)).ToList();

                q.Commit();
            }
        }
        catch (Exception)

        {
        }

        if (!b.HasItems())
        {
            b.Add(a);
        }

        return b;
    }
}
