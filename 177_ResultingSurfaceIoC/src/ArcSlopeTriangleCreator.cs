/*
 * Builds the extra slope triangles that fill the corner at a CornerJoint of a selected surface and
 * marks each returned triangle as TriType.AdditionalSlope. CreateTriangles picks one of two paths.
 * With horizontal settings, it takes circular arcs of slope-run radius around the joint vertex,
 * lifts them to the surface's upper bound and fans triangles from the vertex. Otherwise, it fits
 * an arc of radius HorizontalOffset around the vertex, offsets it outward by the slope run, lifts
 * that copy by the height difference and links the two arcs' ends with triangles. If the corner
 * arc cannot be built, the result is an empty list, and on the pitched path the failure is also
 * reported through the session stored by SetDispatcher, so SetDispatcher must be called first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.TriangleCreators;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Utils;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class ArcSlopeTriangleCreator : ITriangleCreator
{
    /// <summary>
    /// Session passed to TrianglePointAdjuster when the offset arc cannot be built; it is set only
    /// by SetDispatcher.
    /// </summary>
    private IElementSession mes;
    private Document doc;

    public IEnumerable<ITriangle> CreateTriangles(Document x, CornerJoint y, SurfaceSelection z)
    {
        this.doc = x;
        // Horizontal settings take the flat path, which ignores HorizontalOffset and works only
        // from the slope run around the vertex.
        if (z.GetSettings().IsHorizontal())
        {
            return GetTrianglesOnFlatRoof(y, z);
        }

        // Null when Arc.Create rejects the three points, e.g. equal incoming and outgoing
        // directions put start and end on the same point; that case is reported before returning
        // nothing.
        Arc arc = GetOffsetEnvArcOnde(y, z);
        if (arc == null)
        {
            GetProductError(y, z);
            return new List<ITriangle>();
        }

        // The vertex elevation sets the height h that the offset curve is lifted by.
        Curve offsetEnvCurveOnde = GetOffsetEnvCurveOnde(arc, y.GetVertex().Z, z);
        if (offsetEnvCurveOnde == null)
        {
            return new List<ITriangle>();
        }

        return GetSlopeTrianglesOnPitchedRoof(arc, offsetEnvCurveOnde, z);
    }

    /// <summary>
    /// Fuller pitched variant: besides the end fans, it sweeps each radius (center to arc end)
    /// sideways by the slope run, drops it onto the surface plane as a two-triangle quad, and adds
    /// a third fan at the center between the two swept radii.
    /// </summary>
    private IList<ITriangle> GetTrianglesOnPitchedRoof(Arc envArc, Curve offsettedCurve, SurfaceSelection envSurface)
    {
        EnvPoint ePoint1 = envArc.Center.ToEnvPoint();
        EnvPoint ePoint2 = envArc.Tessellate()[0].ToEnvPoint();
        // BasisZ × edge is horizontal and perpendicular to the center-to-start radius, so the
        // translation shifts that radius sideways by l.
        EnvPoint edge = (ePoint2 - ePoint1).Normalize();
        EnvPoint BasisNormal =
           EnvPoint.BasisZ.CrossProduct(edge).Normalize();

        // h is the rise from the arc center (the vertex elevation) to the surface's upper bound;
        // ComputeSlope turns it into the horizontal run l.
        double h = envSurface.GetUpperBound() - ePoint1.Z;
        double l = envSurface.GetSettings().ComputeSlope(h);

        var translateToSlope = EnvTransform.CreateTranslation(BasisNormal * l);

        // Translated points go through OnPlane so they land on the surface plane rather than
        // staying at vertex height.
        List<EnvPoint> basePoints1 = new List<EnvPoint> { ePoint1, ePoint2 }.Select(x => translateToSlope.OfPoint(x)).Select(envSurface.OnPlane).ToList();

        var triangles1 = new List<ITriangle> {
            new SurfaceTriangle(new List<EnvPoint> { ePoint1, ePoint2, basePoints1[0] }),
            new SurfaceTriangle(new List<EnvPoint>(){ basePoints1[0], basePoints1[1], ePoint2 })
        };

        EnvPoint ePoint3 = envArc.Tessellate().LastOrDefault().ToEnvPoint();
        EnvPoint edge2 = (ePoint1 - ePoint3).Normalize();
        EnvPoint BasisNormal2 =
           EnvPoint.BasisZ.CrossProduct(edge2).Normalize();

        var translateToSlope2 = EnvTransform.CreateTranslation(BasisNormal2 * l);
        List<EnvPoint> basePoints2 = new List<EnvPoint> { ePoint1, ePoint3 }.Select(x => translateToSlope2.OfPoint(x)).Select(envSurface.OnPlane).ToList();
        triangles1.AddRange(new List<ITriangle> {
            new SurfaceTriangle(new List<EnvPoint> { ePoint1, ePoint3, basePoints2[0] }),
            new SurfaceTriangle(new List<EnvPoint>(){ basePoints2[0], basePoints2[1], ePoint3 })
        });
        IList<XYZ> edgeOfCircle = offsettedCurve.Tessellate();
        var trianglesFromBase1Edge1 = GetTrianglesOnPitchedRoof(ePoint2, edgeOfCircle[0].ToEnvPoint(), basePoints1[1]);
        var trianglesFromBase1Edge2 = GetTrianglesOnPitchedRoof(ePoint3, basePoints2[1],
            edgeOfCircle.LastOrDefault().ToEnvPoint());

        var trianglesFromBase2Edge = GetTrianglesOnPitchedRoof(ePoint1, basePoints1[0], basePoints2[0]);
        var triangles = new List<ITriangle>(triangles1.Concat(trianglesFromBase1Edge2).Concat(trianglesFromBase1Edge1).Concat(trianglesFromBase2Edge));
        foreach (ITriangle tri in triangles)
        {
            tri.Type = TriType.AdditionalSlope;
        }

        return triangles;
    }

    /// <summary>
    /// Path used by CreateTriangles: one triangle at each arc end, joining the arc end, the
    /// matching end of the offset curve, and the arc end swept by l perpendicular to its radius and
    /// projected onto the surface plane.
    /// </summary>
    private IList<ITriangle> GetSlopeTrianglesOnPitchedRoof(Arc envArc, Curve offsettedCurve, SurfaceSelection envSurface)
    {
        EnvPoint ePoint1 = envArc.Center.ToEnvPoint();
        IList<XYZ> arcPoints = envArc.Tessellate();
        EnvPoint ePoint2 = arcPoints[0].ToEnvPoint();
        EnvPoint edge = (ePoint2 - ePoint1).Normalize();
        EnvPoint BasisNormal =
           EnvPoint.BasisZ.CrossProduct(edge).Normalize();

        double h = envSurface.GetUpperBound() - ePoint1.Z;
        double l = envSurface.GetSettings().ComputeSlope(h);

        var translateToSlope = EnvTransform.CreateTranslation(BasisNormal * l);

        List<EnvPoint> basePoints1 = new List<EnvPoint> { ePoint1, ePoint2 }.Select(x => translateToSlope.OfPoint(x)).Select(envSurface.OnPlane).ToList();

        var triangles1 = new List<ITriangle>();

        // Tessellate yields points from the arc's start to its end, so the first and last points
        // are the two arc ends.
        EnvPoint ePoint3 = arcPoints.LastOrDefault().ToEnvPoint();
        EnvPoint edge2 = (ePoint1 - ePoint3).Normalize();

        var translateToSlope2 = EnvTransform.CreateTranslation(EnvPoint.BasisZ.CrossProduct(edge2).Normalize() * l);
        List<EnvPoint> basePoints2 = new List<EnvPoint> { ePoint1, ePoint3 }.Select(x => translateToSlope2.OfPoint(x)).Select(envSurface.OnPlane).ToList();
        IList<XYZ> edgeOfCircle = offsettedCurve.Tessellate();
        // The arc's first point is paired with the offset curve's first point, and the last with
        // the last.
        triangles1.Add(new SurfaceTriangle(new List<EnvPoint> { ePoint2, edgeOfCircle[0].ToEnvPoint(), basePoints1[1] }));
        triangles1.Add(new SurfaceTriangle(new List<EnvPoint> { ePoint3, basePoints2[1], edgeOfCircle.LastOrDefault().ToEnvPoint() }));

        List<ITriangle> triangles = triangles1.ToList();
        foreach (ITriangle tri in triangles)
        {
            tri.Type = TriType.AdditionalSlope;
        }

        return triangles;
    }

    /// <summary>
    /// Fans the tessellated curve onto apex x: n points give n - 1 triangles, and fewer than two
    /// points give none.
    /// </summary>
    private IList<ITriangle> GetTrianglesOnFlatRoof(EnvPoint x, Curve y)
    {
        var trianglesOnEdgeBoundary = new List<ITriangle>();
        List<EnvPoint> points = y.Tessellate().Select(p => p.ToEnvPoint()).ToList();
        for (int i = 0; i < points.Count - 1; i++)
        {
            var triP = new SurfaceTriangle(new List<EnvPoint>() { points[i], points[i + 1], x });
            trianglesOnEdgeBoundary.Add(triP);
        }

        return trianglesOnEdgeBoundary;
    }

    /// <summary>
    /// Fills the horizontal wedge between v1 and v2 around centerEnd with a fan. It does so by
    /// fitting an arc through v1 and v2 whose third point lies on the bisector at v1's horizontal
    /// radius.
    /// </summary>
    private IList<ITriangle> GetTrianglesOnPitchedRoof(EnvPoint centerEnd, EnvPoint v1, EnvPoint v2)
    {
        double angle1 = new GeometryHelpers().EnvPointWithElevation(v1 - centerEnd, 0).Normalize()
            .AngleToOnHorizontalPlane(new GeometryHelpers().EnvPointWithElevation(v2 - centerEnd, 0).Normalize());
        // Negative angles are shifted by 2π, so the half angle below opens into the sweep from v1
        // to v2 and not into the other side.
        if (angle1 < 0)
        {
            angle1 = 2 * Math.PI + angle1;
        }
        double angle0 = (angle1 / 2);
        double angle3 = EnvPoint.BasisX.AngleToOnHorizontalPlane(new GeometryHelpers().EnvPointWithElevation(v1 - centerEnd, 0).Normalize());
        if (angle3 < 0)
        {
            angle3 = 2 * Math.PI + angle3;
        }
        // Example: v1 along +X (angle3 = 0) and angle1 = π/2 give angle4 = π/4 and v3 ≈ (0.707,
        // 0.707, 0). With len1 = 2, the midpoint is about 1.414 along X and Y from centerEnd.
        double angle4 = angle3 + angle0;
        EnvPoint v3 = new EnvPoint(Math.Cos(angle4), Math.Sin(angle4), 0);
        v3 = v3.Normalize();
        double len1 = new GeometryHelpers().EnvPointWithElevation(v1 - centerEnd, 0).GetLength();
        // This point, at v1's height on the bisector, is the point on the arc given to Arc.Create,
        // not its center.
        EnvPoint centerPoint = new GeometryHelpers().EnvPointWithElevation(centerEnd, v1.Z) + v3 * len1;
        List<ITriangle> triangles;
        // Arc.Create throws when the three points coincide or are collinear, e.g. a zero angle
        // between v1 and v2; the wedge then gets no triangles.
        try
        {
            var arc = Arc.Create(v1.ToXYZ(), v2.ToXYZ(), centerPoint.ToXYZ()).Tessellate().Select(x => x.ToEnvPoint()).ToList();
            triangles = new List<ITriangle>();
            for (int i = 0; i < arc.Count - 1; i++)
            {
                int k = i + 1;
                EnvPoint vv1 = arc[i];
                var vv2 = arc[k];
                triangles.Add(new SurfaceTriangle(new List<EnvPoint>() {vv1, vv2, centerEnd }));

            }
        }
        catch
        {
            triangles = new List<ITriangle>();

        }
        return triangles;
    }

    /// <summary>
    /// Must run before CreateTriangles so that an unbuildable arc has a session to report to.
    /// </summary>
    public void SetDispatcher(IElementSession x)
    {
        mes = x;
    }

    /// <summary>
    /// Fans both lifted arcs, the corner-side one and its opposite, onto the vertex.
    /// </summary>
    private IEnumerable<ITriangle> GetTrianglesOnPitchedRoof(CornerJoint arc1, SurfaceSelection environmentSurface)
    {
        IList<Curve> curvesOnEdgeBoundary = GetOffsetEnvCurvesOnAdjacentGround(arc1, environmentSurface);
        if (!curvesOnEdgeBoundary.Any())
        {
            return new List<ITriangle>();
        }
        List<ITriangle> trianglesOnEdgeBoundary = curvesOnEdgeBoundary.SelectMany(x => GetTrianglesOnFlatRoof(arc1.GetVertex(), x)).ToList();
        trianglesOnEdgeBoundary.ForEach(x => x.Type = TriType.AdditionalSlope);
        return trianglesOnEdgeBoundary;
    }

    /// <summary>
    /// Flat path: fans the corner-side lifted arc onto the vertex. It then adds three triangles
    /// through points a and b, which lie l back along the incoming edge and l forward along the
    /// outgoing edge, raised to the upper bound.
    /// </summary>
    private IEnumerable<ITriangle> GetTrianglesOnFlatRoof(CornerJoint arc1, SurfaceSelection environmentSurface)
    {
        IList<Curve> curvesOnEdgeBoundary = GetOffsetEnvCurvesOnAdjacentGround(arc1, environmentSurface);
        if (!curvesOnEdgeBoundary.Any())
        {
            return new List<ITriangle>();
        }

        EnvPoint center = arc1.GetVertex();
        List<ITriangle> trianglesOnEdgeBoundary1 =
            GetTrianglesOnFlatRoof(center, curvesOnEdgeBoundary[0]).ToList();

        double h = environmentSurface.GetUpperBound() - arc1.GetVertex().Z;
        double l = environmentSurface.GetSettings().ComputeSlope(h);
        EnvPoint a1 = center - arc1.GetIncomingDirection().Normalize() * l;
        EnvPoint b1 = center + arc1.GetOutgoingDirection().Normalize() * l;
        // center.Z + h equals the surface's upper bound, so a and b sit at the same height as the
        // lifted arc.
        EnvPoint a = new GeometryHelpers().EnvPointWithElevation(a1, center.Z + h);
        EnvPoint b = new GeometryHelpers().EnvPointWithElevation(b1, center.Z + h);

        // c and c1 are the lifted arc's two ends, so the added triangles close the gaps between
        // the fan and the a/b points.
        EnvPoint c = curvesOnEdgeBoundary[0].GetEndPoint(0).ToEnvPoint();
        EnvPoint c1 = curvesOnEdgeBoundary[0].GetEndPoint(1).ToEnvPoint();
        trianglesOnEdgeBoundary1.Add(
            new SurfaceTriangle(new List<EnvPoint>() { center, a, c}));
        trianglesOnEdgeBoundary1.Add(new SurfaceTriangle(new List<EnvPoint>() { center, a, b}));
        trianglesOnEdgeBoundary1.Add(new SurfaceTriangle(new List<EnvPoint>() { center, b, c1}));
        trianglesOnEdgeBoundary1.ForEach(x => x.Type = TriType.AdditionalSlope);
        return trianglesOnEdgeBoundary1;
    }

    /// <summary>
    /// Returns two complementary arcs of one circle of radius l around the vertex, both lifted by
    /// h. Example: incoming +X, outgoing +Y, l = 2 gives start = vertex + (0, 2) and end = vertex +
    /// (-2, 0). The chord midpoint direction is (-0.707, 0.707), so the first arc passes through
    /// vertex + (-1.414, 1.414) and the second through the opposite point.
    /// </summary>
    private IList<Curve> GetOffsetEnvCurvesOnAdjacentGround(CornerJoint joint, SurfaceSelection envSurface)
    {
        try
        {
            double h = envSurface.GetUpperBound() - joint.GetVertex().Z;
            double l = envSurface.GetSettings().ComputeSlope(h);
            EnvPoint start = joint.GetVertex() + EnvPoint.BasisZ.CrossProduct(joint.GetIncomingDirection()).Normalize() * l;
            EnvPoint end = joint.GetVertex() + EnvPoint.BasisZ.CrossProduct(joint.GetOutgoingDirection()).Normalize() * l;
            EnvPoint chord = end - start;
            // The chord midpoint seen from the vertex gives the bisector on the corner side;
            // scaling by l puts middle on the same circle as start and end.
            EnvPoint middleDirection = (start + 0.5 * chord - joint.GetVertex()).Normalize();
            EnvPoint middle = joint.GetVertex() + middleDirection * l;
            Arc arc = Arc.Create(start.ToXYZ(), end.ToXYZ(), middle.ToXYZ());
            Transform lift = Transform.CreateTranslation(XYZ.BasisZ * h);
            Curve liftedArc = arc.CreateTransformed(lift);
            EnvPoint opposite = joint.GetVertex() + middleDirection.Negate() * l;
            Curve liftedOppositeArc = Arc.Create(start.ToXYZ(), end.ToXYZ(), opposite.ToXYZ()).CreateTransformed(lift);
            return new List<Curve>() { liftedArc, liftedOppositeArc };
        }
        catch
        {
            // Any failure yields an empty list, which both callers turn into an empty triangle
            // set.
            return new List<Curve>();
        }
    }

    private void GetProductError(CornerJoint x, SurfaceSelection y)
    {
        new TrianglePointAdjuster().Write(x, y, mes);
    }

    /// <summary>
    /// Same construction as the ground arcs but with radius HorizontalOffset, only the corner-side
    /// arc, and no lift.
    /// </summary>
    private Arc GetOffsetEnvArcOnde(CornerJoint joint, SurfaceSelection envSurface)
    {
        SlopeConnectionSettings settings = envSurface.GetSettings();
        EnvPoint start = joint.GetVertex() + EnvPoint.BasisZ.CrossProduct(joint.GetIncomingDirection()).Normalize() * settings.HorizontalOffset;
        EnvPoint end = joint.GetVertex() + EnvPoint.BasisZ.CrossProduct(joint.GetOutgoingDirection()).Normalize() * settings.HorizontalOffset;
        Arc arc;
        EnvPoint chord = end - start;
        EnvPoint middleDirection = (start + 0.5 * chord - joint.GetVertex()).Normalize();
        EnvPoint middle = joint.GetVertex() + middleDirection * settings.HorizontalOffset;
        try
        {
            arc = Arc.Create(start.ToXYZ(), end.ToXYZ(), middle.ToXYZ());
        }
        catch
        {
            arc = null;
        }
        return arc;
    }

    private Curve GetOffsetEnvCurveOnde(Arc arc, double z, SurfaceSelection envSurface)
    {
        double h = envSurface.GetUpperBound() - z;
        double l = envSurface.GetSettings().ComputeSlope(h);
        XYZ direction = GetOffsetDirection(arc);
        // Offsetting outward by l gives a concentric arc of radius HorizontalOffset + l, which is
        // then raised to the upper bound.
        return arc.CreateOffset(l, direction).CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * h));
    }

    /// <summary>
    /// Picks the reference vector that makes CreateOffset enlarge the arc. A tiny 1e-05 trial
    /// offset along +Z is compared by length, since a concentric arc grows only when its radius
    /// grows; an equal length also selects -Z.
    /// </summary>
    private XYZ GetOffsetDirection(Arc arc)
    {
        if (!(arc.CreateOffset(1e-05, XYZ.BasisZ).Length > arc.Length))
        {
            return XYZ.BasisZ.Negate();
        }
        return XYZ.BasisZ;
    }

    private IEnumerable<ITriangle> GetTrianglesOnArc(Arc arc, Curve curve)
    {
        GetArcFanTriangles(arc).ToList().ForEach(x => x.Type = TriType.AdditionalSlope);
        return new List<ITriangle>();
    }

    /// <summary>
    /// Lazy fan from the arc center over consecutive tessellated points; each enumeration builds
    /// new triangle objects.
    /// </summary>
    private IEnumerable<ITriangle> GetArcFanTriangles(Arc arc)
    {
        EnvPoint center = arc.Center.ToEnvPoint();
        List<EnvPoint> points = arc.Tessellate().Select(p => p.ToEnvPoint()).ToList();
        return points.GetRange(0, points.Count - 1)
            .Select((p, i) => new SurfaceTriangle(new List<EnvPoint>() { p, points[i + 1], center }));
    }

    /// <summary>
    /// Builds a triangle strip between the arc and the curve. Each arc point is matched to the
    /// curve point at the same normalized parameter, and each segment gives two triangles, so 5 arc
    /// points give 8 triangles.
    /// </summary>
    private IEnumerable<ITriangle> GetTrianglesBetweenCurves(Arc arc, Curve curve)
    {
        List<EnvPoint> arcPoints = arc.Tessellate().Select(p => p.ToEnvPoint()).ToList();
        IEnumerable<double> parameters = arcPoints
            .Select(p => arc.Project(p.ToXYZ()))
            .Select(r => r.Parameter)
            .Select(arc.ComputeNormalizedParameter);
        List<EnvPoint> curvePoints = parameters
            .Select(t => curve.Evaluate(t, true))
            .Select(p => p.ToEnvPoint())
            .ToList();
        return arcPoints.GetRange(0, arcPoints.Count - 1).SelectMany((p, i) => new List<ITriangle>()
        {
            new SurfaceTriangle(new List<EnvPoint>() { p, arcPoints[i + 1], curvePoints[i] }),
            new SurfaceTriangle(new List<EnvPoint>() { arcPoints[i + 1], curvePoints[i + 1], curvePoints[i] })
        });
    }
}
