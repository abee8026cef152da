/*
 * Wraps one Revit Curve in the public field C and adds geometry helpers: type tests, end and
 * middle points taken from tessellation, moving to one elevation, intersection, overlap and
 * containment tests, joining of touching curves, offsets, trimming between two points, and drawing
 * as model curves. Init sets a static flag, shared by every instance, that picks the Revit
 * Intersect overload used by IntersectEnv; until Init runs the older overload is used. Most
 * methods wrap C or another curve through NiC, which keeps the same Curve reference and draws
 * nothing, and then call the wrapper's methods. Arc trimming and arc sampling go through
 * CreateArcLengthFromStart, IsStartAngleOk, From2DTo3D and GetStartAngle, which turn arc lengths
 * into points around the arc's center in the XY plane.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// C may be null. The two-point constructor leaves it null for nearly coincident points. The typed
/// two-point constructor leaves it null when no type branch matches or an exception is thrown. Most
/// members read C without a null check.
/// </summary>
public class iCurve
{
    /// <summary>
    /// Public and writable. CreateTransformed and SetStartPoint replace it, and MakeUnbound changes
    /// the referenced curve itself, so every wrapper sharing that reference sees the change.
    /// </summary>
    public Curve C;
    /// <summary>
    /// Shared by all instances. True selects IntersectNew; false, the value until Init runs,
    /// selects IntersectOld.
    /// </summary>
    private static bool _newInterMethod;

    /// <summary>
    /// Needs the running UIApplication. VersionNumber is parsed with the invariant culture, and the
    /// flag stays false if parsing fails. A parsed value above 2025 sets it true; 2025 or below
    /// leaves it false.
    /// </summary>
    public static void Init(UIApplication uiApp)
    {
        _newInterMethod = false;
        int lVersionNumber;
        if (int.TryParse(uiApp.Application.VersionNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out lVersionNumber))
        {
            _newInterMethod = lVersionNumber > 2025;
        }
    }

    /// <summary>
    /// Returns the 3D intersection points of the two curves and never null: the list is empty
    /// unless Revit reports Overlap. Callers that want crossings in plan only move both curves to
    /// one elevation first, as IsIntersection does.
    /// </summary>
    public IList<XYZ> IntersectEnv(Curve firstCurve, Curve secondCurve)
    {
        IList<XYZ> lResult;
        if (_newInterMethod)
        {
            lResult = IntersectNew(firstCurve, secondCurve);
        }
        else
        {
            lResult = IntersectOld(firstCurve, secondCurve);
        }

        return lResult;
    }

    private IList<XYZ> IntersectOld(Curve firstCurve, Curve secondCurve)
    {
        IList<XYZ> lRet;
        // Serves only as the out argument; Intersect assigns the array it fills.
        var iResultArray = new IntersectionResultArray();
        // Only SetComparisonResult.Overlap yields points; every other result, such as Disjoint,
        // returns an empty list.
        if (((SetComparisonResult)firstCurve.Intersect(secondCurve, out iResultArray)).Equals(
            SetComparisonResult.Overlap))
        {
            // One XYZPoint per IntersectionResult, kept in array order; callers that use
            // FirstOrDefault take the first one.
            var result = from s in iResultArray.Cast<IntersectionResult>() select s.XYZPoint;
            lRet = result.ToList();
        }
        else
        {
            lRet = new List<XYZ>();
        }

        return lRet;
    }

    private IList<XYZ> IntersectNew(Curve firstCurve, Curve secondCurve)
    {
        IList<XYZ> lRet;

        // The Detailed option makes the result carry overlap data; GetOverlaps lists one
        // CurveOverlapPoint per point found, and only its Point is kept.
        CurveIntersectResult lResult = firstCurve.Intersect(secondCurve, CurveIntersectResultOption.Detailed);
        if (lResult.Result.Equals(SetComparisonResult.Overlap))
        {
            IList<CurveOverlapPoint> lOverlaps = lResult.GetOverlaps();
            lRet = lOverlaps.Select(x => x.Point).ToList();
        }
        else
        {
            lRet = new List<XYZ>();
        }

        return lRet;
    }

    /// <summary>
    /// Stores crv itself without cloning, so changes made through this wrapper reach every holder
    /// of the same Curve. A non-null doc draws it at once through ConstructorDraw.
    /// </summary>
    public iCurve(Curve crv, Document doc = null)
    {
        C = crv;
        ConstructorDraw(doc);
    }

    public iCurve(XYZ pStart, XYZ pEnd, Document drawdoc = null, double eps = 0.0001)
    {
        // Below eps (default 0.0001), C is set to null and nothing is drawn; otherwise C is a
        // bound line from pStart to pEnd.
        if (pStart.DistanceTo(pEnd) < eps)
        {
            C = null;
        }
        else
        {
            C = Line.CreateBound(pStart, pEnd);
            ConstructorDraw(drawdoc);
        }
    }

    public iCurve(Element El, Document drawdoc = null)
    {
        // The element's Location must be a LocationCurve or the cast throws. The curve is cloned,
        // so C is a separate object from the element's location geometry.
        Curve tmpCrv = ((LocationCurve)El.Location).Curve.Clone();
        C = tmpCrv;
        ConstructorDraw(drawdoc);
    }

    public iCurve(Curve crv, double Z, Document drawdoc = null)
    {
        // C becomes the curve moved to elevation Z by CurveUp, which returns null for a chord
        // whose ends nearly coincide in XY.
        C = CurveUp(crv, Z, "iCurve.new(crv As Curve, Z As Double)");
        ConstructorDraw(drawdoc);
    }

    public iCurve(XYZ p, double Z = 100, Document drawdoc = null)
    {
        // Vertical line from p up by Z, or down if Z is negative. Z = 0 gives a zero-length line,
        // which Line.CreateBound rejects.
        C = Line.CreateBound(p, ZUp(p, p.Z + Z));
        ConstructorDraw(drawdoc);
    }

    public iCurve(Ellipse el, double gep0, double gep1, Document drawdoc = null)
    {
        // Same center, radii and axes as el, with gep0 and gep1 as the new end parameters, which
        // trims or extends the ellipse.
        C = Ellipse.CreateCurve(el.Center, el.RadiusX, el.RadiusY, el.XDirection, el.YDirection, gep0, gep1);
        ConstructorDraw(drawdoc);
    }

    public iCurve(iCurve iEl, double gep0, double gep1, Document drawdoc = null)
    {
        // iEl must hold an Ellipse, because ToEllipse is a direct cast.
        Ellipse tmpEl = iEl.ToEllipse();
        C = Ellipse.CreateCurve(tmpEl.Center, tmpEl.RadiusX, tmpEl.RadiusY, tmpEl.XDirection, tmpEl.YDirection, gep0, gep1);
        ConstructorDraw(drawdoc);
    }

    public iCurve(XYZ pStart, XYZ pEnd, Curve Crv, double eps = 0.001)
    {
        // Builds a piece of Crv's shape between pStart and pEnd. The four type checks run one
        // after another, and only the one matching Crv's exact type assigns C. Any exception is
        // caught, which leaves C as already assigned, or null if nothing was assigned.
        try
        {
            if (NiC(Crv).isLine()) 
            {
                // For a line, the result is the straight segment between the two points, whether
                // or not they lie on Crv.
                C = Line.CreateBound(pStart, pEnd);
            }

            if (NiC(Crv).isArc()) 
            {
                // Arc path: CreateArcBy2Points returns an arc through both points and a point on
                // Crv, or null.
                C = CreateArcBy2Points(pStart, pEnd, Crv);
            }

            if (NiC(Crv).isEllipse()) 
            {
                // Ellipse path keeps Crv's center, radii and axes and changes only the parameter
                // range.
                C = CreateEllipseBy2Points(pStart, pEnd, NiC(Crv));
            }

            if (NiC(Crv).isHermiteSpline()) 
            {
                // Spline path builds a new spline from the control points that lie between the two
                // positions.
                C = CreateHermitsplineBy2Points(pStart, pEnd, NiC(Crv));
            }
        }
        catch (Exception ex)
        {
            string str = ex.Message;
        }
    }

    public iCurve(XYZ pStart, XYZ pEnd, iCurve iCrv, double eps = 0.001) : this(pStart, pEnd, iCrv.C)
    {
    }

    public iCurve(XYZ pStartArc, XYZ pEndArc, XYZ pMiddleArc)
    {
        // Revit's three-point Arc.Create takes the two ends first and a point on the arc third, so
        // pMiddleArc must lie on the wanted arc between them. Unlike the other constructors, this
        // one draws nothing.
        C = Arc.Create(pStartArc, pEndArc, pMiddleArc);
    }

    private void ConstructorDraw(Document drawdoc)
    {
        // Draws only when a document is given. Draw creates model curves, so the caller needs an
        // open transaction on that document.
        if (!Information.IsNothing(drawdoc))
        {
            Draw(drawdoc);
        }
    }

    public XYZ Z0(XYZ p)
    {
        // Drops the height: (3, 4, 7) becomes (3, 4, 0).
        return new XYZ(p.X, p.Y, 0);
    }

    public XYZ ZUp(XYZ p, double Z)
    {
        // Keeps X and Y and replaces Z with the given value; Z is not an offset.
        return new XYZ(p.X, p.Y, Z);
    }
    
    /// <summary>
    /// Returns a new curve at constant elevation Z, built by type. Any type other than Ellipse,
    /// HermiteSpline or a cyclic curve becomes a straight chord between its first and last
    /// tessellated points.
    /// </summary>
    public Curve CurveUp(Curve crv, double Z = 0, string From = "")
    {
        Curve CrvUp;
        if (crv.GetType() == typeof(Ellipse))
        {
            var thisEl = (Ellipse)crv;
            // Only the center's Z changes. Axes, radii and end parameters are kept, so a tilted
            // ellipse keeps its tilt.
            CrvUp = Ellipse.CreateCurve(ZUp(thisEl.Center, Z), thisEl.RadiusX, thisEl.RadiusY, thisEl.XDirection, thisEl.YDirection, thisEl.GetEndParameter(0), thisEl.GetEndParameter(1));
        }
        else if (crv.GetType() == typeof(HermiteSpline))
        {
            var thisSp = (HermiteSpline)crv;
            // Each tessellated point gets Z, and a non-periodic spline is fitted through these
            // points. The result passes through the tessellation points, not through the original
            // control points.
            CrvUp = HermiteSpline.Create(thisSp.Tessellate().Select(p => ZUp(p, Z)).ToList(), false);
        }
        else if (crv.IsCyclic)
        {
            // Cyclic curves that reach here, such as arcs, are rebuilt as arcs through three
            // tessellated points at Z: the first and last as ends and the second as the point on
            // the arc. Each Tessellate call computes the point list again.
            var pm = new XYZ(crv.Tessellate()[1].X, crv.Tessellate()[1].Y, Z);
            var pe = new XYZ(crv.Tessellate()[0].X, crv.Tessellate()[0].Y, Z);
            var ps = new XYZ(crv.Tessellate()[crv.Tessellate().Count - 1].X, crv.Tessellate()[crv.Tessellate().Count - 1].Y, Z);
            CrvUp = Arc.Create(pe, ps, pm);
        }
        else
        {
            // Chord example: (0, 0, 5) to (3, 4, 7) with Z = 0 gives the line (0, 0, 0)-(3, 4, 0),
            // of length 5.
            var pStart = new XYZ(crv.Tessellate()[0].X, crv.Tessellate()[0].Y, Z);
            var pEnd = new XYZ(crv.Tessellate()[crv.Tessellate().Count - 1].X, crv.Tessellate()[crv.Tessellate().Count - 1].Y, Z);
            // A vertical line such as (1, 1, 0)-(1, 1, 10) collapses to one XY point. The distance
            // is 0, so null is returned instead of a line, and callers using the result must allow
            // for null.
            if (pStart.DistanceTo(pEnd) < 0.0032808398950131233)
            {
                CrvUp = null; // it is possible if we kill eps
            }
            else
            {
                CrvUp = Line.CreateBound(pStart, pEnd);
            }
        }
        return CrvUp;
    }

    public Curve CurveUp(double Z = 0, string From = "")
    {
        return CurveUp(C, Z, From);
    }

    public iCurve iCurveUp(double Z = 0, string From = "")
    {
        // The new wrapper holds null when CurveUp returned null.
        return new iCurve(CurveUp(C, Z, From));
    }

    public object ToSpline()
    {
        // Non-periodic spline through the tessellated points, returned as object; IsEqual casts it
        // back to HermiteSpline.
        return HermiteSpline.Create(C.Tessellate(), false);
    }

    public bool IsIntersection(Curve crv, double Z = 0)
    {
        bool functionReturnValue = false;
        // Both curves are first moved to the same elevation, so only crossings in plan count. One
        // or more intersection points give true.
        functionReturnValue = IntersectEnv(CurveUp(C, Z), CurveUp(crv, Z)).Any();
        return functionReturnValue;
    }

    public bool IsIntersection(iCurve iCrv, double Z = 0)
    {
        return IsIntersection(iCrv.C, Z);
    }
    
    public IList<XYZ> GetIntersection(Curve crv)
    {
        // 3D intersection of C and crv as they are, without moving them to one elevation.
        return IntersectEnv(C, crv);
    }

    public IList<XYZ> GetIntersection(iCurve iCrv)
    {
        return GetIntersection(iCrv.C);
    }

    /// <summary>
    /// Overlap test in plan. Both curves are moved to Z = 0, this curve is sampled every 0.164042
    /// units, and samples closer than eps to the other curve are counted. The parameter iCrv is
    /// rebound to the moved copy, so the caller's object is unchanged.
    /// </summary>
    public bool IsOverlap(iCurve iCrv, double eps = 0.05)
    {
        iCurve i = NiC(C.Clone());
        iCrv = iCrv.iCurveUp();
        iCurve ii = i.iCurveUp();
        bool functionReturnValue = false;
        int c = 0;
        var p = ii.MagicTessellate(0.164042);
        for (int k = 0, loopTo = p.Count - 1; k <= loopTo; k++)
        {
            if (iCrv.Distance(p[k]) < eps)
                c++;
            // A second close sample ends the loop with true. With samples 0.164042 apart and eps
            // 0.05, a perpendicular crossing brings at most one sample within 0.05, so it returns
            // false. A shared collinear stretch of length 1 has about six close samples and
            // returns true.
            if (c > 1)
            {
                functionReturnValue = true;
                return functionReturnValue;
            }
        }

        functionReturnValue = false;
        return functionReturnValue;
    }

    /// <summary>
    /// Intersects the infinite line through C with plane p. C must be a Line, or the cast throws.
    /// </summary>
    public XYZ IntersectPlane(Plane p, double tolerance = 0.001)
    {
        XYZ functionReturnValue = null;
        var l = (Line)C.Clone();
        // a measures how far the line's unit direction runs along the plane normal; w is the
        // offset from the line's start to the plane along that normal.
        double a = l.Direction.DotProduct(p.Normal);
        double w =  (p.Origin - l.GetEndPoint(0)).DotProduct(p.Normal);
        // For a near-parallel line (|a| below tolerance), null is returned whether or not the line
        // lies in the plane.
        if (Math.Abs(a) < tolerance)
        {
            if (Math.Abs(w) < tolerance)
            {
                functionReturnValue = null;
            }
            else
            {
                functionReturnValue = null;
            }
        }
        else
        {
            // The point is start + (w / a) * direction and can lie beyond the segment's ends.
            // Example: start (0, 0, 0), direction (0, 0, 1), plane through (0, 0, 5) with normal
            // (0, 0, 1) give a = 1, w = 5 and the result (0, 0, 5).
            double fac = w / a;
            functionReturnValue = l.GetEndPoint(0) + (fac * l.Direction);
        }

        return functionReturnValue;
    }

    /// <summary>
    /// True when both ends of iC lie within eps of this curve, measured by Distance through
    /// IsBelong. Points between the ends are not checked.
    /// </summary>
    public bool IsCurveInAnotherCurve(iCurve iC, double eps = 0.001)
    {
        bool functionReturnValue = false;

        int iBelong = 0;
        if (NiC(C).IsBelong(iC.StartPoint(), eps))
        {
            iBelong += 1;
        }

        if (NiC(C).IsBelong(iC.EndPoint(), eps))
        {
            iBelong += 1;
        }

        if (iBelong == 2)
        {
            functionReturnValue = true;
        }
        else
        {
            functionReturnValue = false;
        }

        return functionReturnValue;
    }

    public bool IsCurveInAnotherCurve(Curve crv, double eps = 0.001)
    {
        return IsCurveInAnotherCurve(NiC(crv), eps);
    }

    /// <summary>
    /// Creates model curves for C in doc. A line or arc returns the id of its model curve, an
    /// ellipse returns an empty list after its curve is made, and the spline path returns null.
    /// bDrawDirection adds circles around the ends, pl replaces the sketch plane, and dVerticalLine
    /// is passed to DrawHermitSpline.
    /// </summary>
    public List<ElementId> Draw(Document doc, bool bDrawDirection = false, Plane pl = null, double dVerticalLine = 0)
    {
        List<ElementId> functionReturnValue = default;
        if (bDrawDirection)
        {
            // Direction markers in the XY plane: a circle of radius 1.5 at the start and one of
            // radius 0.5 at the end. Each circle is drawn as two arcs, 1°–10° and 10°–361°,
            // through DrawCurveHorizontal.
            var Xaxis = new XYZ(1, 0, 0);
            var Yaxis = new XYZ(0, 1, 0);
            double r1 = 0.5;
            double r2 = 1.5;
            Arc ArcRst = Arc.Create(C.GetEndPoint(0), r2, GradToRad(1), GradToRad(10), Xaxis, Yaxis);
            Arc ArcRstRvt = Arc.Create(C.GetEndPoint(0), r2, GradToRad(10), GradToRad(361), Xaxis, Yaxis);
            DrawCurveHorizontal(doc, ArcRst);
            DrawCurveHorizontal(doc, ArcRstRvt);
            Arc ArcRend = Arc.Create(C.GetEndPoint(1), r1, GradToRad(1), GradToRad(10), Xaxis, Yaxis);
            Arc ArcRendRvt = Arc.Create(C.GetEndPoint(1), r1, GradToRad(10), GradToRad(361), Xaxis, Yaxis);
            DrawCurveHorizontal(doc, ArcRend);
            DrawCurveHorizontal(doc, ArcRendRvt);
        }

        // IndexOf + 1 > 0 means the text contains '|'. The HermiteSpline branch of CurveWatching
        // writes '|' after every point, so splines go to DrawHermitSpline.
        if (CurveWatching().IndexOf("|") + 1 > 0)
        {
            DrawHermitSpline(doc, dVerticalLine);
        }
        else
        {
            if (C.GetType() == typeof(Ellipse))
            {
                // An ellipse gets a model curve on a horizontal sketch plane through its center;
                // its id is not added to the returned list.
                var eL1Center = ((Ellipse)C).Center;
                var eL1Plane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), eL1Center);
                var eL1Sketchplane = SketchPlane.Create(doc, eL1Plane);
                var eL1ME = (ModelEllipse)doc.Create.NewModelCurve(C, eL1Sketchplane);
            }
          
            List<ElementId> lids = new List<ElementId>();
            if (C.GetType() == typeof(HermiteSpline))
            {
                for (int i = 0; i <= C.Tessellate().Count - 2; i++)
                {
                    try
                    {
                        var l = Line.CreateBound(C.Tessellate()[i], C.Tessellate()[i + 1]);
                        var lUp = (Line)l.CreateOffset(1, new XYZ(0, 0, 1));
                        // create a sketch plane
                        var plane = Plane.CreateByNormalAndOrigin(GetCurveNormal(), l.Origin);
                        if (Information.IsNothing(pl) == false)
                            plane = pl;
                        var sketchPlane = SketchPlane.Create(doc, plane);
                        // create the model line
                        var mCurve = doc.Create.NewModelCurve(l, sketchPlane);
                        lids.Add(mCurve.Id);
                        if (!Information.IsNothing(doc.GetElement(C.GraphicsStyleId)))
                        {
                            mCurve.LineStyle = doc.GetElement(C.GraphicsStyleId);
                        }
                    }
                    catch (Exception ex)
                    {
                        string str = ex.Message;
                    }
                }

                functionReturnValue = lids;
            }
            else
            {
                try
                {
                    // Lines, arcs and other non-ellipse curves get one model curve built from C
                    // itself. The chord l only supplies the sketch plane origin, and the plane
                    // normal comes from GetCurveNormal unless pl is given. Example: the line (0,
                    // 0, 0)-(1, 0, 0) gets normal (0, -1, 0), a vertical plane that contains the
                    // line.
                    if (C.GetType() != typeof(Ellipse))
                    {
                        var l = Line.CreateBound(C.GetEndPoint(0), C.GetEndPoint(1));
                        var lUp = (Line)l.CreateOffset(1, GetCurveNormal());
                        // create a sketch plane
                        var plane = Plane.CreateByNormalAndOrigin(GetCurveNormal(), l.Origin);
                        if (Information.IsNothing(pl) == false)
                            plane = pl;
                        var sketchPlane = SketchPlane.Create(doc, plane);
                        // create the model line
                        var mCurve = doc.Create.NewModelCurve(C, sketchPlane);
                        lids.Add(mCurve.Id);
                        // Copies C's graphics style to the model curve when that id resolves to an
                        // element in doc.
                        if (!Information.IsNothing(doc.GetElement(C.GraphicsStyleId)))
                        {
                            mCurve.LineStyle = doc.GetElement(C.GraphicsStyleId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while creating the curve is caught, and lids is returned as it
                    // stands, which is empty if creation failed.
                    string str = ex.Message;
                }

                functionReturnValue = lids;
            }
        }

        return functionReturnValue;
    }

    /// <summary>
    /// Parses the "x;y;z|" text written by CurveWatching back into points and draws one
    /// non-periodic spline through them, on a horizontal plane through the first point. Numbers are
    /// written and parsed with the current culture, so the round trip matches within one session.
    /// </summary>
    public void DrawHermitSpline(Document doc, double dVerticalLine = 0)
    {
        string[] p = CurveWatching().Split('|');
        var lp = new List<XYZ>();
        foreach (string item in p)
        {
            // Split leaves an empty item after the trailing '|', and that item is skipped.
            if (item !="")
            {
                string[] ii = item.Split(';');
                // Each coordinate goes from string to double to string and back to double. Values
                // are read from ii[0] to ii[2], so every item needs at least three ';'-separated
                // parts.
                string pX = Conversions.ToString(Convert.ToDouble(ii[0].Replace(";", "").Replace("|", "")));
                string pY = Conversions.ToString(Convert.ToDouble(ii[1].Replace(";", "").Replace("|", "")));
                string pZ = Conversions.ToString(Convert.ToDouble(ii[2].Replace(";", "").Replace("|", "")));
                lp.Add(new XYZ(Convert.ToDouble(pX), Convert.ToDouble(pY), Convert.ToDouble(pZ)));
                // A nonzero dVerticalLine draws a vertical line of that height at each point
                // through the drawing constructor; the wrapper itself is discarded.
                if (dVerticalLine != 0)
                {
                    var iLine = new iCurve(new XYZ(Convert.ToDouble(pX), Convert.ToDouble(pY), Convert.ToDouble(pZ)), dVerticalLine, doc);
                }
            }
        }

        if (lp.Count > 0)
        {
            HermiteSpline tmpCurve = HermiteSpline.Create(lp, false);
            Plane plane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), lp[0]);
            SketchPlane sketchPlane = SketchPlane.Create(doc, plane);
            ModelHermiteSpline tmpMCurve = (ModelHermiteSpline)doc.Create.NewModelCurve(tmpCurve, sketchPlane);
        }
    }

    /// <summary>
    /// Returns the unit normal of the plane the tessellated curve spans, or null when every
    /// tessellation point is collinear with the chord.
    /// </summary>
    private XYZ GetCurveNormal() 
    {
        var EPSILON = 1e-9;
        var tessellate = C.Tessellate();
        var numTessPoints = tessellate.Count;
        var p1 = tessellate[0];
        var v1 = tessellate[numTessPoints - 1] - p1;
        // Two points mean a straight curve. The chord is crossed with BasisZ, or with BasisY when
        // the chord has no XY part, which gives the normal of a vertical plane containing the
        // chord. Example: chord (0, 0, 5) × BasisY = (-5, 0, 0), normalized to (-1, 0, 0).
        if (2 == numTessPoints) 
        {
            XYZ v2 = (Math.Abs(v1.X) + Math.Abs(v1.Y)) > EPSILON ? XYZ.BasisZ : XYZ.BasisY;
            return v1.CrossProduct(v2).Normalize();
        }
        // For a curved tessellation, the first interior point off the chord gives the normal
        // through the cross product; its sign follows the way the curve bends.
        for (int i = 1; i < (numTessPoints - 1); ++i)
        {
            var v2 = tessellate[i] - p1;
            var normal = v1.CrossProduct(v2);
            if (false == normal.IsZeroLength())
                return normal.Normalize();
        }
        return null;
    }

    /// <summary>
    /// Draws crv on a horizontal sketch plane through its start unless pl is given; the created
    /// ModelCurve is not returned.
    /// </summary>
    private void DrawCurveHorizontal(Document doc, Curve crv, Plane pl = null)
    {
        Plane plane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), crv.GetEndPoint(0));
        if (Information.IsNothing(pl) == false)
            plane = pl;
        SketchPlane sketchPlane = SketchPlane.Create(doc, plane);
        ModelCurve mCurve = doc.Create.NewModelCurve(crv, sketchPlane);
    }

    /// <summary>
    /// Center of an arc or ellipse, and null for every other type.
    /// </summary>
    public XYZ Center()
    {
        XYZ functionReturnValue = null;
        if (NiC(C).isArc())
        {
            functionReturnValue = NiC(C).ToArc().Center;
        }
        else if (NiC(C).isEllipse())
        {
            functionReturnValue = NiC(C).ToEllipse().Center;
        }
        else
        {
            functionReturnValue = null;
        }

        return functionReturnValue;
    }
    
    public Curve CreateOffset(double offsetDist, XYZ referenceVector)
    {
        return C.CreateOffset(offsetDist, referenceVector);
    }

    public iCurve iCreateOffset(double offsetDist, XYZ referenceVector)
    {
        return NiC(C.CreateOffset(offsetDist, referenceVector));
    }

    public double Length()
    {
        return C.Length;
    }

    public XYZ GetEndPoint(double i)
    {
        // i is rounded to an index with banker's rounding: 0.4 and 0.5 give 0, and 0.6 gives 1.
        // Revit accepts only 0 and 1.
        return C.GetEndPoint(Convert.ToInt32(Math.Round(i)));
    }

    public double GetEndParameter(int i)
    {
        return C.GetEndParameter(i);
    }

    public object CreateTransformed(Transform tr)
    {
        // Replaces C with the transformed copy and returns null; callers read the result from C.
        C = C.CreateTransformed(tr);
        return default;
    }

    public IList<XYZ> Tessellate()
    {
        return C.Tessellate();
    }

    public object Clone()
    {
        return new iCurve(C.Clone());
    }

    public object CreateReversed()
    {
        return new iCurve(C.CreateReversed());
    }

    public object MakeUnbound()
    {
        // Changes the Curve object in place. NiC does not clone, so every wrapper holding the same
        // reference sees an unbound curve.
        C.MakeUnbound();
        return default;
    }
    
    public double Distance(XYZ p)
    {
        // Crv.Distance грешит в виду провеса
        // Так как Dynamo работает в XY плоскости, то можно попробовать отбросить высоту и выяснить , что дистанция все же до дуги
        // На эту гипотезу накладываем условие , что кривая не имеет провеса, хотя он физически возможен
        double functionReturnValue = 0;
        // Special case: when p lies on the arc's axis in plan, within 0.001 of the center in XY,
        // the result is sqrt(dZ² + R²), the distance from p to the arc's full circle. Example:
        // radius 3, center at Z 0 and p above the center at Z 4 give 5.
        if (NiC(C).isArc() && Z0(NiC(C).Center()).DistanceTo(Z0(p)) < 0.001)
        {
            var a = (Arc)C;
            double ZZ = a.Center.Z - p.Z;
            functionReturnValue = Math.Sqrt(ZZ * ZZ + a.Radius * a.Radius);
            return functionReturnValue;
        }

        // Every other case uses Revit's Curve.Distance in 3D.
        functionReturnValue = C.Distance(p);
        return functionReturnValue;
    }

    /// <summary>
    /// Offsets a line or arc by offsetDist, with the side chosen from the curve's orientation.
    /// Other types give null, and 0 returns C itself rather than a copy.
    /// </summary>
    public Curve CreateSunOffset(double offsetDist)
    {
        Curve lResult;
        if (offsetDist == 0)
        {
            return C;
        }

        if (NiC(C).isArc())
        {
            // Если дуга является окружностью, то есть StartPoint=EndPoint,  такой offset ошибочен
            // Единственный способ понять, что перед нами дуга , а не окружность - замерять дугу
            // We fix the bug  for the case  C is circle
            iCurve iCrv = NiC(C);
            XYZ pStart = (iCrv.StartPoint() - iCrv.Center()).Normalize();
            XYZ pMiddle = (iCrv.MidPoint() - iCrv.Center()).Normalize();
            XYZ pEnd = (iCrv.EndPoint() - iCrv.Center()).Normalize();
            // Ends and middle move along their radial unit vectors, and the sign flips for
            // clockwise arcs (normal Z below 0). Example: a counterclockwise arc of radius 2 with
            // offset 1 gives radius 3; the same arc stored clockwise gives radius 1.
            if (iCrv.IsClockWise())
            {
                offsetDist = -offsetDist;
            }

            XYZ resPoint1 = iCrv.StartPoint() + pStart * offsetDist;
            XYZ resPoint2 = iCrv.MidPoint() + pMiddle * offsetDist;
            XYZ resPoint3 = iCrv.EndPoint() + pEnd * offsetDist;
            lResult = Arc.Create(resPoint1, resPoint3, resPoint2);
        }
        else if (NiC(C).isLine())
        {
            iCurve iCrv = NiC(C);
            XYZ pVector = iCrv.EndPoint() - iCrv.StartPoint();
            // (-vy, vx, 0) is the plan direction turned a quarter turn to the left, and the test
            // arc bulges to that side. Example: (0, 0, 0)-(2, 0, 0) with offsetDist 1 gives
            // perpendicular (0, 1, 0). The test arc through (1, 1, 0) has a negative normal Z, so
            // the offset is negated and the result is (0, -1, 0)-(2, -1, 0).
            XYZ pPerpendicularVecto = new XYZ(-pVector.Y, pVector.X, 0).Normalize();
            Arc arc = Arc.Create(iCrv.StartPoint(), iCrv.EndPoint(), iCrv.MidPoint() + pPerpendicularVecto * Math.Abs(offsetDist));
            if (NiC(arc).IsClockWise())
            {
                offsetDist = -offsetDist;
            }

            XYZ resPoint1 = iCrv.StartPoint() + pPerpendicularVecto * offsetDist;
            XYZ resPoint2 = iCrv.EndPoint() + pPerpendicularVecto * offsetDist;
            lResult = Line.CreateBound(resPoint1, resPoint2);
        }
        else
        {
            lResult = null;
        }

        return lResult;
    }

    public iCurve iCreateSunOffset(double offsetDist)
    {
        iCurve functionReturnValue = null;
        // Null when CreateSunOffset has no result for C's type; otherwise a new wrapper.
        Curve crv = NiC(C).CreateSunOffset(offsetDist);
        if (Information.IsNothing(crv))
        {
            functionReturnValue = null;
        }
        else
        {
            functionReturnValue = NiC(crv);
        }

        return functionReturnValue;
    }

    ///Type predicates 

    public bool isLine()
    {
        // Tests C's exact runtime type; isArc, isEllipse and isHermiteSpline below work the same
        // way.
        bool functionReturnValue = false;
        if (C.GetType() == typeof(Line))
        {
            functionReturnValue = true;
        }
        else
        {
            functionReturnValue = false;
        }

        return functionReturnValue;
    }

    public bool isArc()
    {
        bool functionReturnValue = false;
        if (C.GetType() == typeof(Arc))
        {
            functionReturnValue = true;
        }
        else
        {
            functionReturnValue = false;
        }

        return functionReturnValue;
    }

    public bool isEllipse()
    {
        bool functionReturnValue = false;
        if (C.GetType() == typeof(Ellipse))
        {
            functionReturnValue = true;
        }
        else
        {
            functionReturnValue = false;
        }

        return functionReturnValue;
    }

    public bool isHermiteSpline()
    {
        bool functionReturnValue = false;
        if (C.GetType() == typeof(HermiteSpline))
        {
            functionReturnValue = true;
        }
        else
        {
            functionReturnValue = false;
        }

        return functionReturnValue;
    }
    ///Type predicates 

    public XYZ StartPoint()
    {
        // First tessellated point, which for a bound curve is its start; each call tessellates
        // again.
        return C.Tessellate()[0];
    }
    
    public XYZ EndPoint()
    {
        return C.Tessellate()[C.Tessellate().Count - 1];
    }

    /// <summary>The start point (short name).</summary>
    public XYZ SP => StartPoint();

    /// <summary>The end point (short name).</summary>
    public XYZ EP => EndPoint();

    /// <summary>
    /// Middle entry of the tessellation, not the point at half the length. With more than two
    /// points the index is round((n - 1) / 2) with banker's rounding: 7 points give index 3, and 6
    /// points give round(2.5) = 2. Two points give their average.
    /// </summary>
    public XYZ MidPoint()
    {
        XYZ functionReturnValue = null;
        if (C.Tessellate().Count > 2)
        {
            functionReturnValue = C.Tessellate()[Convert.ToInt32(Math.Round((C.Tessellate().Count - 1) / 2d))];
        }
        else
        {
            functionReturnValue = 0.5 * (C.Tessellate()[0] + C.Tessellate()[1]);
        }

        return functionReturnValue;
    }

    /// <summary>
    /// Text description of C. For HermiteSpline it is "x;y;z|" per tessellated point, the format
    /// DrawHermitSpline parses and Draw tests for '|'. Ellipses list center, radii, axes and end
    /// parameters; other types list start, end, type name and the second tessellated point. Numbers
    /// use the current culture.
    /// </summary>
    public string CurveWatching()
    {
        string functionReturnValue;
        string s = "";
        if (C.GetType() == typeof(HermiteSpline))
        {
            var tmpHs = (HermiteSpline)C;
            foreach (var p in tmpHs.Tessellate())
            {
                s += p.X + ";" + p.Y + ";" + p.Z + "|";
            }

            functionReturnValue = s;
        }
        else if (isEllipse())
        {
            var tmpEll = (Ellipse)C;
            // Center=XYZ xAxis=x,y,z,yAxis=x,yX,z radX,radY startParam=loc endParam  loc
            s = "center=" + tmpEll.Center.X + ";" + tmpEll.Center.Y + ";" + tmpEll.Center.Z
            + " xRadius=" + tmpEll.RadiusX + " yRadius=" + tmpEll.RadiusY + " xAxis=" + tmpEll.XDirection.X + ";" + tmpEll.XDirection.Y + ";" + tmpEll.XDirection.Z + " yAxis=" + tmpEll.YDirection.X +
            ";" + tmpEll.YDirection.Y + ";" + tmpEll.YDirection.Z + " startParameter=" + tmpEll.GetEndParameter(0) + " endParameter=" + tmpEll.GetEndParameter(1);

            functionReturnValue = s;
        }
        else
        {
            s = "Beg (" + StartPoint().X + " ;  " + StartPoint().Y + "  ;   " + StartPoint().Z + " )   End (" + EndPoint().X + " ;  " + EndPoint().Y + "   ;  " + EndPoint().Z + ")   LineType=" + C.GetType().ToString() + "Tesselate(1)=" + C.Tessellate()[1].ToString();
            functionReturnValue = s;
        }

        return functionReturnValue;
    }

    /// <summary>
    /// Moves both curves to elevation Z and compares C's chord direction with Crv's chord as is and
    /// reversed; true when the reversed chord is closer in angle. Example: (0,0)-(1,0) against
    /// (1,0)-(0,0) gives π against 0, so true. A perpendicular Crv gives π/2 both ways, so false.
    /// </summary>
    public bool IsReversed(Curve Crv, double Z = 0)
    {
        bool functionReturnValue = false;
        var CrvEl = CurveUp(C, Z);
        var CrvTemp = CurveUp(Crv, Z, "");
        var p0E = CrvEl.GetEndPoint(0);
        var p1E = CrvEl.GetEndPoint(1);
        var vEl = (p1E - p0E).Normalize();
        var vTemp = (CrvTemp.GetEndPoint(1) - CrvTemp.GetEndPoint(0)).Normalize();
        double angl = vEl.AngleTo(vTemp);
        CrvTemp = CrvTemp.CreateReversed();
        var vTemp2 = (CrvTemp.GetEndPoint(1) - CrvTemp.GetEndPoint(0)).Normalize();
        if (vEl.AngleTo(vTemp2) < angl)
        {
            functionReturnValue = true;
        }
        else
        {
            functionReturnValue = false;
        }

        return functionReturnValue;
    }

    public bool IsReversed(iCurve iCrv)
    {
        return IsReversed(iCrv.C);
    }

    /// <summary>
    /// Returns two tessellation points near p through the ref parameters. If p equals the first or
    /// last point in XY to 5 decimals, that end and its neighbor are returned. Otherwise all points
    /// are sorted by 3D distance and the nearest two are taken, and they need not be neighbors.
    /// </summary>
    public void GetTwoNearestTessellatePoints(XYZ p, ref XYZ pStTesl, ref XYZ pEndTesl)
    {
        if (XYCompare(p, C.Tessellate()[0], 5))
        {
            pStTesl = C.Tessellate()[0];
            pEndTesl = C.Tessellate()[1];
            return;
        }

        if (XYCompare(p, C.Tessellate()[C.Tessellate().Count - 1], 5))
        {
            pStTesl = C.Tessellate()[C.Tessellate().Count - 1];
            pEndTesl = C.Tessellate()[C.Tessellate().Count - 2];
            return;
        }

        // heavy workload
        var s = C.Tessellate().OrderBy(t => t.DistanceTo(p)).ToList();
        pStTesl = s[0];
        pEndTesl = s[1];
        return;
    }

    public XYZ GetPerpendicularVector(bool bNormalize = false)
    {
        // vA is the plan vector from end to start, and turning it a quarter turn left gives
        // (-vA.Y, vA.X, 0). Example: the line (0, 0)-(2, 0) gives vA = (-2, 0) and the result (0,
        // -2, 0), to the right of the travel direction.
        XYZ vA = new XYZ(C.GetEndPoint(0).X - C.GetEndPoint(1).X, C.GetEndPoint(0).Y - C.GetEndPoint(1).Y, 0);
        var functionReturnValue = new XYZ(-vA.Y, vA.X, 0);
        if (bNormalize)
        {
            functionReturnValue = functionReturnValue.Normalize();
        }

        return functionReturnValue;
    }
    
    /// <summary>
    /// ToEllipse, ToArc and ToLine are direct casts; each throws InvalidCastException when C has
    /// another type.
    /// </summary>
    public Ellipse ToEllipse()
    {
        return (Ellipse)C;
    }

    public Arc ToArc()
    {
        return (Arc)C;
    }

    public Line ToLine()
    {
        return (Line)C;
    }

    /// <summary>
    /// For a line, an arc is built through the start, the end and a point one length to the right
    /// of the middle, and that arc's answer is returned. Arcs and ellipses give true when the
    /// normal's Z is negative. Any other type reaches the Ellipse cast and throws.
    /// </summary>
    public bool IsClockWise()
    {
        bool functionReturnValue = false;
        if (NiC(C).isLine())
        {
            iCurve iCrv = NiC(C);
            XYZ p1 = iCrv.StartPoint();
            XYZ pm = iCrv.EndPoint();
            XYZ vn = iCrv.GetPerpendicularVector(true);
            XYZ p2 = iCrv.MidPoint();
            p2 += vn * iCrv.Length();
            // Example: for (0, 0)-(2, 0) the right-hand vector is (0, -1, 0) and p2 = (1, -2, 0).
            // The arc through (1, -2) runs counterclockwise with a positive normal Z, so a line
            // heading +X is reported as not clockwise.
            Arc arc = Arc.Create(p1, pm, p2);
            functionReturnValue = NiC(arc).IsClockWise();
        }
        else if (C.GetType() == typeof(Arc))
        {
            if (((Arc)C).Normal.Z < 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (((Ellipse)C).Normal.Z < 0)
        {
            return true;
        }
        else
        {
            return false;
        }

        return functionReturnValue;
    }

    public string Touch(Curve Crv, int eps = 2)
    {
        return Touch(NiC(Crv), eps);
    }

    /// <summary>
    /// Reports which ends meet in plan, comparing XY rounded to eps decimals. The first letter is
    /// this curve's end (e or s) and the second is iC's end. Tests run in the order es, ee, se, ss,
    /// the first match wins, and null means no match.
    /// </summary>
    public string Touch(iCurve iC, int eps = 2)
    {
        // This is rounding, not a distance tolerance. With eps 2, X values 1.001 and 1.004 both
        // round to 1.00 and match, while 1.004 and 1.006 round to 1.00 and 1.01 and do not.
        if (XYCompare(EndPoint(), iC.StartPoint(), eps))
        {
            return "es";
        }

        if (XYCompare(EndPoint(), iC.EndPoint(), eps))
        {
            return "ee";
        }

        if (XYCompare(StartPoint(), iC.EndPoint(), eps))
        {
            return "se";
        }

        if (XYCompare(StartPoint(), iC.StartPoint(), eps))
        {
            return "ss";
        }

        return null;
    }

    /// <summary>
    /// Requires the same exact type, then compares coordinates rounded to 3 decimals. Lines need
    /// both ends equal in the same order, so a reversed copy is not equal. Arcs also compare the
    /// tessellation point at index round(n / 2). Ellipses compare center and axes rounded, and
    /// radii and end parameters exactly. Other types give false.
    /// </summary>
    public bool IsEqual(Curve crv)
    {
        bool functionReturnValue = false;
        int i = 3;
        if (C.GetType() != crv.GetType())
        {
            functionReturnValue = false;
        }
        else
        {
            switch (crv.GetType())
            {
                case var @case when @case == typeof(Line):
                    {
                        if (XYZCompare(crv.GetEndPoint(0), C.GetEndPoint(0), i) && XYZCompare(crv.GetEndPoint(1), C.GetEndPoint(1), i))
                        {
                            functionReturnValue = true;
                        }
                    }

                    break;
                case var case1 when case1 == typeof(Arc):
                    {
                        if (XYZCompare(crv.GetEndPoint(0), C.GetEndPoint(0), i) && XYZCompare(crv.GetEndPoint(1), C.GetEndPoint(1), i) && XYZCompare(crv.Tessellate()[(int)Math.Round(crv.Tessellate().Count / 2d)], C.Tessellate()[(int)Math.Round(C.Tessellate().Count / 2d)], i))
                        {
                            functionReturnValue = true;
                        }
                    }

                    break;
                case var case2 when case2 == typeof(Ellipse):
                    {
                        Ellipse e1 = NiC(C).ToEllipse();
                        Ellipse e2 = NiC(crv).ToEllipse();
                        if (XYZCompare(e1.Center, e2.Center, i) && XYZCompare(e1.XDirection, e2.XDirection, i) && XYZCompare(e1.YDirection, e2.YDirection, i) && e1.RadiusX == e2.RadiusX && e1.RadiusY == e2.RadiusY && e1.GetEndParameter(0) == e2.GetEndParameter(0) && e1.GetEndParameter(1) == e2.GetEndParameter(1))
                        {
                            functionReturnValue = true;
                        }
                    }

                    break;
                case var case3 when case3 == typeof(HermiteSpline):
                    {
                        // Both splines are rebuilt through their tessellation points by ToSpline,
                        // so the control points compared are those rebuilt points, in order.
                        var hs1 = (HermiteSpline)NiC(C).ToSpline();
                        var hs2 = (HermiteSpline)NiC(crv).ToSpline();
                        if (hs1.ControlPoints.Count != hs2.ControlPoints.Count)
                        {
                            functionReturnValue = false;
                            // Эта функция не работает с n<>m
                            return functionReturnValue;
                        }

                        for (int p = 0, loopTo = hs1.ControlPoints.Count - 1; p <= loopTo; p++)
                        {
                            if (!XYZCompare(hs1.ControlPoints[p], hs2.ControlPoints[p], i))
                            {
                                functionReturnValue = false;
                                return functionReturnValue;
                            }
                        }

                        functionReturnValue = true;
                    }

                    break;
            }
        }

        return functionReturnValue;
    }

    public bool IsEqual(iCurve iCrv)
    {
        return NiC(C).IsEqual(iCrv.C);
    }

    public double GradToRad(double AngleGrad)
    {
        return AngleGrad * Math.PI / 180d;
    }

    public double RadToGrad(double AngleRad)
    {
        return 180d * AngleRad / Math.PI;
    }

    public iCurve NiC(Curve c)
    {
        // Wraps c without cloning and without drawing; used throughout to call instance methods on
        // C or on another curve.
        return new iCurve(c);
    }

    public bool XYZCompare(XYZ p1, XYZ p2, int znak = 10)
    {
        // Each coordinate is rounded to znak decimals, with banker's rounding for midpoints, and
        // compared exactly. At znak 3, 0.0004 and 0.0006 differ (0.000 against 0.001), while
        // 0.0011 and 0.0014 match. The non-short-circuit & evaluates all three comparisons.
        if ((Math.Round(p1.X, znak) == Math.Round(p2.X, znak)) & (Math.Round(p1.Y, znak) == Math.Round(p2.Y, znak)) & (Math.Round(p1.Z, znak) == Math.Round(p2.Z, znak)))
        {
            return true;
        }

        return false;
    }

    public bool XYCompare(XYZ p1, XYZ p2, int znak = 10)
    {
        // Like XYZCompare but ignores Z and rounds midpoints away from zero.
        if ((Math.Round(p1.X, znak, MidpointRounding.AwayFromZero) == Math.Round(p2.X, znak, MidpointRounding.AwayFromZero)) & (Math.Round(p1.Y, znak, MidpointRounding.AwayFromZero) == Math.Round(p2.Y, znak, MidpointRounding.AwayFromZero)))
        {
            return true;
        }

        return false;
    }

    ///Set
    public void SetStartPoint(XYZ p)
    {
        // Lines are rebuilt with the new start and arcs and ellipses are left unchanged. Splines
        // get their first control point replaced and are rebuilt as non-periodic splines.
        switch (C.GetType())
        {
            case var @case when @case == typeof(Line):
                {
                    C = Line.CreateBound(p,  C.GetEndPoint(1));
                    break;
                }

            case var case1 when case1 == typeof(Arc):
                {
                    break;
                }

            case var case2 when case2 == typeof(Ellipse):
                {
                    break;
                }

            case var case3 when case3 == typeof(HermiteSpline):
                {
                    List<XYZ> cpoints = (List<XYZ>)((HermiteSpline)C).ControlPoints;
                    cpoints[0] = p;
                    C = HermiteSpline.Create(cpoints, false);
                    // Сплайн нельзя редактировать, нужно создавать новый
                    break;
                }
        }
    }

    /// <summary>
    /// Densifies the tessellation. For each pair of neighboring tessellated points it adds the
    /// first point, then the points tessellatePoints places along the chord between them, and
    /// finally the last tessellated point.
    /// </summary>
    public List<XYZ> Tesselate3DHermitSpline(double segmentLength)
    {
        var tessellatePoints = new List<XYZ>();
        tessellatePoints = (List<XYZ>)C.Tessellate();
        List<XYZ> lp = new List<XYZ>();
        for (int i = 0; i <= tessellatePoints.Count - 2; i++)
        {
            Line l = Line.CreateBound(tessellatePoints[i], tessellatePoints[i + 1]);
            lp.Add(tessellatePoints[i]);
            lp.AddRange(this.tessellatePoints(l, segmentLength));
        }

        lp.Add(tessellatePoints[tessellatePoints.Count - 1]);
        return lp;
    }
    
    private List<XYZ> tessellatePoints(Line ln, double segmentLength)
    {
        // Returns points strictly inside ln at multiples of segmentLength from its start; the ends
        // are left to the caller.
        var tessellatePoints = new List<XYZ>();
        // this function does not add the init and final points of line to the list, the Tess3D does

            if (ln.Length <= segmentLength)
            segmentLength = ln.Length; // problem if length<0.1 foot
        // Segment count n = ceil(length / step). A line no longer than the step gives n = 1 and no
        // points. n = 2 adds one point at one step: length 0.5 with step 0.3 gives a point at 0.3.
        // Larger n adds points at steps 1 to n - 2: length 1.0 with step 0.3 gives n = 4 and
        // points at 0.3 and 0.6.
        long numSegments = Convert.ToInt64(Math.Ceiling(ln.Length / segmentLength));
        XYZ pStart = ln.GetEndPoint(0);
        XYZ pEnd = ln.GetEndPoint(1);
        if (numSegments == 2)
        {
            XYZ pDirection = (pEnd - pStart).Normalize();
            XYZ p = pStart + pDirection * 1 * segmentLength;
            tessellatePoints.Add(p);
        }
        else
        {
            for (long i = 1, loopTo = numSegments - 2; i <= loopTo; i++)
            {
                XYZ pDirection = (pEnd - pStart).Normalize();
                XYZ p = pStart + pDirection * i * segmentLength;
                tessellatePoints.Add(p);
            }
        }

        return tessellatePoints;
    }

    public List<XYZ> MagicTessellate(double segmentLength = 0.164042)
    {
        // Default is 0.05 meter
        var tessellatePoints = new List<XYZ>();
        // Spacing depends on type. Lines and splines are stepped straight, arcs are stepped along
        // their length, and ellipses use Revit's own tessellation. Other types give an empty list.
        switch (C.GetType())
        {
            // '-------------------------------LINE-----------------------
            case var @case when @case == typeof(Line):
                {
                    tessellatePoints.Add(StartPoint());

                    // this function does not add the init and final points of line to the list
                    tessellatePoints.AddRange(this.tessellatePoints((Line)C, segmentLength));
                    tessellatePoints.Add(EndPoint());
                    break;
                }
            // '-------------------------------LINE-----------------------
            // '-------------------------------ARC-----------------------
            case var case1 when case1 == typeof(Arc):
                {
                    var ar = (Arc)C;
                    try
                    {
                        // ' 1)make the co-directional line
                        var l = Line.CreateBound(mFun.NewXYZ(0, 0, 0), mFun.NewXYZ(C.Length, 0, 0)); // 'make the co-directional line to C
                                                                                                     // '2) Make segmentLength to map with the new curve
                        System.Collections.Generic.List<XYZ> tLine = NiC(l).MagicTessellate(segmentLength);
                        // Passed as the bStartAngleOk flag of From2DTo3D. Each mapped point takes
                        // its Z from the sample, not from the arc.
                        bool bIsClockWise = !NiC(C).IsClockWise();
                        // '3) We build 2-D lines and get 2-d points, then we add 3-rd dimension to these points
                        tessellatePoints.Add(StartPoint()); // Add the first point from arc.tesselate
                        for (int i = 1, loopTo = tLine.Count - 2; i <= loopTo; i++)
                            tessellatePoints.Add(From2DTo3D(tLine[i], bIsClockWise, (Arc)C)); // 'Add 3-rd dimension to the X coordinate of the tLine point
                        tessellatePoints.Add(EndPoint()); // Add the last point from arc.tesselate
                    }
                    catch (Exception ex)
                    {
                        // Any exception falls back to Revit's arc tessellation, without the
                        // segmentLength spacing.
                        tessellatePoints = (List<XYZ>)ar.Tessellate(); // If  we have troubles with IndexOutOfBoundariesExceptions, then use common tesselate function 
                    }

                    break;
                }
            // '-------------------------------end of ARC-----------------------
            // '-------------------------------ELLIPSE-----------------------
            case var case2 when case2 == typeof(Ellipse):
                {
                    tessellatePoints = (List<XYZ>)((Ellipse)C).Tessellate();
                    break;
                }
            // '-------------------------------end of ELLIPSE-----------------------
            // '------------------------------HermiteSpline-----------------------
            case var case3 when case3 == typeof(HermiteSpline):
                {
                    tessellatePoints = Tesselate3DHermitSpline(segmentLength);
                    // '------------------------------end of HermiteSpline------------
                    break;
                }
        }

        return tessellatePoints;
    }

    public object IsCollinear(iCurve l, double eps = 0.1)
    {
        
        // Compares chord directions in degrees: within eps of 0 (same direction) or of 180
        // (opposite) counts as collinear, so parallel chords on separate lines also qualify. The
        // result is a boxed bool.
        XYZ PointDirection1 = (C.GetEndPoint(1) - C.GetEndPoint(0)).Normalize();
        object functionReturnValue;
        XYZ PointDirection2 = (l.GetEndPoint(1.0) - l.GetEndPoint(0.0)).Normalize();
        double Angle = PointDirection1.AngleTo(PointDirection2);
        Angle = RadToGrad(Angle);
        if (((-eps < Angle) & (Angle < eps)) | ((180 - eps < Angle) & (Angle < 180 + eps)))
        {
            functionReturnValue = true;
        }
        else
        {
            functionReturnValue = false;
        }

        return functionReturnValue;
    }

    public bool IsBelong(XYZ p, double eps = 0.001, bool NeedCurveUp = false)
    {
        bool functionReturnValue = false;
        // Плоская кривая и точка должны быть обязательно перенесены на одну Z!!!!
        if (NeedCurveUp)
        {
            if (NiC(C).iCurveUp().Distance(Z0(p)) < eps)
            {
                functionReturnValue = true;
            }
            else
            {
                functionReturnValue = false;
            }
        }
        else if (NiC(C).Distance(p) < eps)
        {
            functionReturnValue = true;
        }
        else
        {
            functionReturnValue = false;
        }

        return functionReturnValue;
    }

    public bool IsVertical(int znak = 5)
    {
        bool functionReturnValue = false;
        var thisIC = NiC(C);
        // True when start and end match in XY to znak decimals: for vertical lines, and also for
        // any curve whose ends coincide in plan.
        if (XYCompare(thisIC.StartPoint(), thisIC.EndPoint(), znak))
        {
            functionReturnValue = true;
        }
        else
        {
            functionReturnValue = false;
        }

        return functionReturnValue;
    }

    public bool IsHorizontal(double eps = 0.001)
    {
        bool functionReturnValue = false;
        var thisIC = NiC(C);
        // Only the Z values of the two ends are compared.
        if (Math.Abs(thisIC.StartPoint().Z - thisIC.EndPoint().Z) < eps)
        {
            functionReturnValue = true;
        }
        else
        {
            functionReturnValue = false;
        }

        return functionReturnValue;
    }

    public iCurve JoinTouchedCurve(iCurve iCrv, int znak = 5)
    {
        iCurve functionReturnValue = null;
        var thisIC = NiC(C);
        // Tries to join iCrv onto the end of this curve, then this curve onto the end of iCrv;
        // null when neither works.
        iCurve jCrv = thisIC.JoinTouchedEndCurve(iCrv, znak);
        if (!Information.IsNothing(jCrv))
        {
            functionReturnValue = jCrv;
        }
        else
        {
            functionReturnValue = iCrv.JoinTouchedEndCurve(thisIC, znak);
        }

        return functionReturnValue;
    }

    /// <summary>
    /// Merges two curves that continue one another, or returns the one that contains the other's
    /// ends. Equal curves give null. A gap between this curve's end and jCrv's start is accepted
    /// only if each point lies within 0.001 of the other curve.
    /// </summary>
    public iCurve JoinTouchedEndCurve(iCurve iCrv, int znak = 2)
    {
        iCurve functionReturnValue = null;
        var thisIC = NiC(C);
        iCurve jCrv = iCrv;
        double eps = 0.001; // The gap is 1 millimeter
        if (thisIC.IsEqual(jCrv))
        {
            functionReturnValue = null;
            return functionReturnValue;
        }

        if (thisIC.IsCurveInAnotherCurve(jCrv))
        {
            functionReturnValue = thisIC;
            return functionReturnValue;
        }

        if (jCrv.IsCurveInAnotherCurve(thisIC))
        {
            functionReturnValue = jCrv;
            return functionReturnValue;
        }

        // Ends are compared with Z dropped and rounded to znak decimals. On a mismatch, both
        // IsBelong checks must pass or null is returned.
        if (XYZCompare(Z0(thisIC.EndPoint()), Z0(jCrv.StartPoint()), znak) == false) 
        {
            // proverim - stait li vtoraya kriva v epsilon okrestnosti ot konca pervoi
            if (thisIC.IsBelong(jCrv.StartPoint(), eps) == false)
            {
                functionReturnValue = null;
                return functionReturnValue;
            }

            if (jCrv.IsBelong(thisIC.EndPoint(), eps) == false)
            {
                functionReturnValue = null; // BreakBug
                return functionReturnValue;
            }
        }

        // (thisIC.EndPoint,jCrv.StartPoint) Are closest pair
        
        // Both are line -> TRUE ONLY
        if ((thisIC.isLine()) & (jCrv.isLine()))
        {
            Line l1 = thisIC.ToLine();
            Line l2 = jCrv.ToLine();
            // Lines join only when their unit directions match: (0, 0, 0)-(1, 0, 0) and (1, 0,
            // 0)-(3, 0, 0) give (0, 0, 0)-(3, 0, 0). A second line running back toward the first
            // gives null here.
            if (XYZCompare(l1.Direction.Normalize(), l2.Direction.Normalize(), znak))
            {
                functionReturnValue = new iCurve(thisIC.StartPoint(), jCrv.EndPoint());
                return functionReturnValue;
            }
        }

        // Both are Arc -> The ugliest implementation TRUE ONLY
        if ((thisIC.isArc()) & (jCrv.isArc()))
        {
            var a1 = (Arc)thisIC.C;
            var a2 = (Arc)jCrv.C;
            if ((Math.Round(a1.Radius, znak) == Math.Round(a2.Radius, znak)) & XYZCompare(a1.Center, a2.Center, znak))
            {
                // Arcs with equal radius and center become one arc from this curve's start to
                // jCrv's end, with this curve's end as the point on the arc.
                functionReturnValue = new iCurve(thisIC.StartPoint(), jCrv.EndPoint(), thisIC.EndPoint());
                return functionReturnValue;
            }
        }

        // Both are elipses -> TRUE ONLY
        if ((thisIC.isEllipse()) & (jCrv.isEllipse()))
        {
            Ellipse e1 = (Ellipse)thisIC.C;
            Ellipse e2 = (Ellipse)jCrv.C;
            if (XYZCompare(e1.Center, e2.Center, znak) & (Math.Round(e1.RadiusX, znak) == Math.Round(e2.RadiusX, znak)) & (Math.Round(e1.RadiusY, znak) == Math.Round(e2.RadiusY, znak)))
            {
                // Ellipses with equal center and radii keep this ellipse's axes and run from its
                // start parameter to jCrv's end parameter.
                functionReturnValue = NiC(Ellipse.CreateCurve(e1.Center, e1.RadiusX, e1.RadiusY, e1.XDirection, e1.YDirection, e1.GetEndParameter(0), e2.GetEndParameter(1)));
                return functionReturnValue;
            }
        }

        functionReturnValue = null;
        return functionReturnValue;
    }

    public XYZ GetVector(bool NeedNormalize = false)
    {
        XYZ functionReturnValue = null;
        // Chord vector, end minus start, optionally normalized.
        XYZ v = C.GetEndPoint(1) - C.GetEndPoint(0);
        if (NeedNormalize)
        {
            functionReturnValue = v.Normalize();
        }
        else
        {
            functionReturnValue = v;
        }

        return functionReturnValue;
    }

    private Curve CreateArcBy2Points(XYZ p0, XYZ p1, Curve Crv)
    {
        // Returns an arc through p0, p1 and a point of Crv midway between them by arc length in
        // plan, or null if an arc cannot be built. Crv must be an Arc, and distances are measured
        // on a copy moved to Z = 0.
        Curve functionReturnValue = default;
        try
        {
            double Dist0, Dist1;
            int znak = 3;
            // A point that matches Crv's start in XY to 3 decimals gets length 0 without
            // measuring.
            bool bP1ZIsEqual = XYCompare(Z0(Crv.GetEndPoint(0)), Z0(p0), znak);
            if (!bP1ZIsEqual)
            {
                Dist0 = CreateArcLengthFromStart(Z0(p0), (Arc)CurveUp(Crv, 0, "CreateCrvBy2Points"));
            }
            else
            {
                Dist0 = 0;
            }

            bool bP2ZIsEqual = XYCompare(Z0(Crv.GetEndPoint(0)), Z0(p1), znak);
            if (bP2ZIsEqual == false)
            {
                Dist1 = CreateArcLengthFromStart(Z0(p1), (Arc)((Curve)CurveUp(Crv, 0, "CreateCrvBy2Points")));
            }
            else
            {
                Dist1 = 0;
            }

            // A p1 that matches Crv's end takes the full length of the moved arc.
            if (XYCompare(Z0(Crv.GetEndPoint(1)), Z0(p1), znak))
            {
                Dist1 = CurveUp(Crv).Length;
            }

            double Len = (Dist0 + Dist1) / 2;      // Мы меряем 2 касательных длины дуги и получаем 2 значения.
            // Worked case: a quarter circle of radius 1 around the origin from (1, 0, 0) to (0, 1,
            // 0), with p0 and p1 at its ends. Dist0 = 0, Dist1 ≈ 1.571 and Len ≈ 0.785, and the
            // middle point maps to (0.707, 0.707, 0).
            bool StartAngleOk = IsStartAngleOk((Arc)Crv);
            XYZ strt = From2DTo3D(new XYZ(Dist0, 0, 0), StartAngleOk, (Arc)Crv);
            XYZ endnd = From2DTo3D(new XYZ(Dist1, 0, 0), StartAngleOk, (Arc)Crv);
            XYZ midpnt = From2DTo3D(new XYZ(Len, 0, 0), StartAngleOk, (Arc)Crv);
            try
            {
                var crvTemp = Arc.Create(strt, endnd, midpnt);
                var AxiApPlane = Line.CreateUnbound(midpnt, XYZ.BasisZ);
                // The middle point is projected onto Crv, so the final arc passes through p0, p1
                // and a point on the original curve at its own height.
                var centPoint = Crv.Project(midpnt).XYZPoint;
                functionReturnValue = Arc.Create(p0, p1, centPoint);
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                // A failed arc creation returns null.
                functionReturnValue = null;
            }
        }
        catch (Exception ex)
        {
            string str = ex.Message;
        }

        return functionReturnValue;
    }

    /// <summary>
    ///     Длина дуги от начала дуги до точки p.
    /// </summary>
    /// <param name="p"></param>
    /// <param name="CrvZ0"></param>
    /// <returns></returns>
    private double CreateArcLengthFromStart(XYZ p, Arc CrvZ0)
    {
        // Expects an arc already at Z = 0. Ends are handled first: p at the arc end gives the full
        // length, and p near the first or second tessellated point gives the straight distance
        // from the start.
        double functionReturnValue = default;

        if (XYCompare(p, CrvZ0.GetEndPoint(1), 3))
        {
            functionReturnValue = CrvZ0.Length;
        }
        else if (Z0(p).DistanceTo(Z0(CrvZ0.Tessellate()[1])) < 0.000001) // 1,78581807340694E-09 для того, чтобы эллипс заработал 
        {
            functionReturnValue = CrvZ0.Tessellate()[0].DistanceTo(Z0(p));
        }
        else if (Z0(p).DistanceTo(Z0(CrvZ0.Tessellate()[0])) < 0.00001) // 3,2193078306260499E-08
        {
            functionReturnValue = Z0(CrvZ0.Tessellate()[0]).DistanceTo(Z0(p));
        }
        else
        {
            // Otherwise an arc from the start through the second tessellated point to p gives the
            // length along the circle. If that exceeds the whole arc, compared at 8 decimals, p
            // lies beyond the arc's end and the chord length is used.
            var a = Arc.Create(Z0(CrvZ0.Tessellate()[0]), Z0(p), CrvZ0.Tessellate()[1]);
            if (Math.Round(a.Length, 8) > Math.Round(CrvZ0.Length, 8))
            {
                functionReturnValue = Z0(CrvZ0.Tessellate()[0]).DistanceTo(Z0(p));
            }
            else
            {
                functionReturnValue = a.Length;
            }
        }

        return functionReturnValue;
    }

    /// <summary>
    ///     Проверим, что расчет Angle точен.
    /// </summary>
    /// <param name="ar"></param>
    /// <returns></returns>
    private bool IsStartAngleOk(Arc ar)
    {
        // Builds an arc counterclockwise in the XY plane from GetStartAngle over the same angle
        // span; true when its start matches ar's start in XY. Example: (1, 0)-(0, 1)
        // counterclockwise gives angle 0 and a matching start, so true. The arc stored from (0, 1)
        // to (1, 0) also gives angle 0, but (1, 0) differs from its start, so false.
        double dTempAngle = Convert.ToDouble(GetStartAngle(ar));
        double dEndAngle = dTempAngle + (ar.Length / ar.Radius);
        var resArc = Arc.Create(Plane.CreateByOriginAndBasis(ar.Center, new XYZ(1, 0, 0), new XYZ(0, 1, 0)),
            ar.Radius, dTempAngle, dEndAngle);
        return XYCompare(ar.GetEndPoint(0), resArc.GetEndPoint(0));
    }

    /// <summary>
    ///     Переводит длину дуги (координата X точки p) в точку на дуге.
    /// </summary>
    /// <param name="p">Координата X или Y</param>
    /// <param name="bStartAngleOk"></param>
    /// <param name="Crv"></param>
    /// <returns></returns>
    private XYZ From2DTo3D(XYZ p, bool bStartAngleOk, Arc Crv)
    {
        XYZ functionReturnValue = default;
        Arc ar1 = (Arc)Crv;
        // p.X is an arc length from the arc's start, and the result lies on the arc's circle at
        // height p.Z. Zero returns the start directly.
        double ParamArcWhatFind = p.X;
        if (ParamArcWhatFind == 0.0d)
        {
            functionReturnValue = new XYZ(ar1.GetEndPoint(0).X, ar1.GetEndPoint(0).Y, p.Z);
        }
        else
        {
            double a = Convert.ToDouble(GetStartAngle(ar1)); // Угол 1 точки
            // When the start angle is not the arc's own start, walking begins at the far angle and
            // goes backward. Example: for the arc stored from (0, 1) to (1, 0) with radius 1 and
            // length 0.785, a = 0 + π/2 and l = π/2 - 0.785 ≈ 0.785, giving (0.707, 0.707).
            if (bStartAngleOk == false)
            {
                a += ar1.Length / ar1.Radius;
            }

            double l;
            if (bStartAngleOk == false)
            {
                l = a - (ParamArcWhatFind / ar1.Radius);
            }
            else
            {
                l = a + (ParamArcWhatFind / ar1.Radius);
            }

            var plane = Plane.CreateByOriginAndBasis(ar1.Center, new XYZ(1, 0, 0), new XYZ(0, 1, 0));
            Curve newArc;
            XYZ result;
            // Arc.Create with a plane needs the start angle below the end angle, hence the two
            // orders. The point at angle l is the end point in the first case and the start point
            // in the second.
            if (a < l)
            {
                newArc = Arc.Create(plane, ar1.Radius, a, l); // создается кривая новой дуги
                result = new XYZ(newArc.GetEndPoint(1).X, newArc.GetEndPoint(1).Y, p.Z);
            }
            else
            {
                newArc = Arc.Create(plane, ar1.Radius, l, a);
                result = new XYZ(newArc.GetEndPoint(0).X, newArc.GetEndPoint(0).Y, p.Z);
            }

            functionReturnValue = result;
        }

        return functionReturnValue;
    }

    // Возвращает угол с осью x
    private object GetStartAngle(Arc ar)
    {
        // Returns, boxed as object, the angle in radians of the end from which the arc runs
        // counterclockwise in the XY plane, chosen between the two end angles by their quadrants
        // around the center. Example: for (1, 0)-(0, 1) around the origin both ends are in
        // quadrant 1 and the span is 90°, below 180°, so the smaller angle 0 is returned.
        double functionReturnValue = default;
        XYZ pStart = ar.GetEndPoint(0);
        XYZ pEnd = ar.GetEndPoint(1);
        double gipotenuza = pStart.X - ar.Center.X;
        // Atan2 angles in degrees, from -180 to 180.
        double divStart = Math.Atan2(pStart.Y - ar.Center.Y, gipotenuza) * 180 / Math.PI;
        double divEnd = Math.Atan2(pEnd.Y - ar.Center.Y, pEnd.X - ar.Center.X) * 180 / Math.PI;
        int quarterStart = Get025(ar.Center, pStart);
        int quarterEnd = Get025(ar.Center, pEnd);
        double degLength = ar.Length / ar.Radius * 180 / Math.PI;
        // The span in degrees from length / radius is rounded to 8 decimals, so a half circle
        // compares equal to 180.
        degLength = Math.Round(degLength, 8);
        // Same quadrant: a span below 180° takes the smaller end angle, and a larger span takes
        // the larger.
        if (Math.Round((double)quarterStart, 0) == Math.Round((double)quarterEnd, 0))
        {
            if (degLength < 180)
            {
                if (divStart < divEnd)
                {
                    functionReturnValue = divStart * Math.PI / 180;
                }
                else
                {
                    functionReturnValue = divEnd * Math.PI / 180;
                }
            }
            else if (divStart > divEnd)
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 12)
        {
            if (degLength == 180)
            {
                if ((double)Get025(ar.Center, ar.Tessellate()[1]) == 1)
                {
                    functionReturnValue = divStart * Math.PI / 180;
                }
                else
                {
                    functionReturnValue = divEnd * Math.PI / 180;
                }
            }
            else if (degLength < 180)
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }

        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 13)
        {
            if ((double)GetMiddleCh(ar, quarterStart, quarterEnd) == 2)
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 14)
        {
            if (degLength == 180)
            {
                if ((double)Get025(ar.Center, ar.Tessellate()[1]) == 2)
                {
                    functionReturnValue = divStart * Math.PI / 180;
                }
                else
                {
                    functionReturnValue = divEnd * Math.PI / 180;
                }
            }
            else if (degLength < 180)
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 21)
        {
            if (degLength == 180)
            {
                if ((double)Get025(ar.Center, ar.Tessellate()[1]) == 2)
                {
                    functionReturnValue = divEnd * Math.PI / 180;
                }
                else
                {
                    functionReturnValue = divStart * Math.PI / 180;
                }
            }
            else if (degLength < 180)
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 23)
        {
            if (degLength == 180)
            {
                if ((double)Get025(ar.Center, ar.Tessellate()[1]) == 2)
                {
                    functionReturnValue = divStart * Math.PI / 180;
                }
                else
                {
                    functionReturnValue = divEnd * Math.PI / 180;
                }
            }
            else if (degLength < 180)
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 24)
        {
            if ((double)GetMiddleCh(ar, quarterStart, quarterEnd) == 3)
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 31)
        {
            if ((double)GetMiddleCh(ar, quarterStart, quarterEnd) == 2)
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 32)
        {
            if (degLength == 180)
            {
                if ((double)Get025(ar.Center, ar.Tessellate()[1]) == 3)
                {
                    functionReturnValue = divEnd * Math.PI / 180;
                }
                else
                {
                    functionReturnValue = divStart * Math.PI / 180;
                }
            }
            else if (degLength < 180)
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 34)
        {
            if (degLength == 180)
            {
                if ((double)Get025(ar.Center, ar.Tessellate()[1]) == 3)
                {
                    functionReturnValue = divStart * Math.PI / 180;
                }
                else
                {
                    functionReturnValue = divEnd * Math.PI / 180;
                }
            }
            else if (degLength < 180)
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 41)
        {
            if (degLength == 180)
            {
                if ((double)Get025(ar.Center, ar.Tessellate()[1]) == 3)
                {
                    functionReturnValue = divEnd * Math.PI / 180;
                }
                else
                {
                    functionReturnValue = divStart * Math.PI / 180;
                }
            }
            else if (degLength < 180)
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 42)
        {
            if ((double)GetMiddleCh(ar, quarterStart, quarterEnd) == 3)
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
        }
        else if (10 * Math.Round((double)quarterStart, 0) + Math.Round((double)quarterEnd, 0) == 43)
        {
            if (degLength == 180)
            {
                if ((double)Get025(ar.Center, ar.Tessellate()[1]) == 4)
                {
                    functionReturnValue = divEnd * Math.PI / 180;
                }
                else
                {
                    functionReturnValue = divStart * Math.PI / 180;
                }
            }
            else if (degLength < 180)
            {
                functionReturnValue = divEnd * Math.PI / 180;
            }
            else
            {
                functionReturnValue = divStart * Math.PI / 180;
            }
        }

        return functionReturnValue;
    }

    private int Get025(XYZ pCenter, XYZ p)
    {
        // Gives quadrant 1 to 4 of p around pCenter in XY, counterclockwise from +X. Points on an
        // axis go to the first matching branch: relative (0, 1) gives 1, (-1, 0) gives 2, (0, -1)
        // gives 3, and the center itself gives 1.
        int functionReturnValue = default;
        if (p.X >= pCenter.X & p.Y >= pCenter.Y)
        {
            functionReturnValue = 1;
        }
        else if (p.X <= pCenter.X & p.Y >= pCenter.Y)
        {
            functionReturnValue = 2;
        }
        else if (p.X <= pCenter.X & p.Y <= pCenter.Y)
        {
            functionReturnValue = 3;
        }
        else if (p.X >= pCenter.X & p.Y <= pCenter.Y)
        {
            functionReturnValue = 4;
        }

        return functionReturnValue;
    }

    private int GetMiddleCh(Arc ar, int ch0, int ch1)
    {
        // Scans the tessellation from the second point for the first quadrant other than ch0 and
        // ch1, and returns 0 if every point lies in those two.
        int functionReturnValue = default;
        List<XYZ> tessP = (List<XYZ>)ar.Tessellate();
        for (int i = 1, loopTo = tessP.Count - 1; i <= loopTo; i++)
        {
            int ChQ = Get025(ar.Center, tessP[i]);
            if ((ChQ != ch0) & (ChQ != ch1))
            {
                functionReturnValue = ChQ;
                break;
            }
        }

        return functionReturnValue;
    }

    /// <summary>
    /// Cuts a spline between the positions of p0 and p1 in plan, using iCrv's control polygon.
    /// lSplines holds one straight segment per pair of neighboring control points.
    /// </summary>
    public HermiteSpline CreateHermitsplineBy2Points(XYZ p0, XYZ p1, iCurve iCrv)
    {
        // Step1) Create Splines between the ControlPoints, thereby creating the CurveLine, as the array of the Line elements

        var hermitSp = (HermiteSpline)iCrv.C;
        var cPoints = (List<XYZ>)hermitSp.ControlPoints;
        var lSplines = new List<Line>();
        for (int i = 0, loopTo = cPoints.Count - 2; i <= loopTo; i++)
            lSplines.Add(Line.CreateBound(cPoints[i], cPoints[i + 1]));

        // Step2) Intersect the hermitsp with lx which are perp to the p0, p1, thereby find the line from CurveLine.
        // Cut this line from the curve

        var l = Line.CreateUnbound(p0, new XYZ(0, 0, 1));
        IList<XYZ> iiP;
        // A vertical unbound line through p0 finds the spline point above or below it; if none is
        // found, p0 itself is used.
        iiP = IntersectEnv(hermitSp, l);
        XYZ StP;
        if (iiP.Any() == true)
        {
            StP = iiP.FirstOrDefault();
        }
        else
        {
            StP = p0;
        }

        // Takes the control point nearest the start point, and the first of equal ones wins. Its
        // index is moved off the last control point so that it names a segment.
        XYZ StART = cPoints.Select(f => f).Where(f => f.DistanceTo(StP) == cPoints.Select(f => f).Min(ff => ff.DistanceTo(StP))).First(); // к какой точке ближе старт
        int iSt = cPoints.FindIndex(f => f.Equals(StART));
        if (iSt == cPoints.Count - 1)
            iSt -= 1;
        if (iSt > 0)
        {
            if (lSplines[iSt - 1].Distance(StART) < lSplines[iSt].Distance(StART))
                iSt -= 1;
        }

        l = Line.CreateUnbound(p1, new XYZ(0, 0, 1));
        IList<XYZ> fP;
        fP = IntersectEnv(hermitSp, l);
        XYZ FiP;
        if (fP.Any() == true)
        {
            FiP = fP.FirstOrDefault();
        }
        else
        {
            FiP = p1;
        }

        XYZ FINAL = cPoints.Select(f => f).Where(f => f.DistanceTo(FiP) == cPoints.Select(f => f).Min(ff => ff.DistanceTo(FiP))).First(); // к какой точке ближе конец
        int iFiN = cPoints.FindIndex(f => f.Equals(FINAL));
        if (iFiN == cPoints.Count - 1)
            iFiN -= 1;
        if (iFiN > 0)
        {
            if (lSplines[iFiN - 1].Distance(FINAL) > lSplines[iFiN].Distance(FINAL))
                iFiN -= 1;
        }

        var Result = new List<XYZ>();
        // The result holds the start point, the end of each segment from iSt to iFiN, then the end
        // point.
        Result.Add(StP);
        for (int i = iSt, loopTo1 = iFiN; i <= loopTo1; i++)
            Result.Add(lSplines[i].GetEndPoint(1));
        Result.Add(FiP);

        // Walking backward keeps the indices valid while points equal to their predecessor at 5
        // decimals are removed.
        for (int i = Result.Count - 1; i >= 1; i -= 1)
        {
            if (XYZCompare(Result[i], Result[i - 1], 5))
                Result.RemoveAt(i);
        }

        return HermiteSpline.Create(Result, false);
    }

    /// <summary>
    /// Keeps the ellipse's center, radii and axes and sets new end parameters from p0 and p1. Each
    /// point is joined to the center in plan and intersected with the ellipse moved to Z = 0, and
    /// the hit's projected parameter (UVPoint.U) is used.
    /// </summary>
    private Ellipse CreateEllipseBy2Points(XYZ p0, XYZ p1, iCurve iCrv)
    {
        double ep0, ep1;
        var el = (Ellipse)iCrv.C;
        var l = Line.CreateBound(Z0(iCrv.ToEllipse().Center), Z0(p0));
        l = (Line)CurveUp(l, 0, "CreateEllipseBy2Points"); // 'Перенести
        IList<XYZ> iiP;
        iiP = IntersectEnv(iCrv.iCurveUp().C, l); // 'Перенести обе кривые на одну Z => пересечь
        var l1 = Line.CreateBound(Z0(iCrv.ToEllipse().Center), Z0(p1));
        l1 = (Line)CurveUp(l1, 0, "CreateEllipseBy2Points");
        IList<XYZ> iiP1;
        iiP1 = IntersectEnv(iCrv.iCurveUp().C, l1);
        // With no hit, for example for a point inside the ellipse whose segment from the center
        // stops short of the curve, the end parameter of the ellipse end nearer in plan is used.
        if ((iiP.Any()) == false)
        {
            if ((Z0(l.GetEndPoint(1))).DistanceTo(Z0(iCrv.StartPoint())) > Z0(l.GetEndPoint(1)).DistanceTo(Z0(iCrv.EndPoint())))
            {
                ep0 = iCrv.ToEllipse().GetEndParameter(1);
            }
            else
            {
                ep0 = iCrv.ToEllipse().GetEndParameter(0);
            }
        }
        else
        {
            ep0 = iCrv.iCurveUp().C.Project(iiP.FirstOrDefault()).UVPoint.U; // 'Если точки лежать друг над другом, то у них Параметр задан одинаково => равно false
        }

        if ((iiP1.Any()) == false)
        {
            if ((Z0(l1.GetEndPoint(1))).DistanceTo(Z0(iCrv.StartPoint())) > Z0(l1.GetEndPoint(1)).DistanceTo(Z0(iCrv.EndPoint())))
            {
                ep1 = iCrv.ToEllipse().GetEndParameter(1);
            }
            else
            {
                ep1 = iCrv.ToEllipse().GetEndParameter(0);
            }
        }
        else
        {
            ep1 = iCrv.iCurveUp().C.Project(iiP1.FirstOrDefault()).UVPoint.U; // 'Если точки лежать друг над другом, то у них Параметр задан одинаково => равно false
        }

        return (Ellipse)(new iCurve(Ellipse.CreateCurve(el.Center, el.RadiusX, el.RadiusY, el.XDirection, el.YDirection, ep0, ep1))).C;
    }
}
