/*
 * Extension methods connect Revit geometry with WPF, SharpDX, g3 and Delaunay point types. They
 * also flatten curves and loops to a chosen height, drop near-duplicate points, test whether
 * points lie in boxes and solids, read point-cloud files through the ReCap engines, and pick or
 * activate a usable view. Methods that edit the document start and commit their own transaction
 * only when the document is not already modifiable, so they work inside or outside an outer
 * transaction. FindActiveView and IsUsableView share usableViewTypes, and its enumeration order
 * also sets the fallback priority in viewTypePriority.
 */
using Autodesk.RealityComputing.Managed;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using g3;

using PointCloudAnalyzer.Geometry;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Interfaces;
using AlignmentCreator.Geometry.Triangulation.Delaunay.Models;
using PointCloudAnalyzer.Model;

using Plane = Autodesk.Revit.DB.Plane;
using Point = Autodesk.Revit.DB.Point;
using Rectangle = Autodesk.Revit.DB.Rectangle;

using SharpDX;

using Terracing.CurveFunctions;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace PointCloudAnalyzer; // the point cloud tool's own classes: other parts hold global classes of the same names

static internal partial class GeometryExtensions
{
    // 筛选出平面视图类型
    private static readonly HashSet<ViewType> usableViewTypes = 
    [
        ViewType.ThreeD,
        ViewType.FloorPlan,
        ViewType.Section,
        ViewType.CeilingPlan,
        ViewType.AreaPlan,
        ViewType.Elevation,
        ViewType.Legend,
        ViewType.DraftingView,
        ViewType.EngineeringPlan,
        ViewType.Detail,
        ViewType.Walkthrough
    ];

    /// <summary>
    /// Each view type maps to its position when the set is enumerated, and FindActiveView prefers
    /// lower numbers; in practice that order follows the listing, so ThreeD gets 0 and Walkthrough
    /// gets 10.
    /// </summary>
    private static readonly Dictionary<ViewType, int> viewTypePriority =
        usableViewTypes.Select((a, b) => new {ViewType = a, Priority = b})
            .ToDictionary(a => a.ViewType, a => a.Priority);

    // 按比例将Revit矩形转换为WPF矩形
    static public Rect ToScreenRect(this Rectangle a, double b, double c)
    {
        // X is scaled by b and Y by c; for example Left 100, Right 300 and b = 2 give left 50 and
        // width 100, while Math.Abs keeps width and height positive whichever edge is numerically
        // larger.
        var left = a.Left / b;
        var right = a.Right / b;
        var top = a.Top / c;
        var bottom = a.Bottom / c;
        var result = new Rect(left, top, Math.Abs(right - left),
            Math.Abs(bottom - top));
        return result;
    }

    static public System.Windows.Point ToWindowsPoint(this System.Drawing.Point a)
    {
        return new System.Windows.Point(a.X, a.Y);
    }

    static public List<XYZ> ToXyzList(this IEnumerable<XYZ> a)
    {
        // The identity Select followed by ToList returns a new list, so callers can change it
        // without touching the source sequence.
        return a.Select(c => c).ToList();
    }

    static public Point ToPoint(this XYZ a)
    {
        // Wraps the coordinate in a Revit geometry Point object, which the API needs where a
        // GeometryObject is expected rather than a bare XYZ.
        return Point.Create(a);
    }

    static public List<Point> ToPointList(this List<XYZ> a)
    {
        return a.Select(c => c.ToPoint()).ToList();
    }

    static public XYZ WithZ(this XYZ a, double b)
    {
        // XYZ has no setters, so a new instance is built with only Z replaced.
        return new XYZ(a.X, a.Y, b);
    }

    static public List<XYZ> OffsetAllZ(this List<XYZ> a, double b)
    {
        // Every point's Z is set to b rather than shifted by it: a point at Z 3 with b = 5 ends at
        // Z 5, not 8.
        return a.Select(c => c.WithZ(b)).ToList();
    }

