using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>This controller receives curves and projects them onto a plane.</summary>
internal sealed class CurvePlanarizer : ICurveProjector
{
    /// <summary>
    /// Main entry point for the controller. Takes in a list of curves and a plane and returns a projected list of curves.
    /// </summary>
    /// <param name="curves">A list of Curve objects that need to be projected onto a plane.</param>
    /// <param name="plane">The Plane onto which the Curve objects should be projected.</param>
    /// <returns>A projected list of Curve objects.</returns>
    public IList<Curve> ProjectCurves(IList<Curve> curves, Plane plane)
    {
        var frame = new PlaneFrame(plane);

        // With no usable transform no curve is projected; null results from the per-type
        // projectors are filtered out.
        return !frame.HasTransform() ? new List<Curve>() : curves.SelectMany(z => ProjectCurve(z, frame)).Where(n => n != null).ToList();
    }

    /// <summary>
    /// Projects a curve according to its type.
    /// </summary>
    /// <param name="curve">The curve to project.</param>
    /// <param name="frame">The plane to project onto.</param>
    /// <returns>The projected curves.</returns>
    private IList<Curve> ProjectCurve(Curve curve, PlaneFrame frame)
    {
        switch (curve)
        {
            case Arc z:
                return ProjectCurve(z, frame);
            case Ellipse z:
                return ProjectCurve(z, frame);
            case Line z:
                return ProjectCurve(z, frame);
            case HermiteSpline z:
                return ProjectCurve(z, frame);
            case NurbSpline z:
                return ProjectCurve(z, frame);
            default:
                return ProjectByTessellation(curve, frame);
        }
    }

    /// <summary>
    /// Projects an NurbSpline.
    /// </summary>
    /// <param name="curve">The curve to project.</param>
    /// <param name="frame">The plane to project onto.</param>
    /// <returns>The projected curves.</returns>
    private IList<Curve> ProjectCurve(NurbSpline curve, PlaneFrame frame)
    {
        try
        {
            // Projecting control points keeps the spline exact, because a perpendicular projection
            // is an affine map; knots, degree and weights carry over unchanged.
            var controlPoints = curve.CtrlPoints.Select(frame.ProjectToPlane).ToList();
            var projected = NurbSpline.CreateCurve(curve.Degree,
                                                  curve.Knots.Cast<double>().ToList(),
                                                  controlPoints,
                                                  curve.Weights.Cast<double>().ToList());

            return new List<Curve>() { projected };
        }
        catch
        {
            // A failed rebuild drops the spline and does not fall back to tessellation.
            return new List<Curve>();
        }
    }

    /// <summary>
    /// Projects a HermiteSpline by translation when it lies in a plane parallel to the target plane.
    /// </summary>
    /// <param name="curve">The spline to project.</param>
    /// <param name="frame">The plane to project onto.</param>
    /// <returns>The projected curves.</returns>
    private IList<Curve> ProjectCurve(HermiteSpline curve, PlaneFrame frame)
    {
        var calculatedPlane = FindPlane(curve.Tessellate());
        if (calculatedPlane == null) return ProjectByTessellation(curve, frame);
        var communalCalculateObject = frame.IsNormalParallel(calculatedPlane.Normal);
        if (!communalCalculateObject) return ProjectByTessellation(curve, frame);

        // A planar spline parallel to the target only needs a shift along the normal; moving the
        // origin of its own plane by that offset moves every point onto the target plane.
        var resize = frame.ProjectToPlane(calculatedPlane.Origin) - calculatedPlane.Origin;
        var transform = Transform.CreateTranslation(resize);

        return new List<Curve>() { curve.CreateTransformed(transform) };
    }
    /// <summary>
    /// Calculates the plane in which all of the given points lie.
    /// </summary>
    /// <param name="points">The points to calculate a plane for.</param>
    /// <returns>The plane containing the given points, or null.</returns>
    private Plane FindPlane(IList<XYZ> points)
    {
        if (points.Any() == false) return null;

        // countによって計算方法を分ける
        if (points.Count == 1)
        {
            // One point gives no direction, so a horizontal plane through it is used.
            var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, points[0]);

            return plane;
        }
        else if (points.Count == 2)
        {
            var plane = CreatePlaneThroughPoints(points[0], points[1]);

            return plane;
        }

