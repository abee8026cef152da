/*
 * Turns a sequence of points into Revit curves in one of two ways: RentaVex builds a curve loop
 * from the points, or each point is joined to the next by a straight line. Simplify dispatches on
 * SimplifyType and throws ArgumentOutOfRangeException for any other value. Both paths write the
 * mode in use to CurrentState.SimplifyType. The RentaVex path writes RentaVex first and falls back
 * to the line path if anything in it throws, and that fallback overwrites the mode with Line. When
 * RentaVex returns a single unbound arc, two half-circle arcs take its place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using PasteCurb.Common.DTOClasses;
using PasteCurb.Common.Enumerations;
using Autodesk.Revit.DB;
using RentaVex;
using PasteCurb.Entities.Storages;
using PasteCurb.Utils.GeomUtilsNS;
using Document = Autodesk.Revit.DB.Document;

namespace PasteCurb.Entities.CurbCreatorNS.CurveSimplifierNS;

public class CurveSimplifierFromSydenix : ICurveSimplifier
{
    private Document doc;

    public IList<Curve> Simplify(IList<XYZ> points, SimplifyType simplifyType, Document doc)
    {
        this.doc = doc;
        return simplifyType switch
        {
            SimplifyType.RentaVex => ProceedRentaVex(points),
            SimplifyType.Line    => ProceedLine(points),
            _                    => throw new ArgumentOutOfRangeException(nameof(simplifyType), simplifyType, null)
        };
    }


    private IList<Curve> ProceedLine(IList<XYZ> points)
    {
        // Records the mode actually used, so a failed arc fit shows up downstream as Line rather
        // than RentaVex.
        CurrentState.SimplifyType = SimplifyType.Line;
        return Line(points);
    }


    /// <summary>
    /// Any exception from building the loop, converting it or checking the arc is caught, so
    /// callers get either the RentaVex curves or the polyline. An exception thrown by the polyline
    /// fallback itself propagates.
    /// </summary>
    private IList<Curve> ProceedRentaVex(IList<XYZ> points)
    {
        try
        {
            CurrentState.SimplifyType = SimplifyType.RentaVex;
            var curveLoop = new RentaVex.RentaVex(
                    0.0032808398950131233,
                    12)
               .ToCurveLoop(points.ToList(), false);

            var curves = curveLoop.ToList();

            return CheckArcIncorrectSituation(curves);
        }
        catch(Exception)
        {
            return ProceedLine(points);
        }
    }

    /// <summary>
    /// Produces Count − 1 lines, each joining a point to the next, so five points give four lines
    /// and zero or one point gives an empty list. Two consecutive points closer than Revit's
    /// short-curve tolerance make Line.CreateBound throw.
    /// </summary>
    private IList<Curve> Line(IList<XYZ> points)
    {
        var retVal = new List<Curve>();
        for(var i = 0; i < points.Count - 1; i++)
        {
            var point1 = points[i];

            var point2 = points[i + 1];

            var curve = Autodesk.Revit.DB.Line.CreateBound(point1, point2);
            retVal.Add(curve);
        }

        return retVal;
    }

    private XYZ NextPoint(int i,
        IList<XYZ> points)
    {
        var p1      = points[i];
        for(var j = i + 1; j < points.Count; j++)
        {
            var pNext = points[j];
            if(p1.DistanceTo(pNext) > 0.004)
            {
                return pNext;
            }
        }

        return null;
    }


    private void SaveToFile(IList<XYZ> points)
    {
        var file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Debug\\" + DateTime.Now.DayOfYear.ToString());
        using var streamWriter = new StreamWriter(file, false);
        foreach(var point in points)
        {
            streamWriter.WriteLine(point.X.ToString(CultureInfo.InvariantCulture) + " " + point.Y.ToString(CultureInfo.InvariantCulture) + " " + point.Z.ToString(CultureInfo.InvariantCulture));
        }
    }


    /// <summary>
    ///     Исправляет вырожденный случай, когда RentaVex отдаёт Arc с нулевым полным углом. В таком случае мы заменяем его
    ///     на окружность с Radius
    /// </summary>
    /// <param name="curves"></param>
    /// <returns></returns>
    private IList<Curve> CheckArcIncorrectSituation(IList<Curve> curves)
    {
        // Only exactly one curve that is an unbound arc gets replaced. Several curves, or a single
        // bound arc or line, are returned as given.
        if(curves.Count == 1)
        {
            if(curves[0] is Arc arc)
            {
                if(!arc.IsBound)
                {
                    return CreateFullCircle(arc);
                }
            }
        }

        return curves;
    }

    /// <summary>
    /// The halves span 0 to π and π to 2π in the XY plane through the original center, whatever
    /// plane the unbound arc had. For center (0,0,0) and radius 2, the first half runs from (2,0,0)
    /// through (0,2,0) to (-2,0,0), and the second returns through (0,-2,0).
    /// </summary>
    private IList<Curve> CreateFullCircle(Arc arc)
    {
        var center = arc.Center;
        var radius = arc.Radius;
        return new List<Curve>
        {
            Arc.Create(center, radius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY),
            Arc.Create(center, radius, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY)
        };
    }

    private void DebugGetTaggedPoints(IList<XYZ> points)
    {
        using var transaction = new Transaction(doc);
        transaction.Start("Simplify");
        foreach(var point in points)
        {
            GeomUtils.CreateDirectShape(doc, Point.Create(point));
        }

        transaction.Commit();
    }
}