    // 将轴网曲线A投影到视图B所在的平面
    static public Line ProjectLineToView(this Line a, View b, double c)
    {
        // Each tessellated point is projected along the view direction and failed projections are
        // dropped; only the first and last survivors are used, so a curved input becomes its
        // projected chord.
        var xyzs = a.Tessellate()
            .Select(d => CoordinationUtils.ProjectByViewDirection(d, b, c))
            .Where(d => d != null)
            .ToList();
        // With fewer than two projected points there is no line to build, and null is returned.
        if (xyzs.Count < 2)
            return null;
        // A line parallel to the view direction projects onto a single point, and Line.CreateBound
        // rejects such a short line, so null is returned instead.
        if (xyzs.First().DistanceTo(xyzs.Last()) <= ToleranceConstants.Tolerance)
            return null;
        return Line.CreateBound(xyzs.First(), xyzs.Last());
    }

    // 将模型曲线A投影至第零标高所在的水平面，保持平行
    static public Curve FlattenCurveToZero(this Curve a)
    {
        // The shift equals minus the start point's Z, so the start lands on Z 0 and the shape is
        // kept: a curve from Z 10 to Z 12 becomes one from 0 to 2.
        return a.CreateTransformed(
            Transform.CreateTranslation(XYZ.BasisZ * -a.GetEndPoint(index: 0).Z));
    }

    // 将模型曲线A投影至指定标高的的水平面，保持平行
    static public Curve FlattenCurveToZ(this Curve a, double b)
    {
        // The shift is b minus the start Z; with b = 5 and a start at Z 2 the whole curve moves up
        // 3.
        return a.CreateTransformed(
            Transform.CreateTranslation(XYZ.BasisZ *
                                        (b - a.GetEndPoint(index: 0).Z)));
    }

    // 模型边界A投影至第零标高，保持平行
    static public CurveLoop MoveLoopToZero(this CurveLoop a, double b)
    {
        // Only the start of the first curve sets the shift, so sloped loops keep their slope, and
        // an empty loop makes First throw.
        return CurveLoop
            .CreateViaTransform(a, Transform.CreateTranslation(XYZ.BasisZ *
                -a.First()
                    .GetEndPoint(index: 0).Z));
    }

    // 模型边界A投影至指定标高，保持平行
    static public CurveLoop MoveLoopToZ(this CurveLoop a, double b)
    {
        // Same rule as MoveLoopToZero, except the first curve's start ends at Z b: b = 4 and a
        // start at Z 1 give a lift of 3.
        return CurveLoop
            .CreateViaTransform(a, Transform.CreateTranslation(XYZ.BasisZ *
                (b - a.First()
                    .GetEndPoint(index: 0).Z)));
    }

    // 清除指定精度下的重复点
    static public List<XYZ> DistinctRounded(this List<XYZ> polygon, int decimalDigits)
    {
        // Points are keyed by rounded coordinates, but the unrounded point that first produced a
        // key is kept and input order is preserved. With 3 digits, 1.0004 and 1.0001 both key to
        // 1.000, so the second is dropped. Yet 1.0004 and 1.0006 key to 1.000 and 1.001, so close
        // points across a rounding boundary both stay.
        HashSet<(double x, double y, double z)> skin = [];
        var result = new List<XYZ>();
        foreach (var pt in polygon)
        {
            var key = (
                Math.Round(pt.X, decimalDigits),
                Math.Round(pt.Y, decimalDigits),
                Math.Round(pt.Z, decimalDigits)
            );
            if (skin.Add(key))
                result.Add(pt);
        }

        return result;
    }

    // 清除指定精度下的重复点
    static public List<Vector3d> DistinctRounded(this IEnumerable<Vector3d> polygon,
        int decimalDigits)
    {
        // Same first-wins rounding rule as the XYZ overload, applied to the lowercase components
        // of g3 Vector3d.
        var set = new HashSet<(double x, double y, double z)>();
        var list = new List<Vector3d>();
        foreach (var pt in polygon)
        {
            var key = (
                Math.Round(pt.x, decimalDigits),
                Math.Round(pt.y, decimalDigits),
                Math.Round(pt.z, decimalDigits)
            );
            if (set.Add(key))
                list.Add(pt);
        }

        return list;
    }

