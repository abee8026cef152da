/*
 * Keeps an ordered list of curves and, for each curve, a set of sample points, and finds the
 * curves that lie between two picked points. The constructor fills the per-curve sets through
 * GetCurvePoints and flattens them into one point list. SplitBetween and SplitBetweenInPlace find
 * the curve nearest each point and pass it to jiw. SplitBetween then reads both directional paths
 * from the curve list, which FindPath walks forward with wraparound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;

using System.Windows.Forms;

using Autodesk.Revit.ApplicationServices;
using Application = Autodesk.Revit.ApplicationServices.Application;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

using System.Runtime.Versioning;

using System.Security.Cryptography;
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;


using View = Autodesk.Revit.DB.View;

using Line = Autodesk.Revit.DB.Line;
using ListBox = System.Windows.Controls.ListBox;
using Transform = Autodesk.Revit.DB.Transform;
using PolyLine = Autodesk.Revit.DB.PolyLine;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
#pragma warning disable CS0219
#pragma warning disable CS0414

internal sealed partial class CurveVertexMap
{
    private readonly IList<Curve> _curves;
    private readonly Dictionary<Curve, HashSet<XYZ>> _curvePoints;
    private readonly List<XYZ> _points;

    public CurveVertexMap(IList<Curve> curves)
    {
        _curves = curves;
        _curvePoints = BuildCurvePoints();
        _points = _curvePoints.SelectMany(x => x.Value).ToList();
    }

    public IList<Curve> GetCurves()
    {
        return _curves;
    }

    Dictionary<Curve, HashSet<XYZ>> BuildCurvePoints()
    {
        return GetCurves().Select(x => (x, GetCurvePoints(x))).ToDictionary(x => x.x, x => x.Item2.ToHashSet());
    }

    Dictionary<XYZ, int> BuildPointIndex()
    {
        return GetCurves()
            .Select(GetCurvePoints)
            .SelectMany(x => x)
            .Select((x, i) => (x, i))
            .ToDictionary(x => x.x, x => x.i);
    }

    /// <summary>
    /// Straight lines get evenly spaced points along their length. Every other curve type uses
    /// Revit's tessellation.
    /// </summary>
    IList<XYZ> GetCurvePoints(Curve a)
    {
        if (a is Line l)
        {
            return GetLinePoints(l);
        }

        return a.Tessellate();
    }

    IList<XYZ> GetLinePoints(Line a)
    {
        // Lines shorter than one internal unit keep their tessellated end points.
        if (a.Length < 1.0)
        {
            return a.Tessellate();
        }

        // Spacing never exceeds one unit. A line of length 3.5 gives count 4 and step 0.875, so
        // points fall at 0, 0.875, 1.75 and 2.625 from the start, followed by the exact end point,
        // five in all.
        var count = (int)(a.Length / 1.0) + 1;
        var maxCount = count + 1;
        var step = a.Length / count;
        var startPoint = a.GetEndPoint(0);

        var results = new List<XYZ>();
        var direction = (a.GetEndPoint(1) - a.GetEndPoint(0)).Normalize();
        for (var i = 0; i < maxCount - 1; i++)
        {
            var p = startPoint + i * direction * step;
            results.Add(p);
        }

        results.Add(a.GetEndPoint(1));
        return results;
    }

    public IList<SplitLine2> CreateSegmentList()
    {
        var result = new List<SplitLine2>();
        return result;
    }

    Curve FindCurve(XYZ p)
    {
        // Picks the shortest curve within one unit of the point, or null when none is that close.
        return GetCurves().Where(x => x.Distance(p) < 1.0).OrderBy(x => x.Length).FirstOrDefault();
    }

    public (IList<Curve>, IList<Curve>) SplitBetween(XYZ spt, XYZ ept)
    {
        var sc = FindCurve(spt);
        var ec = FindCurve(ept);
        // When both points sit on the same curve, that curve goes to jiw once with both points.
        // Otherwise each curve gets its own point.
        if (sc == ec)
        {
            jiw(sc, spt, ept);
        }
        else
        {
            jiw(sc, spt);
            jiw(ec, ept);
        }

        // The paths are read after the jiw calls, so they reflect the curve list as it stands at
        // that point.
        return GetBothPaths(spt, ept);
    }

    public void SplitBetweenInPlace(XYZ spt, XYZ ept)
    {
        var sc = FindCurve(spt);
        var ec = FindCurve(ept);
        if (sc == ec)
        {
            jiw(sc, spt, ept);
            return;
        }

        jiw(sc, spt);
        jiw(ec, ept);
    }


    public (IList<Curve>, IList<Curve>) GetBothPaths(XYZ spt, XYZ ept)
    {
        var p1 = FindPath(spt, ept);
        var p2 = FindPath(ept, spt);
        return (p1, p2);
    }

    IList<Curve> FindPath(XYZ spt, XYZ ept)
    {
        var spc = GetCurves()
                    .Where(x => x.Distance(spt) < 1.0)
                    .OrderBy(x => x.Length)
                    .FirstOrDefault();

        var epc = GetCurves()
                    .Where(x => x.Distance(ept) < 1.0)
                    .OrderBy(x => x.Length)
                    .FirstOrDefault();

        var sid = GetCurves().IndexOf(spc);
        var eid = GetCurves().IndexOf(epc);
        // A point with no curve within one unit yields an empty path.
        if (sid < 0 || eid < 0)
        {
            return new List<Curve>();
        }
        var rs = new List<int> { sid };
        // Steps forward from the start index, wrapping from the last curve to the first, until it
        // reaches the end index, and includes both end curves. With five curves, start 3 and end 1
        // give 3, 4, 0, 1, while the reverse call gives 1, 2, 3. Equal indices give a single
        // curve.
        for (var x = rs.Last(); x != eid; x = x == GetCurves().Count - 1 ? 0 : x + 1)
        {
            rs.Add(x == GetCurves().Count - 1 ? 0 : x + 1);
        }

        return rs.Select(index => GetCurves()[index]).ToList();
    }

    (Curve, IList<XYZ>) PairWithPoints(Curve a)
    {
        return (a, GetCurvePoints(a));
    }
}
