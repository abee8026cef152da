/*
 * Extension and helper methods for Revit geometry and plan points: box corners and unions, flat
 * bounding rectangles for an R-tree, moving, projecting and sampling curves, tests of points
 * against segments and boxes, conversion of meshes to g3, and copies of polyline and offset data.
 * The methods stand alone, except that IsPointInYXBox builds on GetCorners and ToDMesh builds on
 * its two private readers. No method keeps state between calls. Plan tests compare only X and Y,
 * and tolerances or rounding digits come from the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArrangeWalls.Common.CurvesUtils;
using Autodesk.Revit.DB;
using Point = System.Windows.Point;

/// <summary>
/// 形状処理の拡張メソッド
/// </summary>
internal static partial class GeometryExtensions
{
    /// <summary>
    /// バウンディングボックスの8頂点を取得
    /// </summary>
    public static List<XYZ> GetCorners(this BoundingBoxXYZ box, bool applyTransform)
    {
        // The bottom face (Min.Z) comes first, then the top face, each going Min/Min, Min/Max,
        // Max/Max, Max/Min in X/Y, so corner i + 4 lies directly above corner i.
        var corners = new List<XYZ>
        {
            new XYZ(box.Min.X, box.Min.Y, box.Min.Z),
            new XYZ(box.Min.X, box.Max.Y, box.Min.Z),
            new XYZ(box.Max.X, box.Max.Y, box.Min.Z),
            new XYZ(box.Max.X, box.Min.Y, box.Min.Z),
            new XYZ(box.Min.X, box.Min.Y, box.Max.Z),
            new XYZ(box.Min.X, box.Max.Y, box.Max.Z),
            new XYZ(box.Max.X, box.Max.Y, box.Max.Z),
            new XYZ(box.Max.X, box.Min.Y, box.Max.Z),
        };

        // Min and Max are in the box's own coordinates; applying its Transform gives model
        // coordinates, for example for a rotated box.
        if (applyTransform)
            corners = corners.Select(p => box.Transform.OfPoint(p)).ToList();

        return corners;
    }

    /// <summary>
    /// 要素群の平面範囲
    /// </summary>
    public static RTree.Rectangle GetElementBounds(this IEnumerable<Element> elements, float margin)
    {
        // Because the limits start at the extreme float values, an empty sequence, or one where
        // every box is null, yields an inverted rectangle (max below min) that is widened only by
        // the margin.
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;

        foreach (var element in elements)
        {
            // Boxes are taken without a view, and elements that have none are skipped.
            var box = element.get_BoundingBox(null);
            if (box == null)
                continue;

            // Only the two transformed points Min and Max feed the running limits, not all eight
            // corners.
            var min = box.Transform.OfPoint(box.Min);
            if (min.X < minX)
                minX = (float)min.X;
            if (min.Y < minY)
                minY = (float)min.Y;

            var max = box.Transform.OfPoint(box.Max);
            if (max.X > maxX)
                maxX = (float)max.X;
            if (max.Y > maxY)
                maxY = (float)max.Y;
        }

        // The Z range is passed as 0, so the rectangle is a flat plan area; the margin grows every
        // side, so limits 0..10 with a margin of 0.5 give -0.5..10.5.
        return new RTree.Rectangle(minX - margin, minY - margin, maxX + margin, maxY + margin, 0f, 0f);
    }

    /// <summary>
    /// 曲線の平面範囲
    /// </summary>
    public static RTree.Rectangle GetCurveBounds(this Curve curve, float margin)
    {
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;

        // Tessellated points follow the curve, so an arc contributes its bulge and not just its
        // end points.
        foreach (var point in curve.Tessellate())
        {
            // The min and max checks are independent rather than else-if, so the first point sets
            // both limits.
            if (point.X < minX)
                minX = (float)point.X;
            if (point.Y < minY)
                minY = (float)point.Y;
            if (point.X > maxX)
                maxX = (float)point.X;
            if (point.Y > maxY)
                maxY = (float)point.Y;
        }

        return new RTree.Rectangle(minX - margin, minY - margin, maxX + margin, maxY + margin, 0f, 0f);
    }

    /// <summary>
    /// 点群の平面範囲
    /// </summary>
    public static RTree.Rectangle GetElementBounds(this IEnumerable<XYZ> points, float margin)
    {
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;

        foreach (var point in points)
        {
            if (point.X < minX)
                minX = (float)point.X;
            if (point.Y < minY)
                minY = (float)point.Y;
            if (point.X > maxX)
                maxX = (float)point.X;
            if (point.Y > maxY)
                maxY = (float)point.Y;
        }

        return new RTree.Rectangle(minX - margin, minY - margin, maxX + margin, maxY + margin, 0f, 0f);
    }

    /// <summary>
    /// 曲線を指定の高さへ移動
    /// </summary>
    public static Curve TranslateToLevel(this Curve curve, double z)
    {
        // Only a Z shift is applied, measured from the start point: a curve starting at Z 3 and
        // moved to z = 10 is shifted by 7, so a sloped curve keeps its slope and only its start
        // lands on z.
        return curve.CreateTransformed(Transform.CreateTranslation(XYZ.BasisZ * (z - curve.GetEndPoint(0).Z)));
    }

    /// <summary>
    /// 投影位置での曲線の接線方向
    /// </summary>
    public static XYZ ProjectPoint(this Curve curve, XYZ point)
    {
        // The point is given the curve start's height before projecting, so a point above or below
        // a flat curve still finds the nearest plan position; the normalized first derivative at
        // that parameter is the unit tangent.
        var result = curve.Project(WithZ(point, curve.GetEndPoint(0).Z));
        var derivatives = curve.ComputeDerivatives(result.Parameter, false);
        return derivatives.BasisX.Normalize();
    }

    /// <summary>
    /// 2点を並べ替えたキー
    /// </summary>
    public static (double, double, double, double) GetOrderKey(XYZ first, XYZ second)
    {
        // X values are compared after rounding to 9 decimals, with Y breaking ties; (2,5),(1,0)
        // and (1,0),(2,5) both give (1,0,2,5), so the key is the same whichever way the segment
        // runs.
        bool isOrdered = Math.Round(first.X, 9).Equals(Math.Round(second.X, 9))
            ? first.Y < second.Y
            : first.X < second.X;

        return isOrdered
            ? (first.X, first.Y, second.X, second.Y)
            : (second.X, second.Y, first.X, first.Y);
    }

    /// <summary>
    /// 重複する点を除く
    /// </summary>
    public static List<XYZ> RemoveDuplicatePoints(this IEnumerable<XYZ> points, int digits)
    {
        // The first point for each rounded X/Y/Z key is kept, in input order; with digits = 3,
        // (1.0004,0,0) and (1.0001,0,0) both round to 1.000 and only the first survives.
        var keys = new HashSet<(double, double, double)>();
        var result = new List<XYZ>();

        foreach (var point in points)
        {
            var key = (Math.Round(point.X, digits), Math.Round(point.Y, digits), Math.Round(point.Z, digits));
            if (keys.Add(key))
                result.Add(point);
        }

        return result;
    }

    public static Point ToPoint(this KeyValuePair<double, double> pair)
    {
        return new Point(pair.Key, pair.Value);
    }

    public static WallOffsets Clone(this WallOffsets offsets)
    {
        return new WallOffsets { Height = offsets.Height, Offset = offsets.Offset, Spacing = offsets.Spacing };
    }

    /// <summary>
    /// 線分上の点のいずれかがボックス内にあるか
    /// </summary>
    public static bool ContainsSampledPoint(this BoundingBoxXYZ box, XYZ start, XYZ end, int samples)
    {
        var min = box.Min;
        var max = box.Max;

        // With fewer than two samples there is no step to take, so only the start point is tested.
        if (samples < 2)
            return IsInsideBox(min, max, start);

        var direction = end - start;
        // The step is a fraction of the segment, so samples = 3 tests the start, the midpoint and
        // the end.
        double step = 1d / (samples - 1);

        for (int i = 0; i < samples; i++)
        {
            var point = start + direction * (step * i);
            if (IsInsideBox(min, max, point))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Z is ignored, so a point above or below the box still counts as inside; the bounds are
    /// inclusive and are used untransformed.
    /// </summary>
    public static bool IsInsideBox(XYZ min, XYZ max, XYZ point)
    {
        return point.X >= min.X && point.X <= max.X && point.Y >= min.Y && point.Y <= max.Y;
    }

    /// <summary>
    /// 要素群のバウンディングボックスを結合
    /// </summary>
    public static BoundingBoxXYZ UnionBounds(this IEnumerable<Element> elements)
    {
        // The result starts as null, so it stays null when no element has a box.
        BoundingBoxXYZ union = null;

        foreach (var element in elements)
        {
            var box = element.get_BoundingBox(null);
            if (box == null)
                continue;

            if (union == null)
            {
                // The new box copies Min and Max but keeps its default transform, so the union is
                // built from the raw Min/Max values of the element boxes.
                union = new BoundingBoxXYZ { Min = box.Min, Max = box.Max };
            }
            else
            {
                union.Min = new XYZ(Math.Min(union.Min.X, box.Min.X), Math.Min(union.Min.Y, box.Min.Y), Math.Min(union.Min.Z, box.Min.Z));
                union.Max = new XYZ(Math.Max(union.Max.X, box.Max.X), Math.Max(union.Max.Y, box.Max.Y), Math.Max(union.Max.Z, box.Max.Z));
            }
        }

        return union;
    }

    public static bool IsSameBounds(this BoundingBoxXYZ first, BoundingBoxXYZ second)
    {
        // If either box is null the answer is false, so two null boxes are not the same.
        if (first == null || second == null)
            return false;

        return first.Min.IsAlmostEqualTo(second.Min)
            && first.Max.IsAlmostEqualTo(second.Max)
            && IsSameTransform(first.Transform, second.Transform);
    }

    public static bool IsSameTransform(Transform first, Transform second)
    {
        return first.Origin.IsAlmostEqualTo(second.Origin)
            && first.BasisX.IsAlmostEqualTo(second.BasisX)
            && first.BasisY.IsAlmostEqualTo(second.BasisY)
            && first.BasisZ.IsAlmostEqualTo(second.BasisZ);
    }

    public static bool IsNear(this Point first, Point second, double tolerance)
    {
        // The tolerance applies to each axis separately, forming a square rather than a circle:
        // (0,0) and (0.1,0.1) are near at a tolerance of 0.1 even though they are about 0.14
        // apart.
        return Math.Abs(first.X - second.X) <= tolerance && Math.Abs(first.Y - second.Y) <= tolerance;
    }

    /// <summary>
    /// 点が線分上にあるか
    /// </summary>
    public static bool IsPointOnSegment(this CurveData segment, Point point, double tolerance)
    {
        var from = segment.From;
        var to = segment.To;

        // This cross product of (point - from) and (to - from) is zero for a collinear point; its
        // size grows with the segment length, so the tolerance is not a plain distance.
        double cross = (point.Y - from.Y) * (to.X - from.X) - (point.X - from.X) * (to.Y - from.Y);
        if (Math.Abs(cross) > tolerance)
            return false;

        // The dot product is negative before from and greater than the squared length beyond to;
        // with from (0,0), to (2,0) and point (3,0), the dot is 6, which exceeds 4, so the result
        // is false.
        double dot = (point.X - from.X) * (to.X - from.X) + (point.Y - from.Y) * (to.Y - from.Y);
        if (dot < 0d)
            return false;

        double squaredLength = (to.X - from.X) * (to.X - from.X) + (to.Y - from.Y) * (to.Y - from.Y);
        if (dot > squaredLength)
            return false;

        return true;
    }

    public static double DistanceTo(this Point first, Point second)
    {
        double dx = second.X - first.X;
        double dy = second.Y - first.Y;
        return Math.Sqrt(dx * dx + dy * dy);
    }

    public static Point WithY(this Point point, double y)
    {
        return new Point(point.X, y);
    }

    /// <summary>
    /// The curve's two end points on the plane Z = 0.
    /// </summary>
    public static IEnumerable<XYZ> GetEndPointsXy(this Curve curve)
    {
        // The points are produced lazily, each time the sequence is enumerated.
        return Enumerable.Range(0, 2).Select(i => WithZ(curve.GetEndPoint(i), 0d));
    }

    /// <summary>
    /// The face of the host element that the reference points to, or null.
    /// </summary>
    public static Face GetRefFace(this Reference reference, Element host)
    {
        return host.GetGeometryObjectFromReference(reference) as Face;
    }

    /// <summary>
    /// Whether the point lies inside the box in plan (X and Y, in model coordinates).
    /// </summary>
    public static bool IsPointInYXBox(this BoundingBoxXYZ box, XYZ point)
    {
        // The point is tested against the axis-aligned X/Y extent of the eight transformed
        // corners.
        var corners = GetCorners(box, true);
        return point.X >= corners.Min(c => c.X) && point.X <= corners.Max(c => c.X)
            && point.Y >= corners.Min(c => c.Y) && point.Y <= corners.Max(c => c.Y);
    }

    /// <summary>
    /// Points along the curve every step of length, from its start.
    /// </summary>
    public static IEnumerable<XYZ> SampleCurve(Curve curve, double step)
    {
        double length = curve.Length;
        // A zero or negative step, or a zero-length curve, yields only the start point; this also
        // keeps the loop below from running forever.
        if (step <= 0 || length <= 0)
        {
            yield return curve.GetEndPoint(0);
            yield break;
        }

        // The end point is yielded only when the length is a whole multiple of step (up to
        // floating error); a length of 10 with a step of 3 yields points at 0, 3, 6 and 9.
        for (double distance = 0d; distance <= length; distance += step)
        {
            yield return curve.Evaluate(distance / length, true);
        }
    }

    public static bool IsDownward(this Arc arc)
    {
        return arc.Normal.Z < 0d;
    }

    public static bool IsDownward(this Ellipse ellipse)
    {
        return ellipse.Normal.Z < 0d;
    }

    /// <summary>
    /// 要素をランダムに並べ替えた新しいリスト
    /// </summary>
    public static List<T> Shuffle<T>(this IList<T> items)
    {
        // This is a Fisher–Yates shuffle on a copy, so the input list is unchanged; each call
        // creates its own Random.
        var random = new Random();
        var result = new List<T>(items);

        for (int i = result.Count - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            T swapped = result[j];
            T current = result[i];
            result[i] = swapped;
            result[j] = current;
        }

        return result;
    }

    /// <summary>
    /// Revit のメッシュを変換
    /// </summary>
    public static g3.DMesh3 ToDMesh(this Mesh mesh)
    {
        // Any exception while reading the mesh or building the result becomes null, so callers
        // must check for null.
        try
        {
            var vertices = GetVertices(mesh);
            var triangles = GetTriangles(mesh);
            return g3.DMesh3Builder.Build<g3.Vector3d, g3.Index3i, g3.Vector3d>(vertices, triangles, null, null);
        }
        catch
        {
            return null;
        }
    }

    private static IList<g3.Vector3d> GetVertices(Mesh mesh)
    {
        return mesh.Vertices.Select(v => v.ToVector3d()).ToList();
    }

    private static IList<g3.Index3i> GetTriangles(Mesh mesh)
    {
        return Enumerable.Range(0, mesh.NumTriangles)
            .Select(i => mesh.get_Triangle(i))
            .Select(t => t.ToIndex3i())
            .ToList();
    }

    /// <summary>
    /// 値を挟む要素を取得
    /// 範囲外の場合は端の要素のみ
    /// </summary>
    public static List<T> FindBracket<T>(this List<T> items, double value, Func<T, double> selector)
    {
        // An empty list throws here on items[0]. A value at or beyond either end returns that end
        // alone; with selector values 0, 5 and 10, the value 7 returns the items at 5 and 10.
        if (value <= selector(items[0]))
            return new List<T> { items[0] };

        if (value >= selector(items[items.Count - 1]))
            return new List<T> { items[items.Count - 1] };

        for (int i = 0; i < items.Count - 1; i++)
        {
            double lower = selector(items[i]);
            double upper = selector(items[i + 1]);
            if (lower <= value && value <= upper)
                return new List<T> { items[i], items[i + 1] };
        }

        // This is reached only when no adjacent pair brackets the value, which can happen when the
        // items are not in ascending order.
        return new List<T> { items[0] };
    }

    public static bool IsRoundedEqual(this Point first, Point second, int digits)
    {
        return Math.Round(first.X, digits).Equals(Math.Round(second.X, digits));
    }

    public static PolylineData Clone(this PolylineData polyline)
    {
        // The new lists hold the same elements, so adding to or removing from the clone's lists
        // leaves the original lists untouched.
        return new PolylineData
        {
            IsClosed = polyline.IsClosed,
            Bends = polyline.Bends.ToList(),
            Points = polyline.Points.ToList(),
            Segments = polyline.Segments.ToList(),
        };
    }
}