    // 清除指定精度下的重复点（XY坐标相同即为重复）
    static public List<XYZ> DistinctRoundedPlanar(this IEnumerable<XYZ> polygon,
        int decimalDigits)
    {
        // Z is left out of the key, so points stacked at the same rounded XY collapse to whichever
        // came first, and that point's Z is the one kept.
        var skin = new HashSet<(double x, double y)>();
        var result = new List<XYZ>();
        foreach (var pt in polygon)
        {
            var key = (
                Math.Round(pt.X, decimalDigits),
                Math.Round(pt.Y, decimalDigits)
            );
            if (skin.Add(key))
                result.Add(pt);
        }

        return result;
    }

    // 点A投影至以点B为原点，法向量C为法线的平面
    static public XYZ ProjectOntoNormal(this XYZ a, XYZ b, XYZ c)
    {
        // Subtracts the component of a − b along c. This gives the foot on the plane only when c
        // has length 1; a normal of length 2 would move the point four times its height. Example:
        // a (0,0,5), b at the origin and c (0,0,1) give (0,0,0).
        return a - c.DotProduct(a.Subtract(b)) * c;
    }

    // 点A投影至平面B上
    static public XYZ ProjectOntoPlane(this XYZ a, Plane b)
    {
        // Same formula as ProjectOntoNormal, using the plane's own origin and normal.
        return a - b.Normal.DotProduct(a.Subtract(b.Origin)) * b.Normal;
    }

    // Revit坐标系与SharpDX坐标系的转换
    static public Vector3 ToSharpDxVector(this XYZ a)
    {
        // X and Y are swapped, which mirrors handedness, and the doubles are narrowed to float, so
        // large model coordinates lose precision.
        return new Vector3((float)a.Y, (float)a.X, (float)a.Z);
    }

    // 转换为DOT.NET的向量
    static public Vector3d ToVector3d(this XYZ a)
    {
        // Copies the components one for one, with no axis swap unlike ToSharpDxVector.
        return new Vector3d(a.X, a.Y, a.Z);
    }

    // 转换为Revit的向量
    static public XYZ ToXyz(this Vector3d a)
    {
        return new XYZ(a.x, a.y, a.z);
    }

    // 获取包围框的八个角点
    static public List<XYZ> BoxCorners(this BoundingBoxXYZ a, bool b)
    {
        // The four bottom corners come first and then the four top corners, each set walking the
        // rectangle in the same order, so Take(4) yields the bottom face as a closed polygon.
        var result = new List<XYZ>();
        result.Add(new XYZ(a.Min.X, a.Min.Y, a.Min.Z));
        result.Add(new XYZ(a.Min.X, a.Max.Y, a.Min.Z));
        result.Add(new XYZ(a.Max.X, a.Max.Y, a.Min.Z));
        result.Add(new XYZ(a.Max.X, a.Min.Y, a.Min.Z));
        result.Add(new XYZ(a.Min.X, a.Min.Y, a.Max.Z));
        result.Add(new XYZ(a.Min.X, a.Max.Y, a.Max.Z));
        result.Add(new XYZ(a.Max.X, a.Max.Y, a.Max.Z));
        result.Add(new XYZ(a.Max.X, a.Min.Y, a.Max.Z));
        // When b is true each corner is passed through ProjectTo with the box; BoxContainsPoint
        // always asks for this form.
        if (b)
            result = result.Select(c => c.ProjectTo( a)).ToList();
        return result;
    }

    // 计算平面上两点距离 
    static public double PointDistance(this System.Windows.Point a, System.Windows.Point b)
    {
        // Plain Euclidean distance: (0,0) to (3,4) gives 5.
        var deltaX = b.X - a.X;
        var deltaY = b.Y - a.Y;
        var result = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        return result;
    }

    // 判断点是否位于包围框内
    static public bool BoxContainsPoint(this BoundingBoxXYZ a, XYZ b)
    {
        // The first four corners form the bottom face, which is passed as the polygon; height is
        // checked separately against the lowest and highest corner Z, with both ends inclusive.
        var corners = a.BoxCorners(true);
        var result = PolygonFunctions.PolygonContains(b,
                         corners.Take(count: 4).ToList()) &&
                     corners.Min(c => c.Z) <= b.Z && b.Z <=
                     corners.Max(c => c.Z);
        return result;
    }