        var firstPoint = points[0];
        var secondPoint = points[1];
        var diff = (secondPoint - firstPoint).Normalize();
        // Points matching the first two are excluded, so a duplicate cannot pass as the off-axis
        // point.
        var offAxisPoint = FindOffAxisPoint(points.Where(n => !n.IsAlmostEqualTo(firstPoint) && !n.IsAlmostEqualTo(secondPoint)).ToList(), firstPoint, diff);
        // When all points lie along one direction no single plane is fixed, and null sends the
        // caller to tessellation.
        if (offAxisPoint == null) return null;

        var ab = (firstPoint - offAxisPoint).Normalize();
        var normal = diff.CrossProduct(ab).Normalize();
        var plane2 = Plane.CreateByNormalAndOrigin(normal, firstPoint);
        var array = points.Where(n => !n.IsAlmostEqualTo(firstPoint) && !n.IsAlmostEqualTo(secondPoint) && !n.IsAlmostEqualTo(offAxisPoint)).ToList();
        foreach (var arc in array)
        {
            plane2.Project(arc, out var _, out var d2);
            // Any point more than 1e-5 from the candidate plane means the points are not coplanar.
            if (Math.Abs(d2) > 1e-5) return null;
        }

        return plane2;
    }
    /// <summary>
    /// Computes a plane that contains both points.
    /// </summary>
    /// <param name="first">The first Point.</param>
    /// <param name="second">The second Point.</param>
    /// <returns>The created plane.</returns>
    private Plane CreatePlaneThroughPoints(XYZ first, XYZ second)
    {
        var diff = (second - first).Normalize();
        var normal = GetPerpendicular(diff);
        var plane = Plane.CreateByNormalAndOrigin(normal, first);

        return plane;
    }
    /// <summary>
    /// Computes a vector that is perpendicular to `vector`.
    /// </summary>
    /// <param name="vector">The vector to compute a normal vector from.</param>
    /// <returns>The normal vector.</returns>
    private XYZ GetPerpendicular(XYZ vector)
    {
        // When every component is zero, FirstOrDefault gives index 0 and the result is a zero
        // vector.
        var firstAxisIndex = Enumerable.Range(0, 3).FirstOrDefault(n => vector[n] != 0);
        var a = Enumerable.Range(0, 3).FirstOrDefault(n => n != firstAxisIndex);

        var array = new double[3];
        // Swapping two components and negating one gives a vector whose dot product with the input
        // is zero; (1,2,3) gives (-2,1,0).
        array[firstAxisIndex] = -vector[a];
        array[a] = vector[firstAxisIndex];

        var result = new XYZ(array[0], array[1], array[2]);

        return result;
    }
    /// <summary>
    /// Finds the first point that does not lie on the line through the origin along the given direction.
    /// </summary>
    /// <param name="points">The list of points to search.</param>
    /// <param name="origin">The origin point.</param>
    /// <param name="direction">The main direction.</param>
    /// <returns>A point from the list that is not aligned with `direction`. May return null.</returns>
    private XYZ FindOffAxisPoint(List<XYZ> points, XYZ origin, XYZ direction)
    {
        foreach (var point in points)
        {
            var diff = (point - origin).Normalize();
            // Points on the same line are skipped, whether they lie ahead of or behind the origin.
            var aligned = diff.IsAlmostEqualTo(direction) || diff.IsAlmostEqualTo(direction.Negate());
            if (aligned) continue;	// 整合としていればスキップ

            return point;
        }

        return null;
    }
    /// <summary>
    /// Projects the ellipse onto the plane.
    /// </summary>
    /// <param name="curve">The ellipse to project.</param>
    /// <param name="frame">The communal calculation object.</param>
    /// <returns>A list of curves.</returns>
    private IList<Curve> ProjectCurve(Ellipse curve, PlaneFrame frame)
    {
        // When the normals match, a translation keeps the ellipse exact; otherwise its projection
        // is not an ellipse of the same kind, so it is sampled.
        return !frame.IsNormalParallel(curve.Normal) ? ProjectByTessellation(curve, frame) : new List<Curve>() { TranslateOntoPlane(curve, frame) };
    }
    /// <summary>
    /// Projects the arc onto the plane.
    /// </summary>
    /// <param name="curve">The arc to project.</param>
    /// <param name="frame">The communal calculation object.</param>
    /// <returns>A list of curves.</returns>
    private IList<Curve> ProjectCurve(Arc curve, PlaneFrame frame)
    {
        return !frame.IsNormalParallel(curve.Normal) ? ProjectByTessellation(curve, frame) : new List<Curve>() { TranslateOntoPlane(curve, frame) };
    }
    /// <summary>
    /// Projects rather complex curves into new curves using the provided projection kernel.
    /// </summary>
    /// <param name="curve">The complex curve to project.</param>
    /// <param name="frame">The calculation kernel for projection.</param>
    /// <returns>A list of curves from the projected curve.</returns>
    private IList<Curve> ProjectByTessellation(Curve curve, PlaneFrame frame)
    {
        List<Curve> array;
        if (!CurveExtensions.IsClosedCurve(curve))
        {
            array = new List<Curve>();
            array.Add(curve);
        }
        else
        {
            array = SplitClosedCurve(curve);
        }

        var arc = array.Select(a => ProjectTessellated(a, frame)).Where(calc => calc != null).ToList();

        return arc;
    }
    /// <summary>
    /// Projects the tessellated points of a curve onto the target plane and rebuilds a curve.
    /// </summary>
    /// <param name="curve">The curve to project.</param>
    /// <param name="frame">The projection kernel.</param>
    /// <returns>The resulting projected curve.</returns>
    private Curve ProjectTessellated(Curve curve, PlaneFrame frame)
    {
        var tessellatePoints = curve.Tessellate().Select(frame.ProjectToPlane).ToList();

        // A straight projection is returned as a Line first, since a spline through collinear
        // points would carry needless control data.
        var newCurve = TryCreateLine(tessellatePoints);
        var bol = newCurve != null;
        if (bol)
        {
            return newCurve;
        }

        try
        {
            // HermiteSpline.Create can throw on unusable point sets such as repeated points; that
            // curve is then dropped, not passed on as an exception.
            var hermiteSpline = HermiteSpline.Create(tessellatePoints, false);

            return hermiteSpline;
        }
        catch
        {
            return null;
        }
    }
    /// <summary>
    /// Creates a line from the points if they all lie on one straight line.
    /// </summary>
    /// <param name="points">The projected points.</param>
    /// <returns>The line, or null.</returns>
    private Curve TryCreateLine(IList<XYZ> points)
    {
        var list = points.ToList();

        // カーブを作ることができなかった場合は、ignore
        if (list.Any() == false)
            return null;

        // 投影後のカーブの点座標を取得し、最初と最後の点を漁る
        var startPoint = list.FirstOrDefault();
        // The point farthest from the first point sets the axis direction, so a nearby second
        // point cannot skew it.
        var point = list.Aggregate((c, n) => c.DistanceTo(startPoint) > n.DistanceTo(startPoint) ? c : n);
        if (point.IsAlmostEqualTo(startPoint)) return null;
        var axis = Line.CreateUnbound(startPoint, (point - startPoint).Normalize());

        // 投影した結果、XY座標が直線とならない可能性を模索できない場合
        if (list.Any(n => axis.Distance(n) > 1e-5)) return null;

        // Endpoints come from the extreme positions along the axis, because tessellation order
        // alone need not put the ends first and last.
        var bottomPoint = list.Aggregate((c, n) => (c - startPoint).DotProduct(axis.Direction) < (n - startPoint).DotProduct(axis.Direction) ? c : n);
        var topPoint = list.Aggregate((c, n) => (c - startPoint).DotProduct(axis.Direction) > (n - startPoint).DotProduct(axis.Direction) ? c : n);

        // 0.001 / 0.3048 is one millimetre in feet, the unit these coordinates use; spans shorter
        // than about 0.00328 feet count as collapsed and are dropped.
        if (topPoint.DistanceTo(bottomPoint) < 0.001 / 0.3048)
            return null;

        var returnValue = Line.CreateBound(bottomPoint, topPoint);

        return returnValue;
    }
    /// <summary>
    /// Splits the curve into two splines at the middle of its tessellation.
    /// </summary>
    /// <param name="curve">The curve to be tessellated.</param>
    /// <returns>The list of split curves.</returns>
    private List<Curve> SplitClosedCurve(Curve curve)
    {
        // ポイントを抽出
        var points = curve.Tessellate().ToList();
        // ポイントが少ない場合は、対象外
        if (points.Count < 3)
            return new List<Curve>();

        // 中間のポイントで分断する
        var divideIndex = (int)Math.Truncate(points.Count / 2.0);
        // Both halves share the point at divideIndex so they meet there; with 7 points,
        // divideIndex is 3, before holds indices 0 to 3 and after holds 3 to 6.
        var before = points.GetRange(0, divideIndex + 1);
        var after = points.GetRange(divideIndex, points.Count - 1 - divideIndex + 1);
        var curves = new List<Curve> { HermiteSpline.Create(before, false), HermiteSpline.Create(after, false) };
        // The pieces keep the source curve's graphics style so they draw like the original.
        curves.ForEach(n => n.SetGraphicsStyleId(curve.GraphicsStyleId));

        return curves;
    }
    /// <summary>
    /// Translates the curve onto the plane.
    /// </summary>
    /// <param name="curve">The curve to translate.</param>
    /// <param name="frame">The communal calculation object.</param>
    /// <returns>The projected curve.</returns>
    private Curve TranslateOntoPlane(Curve curve, PlaneFrame frame)
    {
        // Any point of a curve lying in a parallel plane gives the same offset along the normal,
        // so the first tessellated point serves.
        var graphOrigin = (curve.Tessellate().FirstOrDefault());
        var projectValue = frame.ProjectToPlane(graphOrigin);

        var shaftPath = projectValue - graphOrigin;

        var transform = Transform.CreateTranslation(shaftPath);
        var transformCurve = curve.CreateTransformed(transform);

        return transformCurve;
    }
    /// <summary>
    /// Projects the given line onto a plane.
    /// </summary>
    /// <param name="curve">The line to be projected.</param>
    /// <param name="frame">The projection kernel.</param>
    /// <returns>The projected line, or an empty list if the line became too short.</returns>
    private IList<Curve> ProjectCurve(Line curve, PlaneFrame frame)
    {
        var points = new[] { curve.GetEndPoint(0), curve.GetEndPoint(1) }.Select(frame.ProjectToPlane).ToList();
        // Same one-millimetre cutoff as TryCreateLine: a line seen end-on collapses to a point,
        // and an empty list drops it instead of letting Line.CreateBound throw on a too-short
        // segment.
        return points[0].DistanceTo(points[1]) < 0.001 / 0.3048
            ? new List<Curve>()
            : new List<Curve>() { Line.CreateBound(points[0], points[1]) };
    }

    /// <summary>
    /// Holds the transform into the local coordinates of a plane.
    /// </summary>
    internal sealed class PlaneFrame
    {
        private readonly Transform _toLocal;

        public PlaneFrame(Plane plane)
        {
            _toLocal = CreateToLocal(plane);
        }

        /// <summary>
        /// Whether the plane could be turned into a transform.
        /// </summary>
        public bool HasTransform()
        {
            return _toLocal != null;
        }

        private Transform CreateToLocal(Plane plane)
        {
            try
            {
                var transform = Transform.Identity;
                transform.Origin = plane.Origin;
                transform.BasisX = plane.XVec;
                transform.BasisY = plane.YVec;
                transform.BasisZ = plane.Normal;

                // Inverse throws when the basis is singular; null then makes Project return an
                // empty list for every input.
                return transform.Inverse;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Projects a point perpendicularly onto the plane.
        /// </summary>
        public XYZ ProjectToPlane(XYZ point)
        {
            // Flattening is done in plane-local coordinates: zeroing local Z removes only the
            // offset along the normal, and the inverse maps the point back to model space.
            var local = _toLocal.OfPoint(point);
            var flattened = new XYZ(local.X, local.Y, 0.0);
            var projected = _toLocal.Inverse.OfPoint(flattened);

            return projected;
        }

        /// <summary>
        /// Whether the given normal is parallel to the normal of the plane.
        /// </summary>
        public bool IsNormalParallel(XYZ normal)
        {
            // A normal pointing either way counts as parallel, because flipping the normal does
            // not change the plane.
            var parallel = _toLocal.Inverse.BasisZ.Normalize().IsAlmostEqualTo(normal.Normalize())
                           || _toLocal.Inverse.BasisZ.Normalize().Negate().IsAlmostEqualTo(normal.Normalize());

            return parallel;
        }
    }
}
