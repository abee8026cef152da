/*
 * Trims or extends a picked line, arc or ellipse so that it ends where it meets a boundary curve,
 * and splits two arcs at a shared crossing. A trim starts in TrimToReference or
 * TrimCurveWithFallback, which store the boundary in the detected field and then dispatch by curve
 * type. When the curve already crosses the boundary, the piece holding the pick, between crossings
 * and ends, is kept. When it does not, the curve is extended along its full circle, ellipse or
 * unbound line to the nearest crossing on the side the second pick favours. Every crossing query
 * goes through getRelatedPoints, so it depends on detected being set first, while IntersectArcs
 * and its helpers are static and use only the two arcs given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed partial class CurveTrimmer
{
    /// <summary>
    /// The curve to trim against is the boundary, tried as it is (upper) and, for the fallback, again
    /// (lower); the shapes come from the drawer's container.
    /// </summary>
    public CurveTrimmer(Document doc, Curve boundary)
    {
        this.doc = doc;
        this.upperCurve = boundary;
        this.lowerCurve = boundary;
        // The detector is resolved once at construction and turns a Reference into its curve in
        // getBoundCurve(Reference).
        this.detector = ServiceLocator.Get<IDirectShapeManager>();
    }

    private readonly Document doc;
    private readonly Curve upperCurve, lowerCurve;
    /// <summary>
    /// The boundary that every crossing query in getRelatedPoints measures against;
    /// TrimCurveWithFallback sets it to upperCurve, then to lowerCurve on a retry, so it must be
    /// set before any cut runs.
    /// </summary>
    private Curve detected;
    private readonly IDirectShapeManager detector;

    /// <summary>
    /// Makes an endless version of a curve: a line becomes an unbound line from its start along its
    /// direction, an arc or ellipse becomes the full 0 to 2π closed curve with the same frame, and
    /// a Hermite or NURBS spline becomes the unbound line through its two end points; any other
    /// type comes back unchanged.
    /// </summary>
    public static Curve ToUnboundCurve(Curve curve)
    {
        return curve switch
        {
            Line line => Line.CreateUnbound(line.GetEndPoint(0), line.Direction),
            Arc arc => Arc.Create(arc.Center, arc.Radius, 0, 2 * Math.PI, arc.XDirection, arc.YDirection),
            Ellipse ellipse => Ellipse.CreateCurve(ellipse.Center, ellipse.RadiusX, ellipse.RadiusY,
                ellipse.XDirection, ellipse.YDirection, 0, 2 * Math.PI),
            HermiteSpline hermiteSpline => Line.CreateUnbound(hermiteSpline.GetEndPoint(0),
                (hermiteSpline.GetEndPoint(1) - hermiteSpline.GetEndPoint(0)).Normalize()),
            NurbSpline nurbSpline => Line.CreateUnbound(nurbSpline.GetEndPoint(0),
                (nurbSpline.GetEndPoint(1) - nurbSpline.GetEndPoint(0)).Normalize()),
            _ => curve
        };
    }

    private Curve getBoundCurve(Reference tempref)
    {
        // Whatever curve the detector finds for the reference, null included, is passed straight
        // on.
        Curve curve = detector.FindCurve(tempref);
        return curve;
    }

    public Curve TrimToReference(Reference tempref)
    {
        Curve curve = getBoundCurve(tempref);
        // The reference's global point serves as both picks: the one choosing the piece to keep
        // and the one choosing the extension direction.
        Curve curve1 = TrimCurveWithFallback(curve, tempref.GlobalPoint, tempref.GlobalPoint);
        return curve1;
    }

    /// <summary>
    /// Dispatches a curve to its cut routine: an unbound curve is cut at its crossings, while bound
    /// arcs, lines and ellipses get their own trim-or-extend logic and any other bound type yields
    /// null.
    /// </summary>
    private Curve getBoundCurve(Curve refCurve, XYZ xyz, XYZ xyz2)
    {
        Curve? curve;

        // An unbound curve uses only the first pick and needs exactly two crossings with the
        // boundary.
        if (isTempCurve(refCurve))
        {
            curve = cut(refCurve, xyz);
        }
        else
        {
            switch (refCurve)
            {
                case null:
                    curve = null;
                    break;

                case Arc arc:
                    curve = cut(arc, xyz, xyz2);
                    break;

                case Line line:
                    curve = cut(line, xyz, xyz2);
                    break;

                case Ellipse ellipse:
                    curve = cut(ellipse, xyz, xyz2);
                    break;

                default:
                    curve = null;
                    break;
            }
        }

        return curve;
    }

    /// <summary>
    /// Trims a bound ellipse at crossings strictly inside its parameter range, or, with none,
    /// extends it around the full ellipse to a crossing, forward past the end or backward before
    /// the start.
    /// </summary>
    private Curve cut(Ellipse refCurve, XYZ xyz, XYZ xyz2)
    {
        // The 0.00001 margin drops crossings at the ends themselves, so an ellipse that already
        // ends on the boundary is treated as having no inside crossing.
        List<XYZ> intersections = getRelatedPoints(refCurve).Where(it =>
            refCurve.Project(it).Parameter > refCurve.GetEndParameter(0) + 0.00001 &&
            refCurve.Project(it).Parameter < refCurve.GetEndParameter(1) - 0.00001).ToList();

        bool hasInsideIntersection = ListHelper.IsNotEmpty(intersections);
        Curve curve;
        if (hasInsideIntersection)
        {
            curve = cut(refCurve, xyz, intersections);
        }
        else
        {
            XYZ? xDir = refCurve.XDirection;
            // With Y taken as Normal × XDirection the full ellipse runs in the same sense as the
            // original; the second full ellipse below uses the negated normal and so runs the
            // other way.
            XYZ vector = refCurve.Normal.CrossProduct(xDir).Normalize();
            Curve upperCurve = Ellipse.CreateCurve(refCurve.Center, refCurve.RadiusX, refCurve.RadiusY, xDir, vector, 0,
                2 * Math.PI);
            IList<XYZ> upperIntersections = getRelatedPoints(upperCurve).Where(it =>
                upperCurve.Project(it).Parameter > upperCurve.GetEndParameter(0) + 0.00001 ||
                upperCurve.Project(it).Parameter < upperCurve.GetEndParameter(1) - 0.00001).ToList();
            if (!ListHelper.IsNotEmpty(upperIntersections))
            {
                curve = null;
            }
            else
            {
                xDir = refCurve.XDirection;
                vector = refCurve.Normal.Negate().CrossProduct(xDir).Normalize();
                Curve lowerCurve = Ellipse.CreateCurve(refCurve.Center, refCurve.RadiusX, refCurve.RadiusY, xDir, vector,
                    0, 2 * Math.PI);
                // x and x2 anchor the search at the original end on the forward ellipse and at the
                // original start on the reverse one; crossing parameters are added to them below
                // before a point is evaluated.
                double x = upperCurve.Project(refCurve.GetEndPoint(1)).Parameter;
                List<double> list = upperIntersections.Select(it => upperCurve.Project(it).Parameter)
                    .Select(getInsideParameter).ToList();
                double x2 = lowerCurve.Project(refCurve.GetEndPoint(0)).Parameter;
                List<double> list2 = upperIntersections.Select(it => lowerCurve.Project(it).Parameter)
                    .Select(getInsideParameter).ToList();
                // num measures how far the second pick lies around the forward ellipse from the
                // end; a pick at the end itself gives 2π, which is snapped to 0 so it is not read
                // as a full turn away.
                double num = Math.Abs(2 * Math.PI - (upperCurve.Project(xyz2).Parameter - x));
                if (Math.Abs(num - 2 * Math.PI) < 0.00001)
                {
                    num = 0;
                }

                double num2 = Math.Abs(2 * Math.PI - (lowerCurve.Project(xyz2).Parameter - x2));
                if (Math.Abs(num2 - 2 * Math.PI) < 0.00001)
                {
                    num2 = 0;
                }

                // With a single crossing the side is decided only by the smaller of num and num2;
                // otherwise a side whose crossing parameters are all negative is taken first, and
                // the distance comparison settles the rest. The smallest parameter after sorting
                // is the crossing used.
                if (list2.Count == 1)
                {
                    curve = num < num2
                        ? createCurve2(refCurve, upperCurve, list.OrderBy(it => it).FirstOrDefault() + x)
                        : creatCurve(refCurve, lowerCurve, list2.OrderBy(it => it).FirstOrDefault() + x2);
                }
                else if (list.All(it => it < 0))
                {
                    curve = createCurve2(refCurve, upperCurve, list.OrderBy(it => it).FirstOrDefault() + x);
                }
                else if (list2.All(it => it < 0))
                {
                    curve = creatCurve(refCurve, lowerCurve, list2.OrderBy(it => it).FirstOrDefault() + x2);
                }
                else
                {
                    if (num < num2)
                    {
                        curve = createCurve2(refCurve, upperCurve, list.OrderBy(it => it).FirstOrDefault() + x);
                    }
                    else
                    {
                        curve = creatCurve(refCurve, lowerCurve, list2.OrderBy(it => it).FirstOrDefault() + x2);
                    }
                }
            }
        }

        return curve;
    }

    /// <summary>
    /// Extends the ellipse backward: the new piece runs from the point at the given parameter on
    /// the reversed ellipse up to the original end.
    /// </summary>
    private Curve creatCurve(Ellipse refCurve, Curve curve, double xyz)
    {
        Curve curve2 = cut(curve.Evaluate(xyz, false), refCurve.GetEndPoint(1), refCurve);
        return curve2;
    }

    /// <summary>
    /// Extends the ellipse forward: the new piece runs from the original start to the point at the
    /// given parameter on the forward ellipse.
    /// </summary>
    private Curve createCurve2(Ellipse refCurve, Curve curve, double xyz)
    {
        Curve curve2 = cut(refCurve.GetEndPoint(0), curve.Evaluate(xyz, false), refCurve);
        return curve2;
    }

    /// <summary>
    /// Bounds a full copy of the ellipse from point1 to point2 in the increasing parameter
    /// direction; a MakeBound failure, such as two coincident points, returns null.
    /// </summary>
    Curve cut(XYZ point1, XYZ point2, Ellipse ellipse)
    {
        try
        {
            Curve curve = Ellipse.CreateCurve(ellipse.Center, ellipse.RadiusX, ellipse.RadiusY,
                ellipse.XDirection, ellipse.YDirection, 0, 2 * Math.PI);
            double x = curve.Project(point1).Parameter;
            // tx lands in [0, 2π) for a non-negative parameter and in (0, 2π] for a negative one;
            // y2 is then moved into [tx, tx + 2π] so the span never runs backward. Example: tx = 5
            // and y = 1 give y2 = 1 + 2π ≈ 7.28, a span across the seam.
            var tx = getNewParameter(0, x, 2 * Math.PI);
            double y = curve.Project(point2).Parameter;
            double y2 = getNewParameter(tx, y, 2 * Math.PI);
            curve.MakeBound(tx, y2);
            return curve;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Shifts y by whole periods T so it ends just after x: below x it is raised until above x,
    /// otherwise it is lowered until below x + T. T must be positive or the loops never end.
    /// </summary>
    double getNewParameter(double x, double y, double T)
    {
        double result;
        if (y < x)
        {
            result = parameterBeforeDefault(x, y, T);
        }
        else
        {
            result = parameterAfterDefault(x + T, y, T);
        }

        return result;
    }

    double parameterAfterDefault(double x, double y, double T)
    {
        double result;
        while (true)
        {
            if (y < x)
            {
                result = y;
                break;
            }

            y -= T;
        }

        return result;
    }

    double parameterBeforeDefault(double x, double y, double T)
    {
        double result;
        while (true)
        {
            if (y > x)
            {
                result = y;
                break;
            }

            y += T;
        }

        return result;
    }

    /// <summary>
    /// Clones the curve and bounds it from x to y, adding one 2π turn to y when it is below x so
    /// the span wraps across the seam.
    /// </summary>
    Curve cut(Curve curve, double x, double y)
    {
        Curve curve2 = curve.Clone();
        if (y < x)
        {
            y += 2 * Math.PI;
        }

        curve2.MakeBound(x, y);
        return curve2;
    }

    /// <summary>
    /// Keeps the piece of the curve, between consecutive crossing and end parameters, that contains
    /// the pick's projection.
    /// </summary>
    Curve cut(Curve curve, XYZ xyz, List<XYZ> list)
    {
        // Only a bound non-line curve keeps its own end parameters; an unbound closed curve gets 0
        // and 2π, and a line adds no ends, so its pieces lie between crossings.
        bool hasEndParameter = curve.IsBound && curve is not Line;
        List<double> list2 = list.Select(it => curve.Project(it).Parameter).ToList();
        if (curve is not Line)
        {
            list2.Add(hasEndParameter ? curve.GetEndParameter(0) : 0);
            list2.Add(hasEndParameter ? curve.GetEndParameter(1) : 2 * Math.PI);
        }
        // Parameters within 0.00001 of each other count as one; with fewer than two left the loop
        // never runs and null is returned.
        List<double> parameters = list2
            .Distinct(new ToleranceComparer(0.00001))
            .OrderBy(it => it).ToList();
        // end is the index where the last span starts. For an unbound closed curve the first and
        // last spans are replaced by the span from parameters[end] to parameters[1] across the
        // seam. Example: crossings at 1 and 4 give [0, 1, 4, 2π]; a pick at 0.5 or 5 keeps 4 to 1
        // + 2π, and a pick at 2 keeps 1 to 4.
        int end = parameters.Count - 2;
        double target = curve.Project(xyz).Parameter;
        for (int i = 0; i < parameters.Count - 1; i++)
        {
            // This picks the first span whose upper limit is at or after the projected pick, which
            // is the piece that contains the pick. A line has only the one span between its crossings.
            if (target <= parameters[i + 1] || curve is Line)
            {
                Curve curve2 = curve.Clone();
                double x = (i == 0 && !hasEndParameter) ? parameters[end] : parameters[i];
                double y = (i == end) && !hasEndParameter ? parameters[1] : parameters[i + 1];
                if (!hasEndParameter && y < x)
                {
                    y += 2 * Math.PI;
                }

                curve2.MakeBound(x, y);
                return curve2;
            }
        }

        return null;
    }

    Curve cut(Curve curve, XYZ xyz)
    {
        // An unbound curve is cut only when it meets the boundary exactly twice; any other count
        // gives null.
        List<XYZ> list = getRelatedPoints(curve).ToList();
        Curve result;
        if (list.Count != 2)
        {
            result = null;
        }
        else
        {
            result = cut(curve, xyz, list);
        }

        return result;
    }

    /// <summary>
    /// True when the point lies across the span of the two points (its projection on the line
    /// through them falls between them); with fewer than two points every point counts.
    /// </summary>
    bool IsBetween(XYZ point, IList<XYZ> points)
    {
        if (points.Count < 2)
        {
            return true;
        }
        XYZ span = points[1] - points[0];
        // Both dot products being non-negative means the point is neither behind the first point
        // nor beyond the second, measured along the span.
        return (point - points[0]).DotProduct(span) >= 0 && (point - points[1]).DotProduct(span.Negate()) >= 0;
    }

    bool isTempCurve(Curve curve)
    {
        // A curve without end points is the kind that getBoundCurve cuts at its two crossings.
        bool result = !curve.IsBound;
        return result;
    }

    /// <summary>
    /// Trims a bound arc at its crossings, or, with none, extends it around the full circle to the
    /// nearest crossing on the side the second pick favours.
    /// </summary>
    Curve cut(Arc refCurve, XYZ point1, XYZ point2)
    {
        // points holds the arc's ends for IsBetween; for an unbound arc it stays empty and
        // IsBetween accepts every crossing.
        List<XYZ> points = refCurve.IsBound
            ? new List<XYZ> { refCurve.GetEndPoint(0), refCurve.GetEndPoint(1) }
            : new List<XYZ>();
        IList<XYZ> relatedPoints = getRelatedPoints(refCurve);
        List<XYZ> list = relatedPoints.ToList();
        Curve curve;
        if (ListHelper.IsNotEmpty(list))
        {
            curve = cut(refCurve, point1, list);
        }
        else
        {
            // The forward circle starts at the arc's end and turns the same way as the arc, so a
            // crossing's parameter on it is the angle past the end. The reverse circle below
            // starts at the arc's start and turns the other way.
            XYZ xDir = (refCurve.GetEndPoint(1) - (XYZ)refCurve.Center).Normalize();
            var upperCurve = Arc.Create(refCurve.Center, refCurve.Radius, 0,
                2 * Math.PI, xDir, (refCurve.Normal).CrossProduct(xDir).Normalize());
            // Only crossings lying between the arc's two ends, measured along its chord, are kept.
            List<XYZ> upperIntersections = getRelatedPoints(upperCurve).Where(it => IsBetween(it, points)).ToList();
            if (!ListHelper.IsNotEmpty(upperIntersections))
            {
                curve = null;
            }
            else
            {
                xDir = (refCurve.GetEndPoint(0) - (XYZ)refCurve.Center).Normalize();
                var lowerCurve = Arc.Create(refCurve.Center, refCurve.Radius, 0,
                    2 * Math.PI, xDir, (refCurve.Normal).Negate().CrossProduct(xDir).Normalize());
                List<double> list2 = upperIntersections.Select(it => upperCurve.Project(it).Parameter).ToList();
                List<double> list3 = upperIntersections.Select(it => lowerCurve.Project(it).Parameter).ToList();
                // a is the angle from point2 forward to the arc's end; a pick at the end itself
                // gives 2π, snapped to 0. a2 is the same measure toward the start on the reverse
                // circle, and the smaller one picks the side to extend.
                double a = Math.Abs(2 * Math.PI - upperCurve.Project(point2).Parameter);
                if (Math.Abs(a - 2 * Math.PI) < 0.00001)
                {
                    a = 0;
                }

                double a2 = Math.Abs(2 * Math.PI - lowerCurve.Project(point2).Parameter);
                if (Math.Abs(a2 - 2 * Math.PI) < 0.00001)
                {
                    a2 = 0;
                }

                if (list3.Count == 1)
                {
                    // After sorting, the first parameter is the crossing nearest the end, or the
                    // start, which is the one the extension reaches.
                    curve = a < a2 ? cutOther(refCurve, upperCurve, list2.OrderBy(it => it).ToList()) : cut(refCurve, lowerCurve, list3.OrderBy(it => it).ToList());
                }
                else if (list2.All(it => it < 0))
                {
                    curve = cutOther(refCurve, upperCurve, list2.OrderBy(it => it).ToList());
                }
                else if (list3.All(it => it < 0))
                {
                    curve = cut(refCurve, lowerCurve, list3.OrderBy(it => it).ToList());
                }
                else
                {
                    curve = a < a2 ? cutOther(refCurve, upperCurve, list2.OrderBy(it => it).ToList()) : cut(refCurve, lowerCurve, list3.OrderBy(it => it).ToList());
                }
            }
        }

        return curve;
    }

    /// <summary>
    /// Backward extension: a new arc from the crossing on the reverse circle to the original end,
    /// passing through the original start.
    /// </summary>
    Curve cut(Arc curve1, Arc curve2, List<double> parameters)
    {
        Curve curve = cut(curve2.Evaluate(parameters[0], false),
            curve1.GetEndPoint(1), curve1.GetEndPoint(0));
        return curve;
    }

    /// <summary>
    /// Forward extension: a new arc from the original start to the crossing, passing through the
    /// original end.
    /// </summary>
    Curve cutOther(Arc curve1, Arc curve2, List<double> parameters)
    {
        Curve curve = cut(curve1.GetEndPoint(0),
            curve2.Evaluate(parameters[0], false), curve1.GetEndPoint(1));
        return curve;
    }

    /// <summary>
    /// Builds an arc from point1 to point2 through point3; collinear or coincident points make
    /// Arc.Create throw and give null.
    /// </summary>
    Curve cut(XYZ point1, XYZ point2, XYZ point3)
    {
        try
        {
            Curve curve = Arc.Create(point1, point2, point3);
            return curve;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Trims a bound line at its crossings, or extends it along its unbound line to the nearest
    /// crossing past the end or before the start.
    /// </summary>
    Curve cut(Line curve, XYZ point1, XYZ point2)
    {
        List<XYZ> points = new List<XYZ>
        {
            curve.GetEndPoint(0),
            curve.GetEndPoint(1)
        };
        List<XYZ> relatedPoints = getRelatedPoints(curve).ToList();
        // flag holds only when one crossing lies within 0.00001 of both ends at once, which needs
        // a line shorter than 0.00002; such a line is returned unchanged.
        bool flag = relatedPoints.Any(it => points.All(it2 => it2.DistanceTo(it) < 0.00001));
        Curve curve2;
        Line upper;
        if (flag)
        {
            curve2 = curve;
        }
        else
        {
            bool hasIntersections = ListHelper.IsNotEmpty(relatedPoints);
            if (hasIntersections)
            {
                curve2 = cut(curve, relatedPoints, point1);
            }
            else
            {
                // The unbound line starts at the line's origin with the same direction, and its
                // crossing parameters are compared with the line's end parameters below.
                upper = Line.CreateUnbound(curve.Origin, curve.Direction);
                // Crossings at either end are dropped. As the bound line had no crossings, each
                // remaining one lies before the start or past the end, so in the mixed case below
                // both sides have at least one and the Max and Min in the helpers find a value.
                List<XYZ> list3 = getRelatedPoints(upper).Where(it => points.All(pt => pt.DistanceTo(it) > 0.00001))
                    .ToList();
                bool flag2 = !ListHelper.IsNotEmpty(list3);
                if (flag2)
                {
                    curve2 = null;
                }
                else
                {
                    List<double> param = list3.Select(upper.Project).Select(xyzOnCurve => xyzOnCurve.Parameter).ToList();
                    bool allPointIsOutside = param.All(par => par > curve.GetEndParameter(1));
                    if (allPointIsOutside)
                    {
                        curve2 = cutNewCurveOutside(curve, upper, param);
                    }
                    else
                    {
                        bool allPointIsBefore = param.All(par => par < curve.GetEndParameter(0));
                        if (allPointIsBefore)
                        {
                            curve2 = cut(curve, upper, param);
                        }
                        else
                        {
                            // With crossings on both sides, a second pick nearer the start extends
                            // backward and one nearer the end extends forward.
                            bool isP2CloserToStart = point2.DistanceTo(curve.GetEndPoint(0)) < point2.DistanceTo(curve.GetEndPoint(1));
                            curve2 = isP2CloserToStart
                                ? cut(curve, upper, param)
                                : cutNewCurveOutside(curve, upper, param);
                        }
                    }
                }
            }
        }

        return curve2;
    }

    /// <summary>
    /// Returns the segment between consecutive crossing or end parameters whose upper limit is at
    /// or after the pick, with 1e-6 slack. Example: a line from 0 to 10 with crossings at 3 and 7
    /// and a pick at 5 gives 3 to 7; a pick past the end by more than the slack gives null.
    /// </summary>
    Curve cut(Line refCurve, List<XYZ> list, XYZ newPoint)
    {
        List<double> param = list.Select(it
            => refCurve.Project(it).Parameter).ToList();
        param.Add(refCurve.GetEndParameter(0));
        param.Add(refCurve.GetEndParameter(1));
        List<double> sortParam = param
            .Distinct(new ToleranceComparer(0.00001))
            .OrderBy(it => it).ToList();
        double x = refCurve.Project(newPoint).Parameter;
        for (int num = 0; num < sortParam.Count - 1; num++)
        {
            if (x <= sortParam[num + 1] + 1e-6)
            {
                XYZ p1 = refCurve.Evaluate(sortParam[num], false);
                XYZ p2 = refCurve.Evaluate(sortParam[num + 1], false);
                // Pieces shorter than this fixed length are discarded as null.
                bool isVerySmallCurve = p1.DistanceTo(p2) < 0.0032808398950131233;
                Curve result = isVerySmallCurve ? null : Line.CreateBound(p1, p2);
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Extends backward: from the last crossing before the start, the one nearest it, to the
    /// original end; null when that crossing is within the fixed minimum length of the end.
    /// </summary>
    Curve cut(Line curve1, Line curve2, List<double> parameters)
    {
        XYZ endPoint = curve1.GetEndPoint(1);
        XYZ xyz = curve2.Evaluate(parameters.Where(it => it < curve1.GetEndParameter(0)).Max(), false);
        Curve curve;
        bool isSameAsCurve1End = endPoint.DistanceTo(xyz) < 0.0032808398950131233;
        if (isSameAsCurve1End)
        {
            curve = null;
        }
        else
        {
            curve = Line.CreateBound(xyz, endPoint);
        }

        return curve;
    }

    /// <summary>
    /// Extends forward: from the original start to the first crossing past the end; null when the
    /// new end is within the fixed minimum length of the start.
    /// </summary>
    Curve cutNewCurveOutside(Line curve1, Line curve2, List<double> parameters)
    {
        XYZ endPoint = curve1.GetEndPoint(0);
        XYZ xyz = curve2.Evaluate(parameters.Where(it => it > curve1.GetEndParameter(1)).Min(), false);
        Curve curve;
        bool isSameAsCurve1Start = endPoint.DistanceTo(xyz) < 0.0032808398950131233;
        if (isSameAsCurve1Start)
        {
            curve = null;
        }
        else
        {
            curve = Line.CreateBound(endPoint, xyz);
        }

        return curve;
    }

    private IList<XYZ> getRelatedPoints(Curve refCurve)
    {
        // Crossings are always taken against detected, so the result depends on which boundary
        // TrimCurveWithFallback last set.
        IList<XYZ> list = CurveIntersector.GetIntersections(detected, refCurve);
        return list;
    }

    /// <summary>
    /// Accepts a list only when it holds exactly one curve and that curve is a line, arc or
    /// ellipse; otherwise null.
    /// </summary>
    private Curve getValidCurve(IList<Curve> curveList)
    {
        Curve curve;
        bool flag = curveList.Count != 1;
        if (flag)
        {
            curve = null;
        }
        else
        {
            Curve curve2 = curveList.FirstOrDefault();
            bool flag2 = curve2 is not Line && curve2 is not Arc && curve2 is not Ellipse;
            if (flag2)
            {
                curve = null;
            }
            else
            {
                curve = curve2;
            }
        }

        return curve;
    }

    public Curve TrimCurveWithFallback(Curve refCurve, XYZ xyz, XYZ xyz2)
    {
        // The first pass uses upperCurve; only a null result triggers a second pass with
        // lowerCurve, which leaves detected set to lowerCurve afterwards.
        detected = upperCurve;
        Curve curve = getBoundCurve(refCurve, xyz, xyz2);
        bool flag = curve != null;
        Curve result;
        if (flag)
        {
            result = curve;
        }
        else
        {
            detected = lowerCurve;
            result = getBoundCurve(refCurve, xyz, xyz2);
        }

        return result;
    }

    /// <summary>
    /// Trims refArc so it ends at a crossing with arc and trims arc so it starts there; with no
    /// crossing on the bound arcs, the full circles are tried so either arc can be extended.
    /// Default (null, null) comes back when no crossing exists or a bound fails.
    /// </summary>
    public static (Arc, Arc) IntersectArcs(Arc refArc, Arc arc)
    {
        IList<XYZ> intersecionPoints = CurveIntersector.GetIntersections(refArc, arc);
        bool hasIntersection = intersecionPoints.Any();
        (Arc, Arc) result;
        if (hasIntersection)
        {
            result = splitArc(refArc, arc, intersecionPoints);
        }
        else
        {
            Arc curveAsArc = ToUnboundCurve(refArc) as Arc;
            Arc curveAsArc2 = ToUnboundCurve(arc) as Arc;
            IList<XYZ> points = CurveIntersector.GetIntersections(curveAsArc, curveAsArc2);
            bool noIntersection = !points.Any();
            if (noIntersection)
            {
                result = default((Arc, Arc));
            }
            else
            {
                // Of the circle crossings, the one farthest forward from refArc's start is kept,
                // so refArc runs from its start to that point and arc from that point to its own
                // end.
                double startPar = curveAsArc.Project(refArc.GetEndPoint(0)).Parameter;
                XYZ maxParPoint = points.Aggregate((xyz, xyz2) => getArcLength(xyz, curveAsArc, startPar) > getArcLength(xyz2, curveAsArc, startPar) ? xyz : xyz2);
                double parameter = curveAsArc.Project(maxParPoint).Parameter;
                Arc arc2 = splitArc(curveAsArc, startPar, parameter);
                bool createCurve1OutOfBound = arc2 == null;
                if (createCurve1OutOfBound)
                {
                    result = default((Arc, Arc));
                }
                else
                {
                    double parameter2 = curveAsArc2.Project(maxParPoint).Parameter;
                    Arc arc3 = splitArc(curveAsArc2, parameter2, curveAsArc2.Project(arc.GetEndPoint(1)).Parameter);
                    bool createCurve2OutOfBound = arc3 == null;
                    if (createCurve2OutOfBound)
                    {
                        result = default((Arc, Arc));
                    }
                    else
                    {
                        result = (arc2, arc3);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Forward angle from baseParameter to the point, in (0, 2π]: a point exactly at the base
    /// counts as a full turn. Example: base 5 and a point at 1 give 1 − 5 + 2π ≈ 2.28.
    /// </summary>
    private static double getArcLength(XYZ xyz, Arc baseref, double baseParameter)
    {
        double par = baseref.Project(xyz).Parameter - baseParameter;
        double result = (par > 0) ? par : par + 2 * Math.PI;
        return result;
    }

    private static (Arc, Arc) splitArc(Arc refCurve, Arc arc, IList<XYZ> intersecionPoints)
    {
        double x = refCurve.GetEndParameter(0);
        // Aggregate keeps the crossing with the larger forward angle from refCurve's start, taking
        // the second of two equal ones.
        XYZ xyz = intersecionPoints.Aggregate((p1, p2) => getArcLength(p1, refCurve, x) > getArcLength(p2, refCurve, x) ? p1 : p2);
        Arc? curve;
        curve = splitArc(refCurve, x, refCurve.Project(xyz).Parameter);
        bool flag = curve == null;
        (Arc, Arc) result;
        if (flag)
        {
            result = default;
        }
        else
        {
            double parameter = arc.Project(xyz).Parameter;
            Arc arc2 = splitArc(arc, parameter, arc.GetEndParameter(1));
            bool flag2 = arc2 == null;
            if (flag2)
            {
                result = default;
            }
            else
            {
                result = (curve, arc2);
            }
        }

        return result;
    }

    /// <summary>
    /// Bounds a copy of the arc from x to y, moving y one turn up when it is below x; a failed
    /// bound, or a clone that is not an Arc, gives null.
    /// </summary>
    private static Arc? splitArc(Arc curve, double x, double y)
    {
        bool flag = y < x;
        if (flag)
        {
            y += 2 * Math.PI;
        }

        try
        {
            Curve curve2 = curve.Clone();
            curve2.MakeBound(x, y);
            Arc? result = curve2 as Arc;
            return result;
        }
        catch
        {
            Arc result = null;
            return result;
        }
    }

    /// <summary>
    /// A parameter of the closed boundary brought into its parameter range (one period forward or
    /// back).
    /// </summary>
    private double getInsideParameter(double parameter)
    {
        // The range comes from the boundary field upperCurve, not from any local curve of the same
        // name in the caller. Example: a range of 0 to 2π and a parameter of −1 give −1 + 2π ≈
        // 5.28.
        double start = upperCurve.GetEndParameter(0);
        double end = upperCurve.GetEndParameter(1);
        double period = end - start;
        // A zero or negative period would make the loops below endless, so the parameter is
        // returned unchanged.
        if (period <= 0) return parameter;
        while (parameter < start) parameter += period;
        while (parameter > end) parameter -= period;
        return parameter;
    }
}