    // 判断点是否位于实体内
    static public bool SolidContainsPointAbove(this Solid a, XYZ b)
    {
        // The test casts a segment of length 1 straight up from the point; if Revit cannot build
        // it, the point is reported as outside.
        Line barrier;
        var testLength = 1.0;
        barrier = null;
        try
        {
            barrier = Line.CreateBound(b, b + XYZ.BasisZ * testLength);
        }
        catch
        {
            return false;
        }

        // CurveSegmentsInside returns only the pieces of the segment that lie inside the solid, in
        // parameters along the line from 0 to 1.
        var intersection = a.IntersectWithCurve(barrier,
            new SolidCurveIntersectionOptions
                { ResultType = SolidCurveIntersectionMode.CurveSegmentsInside }
        );
        // intersection.SegmentCount 为实体内的线段数
        if (intersection.SegmentCount > 0)
        {
            var curveExtents = Enumerable.Range(0, intersection.SegmentCount)
                .Select(i => intersection.GetCurveSegmentExtents(i))
                .ToList();
            // 若有线段的起点或终点参数为0，则说明实体内包含该点
            foreach (var ce in curveExtents)
            {
                // An inside piece starting at parameter 0 means the segment begins inside, so the
                // point itself is inside or on the surface. A point 0.3 below the solid gives a
                // piece from 0.3 to 1 and returns false. The comparison is exact.
                var allZero = ce.StartParameter.Equals(0.0) ||
                    ce.EndParameter.Equals(0.0);
                if (allZero)
                    return true;
            }
        }

        return false;
    }

    // 清除边界中过近的点并重建边界
    static public CurveLoop CleanLoop(this CurveLoop a, double b)
    {
        // Takes each curve's start point and flattens it to height b; the end points are implied
        // by the next curve.
        var result = a.Select(c => c.GetEndPoint(index: 0).WithZ(b))
            .ToList();
        // Each point is compared with the next, wrapping the last to the first; a close neighbour
        // is removed and i stays put, so the new neighbour is tested too. A lone remaining point
        // is compared with itself and removed, so a loop whose points are all within tolerance
        // comes back empty.
        for (var i = 0; i < result.Count;)
        {
            var afterIndex = i.Equals(result.Count - 1) ? 0 : i + 1;
            var distance = result[i].DistanceTo(result[afterIndex]);
            if (distance < ToleranceConstants.Tolerance)
                result.RemoveAt(afterIndex);
            else
                i++;
        }

        // Rebuilds straight segments between consecutive points, including the closing one; any
        // segment Revit rejects is silently skipped, which can leave the loop open.
        var curveLoop = new CurveLoop();
        for (var i = 0; i < result.Count; i++)
        {
            var afterIndex = i.Equals(result.Count - 1) ? 0 : i + 1;
            try
            {
                var curve = Line.CreateBound(result[i], result[afterIndex]);
                curveLoop.Append(curve);
            }
            catch
            {
            }
        }

        return curveLoop;
    }

    // 从草图中获取所有边界，并按面积大小降序排列
    static public List<CurveLoop> SketchLoops(this Sketch a)
    {
        // Each CurveArray in the profile becomes one loop, and the loops are ordered by GetArea
        // from largest to smallest.
        var result = new List<CurveLoop>();
        foreach (CurveArray caItem in a.Profile)
        {
            // 由于CurveArray对象是一条连续的边界Curve序列
            // 因此将其转换为CurveLoop
            var cl = CurveLoop.Create(
                caItem.Cast<Curve>()
                    .ToList());
            result.Add(cl);
        }

        result = result.OrderByDescending(c => c.GetArea()).ToList();
        return result;
    }

    // 将PC样条型的IPoint转换为Revit的XYZ
    static public XYZ FromDelaunayPoint(this IPoint a)
    {
        // Copies the three coordinates into a new Revit XYZ.
        return new XYZ(a.X, a.Y, a.Z);
    }

    // 将Revit的XYZ转换为PC样条型的IPoint
    static public IPoint ToDelaunayPoint(this XYZ a)
    {
        // Copies the three coordinates into a PointD, the concrete type behind IPoint used here.
        return new PointD(a.X, a.Y, a.Z);
    }

    // 计算点云实例的点数目
    static public ulong PointCloudCount(this PointCloudInstance a)
    {
        // The cloud's type supplies the stored path, which is combined with the application's
        // point-cloud root; Path.Combine returns the second part unchanged when it is already
        // rooted, so absolute paths ignore the root.
        var pct =
            a.Document.GetElement(a.GetTypeId()) as PointCloudType;
        var userVisiblePath =
            ModelPathUtils.ConvertModelPathToUserVisiblePath(
                pct.GetPath());
        var stringPath = Path.Combine(a.Document.Application
            .PointCloudsRootPath, userVisiblePath);
        var path = Path.GetFullPath(stringPath);

        // Stays 0 for any engine other than the two handled below.
        ulong result = 0;
        // The engine identifier is lower-cased before comparing, so differences in case still
        // match.
        if (pct.EngineIdentifier.ToLower()
            .Equals("pointcloud/rcscan"))
        {
            var rcScan = new RCScan();
            rcScan.LoadFile(path, default(RCFileAccess));
            result = rcScan.GetNumberOfPoints();
        }
        else if (pct.EngineIdentifier.ToLower()
                 .Equals("pointcloud/rcp"))
        {
            var rcProject = new RCProject();
            rcProject.LoadFromFile(path, default(RCFileAccess),
                default(RCProjectUserEdits));
            result = rcProject.GetNumberOfPoints();
        }


        return result;
    }

    // 获取拓扑体边界
    static public List<CurveLoop> ToposolidLoops(this Element a)
    {
        // The cast requires a Toposolid; any other element throws. The loops are then built and
        // sorted by area as in SketchLoops.
        List<CurveLoop> result;
        var sketch = a.Document
                .GetElement(((Toposolid)a).SketchId) as
            Sketch;
        result = [];
        foreach (CurveArray caItem in sketch.Profile)
        {
            // 由于 CurveArray 对象是一条连续的边界，
            // 因此转换为 CurveLoop
            var cl = CurveLoop.Create(
                caItem.Cast<Curve>()
                    .ToList());
            result.Add(cl);
        }

        result = result.OrderByDescending(c => c.GetArea()).ToList();
        return result;
    }

    // 获取某Curve的法向量
    static public XYZ LineNormal(this Line a)
    {
        // Crossing with Z gives a horizontal perpendicular that is not normalized: direction
        // (0.707, 0, 0.707) yields (0, −0.707, 0). A vertical line gives zero here and falls back
        // to crossing with Y.
        var result = a.Direction.CrossProduct(XYZ.BasisZ);
        if (result.IsZeroLength())
            result =
                a.Direction.CrossProduct(XYZ.BasisY);
        if (result.IsZeroLength())
            result =
                a.Direction.CrossProduct(XYZ.BasisX);
        return result;
    }

    // 借助平面视图将模型线转换为详图线再转回模型线，并移动至指定标高
    static public ModelCurve MoveModelCurveToLevel(
        this ModelCurve a, Document b, double c)
    {
        // Starts a transaction only when none is open, so the method also works inside a caller's
        // transaction.
        ModelCurve modelCurve = null;
        var transaction = new Transaction(b);
        if (!b.IsModifiable)
            transaction.Start(name: "转换模型线为详图线");
        try
        {
            // Collects the non-template plan views, ordered ascending by the
            // VIEWER_BOUND_OFFSET_TOP parameter value; each one is a candidate for the conversion
            // round trip.
            var VGV = new FilteredElementCollector(b)
                    .OfClass(typeof(ViewPlan))
                .Cast<ViewPlan>()
                .Where(d => !d.IsTemplate)
                .OrderBy(d => d.get_Parameter(
                    BuiltInParameter.VIEWER_BOUND_OFFSET_TOP).AsDouble())
                .ToList();
            // With no plan view, one is created on the first level, or on a new level at height c.
            // If no floor-plan family type exists, the Id access throws and the outer catch
            // returns null.
            if (!CollectionHelper.HasItems(VGV))
            {
                var viewFamilyType = new FilteredElementCollector(b)
                        .OfClass(typeof(ViewFamilyType))
                    .Cast<ViewFamilyType>()
                    .FirstOrDefault(d => d.ViewFamily.Equals(ViewFamily.FloorPlan));
                var levelE = new FilteredElementCollector(b)
                        .OfClass(typeof(Level))
                    .Cast<Level>()
                    .FirstOrDefault();
                if (levelE == null)
                    levelE = Level.Create(b, c);
                VGV.Add(ViewPlan.Create(
                    b, viewFamilyType.Id, levelE.Id));
            }

            var curveArray = new ModelCurveArray();
            curveArray.Append(a);
            // Captured before conversion so the fallback can still use the original geometry.
            var geometryCurve = a.GeometryCurve;
            foreach (var viewPlan in VGV)
                try
                {
                    // Each plan view is tried in order until one yields a model curve; failures in
                    // a view are swallowed and the next view is tried.
                    var dc = b.ConvertModelToDetailCurves(
                        viewPlan, curveArray);
                    var dCE = dc?.Cast<DetailCurve>()
                        .First();
                    if (dCE != null)
                        try
                        {
                            // The vertical move puts the original start height at c: c = 10 and a
                            // start at Z 3 give a move of 7.
                            var z = c -
                                    geometryCurve.GetEndPoint(index: 0).Z;
                            curveArray = b.ConvertDetailToModelCurves(
                                viewPlan, dc);
                            modelCurve = curveArray[0];
                            ElementTransformUtils.MoveElement(
                                b, modelCurve.Id, XYZ.BasisZ * z);
                        }
                        catch (Exception)
                        {
                            // 部分地形曲线可能包含过于突出的弯折点，导致详图线无法接受
                            // 此时退化为使用切线投影的方法
                            try
                            {
                                // The fallback tessellates the curve, sets every point to height
                                // c, and merges points equal at 9 decimals, keeping the lowest of
                                // each group.
                                var dvs = geometryCurve.Tessellate()
                                    .Select(d => d.WithZ(c))
                                    .CollapseByGroup(9)
                                    .ToList();
                                Curve cv = null;
                                Plane plane = null;
                                // Two distinct points make a line, and because every point has Z =
                                // c, both its direction and its LineNormal are horizontal, so the
                                // plane is horizontal at c.
                                if (dvs.Count.Equals(2) &&
                                    dvs.First()
                                        .DistanceTo(dvs.Last()) >=
                                    ToleranceConstants.Tolerance)
                                {
                                    cv = Line
                                        .CreateBound(dvs.First(), dvs.Last());
                                    var binormal =
                                        (cv as Line).LineNormal();
                                    // 投影平面存在坡度时，投影法向量无法与坡度方向平行
                                    // 因此需要定义一个法向量
                                    plane = Plane.CreateByOriginAndBasis(
                                        cv.GetEndPoint(index: 0),
                                        (cv as Line).Direction, binormal);
                                }
                                else if (dvs.Count >= 3)
                                {
                                    // Three or more points give a plane through the first three
                                    // and a Hermite spline through all. Collinear leading points
                                    // make the plane call throw, and then modelCurve stays null.
                                    plane = Plane.CreateByThreePoints(
                                        dvs[index: 0], dvs[index: 1],
                                        dvs[index: 2]);
                                    cv = HermiteSpline.Create(dvs, false);
                                }

                                // When neither branch ran, cv and plane are null and this call
                                // throws; the empty catch leaves modelCurve null.
                                modelCurve = b.Create
                                    .NewModelCurve(cv, SketchPlane.Create(
                                        b, plane));
                            }
                            catch
                            {
                            }
                        }
                    // Stops at the first view that produced a curve.
                    if (modelCurve != null)
                        break;
                }
                catch
                {
                }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Commits only a transaction started here, and does so even after failures, keeping
            // whatever changes succeeded; the method returns null if every attempt failed.
            if (transaction.HasStarted())
                transaction.Commit();
        }

        return modelCurve;
    }

    // 判断两条几何曲线是否相同
    static public bool CurvesAlmostEqual(this Curve a, Curve b)
    {
        // Only the lengths, rounded to 9 decimals, and the midpoints at normalized parameter 0.5
        // are compared, so a reversed copy of a curve also counts as equal.
        if (
            !Math.Round(a.Length, 9)
                .Equals(Math.Round(b.Length, 9)))
            return false;
        return a.Evaluate(parameter: 0.5, normalized: true)
            .IsAlmostEqualTo(
                b.Evaluate(parameter: 0.5, normalized: true));
    }

    static public List<XYZ> CollapseByGroup(this IEnumerable<XYZ> a, int b)
    {
        // Points are grouped by coordinates rounded to b digits and the lowest-Z point of each
        // group is kept; groups appear in the order of their first member.
        return a
            .GroupBy(c => (Math.Round(c.X, b), Math.Round(c.Y, b),
                Math.Round(c.Z, b)))
            .Select(c => c.OrderBy(d => d.Z))
            .Select(c => c.First())
            .ToList();
    }

    // 设置视图元素颜色
    static public void ApplyOverridesToOpenViews(this UIDocument a, Element b, OverrideGraphicSettings c)
    {
        // Invalid or null inputs make the method return quietly without changes.
        if (a?.IsValidObject != true ||
            b?.IsValidObject != true || c == null)
            return;
        var doc = b.Document;
        // Resolves each open UI view to its View element in b's document and drops templates and
        // anything that does not resolve.
        var viewCollection =
            a.GetOpenUIViews()
                .Select(e => doc.GetElement(e.ViewId) as View)
                .Where(e =>
                    e?.IsValidObject == true && !e.IsTemplate)
                .ToList();
        var transaction = new Transaction(doc);
        if (!doc.IsModifiable)
            transaction.Start(name: "覆盖视图图元外观");
        // Views that reject overrides are skipped so the remaining views are still updated.
        foreach (var view in viewCollection)
            try
            {
                view.SetElementOverrides(
                    b.Id, c);
            }
            catch (Exception)
            {
            }

        if (transaction.HasStarted())
            transaction.Commit();
    }

    // 以包围框底面（下移指定距离）为截面向上拉伸生成实体
    static public Solid BoxSolid(this BoundingBoxXYZ a, double b)
    {
        // The four corners of the bottom face are lowered by b and expressed in the box's own
        // coordinates, since Min and Max are relative to its Transform.
        var xyz1 = new XYZ(a.Min.X, a.Min.Y,
            a.Min.Z - b);
        var xyz2 = new XYZ(a.Max.X, a.Min.Y,
            a.Min.Z - b);
        var xyz3 = new XYZ(a.Max.X, a.Max.Y,
            a.Min.Z - b);
        var xyz4 = new XYZ(a.Min.X, a.Max.Y,
            a.Min.Z - b);
        Solid result = null;
        try
        {
            var line1 = Line.CreateBound(xyz1, xyz2);
            var line2 = Line.CreateBound(xyz2, xyz3);
            var line3 = Line.CreateBound(xyz3, xyz4);
            var line4 = Line.CreateBound(xyz4, xyz1);
            // The height does not include b, so the top sits at Max.Z + 2 − b plus a small amount:
            // Min.Z 0, Max.Z 10 and b = 1 give a base at −1 and a height of about 12.0033.
            var height = a.Max.Z - a.Min.Z + 2.0 +
                0.0032808398950131233;
            var cl =
                CurveLoop.Create(new List<Curve>
                    { line1, line2, line3, line4 });
            var curveLoops = new List<CurveLoop> { cl };
            var createExtrusionGeometry =
                GeometryCreationUtilities.CreateExtrusionGeometry(
                    curveLoops, XYZ.BasisZ, height);
            // Maps the extrusion from box coordinates into model coordinates; any failure along
            // the way returns null.
            result = SolidUtils.CreateTransformed(
                createExtrusionGeometry, a.Transform);
        }
        catch
        {
        }

        return result;
    }

    // 按一定密度提取点云实例中的点位
    static public List<XYZ> PointCloudPoints(this PointCloudInstance a, double b)
    {
        var pct =
            a.Document.GetElement(a.GetTypeId()) as PointCloudType;
        var docPath = a.Document.Application.PointCloudsRootPath;
        var mp = pct.GetPath();
        var userVisiblePath =
            ModelPathUtils.ConvertModelPathToUserVisiblePath(mp);
        var stringPath = Path.Combine(docPath, userVisiblePath);
        // The path is resolved the same way as in PointCloudCount.
        var path = Path.GetFullPath(stringPath);

        var RPs = new List<RCPoint>();
        // Density comes from b, and only visible points are read.
        var RPIS = new RCPointIteratorSettings
            { Density = b, IsVisiblePointsOnly = true };
        // Unlike PointCloudCount, the identifier is compared exactly, so a difference in case
        // returns an empty list.
        if (pct.EngineIdentifier.Equals("pointcloud/rcscan"))
        {
            var rcScan = new RCScan();
            rcScan.LoadFile(path, default(RCFileAccess));
            RPs = rcScan.GetPoints(RPIS);
        }
        else if (pct.EngineIdentifier.Equals("pointcloud/rcp"))
        {
            var rcProject = new RCProject();
            rcProject.LoadFromFile(path, default(RCFileAccess),
                default(RCProjectUserEdits));
            try
            {
                RPs = rcProject.GetPoints(RPIS);
            }
            catch
            {
                // On failure the density is multiplied by 10 and the read is retried once; a
                // second failure propagates to the caller.
                RPIS.Density *= 10.0;
                RPs = rcProject.GetPoints(RPIS);
            }
        }

        // The first three indexer values are taken as X, Y and Z, with no unit conversion applied.
        var points = RPs.Select(c =>
                new XYZ(
                    c[index: 0], c[index: 1],
                    c[index: 2])) // Revit所使用的单位始终是英尺
            .ToList();
        return points;
    }

    // 获取Revit文档的项目基点的Z坐标
    static public double BasePointElevation(this Document a)
    {
        try
        {
            var filter = new ElementCategoryFilter(
                BuiltInCategory.OST_ProjectBasePoint);
            var filteredElementCollector =
                new FilteredElementCollector(a)
                    .WherePasses(filter);
            // Takes the first element in the project base point category; an empty result or a
            // failed cast lands in the catch and yields 0.
            var element = filteredElementCollector.ToElements().First();
            var basePoint = element as BasePoint;
            return basePoint.Position.Z;
        }
        catch
        {
        }

        return 0.0;
    }

    // 获取Revit文档的测量点的Z坐标
    static public double SurveyPointElevation(this Document a)
    {
        try
        {
            var filter = new ElementCategoryFilter(
                BuiltInCategory.OST_SharedBasePoint);
            var filteredElementCollector =
                new FilteredElementCollector(a)
                    .WherePasses(filter);
            var element = filteredElementCollector.ToElements().First();
            var basePoint = element as BasePoint;
            // Position Z minus the elevation parameter: Position.Z 100 and an elevation of 30 give
            // 70; any failure returns 0.
            return basePoint.Position.Z -
                   basePoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM)
                       .AsDouble();
        }
        catch
        {
        }

        return 0.0;
    }

    // 检测是否为可用的视图
    static public bool IsUsableView(this View a)
    {
        // Null or invalid views and templates are rejected before the type lookup.
        if (a?.IsValidObject != true)
            return false;
        if (a.IsTemplate)
            return false;
        return usableViewTypes.Contains(a.ViewType);
    }

    // 获取文档当前视图
    static public View FindActiveView(this UIDocument a)
    {
        if (a?.IsValidObject != true)
            return null;
        // Takes the first open UI view, in the order GetOpenUIViews returns them, that passes
        // IsUsableView.
        var result = a.GetOpenUIViews()
            .Select(b =>
                a.Document.GetElement(b.ViewId) as View)
            .Where(b => b.IsUsableView())
            .FirstOrDefault();
        // When no open view is usable, every usable view in the document is ranked by
        // viewTypePriority; OrderBy is stable, so views of the same type keep collector order.
        if (result == null)
        {
            // 按视图类型优先级选取可用视图
            var VGV = new FilteredElementCollector(a.Document)
                    .OfClass(typeof(View))
                .Cast<View>()
                .Where(b => b.IsUsableView())
                .OrderBy(b => viewTypePriority.TryGetValue(b.ViewType, out var priority)
                    ? priority
                    : int.MaxValue);
            result = VGV.FirstOrDefault();
        }

        return result;
    }

    // 激活文档当前视图
    static public void EnsureActiveView(this UIDocument a)
    {
        try
        {
            if (a?.IsValidObject != true)
                return;
            // The active view is replaced only when the current graphical view is missing or
            // unusable; failures while switching, including a null from FindActiveView, are
            // swallowed and the current view is kept.
            if (a.ActiveGraphicalView?.IsUsableView() != true)
                a.ActiveView = a.FindActiveView();
        }
        catch (Exception)
        {
        }
    }
}
